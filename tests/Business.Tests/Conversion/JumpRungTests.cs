/*
 * Builds one ladder rung out of entities: a normally open contact at column 0, connectors across
 * columns 1 to 9 and a jump at column 10. It turns them into view models through a rung controller
 * and converts them to IL with the converter's default flags. It then expects no error messages
 * and exactly a load followed by a conditional jump.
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
    /// A jump rung drawn with the editor's jump tool, converted as the online send converts it (the round-trip check on).
    /// </summary>
    [Collection("Program")]
    public class JumpRungTests
    {
        [Fact]
        public void AContactWiredToTheEditorsJumpCoilConvertsWithTheRoundTripGraphCheckToAConditionalJump()
        {
            RungController rung = ConversionRung.New();
            // Range(1, 9) yields columns 1 through 9, so the contact at 0 and the jump at 10 are
            // joined by one unbroken row of connectors.
            var drawn = Enumerable.Range(1, 9).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)).ToList();
            drawn.Add(Cell(ProgramElementTypes.ContactNO, 0, "%M0"));
            drawn.Add(Cell(ProgramElementTypes.Jump, 10, "%L1"));

            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung);

            Assert.Empty(result.Errors.Select(e => e.Message));
            Assert.Equal(new[] { "LD %M0", "JMPC %L1" }, result.Instructions.Select(i => i.Instruction));
        }

        private static LadderEntity Cell(ProgramElementTypes type, int column, string descriptor)
        {
            // Row is not set, so every cell stays on row 0, wired both left and right.
            return new LadderEntity { ElementType = type, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = Connections.Left | Connections.Right };
        }
    }
}
