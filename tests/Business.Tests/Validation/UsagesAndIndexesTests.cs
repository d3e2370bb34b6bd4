/*
 * Checks what validating and parsing IL rungs leaves in the program services. Validated addresses
 * are marked as used. Each rung's rising edge takes its own index. IF and END_IF lines take
 * indexes following the open conditions. Rungs come from ValidationRung with validation suspended.
 * Validate lifts the suspension only around ValidateIlProgram, and Dispose deletes the added POUs
 * after each test.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Validation
{
    [Collection("Program")]
    public class UsagesAndIndexesTests : IDisposable
    {
        public void Dispose()
        {
            ValidationRung.RemoveAddedPous();
        }

        /// <summary>
        /// Validates one rung on demand: it lifts the suspension that NewIlRung sets, and the
        /// finally restores it even if validation throws, so rungs built later are not validated
        /// while they are filled.
        /// </summary>
        private static void Validate(RungController rung)
        {
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();
            validation.UserSuspendValidation = false;
            try
            {
                validation.ValidateIlProgram(rung);
            }
            finally
            {
                validation.UserSuspendValidation = true;
            }
        }

        [Fact]
        public void AddressesOfAValidatedRungAreUsedInTheProgram()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.3", "ST %Q0.4");
            var usages = TestStart.Container.GetInstance<IProgramUsagesService>();

            Validate(rung);

            Assert.True(usages.IsUsedInProgram("%I0.3"));
            Assert.True(usages.IsUsedInProgram("%Q0.4"));
            // %Q0.5 appears in no rung, so it must not be reported as used.
            Assert.False(usages.IsUsedInProgram("%Q0.5"));
            Assert.Contains("%Q0.4", usages.GetAllDescriptorUsedInProgram());
        }

        [Fact]
        public void RisingEdgesOfTwoRungsTakeTheirOwnIndexes()
        {
            var edges = TestStart.Container.GetInstance<IRisingFallingHandler>();
            RungController first = ValidationRung.NewIlRung("LD %I0.1", "RISING", "ST %Q0.1");
            Validate(first);
            // The count is read after the first rung so the assert measures only what the second
            // rung adds. For example, 3 here must become 4.
            int count = edges.RisingIndexesCount;
            RungController second = ValidationRung.NewIlRung("LD %I0.2", "RISING", "ST %Q0.2");

            Validate(second);

            // The RISING line is at index 1 of each rung. Its text is read back after validation
            // and its index extracted with the handler. The two indexes must differ, and the
            // second must be non-negative.
            string firstEdge = first.InstructionLines[1].InstText;
            string secondEdge = second.InstructionLines[1].InstText;
            Assert.Equal(count + 1, edges.RisingIndexesCount);
            Assert.StartsWith("RISING", secondEdge);
            Assert.NotEqual(edges.ExtractIndexFromLine(ProgramElementTypes.Rising, firstEdge), edges.ExtractIndexFromLine(ProgramElementTypes.Rising, secondEdge));
            Assert.True(edges.ExtractIndexFromLine(ProgramElementTypes.Rising, secondEdge) >= 0);
        }

        [Fact]
        public void IfIndexOfAParsedLineIsTakenForTheNextIf()
        {
            var loops = TestStart.Container.GetInstance<ILoopsAndConditionsIndexService>();
            RungController rung = ValidationRung.NewIlRung("IF0");
            // Before the IF0 line is parsed the next IF index in use is 0. After parsing it
            // becomes 1, so parsing alone takes the index.
            int before = loops.GetIndexUsedFollowingProgramElementType(ProgramElementTypes.IfCondition, rung.PouController);

            // Run takes the id of the line entity, not its text.
            var parsed = TestStart.Container.GetInstance<IInstructionParserEngine>().Run(rung.InstructionLines[0].InstructionLineEntity.Id);

            Assert.True(parsed.Success);
            Assert.Equal(InstructionType.If, parsed.Type);
            Assert.Equal(0, before);
            Assert.Equal(1, loops.GetIndexUsedFollowingProgramElementType(ProgramElementTypes.IfCondition, rung.PouController));
        }

        [Fact]
        public void EndIfTakesTheIndexOfTheInnermostOpenIf()
        {
            var loops = TestStart.Container.GetInstance<ILoopsAndConditionsIndexService>();
            var engine = TestStart.Container.GetInstance<IInstructionParserEngine>();
            // IF1 is parsed before IF0, so IF0 is the innermost open IF, and END_IF is expected to
            // take its index, 0.
            RungController rung = ValidationRung.NewIlRung("IF1", "IF0");

            try
            {
                engine.Run(rung.InstructionLines[0].InstructionLineEntity.Id);
                engine.Run(rung.InstructionLines[1].InstructionLineEntity.Id);

                Assert.Equal(0, loops.GetIndexUsedFollowingProgramElementType(ProgramElementTypes.EndIfCondition, rung.PouController));
            }
            finally
            {
                // The rung is emptied even if the assert fails, so no open IF stays in the
                // project. The POU itself is deleted by Dispose.
                rung.UpdateInstructions(new string[0]);
            }
        }

        [Fact]
        public void UsagesAreMarkedAgainWhenTheServiceResumes()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.3", "ST %Q0.4");
            var usages = TestStart.Container.GetInstance<IProgramUsagesService>();
            Validate(rung);

            // After suspending and resuming, %Q0.4 must be marked again, both in the service and
            // on its PLC object in the context.
            usages.SuspendService();
            usages.ResumeService();

            Assert.True(usages.IsUsedInProgram("%Q0.4"));
            Assert.True(TestStart.Container.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject("%Q0.4", false, true).Used);
        }
    }
}
