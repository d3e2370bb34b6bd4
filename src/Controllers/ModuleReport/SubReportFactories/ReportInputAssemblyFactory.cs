/*
 * Builds an assembly section for one sub-report, with its title taken from a localized resource.
 * Create wraps InputAssemblyReport in a SombSubReport that takes the page's paper kind and
 * orientation, and it returns that section even when there are no rows. The nested report adds a
 * title band, whose table-of-contents entry comes back through tocTitle. It then reads the rows
 * for the sub-report's Guid and adds one table band. The column format of that band depends on the
 * current project's CPU fallback settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
	public class ReportInputAssemblyFactory : IReportFactory
	{
		#region IReportFactory Members

        public JaldeMex.Automation.SoMachineBasic.ReportTool.SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, DevExpress.XtraReports.UI.XRControl tocParent, float width, float height, int level, bool isFirstChild, out DevExpress.XtraReports.UI.XRControl tocTitle)
		{
			var report = new InputAssemblyReport(reportRepository, subReport, tocParent, width, level, out tocTitle) { PaperKind = pageSetup.PaperKind, Landscape = pageSetup.IsLandscape };
			return new ReportTool.SombSubReport { ReportSource = report };
		}

		#endregion

		#region Report

		class InputAssemblyReport : ReportTool.SombReport
		{
			internal InputAssemblyReport(IReportRepository reportRepository, SubReport subReport, XRControl tocParent, float width, int level, out XRControl tocTitle)
			{
				var titleOptions = new Utils.TitleOptions(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.lblOutputAssemblyTree, level, tocParent, true, true) { WidthF = width };
				var titleBandOptions = new Utils.TitleBandOptions(titleOptions);
				var titleBand = titleBandOptions.CreateBand(out tocTitle);
				Bands.AddRange(new[] { titleBand });
				// ToArray reads the repository rows once, so the table band holds a fixed set.
				var data = reportRepository.GetOutputAssembly(subReport.Guid).ToArray();

				// The WithoutFallback format is chosen only when the project's CpuBehavior has
				// MaintainOnFallback set and its management level does not support fallback on
				// maintain. In every other case the WithFallback format is used, for example
				// whenever MaintainOnFallback is false.
				var formatOptions = ((Entities.SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.CpuBehavior.MaintainOnFallback && !JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsFallbackOnMaintain(Entities.SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))?Utils.KReport.InputAssemblyWithoutFallbackFormat:Utils.KReport.InputAssemblyWithFallbackFormat);

                var tableBand = new Utils.TableBandOptions { FormatOptions = formatOptions, Values = data };
				var subBand = tableBand.CreateBand(width);

				Bands.AddRange(new[] { subBand });
			}
		}
		#endregion
	}
}
