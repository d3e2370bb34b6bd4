/*
 * Checks the messages InstructionValidator gives for single function blocks in IL. A %TM0 timer
 * whose IN input is loaded gives none. The same block without the IN line is warned of an
 * unconnected input. A %HSC0 block with its IN and S inputs loaded gives no message at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Validation
{
    [Collection("Program")]
    public class TimerBlockInputTests : IDisposable
    {
        public void Dispose()
        {
            ValidationRung.RemoveAddedPous();
        }

        [Fact]
        public void TimerBlockWithItsInputWiredHasNoWarningAndWithoutItIsWarned()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0", "ST %Q0.0");

            var wired = InstructionValidator.IsValidInstructionList(new List<string> { "BLK %TM0", "LD %I0.0", "IN", "OUT_BLK", "LD Q", "ST %Q0.0", "END_BLK" }, rung);
            // This list differs from the wired one only by the missing IN line after LD %I0.0.
            var open = InstructionValidator.IsValidInstructionList(new List<string> { "BLK %TM0", "LD %I0.0", "OUT_BLK", "LD Q", "ST %Q0.0", "END_BLK" }, rung);

            Assert.Empty(wired);
            Assert.Contains("An input of the function block is not connected.", open.Select(m => m.Message));
        }

        [Fact]
        public void WiredHighSpeedCounterBlockHasNoMessage()
        {
            // The list is written as one string and split on '|' into eleven lines. It loads IN
            // and S and reads U and TH0 into outputs.
            string il = "BLK %HSC0|LD %I0.0|IN|LD %I0.1|S|OUT_BLK|LD U|ST %Q0.0|LD TH0|ST %Q0.1|END_BLK";
            RungController rung = ValidationRung.NewIlRung("LD %I0.0", "ST %Q0.0");

            Assert.Empty(InstructionValidator.IsValidInstructionList(il.Split('|').ToList(), rung).Select(m => m.Message));
        }
    }
}
