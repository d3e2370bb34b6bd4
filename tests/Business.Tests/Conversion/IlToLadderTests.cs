using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    [Collection("Program")]
    public class IlToLadderTests
    {
        [Fact]
        public void InstructionStringSplitsIntoOperatorsAndOperandsWithComparisonsKeptWhole()
        {
            TestProject.Open();

            List<ILOperation> load = ILtoLadderConverter.TreatInstructionStringStatic("LDN %I0.3", false);
            List<ILOperation> compare = ILtoLadderConverter.TreatInstructionStringStatic("AND [ %MW0 > 5 ]", false);
            List<ILOperation> nested = ILtoLadderConverter.TreatInstructionStringStatic("AND( %I0.1", true);

            Assert.Equal(new[] { "LDN" }, load.Select(o => o.Operator));
            Assert.Equal("%I0.3", load[0].Operand);
            Assert.False(load[0].IsComparison);
            Assert.Equal("AND", compare.Single().Operator);
            Assert.True(compare[0].IsComparison);
            Assert.Equal("%MW0 > 5", compare[0].Operand.Trim());
            Assert.Equal("AND", nested.Single().Operator);
            Assert.Equal("%I0.1", nested[0].Operand);
        }
    }
}
