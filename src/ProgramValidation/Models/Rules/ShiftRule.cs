/*
 * Validates binary instructions that are not comparisons and whose right side is a shift or rotate
 * expression (Shl, Shr, Rol, Ror), adding one result to ResultsHelper for each problem found and
 * returning the accumulated list. The constructor builds the allowed operand-type lists once from
 * InstructionPatterns. Apply then checks, in order, the destination type, the type of the value
 * being shifted, the type of the shift count, whether destination and source widths match, and
 * whether the count is in range for the destination width. Word destinations accept counts 1 to 16
 * and other destinations 1 to 32. When any type error is present, a single incompatible-operands
 * result is added as a summary.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class ShiftRule : Rule
    {
        /// <summary>
        /// Upper bound of the shift count for a 16-bit destination; a count of 0 or above this is
        /// reported out of bounds.
        /// </summary>
        private const int MaxWord = 16;
        /// <summary>
        /// Upper bound of the shift count for every destination that did not qualify as a word.
        /// </summary>
        private const int MaxDoubleWord = 32;
        /// <summary>
        /// Operand types accepted as a 16-bit destination; these need write access.
        /// </summary>
        protected List<SimpleOperandType> Operand1Word;
        protected List<SimpleOperandType> Operand1DWord;
        /// <summary>
        /// Operand types accepted as the value being shifted; these need read-write access and are
        /// split by width so source and destination widths can be matched later.
        /// </summary>
        protected List<SimpleOperandType> Operand2Word;
        protected List<SimpleOperandType> Operand2DWord;
        /// <summary>
        /// Only integer or hexadecimal literals are accepted as the shift count, so variables are
        /// rejected outright.
        /// </summary>
        protected List<SimpleOperandType> Operand3Value;

        public ShiftRule()
        {
            IsRelevantFor = RuleAbout.Shift;
            Operand1Word = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.Write).ToList();
            Operand2Word = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite).ToList();
            Operand1DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList();
            Operand2DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList();
            Operand3Value = new List<SimpleOperandType>{SimpleOperandType.Integer, SimpleOperandType.Hexadecimal};

            // Adds both the word and double-word write types to the inherited _leftOperandAllowed
            // list, so that list covers destinations of either width.
            _leftOperandAllowed.AddRange(Operand1Word);
            _leftOperandAllowed.AddRange(Operand1DWord);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base rule runs first; the checks below then add to the inherited ResultsHelper.
            base.Apply(binaryInstruction);

            // Only well-formed binary instructions that are not comparisons are examined; for any
            // other instruction this method adds nothing.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // The right side must itself be a binary expression; its LeftOperand is the value
                // being shifted and its RightOperand is the shift count.
                if (binaryInstruction.RightOperand.IsExpression && binaryInstruction.RightOperand.Expression.IsBinary)
                {
                    // Other binary operators skip every operand check below, though the summary
                    // check at the end still runs for them.
                    if (binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Shl ||
                       binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Shr ||
                       binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Rol ||
                       binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Ror)
                    {
                        // Left operand
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // A destination type outside both write lists is a type error; only
                            // types that pass get the extra read-only checks below.
                            if (!Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType) &&
                                !Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                        binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            else if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWord)
                            {
                                // A system word is writable only if the CPU catalogue does not
                                // list it as read-only, so the context and catalogue service are
                                // resolved from the ServiceLocator each time this branch is
                                // reached.
                                var model = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                                var service = ServiceLocator.Current.GetInstance<ICatalogueService>();
                                // The catalogue item is looked up by the reference of the current
                                // project's CPU; a null result skips the read-only test and adds
                                // nothing.
                                var cpu = service.GetCatalogueItem(((DeviceObject)model.CurrentProject.HardwareConfiguration.Plc.Cpu).Reference);
                                if (cpu != null)
                                {
                                    // The destination's BaseVariable, not its full text, is
                                    // compared against the CPU's read-only system objects.
                                    if (cpu.SystemObjectsReadOnly.Any(s => s.Equals(binaryInstruction.LeftOperand.Variable.BaseVariable)))
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly,
                                                                binaryInstruction.LeftOperand.Variable.BaseVariable);
                                    }
                                }
                            }
                            else if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.RegisterOutputIoScanner)
                            {
                                // An I/O scanner output register can still be read-only at a given
                                // address; IoScannerHelper decides this from the base variable.
                                if (IoScannerHelper.IsAddressReadOnly(binaryInstruction.LeftOperand.Variable.BaseVariable))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.IoScannerAddressReadOnly,
                                                            binaryInstruction.LeftOperand.Variable.BaseVariable);
                                }
                            }
                        }
                        else
                        {
                            // A destination that is neither a variable nor a function block, such
                            // as a literal or an expression, is always invalid.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                    binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }
                        // Right Operand 1
                        if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable || binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                        {
                            // The shifted value may be of either width here; whether its width
                            // matches the destination is checked later.
                            if (!Operand2Word.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType)
                               && !Operand2DWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                        binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                            }

                        }
                        else
                        {
                            // A literal or a nested expression as the value being shifted is
                            // rejected.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                    binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                        }

                        // Right Operand 2
                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                        {
                            // The count must be a literal whose type is integer or hexadecimal.
                            if (!Operand3Value.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand,
                                                        binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                            }
                        }
                        else
                        {
                            // A variable or an expression as the shift count is rejected.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand,
                                                    binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                        }

                        //Check operand compatibilities
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // A destination counts as a word only if its type is in the word list
                            // and, for a function block, IfBlkWithWordExtension holds; in that
                            // case the shifted value must also be a word type.
                            if (Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType) &&
                                (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithWordExtension(binaryInstruction.LeftOperand)))
                            {
                                if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable || binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                                {
                                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                                    {
                                        // For a function block source, CheckWordExtensionOnly adds
                                        // its own results before the type comparison below.
                                        CheckWordExtensionOnly(binaryInstruction.RightOperand.Expression.LeftOperand, binaryInstruction);
                                    }
                                    if (!Operand2Word.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                                    {
                                        // A double-word source with a word destination is reported
                                        // as incompatible, even though it passed the either-width
                                        // type check above.
                                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                     binaryInstruction.LeftOperand.ToString(UseSymbols),
                                                     binaryInstruction.RightOperand.ToString(UseSymbols));
                                    }
                                }
                                else
                                {
                                    // A source that is not a variable or function block gets an
                                    // incompatibility result on top of the type error already
                                    // added above.
                                    ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                     binaryInstruction.LeftOperand.ToString(UseSymbols),
                                                     binaryInstruction.RightOperand.ToString(UseSymbols));
                                }
                            }
                            else if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                // A function block destination without the double extension gets
                                // no compatibility result here.
                                if (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithDoubleExtension(binaryInstruction.LeftOperand))
                                {
                                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable || binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                                    {
                                        // A word source with a double-word destination is
                                        // incompatible.
                                        if (!Operand2DWord.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                     binaryInstruction.LeftOperand.ToString(UseSymbols),
                                                     binaryInstruction.RightOperand.ToString(UseSymbols));
                                        }

                                        // Here the extension check for a function block source
                                        // runs after the type comparison, so its results follow
                                        // any incompatibility result.
                                        if (binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                                        {
                                            CheckDoubleExtensionOnly(binaryInstruction.RightOperand.Expression.LeftOperand, binaryInstruction);
                                        }
                                    }
                                    else
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                     binaryInstruction.LeftOperand.ToString(UseSymbols),
                                                     binaryInstruction.RightOperand.ToString(UseSymbols));
                                    }
                                }
                            }
                        }
                        // Check Operand 3
                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                        {
                            // The base checks on the count literal run first, whatever the
                            // destination width.
                            CheckDInteger(binaryInstruction.RightOperand.Expression.RightOperand, null);
                            CheckHexaDInteger(binaryInstruction.RightOperand.Expression.RightOperand);

                            // Worked example: a count of 17 with a word destination gives 17 >
                            // MaxWord (16), so ValueOutOfBounds is added with bounds "<op>(Op, 1)"
                            // and "<op>(Op, 16)", where <op> is the operator's text from
                            // InstructionConstants.BinaryExpressions; with any other destination
                            // 17 passes because it is at most 32. A count of 0 fails in both
                            // cases.
                            var value = binaryInstruction.RightOperand.Expression.RightOperand.Value;
                            // Uses the same word test as the compatibility check; every other
                            // destination, including an invalid one, is bounded by MaxDoubleWord
                            // in the else branch.
                            if (Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType) &&
                                (!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithWordExtension(binaryInstruction.LeftOperand)))
                            {
                                // A count that is neither integer nor hexadecimal skips the range
                                // check.
                                if (value.IsInteger)
                                {
                                    if (value.Integer <= 0 || value.Integer > MaxWord)
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                                                value.ToString(),
                                                                InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + 1 + ")",
                                                                InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + MaxWord + ")");
                                    }
                                }
                                else if (value.IsHexadecimal)
                                {
                                    short iValue;
                                    // A hexadecimal literal is first parsed as 16-bit; on success
                                    // the parsed value is checked against 1 to 16.
                                    if (HexaHelper.HexaToInt(value.Hexadecimal, out iValue))
                                    {
                                        if (iValue <= 0 || iValue > MaxWord)
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                                                    value.ToString(),
                                                                    InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + 1 + ")",
                                                                    InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + MaxWord + ")");
                                        }
                                    }
                                    else
                                    {
                                        int iValue32;
                                        // When the literal does not parse as 16-bit,
                                        // ValueOutOfBounds is added whether or not it parses as
                                        // 32-bit.
                                        if (HexaHelper.HexaToDInt(value.Hexadecimal, out iValue32))
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                                                    value.ToString(),
                                                                    InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + 1 + ")",
                                                                    InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + MaxWord + ")");
                                        }
                                        else
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                                                    value.ToString(),
                                                                    InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + 1 + ")",
                                                                    InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + MaxWord + ")");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // On this path an integer count must lie between 1 and 32.
                                if (value.IsInteger)
                                {
                                    if (value.Integer <= 0 || value.Integer > MaxDoubleWord)
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                                                binaryInstruction.RightOperand.Expression.RightOperand.Value.ToString(),
                                                                InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + 1 + ")",
                                                                InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + MaxDoubleWord + ")");
                                    }
                                }
                                else if (value.IsHexadecimal)
                                {
                                    short iValue;
                                    // A hexadecimal literal that parses as 16-bit is checked
                                    // against 1 to 32.
                                    if (HexaHelper.HexaToInt(value.Hexadecimal, out iValue))
                                    {
                                        if (iValue <= 0 || iValue > MaxDoubleWord)
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                                                        value.ToString(),
                                                                        InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + 1 + ")",
                                                                        InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + MaxDoubleWord + ")");
                                        }
                                    }
                                    else
                                    {

                                        int iValue32;
                                        if (HexaHelper.HexaToDInt(value.Hexadecimal, out iValue32))
                                        {
                                            if (iValue <= 0 || iValue > MaxDoubleWord)
                                            {
                                                ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                                                        value.ToString(),
                                                                        InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + 1 + ")",
                                                                        InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + MaxDoubleWord + ")");
                                            }
                                        }
                                        else
                                        {
                                            // A hexadecimal literal that parses neither as 16-bit
                                            // nor as 32-bit is reported out of bounds.
                                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                                                        value.ToString(),
                                                                        InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + 1 + ")",
                                                                        InstructionConstants.BinaryExpressions[binaryInstruction.RightOperand.Expression.BinaryExpressionOperator] + "(Op, " + MaxDoubleWord + ")");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Runs for every non-comparison binary instruction, shift or not, and looks at
                // everything ResultsHelper holds at this point, including any results from
                // base.Apply.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) ||
                    ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand) ||
                    ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
                {
                    // The summary result is added at most once, so it is skipped if the
                    // compatibility check above already added one.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                 binaryInstruction.LeftOperand.ToString(UseSymbols),
                                                 binaryInstruction.RightOperand.ToString(UseSymbols));
                    }
                }
            }

            return ResultsHelper.Results;
        }
    }
}
