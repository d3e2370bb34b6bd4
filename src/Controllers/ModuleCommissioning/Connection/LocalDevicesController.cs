/*
 * Polls for attached USB controllers and serial COM ports and reconciles them with the local
 * devices list shown by the connection view model. A repeating timer calls TimerElapsed, which
 * skips the pass while the application is connected and otherwise queues work on the main thread.
 * That work pauses the timer, runs the USB pass and then the COM pass, and restarts the timer.
 * Dispose sets a flag that the queued work checks, so a pass already queued does nothing after
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    /// Class to manage Auto detecting serial/USB devices
    /// </summary>
    public class LocalDevicesController : IDisposable
    {
        private ConnectionDevicesController _connectionDevicesController;
        private System.Timers.Timer _timer;
        private bool _disposed;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionDevicesController"> Connection Device controller</param>
        /// <param name="interval">timer interval in milliseconds</param>
        public LocalDevicesController(ConnectionDevicesController connectionDevicesController, double interval)
        {
            this._connectionDevicesController = connectionDevicesController;

            _timer = new System.Timers.Timer(interval);
            _timer.AutoReset = true;
            _timer.Elapsed += TimerElapsed;
            // The timer starts before the manual first pass, so the first automatic pass comes one
            // interval after construction.
            _timer.Enabled = true;

            //Manually trigger it once
            TimerElapsed(null, null);
        }

        private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // While connected, the device list is left exactly as it was, with no flags added or
            // cleared.
            if (_connectionDevicesController.ApplicationContext.IsConnected)
            {
                return;
            }

            AsyncHelper.ExecuteActionInMainThread(() =>
            {
                // Work queued before Dispose can still run afterwards, so it returns here rather
                // than touch the disposed timer.
                if (_disposed)
                {
                    return;
                }
                // Disabling the timer stops ticks during the pass, and re-enabling restarts the
                // full interval countdown from the end of the pass.
                _timer.Enabled = false;
                UpdateUsbDevices();
                UpdateComPortDevices();
                _timer.Enabled = true;
            }, true);
        }

        /// <summary>
        /// These identification pairs are passed to the USB enumerator, so only matching USB
        /// devices are reported.
        /// </summary>
        private readonly List<Tuple<int, int> > _devicesIdentification = new List<Tuple<int, int>>
        {
            UsbDeviceIdentification.M221Controller,
            UsbDeviceIdentification.Me100Controller,
            UsbDeviceIdentification.Me200Controller
        };

        private void UpdateUsbDevices()
        {
            var localDevicesCollection = _connectionDevicesController.ConnectionViewModel.DevicesViewModel.LocalDevices;
            // The list holds every entry currently flagged as USB, and ToList makes it a separate
            // list, so removing matches from it leaves the shared collection unchanged.
            List<LocalCpuViewModel> usbDevicesToRemoveFromList = localDevicesCollection.Where(e => e.IsUsb).ToList();
            IList<UsbCpuViewModel> detectedUsbDevices = UsbDeviceEnumerator.ListAvailable(_devicesIdentification);

            foreach (var usbDeviceViewModel in detectedUsbDevices)
            {
                // A match is an existing USB view model with the same Key, and in that case the
                // freshly detected instance is dropped in favour of the existing one.
                var foundDeviceViewModel = localDevicesCollection.FirstOrDefault(d => d is UsbCpuViewModel && ((UsbCpuViewModel)d).Key == usbDeviceViewModel.Key);
                if (foundDeviceViewModel == null)
                {
                    //Add new device to the list
                    _connectionDevicesController.AddLocalDevice(usbDeviceViewModel);
                }
                else
                {
                    //Remove device from remove List because it was still detected.
                    usbDevicesToRemoveFromList.Remove(foundDeviceViewModel);
                    // The flag is set again because an earlier pass may have cleared it while the
                    // device was absent.
                    foundDeviceViewModel.IsUsb = true;
                }
            }

            // Clear the USB flag of all devices that were not detected anymore
            foreach (var device in usbDevicesToRemoveFromList)
            {
                // Entries stay in the collection with only the flag cleared. For example, if A and
                // B are flagged and A and C are detected, C is added, A is kept and B loses its
                // USB flag.
                device.IsUsb = false;
            }
        }

        private void UpdateComPortDevices()
        {
            var localDevicesCollection = _connectionDevicesController.ConnectionViewModel.DevicesViewModel.LocalDevices;
            var serialDevicesToRemoveFromList = localDevicesCollection.Where(e => e.IsComPort).ToList();

            IList<SerialCpuViewModel> detectedSerialDevices;
            try
            {
                // If enumeration fails, the empty list means every COM-flagged entry loses its
                // flag in this pass.
                detectedSerialDevices = ComDeviceEnumerator.ListAvailable();
            }
            catch (Exception ex)
            {
                // Avoid exception which can made the locald devices controller crash
                detectedSerialDevices = new List<SerialCpuViewModel>();
                this.LogError("Failed to find connected serial devices: " + ex);
            }

            foreach (var serialDevice in detectedSerialDevices)
            {
                // Serial devices are matched by their ComPort value alone.
                var foundDeviceViewModel = localDevicesCollection.FirstOrDefault(
                    d => d is SerialCpuViewModel && ((SerialCpuViewModel)d).ComPort == serialDevice.ComPort);
                if (foundDeviceViewModel == null)
                {
                    //Add new device to the list
                    _connectionDevicesController.AddLocalDevice(serialDevice);
                }
                else
                {
                    //Remove device from remove List because it was still detected.
                    serialDevicesToRemoveFromList.Remove(foundDeviceViewModel);
                    foundDeviceViewModel.IsComPort = true;
                }
            }

            // Clear the COM port flag of all devices that were not detected anymore
            foreach (var device in serialDevicesToRemoveFromList)
            {
                device.IsComPort = false;
            }
        }

        #region IDisposable Pattern
        public void Dispose()
        {
            // The flag is set before the timer is stopped so that any work already queued on the
            // main thread returns at once.
            _disposed = true;
            if (_timer != null)
            {
                _timer.Enabled = false;
                try
                {
                    // An exception from a repeated dispose is swallowed, so Dispose can be called
                    // more than once.
                    _timer.Dispose();
                }
                catch (Exception)
                {
                    //Object was already disposed
                }
            }
        }
        #endregion
    }
}
