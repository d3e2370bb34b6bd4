using System.Collections.Generic;

namespace JaldeMex.Platform.DigitalSignatures.Common
{
    /// <summary>
    /// Interface of an additional file and its expected hashes
    /// </summary>
    public interface IAdditionalFile
    {
        /// <summary>
        /// Getter on the file name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Getter on the hashes of the file
        /// </summary>
        IEnumerable<string> Hashes { get; }
    }
}
