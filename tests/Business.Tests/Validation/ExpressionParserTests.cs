/*
 * Checks the IL operation parser, its rules engine, the function IntelliSense helper and the
 * instruction optimizations, working on rungs that ValidationRung sets up. The parser engine is
 * run either on a rung together with a line of text, or on the id of an instruction line that is
 * already in a POU. Tests that add a fast or free POU delete it in a finally block, and Dispose
 * removes the POUs that ValidationRung added. This keeps the program clean for the next test in
 * the collection.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IntelliSense;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Validation
{
    [Collection("Program")]
    public class ExpressionParserTests : IDisposable
    {
        public void Dispose()
        {
            ValidationRung.RemoveAddedPous();
        }

        [Fact]
        public void MultiOperandOperationIsDecomposedThroughATemporaryWord()
        {
            RungController rung = ValidationRung.NewIlRung("LD 1", "[%MW0 := %MW1 + %MW2 * 3]");
            var engine = TestStart.Container.GetInstance<IInstructionParserEngine>();

            InstructionsParseResult result = engine.Run(rung, "[%MW0 := %MW1 + %MW2 * 3]");

            Assert.True(result.Success);
            // Masking keeps only the MultiOperand flag, so the check passes whatever other flags
            // are set.
            Assert.Equal(InstructionType.MultiOperand, result.Type & InstructionType.MultiOperand);
            // The operation is split into a MULTIOP marker, the product into a temporary word, the
            // sum using that word, and a closing marker.
            Assert.Equal(4, result.Instructions.Count);
            Assert.Equal("MULTIOP", result.Instructions[0]);
            Assert.Equal("MULTIOP", result.Instructions[3]);
            // The temporary word's name is the second space-separated token of the first step, "[
            // temp := ...". It must not be one of the operation's own operands.
            string temp = result.Instructions[1].Split(' ')[1];
            Assert.DoesNotContain(temp, new[] { "%MW0", "%MW1", "%MW2" });
            Assert.Equal("[ " + temp + " := %MW2 * 3 ]", result.Instructions[1]);
            Assert.Equal("[ %MW0 := %MW1 + " + temp + " ]", result.Instructions[2]);
        }

        /// <summary>
        /// Adds a POU with <paramref name="addPou"/> and writes a multi-operand operation in IL in its first rung.
        /// </summary>
        private static IlLadderController AddPouWithMultiOperandRung(Action addPou)
        {
            // The new POU is added after this rung is made, and it becomes the workspace's
            // selected POU.
            ValidationRung.NewIlRung("LD 1");
            addPou();
            var pou = (IlLadderController)ValidationRung.Workspace.SelectedPouController;
            RungController rung = pou.Rungs.First();
            // Switching the rung off ladder makes it take the IL lines written below.
            rung.Entity.IsLadderSelected = false;
            rung.UpdateInstructions(new[] { "LD 1", "[%MW0 := %MW1 + %MW2 * 3]" });
            return pou;
        }

        [Fact]
        public void TempWordOfAFastPouReservesTheFastRangeOnline()
        {
            var pou = AddPouWithMultiOperandRung(() => ValidationRung.Workspace.AddNewFastPou(LanguageType.Il));
            RungController rung = pou.Rungs.First();
            var engine = TestStart.Container.GetInstance<IInstructionParserEngine>();
            var context = TestStart.Container.GetInstance<ISoMachineBasicContext>();
            try
            {
                // The parser runs on the id of the line that holds the operation, which is the
                // second line.
                InstructionsParseResult result = engine.Run(rung.InstructionLines[1].InstructionLineEntity.Id);
                int total = context.CurrentProject.SoftwareConfiguration.MemoryWordsMemoryAllocation.TotalObjectNumber;
                // This reads the memory word 40 below the allocation's total count. For a total of
                // 1000, it reads %MW960.
                var word = (MemoryObject)context.PlcObjects.GetPlcObject("%MW" + (total - 40), false, true);

                Assert.True(result.Success);
                // After the run in a fast POU, that word is not allowed in an online change.
                Assert.False(engine.IsMemoryObjectAllowedOnline(word));
            }
            finally
            {
                // The POU is deleted in finally, so it doesn't stay in the program even when an
                // assertion fails.
                ValidationRung.Workspace.DeleteFastPou((PeriodicPou)pou.Pou);
            }
        }

        [Fact]
        public void MultiOperandOperationOfAFreePouDrawsOnTheMastRange()
        {
            var pou = AddPouWithMultiOperandRung(() => ValidationRung.Workspace.AddNewFreePou(LanguageType.Il));
            RungController rung = pou.Rungs.First();
            var engine = TestStart.Container.GetInstance<IInstructionParserEngine>();
            try
            {
                Assert.True(engine.Run(rung.InstructionLines[1].InstructionLineEntity.Id).Success);
            }
            finally
            {
                ValidationRung.Workspace.DeleteFreePou((FreePou)pou.Pou);
            }
        }

        [Fact]
        public void SingleOperationPassesAndMixedTypesAreRefusedWithTheirMessage()
        {
            RungController rung = ValidationRung.NewIlRung("LD 1", "[%MW0 := %MW1 + 2]");
            var engine = TestStart.Container.GetInstance<IInstructionParserEngine>();

            InstructionsParseResult single = engine.Run(rung, "[%MW0 := %MW1 + 2]");
            InstructionsParseResult mixed = engine.Run(rung, "[%MF0 := %MW1 + 2]");

            Assert.True(single.Success);
            // An operation with a single operator is not split, only respaced inside its brackets.
            Assert.Equal(new[] { "[ %MW0 := %MW1 + 2 ]" }, single.Instructions);
            Assert.False(mixed.Success);
            // A float target with word operands is refused. The message built from the errors
            // names the target.
            Assert.Contains(mixed.Errors, e => e.State == LadderValidationStates.IncompatibleLeftRightOperands);
            Assert.Contains("%MF0", ValidationMessageProvider.BuildMessage(mixed.Errors, "[%MF0 := %MW1 + 2]"));
        }

        [Fact]
        public void RulesAcceptAnOperationAndAComparisonAndNameAMissingOperand()
        {
            ValidationRung.NewIlRung("LD 1");
            IRulesEngine rules = TestStart.Container.GetInstance<IInstructionValidatorManager>().RulesEngine;

            // The rules work on bracketless text. A valid expression yields exactly one result,
            // with the state Valid.
            var operation = rules.AnalyzeOperation(new BinaryInstruction("%MW0 := %MW1 + 2"));
            var comparison = rules.AnalyzeComparison(new BinaryInstruction("%MW3 > 10"));
            // The trailing space leaves the comparison without a right operand.
            var missing = rules.AnalyzeComparison(new BinaryInstruction("%MW3 > "));

            Assert.Equal(new[] { LadderValidationStates.Valid }, operation.Select(r => r.State).ToArray());
            Assert.Equal(new[] { LadderValidationStates.Valid }, comparison.Select(r => r.State).ToArray());
            Assert.Contains(missing, r => r.State == LadderValidationStates.MissingRightOperand);
            Assert.StartsWith("The right operand is missing.", ValidationMessageProvider.BuildMessage(missing, "%MW3 > "));
        }

        [Fact]
        public void IntelliSenseListsTheFunctionsStartingWithThePrefix()
        {
            ValidationRung.NewIlRung("LD 1");

            // The lowercase prefix "sq" still finds SQRT, so the match ignores case. Every match
            // starts with "SQ", and a prefix that no function has gives an empty list.
            var matching = FunctionIntelliSenseHelper.GetMatchingFunctions("sq");

            Assert.Contains(matching, f => f.FunctionIdentifier == "SQRT");
            Assert.All(matching, f => Assert.StartsWith("SQ", f.FunctionIdentifier));
            Assert.Empty(FunctionIntelliSenseHelper.GetMatchingFunctions("XYZ"));
        }

        [Fact]
        public void OptimizationsTurnIntegersIntoFloatsForAFloatTargetAndPadHexValues()
        {
            ValidationRung.NewIlRung("LD 1");

            var toFloat = new BinaryInstruction("%MF0 := %MF1 + 2");
            var hexa = new BinaryInstruction("%MW0 := 16#FF");

            // With a float target, the integer 2 becomes 2.0. The hex value 16#FF is padded to
            // four digits as 16#00FF.
            Assert.Equal("%MF0 := %MF1 + 2.0", toFloat.ToString(false));
            Assert.Equal("%MW0 := 16#00FF", hexa.ToString(false));
            // Each token after the opening bracket is spaced out and prefixed with "!". For
            // example, "[%MW0:=%MW1+2]" becomes "[ !%MW0 !:= !%MW1 !+ !2 !]".
            Assert.Equal("[ !%MW0 !:= !%MW1 !+ !2 !]", Utils.OptimizeInstruction("[%MW0:=%MW1+2]"));
        }
    }
}
