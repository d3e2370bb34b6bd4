/*
 * Builds ladder rungs cell by cell in an 11-column grid and checks the IL the converter produces
 * for them, with the round-trip checks on by default. Links fills a run of columns with horizontal
 * wires, and Cell places one element whose connections default to left and right. Convert makes a
 * fresh rung controller, turns the cells into view models, asserts there are no error messages and
 * returns the trimmed instructions.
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
    /// <summary>
    /// Common rungs converted to IL as the online send converts them (the round-trip graph check on).
    /// </summary>
    [Collection("Program")]
    public class CommonRungRoundTripTests
    {
        /// <summary>
        /// Left plus right is a cell wired straight through; Down or Up is added where a vertical
        /// branch leaves or joins a row.
        /// </summary>
        private const Connections Through = Connections.Left | Connections.Right;

        [Fact]
        public void AContactInSeriesAfterATimerOutputConvertsToAnAndInItsOutputSection()
        {
            // Wires fill columns 5 to 9 between the %M2 contact at column 4 and the coil at column
            // 10; the wire at column 3 joins the timer, which starts at column 1, to that contact.
            var drawn = Links(0, 5, 9);
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, 0, "%M0"));
            drawn.Add(new LadderEntity { ElementType = ProgramElementTypes.TimerBlock, Row = 0, Column = 1, Descriptor = "%TM0", ElementName = "TIMER" });
            drawn.Add(Cell(ProgramElementTypes.HorizontalConnector, 0, 3, null));
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, 4, "%M2"));
            drawn.Add(Cell(ProgramElementTypes.Coil, 0, 10, "%M1"));

            // The contact after the timer output appears as AND %M2 between LD Q and the store,
            // inside the OUT_BLK to END_BLK section.
            Assert.Equal(new[] { "BLK %TM0", "LD %M0", "IN", "OUT_BLK", "LD Q", "AND %M2", "ST %M1", "END_BLK" }, Convert(drawn));
        }

        [Fact]
        public void AContactDrivingTwoCoilsInParallelConvertsToTwoStoresThroughItsVerticalWire()
        {
            // Links(0, 1, 8) wires columns 1 to 8; column 9 also goes Down, and row 1 picks the
            // branch up at column 9 with Up and Right to feed the second coil.
            var drawn = Links(0, 1, 8);
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, 0, "%M0"));
            drawn.Add(Cell(ProgramElementTypes.HorizontalConnector, 0, 9, null, Through | Connections.Down));
            drawn.Add(Cell(ProgramElementTypes.Coil, 0, 10, "%M1"));
            drawn.Add(Cell(ProgramElementTypes.VerticalConnector, 1, 9, null, Connections.Up | Connections.Right));
            drawn.Add(Cell(ProgramElementTypes.Coil, 1, 10, "%M2"));

            Assert.Equal(new[] { "LD %M0", "ST %M1", "ST %M2" }, Convert(drawn));
        }

        /// <summary>
        /// roundTripCheck is passed to both boolean parameters of ConvertLadderToIL; both tests
        /// keep the default true.
        /// </summary>
        private static string[] Convert(List<LadderEntity> drawn, bool roundTripCheck = true)
        {
            RungController rung = ConversionRung.New();
            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung, roundTripCheck, roundTripCheck);
            Assert.Empty(result.Errors.Select(e => e.Message));
            return result.Instructions.Select(i => i.Instruction.Trim()).ToArray();
        }

        private static List<LadderEntity> Links(int row, int first, int last)
        {
            // The count last - first + 1 makes both ends inclusive: Links(0, 5, 9) yields columns
            // 5, 6, 7, 8 and 9.
            return Enumerable.Range(first, last - first + 1).Select(column => Cell(ProgramElementTypes.HorizontalConnector, row, column, null)).ToList();
        }

        private static LadderEntity Cell(ProgramElementTypes type, int row, int column, string descriptor, Connections connections = Through)
        {
            return new LadderEntity { ElementType = type, Row = row, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = connections };
        }
    }
}
