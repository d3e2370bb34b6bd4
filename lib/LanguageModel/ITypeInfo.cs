namespace JaldeMex.Automation.SoMachineBasic.LanguageModel
{
    /// <summary>
    /// Facts about the type classes of the language model.
    /// </summary>
    public interface ITypeInfo
    {
        /// <summary>
        /// True when values of the type are numbers.
        /// </summary>
        bool IsNumber(TypeClass type);

        /// <summary>
        /// Size of the type in bytes.
        /// </summary>
        int GetSize(TypeClass type);
    }
}
