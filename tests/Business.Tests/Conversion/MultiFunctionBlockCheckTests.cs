/*
 * Runs conversions whose expected IL is wrapped in a leading LD 1, MULTIFB pair and a closing
 * MULTIFB, the multi-function-block form. One test converts a contact, a timer and a coil. One
 * converts a comparison and a coil. One converts three IL rungs to ladder and back twice,
 * expecting the same wrapped IL after each pass. Each test creates its rung with
 * ConversionRung.New(false) and unsubscribes the rung's POU controller in a finally block, so the
 * unsubscription runs even when an assertion fails.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    /// <summary>
    /// At the highest level (a new project's) a rung of the program, with a block or none, takes the multi-function-block
    /// path; its IL, MULTIFB lines included, passes the IL check and the round-trip graph check of the conversion (IL back
    /// to ladder, the parts merged into one rung), and IL written by hand comes back from ladder as the same MULTIFB rung.
    /// </summary>
    [Collection("Program")]
    public class MultiFunctionBlockCheckTests
    {
        [Fact]
        public void ContactTimerCoilAtTheHighestLevelConvertsWithTheChecksOn()
        {
            RungController rung = ConversionRung.New(false);
            try
            {
                // The current project's management level is set to the service's maximum before
                // any cell is converted.
                TestStart.Container.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel = TestStart.Container.GetInstance<IManagementLevelService>().GetManagementLevelMax();
                // The timer sits at column 1 with the element name TIMER, and the connectors begin
                // at column 3, leaving column 2 to the timer.
                var drawn = new List<LadderEntity> { Cell(ProgramElementTypes.ContactNO, 0, "%M0", string.Empty), Cell(ProgramElementTypes.TimerBlock, 1, "%TM0", "TIMER") };
                // Range(3, 7) gives columns 3 to 9, up to the coil at column 10.
                drawn.AddRange(Enumerable.Range(3, 7).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null, string.Empty)));
                drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M1", string.Empty));

                ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung);

                // The temp bit that carries the timer's Q to the coil is read from the engine's
                // list rather than written out, so the expectation follows whatever first address
                // the engine reports.
                string temp = TestStart.Container.GetInstance<IInstructionParserEngine>().GetMultiFbTempMemoryAddresses.First();
                Assert.Empty(result.Errors.Select(e => e.Message));
                // Expected body: the timer between BLK and END_BLK, its IN driven by LD 1 AND %M0,
                // and its Q stored to the temp bit after OUT_BLK. The temp bit is then loaded and
                // stored to %M1. Trim makes the comparison ignore leading and trailing spaces on
                // each line.
                Assert.Equal(new[] { "LD 1", "MULTIFB", "BLK %TM0", "LD 1", "AND %M0", "IN", "OUT_BLK", "LD Q", "ST " + temp, "END_BLK", "LD " + temp, "ST %M1", "MULTIFB" }, result.Instructions.Select(i => i.Instruction.Trim()).ToArray());
            }
            finally
            {
                rung.PouController.UnsubscribeEvent();
            }
        }

        [Fact]
        public void AComparisonWiredToACoilAtTheHighestLevelConvertsToAnAndAfterTheLoadOneWithTheChecksOn()
        {
            RungController rung = ConversionRung.New(false);
            try
            {
                var drawn = new List<LadderEntity> { Cell(ProgramElementTypes.CompareBlock, 0, null, string.Empty) };
                drawn[0].ComparisonExpression = "%MW0 > 10";
                drawn.AddRange(Enumerable.Range(2, 8).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null, string.Empty)));
                drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M1", string.Empty));

                ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung);

                Assert.Empty(result.Errors.Select(e => e.Message));
                // The comparison is not the rung's first load, as it is in LadderToIlTests. It
                // becomes an AND after the LD 1 that opens the body.
                Assert.Equal(new[] { "LD 1", "MULTIFB", "LD 1", "AND [%MW0 > 10]", "ST %M1", "MULTIFB" }, result.Instructions.Select(i => i.Instruction.Trim()).ToArray());
            }
            finally
            {
                rung.PouController.UnsubscribeEvent();
            }
        }

        [Fact]
        public void OrOperationAndEndRungsFromIlComeBackAsTheSameMultiFbRungsAtTheHighestLevel()
        {
            RungController rung = ConversionRung.New(false);
            try
            {
                // The dictionary is keyed by array reference and only pairs each IL source with
                // its expected wrapped IL; it is enumerated, never looked up.
                var rungs = new Dictionary<string[], string[]>
                {
                    { new[] { "LD %I0.0", "OR %I0.1", "AND %M3", "ST %Q0.1" }, new[] { "LD 1", "MULTIFB", "LD 1", "AND %I0.0", "OR %I0.1", "AND %M3", "ST %Q0.1", "MULTIFB" } },
                    { new[] { "LD %M0", "[%MW0 := %MW1 + 2]" }, new[] { "LD 1", "MULTIFB", "LD 1", "AND %M0", "[ %MW0 := %MW1 + 2]", "MULTIFB" } },
                    { new[] { "LD %M0", "ENDC" }, new[] { "LD 1", "MULTIFB", "LD 1", "AND %M0", "ENDC", "MULTIFB" } }
                };

                foreach (KeyValuePair<string[], string[]> source in rungs)
                {
                    // Four steps on 11 columns: IL to ladder, ladder to IL, that IL back to
                    // ladder, and ladder to IL again. Both IL results must equal the expected
                    // array, so the wrapped form must stay the same on a second pass.
                    LadderConversionResult ladder = ProgramConverter.ConvertILToLadder(source.Key, 11, false, rung);
                    ILConversionResult il = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(ladder.LadderEntities.ToList(), false, true), 11, rung);
                    LadderConversionResult back = ProgramConverter.ConvertILToLadder(il.Instructions.Select(i => i.Instruction).ToList(), 11, false, rung);
                    ILConversionResult again = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(back.LadderEntities.ToList(), false, true), 11, rung);

                    // Only the two IL conversions have their errors asserted, combined into one
                    // list; errors from the ladder conversions are not checked.
                    Assert.Empty(il.Errors.Concat(again.Errors).Select(e => e.Message));
                    Assert.Equal(source.Value, il.Instructions.Select(i => i.Instruction.Trim()).ToArray());
                    Assert.Equal(source.Value, again.Instructions.Select(i => i.Instruction.Trim()).ToArray());
                }
            }
            finally
            {
                rung.PouController.UnsubscribeEvent();
            }
        }

        private static LadderEntity Cell(ProgramElementTypes type, int column, string descriptor, string name)
        {
            // All cells are on row 0 and wired left and right; name is the element name, empty for
            // every cell but the timer.
            return new LadderEntity { ElementType = type, Row = 0, Column = column, Descriptor = descriptor, ElementName = name, ChosenConnection = Connections.Left | Connections.Right };
        }
    }
}
