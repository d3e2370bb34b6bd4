/*
 * Tests that ladder rungs convert to the expected IL through the same path an online send uses.
 * Convert builds a fresh rung with ConversionRung.New, turns the entities into view models, and
 * runs ProgramConverter.ConvertLadderToIL with the pou's column count. It fails on any error
 * message and returns the trimmed instruction texts. Links fills a row with horizontal connectors
 * between two columns. Cell gives every entity an empty ElementName and, by default, a
 * straight-through connection.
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
    /// Rungs with set and reset coils and a long OR branch converted to IL as the online send converts them (the round-trip graph check on).
    /// </summary>
    [Collection("Program")]
    public class OutputRoundTripTests
    {
        private const Connections Through = Connections.Left | Connections.Right;

        [Theory]
        [InlineData(ProgramElementTypes.SetCoil, "S %M1")]
        [InlineData(ProgramElementTypes.ResetCoil, "R %M1")]
        public void ASetOrResetCoilConvertsWithTheRoundTripCheck(ProgramElementTypes coil, string store)
        {
            // Links(0, 1, 9) places 9 connectors (9 - 1 + 1) in columns 1..9. The contact at
            // column 0 then reaches the coil at column 10.
            var drawn = Links(0, 1, 9);
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, 0, "%M0"));
            drawn.Add(Cell(coil, 0, 10, "%M1"));

            // Only the store instruction changes with the coil type: S for a set coil, R for a
            // reset coil.
            Assert.Equal(new[] { "LD %M0", store }, Convert(drawn));
        }

        [Fact]
        public void AnOrBranchWhoseVerticalRunCrossesAnEmptyRowConvertsThroughTheEditorsBarCell()
        {
            var drawn = Links(0, 1, 9);
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, 0, "%M0", Through | Connections.Down));
            // Row 1 holds only a connector linked Up and Down. It carries the vertical run from
            // the row 0 contact down to the row 2 contact, which must still read as a plain OR.
            drawn.Add(Cell(ProgramElementTypes.HorizontalConnector, 1, 0, null, Connections.Up | Connections.Down));
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 2, 0, "%M2", Connections.Left | Connections.Up));
            drawn.Add(Cell(ProgramElementTypes.Coil, 0, 10, "%M1"));

            Assert.Equal(new[] { "LD %M0", "OR %M2", "ST %M1" }, Convert(drawn));
        }

        [Fact]
        public void AnOrBranchWhoseVerticalRunCrossesThreeEmptyRowsConvertsThroughTheEditorsBarCells()
        {
            var drawn = Links(0, 1, 9);
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, 0, "%M0", Through | Connections.Down));
            // Rows 1, 2 and 3 each get an Up and Down connector in column 0. This stretches the
            // same OR branch over three empty rows.
            drawn.AddRange(Enumerable.Range(1, 3).Select(row => Cell(ProgramElementTypes.HorizontalConnector, row, 0, null, Connections.Up | Connections.Down)));
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 4, 0, "%M2", Connections.Left | Connections.Up));
            drawn.Add(Cell(ProgramElementTypes.Coil, 0, 10, "%M1"));

            Assert.Equal(new[] { "LD %M0", "OR %M2", "ST %M1" }, Convert(drawn));
        }

        private static string[] Convert(List<LadderEntity> drawn)
        {
            RungController rung = ConversionRung.New();
            // GenerateViewModels turns the drawn entities into the editor's view models.
            // ConvertLadderToIL then gets the pou's own ColumnCount and the rung controller as
            // well.
            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung, true, true);
            // Comparing the message texts, not the error objects, makes a failure show why the
            // conversion was refused.
            Assert.Empty(result.Errors.Select(e => e.Message));
            return result.Instructions.Select(i => i.Instruction.Trim()).ToArray();
        }

        private static List<LadderEntity> Links(int row, int first, int last)
        {
            // The count is last - first + 1 so both ends are included.
            return Enumerable.Range(first, last - first + 1).Select(column => Cell(ProgramElementTypes.HorizontalConnector, row, column, null)).ToList();
        }

        private static LadderEntity Cell(ProgramElementTypes type, int row, int column, string descriptor, Connections connections = Through)
        {
            return new LadderEntity { ElementType = type, Row = row, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = connections };
        }
    }
}
