using System.Drawing.Printing;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The paper the project report is laid out on, and its margins (hundredths of an inch).
    /// </summary>
    public class PageSetup
    {
        /// <summary>
        /// Creates a portrait A4 page setup with half-inch margins.
        /// </summary>
        public PageSetup()
        {
            PaperKind = PaperKind.A4;
            Top = 50;
            Bottom = 50;
            Left = 50;
            Right = 50;
        }

        /// <summary>
        /// Gets or sets the paper size.
        /// </summary>
        public PaperKind PaperKind { get; set; }

        /// <summary>
        /// Gets or sets whether the pages are printed in landscape.
        /// </summary>
        public bool IsLandscape { get; set; }

        /// <summary>
        /// Gets or sets the top margin.
        /// </summary>
        public int Top { get; set; }

        /// <summary>
        /// Gets or sets the bottom margin.
        /// </summary>
        public int Bottom { get; set; }

        /// <summary>
        /// Gets or sets the left margin.
        /// </summary>
        public int Left { get; set; }

        /// <summary>
        /// Gets or sets the right margin.
        /// </summary>
        public int Right { get; set; }
    }
}
