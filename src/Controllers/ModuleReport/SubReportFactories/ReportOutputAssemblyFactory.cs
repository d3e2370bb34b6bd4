/*
 * Builds an assembly section for one sub-report from a localized title and the repository rows for
 * the sub-report's Guid. Create wraps OutputAssemblyReport in a SombSubReport that takes the
 * page's paper kind and orientation, and it returns that section even when there are no rows. The
 * nested report adds its title band first, which yields the table-of-contents entry through
 * tocTitle. It then adds one table band that always uses the OutputAssemblyFormat columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	public class ReportOutputAssemblyFactory : IReportFactory
	{
		#region IReportFactory Members

        public JaldeMex.Automation.SoMachineBasic.ReportTool.SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, DevExpress.XtraReports.UI.XRControl tocParent, float width, float height, int level, bool isFirstChild, out DevExpress.XtraReports.UI.XRControl tocTitle)
		{
			var report = new OutputAssemblyReport(reportRepository, subReport, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
			return new ReportTool.SombSubReport { ReportSource = report };
		}

		#endregion

		#region Report

		class OutputAssemblyReport : ReportTool.SombReport
		{
			internal OutputAssemblyReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
			{
				var titleOptions = new Utils.TitleOptions(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblInputAssemblyTree, level, tocParent, true, true) { WidthF = width };
				var titleBandOptions = new Utils.TitleBandOptions(titleOptions);
				// The title band is created and added before the table so that it heads the
				// section.
				var titleBand = titleBandOptions.CreateBand(out tocTitle);
				Bands.AddRange(new[] { titleBand });
				var data = reportRepository.GetInputAssembly(subReport.Guid).ToArray();

                var tableBand = new Utils.TableBandOptions { FormatOptions = Utils.KReport.OutputAssemblyFormat, Values = data };

				var subBand = tableBand.CreateBand(width);

				Bands.AddRange(new[] { subBand });
			}
		}
		#endregion
	}
}
