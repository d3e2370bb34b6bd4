namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings
{
    /// <summary>
    /// IL Editor settings
    /// </summary>
    public class ILEditorSettings
    {
        /// <summary>
        /// Size of an Instruction List line
        /// </summary>
        public static readonly double InstructionLineHeight = 29;

        /// <summary>
        /// Total size of an instruction container minus the 2 lines that create instructions container border outlines
        /// </summary>
        public static readonly double InstructionContainerHeight = InstructionLineHeight - 2;

        /// <summary>
        /// Minimum size for instruction list line
        /// </summary>
        public static readonly double MinInstructionLineSize = 3;
    }
}
