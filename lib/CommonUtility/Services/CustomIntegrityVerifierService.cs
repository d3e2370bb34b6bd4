using System;
using System.Collections.Generic;
using System.IO;

namespace JaldeMex.Automation.SoMachineBasic.CommonUtility.Services
{
    /// <summary>
    /// Integrity of the application's files that carry no signature of their own (help files …): a
    /// file is trusted when its SHA-256 hash is the one the application's list records for its name.
    /// The list, "CustomFilesIntegrity.sha256" in the application's folder, holds one
    /// "hash file-name" line a file (the sha256sum form). A file the list does not name is not trusted.
    /// </summary>
    public static class CustomIntegrityVerifierService
    {
        /// <summary>
        /// The name of the list of trusted hashes.
        /// </summary>
        public const string IntegrityListFileName = "CustomFilesIntegrity.sha256";

        /// <summary>
        /// Gets a value indicating whether a file's hash is the one recorded for it.
        /// </summary>
        /// <param name="filePath">The file.</param>
        /// <param name="fileHash">The SHA-256 hash of the file, in hexadecimal.</param>
        public static bool IsCustomFileIntegrityValid(string filePath, string fileHash)
        {
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(fileHash))
            {
                return false;
            }
            string recorded;
            return ReadTrustedHashes().TryGetValue(Path.GetFileName(filePath), out recorded)
                   && string.Equals(recorded, fileHash.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static Dictionary<string, string> ReadTrustedHashes()
        {
            var hashes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string listPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IntegrityListFileName);
            if (!File.Exists(listPath))
            {
                return hashes;
            }
            foreach (string line in File.ReadAllLines(listPath))
            {
                string trimmed = line.Trim();
                int separator = trimmed.IndexOfAny(new[] { ' ', '\t' });
                if (separator <= 0)
                {
                    continue;
                }
                string name = trimmed.Substring(separator + 1).Trim().TrimStart('*');
                hashes[Path.GetFileName(name)] = trimmed.Substring(0, separator);
            }
            return hashes;
        }
    }
}
