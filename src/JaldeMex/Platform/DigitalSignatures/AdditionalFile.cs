using System;
using System.Collections.Generic;
using JaldeMex.Platform.DigitalSignatures.Common;

namespace JaldeMex.Platform.DigitalSignatures
{
    /// <summary>
    /// A data class containing information about a single additional file.
    /// </summary>
    public class AdditionalFile : IAdditionalFile
    {
        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="name">Name of the additional file.</param>
        /// <param name="hashes">Digital Signatures of the file.</param>
        public AdditionalFile(string name, IEnumerable<string> hashes)
        {
            // An empty name is rejected too, but still reported as ArgumentNullException rather
            // than ArgumentException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // Hashes may be empty; only a null sequence is rejected, and the sequence is stored as
            // given without copying.
            if (hashes == null)
            {
                throw new ArgumentNullException("hashes");
            }

            Name = name;
            Hashes = hashes;
        }

        /// <summary>
        /// Gets the name of the addtional file.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the digital signature of the file.
        /// </summary>
        public IEnumerable<string> Hashes { get; private set; }
    }
}
