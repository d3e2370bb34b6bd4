/*
 * Runs the code generator over the test project at the highest management level, in the order
 * open, set IL, compile, generate binary. Each Begin call's result is passed straight to its End
 * call. The test then checks that SoCloudBinaryFileGeneratorHelper turns the generated files in a
 * temp folder into a .socloud text file.
 */
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Main
{
    [Collection("Program")]
    public class CloudExportTests
    {
        [Fact]
        public void CompiledProjectIsExportedAsTheMemoryImagesOfItsController()
        {
            var levels = TestStart.Container.GetInstance<IManagementLevelService>();
            ProjectDescriptor project = TestProject.Open(prepare: p => p.ManagementLevel = levels.GetManagementLevelMax());
            var plc = TestStart.Container.GetInstance<IAsyncCodeGeneratorService>();
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                plc.EndOpenProject(plc.BeginOpenProject(project, levels.GetCatalogVersionFromMntLevel(project.ManagementLevel), null, null));
                plc.EndSetCodeIl(plc.BeginSetCodeIl(project, null, null, null));
                Assert.True(plc.EndCompileProject(plc.BeginCompileProject(project, MetadatasHelper.BuildMetadata(project), null, null, null)).Success);
                Assert.True(plc.EndGenerateBinaryFile(plc.BeginGenerateBinaryFile(folder, null, null)).Success);

                Assert.True(SoCloudBinaryFileGeneratorHelper.CreateSoCloudFile(TestProject.DefaultCpu, folder, "Line.socloud"));
                // The file must be exactly two address:hex sections joined by a bar. The first
                // section holds at least one byte of uppercase hex; the second may be empty.
                Assert.Matches("^0x20000000:([0-9A-F]{2})+\\|0x60000000:([0-9A-F]{2})*$", File.ReadAllText(Path.Combine(folder, "Line.socloud")));
            }
            finally
            {
                // The temp folder is removed even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
