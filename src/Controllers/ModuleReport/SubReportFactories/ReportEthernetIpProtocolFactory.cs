/*
 * Builds the Ethernet/IP protocol sub-report for a controller. The entity-aware Create overload
 * resolves the entity to a device object and requires it to be a controller whose Ethernet
 * configuration has Ethernet/IP enabled; if any of that is missing, it returns null with a null
 * table-of-contents title. Otherwise the nested report asks the repository for the protocol data
 * and lays it out as a titled key-value table band, whose title control goes back to the caller as
 * the contents entry.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    internal class ReportEthernetIpProtocolFactory : IReportFactory2
    {
        #region IReportFactory2

        /// <summary>
        /// With no entity there is nothing to report on, so this overload always yields no
        /// sub-report and no contents title.
        /// </summary>
        public SombSubReport Create(
            IReportRepository reportRepository,
            PageSetup pageSetup,
            SubReport subReport,
            XRControl tocParent,
            float width,
            float height,
            int level,
            bool isFirstChild,
            out XRControl tocTitle)
        {
            tocTitle = null;

            return null;
        }
        public SombSubReport Create(
            IReportRepository reportRepository,
            PageSetup pageSetup,
            SubReport subReport,
            XRControl tocParent,
            float width,
            float height,
            int level,
            bool isFirstChild,
            BaseEntity baseEntity,
            out XRControl tocTitle)
        {
            var deviceObject = EntityHelper.GetDeviceObjectFromBaseEntity(baseEntity);

            if (deviceObject == null)
            {
                tocTitle = null;

                return null;
            }
            
            var controllerObject = deviceObject as ControllerBaseObject;

            // Checked link by link, so a controller with no Ethernet configuration, no Ethernet/IP
            // settings, or the protocol switched off produces no sub-report at all rather than an
            // empty table.
            if (controllerObject == null || controllerObject.EthernetConfiguration == null || controllerObject.EthernetConfiguration.EthernetIpEntity == null || !controllerObject.EthernetConfiguration.EthernetIpEntity.EthernetIpEnabled)
            {
                tocTitle = null;

                return null;
            }
            
            // The out parameter is passed straight into the nested constructor, which assigns it,
            // so tocTitle is set on this path as well.
            var report = new EthernetIpProtocolReport(
                reportRepository,
                controllerObject.EthernetConfiguration.EthernetIpEntity,
                width,
                tocParent,
                out tocTitle,
                level: level)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape
            };

            // Asks the layout engine to keep the report's bands together on one page where they
            // fit.
            report.KeepTogether = true;

            return new SombSubReport { ReportSource = report };
        }
        #endregion

        #region private member

        private class EthernetIpProtocolReport : SombReport
        {
            #region Constructors

            internal EthernetIpProtocolReport(
                IReportRepository repository,
                EthernetIpEntity entity,
                float width,
                XRControl tocParent,
                out XRControl tocTitle,
                int level = 1)
            {
                // The repository turns the entity into the data rows, which are then converted to
                // the table's cell values and shown in key-value format.
                var data = repository.GetEthernetIpProtocol(entity);

                var tableOptions = new TableBandOptions
                {
                    Level = level,
                    Values = data.ToValues(),
                    FormatOptions = CellFormatOptions.KeyValueFormatOptions
                };

                // The localized title carries the nesting level and tocParent, which tie the title
                // into the table of contents under its parent entry.
                var titleOptions = new TitleOptions(LocalizationResources.EthernetIpProtocol, level, tocParent, true, false) {WidthF = width};
                var titleBandOptions = new TitleBandOptions(titleOptions, false);

                // The band starts at vertical offset 0 and fills the given width; the title
                // control created for it comes back through tocTitle.
                var bands = ReportControl.TableBand(0, width, tableOptions, titleBandOptions, out tocTitle);

                this.Bands.AddRange(bands);
            }

            #endregion
        }

        #endregion
    }
}
