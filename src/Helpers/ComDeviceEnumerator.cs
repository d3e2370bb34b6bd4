namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Linq;

    using Controllers.ModuleCommissioning.Connection.ViewModel;

    /// <summary>
    /// Lists the serial (COM) ports of the PC as local devices.
    /// </summary>
    public static class ComDeviceEnumerator
    {
        private const string ComPrefix = "COM";

        /// <summary>
        /// Lists one device per COM port, its port number in <see cref="SerialCpuViewModel.ComPort"/>.
        /// </summary>
        public static IList<SerialCpuViewModel> ListAvailable()
        {
            return SerialPort.GetPortNames()
                .Where(name => name.StartsWith(ComPrefix, StringComparison.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(name => new SerialCpuViewModel { ComPort = name.Substring(ComPrefix.Length) })
                .ToList();
        }
    }
}
