namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    /// <summary>
    /// Memory's available Type
    /// </summary>
    public enum MemoryTypeEnum
    {
        /// <summary>
        /// Words
        /// </summary>
        Words = 0,

        /// <summary>
        /// Double words
        /// </summary>
        DoubleWords,

        /// <summary>
        /// Floats
        /// </summary>
        Floats,

        /// <summary>
        /// Constant words
        /// </summary>
        ConstantWords,

        /// <summary>
        /// Constant double words
        /// </summary>
        ConstantDoubleWords,

        /// <summary>
        /// Constant floats
        /// </summary>
        ConstantFloats
    }
}
