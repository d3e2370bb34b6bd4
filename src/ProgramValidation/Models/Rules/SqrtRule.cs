/*
 * Checks assignments whose right side is a single-operand square root, and records validation
 * states when the destination or the source has a disallowed kind or when their widths do not
 * match. The constructor builds one list of writable destination kinds and one list of read-write
 * source kinds for each width (word, double word, float), and it adds the destination lists to the
 * inherited allowed-left list. Apply filters the instruction, then checks the destination, then
 * the source, then width compatibility for variable destinations. Last, it adds a generic
 * incompatibility result when either operand had an invalid type. Results accumulate in
 * ResultsHelper, and Apply returns its Results list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using ObjectType = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectType;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    [Description("{$ValidationRule.SqrtRule}")]
    public class SqrtRule : Rule
    {
        /// <summary>
        /// Destination kinds for each width, taken from operands allowed with write access; a left
        /// operand must be in at least one of these lists.
        /// </summary>
        protected List<SimpleOperandType> Operand1Word;
        protected List<SimpleOperandType> Operand1DWord;
        protected List<SimpleOperandType> Operand1FWord;

        /// <summary>
        /// Source kinds for each width, taken from operands allowed with read-write access; a
        /// variable destination needs a source from the list of the same width.
        /// </summary>
        protected List<SimpleOperandType> Operand2Word;
        protected List<SimpleOperandType> Operand2DWord;
        protected List<SimpleOperandType> Operand2FWord;

        public SqrtRule()
        {
            IsRelevantFor = RuleAbout.Arithmetic;

            Operand1Word = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.Write).ToList();
            Operand2Word = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite).ToList();
            Operand1DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write).ToList();
            Operand2DWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList();
            Operand1FWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            Operand2FWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();

            // Only the destination lists go into the inherited allowed-left list; the source lists
            // are used only inside Apply.
            _leftOperandAllowed.AddRange(Operand1Word);
            _leftOperandAllowed.AddRange(Operand1DWord);
            _leftOperandAllowed.AddRange(Operand1FWord);
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base rule runs first, and whatever it records stays in the returned list next to
            // this rule's results.
            base.Apply(binaryInstruction);

            // Only plain assignments (valid binary, not a comparison) are checked, and only when
            // their right side is a non-binary Sqrt expression with exactly one operand; for any
            // other instruction this rule adds nothing. The Count == 1 test is what makes First()
            // below safe.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison && binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary && binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Sqrt && binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
            {
                // Left operand
                if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                {
                    // Type
                    if (!Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType) && !Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType) && !Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
                    {
                        // The three width lists are tested together, so a kind allowed in any
                        // width passes this check. The system-word and IO-scanner checks below are
                        // else-if branches, so they run only for kinds that pass.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }
                    // System Word
                    else if ((binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWord))
                    {
                        // Context and catalogue are resolved from the service locator on every
                        // call, and the device is looked up by the CPU reference of the current
                        // project; when no device comes back, the read-only check is skipped and
                        // no result is added.
                        var con = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                        var catalogue = ServiceLocator.Current.GetInstance<ICatalogueService>();
                        Device device = catalogue.GetCatalogueItem(con.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);
                        if (device != null)
                        {
                            // A system word is rejected when its base variable equals one of the
                            // device's read-only system objects.
                            if (device.SystemObjectsReadOnly.Any(s => s.Equals(binaryInstruction.LeftOperand.Variable.BaseVariable)))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                            }
                        }
                    }
                    // IO Scanner
                    else if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.RegisterOutputIoScanner && IoScannerHelper.IsAddressReadOnly(binaryInstruction.LeftOperand.Variable.BaseVariable))
                    {
                        // IO scanner output registers are reported only when the helper marks
                        // their address as read-only.
                        ResultsHelper.AddResult(LadderValidationStates.IoScannerAddressReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                    }

                    // Function-block destinations get an extension check for each width list their
                    // kind belongs to; the three tests are independent, so a kind found in two
                    // lists runs two checks.
                    if (binaryInstruction.LeftOperand.IsFunctionBlock)
                    {
                        if (Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType) && IfBlkWithWordExtension(binaryInstruction.LeftOperand))
                            CheckWordExtensionOnly(binaryInstruction.LeftOperand);
                        if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType) && IfBlkWithDoubleExtension(binaryInstruction.LeftOperand))
                            CheckDoubleExtensionOnly(binaryInstruction.LeftOperand);
                        if (Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType) && IfBlkWithFloatExtension(binaryInstruction.LeftOperand))
                            CheckFloatExtensionOnly(binaryInstruction.LeftOperand);
                    }
                }
                else
                {
                     // Literals, expressions and other non-variable shapes cannot be destinations.
                     ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                }

                ComposedOperand operand2 = binaryInstruction.RightOperand.Expression.SingleOperand.First();

                // Unlike the destination, the source may also be a literal value.
                if (operand2.IsVariable || operand2.IsValue || operand2.IsFunctionBlock)
                {
                    // Type
                    if (!Operand2Word.Contains(operand2.OperandType) && !Operand2DWord.Contains(operand2.OperandType) && !Operand2FWord.Contains(operand2.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, operand2.ToString(UseSymbols));
                    }
                    // STRING
                    if (operand2.OperandType == SimpleOperandType.TwoChars)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, operand2.ToString(UseSymbols));
                    }

                    // These are the same per-width extension checks as for the destination, using
                    // the source lists.
                    if (operand2.IsFunctionBlock)
                    {
                        if (Operand2Word.Contains(operand2.OperandType) && IfBlkWithWordExtension(operand2))
                            CheckWordExtensionOnly(operand2);
                        if (Operand2DWord.Contains(operand2.OperandType) && IfBlkWithDoubleExtension(operand2))
                            CheckDoubleExtensionOnly(operand2);
                        if (Operand2FWord.Contains(operand2.OperandType) && IfBlkWithFloatExtension(operand2))
                            CheckFloatExtensionOnly(operand2);
                    }
                }
                else
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, operand2.ToString(UseSymbols));
                }

                // Error only applicable on variable
                if (binaryInstruction.LeftOperand.IsVariable)
                {
                    // Type compatibilité
                    // Word = Sqrt(Dint)
                    if (Operand1Word.Contains(binaryInstruction.LeftOperand.OperandType))
                    {
                        // A word destination needs a source from the word list. For example, a
                        // float variable source passes the type check above but fails here and
                        // gives an incompatibility result.
                        if (!Operand2Word.Contains(operand2.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                        }
                    }
                    // Dint = Sqrt(Word)
                    else if (Operand1DWord.Contains(binaryInstruction.LeftOperand.OperandType))
                    {
                        // A double-word destination needs a source from the double-word list.
                        if (!Operand2DWord.Contains(operand2.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                        }
                    }
                    // Float = Sqrt(Dint)
                    // Float = Sqrt(Word)
                    else if (Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
                    {
                        // A float destination needs a source from the float list; because the
                        // branches are else-if, a destination kind found in several lists is
                        // compared only for the first width that matches.
                        if (!Operand2FWord.Contains(operand2.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                        }
                    }
                }

                // A literal destination, for example, records InvalidTypeLeftOperand, skips the
                // width comparison because it is not a variable, and gets the incompatibility
                // result here; that result is added only if it is not already present.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands)) ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                }
            }

            return ResultsHelper.Results;
        }
    }
}
