/*
 * Converts each IL rung to an 11-column ladder and back through the same rung controller, and
 * expects the instructions to come back unchanged and free of errors. The rungs are checked one at
 * a time, so the first one that fails stops the loop and the rest go unchecked.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    /// <summary>
    /// IL rungs of conditions and loops (IF/ELSE/FOR opening a rung, THEN/ENDIF/ENDFOR closing one) converted to ladder and back (the round-trip check on).
    /// </summary>
    [Collection("Program")]
    public class ConditionLoopRoundTripTests
    {
        [Fact]
        public void ConditionAndLoopRungsComeBackFromLadderAsTheyWere()
        {
            RungController rung = ConversionRung.New();
            string[][] rungs =
            {
                new[] { "IF0", "AND %M0", "THEN0" }, new[] { "ELSE0", "ST %M1" }, new[] { "LD 1", "ENDIF0" },
                new[] { "FOR0 ( %MW0, 0, <, 10, 1 )", "AND %M0", "ST %M1" }, new[] { "LD 1", "ENDFOR0" }
            };

            foreach (string[] il in rungs)
            {
                // 11 matches the column count of the POU that ConversionRung makes.
                LadderConversionResult ladder = ProgramConverter.ConvertILToLadder(il, 11, false, null);
                // The ladder entities become view models through the one rung controller built
                // above, reused for every rung.
                ILConversionResult back = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(ladder.LadderEntities.ToList(), false, true), 11, rung, true, true);

                Assert.Empty(back.Errors.Select(e => e.Message));
                Assert.Equal(il, back.Instructions.Select(i => i.Instruction.Trim()));
            }
        }
    }
}
