using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// An object standing for one bit of a word ("%MW3:X2").
    /// </summary>
    public interface IWordBitExtraction
    {
        /// <summary>
        /// Gets the addresses of the bits extracted from the word ("%MW3:X2" …).
        /// </summary>
        IEnumerable<string> GetWordBitExtractionAddress { get; }
    }
}
