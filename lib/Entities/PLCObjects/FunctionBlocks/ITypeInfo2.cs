namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Bounds of the numeric type classes.
    /// </summary>
    public interface ITypeInfo2
    {
        /// <summary>
        /// Gets the lowest value of the type class.
        /// </summary>
        object GetMinValue(TypeClass typeClass);

        /// <summary>
        /// Gets the highest value of the type class.
        /// </summary>
        object GetMaxValue(TypeClass typeClass);
    }
}
