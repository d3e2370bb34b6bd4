/*
 * Imports a Twido project from a zipped .xar archive the way the open command does. The test
 * writes a project file and a Twido application file into a random temp folder, packs them with
 * the 7z tool, unpacks the archive with SevenZipHelper, and loads the .xpr file through
 * TwidoProjectHelper with the archive flag set. The constructor and Dispose bracket each test:
 * they suspend validation and create the temp folder, then lift the suspension and delete the
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Import
{
    [Collection("Program")]
    public class ArchiveImportTests : IDisposable
    {
        private readonly IProgramValidationService _validation = TestStart.Container.GetInstance<IProgramValidationService>();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ArchiveImportTests()
        {
            _validation.UserSuspendValidation = true;
            Directory.CreateDirectory(Path.Combine(_folder, "Line"));
        }

        public void Dispose()
        {
            _validation.UserSuspendValidation = false;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ArchiveIsUnpackedAndItsProjectImported()
        {
            File.WriteAllText(Path.Combine(_folder, "Line.xpr"), "<Project/>");
            File.WriteAllText(Path.Combine(_folder, "Line", "Twido1.xtwd"),
                "<TwidoApplication><Resources><AppTable><AppSignature>77</AppSignature><HardwarePartNumber>TWDXXX99</HardwarePartNumber></AppTable></Resources>" +
                "<Program><Section SType=\"0\" SectionNum=\"0\" /></Program></TwidoApplication>");
            // Needs a 7z executable on the PATH. The output is read to the end before WaitForExit,
            // so a full redirected pipe cannot stall the process.
            using (Process zip = Process.Start(new ProcessStartInfo("7z", "a -tzip Line.xar Line.xpr Line") { WorkingDirectory = _folder, UseShellExecute = false, RedirectStandardOutput = true }))
            {
                zip.StandardOutput.ReadToEnd();
                zip.WaitForExit();
            }

            // As the open command does: unpack, take the archive's project file, import it as coming from an archive.
            var store = new FileInfo(Path.Combine(_folder, "xar") + Path.DirectorySeparatorChar);
            SevenZipHelper.Uncompress(new FileInfo(Path.Combine(_folder, "Line.xar")), store);
            var project = new ProjectDescriptor(false);
            project.HardwareConfiguration.Plc.Cpu.Reference = TestProject.DefaultCpu;
            PlcHelper.CheckCpu(TestProject.DefaultCpu, project);
            bool valid;
            // Only the store folder's top level is searched, and First throws if the archive held
            // no .xpr file.
            project = TwidoProjectHelper.LoadProjectFromTwidoFile(new FileInfo(Directory.GetFiles(store.FullName).First(f => f.EndsWith(".xpr"))),
                out valid, project, true, isXarFile: true, initialFileName: "Line.xar");

            // The expected report text is built from the assembly's localized resource string,
            // filled in with the archive name.
            string conversion = new ResourceManager("JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources", typeof(TwidoProjectHelper).Assembly).GetString("TwidoProjectNameConversion");
            Assert.Equal(string.Format(conversion, "Line.xar"), TwidoProjectHelper.ConversionReport.First().Message);
            Assert.Contains("TWDXXX99", project.HardwareNameError);
            // The signature 77 and the single MAST POU come from the AppSignature and the one
            // Section written into the Twido file.
            Assert.Equal(77u, project.Signature);
            Assert.Single(project.SoftwareConfiguration.MastPous);
        }
    }
}
