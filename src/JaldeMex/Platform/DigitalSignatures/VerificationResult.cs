/*
 * Holds the outcome of checking one file's digital signature against an allow-list of keys and
 * file hashes. Verify asks Windows for a trust status and can retry with revocation checks
 * skipped. An unsigned file passes only if its name and SHA-256 hash appear in the store's
 * additional-file list. A signed file must pass the Windows check and then have its own public
 * key, or the key of an intermediate certificate in its chain, on the allow-list. The private
 * fields winApiTrustResult and isAllowed are filled during Verify and drive TrustResult,
 * GetTrustResultInfo and the display text. Any exception is logged and moves State to Failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using JaldeMex.Platform.DigitalSignatures.Common;
using JaldeMex.Platform.DigitalSignatures.Tools;

namespace JaldeMex.Platform.DigitalSignatures
{
    public sealed class VerificationResult : IVerificationResult
    {
        /// <summary>
        /// Verify moves a result from Unverified to Verifying, then to Verified when it finishes or
        /// to Failed when it catches an exception. Nothing in Verify sets the state back to
        /// Unverified.
        /// </summary>
        public enum VerificationState
        {
            Unverified,
            Verifying,
            Verified,
            Failed
        }

        private readonly AllowedPublicKeysStore allowedPublicKeysStore;
        /// <summary>
        /// Holds the raw Windows status from the last GetTrustResult call in Verify. TrustResult
        /// maps it only once State is Verified.
        /// </summary>
        private TrustResults winApiTrustResult;
        /// <summary>
        /// Becomes true only when the signer key, a key in the chain, or an additional-file hash is
        /// on the allow-list. It stays false for unsigned, invalid and unlisted files.
        /// </summary>
        private bool isAllowed;
        private readonly ClientEnvironmentInfo clientEnvironmentInfo;
        /// <summary>
        /// Verify holds this lock for its whole check. The state test before the lock runs outside
        /// it.
        /// </summary>
        private readonly object lockObject = new object();

        public VerificationResult(FileInfo fileInfo, AllowedPublicKeysStore allowedPublicKeysStore, ClientEnvironmentInfo clientEnvironmentInfo)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException("fileInfo");
            }
            if (allowedPublicKeysStore == null)
            {
                throw new ArgumentNullException("allowedPublicKeysStore");
            }
            if (clientEnvironmentInfo == null)
            {
                throw new ArgumentNullException("clientEnvironmentInfo");
            }
            FileInfo = fileInfo;
            this.allowedPublicKeysStore = allowedPublicKeysStore;
            this.clientEnvironmentInfo = clientEnvironmentInfo;
            // State isn't set here, so it starts at Unverified, the enum's default value.
            VerificationLog = new List<string>();
        }

        public VerificationState State { get; private set; }

        public IList<string> VerificationLog { get; private set; }

        public FileInfo FileInfo { get; private set; }

        public bool SatelliteAssembly
        {
            // Names ending in .resources.dll match in any case, for example
            // "App.de.Resources.DLL". The results builder reports these files in separate groups.
            get { return FileInfo.Name.EndsWith(".resources.dll", StringComparison.InvariantCultureIgnoreCase); }
        }

        /// <summary>
        /// Stays false until Verify assigns it. If an exception is thrown after an assignment, the
        /// assigned value remains while State becomes Failed.
        /// </summary>
        public bool Valid { get; private set; }

        public bool Verified
        {
            get { return State == VerificationState.Verified; }
        }

        public DateTime VerificationStarted { get; private set; }

        public TimeSpan VerificationDuration { get; private set; }

        public X509Certificate2 Certificate { get; private set; }

        public string Hash { get; private set; }

        /// <summary>
        /// Returns None until State is Verified, so a pending or failed check never reports a
        /// status. Status codes with no matching case also map to None.
        /// </summary>
        public VerificationTrustResults TrustResult
        {
            get
            {
                if (State != VerificationState.Verified)
                {
                    return VerificationTrustResults.None;
                }
                switch (this.winApiTrustResult)
                {
                    case TrustResults.Success:
                        // A Windows success splits on the allow-list: a valid signature whose key
                        // isn't listed maps to SuccessButNotAllowed.
                        return isAllowed ? VerificationTrustResults.Success : VerificationTrustResults.SuccessButNotAllowed;
                    case TrustResults.SubjectNotTrusted:
                        return VerificationTrustResults.SubjectNotTrusted;
                    case TrustResults.FileNotSigned:
                        return VerificationTrustResults.FileNotSigned;
                    case TrustResults.SignatureOrFileCorrupt:
                        return VerificationTrustResults.SignatureOrFileCorrupt;
                    case TrustResults.SubjectCertExpired:
                        return VerificationTrustResults.SubjectCertExpired;
                    case TrustResults.SubjectCertificateRevoked:
                        return VerificationTrustResults.SubjectCertificateRevoked;
                    case TrustResults.UntrustedRoot:
                        return VerificationTrustResults.UntrustedRoot;
                    case TrustResults.SubjectExplicitlyDistrusted:
                        return VerificationTrustResults.SubjectExplicitlyDistrusted;
                    case TrustResults.ProviderUnknown:
                        return VerificationTrustResults.ProviderUnknown;
                    case TrustResults.ActionUnknown:
                        return VerificationTrustResults.ActionUnknown;
                    case TrustResults.SubjectFormUnknown:
                        return VerificationTrustResults.SubjectFormUnknown;
                    default:
                        return VerificationTrustResults.None;
                }
            }
        }

        public bool CoreSystemFile { get; private set; }

        /// <summary>
        /// Returns "Not allowed" whenever isAllowed is false, which covers unsigned, invalid and
        /// unlisted files alike. The raw status name appears only for allowed files.
        /// </summary>
        public string GetTrustResultInfo()
        {
            return isAllowed ? winApiTrustResult.ToString() : "Not allowed";
        }

        /// <summary>
        /// Built on TrustResult, so it returns an empty string before verification and for
        /// ProviderUnknown, ActionUnknown, SubjectFormUnknown and None.
        /// </summary>
        public string GetDisplayableTrustResultInfo()
        {
            switch (TrustResult)
            {
                case VerificationTrustResults.Success:
                    return "The digital signature is OK.";
                case VerificationTrustResults.SuccessButNotAllowed:
                    return "The digital signature is OK but no allowed certificate.";
                case VerificationTrustResults.SubjectNotTrusted:
                    return "Subject failed the specified verification action.";
                case VerificationTrustResults.FileNotSigned:
                    return "File is not signed.";
                case VerificationTrustResults.SignatureOrFileCorrupt:
                    return "File is probably corrupt.";
                case VerificationTrustResults.SubjectCertExpired:
                    return "Signer's certificate is expired.";
                case VerificationTrustResults.SubjectCertificateRevoked:
                    return "Subject's certificate is revoked.";
                case VerificationTrustResults.UntrustedRoot:
                    return "A certification chain processed correctly but terminated in a root certificate that is not trusted by the trust provider.";
                case VerificationTrustResults.SubjectExplicitlyDistrusted:
                    return "Signer's certificate is in the Untrusted Publishers store.";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Runs synchronously on the calling thread. When it returns, State is Verified unless an
        /// exception was caught. A call after the first check has finished returns at once.
        /// </summary>
        public void Verify()
        {
            if (State != VerificationState.Unverified)
            {
                return;
            }

            var log = Logging.Logger;

            string fileName = null;
            try
            {
                lock (this.lockObject)
                {
                    this.State = VerificationState.Verifying;
                    VerificationStarted = DateTime.Now;
                    fileName = FileInfo.FullName;
                    // SkipRevokeCertificateCheck in the store options decides whether the first
                    // call checks revocation.
                    this.winApiTrustResult = VerifySignedFile.GetTrustResult(fileName, this.allowedPublicKeysStore.Options.SkipRevokeCertificateCheck);
                    // A nonzero status with TryThenSkipRevokeCertificateCheck set triggers a
                    // second call with revocation checks off. Its status replaces the first one
                    // even if it also fails.
                    if (winApiTrustResult != 0 && this.allowedPublicKeysStore.Options.TryThenSkipRevokeCertificateCheck)
                    {
                        winApiTrustResult = VerifySignedFile.GetTrustResult(fileName, true);
                    }
                    // Unsigned files take the additional-file path. Every other status, failures
                    // included, goes on to read the embedded certificate.
                    if (winApiTrustResult == TrustResults.FileNotSigned)
                    {
                        string filename = Path.GetFileName(fileName);
                        bool isValidByHashCheck = false;
                        // The lookup uses the bare file name, so "C:\app\tool.exe" is matched as
                        // "tool.exe". The hash is computed only for listed names; otherwise Hash
                        // stays null, and the XML builder then leaves out the Hash element.
                        if (this.allowedPublicKeysStore.IsAllowedAdditionalFile(filename))
                        {
                            this.Hash = VerifySignedFile.ComputeSha256FileHash(fileName);
                            if (this.allowedPublicKeysStore.IsAllowedAdditionalFileHash(filename, this.Hash))
                            {
                                string message = string.Format("Assembly '{0}' allowed by additional files check.", FileInfo.FullName);
                                VerificationLog.Add(message);
                                isAllowed = true;
                                // On the unsigned path, Valid is set only here. When no hash
                                // matches, it stays false.
                                Valid = isAllowed;
                                isValidByHashCheck = true;
                            }
                        }

                        if (!isValidByHashCheck && !IsDevelopmentVersionAssembly())
                        {
                            var message = string.Format("No digital signature. Assembly '{0}'.", FileInfo.FullName);
                            VerificationLog.Add(message);
                            log.Warn(message);
                        }
                    }
                    else
                    {
                        // Reached for every status other than FileNotSigned, so a certificate is
                        // read even for a failed signature and appears in the report. If reading
                        // it throws, the catch below marks the result Failed.
                        Certificate = VerifySignedFile.GetX509Certificate(fileName);
                        // At this point Valid reflects only the Windows check. When that check
                        // passed, the allow-list result below overwrites it.
                        Valid = (winApiTrustResult == TrustResults.Success);

                        if (!Valid)
                        {
                            // The status is logged by name and in uppercase hex without leading
                            // zeros. For example, a code of 255 prints as [0xFF].
                            var message = string.Format("Invalid digital signature ({0} [0x{1}]). Assembly '{2}' .", winApiTrustResult, ((uint)winApiTrustResult).ToString("X"), FileInfo.FullName);
                            VerificationLog.Add(message);
                            log.Warn(message);
                        }
                        else
                        {
                            // The leaf certificate's key is tried first, and the chain is walked
                            // only when that key isn't listed.
                            string publicKey = Certificate.GetPublicKeyString();
                            isAllowed = allowedPublicKeysStore.IsAllowedPublicKey(publicKey);
                            if (!isAllowed)
                            {
                                isAllowed = CheckIsChainElementAllowed(Certificate, allowedPublicKeysStore);
                            }

                            if (!isAllowed)
                            {
                                var message = string.Format("Digital signature not allowed. Assembly '{0}'.\r\n  Subject: {1} \r\n  PublicKey: {2}", FileInfo.FullName, Certificate.Subject, publicKey);
                                VerificationLog.Add(message);
                                log.Warn(message);
                            }
                            // On the signed path Valid ends up equal to isAllowed, so a valid
                            // signature whose key isn't listed does not count as Valid.
                            Valid = isAllowed;
                        }
                    }
                    // The core-system flag is looked up by bare file name, and the duration is
                    // recorded, on both the signed and unsigned paths.
                    CoreSystemFile = allowedPublicKeysStore.IsCoreSystemFile(Path.GetFileName(fileName));
                    VerificationDuration = DateTime.Now - VerificationStarted;
                    State = VerificationState.Verified;
                    if (IsDevelopmentVersionAssembly())
                    {
                        Valid = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the full path. State Failed keeps TrustResult at None
                // and Verified false.
                log.Error(string.Format("Verification failed ({0}).", FileInfo.FullName), ex);
                State = VerificationState.Failed;
            }
        }

        private bool IsDevelopmentVersionAssembly()
        {
            return false;
        }

        /// <summary>
        /// Builds the chain for cert and checks only its inner elements. Index 0 is cert itself and
        /// the last element is the top of the chain, so neither is tested. A three-element chain
        /// tests only index 1, and a chain of two or fewer elements tests nothing and returns
        /// false.
        /// </summary>
        public static bool CheckIsChainElementAllowed(X509Certificate2 cert, AllowedPublicKeysStore allowedPublicKeysStore)
        {
            if (cert == null)
            {
                throw new ArgumentNullException("cert");
            }
            if (allowedPublicKeysStore == null)
            {
                throw new ArgumentNullException("allowedPublicKeysStore");
            }
            var chain = new X509Chain();
            try
            {
                chain.Build(cert);

                for (int i = 1; i < chain.ChainElements.Count-1; i++)
                    {
                    var chainElement = chain.ChainElements[i];
                    var x509ChainCert = chainElement.Certificate;
                    var publicKey = x509ChainCert.GetPublicKeyString();
                    if (allowedPublicKeysStore.IsAllowedPublicKey(publicKey))
                    {
                        return true;
                    }
                    }
            }
            finally
            {
                // The cast through object checks at run time whether this X509Chain implements
                // IDisposable and disposes it only in that case.
                var disposable = (object)chain as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return false;
        }
    }
}
