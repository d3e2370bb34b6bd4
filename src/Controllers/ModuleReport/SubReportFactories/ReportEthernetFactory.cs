/*
 * Builds the Ethernet settings sub-report for controllers whose catalogue entry has Ethernet. The
 * Create overload without an entity always returns null, so this section comes only from the
 * entity overload. That overload needs the resolved device to be a ControllerBaseObject, and its
 * catalogue item, looked up by Reference, must pass CatalogHelper.HasEthernet. EthernetReport
 * turns the repository's Ethernet data into key/value rows. ReportControl.BuildFrom then builds
 * the title, the table and a no-data label from those options.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    #region Using directives

    using JaldeMex.Automation.SoMachineBasic.ReportTool;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
    using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;

    using DevExpress.XtraReports.UI;

    using Microsoft.Practices.ServiceLocation;


    #endregion

    public class ReportEthernetFactory : IReportFactory2
    {
        #region Constants and Fields

        /// <summary>
        /// This static readonly field is resolved when the type is initialised, so the service
        /// locator must be configured before the factory is first used. Otherwise initialisation
        /// throws.
        /// </summary>
        private static readonly ICatalogueService CatalogueService = ServiceLocator.Current.GetInstance<ICatalogueService>();

        #endregion

        #region IReportFactory2 Members

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport,
            XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // With no entity to read from, this overload produces no section and no
            // table-of-contents entry.
            tocTitle = null;
            return null;
        }

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport,
            XRControl tocParent, float width, float height, int level, bool isFirstChild, BaseEntity baseEntity, out XRControl tocTitle)
        {
            var deviceObject = EntityHelper.GetDeviceObjectFromBaseEntity(baseEntity);
            if(deviceObject == null)
            {
                tocTitle = null;
                return null;
            }

            var controllerBase = deviceObject as ControllerBaseObject;
            // The catalogue lookup runs before the controller check, so deviceObject.Reference is
            // read even for devices that are not controllers.
            var device = CatalogueService.GetCatalogueItem(deviceObject.Reference);
            // A device that is not a controller, a reference missing from the catalogue, or a
            // catalogue entry without Ethernet each give null, so the section is left out.
            if(controllerBase == null || device == null || !CatalogHelper.HasEthernet(device))
            {
                tocTitle = null;
                return null;
            }

            var report = new EthernetReport(reportRepository, controllerBase, width, tocParent, out tocTitle, level)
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

        #region Nested type: EthernetReport

        private class EthernetReport : SombReport
        {
            #region Constructors and Destructors

            internal EthernetReport(IReportRepository repository, ControllerBaseObject deviceObject, float width,
                XRControl tocParent, out XRControl tocTitle, int level = 1)
            {
                Version = KReport.Version;

                // The title spans the full width that was passed in.
                var titleOptions = new TitleOptions(LocalizationResources.TreeItemNameEthernet, level, tocParent, true, false)
                {
                    WidthF = width
                };

                // The no-data text sits 33 units down at full width and goes to BuildFrom together
                // with the table options.
                var noDataOptions = new LabelOptions(LocalizationResources.NoDataDefine)
                {
                    TopF = 33,
                    WidthF = width
                };
                var tableOptions = new TableBandOptions
                {
                    Values = repository.GetEthernetData(deviceObject).ToValues(),
                    FormatOptions = CellFormatOptions.KeyValueFormatOptions
                };

                // BuildFrom also returns the title control through tocTitle, which Create passes
                // back to its caller.
                var bands = ReportControl.BuildFrom(width, false, titleOptions, tableOptions, noDataOptions, out tocTitle);

                Bands.AddRange(bands);
            }

            #endregion
        }

        #endregion
    }
}
