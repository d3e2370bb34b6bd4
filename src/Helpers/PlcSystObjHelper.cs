/*
 * Defines named string constants for controller system addresses, so callers can refer to a system
 * bit or system word by name instead of repeating the address text; the class holds nothing but
 * these constants.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public class PlcSystObjHelper
    {
        /// <summary>
        /// Constants with the %S prefix name single system bits; the five here run from %S14 to
        /// %S50.
        /// </summary>
        public const string AtLeastOneIoForced = "%S14";
        public const string InitializeGrafcet = "%S21";
        public const string ResetGrafcet = "%S22";
        public const string FreezeGrafcet = "%S23";
        public const string ReadWriteRtc = "%S50";

        /// <summary>
        /// Constants with the %SW prefix name system words. They are grouped by topic, not sorted
        /// by address, so %SW49 comes after %SW62; check each new name against the existing
        /// literals so that no address is taken twice.
        /// </summary>
        public const string CycleTimeCurrentAddress = "%SW0";
        public const string ControllerStatus = "%SW7";
        public const string CommercialVersionAddress = "%SW14";
        public const string FirmwareVersionAddress1 = "%SW15";
        public const string FirmwareVersionAddress2 = "%SW16";
        /// <summary>
        /// Each Us address is exactly 40 above its counterpart, for example ScanCurrentAddress
        /// %SW30 and ScanCurrentUsAddress %SW70.
        /// </summary>
        public const string ScanCurrentAddress = "%SW30";
        public const string ScanCurrentUsAddress = "%SW70";
        public const string ScanMaxAddress = "%SW31";
        public const string ScanMaxUsAddress = "%SW71";
        public const string ScanMinAddress = "%SW32";
        public const string ScanMinUsAddress = "%SW72";
        /// <summary>
        /// Names ending in 1 and 2 sit at consecutive words, as %SW33 and %SW34 here, so a caller
        /// that needs both reads two words.
        /// </summary>
        public const string IpAddress1 = "%SW33";
        public const string IpAddress2 = "%SW34";
        public const string SubnetMask1 = "%SW35";
        public const string SubnetMask2 = "%SW36";
        public const string GatewayAddress1 = "%SW37";
        public const string GatewayAddress2 = "%SW38";
        public const string EthernetStatus = "%SW62";
        public const string CurrentDateDayOfWeek = "%SW49";
        public const string CurrentTimeSeconds = "%SW50";
        public const string CurrentTimeHoursMinutes = "%SW51";
        public const string CurrentDateMonthDay = "%SW52";
        public const string CurrentDateCenturyYear = "%SW53";
        public const string LastStopTimeSeconds = "%SW54";
        public const string LastStopTimeHoursMinutes = "%SW55";
        public const string LastStopDateMonthDay = "%SW56";
        public const string LastStopDateCenturyYear = "%SW57";
        public const string LastStopReason = "%SW58";
        public const string PostConfStatusSl1 = "%SW98";
        public const string PostConfStatusSl2 = "%SW99";
        public const string PostConfStatusEth = "%SW100";
        public const string ControllerStateAddress = "%SW118";
        public const string ModuleIsOptionalAddress = "%SW119";
        public const string ModuleErrorsAddress = "%SW120";
        public const string Cartridge1ErrorAddress = "%SW128";
        public const string Cartridge2ErrorAddress = "%SW129";
    }
}
