namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Globalization;
    using System.Linq;

    using Resources;

    /// <summary>
    /// Checks and normalises IPv4 addresses, subnet masks and gateways written as dotted text; each check
    /// returns the error text, empty when the value is valid.
    /// </summary>
    public static class IpAddressHelper
    {
        /// <summary>
        /// Removes the leading zeros of each part ("192.168.001.010" gives "192.168.1.10"); text that isn't
        /// four numbers is returned as it is.
        /// </summary>
        public static string RemoveUnwantedZeroOnIpAddressString(string address)
        {
            uint value;
            return TryParse(address, out value) ? ToText(value) : address;
        }

        /// <summary>
        /// Gets the error of an address: empty when it is four numbers from 0 to 255.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="isMandatory">Whether an empty address is an error.</param>
        public static string GetErrorOnIpAddress(string address, bool isMandatory)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return isMandatory ? LocalizationResources.IpAddressEmptyErrorMsg : string.Empty;
            }

            uint value;
            return TryParse(address, out value) ? string.Empty : LocalizationResources.IpAddressFormatErrorMsg;
        }

        /// <summary>
        /// Gets the error of a subnet mask: empty when it is 1 bits followed by 0 bits, at least one 1 bit.
        /// </summary>
        public static string GetErrorOnSubnetMask(string ipAddress, string subnetMask)
        {
            uint mask;
            if (!TryParse(subnetMask, out mask) || mask == 0 || (~mask & (~mask + 1)) != 0)
            {
                return LocalizationResources.IpAddressSubnetMaskErrorMsg;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the error of an address in its subnet: empty unless it is the subnet's network or broadcast
        /// address (subnets of one or two addresses have neither).
        /// </summary>
        public static string GetErrorOnIpAddressAndSubnetMask(string ipAddress, string subnetMask)
        {
            uint address;
            uint mask;
            if (!TryParse(ipAddress, out address) || !TryParse(subnetMask, out mask) || ~mask <= 1)
            {
                return string.Empty;
            }

            uint host = address & ~mask;
            return host == 0 || host == ~mask ? LocalizationResources.IpAddressHostErrorMsg : string.Empty;
        }

        /// <summary>
        /// Gets the error of a gateway: empty when there is none (0.0.0.0) or it is in the address's subnet.
        /// </summary>
        public static string GetErrorOnGatewayAddress(string ipAddress, string gatewayAddress, string subnetMask)
        {
            uint address;
            uint gateway;
            uint mask;
            if (!TryParse(ipAddress, out address) || !TryParse(gatewayAddress, out gateway) || !TryParse(subnetMask, out mask) || gateway == 0)
            {
                return string.Empty;
            }

            return (address & mask) == (gateway & mask) ? string.Empty : LocalizationResources.IpAddressGatewayErrorMsg;
        }

        /// <summary>
        /// Gets the error of an address typed to look up a remote controller.
        /// </summary>
        public static string RemoteLookupError(string remoteLookup)
        {
            return GetErrorOnIpAddress(remoteLookup, true);
        }

        /// <summary>
        /// Compares two addresses by their numeric value; text that isn't an address comes after, in
        /// ordinal order.
        /// </summary>
        public static int Compare(string first, string second)
        {
            uint firstValue;
            uint secondValue;
            bool isFirstAddress = TryParse(first, out firstValue);
            bool isSecondAddress = TryParse(second, out secondValue);
            if (isFirstAddress && isSecondAddress)
            {
                return firstValue.CompareTo(secondValue);
            }

            if (isFirstAddress != isSecondAddress)
            {
                return isFirstAddress ? -1 : 1;
            }

            return string.CompareOrdinal(first, second);
        }

        private static bool TryParse(string address, out uint value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(address))
            {
                return false;
            }

            var parts = address.Trim().Split('.');
            if (parts.Length != 4)
            {
                return false;
            }

            foreach (var part in parts)
            {
                byte number;
                if (part.Length == 0 || !part.All(char.IsDigit) || !byte.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                {
                    value = 0;
                    return false;
                }

                value = (value << 8) | number;
            }

            return true;
        }

        private static string ToText(uint value)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", value >> 24, (value >> 16) & 0xFF, (value >> 8) & 0xFF, value & 0xFF);
        }
    }
}
