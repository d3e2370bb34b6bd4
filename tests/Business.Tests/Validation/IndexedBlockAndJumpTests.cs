/*
 * Checks two validation outcomes on IL rungs built by ValidationRung. Validating a rung that holds
 * a %TM1 timer block leaves timer index 1 as the last one the program uses and no counter. A
 * conditional jump is accepted only when its label is set on a rung of the program. xUnit builds a
 * new instance for each test and disposes it afterwards, so Dispose deletes the POUs every test
 * added.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Validation
{
    /// <summary>
    /// Tests in the shared "Program" collection run one at a time, which they need because they all
    /// use the same container and opened project.
    /// </summary>
    [Collection("Program")]
    public class IndexedBlockAndJumpTests : IDisposable
    {
        public void Dispose()
        {
            ValidationRung.RemoveAddedPous();
        }

        [Fact]
        public void TimerBlockOfARungIsTheLastTimerTheProgramUses()
        {
            RungController rung = ValidationRung.NewIlRung("BLK %TM1", "LD %I0.0", "IN", "OUT_BLK", "LD Q", "ST %Q0.0", "END_BLK");
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();
            var indexes = TestStart.Container.GetInstance<IIndexedFunctionBlockService>();

            // NewIlRung leaves validation suspended, so the suspension is lifted only around this
            // call. The finally puts it back even if validation throws.
            validation.UserSuspendValidation = false;
            try
            {
                validation.ValidateIlProgram(rung);
            }
            finally
            {
                validation.UserSuspendValidation = true;
            }
            indexes.CommitLastIndexes();

            // %TM1 gives 1 for timers, and with no counter in the program the counter query gives
            // -1.
            Assert.Equal(1, indexes.LastIndexInProgramInPlc(ProgramElementTypes.Timer));
            Assert.Equal(-1, indexes.LastIndexInProgramInPlc(ProgramElementTypes.Counter));
        }

        [Fact]
        public void JumpToALabelOfTheProgramIsValidAndToAnotherLabelIsNot()
        {
            RungController target = ValidationRung.NewIlRung("LD %I0.1", "ST %Q0.1");
            // The label goes on the entity of the first rung, and the jump lines of the second
            // rung point to it.
            target.Entity.Label = "%L1";
            RungController rung = ValidationRung.NewIlRung("LD %I0.0");

            // The arguments are the jump text, the rung's full text, index 1 of the jump within
            // that text, false, and the rung that holds it.
            InstructionValidationResult jump = ValidationService.IsValidInstruction("JMPC %L1", new[] { "LD %I0.0", "JMPC %L1" }, 1, false, rung);
            InstructionValidationResult missing = ValidationService.IsValidInstruction("JMPC %L2", new[] { "LD %I0.0", "JMPC %L2" }, 1, false, rung);

            Assert.Equal(MessageLevel.Info, jump.Level);
            Assert.Equal("The label or subroutine %L2 does not exist.", missing.Message);
        }
    }
}
