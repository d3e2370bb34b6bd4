/*
 * Builds the PTO motion-task section. It consists of a title, a key/value table of the allocation
 * count, a table of all motion-task rows, and then one nested band per motion task with its own
 * title and a one-row table. Create reads the repository object inside a using block, so its rows
 * and its Allocated value are taken before the object is disposed. When there are no rows, Create
 * returns null and sets tocTitle to null. MotionTaskPtoReport receives the finished properties and
 * rows and links each per-task title under the section's table-of-contents entry.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	class ReportPtoMotionTaskPtoFactory : IReportFactory
	{
		#region IReportFactory Members

		public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
		{
			// Everything read from motionTaskPtos, including Allocated below, must happen inside
			// this block, because the object is disposed when the block ends.
			using (var motionTaskPtos = reportRepository.GetPtoMotionTaskPto())
			{
				var motionTaskPtosValues = motionTaskPtos.ToValues().ToArray();
				if (motionTaskPtosValues.Length == 0)
				{
					tocTitle = null;
					return null;
				}

				// Allocated is formatted with the invariant culture, so the number prints the same
				// whatever the current culture is.
				IEnumerable<TableListData> properties = new[]
				{
					new KeyValueData(LocalizationResources.Allocated, motionTaskPtos.Allocated.ToString(CultureInfo.InvariantCulture)), 
				};

				var report = new MotionTaskPtoReport(tocParent, width, level,properties,motionTaskPtosValues ,out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
				return new SombSubReport { ReportSource = report };
			}
		}

		#endregion

		#region Report

		class MotionTaskPtoReport : SombReport
		{
			internal MotionTaskPtoReport(XRControl tocParent, float width, int level, IEnumerable<TableListData> properties, TableListData[] values, out XRControl tocTitle)
			{

                var titleOptions = new TitleOptions(LocalizationResources.lblMotionTaskPto, level, tocParent, true, false) { WidthF = width };
				var titleBandOptions = new TitleBandOptions(titleOptions);
				var titleBand = titleBandOptions.CreateBand(out tocTitle);
				Bands.AddRange(new[] { titleBand });
                
				{
                    // The key/value table takes Level 1 and the full row table takes Level 2. The
                    // per-task bands below use levels from 4 upward, so none of them reuse these
                    // values.
                    var subReport_header = new TableBandOptions()
                    {
                        Level = 1,
                        FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                        Values = properties
                    };
                    var subReport_detail = new TableBandOptions()
                    {
                        Level = 2,
                        FormatOptions = KReport.PTOFormat,
                        Values = values
                    };

                    var subBandHeader = subReport_header.CreateBand(width);
                    var subBandDetail = subReport_detail.CreateBand(width);

                    Bands.AddRange(new[] { subBandHeader, subBandDetail });
                }

                XRControl parent;
                // level_ is raised before each use, so the first motion task gets detail level 4,
                // the second 5, and so on.
                var level_ = 3;

				// Cast requires every row to be a ReportPtoMotionTaskPto; a row of any other type
				// throws InvalidCastException here.
				var motionTasks = values.Cast<ReportPtoMotionTaskPto>().ToArray();
				foreach (var motionTask in motionTasks)
				{
					// Each task title is placed under the section's tocTitle with empty bookmark
					// text, and it reuses the section's level value.
					titleOptions = new TitleOptions(motionTask.Address, level, tocTitle, true, false) { WidthF = width, BookmarkText = string.Empty };
					titleBandOptions = new TitleBandOptions(titleOptions);
					var titleBandMotion = titleBandOptions.CreateBand(out parent);
					
                    var subReport_header = new TableBandOptions
                    {
                        FormatOptions = KReport.MotionTaskPtoFormat,
                        Values = new[] { motionTask }
                    };
					//header
					var subBandHeader = subReport_header.CreateBand(width);

                    level_ += 1;

					// The task's title and its one-row table are grouped into one
					// SombDetailReportBand, so each motion task becomes its own nested unit.
					var detailReportMotion = new SombDetailReportBand { Level = level_ };

					detailReportMotion.Bands.AddRange(new XRControl[] { titleBandMotion, subBandHeader });
					Bands.AddRange(new[] { detailReportMotion });
				}
                   
			}
		}
		#endregion

	}
}
