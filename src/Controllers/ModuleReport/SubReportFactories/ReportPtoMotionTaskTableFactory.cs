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
			// The sequence is materialized once so the emptiness check and the report constructor
			// both see the same items.
			ReportPtoMotionTaskTable[] reportPtoMotionTaskTables = reportRepository.GetPtoMotionTaskTable().ToArray();
			if (reportPtoMotionTaskTables.Length == 0)
			{
				// With no rows the section is dropped; callers get a null sub-report and a null
				// table-of-contents title and must handle both.
				tocTitle = null;
				return null;
			}
			// The page setup is copied onto every sub-report so its paper size and orientation
			// match the parent report.
			var report = new MotionTaskTableReport(tocParent, width, height, level, reportPtoMotionTaskTables, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
			return new SombSubReport { ReportSource = report };
		}

		#endregion

		#region Report

		partial class MotionTaskTableReport : SombReport
		{
		}
		#endregion
	}
}
