/*
 * Tests the main controller's help commands. Opening is allowed only for an existing file, and the
 * help files count as trusted only while none has a hash outside the allowed list. The help folder
 * for "en" is created and deleted around the trust check.
 */
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Platform.DigitalSignatures.Tools;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Main
{
    [Collection("Program")]
    public class HelpTests
    {
        public HelpTests()
        {
            TestStart.Container.GetInstance<ISoMachineBasicContext>();
        }

        [Fact]
        public void HelpFileOpensOnlyWhenItExists()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pdf");
            var controller = new TestMainController(new TestMainView());
            var help = new HelpInformation(path, "Manual");

            Assert.False(controller.OpenHelpFileCanExecute(help));
            File.WriteAllText(path, "manual");
            try
            {
                Assert.True(controller.OpenHelpFileCanExecute(help));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void HelpFileWhoseHashIsNotAllowedIsNotTrusted()
        {
            var controller = new TestMainController(new TestMainView());
            string folder = ApplicationPathHelper.GetHelpFilePath("en", false);
            string file = Path.Combine(folder, "SoMBasic.chm");
            // With no help file on disk, the check passes.
            Assert.True(controller.HelpFilesTrusted(false));

            Directory.CreateDirectory(folder);
            File.WriteAllText(file, "help");
            try
            {
                // A SHA-256 hash in hex is 64 characters. The hash of this content is not among
                // the allowed ones, so trust fails.
                Assert.Equal(64, VerifySignedFile.ComputeSha256FileHash(file).Length);
                Assert.False(controller.HelpFilesTrusted(false));
            }
            finally
            {
                // Removes the help tree so the first assertion holds again for later tests.
                Directory.Delete(ApplicationPathHelper.GetMainHelpFilePath(false), true);
            }
        }
    }
}
