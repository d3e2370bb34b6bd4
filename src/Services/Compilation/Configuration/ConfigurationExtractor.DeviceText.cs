/*
 * Turns hardware configuration objects into labelled text rows, grouped by view type inside a
 * DeviceObjectsConfiguration. The objects covered are serial-line IO scanner settings,
 * optional-module flags, bus coupler devices and generic PLC objects. Each builder registers a new
 * list under the view type it is given. It then appends ConfigurationObjectContext entries, each
 * pairing a numeric identifier with an ordered list of ConfigurationDatas label/value pairs. The
 * IO scanner and generic PLC builders read values by reflection, matching property names from
 * KReport format options that FormatsFilter has first trimmed of generated columns.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration
{
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

using Common.CommonCore;
using Common.CommonHelper;
using Common.CommonResources;
using Common.CommonUtility;
using Controllers.ModuleEditor;
using Controllers.ModuleEditor.ViewModels;
using Controllers.ModuleReport.Utils;

using Entities;
using Entities.PLCObjects;
using Entities.PLCObjects.DeviceEntities;
using Entities.PLCObjects.SerialLine;
using Entities.Report;
using static Entities.Report.ReportSerialLineData;


using Services;
using Services.ProjectComparison;


/// <summary>
/// Extract Configuration.
/// </summary>
internal partial class ConfigurationExtractor : IConfigurationExtractor
    {
        #region Methods

        #region Instance Methods

        /// <summary>
        /// Build Hardwareconfigurationtext. 
        /// </summary>
        /// <param name="configurationText"> Configurationtext Field.</param>
        /// <param name="hardwareTreeItemType"> Hardwaretreeitemtype Field.</param>
        /// <param name="serialLineEntity"> Seriallineentity Field.</param>
        private static void BuildHardwareTextConfiguration(DeviceObjectsConfiguration configurationText, ConfigurationViewType hardwareTreeItemType, SerialLineEntity serialLineEntity)
        {
            // The list registered here gets one context per IO scanner device found on the serial
            // line.
            configurationText.Add(hardwareTreeItemType, new List<ConfigurationObjectContext>());
            // The settings wrapper built from the serial line entity supplies the devices walked
            // below; each device carries its own init requests and channels.
            var ioScannerProtocolSettingsData = new IoScannerProtocolSettingsData(serialLineEntity);
            // These property names are handed to FormatsFilter together with the init request and
            // channel formats. RequestId and ChannelId are instead shown as section header rows
            // added further down.
            var devicesFormatOptions = new List<CellFormatOptions>
                                           {
                                               new CellFormatOptions() { PropertyName = "Name" },
                                               new CellFormatOptions() { PropertyName = "Comment" },
                                               new CellFormatOptions() { PropertyName = "RequestId" },
                                               new CellFormatOptions() { PropertyName = "ChannelId" }
                                           };
            foreach (IoScannerDeviceData ioScannerDevice in ioScannerProtocolSettingsData.IoScannerDeviceData)
            {
                // Every device block opens with a header pair that has an empty label and the
                // device id formatted through compareDeviceIdFormat, so a reader can see where
                // each device starts.
                var deviceDatas = new List<ConfigurationDatas> { new ConfigurationDatas(string.Empty, string.Format(LocalizationResources.compareDeviceIdFormat, ioScannerDevice.DeviceId)) };

                // Treat the IoScanner Table Cells
                deviceDatas.AddRange(ioScannerDevice.ToValues(true).Select(keyValueData => new ConfigurationDatas(keyValueData.Key, keyValueData.Value)).ToList());

                // Init request rows follow the device's own table cells, each request introduced
                // by its own header row.
                foreach (var ioScannerInitRequestData in ioScannerDevice.IoScannerInitRequestData)
                {
                    // The format list is fetched from KReport and filtered again for every init
                    // request.
                    var formatsInitRequest = KReport.IoScannerInitRequestFormat;

                    // Remove generated columns
                    FormatsFilter(formatsInitRequest, devicesFormatOptions);

                    // Convert offset to an unsigned short value
                    ioScannerInitRequestData.Offset = NumberBaseHelper.NumberToUshort(ioScannerInitRequestData.Offset).ToString();

                    // Offset was overwritten on the data object itself just above, so the
                    // reflection loop below reads the converted unsigned short text rather than
                    // the raw value.
                    deviceDatas.Add(new ConfigurationDatas(string.Empty, string.Format(LocalizationResources.compareInitRequestIdFormat, ioScannerInitRequestData.RequestId)));
                    // Rows are emitted in the order of the format list, with the format's Header
                    // as label.
                    foreach (var format in formatsInitRequest)
                    {
                        // The property is matched by exact name. A format with no public property
                        // of that name produces no row.
                        var propInfo = ioScannerInitRequestData.GetType().GetProperties().FirstOrDefault(p => p.Name == format.PropertyName);
                        if (propInfo != null)
                        {
                            // A property whose getter returns null is skipped, so the row count
                            // can be lower than the format count.
                            var propvalue = propInfo.GetGetMethod().Invoke(ioScannerInitRequestData, null);
                            if (propvalue != null)
                            {
                                deviceDatas.Add(new ConfigurationDatas(format.Header, propvalue.ToString()));
                            }
                        }
                    }
                }

                // Channel rows come after all init request rows of the same device.
                foreach (var ioScannerChannelData in ioScannerDevice.IoScannerChannelData)
                {
                    // As with init requests, the channel format list is fetched and filtered once
                    // per channel.
                    var formatsChannel = KReport.IoScannerChannelFormat;

                    // Remove generated columns
                    FormatsFilter(formatsChannel, devicesFormatOptions);

                    // Convert offsets to unsigned short values
                    ioScannerChannelData.ReadOffset = NumberBaseHelper.NumberToUshort(ioScannerChannelData.ReadOffset).ToString();
                    // Both read and write offsets are rewritten in place before the reflection
                    // loop below reads them.
                    ioScannerChannelData.WriteOffset = NumberBaseHelper.NumberToUshort(ioScannerChannelData.WriteOffset).ToString();

                    // The channel header row uses compareChannelIdFormat with the channel's id,
                    // mirroring the init request header.
                    deviceDatas.Add(new ConfigurationDatas(string.Empty, string.Format(LocalizationResources.compareChannelIdFormat, ioScannerChannelData.ChannelId)));
                    // Channel values are read by property name in format order, the same way as
                    // init requests.
                    foreach (var format in formatsChannel)
                    {
                        // Unmatched property names and null values are skipped here too.
                        var propInfo = ioScannerChannelData.GetType().GetProperties().FirstOrDefault(p => p.Name == format.PropertyName);
                        if (propInfo != null)
                        {
                            var propvalue = propInfo.GetGetMethod().Invoke(ioScannerChannelData, null);
                            if (propvalue != null)
                            {
                                deviceDatas.Add(new ConfigurationDatas(format.Header, propvalue.ToString()));
                            }
                        }
                    }
                }

                // int.Parse throws FormatException if DeviceId is not integer text; otherwise the
                // device id becomes the context identifier.
                configurationText[hardwareTreeItemType].Add(new ConfigurationObjectContext(int.Parse(ioScannerDevice.DeviceId), deviceDatas));
            }
        }

        /// <summary>
        /// Build Hardwareconfigurationtext. 
        /// </summary>
        /// <param name="configurationText"> Configurationtext Field.</param>
        /// <param name="hardwareTreeItemType"> Hardwaretreeitemtype Field.</param>
        /// <param name="serialLineDisplayEntity"> Seriallinedisplayentity Field.</param>
        private static void BuildHardwareTextConfiguration(DeviceObjectsConfiguration configurationText, ConfigurationViewType hardwareTreeItemType, SerialLineDisplayEntity serialLineDisplayEntity)
        {
        }

        /// <summary>
        /// Build Hardwareconfigurationtext. 
        /// </summary>
        /// <param name="configurationText"> Configurationtext Field.</param>
        /// <param name="hardwareTreeItemType"> Hardwaretreeitemtype Field.</param>
        /// <param name="serialLineAsciiEntity"> Seriallineasciientity Field.</param>
        private static void BuildHardwareTextConfiguration(DeviceObjectsConfiguration configurationText, ConfigurationViewType hardwareTreeItemType, AsciiEntity serialLineAsciiEntity)
        {
        }

        /// <summary>
        /// Build Moduletextconfiguration. 
        /// </summary>
        /// <param name="configurationText"> Configurationtext Field.</param>
        /// <param name="hardwareTreeItemType"> Hardwaretreeitemtype Field.</param>
        /// <param name="moduleExtensionObject"> Moduleextensionobject Field.</param>
        private static void BuildModuleTextConfiguration(DeviceObjectsConfiguration configurationText, ConfigurationViewType hardwareTreeItemType, ModuleExtensionObject moduleExtensionObject)
        {
            // The module view holds a single entry with identifier -1.
            configurationText.Add(hardwareTreeItemType, new List<ConfigurationObjectContext>());
            // The only pair is the optional-module label with Yes or No, taken from IsOptionnal.
            configurationText[hardwareTreeItemType].Add(new ConfigurationObjectContext(-1, new List<ConfigurationDatas> { new ConfigurationDatas(LocalizationResources.lblOptionalModule, moduleExtensionObject.IsOptionnal ? LocalizationResources.Yes : LocalizationResources.No) }));
        }

        /// <summary>
        /// Build Buscouplertextconfiguration. 
        /// </summary>
        /// <param name="configurationText"> Configurationtext Field.</param>
        /// <param name="hardwareTreeItemType"> Hardwaretreeitemtype Field.</param>
        /// <param name="ioScannerEntity"> Ioscannerentity Field.</param>
        private static void BuildBusCouplerTextConfiguration(DeviceObjectsConfiguration configurationText, ConfigurationViewType hardwareTreeItemType, SerialLineIoScannerDeviceEntity ioScannerEntity)
        {
            // A bus coupler produces one context holding a fixed set of pairs.
            configurationText.Add(hardwareTreeItemType, new List<ConfigurationObjectContext>());

            string addressText = string.Empty;
            // The address is turned into text once; that text is both the shown value and the
            // input to the label choice below.
            string addressValue = ioScannerEntity.SlaveAddress.ToString();

            // The label depends on whether the address text contains a dot: "12.3" is shown under
            // lblAddress, while "12" is shown under headerSlaveAddress.
            if (addressValue.Contains("."))
            {
                addressText = LocalizationResources.lblAddress;
            }
            else
            {
                addressText = LocalizationResources.headerSlaveAddress;
            }

            // The pairs appear in a fixed order: device id, name, device type name, address, then
            // response time.
            var serialDataList = new List<ConfigurationDatas>
                    {
                        new ConfigurationDatas(LocalizationResources.DeviceId, ioScannerEntity.DeviceId.ToString()),
                        new ConfigurationDatas(LocalizationResources.headerName, ioScannerEntity.Name.ToString()),
                        new ConfigurationDatas(LocalizationResources.DeviceTypeName, ioScannerEntity.DeviceTypeName.ToString()),
                        new ConfigurationDatas(addressText, addressValue),
                        new ConfigurationDatas(LocalizationResources.labelResponseTime, ioScannerEntity.ResponseTime.ToString()),
                    };

            // The reset variable pair is appended last, and only when a reset variable is set.
            if (ioScannerEntity.ResetVariable != null)
            {
                serialDataList.Add(new ConfigurationDatas(LocalizationResources.headerResetVariable, ioScannerEntity.ResetVariable.ToString()));
            }

            // Like the module view, the bus coupler entry uses -1 as its identifier.
            configurationText[hardwareTreeItemType].Add(new ConfigurationObjectContext(-1, serialDataList));
        }

        /// <summary>
        /// Builds the hardware text configuration.
        /// </summary>
        /// <typeparam name="T">A type of PLC object datas.</typeparam>
        /// <param name="configurationText">Object to fill with informations.</param>
        /// <param name="deviceType">The type of device.</param>
        /// <param name="hardwareTreeItemType">The type of hardware tree item.</param>
        /// <param name="plcObjects">The list of PLC objects.</param>
        /// <param name="subroutineNumbersByName">List of available directions taken during extraction.</param>
        /// <param name="projectDescriptor">the project context</param>
        private static void BuildHardwareTextConfiguration<T>(DeviceObjectsConfiguration configurationText, DeviceType deviceType, ConfigurationViewType hardwareTreeItemType, IEnumerable<T> plcObjects, Dictionary<string, int> subroutineNumbersByName, ProjectDescriptor projectDescriptor)
            where T : BasePlcObject
        {
            // The generic builder gives every PLC object its own context in this view's list.
            configurationText.Add(hardwareTreeItemType, new List<ConfigurationObjectContext>());

            foreach (var plcObject in plcObjects)
            {
                // Format options depend on device type, view type and project descriptor. They are
                // fetched and filtered afresh for each object.
                var formatsCompl = KReport.GetHardwareFormatOptions(deviceType, hardwareTreeItemType, projectDescriptor);

                // Remove generated columns
                FormatsFilter(formatsCompl);

                var plcObjectDatas = new List<ConfigurationDatas>();

                foreach (var format in formatsCompl)
                {
                    // Properties are looked up on the runtime type of each object, so properties
                    // of subclasses of T can match format names.
                    var propInfo = plcObject.GetType().GetProperties().FirstOrDefault(p => p.Name == format.PropertyName);
                    if (propInfo != null)
                    {
                        var header = format.Header;
                        // A null value produces no row, as in the IO scanner builder.
                        var propvalue = propInfo.GetGetMethod().Invoke(plcObject, null);

                        if (propvalue != null)
                        {
                            // The branches compare exact types. A bool? property is neither bool
                            // nor an enum, so it falls through to the last branch and prints its
                            // raw text.
                            if (propInfo.PropertyType == typeof(bool))
                            {
                                plcObjectDatas.Add(new ConfigurationDatas(header, (bool)propvalue ? LocalizationResources.Yes : LocalizationResources.No));
                            }
                            else if (propInfo.PropertyType == typeof(DynamiqueEnumType))
                            {
                                // DynamiqueEnumType is tested before the generic enum branch and
                                // is shown by its Name.
                                plcObjectDatas.Add(new ConfigurationDatas(header, ((DynamiqueEnumType)propvalue).Name.ToString(CultureInfo.InvariantCulture)));
                            }
                            else if (propInfo.PropertyType.IsEnum)
                            {
                                // Plain enum values go through GetLocalizedStringValue instead of
                                // their raw names.
                                plcObjectDatas.Add(new ConfigurationDatas(header, GetLocalizedStringValue((Enum)propvalue)));
                            }
                            else
                            {
                                // Add default subroutine number or value
                                var valueSt = subroutineNumbersByName.ContainsKey(propvalue.ToString()) ? string.Format(LocalizationResources.DefaultSubroutineName, subroutineNumbersByName[propvalue.ToString()]) : propvalue.ToString();
                                // If the value's text is a key of subroutineNumbersByName, the
                                // mapped number replaces it. For example, with "Foo" mapped to 3,
                                // a property holding "Foo" is shown as DefaultSubroutineName
                                // formatted with 3; any other value keeps its own text.
                                plcObjectDatas.Add(new ConfigurationDatas(header, valueSt));
                            }
                        }
                    }
                }

                // Each context is identified by the PLC object's Index, and the contexts keep the
                // order of the input sequence.
                configurationText[hardwareTreeItemType].Add(new ConfigurationObjectContext(plcObject.Index, plcObjectDatas));
            }
        }

        #endregion

        #endregion
    }
}
