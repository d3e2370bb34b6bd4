namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder
{
    /// <summary>
    /// Possible directions for the Validation's paths
    /// </summary>
    public enum DrawingDirection
    {
        /// <summary>
        /// Element's path is Unknow
        /// </summary>
        Unknow,

        /// <summary>
        /// Element's path is Up
        /// </summary>
        Up,

        /// <summary>
        /// Element's path is Down
        /// </summary>
        Down,

        /// <summary>
        /// Element's path is Left
        /// </summary>
        Left,

        /// <summary>
        /// Element's path is Right
        /// </summary>
        Right,
    }
}
