using System;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning
{
    /// <summary>
    /// Reads the state of the connected controller from its system words and bits: the values last
    /// polled from the controller, else the values the project's system objects hold.
    /// %SW7 bit 4 set: RAM not saved to backup memory; %SW30/%SW31/%SW32: current/max/min scan time (ms),
    /// %SW70/%SW71/%SW72 the microseconds below; %SW33-34, %SW35-36, %SW37-38: IP address, subnet mask,
    /// gateway (high word first); %SW50-53: clock; %SW54-57: date of the last stop (same BCD layout);
    /// %SW58: last stop reason; %SW62: Ethernet status; %SW98/%SW99: serial line 1/2 settings changed
    /// by the application (bits: hardware option, baud rate, parity, data size, stop bits, Modbus address,
    /// polarization); %SW100: Ethernet settings changed by the application (bits: IP mode, IP address,
    /// subnet mask, gateway, network name); %SW120 bit 0 set: no executable application in RAM;
    /// %S14: I/O forced.
    /// </summary>
    public static class PlcStatusHelper
    {
        #region Execution

        /// <summary>Gets whether the controller holds an executable application.</summary>
        public static bool GetDeviceExecutable()
        {
            return ConnectionPollingService.Instance.IsConnected && !GetBit("%SW120", 0);
        }

        /// <summary>Gets whether I/O are forced (%S14).</summary>
        public static bool GetHasForcedIo()
        {
            bool value;
            return ConnectionPollingService.Instance.SystemBits.TryGetValue("%S14", out value) && value;
        }

        /// <summary>Gets whether the application in RAM is saved to the backup memory.</summary>
        public static bool GetIsRamSynchronized()
        {
            return !GetBit("%SW7", 4);
        }

        /// <summary>Gets whether the controller's configuration is consistent with the project.</summary>
        public static bool GetConfigurationOk()
        {
            return ConnectionPollingService.Instance.IsHardwareConsistent;
        }

        /// <summary>Gets the reason of the last stop, empty when there was none.</summary>
        public static string GetLastStoppedReasonFromPlc()
        {
            int reason = GetWord("%SW58");
            return reason == 0 ? string.Empty : reason.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>Gets the date and time of the last stop.</summary>
        public static string GetLastStoppedDateTimeFromPlc()
        {
            var date = GetDateTime("%SW54", "%SW55", "%SW56", "%SW57");
            return date.HasValue ? date.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
        }

        #endregion

        #region Scan

        /// <summary>Gets the current scan time in microseconds.</summary>
        public static int GetScanCurrent()
        {
            return GetWord("%SW30") * 1000 + GetWord("%SW70");
        }

        /// <summary>Gets the maximum scan time in microseconds.</summary>
        public static int GetScanMax()
        {
            return GetWord("%SW31") * 1000 + GetWord("%SW71");
        }

        /// <summary>Gets the minimum scan time in microseconds.</summary>
        public static int GetScanMin()
        {
            return GetWord("%SW32") * 1000 + GetWord("%SW72");
        }

        /// <summary>Gets the current cycle time in milliseconds (periodic scan mode).</summary>
        public static int GetCycleTimeCurrent()
        {
            return GetWord("%SW30");
        }

        #endregion

        #region Clock

        /// <summary>Gets the controller's date.</summary>
        public static string GetDateFromPlc()
        {
            var date = GetDateTime("%SW50", "%SW51", "%SW52", "%SW53");
            return date.HasValue ? date.Value.ToShortDateString() : string.Empty;
        }

        /// <summary>Gets the controller's time.</summary>
        public static string GetTimeFromPlc()
        {
            var date = GetDateTime("%SW50", "%SW51", "%SW52", "%SW53");
            return date.HasValue ? date.Value.ToLongTimeString() : string.Empty;
        }

        /// <summary>Gets the controller's date and time.</summary>
        public static string GetDateTimeFromPlc()
        {
            var date = GetDateTime("%SW50", "%SW51", "%SW52", "%SW53");
            return date.HasValue ? date.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
        }

        #endregion

        #region Ethernet

        /// <summary>Gets the controller's IP address.</summary>
        public static string GetIpAddressFromPlc()
        {
            return GetAddress("%SW33", "%SW34");
        }

        /// <summary>Gets the controller's subnet mask.</summary>
        public static string GetSubnetMaskFromPlc()
        {
            return GetAddress("%SW35", "%SW36");
        }

        /// <summary>Gets the controller's gateway address.</summary>
        public static string GetGatewayAddressFromPlc()
        {
            return GetAddress("%SW37", "%SW38");
        }

        /// <summary>Gets the controller's Ethernet status.</summary>
        public static string GetEthernetStatusFromPlc()
        {
            return GetWord("%SW62").ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>Gets whether the application changed the IP mode.</summary>
        public static bool GetIpMode() { return GetBit("%SW100", 0); }

        /// <summary>Gets whether the application changed the IP address.</summary>
        public static bool GetIpAddress() { return GetBit("%SW100", 1); }

        /// <summary>Gets whether the application changed the subnet mask.</summary>
        public static bool GetNetworkSubnetMask() { return GetBit("%SW100", 2); }

        /// <summary>Gets whether the application changed the gateway address.</summary>
        public static bool GetDefaultGateway() { return GetBit("%SW100", 3); }

        /// <summary>Gets whether the application changed the network name.</summary>
        public static bool GetNetName() { return GetBit("%SW100", 4); }

        #endregion

        #region Serial lines

        /// <summary>Gets whether the application changed the hardware option of serial line 1.</summary>
        public static bool GetHardwareOptionEnabledSL1() { return GetBit("%SW98", 0); }

        /// <summary>Gets whether the application changed the hardware option of serial line 2.</summary>
        public static bool GetHardwareOptionEnabledSL2() { return GetBit("%SW99", 0); }

        /// <summary>Gets whether the application changed the baud rate of serial line 1.</summary>
        public static bool GetBaudRateSL1() { return GetBit("%SW98", 1); }

        /// <summary>Gets whether the application changed the baud rate of serial line 2.</summary>
        public static bool GetBaudRateSL2() { return GetBit("%SW99", 1); }

        /// <summary>Gets whether the application changed the parity of serial line 1.</summary>
        public static bool GetParitySL1() { return GetBit("%SW98", 2); }

        /// <summary>Gets whether the application changed the parity of serial line 2.</summary>
        public static bool GetParitySL2() { return GetBit("%SW99", 2); }

        /// <summary>Gets whether the application changed the data size of serial line 1.</summary>
        public static bool GetDatasizeSL1() { return GetBit("%SW98", 3); }

        /// <summary>Gets whether the application changed the data size of serial line 2.</summary>
        public static bool GetDatasizeSL2() { return GetBit("%SW99", 3); }

        /// <summary>Gets whether the application changed the stop bits of serial line 1.</summary>
        public static bool GetNbStopBitSL1() { return GetBit("%SW98", 4); }

        /// <summary>Gets whether the application changed the stop bits of serial line 2.</summary>
        public static bool GetNbStopBitSL2() { return GetBit("%SW99", 4); }

        /// <summary>Gets whether the application changed the Modbus address of serial line 1.</summary>
        public static bool GetModbusAddressSL1() { return GetBit("%SW98", 5); }

        /// <summary>Gets whether the application changed the Modbus address of serial line 2.</summary>
        public static bool GetModbusAddressSL2() { return GetBit("%SW99", 5); }

        /// <summary>Gets whether the application changed the polarization of serial line 1.</summary>
        public static bool GetPolarizationSL1() { return GetBit("%SW98", 6); }

        /// <summary>Gets whether the application changed the polarization of serial line 2.</summary>
        public static bool GetPolarizationSL2() { return GetBit("%SW99", 6); }

        #endregion

        #region Reading

        private static int GetWord(string address)
        {
            string text;
            int value;
            if (ConnectionPollingService.Instance.SystemWords.TryGetValue(address, out text)
                && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }

            var project = SoMachineBasicContext.Instance.CurrentProject;
            var word = project == null ? null : project.SoftwareConfiguration.SystemWords.FirstOrDefault(w => w.Address == address);
            return word != null && word.Value.HasValue ? word.Value.Value : 0;
        }

        private static bool GetBit(string address, int bit)
        {
            return (GetWord(address) & (1 << bit)) != 0;
        }

        private static string GetAddress(string highWord, string lowWord)
        {
            int high = GetWord(highWord);
            int low = GetWord(lowWord);
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", (high >> 8) & 0xFF, high & 0xFF, (low >> 8) & 0xFF, low & 0xFF);
        }

        /// <summary>
        /// Builds a date from four BCD words: seconds, hours and minutes, month and day, century and year.
        /// </summary>
        private static DateTime? GetDateTime(string seconds, string hoursMinutes, string monthDay, string centuryYear)
        {
            int hm = ConversionHelper.FromBcd(GetWord(hoursMinutes));
            int md = ConversionHelper.FromBcd(GetWord(monthDay));
            int year = ConversionHelper.FromBcd(GetWord(centuryYear));
            int second = ConversionHelper.FromBcd(GetWord(seconds)) % 100;
            if (year < 1 || md / 100 < 1 || md / 100 > 12 || md % 100 < 1 || md % 100 > DateTime.DaysInMonth(year, md / 100)
                || hm / 100 > 23 || hm % 100 > 59 || second > 59)
            {
                return null;
            }

            return new DateTime(year, md / 100, md % 100, hm / 100, hm % 100, second);
        }

        #endregion
    }
}
