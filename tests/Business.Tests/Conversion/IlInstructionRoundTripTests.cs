/*
 * Runs IL rungs through ladder and back with one shared rung controller and the round-trip checks
 * on, and expects each rung to come back unchanged and free of errors. The first test covers
 * single instructions after a load. The second covers an OR after a comparison, in plain and
 * parenthesised form, and a long chain of ANDs.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    /// <summary>
    /// IL rungs with XOR, NOT, edge, end, jump and constant load instructions converted to ladder and back (the round-trip check on).
    /// </summary>
    [Collection("Program")]
    public class IlInstructionRoundTripTests
    {
        [Fact]
        public void XorNotEdgeEndAndJumpInstructionsComeBackFromLadderAsTheyWere()
        {
            RungController rung = ConversionRung.New();
            string[][] rungs =
            {
                new[] { "LD %M0", "XOR %M1", "ST %M2" }, new[] { "LD %M0", "XORN %M1", "ST %M2" }, new[] { "LD %M0", "N", "ST %M2" },
                new[] { "LD %M0", "RISING0", "ST %M2" }, new[] { "LD %M0", "FALLING0", "ST %M2" }, new[] { "LD %M0", "ENDC" },
                new[] { "LD %M0", "ENDCN" }, new[] { "LD %M0", "JMPC %L1" }, new[] { "LD %M0", "JMPCN %L1" },
                new[] { "LD 1", "ST %M2" }, new[] { "LD 0", "ST %M2" }
            };

            foreach (string[] il in rungs)
            {
                // The ladder result's own Success is not asserted; only the errors of the way back
                // are checked.
                LadderConversionResult ladder = ProgramConverter.ConvertILToLadder(il, 11, false, null);
                ILConversionResult back = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(ladder.LadderEntities.ToList(), false, true), 11, rung, true, true);

                Assert.Empty(back.Errors.Select(e => e.Message));
                Assert.Equal(il, back.Instructions.Select(i => i.Instruction.Trim()));
            }
        }

        [Fact]
        public void AnOrAfterAComparisonAndTenContactsBeforeTheCoilComeBackFromLadderAsTheyWere()
        {
            RungController rung = ConversionRung.New();
            var tenContacts = new List<string> { "LD %M0" };
            // Range(3, 9) gives %M3 to %M11, nine ANDs, so with LD %M0 there are ten contacts
            // before ST %M2, the count named by the test.
            tenContacts.AddRange(Enumerable.Range(3, 9).Select(i => "AND %M" + i));
            tenContacts.Add("ST %M2");
            string[][] rungs =
            {
                new[] { "LD %M0", "AND [ %MW0 > 5]", "OR %M1", "ST %M2" },
                new[] { "LD %M0", "AND [ %MW0 > 5]", "OR( %M1", "AND %M3", ")", "ST %M2" },
                tenContacts.ToArray()
            };

            foreach (string[] il in rungs)
            {
                // Each rung takes the same two-step conversion as in the first test, checked in
                // turn.
                LadderConversionResult ladder = ProgramConverter.ConvertILToLadder(il, 11, false, null);
                ILConversionResult back = ProgramConverter.ConvertLadderToIL(rung.GenerateViewModels(ladder.LadderEntities.ToList(), false, true), 11, rung, true, true);

                Assert.Empty(back.Errors.Select(e => e.Message));
                Assert.Equal(il, back.Instructions.Select(i => i.Instruction.Trim()));
            }
        }
    }
}
