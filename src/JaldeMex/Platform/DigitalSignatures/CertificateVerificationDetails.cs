/*
 * Builds a readable diagnostic report about the signing certificate of one file. The constructor
 * stores the filename and certificate, then calls Initialize. With a certificate, Initialize
 * builds an X509 chain with online revocation checking and time validity ignored, records whether
 * the build succeeded, and writes the certificate text, a chain summary and per-element details
 * into Log. Without a certificate, Log only names the file and says none is available. Filename,
 * Certificate and Log are assigned only while the object is constructed.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace JaldeMex.Platform.DigitalSignatures
{
    /// <summary>
    /// Helper class to structure filename, certificate and log information
    /// to workflow design for client implementations.
    /// </summary>
    public sealed class CertificateVerificationDetails
    {
        /// <summary>
        /// Result of chain.Build; it is only computed when a certificate is present and is printed
        /// in the chain summary.
        /// </summary>
        private bool isChainValid;

        /// <summary>
        /// Initialize a new instance of this class.
        /// </summary>
        /// <param name="filename">Filename for the assembly.</param>
        /// <param name="certificate">Certificate embedded into the assembly.</param>
        public CertificateVerificationDetails(string filename, X509Certificate2 certificate)
        {
            // An empty filename is rejected too, reported as ArgumentNullException.
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }

            Filename = filename;
            // Certificate may be null; Initialize then writes a no-certificate log instead of
            // throwing.
            Certificate = certificate;

            // Must run after both properties are set, because every dump method reads Filename or
            // Certificate.
            Initialize();
        }

        // <summary>
        ///     Initializes the instance with default properties
        /// </summary>
        private void Initialize()
        {
            if (Certificate != null)
            {
                var chain = new X509Chain();
                try
                {
                    // Online mode lets the revocation check contact the network during Build.
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    // Expired or not-yet-valid certificates therefore do not by themselves make
                    // isChainValid false.
                    chain.ChainPolicy.VerificationFlags |= X509VerificationFlags.IgnoreNotTimeValid;

                    // Build fills ChainElements and ChainStatus, so it must run before the dump
                    // methods that print them.
                    isChainValid = chain.Build(Certificate);

                    var sb = new StringBuilder();
                    DumpCertificateInfo(sb);
                    DumpChainSummaryInfo(sb, chain);
                    DumpChainElementInfo(chain, sb);

                    Log = sb.ToString();
                }
                finally
                {
                    // Disposal happens in finally, so the chain's resources are released even when
                    // Build or a dump method throws.
                    var disposableChain = chain as IDisposable;
                    if (disposableChain != null)
                    {
                        disposableChain.Dispose();
                    }
                }
            }
            else
            {
                var sb = new StringBuilder();
                DumpNoCertificateInfo(sb);
                Log = sb.ToString();
            }
        }

        private void DumpChainElementInfo(X509Chain chain, StringBuilder sb)
        {
            sb.AppendLine("Chain Element Information");
            sb.AppendLine("=========================");
            sb.AppendLine("  Number of chain elements    : " + chain.ChainElements.Count);
            sb.AppendLine("  Chain elements synchronized : " + chain.ChainElements.IsSynchronized);

            bool rootSeen = false;

            int indentDepth = 0;
            // Walks elements from last to first, so the last element is printed unindented and
            // each earlier one four spaces deeper; three elements give indents of 0, 4 and 8
            // spaces.
            for (int elementIndex = chain.ChainElements.Count - 1;
                elementIndex >= 0; --elementIndex, ++indentDepth)
            {
                var element = chain.ChainElements[elementIndex];
                X509Certificate2 certificate = element.Certificate;

                var indent = new string(' ', indentDepth * 4);

                sb.AppendLine(indent + "=== Certificate Information ===");
                sb.AppendLine(indent + "Valid until        : " + certificate.NotAfter);
                sb.AppendLine(indent + "Subject            : " + certificate.SubjectName.Name);
                sb.AppendLine(indent + "Issuer             : " + certificate.Issuer);
                sb.AppendLine(indent + "Algorithm          : " + certificate.SignatureAlgorithm.FriendlyName);
                sb.AppendLine(indent + "Valid From         : " + certificate.GetEffectiveDateString());
                sb.AppendLine(indent + "Valid To           : " + certificate.GetExpirationDateString());
                sb.AppendLine(indent + "SHA1 Hash          : " + certificate.GetCertHashString());
                DumpChainElementInfos(sb, element, indent);
                sb.AppendLine(indent + "Number of element extensions: " +
                              element.Certificate.Extensions.Count);
                sb.AppendLine();

                // A certificate whose subject equals its issuer is self-issued and counts as the
                // root.
                if (certificate.SubjectName.Name == certificate.Issuer)
                {
                    rootSeen = true;
                }
            }

            // After the loop indentDepth equals the element count, so the marker sits one level
            // below the last entry; it appears when no self-issued certificate was found,
            // including for an empty chain.
            if (!rootSeen)
            {
                var indent = new string(' ', indentDepth * 4);
                sb.AppendLine(indent + "##### CERTIFICATE CHAIN INCOMPLETE - CHAIN NOT VALID #####");
            }
        }

        private void DumpChainElementInfos(StringBuilder sb, X509ChainElement element, string indent)
        {
            // Tracks whether anything was written, so the trailing blank line is added only for
            // elements that have status or information.
            bool interested = false;

            if (element.ChainElementStatus.Length > 0)
            {
                interested = true;

                // Each status is written as its flag followed by its text, with entries separated
                // by commas.
                sb.AppendLine(indent + "ChainElementStatus : " +
                              string.Join(", ", element.ChainElementStatus.Select(
                                  l => l.Status + " " + l.StatusInformation)));
            }

            if (!string.IsNullOrEmpty(element.Information))
            {
                interested = true;

                sb.AppendLine(indent + "Information        : " + element.Information);
            }

            if (interested)
            {
                sb.AppendLine();
            }
        }

        private void DumpChainSummaryInfo(StringBuilder sb, X509Chain chain)
        {
            sb.AppendLine("Chain Information");
            sb.AppendLine("=================");
            // Reads the field set by Build, so this method must be called after Build.
            sb.AppendLine("  Valid                   : " + isChainValid);
            sb.AppendLine("  Revocation flag         : " + chain.ChainPolicy.RevocationFlag);
            sb.AppendLine("  Revocation mode         : " + chain.ChainPolicy.RevocationMode);
            sb.AppendLine("  Verification flag       : " + chain.ChainPolicy.VerificationFlags);
            sb.AppendLine("  Verification time       : " + chain.ChainPolicy.VerificationTime);
            sb.AppendLine("  Status length           : " + chain.ChainStatus.Length);
            sb.AppendLine("  Application policy count: " + chain.ChainPolicy.ApplicationPolicy.Count);
            sb.AppendLine("  Certificate policy count: " + chain.ChainPolicy.CertificatePolicy.Count);
            sb.AppendLine();
        }

        private void DumpCertificateInfo(StringBuilder sb)
        {
            sb.AppendLine("Filename: " + Filename);
            sb.AppendLine();
            // X509Certificate2.ToString gives a short textual description of the certificate.
            sb.AppendLine(Certificate.ToString());
            sb.AppendLine();
        }

        private void DumpNoCertificateInfo(StringBuilder sb)
        {
            sb.AppendLine("Filename: " + Filename);
            sb.AppendLine();
            sb.AppendLine("No certificate available");
            sb.AppendLine();
        }

        /// <summary>
        /// Job: Gets the filename for this item.
        /// </summary>
        public string Filename { get; private set; }

        /// <summary>
        /// Job: Gets the certificate for this item.
        /// </summary>
        public X509Certificate2 Certificate { get; private set; }

        /// <summary>
        /// Job: Gets the log information for this item.
        /// </summary>
        public string Log { get; private set; }
    }
}
