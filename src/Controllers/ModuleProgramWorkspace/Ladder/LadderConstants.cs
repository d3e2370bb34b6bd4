namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder
{
    /// <summary>
    /// Constants for Ld program
    /// </summary>
    public static class LadderConstants
    {
        /// <summary>
        /// Default descriptor value
        /// </summary>
        public const string DescriptorDefaultValue = "%";

        /// <summary>
        /// Max Row Count
        /// </summary>
        public const int MaxRowCount = 255;

        /// <summary>
        /// Height of a function block, in rows.
        /// </summary>
        public const int FUNCTION_BLOCK_HEIGHT = 4;

        /// <summary>
        /// Min Row Count
        /// </summary>
        public const int MinRowCount = 1;
        
        /// <summary>
        /// Column count minimum
        /// </summary>
        public const int ColumnCountMin = 11;

        /// <summary>
        /// Column count maximum
        /// </summary>
        public const int ColumnCountMax = 30;
    }
}
