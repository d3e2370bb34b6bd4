/*
 * Tests how rung validation through IProgramValidationService feeds the debug messages, the ladder
 * condition descriptors and compilation. NewIlRung leaves validation suspended, so
 * ValidateWithMessages lifts the suspension for a single ValidateIlProgram call and restores it
 * afterwards. The tests cover errors listed against their rung, a valid rung with no message, and
 * line text kept as typed. They also check an IF descriptor error, and a compile that runs but
 * does not build while a rung is invalid.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Validation
{
    [Collection("Program")]
    public class ProgramValidationTests : IDisposable
    {
        public void Dispose()
        {
            ValidationRung.RemoveAddedPous();
        }

        /// <summary>
        /// Sets UserSuspendValidation back to true in finally, even if validation throws, so later
        /// rung edits in the test are not validated.
        /// </summary>
        private static bool ValidateWithMessages(IProgramValidationService validation, RungController rung)
        {
            validation.UserSuspendValidation = false;
            try
            {
                return validation.ValidateIlProgram(rung);
            }
            finally
            {
                validation.UserSuspendValidation = true;
            }
        }

        [Fact]
        public void RungValidationListsTheInstructionErrorsInTheDebugMessages()
        {
            RungController rung = ValidationRung.NewIlRung("ST %Q0.0", "LD %I0.0");
            // The assertions read Messages and GlobalLevel from this controller after validating,
            // and pick out this rung by reference.
            var debug = new ProgramDebugController();
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();

            bool valid = ValidateWithMessages(validation, rung);

            Assert.False(valid);
            Assert.Contains(debug.Messages, m => m.MessageBase.Level == MessageLevel.Error && m.Rung == rung && m.MessageBase.Message == "Invalid first instruction.");
            // One error in this rung is enough to raise the global level to Error.
            Assert.Equal(MessageLevel.Error, debug.GlobalLevel);
        }

        [Fact]
        public void ValidRungLeavesNoDebugMessage()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0", "ST %Q0.0");
            var debug = new ProgramDebugController();
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();

            bool valid = ValidateWithMessages(validation, rung);

            Assert.True(valid);
            // Only this rung's messages are checked, so messages left by other rungs do not affect
            // the result.
            Assert.DoesNotContain(debug.Messages, m => m.Rung == rung);
        }

        [Fact]
        public void InvalidLineKeepsTheSpaceBeforeItsDecimalConstant()
        {
            // The second line has no operator before 1.5; the assertion checks that validation
            // leaves the entity's stored text unchanged, space included.
            RungController rung = ValidationRung.NewIlRung("LD %I0.0", "[%MF0 := %MF1 1.5]");

            ValidateWithMessages(TestStart.Container.GetInstance<IProgramValidationService>(), rung);

            Assert.Equal("[%MF0 := %MF1 1.5]", rung.Entity.InstructionLines[1].InstructionLine);
        }

        [Fact]
        public void ConditionWithAMalformedIndexNamesItsDescriptor()
        {
            using var view = new Editors.EditorView();
            RungController rung = ValidationRung.NewIlRung("IF0", "AND %M0", "THEN0");
            // Converts the same IL to Ladder and loads the result into the rung, so LadderElements
            // holds the IF element that is edited below.
            rung.UpdateLadder(ProgramConverter.ConvertILToLadder(new[] { "IF0", "AND %M0", "THEN0" }, 11, false, rung).LadderEntities);
            var condition = rung.LadderElements.OfType<LadderEndforOrConditionsViewModel>().First(e => e.IsIf);
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();
            // "A" is not a valid descriptor, and the expected error quotes it verbatim.
            condition.Descriptor = "A";

            // Uses the same suspend-and-restore pattern as ValidateWithMessages, inline because
            // the ladder method is called instead.
            validation.UserSuspendValidation = false;
            try
            {
                validation.ValidateLadderLoopOrConditionsExpression(rung.Entity, condition);
            }
            finally
            {
                validation.UserSuspendValidation = true;
            }

            Assert.False(condition.IsDescriptorValid);
            Assert.Equal("Invalid address: A", condition.DescriptorErrorMessage);
        }

        [Fact]
        public void ValidProgramCompilesFromTheWindowAndAnInvalidRungBlocksIt()
        {
            TestProject.Open();
            RungController rung = ValidationRung.NewIlRung("LD %I0.0", "ST %Q0.0");
            ProjectDescriptor project = TestStart.Container.GetInstance<ISoMachineBasicContext>().CurrentProject;
            var debugMessages = TestStart.Container.GetInstance<IDebugMessageService>();
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();
            var connection = new ConnectionController();
            bool compiled = false;

            Assert.True(debugMessages.IsValidForCompilation);
            // The callback sets compiled, and WaitFor polls until it has run and the project
            // reports being built.
            connection.CompileProgram(false, true, () => compiled = true, null);
            Commissioning.Commissioning.WaitFor(() => compiled && project.IsBuilt);

            // Making ST the first instruction breaks the rung; while validation is suspended the
            // update records nothing, so ValidateWithMessages is needed to register the error.
            rung.UpdateInstructions(new[] { "ST %Q0.0", "LD %I0.0" });
            ValidateWithMessages(validation, rung);
            // Reset so the next assertions see only the second compile.
            compiled = false;
            connection.CompileProgram(false, true, () => compiled = true, null);

            Assert.False(debugMessages.IsValidForCompilation);
            // The check comes without a wait, so it expects the callback to have run by the time
            // CompileProgram returns, even though the project is not built.
            Assert.True(compiled);
            Assert.False(project.IsBuilt);
        }
    }
}
