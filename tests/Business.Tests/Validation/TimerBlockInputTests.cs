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
            var open = InstructionValidator.IsValidInstructionList(new List<string> { "BLK %TM0", "LD %I0.0", "OUT_BLK", "LD Q", "ST %Q0.0", "END_BLK" }, rung);

            Assert.Empty(wired);
            Assert.Contains("An input of the function block is not connected.", open.Select(m => m.Message));
        }

        [Theory]
        [InlineData("BLK %HSC0|LD %I0.0|IN|LD %I0.1|S|OUT_BLK|LD U|ST %Q0.0|LD TH0|ST %Q0.1|END_BLK")]
        [InlineData("BLK %FC0|LD %I0.0|IN|LD %I0.1|S|OUT_BLK|LD D|ST %Q0.0|END_BLK")]
        [InlineData("BLK %PLS0|LD %I0.0|IN|LD %I0.1|R|OUT_BLK|LD Q|ST %Q0.0|LD D|ST %Q0.1|END_BLK")]
        [InlineData("BLK %PWM0|LD %I0.0|IN|END_BLK")]
        [InlineData("BLK %C0|LD %I0.0|R|LD %I0.1|S|LD %I0.2|CU|LD %I0.3|CD|OUT_BLK|LD E|ST %Q0.0|LD F|ST %Q0.1|END_BLK")]
        [InlineData("BLK %R0|LD %I0.0|R|LD %I0.1|I|LD %I0.2|O|OUT_BLK|LD E|ST %Q0.0|END_BLK")]
        [InlineData("BLK %DR0|LD %I0.0|R|LD %I0.1|U|OUT_BLK|LD F|ST %Q0.0|END_BLK")]
        [InlineData("BLK %SBR0|LD %I0.0|R|LD %I0.1|CU|LD %I0.2|CD|END_BLK")]
        [InlineData("BLK %SC0|LD %I0.0|R|LD %I0.1|CU|LD %I0.2|CD|END_BLK")]
        [InlineData("BLK %MSG0|LD %I0.0|R|OUT_BLK|LD D|ST %Q0.0|LD E|ST %Q0.1|END_BLK")]
        public void WiredClassicBlockHasNoMessage(string il)
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0", "ST %Q0.0");

            Assert.Empty(InstructionValidator.IsValidInstructionList(il.Split('|').ToList(), rung).Select(m => m.Message));
        }
    }
}
