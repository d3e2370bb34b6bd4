/*
 * Static helpers for the IO scanner view models. They map a device-type value or a reference
 * string to a device category, add up the addresses used by scanner channels and check those
 * totals against the controller's limits, attach or detach change handlers on a remote-server
 * collection, and find the view model for a bus-coupler entity in one of two singleton view
 * models. Address counting feeds the limit check, which warns the user through a dialog box. The
 * subscribe and unsubscribe methods are meant to be called as a pair with the same handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static partial class IoScannerVmHelper
    {
        /// <summary>
        /// The deleted mark
        /// </summary>
        private const string DeletedMark = "@";
        #region public string-related helper methods

        /// <summary>
        /// returns an IoScanner device type derived from the given entity type parameter
        /// </summary>
        public static IoScannerDeviceType ToIoScannerDeviceType(object IoScannerType)
        {
            // The comparison is bound at run time, so a string argument is matched by string
            // equality. A string that matches neither name, such as "IoScannerBusCoupler2", falls
            // through to ExtensionDevice.
            if ((IoScannerType as dynamic) == "IoScannerDrive")
                return IoScannerDeviceType.Drive;
            if ((IoScannerType as dynamic) == "IoScannerBusCoupler")
                return IoScannerDeviceType.BusCoupler;
            return IoScannerDeviceType.ExtensionDevice;
        }

        /// <summary>
        /// Returns false for null, for an empty string and for anything that is not a string;
        /// otherwise it tests only the "TM3BC" prefix, so "TM3BC8TR" counts as a bus coupler.
        /// </summary>
        public static bool IsBusCoupler(object value)
        {
            String vstr = value as String;
            return String.IsNullOrEmpty(vstr) == false && vstr.StartsWith("TM3BC");
        }

        // Total number of: 
        // [0]: % input
        // [1]: % output
        // [2]: %IW input
        // [3]: %QW output
        public static int[] CountIoScannerAddresses(IEnumerable<IoScannerDeviceViewModel> devices)
        {
            // Each slot starts at zero, so an empty device list returns four zeros.
            int[] ioScannerNbAddress;
            ioScannerNbAddress = new int[4];
            foreach (var device in devices)
            {
                foreach (
                    IoScannerChannelViewModel channelvm in
                        device.ChannelsAssistantViewModel.Channels)
                {
                    // Lengths are stored as text and parsed here; int.Parse throws FormatException
                    // if a length is not a whole number. Access types not listed below add
                    // nothing.
                    switch (channelvm.ChannelAdvancedAssistantViewModel.AccessType)
                    {
                        case IoScannerChannelAccessType.Digital_Read:
                        case IoScannerChannelAccessType.Coils_FC_01:
                            ioScannerNbAddress[0] +=
                                int.Parse(channelvm.ChannelAdvancedAssistantViewModel.ReadLength);
                            break;
                        case IoScannerChannelAccessType.Digital_Write:
                        case IoScannerChannelAccessType.Coils_FC_15:
                            ioScannerNbAddress[1] +=
                                int.Parse(channelvm.ChannelAdvancedAssistantViewModel.WriteLength);
                            break;
                        case IoScannerChannelAccessType.Analog_Read:
                        case IoScannerChannelAccessType.Registers_FC_04:
                            ioScannerNbAddress[2] +=
                                int.Parse(channelvm.ChannelAdvancedAssistantViewModel.ReadLength);
                            break;
                        case IoScannerChannelAccessType.Analog_Write:
                        case IoScannerChannelAccessType.Registers_FC_16:
                            ioScannerNbAddress[3] +=
                                int.Parse(channelvm.ChannelAdvancedAssistantViewModel.WriteLength);
                            break;
                        // A read-write channel counts in both register totals. For example,
                        // ReadLength "2" and WriteLength "3" add 2 to slot 2 and 3 to slot 3.
                        case IoScannerChannelAccessType.Analog_Read_Write:
                            ioScannerNbAddress[2] +=
                                int.Parse(channelvm.ChannelAdvancedAssistantViewModel.ReadLength);
                            ioScannerNbAddress[3] +=
                                int.Parse(channelvm.ChannelAdvancedAssistantViewModel.WriteLength);
                            break;
                    }
                }
            }
            return ioScannerNbAddress;
        }

        /// <summary>
        /// Check the IO scanner VM to pre-validate the IO scanner configuration
        /// </summary>
        public static bool CheckIoScannerVm(IEnumerable<IoScannerDeviceViewModel> devicesVM,
            TechnicalConfiguration technicalConfiguration)
        {
            // Slots 0 to 3 are checked against the digital input, digital output, register input
            // and register output maxima, in that order.
            int[] ioScannerNbAddress = CountIoScannerAddresses(devicesVM);

            string messageIoScanner = string.Empty;
            // Only a total strictly above its limit is reported, so a total equal to the maximum
            // passes.
            if (ioScannerNbAddress[0] > technicalConfiguration.ModbusIoScanDigitalInputMax)
                messageIoScanner = String.Format(LocalizationResources.IoScannerMaxAddresses, "%IN",
                    ioScannerNbAddress[0], technicalConfiguration.ModbusIoScanDigitalInputMax);
            if (ioScannerNbAddress[1] > technicalConfiguration.ModbusIoScanDigitalOutputMax)
            {
                // The line break is added only when an earlier limit was already exceeded, which
                // puts each exceeded limit on its own line with no leading or trailing break.
                if (!string.IsNullOrEmpty(messageIoScanner))
                    messageIoScanner += "\r\n";
                messageIoScanner += String.Format(LocalizationResources.IoScannerMaxAddresses, "%QN",
                    ioScannerNbAddress[1], technicalConfiguration.ModbusIoScanDigitalOutputMax);
            }
            if (ioScannerNbAddress[2] > technicalConfiguration.ModbusIoScanRegisterInputMax)
            {
                if (!string.IsNullOrEmpty(messageIoScanner))
                    messageIoScanner += "\r\n";
                messageIoScanner += String.Format(LocalizationResources.IoScannerMaxAddresses, "%IWN",
                    ioScannerNbAddress[2], technicalConfiguration.ModbusIoScanRegisterInputMax);
            }
            if (ioScannerNbAddress[3] > technicalConfiguration.ModbusIoScanRegisterOutputMax)
            {
                if (!string.IsNullOrEmpty(messageIoScanner))
                    messageIoScanner += "\r\n";
                messageIoScanner += String.Format(LocalizationResources.IoScannerMaxAddresses, "%QWN",
                    ioScannerNbAddress[3], technicalConfiguration.ModbusIoScanRegisterOutputMax);
            }

            // A non-empty message means at least one limit was exceeded. The warning is shown
            // before returning false, so callers need not show their own message.
            if (!string.IsNullOrEmpty(messageIoScanner))
            {
                DialogBoxHelper.Display(messageIoScanner, LocalizationResources.warningMessageTitle, JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification.InformationLevel.Warning);
                return false;
            }
            return true;

        }
        public static void UnSubscribeRemoteServer(
            ObservableCollection<ModuleExtensionObject> rsvm,
            NotifyCollectionChangedEventHandler
                EntityListOnPropertyChanged, System.ComponentModel.PropertyChangedEventHandler EntityOnPropertyChanged)
        {
            // Removes the collection handler, then the item handler from each item currently in
            // the collection. The handler instances must be the same ones that were passed to
            // SubscribeRemoteServer, or nothing is removed.
            rsvm.CollectionChanged -= EntityListOnPropertyChanged;
            foreach (var rs in rsvm)
            {
                rs.PropertyChanged -= EntityOnPropertyChanged;
            }

        }
        public static void SubscribeRemoteServer(
            ObservableCollection<ModuleExtensionObject> rsvm,
            NotifyCollectionChangedEventHandler
                EntityListOnPropertyChanged, System.ComponentModel.PropertyChangedEventHandler EntityOnPropertyChanged)
        {
            // Hooks the collection and only the items present at this moment; items added later
            // get no item handler here. Calling this twice attaches each handler twice.
            rsvm.CollectionChanged += EntityListOnPropertyChanged;
            foreach (var rs in rsvm)
            {
                rs.PropertyChanged += EntityOnPropertyChanged;
            }
        }
        public static IoScannerDeviceViewModel ViewModelFromEntity(SerialLineIoScannerDeviceEntity entity)
        {
            // Only bus-coupler entities are looked up; a null entity or any other device type
            // returns null.
            if (entity != null && entity.DeviceGeneralType == IoScannerDeviceType.BusCoupler)
            {
                // The serial-line view model is checked first. When its device list exists, that
                // search result is returned even if it is null, so the Modbus remote servers are
                // searched only when the serial-line instance or its device list is missing.
                if (SerialLineProtocolIoScannerViewModelSingleton.MainInstanceSerialLine != null && SerialLineProtocolIoScannerViewModelSingleton.MainInstanceSerialLine.Devices != null)
                {
                    // Matching is by DeviceId, and view models without an entity are skipped.
                    // FirstOrDefault returns the first match, or null when no device matches.
                    return SerialLineProtocolIoScannerViewModelSingleton.MainInstanceSerialLine.Devices.FirstOrDefault(viewModel => viewModel.SerialLineIoScannerDeviceEntity != null && viewModel.SerialLineIoScannerDeviceEntity.DeviceId == entity.DeviceId);
                }
                if (ModbusViewModelSingleton.MainInstance != null && ModbusViewModelSingleton.MainInstance._remoteServers != null)
                {
                    return ModbusViewModelSingleton.MainInstance._remoteServers.FirstOrDefault(viewModel => viewModel.SerialLineIoScannerDeviceEntity != null && viewModel.SerialLineIoScannerDeviceEntity.DeviceId == entity.DeviceId);
                }
            }
            return null;
        }

        #endregion
    }
}
