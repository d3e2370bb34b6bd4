using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    public partial class ReportViewController
    {
        #region Fields

        private ReportConfiguration _reportConfiguration;

        private PageSetup _pageSetup = new PageSetup();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the configuration of the report (its sections and their factories); the one shipped
        /// with the program when none is set.
        /// </summary>
        public ReportConfiguration ReportConfiguration
        {
            get { return _reportConfiguration ?? (_reportConfiguration = ReportGenerator.LoadDefaultConfiguration()); }
            set { _reportConfiguration = value; }
        }

        /// <summary>
        /// Gets or sets the paper the report is laid out on.
        /// </summary>
        public PageSetup PageSetup
        {
            get { return _pageSetup; }
            set { _pageSetup = value; }
        }

        #endregion

        #region Generation

        /// <summary>
        /// Builds the report of the current project, with the sections and options the project's report settings choose.
        /// </summary>
        public SombReport GenerateReport()
        {
            var generator = new ReportGenerator(new ReportRepositoryBase(), ReportConfiguration, CurrentProject.ReportConfiguration)
            {
                PageSetup = PageSetup
            };
            return generator.Generate();
        }

        #endregion
    }
}
