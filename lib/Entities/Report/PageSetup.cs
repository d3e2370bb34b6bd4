using System.Drawing.Printing;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The paper the project report is laid out on.
    /// </summary>
    public class PageSetup
    {
        /// <summary>
        /// Creates a portrait A4 page setup.
        /// </summary>
        public PageSetup()
        {
            PaperKind = PaperKind.A4;
        }

        /// <summary>
        /// Gets or sets the paper size.
        /// </summary>
        public PaperKind PaperKind { get; set; }

        /// <summary>
        /// Gets or sets whether the pages are printed in landscape.
        /// </summary>
        public bool IsLandscape { get; set; }
    }
}
