/*
 * Builds the holding-register section for one sub-report. Create passes the repository, the
 * sub-report and the layout values to HoldingRegisterReport and wraps the result in a
 * SombSubReport that takes the page's paper kind and orientation. The nested report first adds a
 * title band, which also returns the table-of-contents entry through tocTitle. It then adds a
 * table band of the rows the repository returns for the sub-report's Guid. Unlike the factories
 * that check for empty data, Create here returns a section even when there are no rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	public class ReportHoldingRegisterFactory : IReportFactory
	{
		#region IReportFactory Members

        public JaldeMex.Automation.SoMachineBasic.ReportTool.SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, DevExpress.XtraReports.UI.XRControl tocParent, float width, float height, int level, bool isFirstChild, out DevExpress.XtraReports.UI.XRControl tocTitle)
		{
			var report = new HoldingRegisterReport(reportRepository, subReport, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
			return new ReportTool.SombSubReport { ReportSource = report };
		}

		#endregion

		#region Report

		class HoldingRegisterReport : ReportTool.SombReport
		{
			internal HoldingRegisterReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
			{
				var titleOptions = new Utils.TitleOptions(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblHoldingRegisterTree, level, tocParent, true, true) { WidthF = width };
				var titleBandOptions = new Utils.TitleBandOptions(titleOptions);
				// The title band is added before the table band so that it prints above the rows.
				var titleBand = titleBandOptions.CreateBand(out tocTitle);
				Bands.AddRange(new[] { titleBand });
				var data = reportRepository.GetHoldingRegister(subReport.Guid).ToArray();

                var tableBand = new Utils.TableBandOptions { FormatOptions = Utils.KReport.HoldingRegisterFormat, Values = data };

				var subBand = tableBand.CreateBand(width);

				Bands.AddRange(new[] { subBand });
			}
		}
		#endregion
	}
}
