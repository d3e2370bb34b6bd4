using JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog
{
    /// <summary>
    /// Reads the characteristics of catalogue devices: I/O counts, extension limits, serial lines, Ethernet, supported
    /// cartridges and expansions, high-speed counters, family tests and detail fields. A null device has none of them.
    /// </summary>
    public static class CatalogHelper
    {
        #region Constants

        /// <summary>Reference of the 8-channel temperature expansion module.</summary>
        public const string Tm3Ti8TReference = "TM3TI8T";

        /// <summary>Reference of the 8-channel resistance/thermistor expansion module of the earlier range.</summary>
        public const string Tm2Ari8HtReference = "TM2ARI8HT";

        #endregion

        #region Methods / Detail fields

        /// <summary>Returns the text of a detail field of a device, or null when the device or the field is absent.</summary>
        public static string GetDetailFieldValue(Device device, DetailFields field)
        {
            return GetDetail(device, field.ToString());
        }

        #endregion

        #region Methods / Family tests

        /// <summary>Returns true when the device is a controller of the main family.</summary>
        public static bool IsCpu(Device device)
        {
            return device != null && device.IsCpu();
        }

        /// <summary>Returns true when the device is a controller of the second family.</summary>
        public static bool IsXintuCpu(Device device)
        {
            return device != null && device.IsXintuCpu();
        }

        /// <summary>Returns true when the reference is a controller of the second family.</summary>
        public static bool IsXintuCpu(string reference)
        {
            return IsXintuCpu(GetDevice(reference));
        }

        /// <summary>Returns true when the device is a cartridge.</summary>
        public static bool IsCartridge(Device device)
        {
            return device != null && device.IsCartridge();
        }

        /// <summary>Returns true when the device is an I/O expansion module.</summary>
        public static bool IsBrick(Device device)
        {
            return device != null && device.Kind == DeviceKind.Module;
        }

        /// <summary>Returns true when the device is a bus expander module.</summary>
        public static bool IsExpander(Device device)
        {
            return device != null && device.IsExpander();
        }

        /// <summary>Returns true when the device is an expansion module of the earlier range.</summary>
        public static bool IsTM2(Device device)
        {
            return GetDetail(device, "Range") == "TM2";
        }

        /// <summary>Returns true when the device is an expansion module of the current range.</summary>
        public static bool IsTM3(Device device)
        {
            return GetDetail(device, "Range") == "TM3";
        }

        /// <summary>Returns true for the 8-channel temperature expansion module.</summary>
        public static bool IsTm3Ti8T(string reference)
        {
            return reference == Tm3Ti8TReference;
        }

        /// <summary>Returns true for the 8-channel resistance/thermistor expansion module of the earlier range.</summary>
        public static bool IsTm2Ari8Ht(string reference)
        {
            return reference == Tm2Ari8HtReference;
        }

        #endregion

        #region Methods / Counts

        /// <summary>Returns the number of digital inputs of the device.</summary>
        public static int GetDigitalInputsNumber(Device device)
        {
            return GetInt(device, "DigitalInputs");
        }

        /// <summary>Returns the number of digital outputs of the device.</summary>
        public static int GetDigitalOutputsNumber(Device device)
        {
            return GetInt(device, "DigitalOutputs");
        }

        /// <summary>Returns the number of analog inputs of the device.</summary>
        public static int GetAnalogInputsNumber(Device device)
        {
            return GetInt(device, "AnalogInputs");
        }

        /// <summary>Returns the number of analog outputs of the device.</summary>
        public static int GetAnalogOutputsNumber(Device device)
        {
            return GetInt(device, "AnalogOutputs");
        }

        /// <summary>Returns the number of serial lines of the device.</summary>
        public static int GetSerialLineNumber(Device device)
        {
            return device == null ? 0 : device.GetSerialLineNumber();
        }

        /// <summary>Returns true when the device has an Ethernet port.</summary>
        public static bool HasEthernet(Device device)
        {
            return GetDetail(device, "Ethernet") == "true";
        }

        /// <summary>Returns the number of expansion modules the controller accepts.</summary>
        public static int GetNumberOfSupportedExtensions(this Device device)
        {
            return GetInt(device, "MaxExtensions");
        }

        /// <summary>Returns the number of expansion modules the bus coupler of a reference accepts.</summary>
        public static int GetNumberOfBCSupportedExtensions(string reference)
        {
            return GetInt(GetDevice(reference), "MaxExtensions");
        }

        /// <summary>Returns the number of high-speed counters of the device.</summary>
        public static int GetHscChannelNumber(Device device)
        {
            return GetInt(device, "HscChannels");
        }

        /// <summary>Returns the number of reflex outputs of a high-speed counter of the device.</summary>
        public static int GetHscReflexOutputNumber(Device device, int hscIndex)
        {
            return GetInt(device, string.Format(CultureInfo.InvariantCulture, "Hsc{0}ReflexOutputs", hscIndex));
        }

        /// <summary>Returns the digital output a reflex output of a high-speed counter is mapped to, or null.</summary>
        public static int? GetHscReflexOutputMapping(Device device, int hscIndex, int reflexOutputIndex)
        {
            string text = GetDetail(device, string.Format(CultureInfo.InvariantCulture, "Hsc{0}ReflexOutput{1}", hscIndex, reflexOutputIndex));
            int value;
            if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>Returns the current the device can supply to the expansion bus, at 5 V and at 24 V (mA).</summary>
        public static void GetPowerCapacity(Device device, out int capacity5V, out int capacity24V)
        {
            capacity5V = GetInt(device, "PowerCapacity5V");
            capacity24V = GetInt(device, "PowerCapacity24V");
        }

        #endregion

        #region Methods / Supported devices

        /// <summary>Returns the references of the cartridges the controller accepts.</summary>
        public static List<string> GetSupportedCartridge(Device device)
        {
            return GetList(device, "SupportedCartridges");
        }

        /// <summary>Returns the references of the expansion modules the controller accepts (empty: no restriction).</summary>
        public static List<string> GetSupportedExpansion(Device device)
        {
            return GetList(device, "SupportedExpansions");
        }

        /// <summary>Returns the reference of the controller of a hardware id, or null.</summary>
        public static string GetCpuReferenceByHarwareId(ushort hardwareId)
        {
            return FindReference(d => d.IsCpu() || d.IsXintuCpu(), hardwareId, null);
        }

        /// <summary>Returns the reference of the cartridge of a hardware id, preferring one the controller accepts, or null.</summary>
        public static string GetCartridgeReferenceByHarwareId(ushort hardwareId, ushort cpuHardwareId)
        {
            return FindReference(d => d.IsCartridge(), hardwareId, GetSupportedCartridge(GetDevice(GetCpuReferenceByHarwareId(cpuHardwareId))));
        }

        /// <summary>Returns the reference of the expansion module of a hardware id, preferring one the controller accepts, or null.</summary>
        public static string GetModuleReferenceByHarwareId(ushort hardwareId, ushort cpuHardwareId)
        {
            return FindReference(d => d.Kind == DeviceKind.Module || d.IsExpander(), hardwareId, GetSupportedExpansion(GetDevice(GetCpuReferenceByHarwareId(cpuHardwareId))));
        }

        /// <summary>Returns the reference of the modem of a hardware id, or null.</summary>
        public static string GetModemReferenceByHarwareId(ushort hardwareId)
        {
            return FindReference(d => d.Kind == DeviceKind.Modem, hardwareId, null);
        }

        #endregion

        #region Methods / Analog defaults

        /// <summary>Returns the default channel type of the analog inputs of the device, or null.</summary>
        public static ChannelType GetAnalogInputsDefaultType(Device device)
        {
            return GetDefaultType(device, true);
        }

        /// <summary>Returns the default channel type of the analog outputs of the device, or null.</summary>
        public static ChannelType GetAnalogOutputsDefaultType(Device device)
        {
            return GetDefaultType(device, false);
        }

        /// <summary>Returns the default scope of the default input channel type of the device, or null.</summary>
        public static Scope GetAnalogInputsDefaultScope(Device device)
        {
            return GetDefaultScope(GetDefaultType(device, true));
        }

        /// <summary>Returns the default scope of the default output channel type of the device, or null.</summary>
        public static Scope GetAnalogOutputsDefaultScope(Device device)
        {
            return GetDefaultScope(GetDefaultType(device, false));
        }

        /// <summary>Returns the default sampling of the default input channel type of the device, or null.</summary>
        public static Sampling GetAnalogInputsDefaultSampling(Device device)
        {
            ChannelType type = GetDefaultType(device, true);
            Sampling sampling;
            if (type != null && type.Samplings != null && type.DefaultSamplingName != null && type.Samplings.TryGetValue(type.DefaultSamplingName, out sampling))
            {
                return sampling;
            }
            return null;
        }

        #endregion

        #region Methods / Texts

        /// <summary>Returns the module type text of the device, or null.</summary>
        public static GlobalObject<string> GetModuleTypeText(Device device)
        {
            return GetText(device, "ModuleTypeText");
        }

        /// <summary>Returns the communication ports text of the device, or null.</summary>
        public static GlobalObject<string> GetCommPortsText(Device device)
        {
            return GetText(device, "CommPortsText");
        }

        /// <summary>Returns the inputs text of the device, or null.</summary>
        public static GlobalObject<string> GetInputText(Device device)
        {
            return GetText(device, "InputText");
        }

        /// <summary>Returns the outputs text of the device, or null.</summary>
        public static GlobalObject<string> GetOutputText(Device device)
        {
            return GetText(device, "OutputText");
        }

        #endregion

        #region Methods / Private

        private static ICatalogueService Catalogue
        {
            get { return ServiceLocator.Current.GetInstance<ICatalogueService>(); }
        }

        private static Device GetDevice(string reference)
        {
            return string.IsNullOrEmpty(reference) ? null : Catalogue.GetCatalogueItem(reference);
        }

        private static string GetDetail(Device device, string name)
        {
            string value;
            if (device != null && device.Details.TryGetValue(name, out value))
            {
                return value;
            }
            return null;
        }

        private static int GetInt(Device device, string name)
        {
            string text = GetDetail(device, name);
            int value;
            return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static List<string> GetList(Device device, string name)
        {
            string text = GetDetail(device, name);
            if (string.IsNullOrEmpty(text))
            {
                return new List<string>();
            }
            return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).ToList();
        }

        private static GlobalObject<string> GetText(Device device, string name)
        {
            string text = GetDetail(device, name);
            return text == null ? null : new GlobalObject<string>(CultureInfo.InvariantCulture, text);
        }

        private static string FindReference(Func<Device, bool> kind, ushort hardwareId, List<string> preferred)
        {
            string id = hardwareId.ToString(CultureInfo.InvariantCulture);
            List<Device> matches = Catalogue.GetCatalogueItems().Where(d => kind(d) && GetDetail(d, "HardwareId") == id).ToList();
            Device match = null;
            if (preferred != null && preferred.Count > 0)
            {
                match = matches.FirstOrDefault(d => preferred.Contains(d.Reference));
            }
            match = match ?? matches.FirstOrDefault();
            return match == null ? null : match.Reference;
        }

        private static ChannelType GetDefaultType(Device device, bool isInput)
        {
            if (device == null || device.ConfigurationMapping == null)
            {
                return null;
            }
            string moduleName = isInput ? device.ConfigurationMapping.DefaultInputModuleName : device.ConfigurationMapping.DefaultOutputModuleName;
            ModuleType module;
            ChannelType type;
            if (moduleName != null && device.ConfigurationMapping.Modules.TryGetValue(moduleName, out module)
                && module.DefaultTypeName != null && module.Types.TryGetValue(module.DefaultTypeName, out type))
            {
                return type;
            }
            return null;
        }

        private static Scope GetDefaultScope(ChannelType type)
        {
            Scope scope;
            if (type != null && type.Scopes != null && type.DefaultScopeName != null && type.Scopes.TryGetValue(type.DefaultScopeName, out scope))
            {
                return scope;
            }
            return null;
        }

        #endregion
    }
}
