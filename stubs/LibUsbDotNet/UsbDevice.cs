// Stand-in for LibUsbDotNet (namespaces LibUsbDotNet and LibUsbDotNet.Main), the USB device library: the list of
// USB devices known to libusb. The stand-in reaches no USB bus, so the list is always empty. Called members only.
using System.Collections;
using System.Collections.Generic;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    /// <summary>Entry point to the USB devices.</summary>
    public static class UsbDevice
    {
        /// <summary>The USB devices libusb knows: none here.</summary>
        public static UsbRegDeviceList AllLibUsbDevices
        {
            get { return new UsbRegDeviceList(); }
        }
    }
}

namespace LibUsbDotNet.Main
{
    /// <summary>Registry entry of one USB device.</summary>
    public class UsbRegistry
    {
        /// <summary>Creates the entry of the device <paramref name="vid"/>:<paramref name="pid"/>.</summary>
        public UsbRegistry(int vid, int pid, string name, string symbolicName)
        {
            Vid = vid;
            Pid = pid;
            Name = name;
            SymbolicName = symbolicName;
        }

        /// <summary>Vendor ID.</summary>
        public int Vid { get; private set; }

        /// <summary>Product ID.</summary>
        public int Pid { get; private set; }

        /// <summary>Device name.</summary>
        public string Name { get; private set; }

        /// <summary>System path of the device.</summary>
        public string SymbolicName { get; private set; }
    }

    /// <summary>A list of device registry entries.</summary>
    public class UsbRegDeviceList : IEnumerable<UsbRegistry>
    {
        private readonly List<UsbRegistry> _devices = new List<UsbRegistry>();

        /// <summary>Enumerates the entries.</summary>
        public IEnumerator<UsbRegistry> GetEnumerator()
        {
            return _devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Matches devices by vendor and product ID.</summary>
    public class UsbDeviceFinder
    {
        /// <summary>Creates the finder of <paramref name="vid"/>:<paramref name="pid"/>.</summary>
        public UsbDeviceFinder(int vid, int pid)
        {
            Vid = vid;
            Pid = pid;
        }

        /// <summary>Vendor ID sought.</summary>
        public int Vid { get; private set; }

        /// <summary>Product ID sought.</summary>
        public int Pid { get; private set; }

        /// <summary>Whether <paramref name="usbRegistry"/> is the device sought.</summary>
        public bool Check(UsbRegistry usbRegistry)
        {
            return usbRegistry.Vid == Vid && usbRegistry.Pid == Pid;
        }
    }
}
