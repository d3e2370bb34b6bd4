using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Validation
{
    [Collection("Program")]
    public class InstructionValidationTests : IDisposable
    {
        public void Dispose()
        {
            ValidationRung.RemoveAddedPous();
        }

        [Fact]
        public void LoadOfAnInputIsValidAndALoadWithTwoOperandsIsAnError()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0", "LD %Q0.0 %M1");

            InstructionValidationResult valid = ValidationService.IsValidInstruction(rung.InstructionLines[0], rung, false);
            InstructionValidationResult invalid = ValidationService.IsValidInstruction(rung.InstructionLines[1], rung, false);

            Assert.Equal(string.Empty, valid.Message);
            Assert.Equal(MessageLevel.Info, valid.Level);
            Assert.Equal(string.Empty, valid.Message);
            Assert.Equal(MessageLevel.Error, invalid.Level);
            Assert.NotEqual(string.Empty, invalid.Message);
        }

        [Fact]
        public void InstructionListOfARungReportsItsErrors()
        {
            RungController rung = ValidationRung.NewIlRung("ST %Q0.0", "LD %I0.0");

            var messages = InstructionValidator.IsValidInstructionList(rung.InstructionLines.Select(l => l.InstText).ToList(), rung);

            Assert.Equal(new[] { "Invalid first instruction.", "The last instruction must be a storage instruction." }, messages.Select(m => m.Message).ToArray());
        }

        [Fact]
        public void ValidInstructionListOfARungHasNoMessage()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0", "AND %I0.1", "ST %Q0.0");

            var messages = InstructionValidator.IsValidInstructionList(rung.InstructionLines.Select(l => l.InstText).ToList(), rung);

            Assert.Empty(messages);
        }
    }
}
