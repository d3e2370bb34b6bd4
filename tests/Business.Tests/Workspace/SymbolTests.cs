/*
 * Exercises the symbol list controller against the PLC object store held by the context. Each test
 * opens a fresh project and adds symbols, either through the controller's custom-symbol form or by
 * importing CSV files written to the temp folder. It then reads symbols and comments back from
 * PlcObjects. Temporary files and folders are removed in finally blocks, so a failed assertion
 * leaves none behind. One test turns validation on only while it types IL lines, then checks that
 * imported symbols replace addresses in the rung text.
 */
using System;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    [Collection("Program")]
    public class SymbolTests : SuspendedValidation
    {
        /// <summary>
        /// Fills the custom-symbol form of a new controller and runs its add command. It returns
        /// the controller so callers can read its rows or run more commands on it. The attached
        /// SymbolListView answers No to any question the add command asks.
        /// </summary>
        private static SymbolListController AddSymbol(string address, string symbol, string comment)
        {
            var controller = new SymbolListController(null) { AttachedView = new SymbolListView() };
            controller.CustomSymbolItemViewModel.CustomAddress = address;
            controller.CustomSymbolItemViewModel.CustomSymbol = symbol;
            controller.CustomSymbolItemViewModel.CustomComment = comment;
            controller.AddCustomSymbolCommandExecute();
            return controller;
        }

        [Fact]
        public void AddsASymbolFindsItAndDissociatesIt()
        {
            Workspace.Open(out ProjectDescriptor project);
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();

            // Address and symbol are given in lower case. The store then answers for "%I0.0" with
            // "SPEED", so both are upper-cased on the way in.
            SymbolListController controller = AddSymbol("%i0.0", "speed", "line speed");

            Assert.Equal("SPEED", context.PlcObjects.GetSymbol("%I0.0"));
            var row = controller.SymbolListItemViewModels.Single();
            // Searching with only the first three letters selects the row holding "SPEED", so the
            // search matches part of a symbol.
            controller.CustomSymbolItemViewModel.CustomSymbol = "SPE";
            controller.SearchSymbolCommandExecute();
            Assert.Same(row, controller.SelectedSymbolItemViewModel);

            // The dissociate command works on the selected-items collection, so the row must be
            // added there first. Afterwards the symbol is gone from both the store and the list.
            controller.SelectedSymbolItemsViewModels.Add(row);
            controller.DissociateSymbolCommandExecute();
            Assert.True(string.IsNullOrEmpty(context.PlcObjects.GetSymbol("%I0.0")));
            Assert.Empty(controller.SymbolListItemViewModels);
        }

        [Fact]
        public void ExportsSymbolsToCsvAndImportsThemBack()
        {
            Workspace.Open(out ProjectDescriptor project);
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
            // A folder with a random name gives each run its own place to export into. It is
            // created first because the controller is only handed its path.
            string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            try
            {
                SymbolListController controller = AddSymbol("%Q0.1", "LEVEL", "tank level");
                controller.ExportDirectory = directory;
                // The name is given without an extension. The export writes "symbols.csv", which
                // is the file read back next.
                controller.ExportFile = "symbols";
                controller.ExportCommandExecute();
                string file = Path.Combine(directory, "symbols.csv");
                Assert.Contains("LEVEL", File.ReadAllText(file));

                // Clearing the symbol directly in the store leaves the CSV import as the only
                // source of the symbol and comment checked afterwards.
                context.PlcObjects.DissociateSymbolAndComment("%Q0.1");
                controller.ImportFilePath = file;
                controller.Backup = false;
                controller.ImportCommandExecute();

                Assert.Equal("LEVEL", context.PlcObjects.GetSymbol("%Q0.1"));
                Assert.Equal("tank level", context.PlcObjects.GetPlcObject("%Q0.1", true, true).Comment);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void DeltaImportKeepsAnAddressSymbolAndFullImportReplacesIt()
        {
            Workspace.Open(out ProjectDescriptor project);
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            // Each row is symbol, address and comment separated by semicolons. Here that is PUMP
            // for %Q0.2 with the comment "main pump".
            File.WriteAllText(file, "PUMP;%Q0.2;main pump\r\n");
            try
            {
                SymbolListController controller = AddSymbol("%Q0.2", "VALVE", "");
                controller.ImportFilePath = file;
                controller.Backup = false;

                // A delta import leaves the existing VALVE symbol in place but fills the comment,
                // which was empty. The following full import of the same file replaces the symbol
                // with PUMP.
                controller.ImportMode = CsvImportMode.Delta;
                controller.ImportCommandExecute();
                Assert.Equal("VALVE", context.PlcObjects.GetSymbol("%Q0.2"));
                Assert.Equal("main pump", context.PlcObjects.GetPlcObject("%Q0.2", true, true).Comment);

                controller.ImportMode = CsvImportMode.Full;
                controller.ImportCommandExecute();
                Assert.Equal("PUMP", context.PlcObjects.GetSymbol("%Q0.2"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ImportedSymbolsShowInTypedIlLinesAndSwitchingBackShowsAddresses()
        {
            Workspace.Open(out ProjectDescriptor project);
            using var view = new EditorView();
            IlLadderController pou = EditorPou.NewIlPou();
            RungController rung = pou.SelectedRung;
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();
            // Validation is switched on only while the two lines are typed. The finally block
            // suspends it again, so a failing insert cannot leave it on for the import.
            validation.UserSuspendValidation = false;
            try
            {
                foreach (string text in new[] { "LD %I0.0", "ST %Q0.0" })
                {
                    // Passing a null line together with the current line count appends the new
                    // line at the end, which is why the next statement edits Last().
                    rung.InsertNewLineCommand.Execute(Tuple.Create((InstructionLineViewModel)null, rung.InstructionLines.Count));
                    rung.InstructionLines.Last().InstText = text;
                }
            }
            finally
            {
                validation.UserSuspendValidation = true;
            }
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            // Two rows whose comment field is left empty give the symbols START for %I0.0 and LAMP
            // for %Q0.0.
            File.WriteAllText(file, "START;%I0.0;\r\nLAMP;%Q0.0;\r\n");
            try
            {
                var controller = new SymbolListController(null) { AttachedView = new SymbolListView(), ImportFilePath = file, Backup = false };
                controller.ImportCommandExecute();

                // The test never sets DisplaySymbols, so the import itself is expected to turn
                // symbol display on for the rung.
                Assert.True(rung.DisplaySymbols);
                // SourceWithoutSeparators pads the instruction to a fixed width before the
                // operand, as in "LD    START".
                Assert.Equal(new[] { "LD    START", "ST    LAMP" }, rung.InstructionLines.Select(l => l.SourceWithoutSeparators).ToArray());
                // The switch is set on the POU, yet the rung's lines change as well, so the POU
                // setting reaches its rungs.
                pou.DisplaySymbols = false;
                Assert.Equal(new[] { "LD    %I0.0", "ST    %Q0.0" }, rung.InstructionLines.Select(l => l.SourceWithoutSeparators).ToArray());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SearchTextThatIsNoRegularExpressionFindsNothingAndDoesNotThrow()
        {
            Workspace.Open(out ProjectDescriptor project);
            SymbolListController controller = AddSymbol("%i0.0", "speed", "");

            // "SPE(" and "%I0[" are not valid regular expressions. The test expects both searches
            // to finish without an exception and to select no row.
            controller.CustomSymbolItemViewModel.CustomSymbol = "SPE(";
            controller.SearchSymbolCommandExecute();
            controller.CustomSymbolItemViewModel.CustomAddress = "%I0[";
            controller.SearchAddressCommandExecute();

            Assert.Null(controller.SelectedSymbolItemViewModel);
        }

        [Fact]
        public void DeltaImportAddsTheSymbolAndKeepsAnExistingComment()
        {
            Workspace.Open(out ProjectDescriptor project);
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
            // The comment is set before the import. The delta import then adds the HORN symbol but
            // keeps "spare output" rather than taking "alarm horn" from the file.
            context.PlcObjects.GetPlcObject("%Q0.3", true, true).Comment = "spare output";
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            File.WriteAllText(file, "HORN;%Q0.3;alarm horn\r\n");
            try
            {
                var controller = new SymbolListController(null) { AttachedView = new SymbolListView(), ImportFilePath = file, Backup = false, ImportMode = CsvImportMode.Delta };
                controller.ImportCommandExecute();

                Assert.Equal("HORN", context.PlcObjects.GetSymbol("%Q0.3"));
                Assert.Equal("spare output", context.PlcObjects.GetPlcObject("%Q0.3", true, true).Comment);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
