/*
 * Builds the fast-counter section of the module report. Create reads the counter rows from the
 * repository and returns null, with tocTitle also null, when there are none, so the caller gets no
 * section. Otherwise it wraps a ReportFastCounter in a SombSubReport that takes the page's paper
 * kind and orientation. The nested report gets its title and table in one step from
 * ReportControl.TableBand, which also returns the title control used as the table-of-contents
 * entry.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	class ReportFastCounterFactory : IReportFactory
	{
		public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
		{
			var reportFastCounterData = reportRepository.GetFastCounterData();

			// The null test has to come first. ToArray enumerates the rows only to count them, and
			// an empty result exits the same way as null. tocTitle is still assigned because it is
			// an out parameter.
			if (reportFastCounterData == null || reportFastCounterData.ToArray().Length == 0)
			{
				tocTitle = null;
				return null;
			}

            // KeepTogether is set on this section only, not on the other sections built by these
            // factories.
            var report = new ReportFastCounter(reportRepository, width, tocParent, reportFastCounterData, out tocTitle, level)
                          { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape, KeepTogether = true};

            return new SombSubReport { ReportSource = report };
		}

		class ReportFastCounter : SombReport
		{

            internal ReportFastCounter(IReportRepository repository, float width, XRControl tocParent, IEnumerable<ReportFastCounterData> data, out XRControl tocTitle, int level = 1)
			{
                // The table rows are read from the repository and laid out with the fast-counter
                // column format at the caller's nesting level.
                var subTableBandOptions = new TableBandOptions { Level = level, Values = repository.GetFastCounterData(), FormatOptions = KReport.FastCounterFormat };
				var titleOptions = new TitleOptions(LocalizationResources.lblFastCounters, level, tocParent, true, true) { WidthF = width };
				var titleBandOptions = new TitleBandOptions(titleOptions);
                var bands = ReportControl.TableBand(0, width, subTableBandOptions, titleBandOptions, out tocTitle, "", 0);
                Bands.AddRange(bands);
			}
		}	
	}
}
