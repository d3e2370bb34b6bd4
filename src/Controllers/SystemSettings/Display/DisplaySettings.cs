namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Display
{
    /// <summary>
    /// Fixed display size and zone layout; for example, 6 zones of 8 objects allow at most 48
    /// objects.
    /// </summary>
    public class DisplaySettings
    {
        /// <summary>
        /// Display width
        /// </summary>
        public static readonly int DisplayWidth = 240;
        /// <summary>
        /// Display height
        /// </summary>
        public static readonly int DisplayHeight = 160;

        /// <summary>
        /// Nb zones in Display
        /// </summary>
        public static readonly int NbZones = 6;
        /// <summary>
        /// Nb Objects Per Zone
        /// </summary>
        public static readonly int NbObjectsPerZone = 8;
    }
}
