using System;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using LibUsbDotNet;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.CustomerSoftware.IdqsFoundations;
using JaldeMex.CtrlIo.CommonTM3BCUtilities;
using JaldeMex.CtrlIo.ModularDeviceUtilities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Display;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    public partial class ReportRepositoryBase : IReportRepository
    {
        /// <summary>
        /// Current runtime project context
        /// </summary>
        protected static JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext CurrentContext
        {
            // Every static accessor here reads the shared singleton at call time, so the values
            // follow whichever project is open when the report is built.
            get { return JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance; }
        }

        /// <summary>
        /// Current open project
        /// </summary>
        protected static JaldeMex.Automation.SoMachineBasic.Entities.ProjectDescriptor CurrentProject
        {
            get { return JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.CurrentProject; }
        }

        /// <summary>
        /// PLC Object from the current opened project
        /// </summary>
        protected static JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcEntity Plc
        {
            // Throws if no project is open or the project has no hardware configuration, because
            // the chain is not guarded.
            get { return JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc; }
        }

        /// <summary>
        /// Catalog service gives the way for searching all devices available in ESS and all information about them  
        /// </summary>
        protected static JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog.ICatalogueService CatalogueService
        {
            get
            {
                // The service is looked up on every access, so callers that read this property
                // twice may trigger two locator lookups; the "as" cast yields null when the
                // registered instance does not implement ICatalogueService.
                return ServiceLocator.Current.GetInstance(typeof(JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog.ICatalogueService))
                    as JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog.ICatalogueService;
            }
        }

        /// <summary>
        /// Find the Directory name of current application path (without filename)
        /// </summary>
        /// <returns>return the directory of the the application path.</returns>
        protected static string GetApplicationDirectory()
        {
            // CodeBase is a URI string, not a file path, so the scheme prefix must be removed
            // before the path can be split into directory and file name.
            string applicationpath = Assembly.GetExecutingAssembly().GetName().CodeBase;
            // Only the three-slash form is stripped; any other CodeBase form reaches
            // GetDirectoryName unchanged, and "/" separators are accepted there as well as "\".
            if (applicationpath.Contains("file:///"))
            {
                applicationpath = applicationpath.Replace("file:///", string.Empty);
            }

            // Returns the folder of the executing assembly, which is this business assembly, not
            // necessarily the folder of the process's main executable.
            return System.IO.Path.GetDirectoryName(applicationpath);
        }

        /// <summary>
        /// Tries to find the device in device catalog
        /// </summary>
        /// <param name="deviceObject"> Device from project to have catalog device</param>
        private static JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog.Device FindDeviceFrom(JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities.DeviceObject deviceObject)
        {
            // A missing catalogue service gives null rather than an exception, so callers must
            // treat null as "not found in catalogue" as well as "no service". The deviceObject
            // argument itself must not be null, since its Reference is read.
            if (null != CatalogueService)
            {
                return CatalogueService.GetCatalogueItem(deviceObject.Reference);
            }

            return null;
        }

        /// <summary>
        /// Tries to find the device in device catalog
        /// </summary>
        /// <param name="reference">reference of the device</param>
        private static JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog.Device FindDeviceFrom(string reference)
        {
            // Same null contract as the DeviceObject overload; the reference string is passed to
            // the catalogue without any check.
            if (null != CatalogueService)
            {
                return CatalogueService.GetCatalogueItem(reference);
            }

            return null;
        }

        /// <summary>
        /// Gets the device's description 
        /// </summary>
        private static string GetDescription(JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog.Device device)
        {
            // Each link of the chain may be absent, so a device missing from the catalogue or
            // lacking informations prints as an empty description instead of failing the report.
            if ((null != device) && (null != device.Informations) && (device.Informations.Description != null))
            {
                return device.Informations.Description.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true if the device can be deactivated; otherwise, false.
        /// </summary>
        private static bool IsOptional(DeviceObject device)
        {
            // Only module extensions carry the optional flag; any other device type, or a null
            // device, counts as not optional.
            ModuleExtensionObject moduleObj = device as ModuleExtensionObject;
            return (null != moduleObj) && moduleObj.IsOptionnal;
        }

        #region Modbus source property access

        /// <summary>
        /// Obtains a value indicating whether [Modbus bus coupler available in scanner.]
        /// </summary>
        /// <value>
        ///   <c>true</c> if [Modbus bus coupler available scanner.]; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// This purpose is to inspect if this project hardware location [in the Modbus SL devices].
        /// </remarks>
        private bool ModbusBusCouplerAvailable
        {
            get
            {
                // Throws if the PLC has no serial line configuration or no scanner entity, since
                // none of the chain is null-checked. An empty device list gives false.
                return (Plc.SerialLineConfiguration.IoScannerEntity.Devices.Any(x => (x.DeviceGeneralType == IoScannerDeviceType.BusCoupler)));
            }
        }

        /// <summary>
        /// Obtains a value indicating whether [Ethernet IP bus coupler available in scanner.]
        /// </summary>
        /// <value>
        ///   <c>true</c> if [Ethernet IP bus coupler available scanner.]; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// This purpose is to inspect if this project hardware location [in the Ethernet/Ethernet IP].
        /// </remarks>
        private bool EipBusCouplerAvailable
        {
            get
            {
                // Reads the Modbus TCP slave device list under the CPU's Ethernet configuration;
                // as with the serial case, an empty list gives false and a missing link in the
                // chain throws.
                return (Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices.Any(x => (x.DeviceGeneralType == IoScannerDeviceType.BusCoupler)));
            }
        }

        #endregion
    }
}
