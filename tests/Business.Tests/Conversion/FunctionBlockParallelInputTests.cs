/*
 * Draws a timer rung in an 11-column grid with a branch on row 1 and converts it to IL. The first
 * test goes through the rung controller with the converter's default arguments and expects the
 * parallel contacts to become LD then OR before IN. The second converts a rung with a second coil
 * in parallel, passes no rung controller, and expects one specific localized error.
 */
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
    /// A timer whose input is fed by two contacts in parallel, converted as the online send converts it (round-trip check on).
    /// </summary>
    [Collection("Program")]
    public class FunctionBlockParallelInputTests
    {
        private const Connections Through = Connections.Left | Connections.Right;

        [Fact]
        public void TwoContactsInParallelBeforeATimerInputConvertToLoadOrThenTheInput()
        {
            RungController rung = ConversionRung.New();
            var drawn = Enumerable.Range(3, 7).Select(column => Cell(ProgramElementTypes.HorizontalConnector, 0, column, null, Through)).ToList();
            // Down on the top contact and Up on the lower one form the vertical link that puts %M2
            // in parallel with %M0; the lower contact has Left and Up but no Right.
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, 0, "%M0", Through | Connections.Down));
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 1, 0, "%M2", Connections.Left | Connections.Up));
            drawn.Add(new LadderEntity { ElementType = ProgramElementTypes.TimerBlock, Row = 0, Column = 1, Descriptor = "%TM0", ElementName = "TIMER" });
            drawn.Add(Cell(ProgramElementTypes.Coil, 0, 10, "%M1", Through));

            // No round-trip flags are passed here, so the converter's defaults apply.
            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung);

            Assert.Empty(result.Errors.Select(e => e.Message));
            Assert.Equal(new[] { "BLK %TM0", "LD %M0", "OR %M2", "IN", "OUT_BLK", "LD Q", "ST %M1", "END_BLK" }, result.Instructions.Select(i => i.Instruction.Trim()).ToArray());
        }

        [Fact]
        public void ATimerWithACoilInParallelConvertedWithNoRungControllerReportsNoFreeMemoryWord()
        {
            RungController rung = ConversionRung.New();
            var drawn = Enumerable.Range(3, 7).Select(column => Cell(ProgramElementTypes.HorizontalConnector, 0, column, null, Through)).ToList();
            // Row 1 gets wires in columns 1 to 9, and the connector at column 0 is wired Up and
            // Right, so the second coil branches off under the first contact instead of after the
            // timer.
            drawn.AddRange(Enumerable.Range(1, 9).Select(column => Cell(ProgramElementTypes.HorizontalConnector, 1, column, null, Through)));
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, 0, "%M0", Through | Connections.Down));
            drawn.Add(Cell(ProgramElementTypes.HorizontalConnector, 1, 0, null, Connections.Up | Connections.Right));
            drawn.Add(new LadderEntity { ElementType = ProgramElementTypes.TimerBlock, Row = 0, Column = 1, Descriptor = "%TM0", ElementName = "TIMER" });
            drawn.Add(Cell(ProgramElementTypes.Coil, 0, 10, "%M1", Through));
            drawn.Add(Cell(ProgramElementTypes.Coil, 1, 10, "%M2", Through));

            // As the IL to ladder column check converts back, with no rung controller.
            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, null);

            // Exactly one error is expected, and its text is compared with the localized resource
            // value read at run time rather than a fixed string.
            Assert.Equal(new[] { Common.CommonResources.LocalizationResources.MultiOperandNotEnoughMemoryWordFL6 }, result.Errors.Select(e => e.Message).ToArray());
        }

        /// <summary>
        /// Unlike Cell in the other test files, this one takes the connections explicitly, with no
        /// default.
        /// </summary>
        private static LadderEntity Cell(ProgramElementTypes type, int row, int column, string descriptor, Connections connections)
        {
            return new LadderEntity { ElementType = type, Row = row, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = connections };
        }
    }
}
