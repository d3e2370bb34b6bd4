/*
 * Builds the input-register section for one sub-report. Create hands the repository, the
 * sub-report and the layout values to InputRegisterReport and wraps the result in a SombSubReport
 * that takes the page's paper kind and orientation, with or without rows. The nested report places
 * a title band first, returning its table-of-contents entry through tocTitle. It then adds a
 * single table band of the register rows for the sub-report's Guid, formatted according to the
 * current project's fallback settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	public class ReportInputRegisterFactory : IReportFactory
	{
		#region IReportFactory Members

		public JaldeMex.Automation.SoMachineBasic.ReportTool.SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, DevExpress.XtraReports.UI.XRControl tocParent, float width, float height, int level, bool isFirstChild, out DevExpress.XtraReports.UI.XRControl tocTitle)
		{
            var report = new InputRegisterReport(reportRepository, subReport, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape};
			return new ReportTool.SombSubReport { ReportSource = report };
		}

		#endregion

		#region Report

		class InputRegisterReport : ReportTool.SombReport
		{
			internal InputRegisterReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
			{
				var titleOptions = new Utils.TitleOptions(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblInputRegisterTree, level, tocParent, true, true) { WidthF = width };
				var titleBandOptions = new Utils.TitleBandOptions(titleOptions);
				var titleBand = titleBandOptions.CreateBand(out tocTitle);
				Bands.AddRange(new[] { titleBand });
				// The rows are materialized once with ToArray before they are handed to the table
				// band.
				var data = reportRepository.GetInputRegister(subReport.Guid).ToArray();

				// The same condition decides the format in the assembly section. The
				// WithoutFallback format applies only when MaintainOnFallback is on and the
				// project's management level lacks support for fallback on maintain. Otherwise,
				// including whenever MaintainOnFallback is off, the WithFallback format applies.
				var formatOptions = ((Entities.SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.CpuBehavior.MaintainOnFallback && !JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsFallbackOnMaintain(Entities.SoMachineBasicContext.Instance.CurrentProject.ManagementLevel)) ? Utils.KReport.InputRegisterWithoutFallbackFormat : Utils.KReport.InputRegisterWithFallbackFormat);

                var tableBand = new Utils.TableBandOptions { FormatOptions = formatOptions, Values = data };

				var subBand = tableBand.CreateBand(width);

				Bands.AddRange(new[] { subBand });
			}
		}
		#endregion
	}
}
