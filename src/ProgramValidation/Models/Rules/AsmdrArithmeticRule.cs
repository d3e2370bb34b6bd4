/*
 * Checks a binary instruction whose right side is a two-operand arithmetic expression (operand 1
 * := operand 2 op operand 3), recording every problem through ResultsHelper and returning its
 * result list. The constructor builds, from InstructionPatterns, the operand types allowed as a
 * written destination and as read sources for word, double word and float, and Apply tests the
 * instruction against those lists. Apply returns early when a function-block arithmetic rule takes
 * the instruction or the instruction is not a plain arithmetic assignment. Otherwise it checks the
 * destination, both sources, their agreement with each other and with the destination, literal
 * ranges, and division or remainder by a zero literal, then adds summary incompatibility results.
 * A system word destination makes Apply resolve the current CPU through the service locator, so
 * the context and catalogue services must be registered before then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Rule for arithmetic assignments; every check in Apply reads the six type lists filled once
    /// in the constructor.
    /// </summary>
    public class AsmdrArithmeticRule : Rule
    {
        #region Fields

        /// <summary>
        /// Types that may be written as operand 1, one list per data width: word, double word and
        /// float.
        /// </summary>
        protected List<SimpleOperandType> Operand1Word;
        protected List<SimpleOperandType> Operand1DWord;
        protected List<SimpleOperandType> Operand1FWord;

        /// <summary>
        /// Types that may be read as operand 2 or operand 3, split the same way; Apply requires
        /// both sources to be in one and the same list.
        /// </summary>
        protected List<SimpleOperandType> Operand23Word;
        protected List<SimpleOperandType> Operand23DWord;
        protected List<SimpleOperandType> Operand23FWord;

        #endregion Fields

        #region Constructor

        public AsmdrArithmeticRule()
            : base ()
        {
            // Marks the rule as relevant to arithmetic, so it is offered arithmetic instructions.
            IsRelevantFor = RuleAbout.Arithmetic;

            // Destination lists ask for Write access and source lists for ReadWrite access, so a
            // type accepted as a source need not be accepted as a destination.
            Operand1Word = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.Write).ToList();
            Operand23Word = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite).ToList();
            Operand1DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList();
            Operand23DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList();
            Operand1FWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            Operand23FWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();

            // Publishes the union of the three destination lists through the inherited
            // _leftOperandAllowed.
            _leftOperandAllowed.AddRange(Operand1Word);
            _leftOperandAllowed.AddRange(Operand1DWord);
            _leftOperandAllowed.AddRange(Operand1FWord);
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Runs the checks in a fixed order and returns the accumulated results; an empty list
        /// means no problem was found or the rule did not apply.
        /// </summary>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // When this rule is active for the instruction, this rule yields to it and returns
            // whatever results are already gathered without adding any.
            FbBasicOperationArithmeticRule fbBasicOperationArithmeticRule = new FbBasicOperationArithmeticRule();

            if (fbBasicOperationArithmeticRule.IsActive(binaryInstruction))
            {
                return ResultsHelper.Results;
            }

            // Comparisons and instructions that are not valid binary instructions are left to
            // other rules.
            if (!binaryInstruction.IsValidBinaryInstruction || binaryInstruction.IsValidComparison)
            {
                // No error, the rule just don't know what to do
                return ResultsHelper.Results;
            }

            // Every check below dereferences RightOperand.Expression and its two operands, so this
            // guard keeps them to right sides that OperandHelper accepts as basic arithmetic.
            if (!OperandHelper.IsBasicOperationArithmetic(binaryInstruction.RightOperand))
            {
                // No error, the rule just don't know what to do
                return ResultsHelper.Results;
            }

            #region Left operand checking

            // Only a variable or a function block can be a destination; a literal or anything else
            // is reported as an invalid left type further down.
            if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
            {
                // The destination type must appear in at least one of the three Write lists; the
                // read-only checks below run only once the type has passed this test.
                if (!Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType) && !Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType) && !Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                }
                else if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWord)
                {
                    // A system word destination is refused when its base variable appears in the
                    // CPU catalogue entry's SystemObjectsReadOnly list; when the catalogue returns
                    // no device, nothing is reported.
                    ISoMachineBasicContext context = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                    ICatalogueService catalogueService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ICatalogueService>();
                    // The CPU reference comes from the current project's hardware configuration
                    // and is looked up in the catalogue to get its device description.
                    Device deviceCpu = catalogueService.GetCatalogueItem(((DeviceObject)context.CurrentProject.HardwareConfiguration.Plc.Cpu).Reference);
                    if (deviceCpu != null)
                    {
                        IList<String> systemObjectsReadOnlyList = deviceCpu.SystemObjectsReadOnly;
                        // Matching uses string Equals on the base variable, so it is exact and
                        // case-sensitive.
                        if (systemObjectsReadOnlyList.Any(s => s.Equals(binaryInstruction.LeftOperand.Variable.BaseVariable)))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                        }
                    }
                }
                else if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.RegisterOutputIoScanner)
                {
                    // An IO scanner output register destination is refused when IoScannerHelper
                    // marks its address read-only.
                    if (IoScannerHelper.IsAddressReadOnly(binaryInstruction.LeftOperand.Variable.BaseVariable))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IoScannerAddressReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                    }
                }
            }
            else
            {

                // Destination that is neither a variable nor a function block.
                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
            }

            #endregion Left operand checking

            #region Right operands checking

            // Check for valid operand 2 types
            if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable || binaryInstruction.RightOperand.Expression.LeftOperand.IsValue || binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
            {
                // Operand 2 must be in at least one of the ReadWrite lists; which width it matches
                // is not decided here.
                if (!Operand23Word.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) && !Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) && !Operand23FWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                }

                // A TwoChars source is accepted only when the destination is a memory word, a
                // system word, a user function parameter, variable or return word, or a function
                // block type; otherwise the error names the destination, not the source.
                if (binaryInstruction.RightOperand.Expression.LeftOperand.OperandType == SimpleOperandType.TwoChars)
                {
                    if (binaryInstruction.LeftOperand.OperandType != SimpleOperandType.MemoryWord
                        && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.SystemWord
                        && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionParamWord
                        && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionVarWord
                        && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionRetWord
                        && !OperandTypeHelpers.IsFunctionBlock(binaryInstruction.LeftOperand.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.TwoCharsInvalidUsing, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }
                }
            }
            else
            {
                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
            }

            // Check for valid operand 3 types
            if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable || binaryInstruction.RightOperand.Expression.RightOperand.IsValue || binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
            {
                // Same type test as for operand 2, applied to operand 3, with its own result code.
                if (!Operand23Word.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType) && !Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType) && !Operand23FWord.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                }

                // Same TwoChars restriction on the destination, triggered by operand 3; if both
                // sources are TwoChars the result is added twice.
                if (binaryInstruction.RightOperand.Expression.RightOperand.OperandType == SimpleOperandType.TwoChars)
                {
                    if (binaryInstruction.LeftOperand.OperandType != SimpleOperandType.MemoryWord
                        && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.SystemWord
                        && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionParamWord
                        && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionVarWord
                        && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionRetWord
                        && !OperandTypeHelpers.IsFunctionBlock(binaryInstruction.LeftOperand.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.TwoCharsInvalidUsing, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }
                }
            }
            else
            {
                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
            }

            // Check for compatibility between operand 2 and operand 3
            if (!Operand23Word.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) || !Operand23Word.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
            {
                // Reached only when the sources are not both word; the nested tests then try
                // double word and float. An error is added only when no single list holds both,
                // e.g. a word operand 2 with a float operand 3 fails all three tests.
                if (!Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) || !Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                {
                    if (!Operand23FWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) || !Operand23FWord.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleRightRightOperands, new string[] { binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols) });
                    }
                }
            }

            // Double function block extension
            if (binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock && binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
            {
                // When both sources are function blocks, exactly one having a double extension is
                // an error; both or neither is accepted.
                if ((IsDoubleFbExtension(binaryInstruction.RightOperand.Expression.LeftOperand.FunctionBlock) && !IsDoubleFbExtension(binaryInstruction.RightOperand.Expression.RightOperand.FunctionBlock))
                    || (!IsDoubleFbExtension(binaryInstruction.RightOperand.Expression.LeftOperand.FunctionBlock) && IsDoubleFbExtension(binaryInstruction.RightOperand.Expression.RightOperand.FunctionBlock)))
                {
                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleBlkExtensions, new string[] { binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols) });
                }
            }

            // Check for compatibility between left operand and right operands
            if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
            {
                // No translation test if left operand is a FB without extension
                if (Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    // A function block destination takes the word path only with a word extension;
                    // otherwise control falls through to the double word and float tests.
                    if (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithWordExtension(binaryInstruction.LeftOperand))
                    {
                        #region Values hexa range checking : Operand2, Operand3

                        // Value Word Checking

                        // Operand2
                        if (binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
                        {
                            // Literal operand 2 is range-checked as a word integer, both in its
                            // decimal and its hexadecimal form.
                            CheckInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                            CheckHexaInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                        }
                        else if (binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                        {
                            // Function block operand 2 must carry a word extension to match a word
                            // destination.
                            CheckWordExtensionOnly(binaryInstruction.RightOperand.Expression.LeftOperand, binaryInstruction);
                        }

                        // Operand3
                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                        {
                            CheckInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                            CheckHexaInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                        }
                        else if (binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
                        {
                            CheckWordExtensionOnly(binaryInstruction.RightOperand.Expression.RightOperand, binaryInstruction);
                        }
                        #endregion Values hexa range checking : Operand2, Operand3
                        // With a word destination both sources must be word types; one mismatch
                        // reports the destination against the whole right side.
                        if (!Operand23Word.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) || !Operand23Word.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                        }
                        // Jumps past the double word and float tests so that a destination handled
                        // as word is not checked again under another width.
                        goto checkRemaindersAndQuotients;
                    }
                }
                // Reached when the destination is not word, or is a function block without a word
                // extension.
                if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    // A function block destination takes this path only with a double extension.
                    if (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithDoubleExtension(binaryInstruction.LeftOperand))
                    {
                        // Value DWord Checking
                        #region Values hexa range checking : Operand2, Operand3

                        // Operand2
                        if (binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
                        {
                            // Literal sources are range-checked as double integers, in decimal and
                            // hexadecimal.
                            CheckDInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                            CheckHexaDInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                        }
                        else if (binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                        {
                            // Function block sources must carry a double extension here.
                            CheckDoubleExtensionOnly(binaryInstruction.RightOperand.Expression.LeftOperand, binaryInstruction);
                        }

                        // Operand3
                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                        {
                            CheckDInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                            CheckHexaDInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                        }
                        else if (binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
                        {
                            CheckDoubleExtensionOnly(binaryInstruction.RightOperand.Expression.RightOperand, binaryInstruction);
                        }
                        #endregion Values hexa range checking : Operand2, Operand3
                        // Both sources must be double word types to match a double word
                        // destination.
                        if (!Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) || !Operand23DWord.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                        }
                        goto checkRemaindersAndQuotients;
                    }
                }
                // Float path: literals get only CheckFloat, with no hexadecimal range test; a
                // destination matching none of the three paths reaches the label without any
                // left/right compatibility check.
                if (Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
                {
                    // No value Float Checking in hexa (no visible impact)
                    if (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithFloatExtension(binaryInstruction.LeftOperand))
                    {
                        // Only literal sources are value-checked here; function block sources are
                        // not tested for a float extension.
                        if (binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
                        {
                            CheckFloat(binaryInstruction.RightOperand.Expression.LeftOperand);
                        }

                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                        {
                            CheckFloat(binaryInstruction.RightOperand.Expression.RightOperand);
                        }
                        // Both sources must be float types to match a float destination.
                        if (!Operand23FWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) || !Operand23FWord.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                        }
                        goto checkRemaindersAndQuotients;
                    }
                }
            }

            #region Division by 0

            // Every width path jumps here, and the other paths fall through, so the zero-divisor
            // test runs for every instruction that passed the early guards.
            checkRemaindersAndQuotients:

            if (binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Divide || binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Remainder)
            {
                // Only a literal divisor (operand 3) can be tested; a variable or function block
                // divisor is not checked.
                if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                {
                    OperandValue value = binaryInstruction.RightOperand.Expression.RightOperand.Value;
                    if (value.IsHexadecimal)
                    {
                        short hexaToInt;
                        // A hexadecimal divisor is first parsed as a 16-bit value; zero is
                        // reported at once.
                        if (HexaHelper.HexaToInt(value.Hexadecimal, out hexaToInt) && hexaToInt.Equals((short)0))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.DivRemByZero, new string[] { binaryInstruction.RightOperand.Expression.ToString(UseSymbols) });
                        }
                        else
                        {
                            // If the 16-bit parse fails or gives a nonzero value, the text is
                            // parsed again as a 32-bit value and zero there is also reported.
                            int hexaToDInt;
                            if (HexaHelper.HexaToDInt(value.Hexadecimal, out hexaToDInt) && hexaToDInt.Equals(0))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.DivRemByZero, new string[] { binaryInstruction.RightOperand.Expression.ToString(UseSymbols) });
                            }
                        }
                    }
                    else if (value.IsInteger)
                    {
                        // Decimal integer divisor equal to zero.
                        if (value.Integer.Equals(0))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.DivRemByZero, new string[] { binaryInstruction.RightOperand.Expression.ToString(UseSymbols) });
                        }
                    }
                    else if (value.IsFloat)
                    {
                        // A float divisor whose magnitude is below 1e-12 counts as zero; for
                        // example 1e-13 is reported, while 1e-11 is not.
                        if (Math.Abs(value.Float - 0) < 1e-12)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.DivRemByZero, new string[] { binaryInstruction.RightOperand.Expression.ToString(UseSymbols) });
                        }
                    }
                }
            }
            #endregion Division by 0
            #endregion Right operands checking

            // Any invalid source type must also carry a right/right incompatibility, added here
            // only if the earlier comparison did not already add one, so the result is never
            // duplicated.
            if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
            {
                if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleRightRightOperands))
                {
                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleRightRightOperands, new string[] { binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols) });
                }
            }
            // An invalid destination type must likewise carry a left/right incompatibility, added
            // only when none is recorded yet.
            if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) && !ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
            {
                ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new string[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
            }

            // Returns everything ResultsHelper gathered, including the summary results just added.
            return ResultsHelper.Results;
        }
        #endregion Methods
    }
}
