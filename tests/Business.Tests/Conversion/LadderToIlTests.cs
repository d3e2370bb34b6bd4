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
    public class LadderToIlTests
    {
        private const Connections Through = Connections.Left | Connections.Right;

        [Fact]
        public void SeriesContactsAndACoilConvertToLoadAndThenStore()
        {
            RungController rung = ConversionRung.New();
            var drawn = new List<LadderEntity>
            {
                Cell(ProgramElementTypes.ContactNO, 0, "%M0"),
                Cell(ProgramElementTypes.ContactNC, 1, "%M1")
            };
            drawn.AddRange(Enumerable.Range(2, 8).Select(column => Cell(ProgramElementTypes.HorizontalConnector, column, null)));
            drawn.Add(Cell(ProgramElementTypes.Coil, 10, "%M2"));

            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(drawn, false, true), rung.PouController.Pou.ColumnCount, rung, false, false);

            Assert.True(result.Success);
            Assert.Equal(new[] { "LD %M0", "ANDN %M1", "ST %M2" }, result.Instructions.Select(i => i.Instruction));
        }

        private static LadderEntity Cell(ProgramElementTypes type, int column, string descriptor)
        {
            return new LadderEntity { ElementType = type, Row = 0, Column = column, Descriptor = descriptor, ElementName = string.Empty, ChosenConnection = Through };
        }
    }
}
