using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using static JaldeMex.Platform.DigitalSignatures.Logging;

namespace JaldeMex.Platform.DigitalSignatures
{
    /// <summary>
    /// The keystore of the application which is filled automatically when the platform in initialized.
    /// Additional information can be added manually to this keystore.
    /// </summary>
    public sealed class AllowedPublicKeysStore
    {
        /// <summary>
        /// All lookups below ignore case, so keys, subjects and file names that differ only in
        /// letter case collide.
        /// </summary>
        private readonly List<RSA> xmlSigningKeys = new List<RSA>();
        private readonly Dictionary<string, string> publicKeys = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        private readonly Dictionary<string, HashSet<string>> additionalFileHashes = new Dictionary<string, HashSet<string>>(StringComparer.InvariantCultureIgnoreCase);
        private readonly HashSet<string> coreSystemFiles = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
        private readonly Dictionary<string, string> revokedKeys = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Create a new instance of key store.
        /// </summary>
        /// <param name="publicKeysXml">Set of digital signatures for validation of the key store..</param>
        /// <param name="allowedKeysFiles">Set of files on disk containing allowed public keys.</param>
        /// <param name="considerShellExtensionKeys">Have the keys from Shell-Extensions considered.</param>
        public AllowedPublicKeysStore(IEnumerable<string> publicKeysXml, IEnumerable<string> allowedKeysFiles, bool considerShellExtensionKeys = false) : this()
        {
            // Both arguments are checked before any key is parsed, so a null list never leaves a
            // half-filled key store.
            if (publicKeysXml == null)
                throw new ArgumentNullException("publicKeysXml");
            if (allowedKeysFiles == null)
                throw new ArgumentNullException("allowedKeysFiles");

            foreach (var publicKeyXml in publicKeysXml)
            {
                // FromXmlString throws on malformed key XML, and that exception escapes the
                // constructor because this loop has no catch.
                var publicKey = new RSACryptoServiceProvider();
                publicKey.FromXmlString(publicKeyXml);
                xmlSigningKeys.Add(publicKey);
            }

            // Signing keys must be loaded first, since every key list file is verified against
            // them; with none loaded, every file is logged as invalid and ignored.
            LoadAllowedPublicKeysFromFile(allowedKeysFiles);

            if (considerShellExtensionKeys)
            {
                LoadShellExtensionKeys();
            }
        }

        /// <summary>
        /// Options start with all flags false; each loaded key list can only turn flags on, never
        /// back off.
        /// </summary>
        private AllowedPublicKeysStore()
        {
            VerificationLog = new List<string>();
            Options = new VerificationOptions(null, false, false, false);
        }

        /// <summary>
        /// Job: Returns all allowed certificates.
        /// </summary>
        /// <returns>Set of allowed certificates.</returns>
        public IEnumerable<KeySubjectPair> GetAllowedPublicKeys()
        {
            // ToList takes a snapshot so callers cannot observe later loads changing the
            // dictionary.
            return publicKeys.Select(l => new KeySubjectPair { PublicKey = l.Key, Subject = l.Value }).ToList();
        }

        /// <summary>
        /// Job: Returns all allowed additional files.
        /// </summary>
        /// <returns>Set of allowed additional file.</returns>
        public IEnumerable<FilenameHashesPair> GetAllowedAdditionalFiles()
        {
            // The HashSet in each pair is the live set inside the store, not a copy, so changes by
            // the caller affect later hash checks.
            return additionalFileHashes.Select(l => new FilenameHashesPair { Filename = l.Key, Hash = l.Value }).ToList();
        }

        /// <summary>
        /// Job: Returns all allowed core system files.
        /// </summary>
        /// <returns>Set of allowed core system file.</returns>
        public IEnumerable<string> GetCoreSystemFiles()
        {
            return coreSystemFiles.ToList();
        }

        /// <summary>
        /// Job: Provides a log of verification events registered while signature verification took place while the certificate store was loaded.
        /// </summary>
        public IList<string> VerificationLog { get; private set; }

        /// <summary>
        /// Job: Readonly access to verification options.
        /// </summary>
        public VerificationOptions Options { get; private set; }

        /// <summary>
        /// Job: Query a specific key whether it is allowed by the knowledgebase.
        /// </summary>
        /// <param name="publicKey">Key to check.</param>
        /// <returns>True if allowed according to knowledge, false else</returns>
        public bool IsAllowedPublicKey(string publicKey)
        {
            // A null key throws ArgumentNullException from the dictionary rather than returning
            // false.
            return publicKeys.ContainsKey(publicKey);
        }

        /// <summary>
        /// Job: Query a specific additional file whether it has been listed in the knowledgebase.
        /// </summary>
        /// <param name="filename">Additional to check.</param>
        /// <returns>True if allowed according to knowledge, false else</returns>
        public bool IsAllowedAdditionalFile(string filename)
        {
            return additionalFileHashes.ContainsKey(filename);
        }

        /// <summary>
        /// Job: Query a specific additional file with a specific hash whether it has been listed in the knowledgebase.
        /// </summary>
        /// <param name="filename">Additional to check.</param>
        /// <param name="hash">Hash to check.</param>
        /// <returns>True if allowed according to knowledge, false else</returns>
        public bool IsAllowedAdditionalFileHash(string filename, string hash)
        {
            // Checking first avoids the KeyNotFoundException the indexer would throw for an
            // unknown file.
            if (!additionalFileHashes.ContainsKey(filename))
                return false;

            return additionalFileHashes[filename].Contains(hash);
        }

        /// <summary>
        /// Job: Query a file whether it is part of the core system.
        /// </summary>
        /// <param name="filename">File to check.</param>
        /// <returns>True if it is a core system file.</returns>
        public bool IsCoreSystemFile(string filename)
        {
            return coreSystemFiles.Contains(filename);
        }

        /// <summary>
        /// Job: Add a set of core system files in keystore.
        /// </summary>
        /// <param name="files">A set of verified files to be added.</param>
        public void AddCoreSystemFiles(IEnumerable<string> files)
        {
            foreach(var file in files)
            {
                // Rooted paths are reduced to the bare file name so they match entries loaded from
                // key lists, which store names only; relative paths are kept as given.
                coreSystemFiles.Add(Path.IsPathRooted(file) ? Path.GetFileName(file) : file);
            }
        }

        /// <summary>
        /// Job: Load a stream containing a new keystore.
        /// </summary>
        /// <param name="stream">Stream to load.</param>
        public void LoadAllowedPublicKeysFromStream(Stream stream)
        {
            var doc = Utilities.LoadXmlDocInSecureWay(stream);
            // A null informative text just leaves the source out of the warning message.
            LoadAllowedPublicKeys(doc, null);
        }

        /// <summary>
        /// Job: Load a string containing a new keystore.
        /// </summary>
        /// <param name="xmlString">String containing content to load.</param>
        public void LoadAllowedPublicKeysFromString(string xmlString)
        {
            var doc = Utilities.LoadXmlStringInSecureWay(xmlString);
            LoadAllowedPublicKeys(doc, null);
        }

        /// <summary>
        /// Job: Load a file containing a new keystore.
        /// </summary>
        /// <param name="fileName">File name to load from.</param>
        public void LoadAllowedPublicKeysFromFile(string fileName)
        {
            var doc = Utilities.LoadXmlDocInSecureWay(fileName);
            LoadAllowedPublicKeys(doc, fileName);
        }

        /// <summary>
        /// Several key list files may be loaded in turn; entries accumulate and later files
        /// overwrite the subject of an already known key.
        /// </summary>
        private void LoadAllowedPublicKeys(XmlDocument doc, string informativeText)
        {
            var skipRevokeCertificateCheck = false;
            var tryThenSkipRevokeCertificateCheck = false;
            var skipWinMDAssemblies = false;

            try
            {
                var verified = false;

                // The first signing key that verifies the document is used and the loop stops; the
                // document is accepted once, not once per key.
                foreach (var key in xmlSigningKeys)
                {
                    if (VerifyXmlFile(doc, key))
                    {
                        // Certificates
                        var certificateNodes = doc.SelectNodes("DigitalCertificates/AllowedCertificates/Certificate");
                        foreach (var certificate in GetCertificates(certificateNodes))
                        {
                            // The indexer is used instead of Add so a key listed twice, or in
                            // several files, does not throw.
                            publicKeys[certificate.PublicKey] = certificate.Subject;
                        }

                        // Revoked Certificates
                        var revokedNodes = doc.SelectNodes("DigitalCertificates/RevokedCertificates/Certificate");
                        foreach (var revokedKey in GetCertificates(revokedNodes))
                        {
                            revokedKeys[revokedKey.PublicKey] = revokedKey.Subject;
                        }

                        // AdditionalFiles
                        var additionalFileHashNodes = doc.SelectNodes("DigitalCertificates/AdditionalFiles/File");
                        foreach (var filenameHash in GetAdditionalFileHashes(additionalFileHashNodes))
                        {
                            if (!additionalFileHashes.ContainsKey(filenameHash.Filename))
                            {
                                // Per-file hash sets ignore case, so "AB12" and "ab12" count as
                                // the same hash.
                                additionalFileHashes[filenameHash.Filename] = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                            }

                            additionalFileHashes[filenameHash.Filename].Add(filenameHash.Hash);
                        }

                        // Core System
                        var coreSystemNodes = doc.SelectNodes("DigitalCertificates/CoreSystem/File");
                        foreach (XmlNode fileNode in coreSystemNodes)
                        {
                            var fileNameAttribute = fileNode.Attributes != null ? fileNode.Attributes["Name"] : null;
                            if (fileNameAttribute != null)
                            {
                                coreSystemFiles.Add(fileNameAttribute.Value);
                            }
                        }

                        // Options
                        var optionNodes = doc.SelectNodes("DigitalCertificates/Options/Option");
                        foreach (XmlNode optionNode in optionNodes)
                        {
                            var nameAttribute = optionNode.Attributes != null ? optionNode.Attributes["Name"] : null;
                            if (nameAttribute != null)
                            {
                                var valueAttribute = optionNode.Attributes != null ? optionNode.Attributes["Value"] : null;
                                if (valueAttribute != null)
                                {
                                    switch (nameAttribute.Value)
                                    {
                                        case "SkipRevokeCertificateCheck":
                                            // bool.Parse throws on anything but "true"/"false" in
                                            // any case; the catch below then drops the remaining
                                            // sections of this document, but entries already read
                                            // stay loaded.
                                            skipRevokeCertificateCheck = bool.Parse(valueAttribute.Value);
                                            break;
                                        case "TryThenSkipRevokeCertificateCheck":
                                            tryThenSkipRevokeCertificateCheck = bool.Parse(valueAttribute.Value);
                                            break;
                                        case "SkipWinMDAssemblies":
                                            skipWinMDAssemblies = bool.Parse(valueAttribute.Value);
                                            break;
                                        default: // Unprocessable options don't get an error message.
                                            break;
                                    }
                                }
                            }
                        }

                        // Set only after every section is read, so a document that fails midway is
                        // neither logged as unverified nor has its options applied.
                        verified = true;
                        break;
                    }
                }

                if (verified == false)
                {
                    var message = String.Format("Digital Signature of key store not valid. Keystore ignored. {0}",
                                                !string.IsNullOrEmpty(informativeText) ? "(" + informativeText + ")" : string.Empty);
                    VerificationLog.Add(message);
                    Logger.Warn(message);
                }
            }
            catch (Exception e)
            {
                // Any failure, including a document with no Signature element, is only logged; the
                // constructor and load methods do not throw for it.
                Logger.Error("Failed to load key store document.", e);
            }

            // Cleanup
            foreach (var revocedkey in revokedKeys)
            {
                if (publicKeys.ContainsKey(revocedkey.Key))
                {
                    publicKeys.Remove(revocedkey.Key);
                    var message = String.Format("Revoked Digital Signature: '{0}' ({1})", revocedkey.Value, revocedkey.Key);
                    VerificationLog.Add(message);
                    Logger.Warn(message);
                }
            }

            // Local flags stay false unless this document verified and set them; chaining with the
            // previous options keeps any flag already on, so a failed load never clears one.
            Options = new VerificationOptions(Options, skipRevokeCertificateCheck, tryThenSkipRevokeCertificateCheck, skipWinMDAssemblies);
        }

        private void LoadAllowedPublicKeysFromFile(IEnumerable<string> allowedKeysFiles)
        {
            foreach (var allowedKeysFile in allowedKeysFiles)
            {
                // Missing files are skipped silently, with no log entry.
                if (File.Exists(allowedKeysFile))
                {

                    var doc = Utilities.LoadXmlDocInSecureWay(allowedKeysFile);
                    LoadAllowedPublicKeys(doc, allowedKeysFile);
                }
            }
        }

        private void LoadShellExtensionKeys()
        {
            try
            {
                var scanner = new DotNetShellExtensionScanner();
                var comServerConfigs = scanner.Scan();
                foreach (var comServerConfig in comServerConfigs)
                {
                    // A failure for any one shell extension ends the whole scan in the catch
                    // below, so later extensions add no keys.
                    var certificate = Tools.VerifySignedFile.GetX509Certificate(comServerConfig.AssemblyFile);
                    var key = certificate.GetPublicKeyString();
                    // Shell extension keys are added without any signature check of a key list and
                    // are not removed by the revocation cleanup, which only runs during key list
                    // loads.
                    if (key != null)
                    {
                        publicKeys[key] = certificate.Subject;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to load Shell Extension public keys", e);
            }
        }

        private IEnumerable<FilenameHashPair> GetAdditionalFileHashes(XmlNodeList additionalFileHashNodes)
        {
            if (additionalFileHashNodes != null)
            {
                foreach (XmlNode entry in additionalFileHashNodes)
                {
                    // Entries without a Name or Hash attribute are skipped rather than treated as
                    // errors.
                    var filename = entry.Attributes != null ? entry.Attributes["Name"] : null;
                    if (filename == null)
                        continue;

                    var hash = entry.Attributes != null ? entry.Attributes["Hash"] : null;
                    if (hash == null)
                        continue;

                    yield return new FilenameHashPair { Filename = filename.Value, Hash = hash.Value };
                }
            }
        }

        private static IEnumerable<KeySubjectPair> GetCertificates(XmlNodeList certificateNodes)
        {
            if (certificateNodes != null)
            {
                foreach (XmlNode certificateNode in certificateNodes)
                {
                    // A certificate without a PublicKey element is skipped; a missing Subject is
                    // kept as a null subject.
                    var publicKeyNode = certificateNode.SelectSingleNode("PublicKey");
                    if (publicKeyNode == null)
                        continue;

                    var subjectNode = certificateNode.SelectSingleNode("Subject");

                    yield return new KeySubjectPair {
                        PublicKey = publicKeyNode.InnerText,
                        Subject = subjectNode != null ? subjectNode.InnerText : null,
                    };
                }
            }
        }

        private static bool VerifyXmlFile(XmlDocument doc, RSA key)
        {
            var signedXml = new SignedXml(doc);
            var nodeList = doc.GetElementsByTagName("Signature");
            // Only the first element named Signature anywhere in the document is checked; with
            // none, nodeList[0] is null and LoadXml throws.
            signedXml.LoadXml((XmlElement)nodeList[0]);
            return signedXml.CheckSignature(key);
        }

        /// <summary>
        /// Helper class to structure the keystore options.
        /// </summary>
        public class VerificationOptions
        {
            /// <summary>
            /// Create a new instance of verification options structure.
            /// </summary>
            /// <param name="previousOptions">Verification options to chain.</param>
            /// <param name="skipRevokeCertificateCheck">Verification optionWhether to skip revoke check for certificates.</param>
            /// <param name="tryThenSkipRevokeCertificateCheck">Whether to try certificate revoke check first and skip it if it fails.</param>
            /// <param name="skipWinMDAssemblies">Whether to skip WinMD assemblies.</param>
            public VerificationOptions(VerificationOptions previousOptions, bool skipRevokeCertificateCheck, bool tryThenSkipRevokeCertificateCheck, bool skipWinMDAssemblies)
            {
                // Each flag is sticky: once set by any earlier document it stays true whatever
                // later documents say.
                var prevSkipRevokeCertificateCheck = previousOptions != null ? previousOptions.SkipRevokeCertificateCheck : false;
                SkipRevokeCertificateCheck = prevSkipRevokeCertificateCheck ? true : skipRevokeCertificateCheck;

                var prevTryThenSkipRevokeCertificateCheck = previousOptions != null ? previousOptions.TryThenSkipRevokeCertificateCheck : false;
                // Skipping the revocation check also turns on try-then-skip, so
                // SkipRevokeCertificateCheck=true yields both flags true even if the document sets
                // try-then-skip to false.
                TryThenSkipRevokeCertificateCheck = prevTryThenSkipRevokeCertificateCheck || skipRevokeCertificateCheck ? true : tryThenSkipRevokeCertificateCheck;

                var prevSkipWinMDAssemblies = previousOptions != null ? previousOptions.SkipWinMDAssemblies : false;
                SkipWinMDAssemblies = prevSkipWinMDAssemblies ? true : skipWinMDAssemblies;
            }

            /// <summary>
            /// Get whether to skip revoke check for certificates.
            /// </summary>
            public bool SkipRevokeCertificateCheck { get; private set; }

            /// <summary>
            /// Whether to try certificate revoke check.
            /// </summary>
            public bool TryThenSkipRevokeCertificateCheck { get; private set; }

            /// <summary>
            /// Whether to skip WinMD assemblies.
            /// </summary>
            public bool SkipWinMDAssemblies { get; private set; }
        }

        /// <summary>
        /// Helper class to structure key/subject pair.
        /// </summary>
        public class KeySubjectPair
        {
            /// <summary>
            /// Gets or sets public key.
            /// </summary>
            public string PublicKey { get; set; }

            /// <summary>
            /// Gets or sets subject.
            /// </summary>
            public string Subject { get; set; }
        }

        /// <summary>
        /// Helper class to structure filename/hash pair.
        /// </summary>
        public class FilenameHashPair
        {
            /// <summary>
            /// Gets or sets filename.
            /// </summary>
            public String Filename { get; set; }

            /// <summary>
            /// Gets or sets hash.
            /// </summary>
            public String Hash { get; set; }
        }

        /// <summary>
        /// Helper class to structure filename/hash pair.
        /// </summary>
        public class FilenameHashesPair
        {
            /// <summary>
            /// Gets or sets filename.
            /// </summary>
            public String Filename { get; set; }

            /// <summary>
            /// Gets or sets hash.
            /// </summary>
            public HashSet<String> Hash { get; set; }
        }

        /// <summary>
        /// Create a key store from a given set of allowed public keys.
        /// </summary>
        [Obsolete("Use in Unit Tests only")]
        internal AllowedPublicKeysStore(Dictionary<string, string> publicKeys)
            : this()
        {
            // Tests share the caller's dictionary, which may not ignore case like the normal store
            // does.
            this.publicKeys = publicKeys;
        }
    }
}
