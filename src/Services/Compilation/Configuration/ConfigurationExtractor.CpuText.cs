/*
 * Builds the text form of a controller's hardware configuration, one overload per kind of device
 * or protocol entity. Each overload creates a ReportRepositoryBase, asks it for the entity's
 * report data, and turns the key/value pairs into ConfigurationDatas. It then stores them as
 * ConfigurationObjectContext entries in the shared DeviceObjectsConfiguration, under the given
 * ConfigurationViewType. The serial line overload also dispatches by protocol to a second
 * overload, so one call can fill two view types. Context id -1 marks the single general-settings
 * entry of a view, while other entries carry a device id, port number or counter index.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration
{
    using Controllers.ModuleEditor;
    using Controllers.ModuleReport;
    using Controllers.ModuleReport.Utils;
    using Entities.PLCObjects;
    using Entities.PLCObjects.DeviceEntities;
    using Entities.PLCObjects.FunctionBlocks;
    using Entities.PLCObjects.Network;
    using Entities.PLCObjects.SerialLine;
    using Entities.Report;
    using ProjectComparison;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// It extracts the configuration from a PLC object
    /// </summary>
    internal partial class ConfigurationExtractor : IConfigurationExtractor
    {
        /// <summary>
        /// It builds the hardware tree text of a modbus is not editable device
        /// </summary>
        /// <param name="configurationText">The configuration text</param>
        /// <param name="hardwareTreeItemType">Type of the hardware tree item.</param>
        /// <param name="modbusEntity">The modbus entity.</param>
        private static void BuildHardwareTextConfiguration(DeviceObjectsConfiguration configurationText, ConfigurationViewType hardwareTreeItemType, ModbusEntity modbusEntity)
        {
            // The repository is created per call and not kept, so each overload is self-contained.
            var repository = new ReportRepositoryBase();
            var modbusData = repository.GetModbusTcpSlave(modbusEntity);

            // The view type key is added without a prior ContainsKey check, unlike the serial line
            // overload.
            configurationText.Add(hardwareTreeItemType, new List<ConfigurationObjectContext>());

            // General Modbus settings are collected first but appended only after all remote
            // devices. In the final list the device contexts therefore come before the -1 context.
            var consConfigurationDatas =
                modbusData.ToValues().OfType<KeyValueData>().Select(
                    data => new ConfigurationDatas(data.Key, data.Value)).ToList();

            // With no devices on the entity, only the -1 general context is added for this view.
            // The loop below reads from the report data's RemoteServersValues, not from
            // modbusEntity.Devices, which only gates it.
            if (modbusEntity.Devices.Any())
            {
                // Property names handed to FormatsFilter with each format list before the list is
                // walked; only entries whose PropertyName matches a real public property of the
                // row produce output below.
                var cellFormatOptions = new List<CellFormatOptions>
                {
                    new CellFormatOptions { PropertyName = "Name" },
                    new CellFormatOptions { PropertyName = "Comment" },
                    new CellFormatOptions { PropertyName = "RequestId" },
                    new CellFormatOptions { PropertyName = "ChannelId" }
                };


                foreach (var device in modbusData.RemoteServersValues().OfType<ReportModbusRemoteServerData>())
                {

                    // Each device context starts with a header line whose key is empty and whose
                    // value is the formatted device id. The other lines of that device appear
                    // under it.
                    var configurationDatasIoScanner = new List<ConfigurationDatas> { new ConfigurationDatas(string.Empty, string.Format(Common.CommonResources.LocalizationResources.compareDeviceIdFormat, device.DeviceId)) };

                    configurationDatasIoScanner.AddRange(device.ToValues(true).Select(keyValueData => new ConfigurationDatas(keyValueData.Key, keyValueData.Value)).ToList());


                    // Every init request adds its own header line, then one line per format entry,
                    // in the order of the format list.
                    foreach (var item in device.IoScannerInitRequestData)
                    {
                        // The format list is fetched and filtered again for each request rather
                        // than once per device.
                        var ioScannerInitRequestFormat = KReport.IoScannerInitRequestFormat;
                        FormatsFilter(ioScannerInitRequestFormat, cellFormatOptions);

                        // The offset is normalised through NumberBaseHelper and written back into
                        // the report item, so the item itself is changed, not just the text
                        // output.
                        item.Offset = NumberBaseHelper.NumberToUshort(item.Offset).ToString();
                        item.InitializationValue = item.InitializationValue;

                        configurationDatasIoScanner.Add(new ConfigurationDatas(string.Empty, string.Format(Common.CommonResources.LocalizationResources.compareInitRequestIdFormat, item.RequestId)));

                        foreach (var format in ioScannerInitRequestFormat)
                        {
                            // Reflection matches the format's PropertyName against the item's
                            // public properties by exact, case-sensitive name. A format entry with
                            // no matching property is skipped silently.
                            var propertyItem = item.GetType().GetProperties().FirstOrDefault(p => p.Name == format.PropertyName);
                            if (propertyItem != null)
                            {
                                var value = propertyItem.GetGetMethod().Invoke(item, null);
                                // A property whose getter returns null adds no line, so rows can
                                // have fewer lines than the format list has entries.
                                if (value != null)
                                {
                                    configurationDatasIoScanner.Add(new ConfigurationDatas(format.Header, value.ToString()));
                                }
                            }
                        }
                    }

                    // Channels follow the init requests for the same device and use the channel
                    // format list, with the same header-then-properties pattern.
                    foreach (var item in device.IoScannerChannelData)
                    {
                        var ioScannerInitRequestFormat = KReport.IoScannerChannelFormat;
                        FormatsFilter(ioScannerInitRequestFormat, cellFormatOptions);

                        // Both read and write offsets are normalised and written back into the
                        // channel item before its properties are read.
                        item.ReadOffset = NumberBaseHelper.NumberToUshort(item.ReadOffset).ToString();
                        item.WriteOffset = NumberBaseHelper.NumberToUshort(item.WriteOffset).ToString();
                        
                        configurationDatasIoScanner.Add(new ConfigurationDatas(string.Empty, string.Format(Common.CommonResources.LocalizationResources.compareChannelIdFormat, item.ChannelId)));

                        foreach (var format in ioScannerInitRequestFormat)
                        {
                            var propertyItem = item.GetType().GetProperties().FirstOrDefault(p => p.Name == format.PropertyName);
                            if (propertyItem != null)
                            {
                                var value = propertyItem.GetGetMethod().Invoke(item, null);
                                if (value != null)
                                {
                                    configurationDatasIoScanner.Add(new ConfigurationDatas(format.Header, value.ToString()));
                                }
                            }
                        }
                    }

                    // The device id string becomes the context id. int.Parse throws if DeviceId is
                    // not a plain integer, stopping the whole build.
                    configurationText[hardwareTreeItemType].Add(new ConfigurationObjectContext(int.Parse(device.DeviceId), configurationDatasIoScanner));
                }
            }

            configurationText[hardwareTreeItemType].Add(
                new ConfigurationObjectContext(-1, consConfigurationDatas));
        }

        /// <summary>
        /// It builds the hardware tree text of a controller base object
        /// </summary>
        /// <param name="configurationText">The configuration text</param>
        /// <param name="hardwareTreeItemType">Type of the hardware tree item.</param>
        /// <param name="controllerBaseObject">The controller base object.</param>
        private static void BuildHardwareTextConfiguration(DeviceObjectsConfiguration configurationText, ConfigurationViewType hardwareTreeItemType, ControllerBaseObject controllerBaseObject)
        {
            // Ethernet settings of the controller become one general context with id -1. Entries
            // that are not KeyValueData are dropped by OfType.
            var repository = new ReportRepositoryBase();
            var ethernetData = repository.GetEthernetData(controllerBaseObject);

            configurationText.Add(hardwareTreeItemType, new List<ConfigurationObjectContext>());

            configurationText[hardwareTreeItemType].Add(
                new ConfigurationObjectContext(
                    -1, ethernetData.ToValues().ToList().OfType<KeyValueData>().Select(
                        data => new ConfigurationDatas(data.Key, data.Value)).ToList()));
        }

        /// <summary>
        /// It builds the hardware tree text of an Ethernet/IP entity
        /// </summary>
        /// <param name="configurationText">The configuration text</param>
        /// <param name="hardwareTreeItemType">Type of the hardware tree item.</param>
        /// <param name="ethernetIpEntity">The ethernet IP entity.</param>
        private static void BuildHardwareTextConfiguration(DeviceObjectsConfiguration configurationText, ConfigurationViewType hardwareTreeItemType, EthernetIpEntity ethernetIpEntity)
        {
            // Ethernet/IP protocol settings are stored the same way: a single -1 context holding
            // the KeyValueData pairs only.
            var repository = new ReportRepositoryBase();
            var ethernetIpData = repository.GetEthernetIpProtocol(ethernetIpEntity);

            configurationText.Add(hardwareTreeItemType, new List<ConfigurationObjectContext>());

            configurationText[hardwareTreeItemType].Add(
                new ConfigurationObjectContext(
                    -1, ethernetIpData.ToValues().OfType<KeyValueData>().Select(
                        data => new ConfigurationDatas(data.Key, data.Value)).ToList()));
        }

        /// <summary>
        /// It builds the hardware tree text of a serial line entity object
        /// </summary>
        /// <param name="configurationText">The configuration text</param>
        /// <param name="hardwareTreeItemType">Type of the hardware tree item.</param>
        /// <param name="serialLineEntity">The serial line entity object.</param>
        /// <param name="portNumber">The port number.</param>
        private static void BuildHardwareTextConfiguration(DeviceObjectsConfiguration configurationText, ConfigurationViewType hardwareTreeItemType, SerialLineEntity serialLineEntity, int portNumber)
        {
            // The serial line report data supplies both physical and protocol settings for the
            // port's context.
            var reportRepository = new ReportRepositoryBase();
            var serialLineData = reportRepository.GetSerialLineData(serialLineEntity);

            // The key is only created when missing, so several serial ports can each add a
            // context, keyed by portNumber, to the same view type.
            if (!configurationText.ContainsKey(hardwareTreeItemType))
            {
                configurationText.Add(hardwareTreeItemType, new List<ConfigurationObjectContext>());
            }

            // Physical settings come first, then protocol settings, concatenated into one list for
            // the port.
            configurationText[hardwareTreeItemType].Add(
                new ConfigurationObjectContext(
                    portNumber,
                    serialLineData.ToPhysicalSettingsValues(true).Concat(serialLineData.ToProtocolSettingsValues()).
                        Select(
                            data => new ConfigurationDatas(data.Key, data.Value)).ToList()));

            // After the port itself, the protocol's own settings are built under a
            // protocol-specific view type. A protocol with no case here adds nothing more.
            switch (serialLineEntity.Protocol)
            {
                case Protocol.ASCII:
                    BuildHardwareTextConfiguration(
                       configurationText,
                       ConfigurationViewType.SerialLineProtocolAscii,
                       serialLineEntity.AsciiEntity);
                    break;
                case Protocol.Display:
                    BuildHardwareTextConfiguration(
                       configurationText,
                       ConfigurationViewType.SerialLineProtocolDisplay,
                       serialLineEntity.DisplayEntity);
                    break;
                // Unlike the other cases, the serial line entity itself is passed rather than a
                // protocol sub-entity.
                case Protocol.IoScanner:
                    BuildHardwareTextConfiguration(
                       configurationText,
                       ConfigurationViewType.SerialLineProtocolIoScanner,
                       serialLineEntity);
                    break;
                // This reaches the Modbus overload above, so Modbus remote devices on a serial
                // line get their own contexts under SerialLineProtocolModbus.
                case Protocol.Modbus:
                    BuildHardwareTextConfiguration(
                       configurationText,
                       ConfigurationViewType.SerialLineProtocolModbus,
                       serialLineEntity.ModbusEntity);
                    break;
            }
        }

        /// <summary>
        /// It builds the hardware tree text of a high speed counter object
        /// </summary>
        /// <param name="configurationText">The configuration text</param>
        /// <param name="hardwareTreeItemType">Type of the hardware tree item.</param>
        /// <param name="highSpeedCounters">The high speed counter list.</param>
        /// <param name="subroutineNumbersByName">The subroutine numbers by subroutine name.</param>
        private static void BuildHardwareTextConfiguration(DeviceObjectsConfiguration configurationText, ConfigurationViewType hardwareTreeItemType, IEnumerable<HighSpeedCounter> highSpeedCounters, Dictionary<string, int> subroutineNumbersByName)
        {
            // One context per high speed counter, keyed by the counter's Index. Its lines are, in
            // order: general properties, thresholds with their optional details, inputs, then
            // outputs with their flags.
            configurationText.Add(hardwareTreeItemType, new List<ConfigurationObjectContext>());
            var reportRepository = new ReportRepositoryBase();
            foreach (var item in highSpeedCounters)
            {
                var reportHighSpeedCounterData = reportRepository.GetHighSpeedCounterData(item);

                // Only KeyValueData entries of the general properties are kept.
                var configurationDatas = reportHighSpeedCounterData.GetGeneralProperties().OfType<KeyValueData>().Select(
                        keyValueData => new ConfigurationDatas(keyValueData.Key, keyValueData.Value)).ToList();

                // Each threshold adds its name/value line, followed by up to four detail lines. A
                // detail that is null or empty is left out rather than shown blank.
                foreach (var threshold in reportHighSpeedCounterData.Thresholds.OfType<ReportHighSpeedCounterData.HscThreshold>())
                {
                    configurationDatas.Add(new ConfigurationDatas(threshold.Name, threshold.Value));

                    if (!string.IsNullOrEmpty(threshold.Event))
                    {
                        configurationDatas.Add(new ConfigurationDatas(Common.CommonResources.LocalizationResources.lblEvent, threshold.Event));
                    }

                    if (!string.IsNullOrEmpty(threshold.Trigger))
                    {
                        configurationDatas.Add(new ConfigurationDatas(Common.CommonResources.LocalizationResources.lblTrigger, threshold.Trigger));
                    }

                    if (!string.IsNullOrEmpty(threshold.Priority))
                    {
                        configurationDatas.Add(new ConfigurationDatas(Common.CommonResources.LocalizationResources.lblPriority, threshold.Priority));
                    }

                    if (!string.IsNullOrEmpty(threshold.Subroutine))
                    {
                        // A subroutine name found in the map is shown as the default numbered
                        // name. For example, a name mapped to 3 is shown as DefaultSubroutineName
                        // formatted with 3. Unknown names are shown as given.
                        var subroutine = subroutineNumbersByName.ContainsKey(threshold.Subroutine) ? string.Format(Common.CommonResources.LocalizationResources.DefaultSubroutineName, subroutineNumbersByName[threshold.Subroutine]) : threshold.Subroutine;
                        configurationDatas.Add(new ConfigurationDatas(Common.CommonResources.LocalizationResources.Subroutine, subroutine));
                    }
                }

                // Inputs contribute just name and address, one line each.
                configurationDatas.AddRange(reportHighSpeedCounterData.Inputs.OfType<ReportHighSpeedCounterData.HscInput>().Select(
                        hscInput => new ConfigurationDatas(hscInput.Name, hscInput.Address)));

                // Each output adds its address line followed by three Yes/No lines. A flag reads
                // Yes for any non-empty string and No for null or empty, so the string's actual
                // content is not shown.
                foreach (var output in reportHighSpeedCounterData.Outputs.OfType<ReportHighSpeedCounterData.HscOutput>())
                {
                    configurationDatas.Add(new ConfigurationDatas(output.Name, output.Address));
                    configurationDatas.Add(new ConfigurationDatas(Common.CommonResources.LocalizationResources.lblLessThanS0, !string.IsNullOrEmpty(output.LessThanS0) ? Common.CommonResources.LocalizationResources.Yes : Common.CommonResources.LocalizationResources.No));
                    configurationDatas.Add(new ConfigurationDatas(Common.CommonResources.LocalizationResources.lblGreaterOrEqualThanS0, !string.IsNullOrEmpty(output.GreaterOrEqualThanS0) ? Common.CommonResources.LocalizationResources.Yes : Common.CommonResources.LocalizationResources.No));
                    configurationDatas.Add(new ConfigurationDatas(Common.CommonResources.LocalizationResources.lblGreaterOrEqualThanS1, !string.IsNullOrEmpty(output.GreaterOrEqualThanS1) ? Common.CommonResources.LocalizationResources.Yes : Common.CommonResources.LocalizationResources.No));
                }

                // The context is added under the view created at the start. An empty counter list
                // therefore still leaves an empty list for this view type.
                configurationText[hardwareTreeItemType].Add(
                    new ConfigurationObjectContext(
                        item.Index,
                        configurationDatas));
            }
        }
    }
}
