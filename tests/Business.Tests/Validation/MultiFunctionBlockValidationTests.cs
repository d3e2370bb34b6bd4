/*
 * Checks that InstructionValidator reads a MULTIFB list as separate timer blocks. The second block
 * is valid when it loads the temporary address that the first block stores, placed before its IN
 * input. The same block gives exactly two errors when that order is swapped. The temporary address
 * comes from the parser engine after its multi-block data for the rung has been forced through
 * treatment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Validation
{
    [Collection("Program")]
    public class MultiFunctionBlockValidationTests : IDisposable
    {
        public void Dispose()
        {
            ValidationRung.RemoveAddedPous();
        }

        [Fact]
        public void InstructionListOfARungWithTwoBlocksIsCheckedBlockByBlock()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0", "ST %Q0.0");
            IInstructionParserEngine engine = TestStart.Container.GetInstance<IInstructionParserEngine>();
            // First() throws if the engine offers no temporary address, so the treatment is forced
            // before reading it.
            engine.GetMultiFunctionBlocksInSameRung(rung.Entity.Id).ForceTreatment();
            string temp = engine.GetMultiFbTempMemoryAddresses.First();

            var valid = InstructionValidator.IsValidInstructionList(MultiFb(temp, "LD " + temp, "IN"), rung);
            var swapped = InstructionValidator.IsValidInstructionList(MultiFb(temp, "IN", "LD " + temp), rung);

            Assert.DoesNotContain(valid, m => m.Level == MessageLevel.Error);
            // Only errors are compared, and in order: the swapped block must give these two
            // messages and no other errors.
            Assert.Equal(new[] { "A block cannot follow a load instruction.", "A function block input needs a load instruction." }, swapped.Where(m => m.Level == MessageLevel.Error).Select(m => m.Message).ToArray());
        }

        private static List<string> MultiFb(string temp, string secondBlockLine1, string secondBlockLine2)
        {
            // Block %TM0 is fed by %M0 and stores its Q in the temporary address. Block %TM1 takes
            // the two given lines as its input part and stores its Q in %M1. The whole list starts
            // with LD 1 and is framed by MULTIFB.
            return new List<string> { "LD 1", "MULTIFB", "BLK %TM0", "LD %M0", "IN", "OUT_BLK", "LD Q", "ST " + temp, "END_BLK", "BLK %TM1", secondBlockLine1, secondBlockLine2, "OUT_BLK", "LD Q", "ST %M1", "END_BLK", "MULTIFB" };
        }
    }
}
