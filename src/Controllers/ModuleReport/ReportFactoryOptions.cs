using System.Drawing.Printing;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Used to customize the behavior of the report.
    /// Since each report type could only have one associated factory, could(s) be used, through the object model
    /// to pass specific values.
    /// </summary>
    internal class ReportFactoryOptions
    {
        /// <summary>
        /// Gets or sets a value indicating if the report needs to be printed in landscape mode.
        /// </summary>
        internal bool Landscape { get; set; }

        /// <summary>
        /// Gets or sets the desired paper kind to rest the report document with.
        /// </summary>
        internal PaperKind PaperKind { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportFactoryOptions"/> class.
        /// </summary>
        internal ReportFactoryOptions()
        {
            // Defaults are portrait on A4 paper; a factory only needs to set the options that
            // differ.
            Landscape = false;
            PaperKind = PaperKind.A4;
        }
    }
}
