/*
 * Checks the constant-word grid opened through ShowGrid. The string assistant packs two characters
 * into each word plus an end character, reset zeroes the selected constants, and export writes a
 * range of words to a CSV file. Each test reads the project's ConstantWords to see what the grid's
 * view models wrote.
 */
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class ConstantTests : SuspendedValidation
    {
        [Fact]
        public void StringAssistantWritesTwoCharactersAWordAndTheEndCharacter()
        {
            var workspace = Workspace.ShowGrid(ProgramTreeItemType.ConstantWord, out ProjectDescriptor project);
            var assistant = workspace.ConstantStringAssistantViewModel;
            // Starting at word 0, "AB" fills word 0 and its end character needs word 1, so
            // EndRange is 1.
            assistant.SetStartIndex(0);

            assistant.ConstantString = "AB";
            Assert.Equal(1, assistant.EndRange);
            assistant.ApplyConstantStringCommand.Execute(null);

            var words = project.SoftwareConfiguration.ConstantWords;
            // The first character is the low byte and the second the high byte: 'A' (65) + 256 *
            // 'B' (66) = 16961, which fits in a short.
            Assert.Equal((short)('A' + 256 * 'B'), words[0].Value);
            // Only the low byte of word 1 is checked, where the end character is written as zero.
            Assert.Equal(0, words[1].Value & 0xFF);
            // Setting the start index again reads the string back from the words.
            assistant.SetStartIndex(0);
            Assert.Equal("AB", assistant.ConstantString);
        }

        [Fact]
        public void ResetSetsTheSelectedConstantsToZero()
        {
            var workspace = Workspace.ShowGrid(ProgramTreeItemType.ConstantWord, out ProjectDescriptor project);
            var word = workspace.AllDataObjectsVm.OfType<ConstantWordViewModel>().First();
            // The value is given as decimal text and reaches the entity only once the view model
            // is saved.
            word.DecimalValue = "12";
            word.SaveCurrentViewModel();
            Assert.Equal(12, project.SoftwareConfiguration.ConstantWords[0].Value);

            // Reset acts on the selected data objects, so the word is selected first.
            workspace.SelectedDataObjects.Add(word);
            workspace.ResetConstantsCommandExecute();

            Assert.Equal(0, project.SoftwareConfiguration.ConstantWords[0].Value);
        }

        [Fact]
        public void ExportsConstantWordsToCsv()
        {
            var workspace = Workspace.ShowGrid(ProgramTreeItemType.ConstantWord, out ProjectDescriptor project);
            // %KW1 is set straight on the entity so its value can be found in the export.
            project.SoftwareConfiguration.ConstantWords[1].Value = 345;
            string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            var constants = workspace.ConstantImportExportController;
            var view = new WorkspaceView();
            constants.AttachedView = view;
            try
            {
                var export = constants.ConstantExportViewModel;
                export.ExportDirectory = directory;
                export.ExportFile = "constants";
                export.FirstIndex = "0";
                // Words 0 to 3 give five lines. lines[2] holds %KW1, so one line comes before
                // %KW0. Fields are separated by ';'.
                export.LastIndex = "3";
                Assert.True(constants.ExportConstantCommandCanExecute());
                constants.ExportConstantCommandExecute();

                string[] lines = File.ReadAllLines(Path.Combine(directory, "constants.csv"));
                Assert.Equal(5, lines.Length);
                Assert.StartsWith("%KW1;", lines[2]);
                Assert.Contains(";345;", lines[2]);
                // The view counts closed CSV views, and the export closes exactly one.
                Assert.Equal(1, view.CsvViewsClosed);
            }
            finally
            {
                // The view is detached and the temporary directory deleted with its file, even
                // when an assert fails.
                constants.AttachedView = null;
                Directory.Delete(directory, true);
            }
        }
    }
}
