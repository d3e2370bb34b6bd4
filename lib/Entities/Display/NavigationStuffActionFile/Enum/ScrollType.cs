/*
 * Numbers the scrolling behaviours of a zone, 0 to 11.
 */
namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum
{
    /// <summary>
    /// Scrolling behaviour of a zone.
    /// </summary>
    public enum ScrollType
    {
        NoScroll = 0,
        DATAOBJECTSELECTOR = 1,
        ReadWrite1 = 2,
        ReadWrite3 = 3,
        ScrollCollecGraph = 4,
        ScrollLeft = 5,
        /// <summary>
        /// Alias of NoScroll: both are 0, the default, so at run time the two cannot be told apart.
        /// </summary>
        ScrollNone = NoScroll,
        ScrollPanel = 6,
        ScrollRight = 7,
        Zone1 = 8,
        Zone2 = 9,
        Zone3 = 10,
        Zone4 = 11
    }
}
