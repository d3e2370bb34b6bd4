/*
 * Checks that exporting all MAST POUs writes the file at the view's path, and that importing that
 * file adds a copy of each POU beside the ones already there.
 */
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class ImportExportTests : SuspendedValidation
    {
        [Fact]
        public void ExportsMastPousToAFileAndImportsThemBack()
        {
            var workspace = (ProgramWorkspaceController)Workspace.Open(out ProjectDescriptor project);
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".smbp");
            // Export writes to the view's FilePath, and import reads from the same path.
            var view = new WorkspaceView { FilePath = file };
            workspace.AttachedView = view;
            try
            {
                workspace.AddNewMastPou(LanguageType.Ladder);
                project.SoftwareConfiguration.MastPous.Last().Name = "Conveyor";
                int count = project.SoftwareConfiguration.MastPous.Count;

                workspace.ExportAllMastPous();
                Assert.True(File.Exists(file));
                workspace.ImportAllMastPous();

                // Import adds rather than replaces: 3 POUs before export give 6 after import.
                Assert.Equal(2 * count, project.SoftwareConfiguration.MastPous.Count);
                // StartsWith counts the imported copy even if its name is not exactly "Conveyor".
                Assert.Equal(2, project.SoftwareConfiguration.MastPous.Count(p => p.Name.StartsWith("Conveyor")));
            }
            finally
            {
                workspace.AttachedView = null;
                // The temporary file is deleted even when an assert fails.
                File.Delete(file);
            }
        }
    }
}
