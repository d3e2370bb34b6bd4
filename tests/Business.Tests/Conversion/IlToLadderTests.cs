/*
 * Tests for IL-to-ladder conversion: ProgramConverter.ConvertILToLadder turns a rung's IL lines
 * into ladder entities, and ILtoLadderConverter.TreatInstructionStringStatic splits a single IL
 * line into operator and operand pairs. Each test calls ConversionRung.OpenProject before
 * converting. The tests check where contacts and coils land, when the grid must widen, which line
 * a block-marker error is reported at, that each FOR loop keeps its own parameters, and that an
 * unbalanced parenthesis does not throw. The class is in the xUnit "Program" collection, so it
 * never runs in parallel with other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Conversion
{
    [Collection("Program")]
    public class IlToLadderTests
    {
        [Fact]
        public void ContactsAndCoilOfAnIlRungArePlacedAndTheGridWidenedWhenTooNarrow()
        {
            ConversionRung.OpenProject();
            // The long rung is LD %M0, then AND %M3 through %M12 (Range(3, 10) yields 3..12), then
            // ST %M2. That makes eleven contacts before the coil.
            var longRung = new List<string> { "LD %M0" };
            longRung.AddRange(Enumerable.Range(3, 10).Select(i => "AND %M" + i));
            longRung.Add("ST %M2");

            // The short rung gets a width of 11. Its two contacts take columns 0 and 1, and the
            // coil is pushed to column 10, the last index.
            LadderConversionResult shortResult = ProgramConverter.ConvertILToLadder(new[] { "LD %M0", "ANDN %M1", "ST %M2" }, 11, false, null);
            // With eleven contacts in columns 0..10, the coil needs column 11. So the result must
            // ask for a twelfth column instead of failing.
            LadderConversionResult longResult = ProgramConverter.ConvertILToLadder(longRung, 11, false, null);

            Assert.True(shortResult.Success);
            Assert.False(shortResult.NeedExtraColumn);
            Assert.Equal(ProgramElementTypes.ContactNO, shortResult.LadderEntities.Single(e => e.Descriptor == "%M0" && e.Column == 0).ElementType);
            Assert.Equal(ProgramElementTypes.ContactNC, shortResult.LadderEntities.Single(e => e.Descriptor == "%M1" && e.Column == 1).ElementType);
            // The coil sits at column 10, not right after the last contact at column 1. This shows
            // coils are aligned to the right edge of the grid.
            Assert.Equal(ProgramElementTypes.Coil, shortResult.LadderEntities.Single(e => e.Descriptor == "%M2" && e.Column == 10).ElementType);
            Assert.True(longResult.Success);
            Assert.True(longResult.NeedExtraColumn);
            // MinColumnNeeded counts columns, while the coil's Column is an index. That is why 12
            // here matches index 11 below.
            Assert.Equal(12, longResult.MinColumnNeeded);
            Assert.Equal(11, longResult.LadderEntities.Single(e => e.Descriptor == "%M2").Column);
        }

        [Fact]
        public void BlockMarkersOutOfOrderAreRefusedAtTheirLineAndAnOpenBlockAsIncoherent()
        {
            ConversionRung.OpenProject();

            // OUT_BLK sits at index 3, after an empty line and a NOP. The error is expected at 3,
            // so blank and NOP lines still count toward the reported position.
            LadderConversionResult outOfOrder = ProgramConverter.ConvertILToLadder(new[] { "LD %M0", "", "NOP", "OUT_BLK", "ST %M1" }, 11, false, null);
            // A block opened as BLK_UDFB and closed with END_BLK is refused at index 2, the
            // END_BLK line.
            LadderConversionResult udfbClosedAsBlock = ProgramConverter.ConvertILToLadder(new[] { "BLK_UDFB 0", "LD %M0", "END_BLK" }, 11, false, null);
            // The block opened by BLK is never closed. The error has no single line, so it is
            // reported with line -1 and a message that names END_BLK.
            LadderConversionResult open = ProgramConverter.ConvertILToLadder(new[] { "BLK %TM0", "LD %M0", "IN" }, 11, false, null);

            // Assert.Single also proves that exactly one error is produced. The refusal does not
            // cascade into further errors on later lines.
            Assert.Equal(3, Assert.Single(outOfOrder.Errors).InstructionLine);
            Assert.Equal(2, Assert.Single(udfbClosedAsBlock.Errors).InstructionLine);
            Assert.False(udfbClosedAsBlock.Success);
            Assert.Equal(-1, Assert.Single(open.Errors).InstructionLine);
            Assert.Contains("END_BLK", open.Errors[0].Message);
        }

        [Fact]
        public void EachLoopOfAnIlRungWithTwoForLinesKeepsTheParametersOfItsOwnLine()
        {
            ConversionRung.OpenProject();

            // Two FOR lines with different parameters precede one store. Each produces its own
            // ForLoop entity, told apart by the number after FOR.
            LadderConversionResult result = ProgramConverter.ConvertILToLadder(new[] { "FOR0 ( %MW0, 0, <, 10, 1 )", "FOR1 ( %MW2, 1, <, 5, 2 )", "ST %M2" }, 11, false, null);

            Assert.True(result.Success);
            // ForExpression holds the text inside the parentheses, without the parentheses
            // themselves.
            Assert.Equal("%MW0, 0, <, 10, 1", result.LadderEntities.Single(e => e.ElementType == ProgramElementTypes.ForLoop && e.Descriptor == "0").ForExpression);
            Assert.Equal("%MW2, 1, <, 5, 2", result.LadderEntities.Single(e => e.ElementType == ProgramElementTypes.ForLoop && e.Descriptor == "1").ForExpression);
        }

        [Fact]
        public void InstructionStringSplitsIntoOperatorsAndOperandsWithComparisonsKeptWhole()
        {
            ConversionRung.OpenProject();

            List<ILOperation> load = ILtoLadderConverter.TreatInstructionStringStatic("LDN %I0.3", false);
            // A bracketed comparison stays as one operand and is flagged IsComparison. It is not
            // split at its spaces or its operator.
            List<ILOperation> compare = ILtoLadderConverter.TreatInstructionStringStatic("AND [ %MW0 > 5 ]", false);
            // With the second argument true, "AND(" is reduced to the operator AND with %I0.1 as
            // its operand.
            List<ILOperation> nested = ILtoLadderConverter.TreatInstructionStringStatic("AND( %I0.1", true);

            Assert.Equal(new[] { "LDN" }, load.Select(o => o.Operator));
            Assert.Equal("%I0.3", load[0].Operand);
            Assert.False(load[0].IsComparison);
            Assert.Equal("AND", compare.Single().Operator);
            Assert.True(compare[0].IsComparison);
            // The comparison operand may keep surrounding spaces from the brackets, so only its
            // trimmed text is compared.
            Assert.Equal("%MW0 > 5", compare[0].Operand.Trim());
            Assert.Equal("AND", nested.Single().Operator);
            Assert.Equal("%I0.1", nested[0].Operand);
        }

        [Fact]
        public void AnIlRungWithAnUnclosedParenthesisIsConvertedWithoutAnException()
        {
            ConversionRung.OpenProject();

            // AND( is opened and never closed before ST. Record.Exception returns null when the
            // call does not throw, and the result itself is not checked.
            Exception error = Record.Exception(() => ProgramConverter.ConvertILToLadder(new[] { "LD %M0", "AND( %M1", "OR %M3", "ST %M2" }, 11, false, null));

            Assert.Null(error);
        }
    }
}
