/*
 * Draws a two-row rung in which contact %M0 feeds two branches, each made of a contact and a coil.
 * It converts the rung to IL with both converter flags true and expects the MPS/MPP sequence. It
 * then converts that IL back to ladder and checks that the result converts to the same IL. Convert
 * also asserts that no error message is returned.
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
    /// A rung with stack instructions (MPS/MPP) converted to IL as the online send converts it (the round-trip check on), and back.
    /// </summary>
    [Collection("Program")]
    public class StackInstructionRoundTripTests
    {
        private const Connections Through = Connections.Left | Connections.Right;

        [Fact]
        public void AContactSplittingIntoTwoContactCoilRowsConvertsToStackInstructionsAndBack()
        {
            var stack = new[] { "LD %M0", "MPS", "AND %M1", "ST %M2", "MPP", "AND %M3", "ST %M4" };
            // Connectors cover columns 2 to 9 of both rows, between each branch contact at column
            // 1 and its coil at column 10.
            var drawn = Links(0, 2, 9).Concat(Links(1, 2, 9)).ToList();
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, 0, "%M0", Through | Connections.Down));
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, 1, "%M1"));
            drawn.Add(Cell(ProgramElementTypes.Coil, 0, 10, "%M2"));
            // On row 1, column 0 holds a vertical connector linking up and right instead of a
            // contact. It carries %M0's branch down to the second row.
            drawn.Add(Cell(ProgramElementTypes.VerticalConnector, 1, 0, null, Connections.Up | Connections.Right));
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 1, 1, "%M3"));
            drawn.Add(Cell(ProgramElementTypes.Coil, 1, 10, "%M4"));

            RungController rung = ConversionRung.New();
            Assert.Equal(stack, Convert(rung, drawn));
            // The IL-to-ladder call gets null instead of the rung controller; only the ladder
            // entities it returns are used.
            Assert.Equal(stack, Convert(rung, ProgramConverter.ConvertILToLadder(stack, 11, false, null).LadderEntities.ToList()));
        }

        private static string[] Convert(RungController rung, List<LadderEntity> drawn)
        {
            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung, true, true);
            Assert.Empty(result.Errors.Select(e => e.Message));
            return result.Instructions.Select(i => i.Instruction.Trim()).ToArray();
        }

        private static List<LadderEntity> Links(int row, int first, int last)
        {
            // last is inclusive: Links(0, 2, 9) yields 9 - 2 + 1 = 8 cells, columns 2 to 9.
            return Enumerable.Range(first, last - first + 1).Select(column => Cell(ProgramElementTypes.HorizontalConnector, row, column, null)).ToList();
        }

        private static LadderEntity Cell(ProgramElementTypes type, int row, int column, string descriptor, Connections connections = Through)
        {
            return new LadderEntity { ElementType = type, Row = row, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = connections };
        }
    }
}
