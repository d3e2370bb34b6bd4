/*
 * Saves projects through the persistence service to a randomly named .smbp file in the temp folder
 * and loads them back; the finally blocks delete the file whatever the outcome. The first test
 * reloads a project with one memory word carrying a symbol and a comment. The second turns on
 * project protection and checks that the saved text hides the comment and that the file reports
 * itself encrypted. It also checks that a different key makes loading throw
 * CryptographicException, while the right key restores the content.
 */
using System.IO;
using System.Security.Cryptography;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Foundation
{
    [Collection("Program")]
    public class ProjectFileTests
    {
        /// <summary>
        /// Builds a project named "Saved" whose FullName is the target path, with one memory word
        /// whose symbol and comment are looked for after loading.
        /// </summary>
        private static ProjectDescriptor NewProject(string path)
        {
            var project = new ProjectDescriptor("Saved", false) { FullName = path };
            project.SoftwareConfiguration.MemoryWords.Add(new MemoryWord { Address = "%MW3", Index = 3, Symbol = "Level", Comment = "tank level" });
            return project;
        }

        [Fact]
        public void SavedProjectOpensAgainWithItsContent()
        {
            var persistence = TestStart.Container.GetInstance<IProjectPersistence>();
            // A random file name keeps runs from clashing with each other or with existing files.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".smbp");
            try
            {
                persistence.OptimizedSave(NewProject(path), null);

                ProjectDescriptor opened = persistence.Load(path, null);

                Assert.Equal("Saved", opened.Name);
                Assert.Equal("Level", opened.SoftwareConfiguration.MemoryWords[0].Symbol);
                Assert.Equal("tank level", opened.SoftwareConfiguration.MemoryWords[0].Comment);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ProtectedProjectIsEncryptedAndNeedsItsPassword()
        {
            var persistence = TestStart.Container.GetInstance<IProjectPersistence>();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".smbp");
            try
            {
                ProjectDescriptor project = NewProject(path);
                project.GlobalProperties.ProjectProtection.Active = true;
                // SetKey is a static call, so the key outlives this test; the finally block calls
                // ResetKey so later tests do not load with "secret".
                EncryptionHelper.SetKey("secret");
                persistence.OptimizedSave(project, null);

                // The comment must not appear in plain text anywhere in the saved file.
                Assert.DoesNotContain("tank level", File.ReadAllText(path));
                Assert.True(persistence.IsCryptedProject(path).Item1);
                EncryptionHelper.SetKey("wrong");
                // ThrowsAny accepts CryptographicException or any type derived from it.
                Assert.ThrowsAny<CryptographicException>(() => persistence.Load(path, null));
                EncryptionHelper.SetKey("secret");
                Assert.Equal("tank level", persistence.Load(path, null).SoftwareConfiguration.MemoryWords[0].Comment);
            }
            finally
            {
                EncryptionHelper.ResetKey();
                File.Delete(path);
            }
        }
    }
}
