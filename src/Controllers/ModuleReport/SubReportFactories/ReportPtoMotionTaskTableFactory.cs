/*
 * Builds the motion-task table section when the repository has at least one table; otherwise
 * Create returns null with tocTitle null. The report adds one section title and then builds a
 * column format that all step tables share. For each table it then adds a detail band holding the
 * table's title, its key/value properties and its steps. Each table title is attached under the
 * section's table-of-contents entry, one level deeper than the section.
 */
using DevExpress.XtraPrinting;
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
	partial class ReportPtoMotionTaskTableFactory : IReportFactory
	{
		#region IReportFactory Members

		public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
		{
			// ToArray lets the emptiness check and the report use the same rows without
			// enumerating the repository twice.
			ReportPtoMotionTaskTable[] reportPtoMotionTaskTables = reportRepository.GetPtoMotionTaskTable().ToArray();
			if (reportPtoMotionTaskTables.Length == 0)
			{
				tocTitle = null;
				return null;
			}
			var report = new MotionTaskTableReport(tocParent, width, height, level, reportPtoMotionTaskTables, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
			return new SombSubReport { ReportSource = report };
		}

		#endregion

		#region Report

		partial class MotionTaskTableReport : SombReport
		{
			/// <summary>
			/// Each name serves both as the property read from a step row and as that column's
			/// header. The number of names sets the width of each column.
			/// </summary>
			private static readonly string[] StepColumns = { "Step", "Type", "Pto", "Pos", "Distance", "Vel", "Acc", "Dec", "JerkRatio", "Next", "Delay", "Event" };

			/// <summary>
			/// Builds the section: its title, then for each table a title, its properties and its steps.
			/// </summary>
			internal MotionTaskTableReport(XRControl tocParent, float width, float height, int level, ReportPtoMotionTaskTable[] tables, out XRControl tocTitle)
			{
				var titleOptions = new TitleOptions(LocalizationResources.lblMotionTaskPto, level, tocParent) { WidthF = width };
				Bands.AddRange(new Band[] { new TitleBandOptions(titleOptions).CreateBand(out tocTitle) });

				var stepFormat = new List<CellFormatOptions>();
				foreach (string column in StepColumns)
				{
					// The columns share the width evenly: with a width of 600, each of the 12
					// columns is 50 wide.
					stepFormat.Add(new CellFormatOptions { Alignment = TextAlignment.MiddleCenter, Font = ReportFont.TableContent, Width = width / StepColumns.Length, PropertyName = column, Header = column });
				}

				// bandLevel is incremented before use, so the first table's detail band gets level
				// 1, the second gets 2, and so on.
				int bandLevel = 0;
				foreach (ReportPtoMotionTaskTable table in tables)
				{
					// The table title sits at level + 1 under the section's tocTitle and carries
					// empty bookmark text.
					var tableTitleOptions = new TitleOptions(table.Address, level + 1, tocTitle) { WidthF = width, BookmarkText = string.Empty };
					XRControl tableTocTitle;
					Band tableTitle = new TitleBandOptions(tableTitleOptions).CreateBand(out tableTocTitle);

					var properties = new TableBandOptions { Level = 1, FormatOptions = CellFormatOptions.KeyValueFormatOptions, Values = table.ToValues() };
					var steps = new TableBandOptions { Level = 2, FormatOptions = stepFormat, Values = table.Steps() };

					// Inside each detail band the title comes first, then the properties at Level
					// 1, then the steps at Level 2.
					var detail = new SombDetailReportBand { Level = ++bandLevel };
					detail.Bands.AddRange(new Band[] { tableTitle, properties.CreateBand(width), steps.CreateBand(width) });
					Bands.AddRange(new Band[] { detail });
				}
			}
		}
		#endregion
	}
}
