using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace JaldeMex.Platform.DigitalSignatures.Common
{
    /// <summary>
    /// Interface of digital signature verification results
    /// </summary>
    public interface IVerificationResult
    {
        /// <summary>
        /// Getter on file information
        /// </summary>
        FileInfo FileInfo { get; }

        /// <summary>
        /// Getter on the boolean flag defining whether the result of the verification is valid
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// Getter on the boolean flag defining whether the verification process has been completed
        /// </summary>
        bool Verified { get; }

        /// <summary>
        /// Getter on extracted certificate
        /// </summary>
        X509Certificate2 Certificate { get; }

        /// <summary>
        /// Getter on certificate hash
        /// </summary>
        /// <returns>The certificate hash</returns>
        string Hash { get; }

        /// <summary>
        /// Getter on the start date and time of the verification
        /// This property can be used to compute the time it took to complete a verification using the VerificationDuration exported by this result
        /// </summary>
        DateTime VerificationStarted { get; }

        /// <summary>
        /// Time difference between verification completion and start
        /// </summary>
        TimeSpan VerificationDuration { get; }

        /// <summary>
        /// Allows to obtain the trust result in string format
        /// </summary>
        string GetTrustResultInfo();

        /// <summary>
        /// Allows to obtain the result of the trust operation
        /// </summary>
        VerificationTrustResults TrustResult { get; }

        /// <summary>
        /// Tells whether this is a core system file
        /// </summary>
        bool CoreSystemFile { get; }

        ///<summary>
        /// Get readable trust result information
        /// </summary>
        ///<returns>A readable explanation of the trust result error</returns>
        string GetDisplayableTrustResultInfo();
    }

    /// <summary>
    /// Enum of possible verification results
    /// </summary>
    public enum VerificationTrustResults
    {
        /// <summary>
        /// Verification is yet to be completed
        /// </summary>
        None = 0,

        /// <summary>
        /// Successfully verified certificate
        /// </summary>
        Success = 1,

        /// <summary>
        /// No signer policy available
        /// </summary>
        SuccessButNotAllowed = 2,

        /// <summary>
        /// Verifies tht core system trust chain verifier does not have the provider to be used for the action requested
        /// </summary>
        ProviderUnknown,

        /// <summary>
        /// The file is verified but the action (activeX for the moment) is not set for this version of windows
        /// </summary>
        ActionUnknown,

        /// <summary>
        /// The file is verified but the subject type is not known to the engine
        /// </summary>
        SubjectFormUnknown,

        /// <summary>
        /// The subject is not trusted
        /// </summary>
        SubjectNotTrusted,

        /// <summary>
        /// The subject is not signed
        /// </summary>
        FileNotSigned,

        /// <summary>
        /// Subject explcitly distrusted
        /// </summary>
        SubjectExplicitlyDistrusted,

        /// <summary>
        /// File signature or file is corrupt
        /// </summary>
        SignatureOrFileCorrupt,

        /// <summary>
        /// Subject certificate has expired
        /// </summary>
        SubjectCertExpired,

        /// <summary>
        /// Subject certificate has been revoked
        /// </summary>
        SubjectCertificateRevoked,

        /// <summary>
        /// Subject certificate root not trusted
        /// </summary>
        UntrustedRoot
    };
}
