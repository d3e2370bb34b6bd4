using System;
using System.IO;
using System.Linq;
using JaldeMex.Platform.DigitalSignatures.Common;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.CommonUtility.Services
{
    /// <summary>
    /// Checks files that carry no signature of their own (help files and other customized files)
    /// against the additional files, with their allowed SHA-256 hashes, of the digital signatures service.
    /// </summary>
    public static class CustomIntegrityVerifierService
    {
        /// <summary>
        /// Gets a value indicating whether the file is an allowed additional file and its hash one of
        /// the hashes allowed for it. Without a digital signatures service no file is trusted.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <param name="sha256Hash">The SHA-256 hash of the file (hexadecimal).</param>
        public static bool IsCustomFileIntegrityValid(string filePath, string sha256Hash)
        {
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(sha256Hash))
            {
                return false;
            }
            IDigitalSignaturesService digitalSignaturesService;
            try
            {
                digitalSignaturesService = ServiceLocator.Current.GetInstance<IDigitalSignaturesService>();
            }
            catch (ActivationException)
            {
                return false;
            }
            if (digitalSignaturesService == null || digitalSignaturesService.AdditionalFiles == null)
            {
                return false;
            }
            var fileName = Path.GetFileName(filePath);
            return digitalSignaturesService.AdditionalFiles.Any(file =>
                string.Equals(file.Name, fileName, StringComparison.OrdinalIgnoreCase) &&
                file.Hashes != null &&
                file.Hashes.Any(hash => string.Equals(hash, sha256Hash, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
