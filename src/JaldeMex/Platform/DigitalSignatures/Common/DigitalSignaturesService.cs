using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JaldeMex.Platform.DigitalSignatures.Common
{
    /// <summary>
    /// The digital signatures service over the allowed-keys store: the allowed public keys, the core system files and
    /// the additional files with their allowed hashes, loaded from signed key store documents. Verifying signed files
    /// needs Windows' trust provider (WinVerifyTrust), which doesn't run here: those members throw.
    /// </summary>
    public class DigitalSignaturesService : IDigitalSignaturesService
    {
        private readonly AllowedPublicKeysStore allowedPublicKeysStore;

        /// <summary>
        /// Creates the service over the key store documents <paramref name="allowedKeysFiles"/> (missing files are
        /// skipped); a document is read only when it is signed with one of <paramref name="publicKeysXml"/>.
        /// </summary>
        /// <param name="publicKeysXml">The public keys (RSA key XML) that sign the key store documents.</param>
        /// <param name="allowedKeysFiles">The key store documents on disk.</param>
        public DigitalSignaturesService(IEnumerable<string> publicKeysXml, IEnumerable<string> allowedKeysFiles)
        {
            allowedPublicKeysStore = new AllowedPublicKeysStore(publicKeysXml, allowedKeysFiles);
        }

        /// <summary>
        /// Event raised when a new verification result has been read out by the client
        /// </summary>
        public event EventHandler<VerificationResultUpdateEventArgs> SingleVerificationResult;

        /// <summary>
        /// Event raised when an invalid verification result has been read out by the client
        /// </summary>
        public event EventHandler<VerificationResultUpdateEventArgs> InvalidVerificationResult;

        /// <summary>
        /// The core system files of the loaded key stores and those added.
        /// </summary>
        public IEnumerable<string> CoreSystemFiles
        {
            get { return allowedPublicKeysStore.GetCoreSystemFiles(); }
        }

        /// <summary>
        /// The additional files of the loaded key stores, each with its allowed hashes.
        /// </summary>
        public IEnumerable<IAdditionalFile> AdditionalFiles
        {
            get { return allowedPublicKeysStore.GetAllowedAdditionalFiles().Select(f => (IAdditionalFile)new AdditionalFile(f.Filename, f.Hash)).ToList(); }
        }

        /// <summary>
        /// The warning level: the default, Error.
        /// </summary>
        public SignatureVerificationWarningLevel WarningLevel
        {
            get { return SignatureVerificationWarningLevel.Error; }
        }

        /// <summary>
        /// Adds files to the core system files.
        /// </summary>
        public void AddCoreSystemFiles(IEnumerable<string> files)
        {
            allowedPublicKeysStore.AddCoreSystemFiles(files);
        }

        /// <summary>
        /// Loads a key store document from a stream.
        /// </summary>
        public void LoadAllowedPublicKeysFromStream(Stream stream)
        {
            allowedPublicKeysStore.LoadAllowedPublicKeysFromStream(stream);
        }

        /// <summary>
        /// Loads a key store document from an XML string.
        /// </summary>
        public void LoadAllowedPublicKeysFromString(string xmlString)
        {
            allowedPublicKeysStore.LoadAllowedPublicKeysFromString(xmlString);
        }

        /// <summary>
        /// Loads a key store document from a file.
        /// </summary>
        public void LoadAllowedPublicKeysFromFile(string fileName)
        {
            allowedPublicKeysStore.LoadAllowedPublicKeysFromFile(fileName);
        }

        #region Verification of signed files (Windows' trust provider)

        public IEnumerable<IVerificationResult> VerifiedFiles
        {
            get { throw TrustProviderMissing(); }
        }

        public bool ContainsInvalidResults()
        {
            throw TrustProviderMissing();
        }

        public bool ContainsInvalidCoreSystemResults()
        {
            throw TrustProviderMissing();
        }

        public bool InitialReactionRequired()
        {
            throw TrustProviderMissing();
        }

        public void VerifyNativeModules(Func<string, bool> predicate = null)
        {
            throw TrustProviderMissing();
        }

        public void EnableCyclicNativeModulesVerification(int period, Func<string, bool> predicate = null)
        {
            throw TrustProviderMissing();
        }

        public bool FinalizePendingVerifications()
        {
            throw TrustProviderMissing();
        }

        public bool FinalizePendingVerifications(int millisecondsTimeout)
        {
            throw TrustProviderMissing();
        }

        public bool PendingVerifications()
        {
            throw TrustProviderMissing();
        }

        public string GetReadableInformation(bool asXml = true)
        {
            throw TrustProviderMissing();
        }

        public string GetVerificationSummary(IVerificationResult verifiedFile)
        {
            throw TrustProviderMissing();
        }

        public void ShowX509CertificateUI(IVerificationResult verifiedFile)
        {
            throw TrustProviderMissing();
        }

        private static NotSupportedException TrustProviderMissing()
        {
            return new NotSupportedException("Verifying signed files needs Windows' trust provider.");
        }

        #endregion
    }
}
