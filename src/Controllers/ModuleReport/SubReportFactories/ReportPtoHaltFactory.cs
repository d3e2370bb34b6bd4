/*
 * Builds the PTO halt sub-report. The factory reads halt data from the repository inside a using
 * block, so the collection is disposed when Create leaves the block, after the report is built. An
 * empty value list yields no sub-report. The report adds a title, a one-row key-value table with
 * the allocated count at level 1, and a PTO table of all values at level 2. It then adds one
 * detail band per entry, titled with the entry's address and holding a single-row halt table.
 */
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Globalization;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	internal class ReportPtoHaltFactory : IReportFactory
	{
		public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
		{
			using (var reportPtoHaltCollection = reportRepository.GetPtoHaltData())
			{
				// ToArray takes one snapshot, so the emptiness check, the PTO table and the
				// per-entry loop all see the same values.
				var values = reportPtoHaltCollection.ToValues().ToArray();

				if (values.Length == 0)
				{
					tocTitle = null;
					return null;
				}

				var properties = new TableListData[]
				{
							new KeyValueData( LocalizationResources.Allocated, reportPtoHaltCollection.Allocated.ToString(CultureInfo.InvariantCulture) )
				};

				var report = new HaltPtoReport(tocParent, width, level, properties, values, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };

				return new SombSubReport { ReportSource = report };
			}
		}

		private class HaltPtoReport : SombReport
		{
			internal HaltPtoReport(XRControl tocParent, float width, int level, System.Collections.Generic.IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
			{
				var titleOptions = new TitleOptions(LocalizationResources.lblHaltPto, level, tocParent, true, false) { WidthF = width };
				var titleBandOptions = new TitleBandOptions(titleOptions, false);
				var titleBand = titleBandOptions.CreateBand(out tocTitle);
				Bands.AddRange(new Band[] { titleBand });

				var tableOptionsHalt = new TableBandOptions() { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = properties };
				var detailReportHalt = tableOptionsHalt.CreateBand(width);
				var tableOptionsPto = new TableBandOptions() { Level = 2, FormatOptions = Business.Controllers.ModuleReport.Utils.KReport.PTOFormat, Values = values };
				var detailReportPto = tableOptionsPto.CreateBand(width);

				Bands.AddRange(new Band[] { detailReportHalt, detailReportPto });

				// level1 starts at 3 and is pre-incremented, so the per-entry bands get levels 4,
				// 5, 6 and so on, after the fixed bands at levels 1 and 2.
				var level1 = 3;
				// Cast requires every value to be a ReportPtoHalt; any other element throws
				// InvalidCastException while the report is being built.
				foreach (ReportPtoHalt page in values.Cast<ReportPtoHalt>())
				{
					// Each entry title sits one level below the report title and has an empty
					// BookmarkText.
					var titleOption = new TitleOptions(page.Address, level + 1, tocTitle, true, false) { WidthF = width, BookmarkText = string.Empty };
					var titleBandOptions1 = new TitleBandOptions(titleOption, false);
					XRControl pageTitle;
					Band titleBand1 = titleBandOptions1.CreateBand(out pageTitle);
					var tableOptions = new TableBandOptions { FormatOptions = Business.Controllers.ModuleReport.Utils.KReport.HaltPtoFormat, Values = new[] { page } };
					Band detailReportPtoHalt = tableOptions.CreateBand(width);
					var detailReportPage = new SombDetailReportBand { Level = ++level1 };
					detailReportPage.Bands.AddRange(new XRControl[] { titleBand1, detailReportPtoHalt });
					Bands.AddRange(new Band[] { detailReportPage });
				}
			}
		}
	}
}
