/*
 * Tests the allowed-keys store and the signature services on XML key stores that the tests sign
 * themselves. SignedKeyStore fills a template with a file hash, signs it with an RSA key and saves
 * it to a temp file, and the stores are then built with that key's public XML as the trusted
 * signer. The cases cover revoked keys, file hashes, tampered or foreign stores, help-file trust
 * through the main controller, and an unsigned file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Platform.DigitalSignatures;
using JaldeMex.Platform.DigitalSignatures.Common;
using JaldeMex.Platform.DigitalSignatures.Tools;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Main
{
    [Collection("Program")]
    public class DigitalSignaturesTests
    {
        /// <summary>
        /// Key BB22 is listed both as allowed and as revoked, and {0} gives both additional files
        /// the same hash.
        /// </summary>
        private const string KeyStore =
            "<DigitalCertificates>" +
            "<AllowedCertificates><Certificate><PublicKey>AA11</PublicKey><Subject>CN=Maker</Subject></Certificate>" +
            "<Certificate><PublicKey>BB22</PublicKey><Subject>CN=Old</Subject></Certificate></AllowedCertificates>" +
            "<RevokedCertificates><Certificate><PublicKey>BB22</PublicKey></Certificate></RevokedCertificates>" +
            "<AdditionalFiles><File Name=\"help.chm\" Hash=\"{0}\" /><File Name=\"SoMBasic.chm\" Hash=\"{0}\" /></AdditionalFiles>" +
            "<CoreSystem><File Name=\"Core.dll\" /></CoreSystem>" +
            "</DigitalCertificates>";

        public DigitalSignaturesTests()
        {
            // Resolving the context makes the container create it before any test body runs.
            TestStart.Container.GetInstance<ISoMachineBasicContext>();
        }

        private static string SignedKeyStore(RSA key, string hash, bool tamper)
        {
            // Whitespace is kept so the saved file has the same text that was signed.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(string.Format(KeyStore, hash));
            var signed = new SignedXml(document) { SigningKey = key };
            // An empty reference URI signs the whole document. The enveloped transform leaves the
            // Signature element out of the digest, so it can be appended to the root afterwards.
            var reference = new Reference(string.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            signed.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signed.GetXml(), true));
            if (tamper)
            {
                // Changing the first Subject after signing makes the digest no longer match.
                document.SelectSingleNode("//Subject").InnerText = "CN=Someone";
            }

            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            document.Save(path);
            return path;
        }

        [Fact]
        public void SignedKeyStoreGivesItsAllowedKeysAndFileHashesButNotItsRevokedKeys()
        {
            string help = Path.Combine(Path.GetTempPath(), "help.chm");
            File.WriteAllText(help, "help");
            string hash = VerifySignedFile.ComputeSha256FileHash(help);
            using (var key = new RSACryptoServiceProvider(1024))
            {
                string store = SignedKeyStore(key, hash, false);
                try
                {
                    var keys = new AllowedPublicKeysStore(new[] { key.ToXmlString(false) }, new[] { store });

                    // Lowercase aa11 is accepted for AA11, and BB22 is refused because its
                    // revocation outranks its allowed entry.
                    Assert.True(keys.IsAllowedPublicKey("aa11"));
                    Assert.False(keys.IsAllowedPublicKey("BB22"));
                    // The upper-cased hash still matches. Sixty-four zeros, a well-formed but
                    // different SHA-256 hex string, does not.
                    Assert.True(keys.IsAllowedAdditionalFileHash("help.chm", hash.ToUpperInvariant()));
                    Assert.False(keys.IsAllowedAdditionalFileHash("help.chm", new string('0', 64)));
                    Assert.True(keys.IsCoreSystemFile("Core.dll"));
                }
                finally
                {
                    File.Delete(store);
                    File.Delete(help);
                }
            }
        }

        [Fact]
        public void HelpFileListedWithItsHashInAnAllowedKeysFileIsTrustedAndAChangedOneIsNot()
        {
            string folder = ApplicationPathHelper.GetHelpFilePath("en", false);
            string help = Path.Combine(folder, "SoMBasic.chm");
            Directory.CreateDirectory(folder);
            File.WriteAllText(help, "help");
            var controller = new TestMainController(new TestMainView());
            var shipped = TestStart.Container.GetInstance<IDigitalSignaturesService>();
            using (var key = new RSACryptoServiceProvider(1024))
            {
                string store = SignedKeyStore(key, VerifySignedFile.ComputeSha256FileHash(help), false);
                try
                {
                    // The service as the bootstrapper makes it, over an allowed-keys file signed with a key it accepts.
                    TestStart.Container.RegisterInstance<IDigitalSignaturesService>(new DigitalSignaturesService(new[] { key.ToXmlString(false) }, new[] { store }));
                    Assert.True(controller.HelpFilesTrusted(false));

                    // Appending text changes the file's SHA-256 hash, so it no longer matches the
                    // hash signed into the store.
                    File.AppendAllText(help, " changed");
                    Assert.False(controller.HelpFilesTrusted(false));
                }
                finally
                {
                    // The shipped service is put back so the other tests in the collection see it
                    // again.
                    TestStart.Container.RegisterInstance(shipped);
                    File.Delete(store);
                    Directory.Delete(ApplicationPathHelper.GetMainHelpFilePath(false), true);
                }
            }
        }

        [Fact]
        public void KeyStoreChangedAfterSigningOrSignedByAnotherKeyIsIgnored()
        {
            using (var key = new RSACryptoServiceProvider(1024))
            using (var other = new RSACryptoServiceProvider(1024))
            {
                string tampered = SignedKeyStore(key, "00", true);
                string foreign = SignedKeyStore(other, "00", false);
                try
                {
                    var keys = new AllowedPublicKeysStore(new[] { key.ToXmlString(false) }, new[] { tampered, foreign });

                    // AA11 is refused because neither store verifies, and each of the two rejected
                    // files leaves one log entry.
                    Assert.False(keys.IsAllowedPublicKey("AA11"));
                    Assert.Equal(2, keys.VerificationLog.Count);
                }
                finally
                {
                    File.Delete(tampered);
                    File.Delete(foreign);
                }
            }
        }

        [Fact]
        public void FileThatCannotBeCheckedByTheTrustProviderIsNotValid()
        {
            string file = Path.GetTempFileName();
            try
            {
                // No trusted keys and no stores are given, and the temp file is empty and
                // unsigned.
                var result = new VerificationResult(new FileInfo(file), new AllowedPublicKeysStore(new string[0], new string[0]),
                    new ClientEnvironmentInfo("Product", new Version(1, 0), false, new Version(0, 0), "Product", () => null));

                result.Verify();

                Assert.False(result.Valid);
                // Valid must be false, and State may be any value other than Verified.
                Assert.NotEqual(VerificationResult.VerificationState.Verified, result.State);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
