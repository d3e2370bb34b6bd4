/*
 * Tests the instruction-level checks of IL rungs. Single lines are checked with
 * ValidationService.IsValidInstruction, and whole rungs with
 * InstructionValidator.IsValidInstructionList. Each result or message carries a Level and a
 * Message: accepted lines come back at Info, refused ones at Error or Warning. Each test builds
 * its rung with ValidationRung.NewIlRung, which adds a POU to the shared project, and Dispose
 * deletes those POUs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Validation
{
    /// <summary>
    /// Shares the "Program" collection with ProgramValidationTests, so xUnit runs them one after
    /// another, since both change the same project and the same static list of added POUs.
    /// </summary>
    [Collection("Program")]
    public class InstructionValidationTests : IDisposable
    {
        public void Dispose()
        {
            // xUnit builds and disposes an instance for each test, so every test's added POUs are
            // deleted before the next test starts.
            ValidationRung.RemoveAddedPous();
        }

        [Fact]
        public void LoadOfAnInputIsValidAndALoadWithTwoOperandsIsAnError()
        {
            // The first line loads a single input; the second gives LD two operands.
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

            // The validator works on the lines' plain text rather than the line objects.
            var messages = InstructionValidator.IsValidInstructionList(rung.InstructionLines.Select(l => l.InstText).ToList(), rung);

            // Both errors come back, in this order, so the list check goes on after its first
            // failure: ST opens the rung, and the last line is a load.
            Assert.Equal(new[] { "Invalid first instruction.", "The last instruction must be a storage instruction." }, messages.Select(m => m.Message).ToArray());
        }

        [Fact]
        public void ValidInstructionListOfARungHasNoMessage()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0", "AND %I0.1", "ST %Q0.0");

            var messages = InstructionValidator.IsValidInstructionList(rung.InstructionLines.Select(l => l.InstText).ToList(), rung);

            // A load first, a logic instruction, then a storage last satisfies both rules that the
            // previous test broke.
            Assert.Empty(messages);
        }
        /// <summary>
        /// Checks only the last of lines, at index Length - 1, and passes all lines as its context.
        /// For example, Validate(rung, "LD %I0.0", "IF0") checks "IF0" at index 1 with "LD %I0.0"
        /// before it.
        /// </summary>
        private static InstructionValidationResult Validate(RungController rung, params string[] lines)
        {
            return ValidationService.IsValidInstruction(lines[lines.Length - 1], lines, lines.Length - 1, false, rung);
        }

        [Fact]
        public void OperationAndComparisonBlocksOfAnIlRungAreCheckedByTheirRules()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0");

            InstructionValidationResult operation = Validate(rung, "LD %I0.0", "[%MW0 := %MW1 + 2]");
            InstructionValidationResult comparison = Validate(rung, "LD [%MW0 > 5]");
            // Differs from the operation line only by %MF1 in place of %MW1, and the error message
            // names that operand.
            InstructionValidationResult mixed = Validate(rung, "LD %I0.0", "[%MW0 := %MF1 + 2]");

            Assert.Equal(MessageLevel.Info, operation.Level);
            Assert.Equal(MessageLevel.Info, comparison.Level);
            Assert.Equal(MessageLevel.Error, mixed.Level);
            Assert.Contains("%MF1", mixed.Message);
        }

        [Fact]
        public void LineChecksRefuseAnOutOfBoundBitAnUnknownAddressAndMisplacedConditions()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0");

            // Bit index 16 on a word is refused, while :X3 on the last line of this test passes.
            Assert.Equal("The value X16 is out of bounds.", Validate(rung, "LD %I0.0", "ST %MW0:X16").Message);
            Assert.Equal("Invalid address: %M5000", Validate(rung, "LD %I0.0", "ST %M5000").Message);
            // IF and ENDIF are refused here because the line being checked follows "LD %I0.0"
            // rather than opening the rung or standing alone.
            Assert.Equal("IF must be the first instruction of the rung.", Validate(rung, "LD %I0.0", "IF0").Message);
            Assert.Equal("The instruction ENDIF must be alone in its rung.", Validate(rung, "LD %I0.0", "ENDIF0").Message);
            Assert.Equal(MessageLevel.Info, Validate(rung, "LD %MW0:X3").Level);
        }

        [Fact]
        public void BracketedLoadOfAnInputIsValid()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0");

            Assert.Equal(MessageLevel.Info, Validate(rung, "LD( %I0.0").Level);
            Assert.Equal(MessageLevel.Info, Validate(rung, "LD(N %I0.0").Level);
        }

        /// <summary>
        /// Each row gives the expected message first, and the remaining values fill lines.
        /// </summary>
        [Theory]
        [InlineData("A closing parenthesis is missing.", "LD %I0.0", "AND( %I0.1", "ST %Q0.0")]
        [InlineData("Invalid closing parenthesis.", "LD %I0.0", ")", "ST %Q0.0")]
        [InlineData("An end of stack instruction (MPP) is missing.", "LD %I0.0", "MPS", "ST %Q0.0")]
        [InlineData("Only one load instruction is allowed.", "LD %I0.0", "ST %Q0.0", "LD %I0.1", "ST %Q0.1")]
        public void InstructionListNamesItsStructureError(string message, params string[] lines)
        {
            RungController rung = ValidationRung.NewIlRung(lines);

            var messages = InstructionValidator.IsValidInstructionList(lines.ToList(), rung);

            // Contains only requires the named error to be among the messages, so other messages
            // may come back as well.
            Assert.Contains(messages, m => m.Level == MessageLevel.Error && m.Message == message);
        }

        [Fact]
        public void BlockWithAnUnconnectedInputIsOnlyAWarning()
        {
            // Wires one input of the %TM0 block from %I0.0 and stores its output Q to %Q0.0.
            var lines = new List<string> { "BLK %TM0", "LD %I0.0", "OUT_BLK", "LD Q", "ST %Q0.0", "END_BLK" };
            RungController rung = ValidationRung.NewIlRung(lines.ToArray());

            var messages = InstructionValidator.IsValidInstructionList(lines, rung);

            // Exactly two messages come back, both warnings, so the rung has no error.
            Assert.Equal(new[] { MessageLevel.Warning, MessageLevel.Warning }, messages.Select(m => m.Level).ToArray());
        }
        [Fact]
        public void LineWithSymbolsIsShownWithSymbolsOrWithAddresses()
        {
            RungController rung = ValidationRung.NewIlRung("LD %I0.0");
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
            // Gives %MW7 the symbol Speed in the shared context; the finally block replaces the
            // association even when an assertion fails.
            context.PlcObjects.Associate("%MW7", "Speed", null);
            try
            {
                // The flag set to true asks for the formatted instruction with symbols, and false
                // with addresses.
                InstructionValidationResult symbols = ValidationService.IsValidInstruction("[Speed := %MW1 + 2]", new[] { "LD %I0.0", "[Speed := %MW1 + 2]" }, 1, true, rung);
                InstructionValidationResult addresses = ValidationService.IsValidInstruction("[Speed := %MW1 + 2]", new[] { "LD %I0.0", "[Speed := %MW1 + 2]" }, 1, false, rung);

                Assert.Equal(MessageLevel.Info, symbols.Level);
                // Tokens are separated by " !", and the symbol is shown in upper case; with the
                // flag false, Speed gives way to its address %MW7.
                Assert.Equal("[ !SPEED !:= !%MW1 !+ !2 !]", symbols.FormattedInstruction);
                Assert.Equal("[ !%MW7 !:= !%MW1 !+ !2 !]", addresses.FormattedInstruction);
            }
            finally
            {
                context.PlcObjects.Associate("%MW7", string.Empty, null);
            }
        }
    }
}
