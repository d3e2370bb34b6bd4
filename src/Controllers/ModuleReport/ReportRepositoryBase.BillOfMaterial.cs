/*
 * Builds report content from the configured Plc. GetSubReportElement returns the entities for one
 * named sub-report section, and GetBomData assembles a bill of material grouped into CPU,
 * cartridges, modules and bus couplers. Bus couplers are taken from two sources, the serial-line
 * IO scanner devices and the Modbus TCP slave devices of the CPU's Ethernet configuration. Modules
 * plugged into those couplers are merged into the same Modules set as the PLC's own extensions.
 * Each entry is converted by CreateDeviceData or CreateBusCouplerData, which look up the catalog
 * Device to get the image path and description.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
  /// <summary>
  /// Class for ReportRepositoryBase
  /// </summary>
  public partial class ReportRepositoryBase : IReportRepository
  {
    #region Interface Implementation

    /// <summary>
    /// Gets the sub report element.
    /// </summary>
    /// <param name="subReportElement">The sub report element.</param>
    /// <returns>IEnumerable{BaseEntity}.</returns>
    public IEnumerable<BaseEntity> GetSubReportElement(string subReportElement)
    {
      // Starts empty, so a section key matching no case returns an empty list rather than null.
      var result = new List<BaseEntity>();
      switch (subReportElement)
      {
        case "PLC":
          result.Add(Plc);
          break;
        case "CARTRIDGE":
          // Each cartridge slot is checked separately, so this section yields zero, one or two
          // entries.
          if (Plc.Cartridge1 != null)
            result.Add(Plc.Cartridge1);
          if (Plc.Cartridge2 != null)
            result.Add(Plc.Cartridge2);
          break;
        case "EXTENSION":
          result.AddRange(Plc.Extensions);
          break;
        case "BUSCOUPLER":
          // Only the first bus coupler from each source is added, so this section holds at most
          // two entries, with the serial one before the TCP one.
          if (ModbusBusCouplerAvailable)
          {
            result.Add(Plc.SerialLineConfiguration.IoScannerEntity.Devices.Where(x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler).ToList()[0]);
          }
          if (EipBusCouplerAvailable)
          {
            result.Add(Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices.Where(x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler).ToList()[0]);
          }
          break;
        case "BUSCOUPLER_1_MODULES":
          if (ModbusBusCouplerAvailable)
          {
            // Modules of the first serial coupler come before those of the first TCP coupler in
            // the concatenated result.
            result.AddRange(Plc.SerialLineConfiguration.IoScannerEntity.Devices.Where(x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler).ToList()[0].ModulesExtensionObject);
          }
          if (EipBusCouplerAvailable)
          {
            result.AddRange(Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices.Where(x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler).ToList()[0].ModulesExtensionObject);
          }
          break;
        case "BUSCOUPLER_2_MODULES":
          // This section uses the coupler at index 1 of each source and is guarded by a count
          // check rather than the availability flags. For example, with three serial couplers only
          // the second one contributes its modules here.
          if (Plc.SerialLineConfiguration.IoScannerEntity.Devices.Where(x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler).ToList().Count > 1)
          {
            result.AddRange(Plc.SerialLineConfiguration.IoScannerEntity.Devices.Where(x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler).ToList()[1].ModulesExtensionObject);
          }
          if (Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices.Where(x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler).ToList().Count > 1)
          {
            result.AddRange(Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices.Where(x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler).ToList()[1].ModulesExtensionObject);
          }
          break;
      }

      return result;
    }

    /// <summary>
    /// Gets the bom data.
    /// </summary>
    /// <returns>ReportBillOfMaterialData.</returns>
    public ReportBillOfMaterialData GetBomData()
    {
      // The Cpu set always has exactly one entry; the cast relies on CreateDeviceData returning
      // CpuData when given a CpuDeviceObject.
      var reportData = new ReportBillOfMaterialData { Cpu = new HashSet<ReportBillOfMaterialData.CpuData> { (ReportBillOfMaterialData.CpuData)CreateDeviceData(Plc.Cpu) } };

      // Cartridges stays null when both slots are empty, so consumers must handle null as well as
      // an empty set.
      if (Plc.Cartridge1 != null || Plc.Cartridge2 != null)
      {
        reportData.Cartridges = new HashSet<ReportBillOfMaterialData.CartridgeData>();
        if (Plc.Cartridge1 != null)
        {
          reportData.Cartridges.Add((ReportBillOfMaterialData.CartridgeData)CreateDeviceData(Plc.Cartridge1));
        }
        if (Plc.Cartridge2 != null)
        {
          reportData.Cartridges.Add((ReportBillOfMaterialData.CartridgeData)CreateDeviceData(Plc.Cartridge2));
        }
      }

      // Modules is left null when there are no extensions; the coupler sections below may still
      // create it.
      if (Plc.Extensions != null && Plc.Extensions.Count > 0)
      {
        reportData.Modules = new HashSet<ReportBillOfMaterialData.ModuleData>();
        foreach (var extension in Plc.Extensions)
        {
          var moduleData =
            (ReportBillOfMaterialData.ModuleData)
              CreateDeviceData(extension);
          if (moduleData != null)
          {
            reportData.Modules.Add(moduleData);
          }
        }
      }

      ReportBillOfMaterialData.BusCouplerData serialBusCouplerData;
      ReportBillOfMaterialData.ModuleData serialCouplerModuleData;
      // Serial-line bus couplers: each becomes a BusCouplerData entry, and its attached modules go
      // into Modules.
      if (Plc.SerialLineConfiguration.IoScannerEntity.Devices.Any(
        x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler))
      {
        // BusCouplers is created lazily, so it remains null when neither source has a bus coupler.
        if (reportData.BusCouplers == null)
        {
          reportData.BusCouplers = new HashSet<ReportBillOfMaterialData.BusCouplerData>();
        }

        foreach (var device in Plc.SerialLineConfiguration.IoScannerEntity.Devices.Where(x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler))
        {
          serialBusCouplerData = (ReportBillOfMaterialData.BusCouplerData)CreateBusCouplerData(device);
          reportData.BusCouplers.Add(serialBusCouplerData);
          if (device.ModulesExtensionObject != null && device.ModulesExtensionObject.Count > 0)
          {
            // Created here as well because the extension block above leaves Modules null when the
            // PLC has no extensions.
            if (reportData.Modules == null)
            {
              reportData.Modules = new HashSet<ReportBillOfMaterialData.ModuleData>();
            }

            foreach (var extension in device.ModulesExtensionObject)
            {
              serialCouplerModuleData =
                (ReportBillOfMaterialData.ModuleData)
                  CreateDeviceData(extension);
              // Coupler modules share the Modules set with the PLC's extensions, so the bill of
              // material does not record which coupler a module belongs to.
              reportData.Modules.Add(serialCouplerModuleData);
            }
          }
        }
      }

      ReportBillOfMaterialData.BusCouplerData tcpBusCouplerData;
      ReportBillOfMaterialData.ModuleData tcpCouplerModuleData;
      // Modbus TCP bus couplers are handled the same way as the serial ones and are added after
      // them; the BusCouplers and Modules sets may already exist at this point.
      if (Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices.Any(
        x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler))
      {
        if (reportData.BusCouplers == null)
        {
          reportData.BusCouplers = new HashSet<ReportBillOfMaterialData.BusCouplerData>();
        }

        foreach (var device in Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices.Where(x => x.DeviceGeneralType == IoScannerDeviceType.BusCoupler))
        {
          tcpBusCouplerData = (ReportBillOfMaterialData.BusCouplerData)CreateBusCouplerData(device);
          reportData.BusCouplers.Add(tcpBusCouplerData);
          if (device.ModulesExtensionObject != null && device.ModulesExtensionObject.Count > 0)
          {
            if (reportData.Modules == null)
            {
              reportData.Modules = new HashSet<ReportBillOfMaterialData.ModuleData>();
            }

            foreach (var extension in device.ModulesExtensionObject)
            {
              tcpCouplerModuleData =
                (ReportBillOfMaterialData.ModuleData)
                  CreateDeviceData(extension);
              reportData.Modules.Add(tcpCouplerModuleData);
            }
          }
        }
      }

      return reportData;
    }

    /// <summary>
    /// Creates bus coupler data from device entity
    /// </summary>
    /// <param name="deviceEntity">Device entity</param>
    /// <returns>Device data</returns>
    private static ReportBillOfMaterialData.DeviceData CreateBusCouplerData(SerialLineIoScannerDeviceEntity deviceEntity)
    {
      // Catalog data is looked up by the device type name, which is also used as the Reference
      // below.
      Device device = FindDeviceFrom(deviceEntity.DeviceTypeName);
      // The flag passed to the image lookup is true only when the type name is exactly "TM3BCSL".
      string imagePath = PlcHelper.GetBusCouplerImagePath(device, deviceEntity.DeviceTypeName == "TM3BCSL");

      var deviceData = new ReportBillOfMaterialData.BusCouplerData
                         {
                           ImagePath = imagePath,
                           Reference = deviceEntity.DeviceTypeName,
                           Description = ReportRepositoryBase.GetDescription(device)
                         };

      return deviceData;
    }

    /// <summary>
    /// Creates data from device object
    /// </summary>
    /// <param name="deviceObject">Device object</param>
    /// <returns>Device data</returns>
    private static ReportBillOfMaterialData.DeviceData CreateDeviceData(DeviceObject deviceObject)
    {
      // The catalog Device supplies the image path and description in every branch below.
      Device device = FindDeviceFrom(deviceObject);
      // The type checks run in a fixed order, CPU first and then cartridge; any other object falls
      // through to ModuleData.
      CpuDeviceObject cpuDeviceObject = deviceObject as CpuDeviceObject;
      if (cpuDeviceObject != null)
      {
        var cpuData = new ReportBillOfMaterialData.CpuData
                        {
                          ImagePath = PlcHelper.GetImagePath(device, false),
                          Reference = deviceObject.Reference,
                          Description = GetDescription(device),
                          PowerCapacity =
                            string.Format(LocalizationResources.ConsumptionsDescription,
                                          cpuDeviceObject.Capacity5V, cpuDeviceObject.Capacity24V)
                        };
        return cpuData;
      }

      var cartridgeDevice = deviceObject as CartridgeObject;
      if (cartridgeDevice != null)
      {
        var cartridgeData = new ReportBillOfMaterialData.CartridgeData
        {
          ImagePath = PlcHelper.GetImagePath(device, false),
          Reference = deviceObject.Reference,
          Description = GetDescription(device)
        };
        return cartridgeData;
      }

      // Only this fallback branch records power consumption, the expander flag and the optional
      // marker; the CPU branch records capacity alone and the cartridge branch records no power
      // data.
      var deviceData = new ReportBillOfMaterialData.ModuleData
                         {
                           ImagePath = PlcHelper.GetImagePath(device, false),
                           Reference = deviceObject.Reference,
                           Description = GetDescription(device),
                           PowerConsumption =
                             string.Format(LocalizationResources.ConsumptionsDescription,
                                           deviceObject.Consumption5V, deviceObject.Consumption24V),
                           PowerCapacity =
                             string.Format(LocalizationResources.ConsumptionsDescription, deviceObject.Capacity5V,
                                           deviceObject.Capacity24V),
                           IsExpander = deviceObject.IsExpander,
                           Optional =
                             IsOptional(deviceObject)
                               ? LocalizationResources.lblOptionalModule
                               : string.Empty
                         };

      return deviceData;
    }

    #endregion
  }
}
