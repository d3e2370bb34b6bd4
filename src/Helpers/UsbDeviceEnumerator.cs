/*
 * Lists the USB devices seen through LibUsbDotNet whose vendor and product IDs match any of the
 * given pairs, and turns each match into a UsbCpuViewModel carrying the device name and symbolic
 * name.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Controllers.ModuleCommissioning.Connection.ViewModel;

    using LibUsbDotNet;
    using LibUsbDotNet.Main;

    #endregion

    public static class UsbDeviceEnumerator
    {
        #region Methods

        public static IList<UsbCpuViewModel> ListAvailable(List<Tuple<int, int>> controllersIdentification)
        {
            var result = new List<UsbCpuViewModel>();
            foreach (var controllerIdentification in controllersIdentification)
            {
                // Each tuple holds the vendor ID in Item1 and the product ID in Item2.
                var finder = new UsbDeviceFinder(controllerIdentification.Item1, controllerIdentification.Item2);
                // The full device list is filtered once per pair, so a duplicated pair returns its
                // devices twice, and an empty pair list gives an empty result.
                result.AddRange(UsbDevice.AllLibUsbDevices.Where(finder.Check).Select(
                    (usb) => new UsbCpuViewModel() { Name = usb.Name, Key = usb.SymbolicName }).ToArray());
            }

            return result;
        }

        #endregion
    }
}
