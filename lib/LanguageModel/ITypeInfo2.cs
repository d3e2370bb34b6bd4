namespace JaldeMex.Automation.SoMachineBasic.LanguageModel
{
    /// <summary>
    /// Type facts with the value ranges of the integer types.
    /// </summary>
    public interface ITypeInfo2 : ITypeInfo
    {
        /// <summary>
        /// Smallest value of the type.
        /// </summary>
        long GetMinValue(TypeClass type);

        /// <summary>
        /// Largest value of the type.
        /// </summary>
        long GetMaxValue(TypeClass type);
    }
}
