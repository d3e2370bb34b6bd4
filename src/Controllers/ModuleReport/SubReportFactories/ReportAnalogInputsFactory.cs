using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using JaldeMex.Automation.SoMachineBasic.Entities;
using PageSetup = JaldeMex.Automation.SoMachineBasic.Entities.Report.PageSetup;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// Creates the report to print all analog inputs.
    /// </summary>
    internal class ReportAnalogInputsFactory : IReportFactory2
    {
        /// <summary>
        /// Creates the report to print all analog inputs.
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
        /// <returns>The report to print the analog inputs.</returns>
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
        /// inputs. Callers must therefore handle a missing subreport and a missing
        /// table-of-contents entry.
        /// </summary>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, BaseEntity baseEntity, out XRControl tocTitle)
        {
            var deviceObject = EntityHelper.GetDeviceObjectFromBaseEntity(baseEntity);
            if (deviceObject == null || deviceObject.AnalogInputs.Count == 0)
            {
                tocTitle = null;
                return null;
            }

            // KeepTogether asks the printer not to split this sub report across pages where it
            // fits.
            var report = new ReportAnalogInputs(reportRepository, deviceObject, width,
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

        /// <summary>
        /// This report holds the title and the table bands that ReportControl.TableBand builds from
        /// the repository rows.
        /// </summary>
        private class ReportAnalogInputs : SombReport
        {
            internal ReportAnalogInputs(
                IReportRepository repository, DeviceObject deviceObject,
                float width, XRControl tocParent, out XRControl tocTitle, int level = 1)
            {
                var optionsValues = new TableBandOptions()
                {
                    Level = level,
                    Values = repository.GetAnalogInputFrom(deviceObject),
                    FormatOptions = KReport.AnalogInputsFormat
                };

                var titleOptions = new TitleOptions(LocalizationResources.AnalogInputs,
                                                    level, tocParent, true, true)
                {
                    WidthF = width
                };

                // The false flag passed with the title options is handed to TitleBandOptions
                // unchanged.
                var titleBandOptions = new TitleBandOptions(titleOptions, false);
                var report = ReportControl.TableBand(0, width, optionsValues, titleBandOptions, out tocTitle);

                // Adds all analog inputs.
                Bands.AddRange(report);
            }
        }
    }
}
