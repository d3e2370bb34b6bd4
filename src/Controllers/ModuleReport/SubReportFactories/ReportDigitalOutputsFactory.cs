/*
 * Builds the digital outputs table sub-report for a device, in the same way as the inputs factory.
 * The Create overload without an entity uses the current project's CPU. The entity overload
 * returns null when no device is found or it has no digital outputs. ReportDigitalOutputs chooses
 * among four column formats: CPU or non-CPU, and with or without a fallback column. The choice
 * depends on the project's CPU behaviour and management level. The repository supplies the output
 * rows, and ReportControl.TableBand builds the title and table bands.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    #region Using Directives

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    using DevExpress.XtraReports.UI;

    using System.Collections.Generic;

    #endregion

    internal class ReportDigitalOutputsFactory : IReportFactory2
    {
        #region IReportFactory2 Members

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport,
            XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // Every property in this chain down to Cpu must be non-null, or this call throws.
            return Create(reportRepository, pageSetup, subReport, tocParent, width, height, level, isFirstChild,
                SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu, out tocTitle);
        }

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport,
            XRControl tocParent, float width, float height, int level, bool isFirstChild, BaseEntity baseEntity, out XRControl tocTitle)
        {
            DeviceObject deviceObject = EntityHelper.GetDeviceObjectFromBaseEntity(baseEntity);
            // With no device or zero outputs, both the sub-report and tocTitle are null, so the
            // section is left out.
            if(deviceObject == null || deviceObject.DigitalOutputs.Count == 0)
            {
                tocTitle = null;
                return null;
            }
            
            // The page setup supplies the paper kind and orientation. level is passed through to
            // set the title's table-of-contents depth.
            var report = new ReportDigitalOutputs(reportRepository, deviceObject, width, tocParent, out tocTitle, level)
                             {
                                 PaperKind = pageSetup.PaperKind,
                                 Landscape = pageSetup.IsLandscape,
                                 KeepTogether = true
                             };

            var sub = new SombSubReport
                          {
                              ReportSource = report
                          };

            return sub;
        }

        #endregion

        #region Nested type: ReportDigitalOutputs

        private class ReportDigitalOutputs : SombReport
        {
            #region Constants and Fields

            private const int UsedSize = 63;
            private const int AddressSize = 62;
            private const int StatusSize = 80;
            private const int FallbackSize = 184;

            #endregion

            #region Constructors and Destructors



            internal ReportDigitalOutputs(IReportRepository repository, DeviceObject deviceObject, float width, 
                XRControl tocParent, out XRControl tocTitle, int level = 1)
		    {
                List<CellFormatOptions> formatOptions;

                // Only a CpuDeviceObject gets the CPU formats; every other device type gets the
                // non-CPU formats.
                if (deviceObject is CpuDeviceObject)
                {
                    // The fallback format is used when outputs are not maintained on fallback, or
                    // when the current management level supports fallback on maintain. For
                    // example, MaintainOnFallback true with no such support selects the format
                    // without fallback; MaintainOnFallback false always selects the format with
                    // fallback.
                    formatOptions = !SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.CpuBehavior.MaintainOnFallback
                                    || Supports.SupportsFallbackOnMaintain(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel)
                                        ? KReport.CpuDigitalOutputsWithFallbackFormat
                                        : KReport.CpuDigitalOutputsWithoutFallbackFormat;
                }
                else
                {
                    // The same rule as above, applied to the non-CPU formats.
                    formatOptions = !SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.CpuBehavior.MaintainOnFallback
                                    || Supports.SupportsFallbackOnMaintain(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel)
                                        ? KReport.NoCpuDigitalOutputsWithFallbackFormat
                                        : KReport.NoCpuDigitalOutputsWithoutFallbackFormat;
                }

                // The rows come from the repository for this device, and the same level value is
                // given to the table and to the title.
                var tableOptions = new TableBandOptions
                {
                    Level = level,
                    Values = repository.GetDigitalOutputFrom(deviceObject),
                    FormatOptions = formatOptions
                };

                var titleOptions = new TitleOptions(LocalizationResources.DigitalOutputs, level, tocParent);

                var titleBandOptions = new TitleBandOptions(titleOptions, false);

                // The bands start at top 0. TableBand also returns the title control through
                // tocTitle.
                var bands = ReportControl.TableBand(0, width, tableOptions, titleBandOptions, out tocTitle);

                Bands.AddRange(bands);
            }

            #endregion
        }

        #endregion
    }
}
