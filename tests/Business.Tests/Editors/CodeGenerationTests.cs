/*
 * Checks that the editor controllers turn POU content into IL. A ladder contact and a coil each
 * give one instruction, an IL POU's compiled body is its rungs' lines in rung order, and a user
 * function's body rewrites its parameter and return objects into addresses under its own index.
 * Each test attaches an EditorView for its whole run and builds its POU through EditorPou, which
 * opens the shared project once and adds the POU through the container's workspace controller. The
 * Program collection keeps these tests from running in parallel with the other editor tests that
 * share that workspace.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Editors
{
    [Collection("Program")]
    public class CodeGenerationTests
    {
        [Fact]
        public void PlacedContactAndCoilGiveTheirIl()
        {
            // The using declaration disposes the view when the test ends, which gives the
            // workspace controller its previous view back; until then every message or question
            // raised by the edits goes to this view.
            using var view = new EditorView();
            IlLadderController pou = EditorPou.NewIlLadderPou();
            RungController rung = pou.SelectedRung;
            // The contact goes against the rung's left connection, and the coil below goes against
            // its right one; the cast exposes Descriptor and ToIL on the returned view model.
            var contact = (LadderContactOrCoilViewModel)rung.AddNewElement(new LadderProgramElement(ProgramElementTypes.ContactNC), Connections.Left);
            pou.SwitchFloatingState(false);
            // The ladder selection left by placing the contact is cleared before the coil is
            // added.
            pou.UnselectAllLadderItems();
            var coil = (LadderContactOrCoilViewModel)rung.AddNewElement(new LadderProgramElement(ProgramElementTypes.Coil), Connections.Right);
            pou.SwitchFloatingState(false);

            // The descriptors are set in lower case; the asserts below read them back upper-cased,
            // both in the IL and in the rung entity, so setting Descriptor normalises the text and
            // writes it through to the entity.
            contact.Descriptor = "%i0.1";
            coil.Descriptor = "%q0.2";

            // A normally-closed contact on %i0.1 gives "N %I0.1", and a coil on %q0.2 gives "ST
            // %Q0.2".
            Assert.Equal("N %I0.1", contact.ToIL(false));
            Assert.Equal("ST %Q0.2", coil.ToIL(false));
            Assert.Equal("%I0.1", rung.Entity.LadderElements.Single(e => e.ElementType == ProgramElementTypes.ContactNC).Descriptor);
        }

        [Fact]
        public void BodyCodeOfAPouIsItsRungsInstructions()
        {
            using var view = new EditorView();
            // The POU starts with one IL rung holding these two lines, and that rung is selected.
            IlLadderController pou = EditorPou.NewIlPou("LD %I0.0", "ST %Q0.0");
            // The added rung becomes SelectedRung and is empty, so inserting at index 0 fills it
            // with exactly these two lines.
            pou.AddNewRungCommandExecute();
            pou.SelectedRung.InsertInstructions(0, new[] { "LDN %I0.1", "ST %Q0.1" });

            // The compiled body is the rungs' lines joined in rung order: the first rung's 2 lines
            // followed by the second rung's 2 lines, 4 in all.
            pou.GenerateBodyCode();

            Assert.Equal(new[] { "LD %I0.0", "ST %Q0.0", "LDN %I0.1", "ST %Q0.1" }, pou.Pou.BodyCompiledInstructions.ToArray());
        }

        [Fact]
        public void UserFunctionBodyCodeAddressesItsObjectsByItsIndex()
        {
            using var view = new EditorView();
            // The ladder POU is added only so that the shared project is opened before the
            // function is added to the workspace.
            EditorPou.NewIlLadderPou();
            var function = new UserFunctionPou("Scale") { LanguageType = LanguageType.InstructionList, ColumnCount = 11 };
            // The word objects' displayed addresses, %RETURN0 for the output and %PARAM0 for the
            // input, are the names that the function's rung lines below use.
            function.UserFunctionObjects.Add(new UserFunctionWordObject { Type = UserFunctionObjectType.Output, DisplayedAddress = "%RETURN0" });
            function.UserFunctionObjects.Add(new UserFunctionWordObject { Type = UserFunctionObjectType.Input, DisplayedAddress = "%PARAM0" });
            var rung = new RungEntity { Name = string.Empty, IsLadderSelected = false };
            rung.InstructionLines.Add(new InstructionLineEntity { InstructionLine = "LD %PARAM0" });
            rung.InstructionLines.Add(new InstructionLineEntity { InstructionLine = "ST %RETURN0" });
            function.RungEntities.Add(rung);
            EditorPou.Workspace.AddUserFunctionPou(function, LanguageType.InstructionList, -1);

            EditorPou.Workspace.GetPouController(function).GenerateBodyCode();

            // PouIndex is read only after the function has been added. For an index of 1, "LD
            // %PARAM0" becomes "LD %UDF1.PARAMW0" and "ST %RETURN0" becomes "ST %UDF1.RETURNW0".
            string udf = "%UDF" + function.PouIndex;
            Assert.Equal(new[] { "LD " + udf + ".PARAMW0", "ST " + udf + ".RETURNW0" }, function.BodyCompiledInstructions.ToArray());
        }
    }
}
