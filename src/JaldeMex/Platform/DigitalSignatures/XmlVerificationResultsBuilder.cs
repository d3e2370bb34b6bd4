/*
 * Turns a set of verification results and the allow-list store into one indented XML report
 * string. Build copies the results into a list once and splits them into four groups by Valid and
 * by satellite-assembly name. Under a single root element it writes a summary, the grouped
 * verification entries, the allowed keys, the allowed file hashes and the distinct signer
 * certificates, in that order. The private Dump methods all write to the same open XmlTextWriter,
 * and each closes only the elements it opens, so Build's start and end calls must stay balanced
 * around them. The key, hash and certificate sections are omitted when empty, and so is each
 * group's run of entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using JaldeMex.Platform.DigitalSignatures.Common;

namespace JaldeMex.Platform.DigitalSignatures
{
    public sealed class XmlVerificationResultsBuilder
    {
        /// <summary>
        /// Enumerated once at the start of each Build call, so a live collection is read as it
        /// stands at that moment.
        /// </summary>
        private readonly IEnumerable<VerificationResult> verifiedFiles;
        private readonly AllowedPublicKeysStore allowedPublicKeysStore;

        public XmlVerificationResultsBuilder(IEnumerable<VerificationResult> verifiedFiles, AllowedPublicKeysStore allowedPublicKeysStore)
        {
            if (verifiedFiles == null)
            {
                throw new ArgumentNullException("verifiedFiles");
            }
            if (allowedPublicKeysStore == null)
            {
                throw new ArgumentNullException("allowedPublicKeysStore");
            }
            this.verifiedFiles = verifiedFiles;
            this.allowedPublicKeysStore = allowedPublicKeysStore;
        }

        public string Build()
        {
            using (StringWriter stringWriter = new StringWriter())
            using (XmlTextWriter writer = new XmlTextWriter(stringWriter))
            {
                writer.Formatting = Formatting.Indented;
                var verifications = verifiedFiles.ToList();
                // Only State Verified counts here, so pending and failed results both add to
                // PendingVerifications in the summary.
                var totalVerifiedFiles = verifications.Count(l => l.Verified);
                // The four groups partition the list by Valid and SatelliteAssembly, so each
                // result falls into exactly one group. For example, a failed check on
                // x.resources.dll, whose Valid is false, goes into the invalid satellite group.
                var validVerifications = verifications.Where(l => l.Valid && !l.SatelliteAssembly).ToList();
                var invalidVerifications = verifications.Where(l => !l.Valid && !l.SatelliteAssembly).ToList();
                var validVerificationsSatelliteAssemblies = verifications.Where(l => l.Valid && l.SatelliteAssembly).ToList();
                var invalidVerificationSatelliteAssemblies = verifications.Where(l => !l.Valid && l.SatelliteAssembly).ToList();
                // Null certificates from unsigned or failed files are dropped first. Distinct then
                // uses certificate equality, which compares issuer and serial number, so a
                // certificate that signed several files is listed once.
                var verifiedPublicKeys = verifications.Select(l => l.Certificate).Where(l => l != null).Distinct().ToList();
                // This is the sum of per-file durations in milliseconds, not the wall-clock time
                // of the run. For example, three files of 10.4 ms each give 31.2, which
                // DumpSummary writes as 31.
                var totalDuration = verifications.Sum(l => l.VerificationDuration.TotalMilliseconds);

                writer.WriteStartDocument();
                writer.WriteStartElement("DigitalSignatureVerificationResults");

                DumpSummary(writer, totalDuration, verifications, totalVerifiedFiles);

                writer.WriteStartElement("Verifications");
                // The counts are written as attributes before any child element, because
                // XmlTextWriter accepts attributes only while the start tag is still open.
                writer.WriteAttributeString("TotalInvalidAssemblies", invalidVerifications.Count.ToString());
                writer.WriteAttributeString("TotalInvalidSatelliteAssemblies", invalidVerificationSatelliteAssemblies.Count.ToString());
                writer.WriteAttributeString("TotalValidAssemblies", validVerifications.Count.ToString());
                writer.WriteAttributeString("TotalValidSatelliteAssemblies", validVerificationsSatelliteAssemblies.Count.ToString());

                // Invalid groups are written before valid ones. Each group is a flat run of
                // Verification elements tagged with their category, not nested under a group
                // element.
                DumpVerifiedFilesInformation(writer, invalidVerifications, "InvalidAssemblies");
                DumpVerifiedFilesInformation(writer, invalidVerificationSatelliteAssemblies, "InvalidSatelliteAssemblies");
                DumpVerifiedFilesInformation(writer, validVerifications, "ValidAssemblies");
                DumpVerifiedFilesInformation(writer, validVerificationsSatelliteAssemblies, "ValidSatelliteAssemblies");
                writer.WriteEndElement();

                DumpAllowedPublicKeys(writer);
                DumpAdditionalFileHashes(writer);
                DumpVerifiedPublicKeys(writer, verifiedPublicKeys);

                writer.WriteEndElement();
                writer.WriteEndDocument();

                // Flushing before ToString pushes any buffered output into the StringWriter, so
                // the returned string is complete.
                writer.Flush();
                stringWriter.Flush();
                return stringWriter.ToString();
            }
        }

        private void DumpSummary(XmlTextWriter writer, double totalDuration, List<VerificationResult> verifications, int totalVerifiedFiles)
        {
            writer.WriteStartElement("Summary");
            // The date is the time the report is built, in round-trip format, not the time of any
            // verification.
            writer.WriteElementString("Date", DateTime.Now.ToString("O"));
            writer.WriteElementString("AllowedPublicKeys", allowedPublicKeysStore.GetAllowedPublicKeys().Count().ToString());
            // The cast truncates toward zero, so 1234.9 becomes 1234.
            writer.WriteElementString("TotalDuration", ((int)totalDuration).ToString());
            writer.WriteElementString("PendingVerifications", (verifications.Count - totalVerifiedFiles).ToString());
            writer.WriteElementString("TotalVerifications", verifications.Count.ToString());
            writer.WriteEndElement();
        }

        private void DumpAdditionalFileHashes(XmlTextWriter writer)
        {
            // Each entry can carry several hashes, and each hash gets its own
            // AllowedAdditionalFile element. Total therefore counts files, and the number of
            // elements can be higher: one file with two hashes gives Total 1 and two elements.
            var allowedAdditionalFiles = allowedPublicKeysStore.GetAllowedAdditionalFiles().ToList();
            if (allowedAdditionalFiles.Count == 0)
            {
                return;
            }
            writer.WriteStartElement("AllowedAdditionalFiles");
            writer.WriteAttributeString("Total", allowedAdditionalFiles.Count.ToString());
            foreach (var files in allowedAdditionalFiles)
            {
                foreach (string hash in files.Hash)
                {
                    writer.WriteStartElement("AllowedAdditionalFile");
                    writer.WriteElementString("File", files.Filename);
                    writer.WriteElementString("Hash", hash);
                    writer.WriteEndElement();
                }
            }

            // The store's log is written both here and in DumpAllowedPublicKeys, so when both
            // sections appear the same entries show up twice.
            if (allowedPublicKeysStore.VerificationLog.Count != 0)
            {
                writer.WriteStartElement("Log");
                foreach (var entry in allowedPublicKeysStore.VerificationLog)
                {
                    writer.WriteElementString("Entry", entry);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void DumpAllowedPublicKeys(XmlTextWriter writer)
        {
            var allowedPublicKeys = allowedPublicKeysStore.GetAllowedPublicKeys().ToList();
            if (allowedPublicKeys.Count == 0)
            {
                return;
            }
            // Skipped when the store has no keys, which also leaves out its copy of the store log.
            writer.WriteStartElement("AllowedPublicKeys");
            writer.WriteAttributeString("Total", allowedPublicKeys.Count.ToString());
            foreach (var key in allowedPublicKeys)
            {
                writer.WriteStartElement("AllowedPublicKey");
                writer.WriteElementString("Subject", key.Subject);
                writer.WriteElementString("PublicKey", key.PublicKey);
                writer.WriteEndElement();
            }

            if (allowedPublicKeysStore.VerificationLog.Count != 0)
            {
                writer.WriteStartElement("Log");
                foreach (var entry in allowedPublicKeysStore.VerificationLog)
                {
                    writer.WriteElementString("Entry", entry);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void DumpVerifiedPublicKeys(XmlTextWriter writer, List<System.Security.Cryptography.X509Certificates.X509Certificate2> certificates)
        {
            if (certificates.Count == 0)
            {
                return;
            }
            writer.WriteStartElement("VerifiedPublicKeys");
            writer.WriteAttributeString("Total", certificates.Count.ToString());
            // Entries are ordered by subject string with the default comparer.
            foreach (var key in certificates.OrderBy(l => l.Subject))
            {
                writer.WriteStartElement("VerifiedPublicKey");
                writer.WriteElementString("Subject", key.Subject);
                writer.WriteElementString("Issuer", key.Issuer);
                writer.WriteElementString("Thumbprint", key.Thumbprint);
                writer.WriteElementString("PublicKey", key.GetPublicKeyString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void DumpVerifiedFilesInformation(XmlTextWriter writer, List<VerificationResult> verifications, string category)
        {
            if (verifications.Count == 0)
            {
                return;
            }
            // Entries are ordered by full path within each group.
            foreach (var entry in verifications.OrderBy(l => l.FileInfo.FullName))
            {
                writer.WriteStartElement("Verification");
                writer.WriteAttributeString("Valid", entry.Valid.ToString());
                writer.WriteAttributeString("Category", category);
                writer.WriteAttributeString("Started", entry.VerificationStarted.ToString("O"));
                // The duration is truncated to whole milliseconds, the same way as the summary
                // total.
                writer.WriteAttributeString("Duration", ((int)(entry.VerificationDuration.TotalMilliseconds)).ToString());
                writer.WriteElementString("FullName", entry.FileInfo.FullName);

                System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = entry.Certificate;
                if (certificate != null)
                {
                    writer.WriteStartElement("Certificate");
                    writer.WriteElementString("Subject", certificate.Subject);
                    writer.WriteElementString("Issuer", certificate.Issuer);
                    writer.WriteElementString("Thumbprint", certificate.Thumbprint);
                    writer.WriteElementString("PublicKey", certificate.GetPublicKeyString());
                    writer.WriteEndElement();
                }
                // Hash is set only for unsigned files whose name is on the additional-file list,
                // so signed entries never have a Hash element.
                if (entry.Hash != null)
                {
                    writer.WriteElementString("Hash", entry.Hash);
                }
                // Log entries are written only for invalid results, so the allowed-by-hash message
                // on a valid file doesn't appear. An invalid result with no messages still gets an
                // empty Log element.
                if (!entry.Valid)
                {
                    writer.WriteStartElement("Log");
                    foreach (string logEntry in entry.VerificationLog)
                    {
                        writer.WriteElementString("Entry", logEntry);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
