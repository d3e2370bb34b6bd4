using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive
{
    /// <summary>
    /// A drive reached through an I/O scanner (%DRVi); its index is the number of its address.
    /// </summary>
    [Serializable]
    public class Drive : BasePlcObject
    {
        private static readonly Regex DriveAddressRegex = new Regex(@"^%DRV(\d+)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Gets or sets the address; setting it also sets the index it names.
        /// </summary>
        public override string Address
        {
            get { return base.Address; }
            set
            {
                base.Address = value;
                Match match = value == null ? Match.Empty : DriveAddressRegex.Match(value);
                if (match.Success)
                {
                    Index = int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
