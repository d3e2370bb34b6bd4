using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// A batch of live values read by the scan list service.
    /// </summary>
    public class ScanListValuesEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScanListValuesEventArgs"/> class.
        /// </summary>
        /// <param name="scanListValues">The values, by descriptor.</param>
        public ScanListValuesEventArgs(IDictionary<string, string> scanListValues)
        {
            ScanListValues = scanListValues;
        }

        /// <summary>
        /// Gets the values read, by descriptor (address or symbol).
        /// </summary>
        public IDictionary<string, string> ScanListValues { get; private set; }
    }
}
