using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Entities;
using PageSetup = JaldeMex.Automation.SoMachineBasic.Entities.Report.PageSetup;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// Creates the report to print all analog outputs.
    /// </summary>
    internal class ReportAnalogOutputsFactory : IReportFactory2
    {
        /// <summary>
        /// Creates the report to print all analog outputs.
        /// </summary>
        /// <param name="reportRepository">The report repository is used to fetch all the datas needed for the sub report.</param>
        /// <param name="pageSetup">The pageSetup indicated how much room is available for this report.</param>
        /// <param name="subReport">The DTO representing the subReport.</param>
        /// <param name="tocParent">The parent of the Table of Content item.</param>
        /// <param name="width">The width available for the report.</param>
        /// <param name="height">Unused.</param>
        /// <param name="level">Indicate the level of the Table of Content.</param>
        /// <param name="isFirstChild">Indicate if this is the first sub report in the parent.</param>
        /// <param name="tocTitle">Return the report element representing the Table of Content item.</param>
        /// <returns>The report to print the analog outputs.</returns>
        public SombSubReport Create(IReportRepository reportRepository,
            PageSetup pageSetup, SubReport subReport, XRControl tocParent,
            float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // Without a target entity, the report covers the CPU of the current project's
            // controller.
            var baseEntity = SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu;

            return Create(reportRepository, pageSetup, subReport, tocParent, width,
                height, level, isFirstChild, baseEntity, out tocTitle);
        }

        /// <summary>
        /// Returns null with a null tocTitle when the entity has no device object or no analog
        /// outputs. Callers must handle a missing subreport.
        /// </summary>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, BaseEntity baseEntity, out XRControl tocTitle)
        {
            var deviceObject = EntityHelper.GetDeviceObjectFromBaseEntity(baseEntity);
            if (deviceObject == null || deviceObject.AnalogOutputs.Count == 0)
            {
                tocTitle = null;
                return null;
            }

            var report = new ReportAnalogOutputs(reportRepository, deviceObject, width,
                        tocParent, out tocTitle, level)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape,
                KeepTogether = true
            };

            // Creates the report sub report.
            return new SombSubReport()
            {
                ReportSource = report
            };
        }

        private class ReportAnalogOutputs : SombReport
        {
            internal ReportAnalogOutputs(
                IReportRepository repository, DeviceObject deviceObject,
                float width, XRControl tocParent, out XRControl tocTitle, int level = 1)
            {
                // The layout without the fallback columns is chosen only when maintain-on-fallback
                // is set and the project's management level does not support fallback on maintain.
                // Every other case keeps the fallback columns.
                var formatOption = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.CpuBehavior.MaintainOnFallback &&
                    !JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsFallbackOnMaintain(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel) ?
                    KReport.AnalogOutputWithoutFallbackFormat :
                    KReport.AnalogOutputWithFallbackFormat;

                var optionsValues = new TableBandOptions()
                {
                    Level = level,
                    // Gets the values which will be printed in the sub report.
                    Values = repository.GetAnalogOutputFrom(deviceObject),
                    FormatOptions = formatOption,
                };

                var titleOptions = new TitleOptions(LocalizationResources.AnalogOutputs,
                                                    level, tocParent, true, true)
                {
                    WidthF = width
                };

                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                // Unlike the inputs report, this passes string.Empty as the final argument to
                // TableBand.
                var report = ReportControl.TableBand(0, width, optionsValues, titleBandOptions, out tocTitle, string.Empty);
                Bands.AddRange(report);
            }
        }
    }
}
