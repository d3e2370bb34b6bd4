/*
 * Tests both directions of conversion around a timer block in an 11-column rung. The two
 * ladder-to-IL tests draw cells on row 0, plus row 2 for a second rung, and convert them with both
 * round-trip flags off. The two IL-to-ladder tests only open a project and then check where the
 * converter places each element by row and column.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    [Collection("Program")]
    public class FunctionBlockConversionTests
    {
        private const Connections Through = Connections.Left | Connections.Right;

        [Fact]
        public void TimerRungConvertsToTheInputAndOutputSectionsOfItsBlock()
        {
            RungController rung = ConversionRung.New();
            var drawn = new List<LadderEntity>
            {
                Cell(ProgramElementTypes.ContactNO, 0, "%M0"),
                new LadderEntity { ElementType = ProgramElementTypes.TimerBlock, Row = 0, Column = 1, Descriptor = "%TM0", ElementName = "TIMER" }
            };
            // Range(3, 7) gives columns 3 to 9, joining the timer drawn from column 1 to the coil
            // in column 10, the last of the 11 columns 0 to 10.
            drawn.AddRange(Enumerable.Range(3, 7).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)));
            drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M1"));

            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung, false, false);

            Assert.True(result.Success);
            // The input section holds the contact and IN; the output section after OUT_BLK loads Q
            // and stores the coil.
            Assert.Equal(new[] { "BLK %TM0", "LD %M0", "IN", "OUT_BLK", "LD Q", "ST %M1", "END_BLK" }, result.Instructions.Select(i => i.Instruction.Trim()).ToArray());
        }

        [Fact]
        public void StaticControllersRungWithARungBesideItsBlockTakesTheMultiFbPathWithNoHandler()
        {
            // The single-block converter refuses a rung that begins beside the block and hands it to the multi-block
            // converter, which a static controller reaches with no handler registered for its rung.
            RungController rung = ConversionRung.New();
            var drawn = new List<LadderEntity>
            {
                Cell(ProgramElementTypes.ContactNO, 0, "%M0"),
                new LadderEntity { ElementType = ProgramElementTypes.TimerBlock, Row = 0, Column = 1, Descriptor = "%TM0", ElementName = "TIMER" },
                Cell(ProgramElementTypes.ContactNO, 0, "%M1", 2),
                Cell(ProgramElementTypes.Coil, 10, "%M2", 2)
            };
            // Range(1, 9) gives columns 1 to 9 on row 2, a full wire from the %M1 contact at
            // column 0 to the %M2 coil at column 10.
            drawn.AddRange(Enumerable.Range(1, 9).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null, 2)));

            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung, false, false);

            Assert.True(result.Success);
            // Both parts sit between the two MULTIFB lines, and each starts with LD 1 followed by
            // an AND of its contact; the timer part here has no output section.
            Assert.Equal(new[] { "LD 1", "MULTIFB", "BLK %TM0", "LD 1", "AND %M0", "IN", "END_BLK", "LD 1", "AND %M1", "ST %M2", "MULTIFB" }, result.Instructions.Select(i => i.Instruction.Trim()).ToArray());
        }

        [Fact]
        public void TimerRungInIlIsDrawnWithItsInputBeforeTheBlockAndItsCoilInTheLastColumn()
        {
            ConversionRung.OpenProject();

            // These are the same seven instructions the first test expects, now converted the
            // other way.
            LadderConversionResult result = ProgramConverter.ConvertILToLadder(new[] { "BLK %TM0", "LD %M0", "IN", "OUT_BLK", "LD Q", "ST %M1", "END_BLK" }, 11, false, null);

            Assert.True(result.Success);
            Assert.False(result.NeedExtraColumn);
            Assert.Equal(0, result.LadderEntities.Single(e => e.Descriptor == "%M0").Column);
            // The block is matched by descriptor and column 1 together, so entities carrying %TM0
            // in other columns are not counted, and Single fails if more than one matches.
            Assert.Equal(ProgramElementTypes.TimerBlock, result.LadderEntities.Single(e => e.Descriptor == "%TM0" && e.Column == 1).ElementType);
            LadderEntity coil = result.LadderEntities.Single(e => e.Descriptor == "%M1");
            Assert.Equal(ProgramElementTypes.Coil, coil.ElementType);
            Assert.Equal(10, coil.Column);
            // Ordering the columns makes the check independent of the order in which wires are
            // emitted; Range(3, 7) is columns 3 to 9, as drawn in the first test.
            Assert.Equal(Enumerable.Range(3, 7), result.LadderEntities.Where(e => e.ElementType == ProgramElementTypes.HorizontalConnector).Select(e => e.Column).OrderBy(c => c));
        }

        [Fact]
        public void ContactOfAnOrBranchStaysAPlainContactInTheLadder()
        {
            ConversionRung.OpenProject();

            LadderConversionResult result = ProgramConverter.ConvertILToLadder(new[] { "LD %M0", "OR %M2", "ST %M3" }, 11, false, null);

            Assert.True(result.Success);
            LadderEntity branch = result.LadderEntities.Single(e => e.Descriptor == "%M2");
            // The OR contact is expected below the first one, at row 1, column 0, compared as a
            // row and column pair.
            Assert.Equal(new[] { 1, 0 }, new[] { branch.Row, branch.Column });
            Assert.Equal(ProgramElementTypes.ContactNO, branch.ElementType);
        }

        /// <summary>
        /// row defaults to 0, and every cell is wired left and right.
        /// </summary>
        private static LadderEntity Cell(ProgramElementTypes type, int column, string descriptor, int row = 0)
        {
            return new LadderEntity { ElementType = type, Row = row, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = Through };
        }
    }
}
