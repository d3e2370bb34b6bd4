/*
 * Builds the display general-properties sub-report, but only when the current project has a
 * display configuration. Create checks that condition first, then builds a nested report whose
 * constructor adds a title band and then a key/value table band. The table is filled from the
 * repository data for the sub-report's Guid. The constructor hands the table-of-contents title
 * back through its out parameter, and paper kind and orientation are copied from the page setup
 * afterwards.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System.Drawing.Printing;
    using Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using DevExpress.XtraReports.UI;
    using Entities;
    using Entities.Report;
    using ReportTool;
    using Entities.PLCObjects;

    /// <summary>
    /// 001 - Display On Box : General Properties Sub Report Factory.
    /// </summary>
    internal class ReportDisplayGeneralPropertiesFactory : IReportFactory
    {
        #region IReportFactory Members

        /// <inheritdoc />
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // With no display configuration there is nothing to report, so no sub-report is
            // returned; tocTitle must still be assigned because it is an out parameter.
            if (SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration == null)
            {
                tocTitle = null;
                return null;
            }

            // The object initializer runs after the constructor, so paper kind and orientation are
            // set on a report whose bands already exist.
            DisplayGeneralPropertiesReport report = new DisplayGeneralPropertiesReport(reportRepository, subReport.Guid, width, level, tocParent, out tocTitle)
            {
			    PaperKind = pageSetup.PaperKind,
			    Landscape = pageSetup.IsLandscape
		    };

            return new SombSubReport { ReportSource = report };
        }

        #endregion

        #region Object Members

        /// <inheritdoc />
        public override string ToString()
        {
            return "Display General Properties Factory";
        }

        #endregion

        /// <summary>
        /// General Properties Sub Report
        /// </summary>
	private class DisplayGeneralPropertiesReport : SombReport {

		public DisplayGeneralPropertiesReport(IReportRepository reportRepository, System.Guid guid, float width, int level, XRControl tocParent, out XRControl tocTitle) {
			// All four margins are zero, so content is laid out from the report's edges at the
			// width passed in.
			this.Margins = new Margins(0, 0, 0, 0);
			this.Version = KReport.Version;

            var titleOptions = new TitleOptions(LocalizationResources.headerDisplayGeneralProperties, level, tocParent, true, true) { WidthF = width, TopF = 1 };
		    var titleBandOptions = new TitleBandOptions(titleOptions, false);
            // CreateBand assigns tocTitle, which the constructor passes straight back to Create
            // through its own out parameter.
            Band band = titleBandOptions.CreateBand(out tocTitle);

            this.Bands.AddRange(new[] { band });

            // Data is looked up by the sub-report's Guid, and ToValues turns it into the rows that
            // the table band renders with key/value cell formatting.
            ReportDisplayGeneralPropertiesData displayGeneralPropertiesData = reportRepository.GetDisplayGeneralProperties(guid);

		    var tableOptions = new TableBandOptions { Values = displayGeneralPropertiesData.ToValues(), FormatOptions = CellFormatOptions.KeyValueFormatOptions };
		    SombDetailReportBand childBand = tableOptions.CreateBand(width);

            // Bands are added in order, so the properties table follows the title band.
            this.Bands.AddRange(new Band[] { childBand });
		}
	}
	}
}
