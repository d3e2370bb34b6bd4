namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings
{
    /// <summary>
    /// Rung settings
    /// </summary>
    public class RungSettings
    {
        /// <summary>
        /// Minimum size for a rung without ladder and il
        /// </summary>
        public static readonly double RungSizeWithoutLadderOrIL = 24;

        /// <summary>
        /// Header size (comment,state,number,rung comment)
        /// </summary>
        public static readonly double RungHeaderSize = 20;

        /// <summary>
        /// Additionnal Rung size when item selected
        /// </summary>
        public static readonly double AdditionalRungSizeWhenSelected = 2;
    }
}
