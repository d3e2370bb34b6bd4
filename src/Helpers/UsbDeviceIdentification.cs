namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Configuration;
    using System.Globalization;

    /// <summary>
    /// USB identification (vendor ID, product ID) of the controllers the program connects to. The pairs are
    /// read from the application settings "UsbId.&lt;Name&gt;" written "vendor:product" in hexadecimal;
    /// a controller without a setting gets (0, 0), which no device has.
    /// </summary>
    public static class UsbDeviceIdentification
    {
        /// <summary>USB identification of the M221 controllers.</summary>
        public static readonly Tuple<int, int> M221Controller = Read("M221Controller");

        /// <summary>USB identification of the ME100 controllers.</summary>
        public static readonly Tuple<int, int> Me100Controller = Read("Me100Controller");

        /// <summary>USB identification of the ME200 controllers.</summary>
        public static readonly Tuple<int, int> Me200Controller = Read("Me200Controller");

        private static Tuple<int, int> Read(string name)
        {
            var setting = ConfigurationManager.AppSettings["UsbId." + name];
            var parts = setting == null ? new string[0] : setting.Split(':');
            int vendor;
            int product;
            if (parts.Length == 2
                && int.TryParse(parts[0].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out vendor)
                && int.TryParse(parts[1].Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out product))
            {
                return Tuple.Create(vendor, product);
            }

            return Tuple.Create(0, 0);
        }
    }
}
