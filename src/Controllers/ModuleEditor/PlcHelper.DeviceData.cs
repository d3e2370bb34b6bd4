using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// Device helpers: device index in addresses, image and power data from the catalogue, module
    /// count checks.
    /// </summary>
    public static partial class PlcHelper
    {
        /// <summary>
        /// Gives the part of an I/O address that names the bus head: nothing for the controller
        /// (main index 0, "%I0.3"), the main index and a dot for a scanned bus coupler ("%I101.1.0").
        /// </summary>
        public static string GetDeviceIndex(int mainIndex)
        {
            return mainIndex == 0 ? string.Empty : mainIndex.ToString(CultureInfo.InvariantCulture) + ".";
        }

        /// <summary>
        /// Gives the image of a catalogue device; without a device (an empty or shadow slot) there is none.
        /// </summary>
        public static string GetImagePath(Device device, bool isShadow = false)
        {
            if (device == null || device.Informations == null || device.Informations.Image == null)
            {
                return string.Empty;
            }

            return device.Informations.Image.Default ?? string.Empty;
        }

        /// <summary>
        /// Gives the image of a bus coupler (serial or Ethernet, both from the catalogue device).
        /// </summary>
        public static string GetBusCouplerImagePath(Device device, bool isSerial)
        {
            return GetImagePath(device);
        }

        /// <summary>
        /// Copies the 5 V and 24 V consumption and capacity of the device from the catalogue.
        /// </summary>
        public static void SetConsumption(DeviceObject device)
        {
            if (device == null || device.Reference == null)
            {
                return;
            }

            var item = CatalogueService.GetCatalogueItem(device.Reference);
            if (item == null)
            {
                return;
            }

            device.Consumption5V = GetDetail(item, "PowerConsumption5V");
            device.Consumption24V = GetDetail(item, "PowerConsumption24V");
            device.Capacity5V = GetDetail(item, "PowerCapacity5V");
            device.Capacity24V = GetDetail(item, "PowerCapacity24V");
        }

        /// <summary>
        /// Checks that the modules before the expander fit the head and the modules behind it fit the
        /// expander; gives the message of the first limit exceeded, none when both fit.
        /// </summary>
        public static IEnumerable<string> CheckDeviceCount(string reference, ObservableCollection<ModuleExtensionObject> extensions, int nbMaxExtensions)
        {
            var messages = new List<string>();
            if (extensions == null)
            {
                return messages;
            }

            var expanderIndex = GetExpanderIndex(extensions);
            var maxExpand = expanderIndex >= 0 ? CatalogHelper.GetNumberOfSupportedExtensions(CatalogueService.GetCatalogueItem(extensions[expanderIndex].Reference)) : 0;
            var count = 0;
            var countRightSide = 0;
            var side = false;
            foreach (var extension in extensions)
            {
                if (extension.IsExpander)
                {
                    side = true;
                }
                else if (side)
                {
                    countRightSide++;
                }
                else
                {
                    count++;
                }
            }

            if (count > nbMaxExtensions)
            {
                messages.Add(string.Format(LocalizationResources.dlgDeviceCountMessage, reference, nbMaxExtensions));
            }
            else if (countRightSide > maxExpand)
            {
                messages.Add(string.Format(LocalizationResources.dlgDeviceCountMessage, extensions[expanderIndex].Reference, maxExpand));
            }

            return messages;
        }

        private static int GetDetail(Device item, string name)
        {
            string text;
            int value;
            return item.Details.TryGetValue(name, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }
    }
}
