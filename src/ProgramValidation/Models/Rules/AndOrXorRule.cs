/*
 * Validates assignments whose right side is a binary AND, OR or XOR expression over words,
 * reporting results through the ResultsHelper inherited from Rule. The constructor takes word
 * operand types from InstructionPatterns, with write access for the destination and read-write
 * access for both sources. It publishes the destination list as the allowed left operands. Apply
 * checks the destination type and read-only status, each source's type, two-character constants,
 * function block extensions and integer literals. It then adds a general incompatibility result
 * when any type check failed.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class AndOrXorRule : Rule
    {
        #region Variables

        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Shared by both sources, so each side of the AND, OR or XOR expression is checked against
        /// the same word types.
        /// </summary>
        protected List<SimpleOperandType> Operand2And3;

        #endregion


        #region Constructors

        public AndOrXorRule()
        {
            IsRelevantFor = RuleAbout.Logic;

            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.Write).ToList();
            Operand2And3 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite).ToList();

            _leftOperandAllowed.AddRange(Operand1);
        }

        #endregion


        #region Public

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Only valid, non-comparison assignments are examined. ResultsHelper.Results is
            // returned even when nothing below runs.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                if ((binaryInstruction.RightOperand.IsExpression) && (binaryInstruction.RightOperand.Expression.IsBinary))
                {
                    // The operand checks below run only for AND, OR and XOR. The incompatibility
                    // summary after this block runs for every valid non-comparison instruction.
                    if ((binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.And) ||
                        (binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Or) ||
                        (binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Xor))
                    {
                        // Left operand
                        if (binaryInstruction.LeftOperand.IsVariable ||
                            binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // A destination type outside the write list is reported as invalid.
                            // The read-only checks in the else branch apply only to types the list
                            // allows.
                            if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                    binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            else
                            {
                                if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWord)
                                {
                                    // Services are resolved through the ServiceLocator on each
                                    // call. The catalogue device is looked up by the current
                                    // project's CPU reference, and no result is added when the
                                    // catalogue returns null for it.
                                    var context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                                    var services = ServiceLocator.Current.GetInstance<ICatalogueService>();

                                    Device controllerref = services.GetCatalogueItem(context.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);
                                    if (controllerref != null)
                                    {
                                        var systemObjectsReadOnly = controllerref.SystemObjectsReadOnly;
                                        // A system word is reported read-only when an entry of the
                                        // device's read-only objects equals its base name. The
                                        // base variable, not the full operand text, is both
                                        // compared and reported.
                                        if (systemObjectsReadOnly.Any(s => s.Equals(binaryInstruction.LeftOperand.Variable.BaseVariable)))
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly, binaryInstruction.LeftOperand.Variable.BaseVariable);
                                        }
                                    }
                                }

                                else if (binaryInstruction.LeftOperand.OperandType ==
                                SimpleOperandType.RegisterOutputIoScanner)
                                {
                                    // IoScannerHelper decides from the base variable alone whether
                                    // this IO scanner output register address is read-only.
                                    if (IoScannerHelper.IsAddressReadOnly(binaryInstruction.LeftOperand.Variable.BaseVariable))
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.IoScannerAddressReadOnly,
                                            binaryInstruction.LeftOperand.Variable.BaseVariable);
                                    }
                                }
                            }

                            // The extension check runs for any function block destination, even
                            // one already reported as an invalid type.
                            if (binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                CheckWordExtensionOnly(binaryInstruction.LeftOperand);
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }

                        // 1er operande
                        if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable ||
                            binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock ||
                            binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
                        {
                            // First source: a variable, function block or literal must have a type
                            // in the read-write list, or InvalidTypeOp2RightOperand is added. Any
                            // other kind of operand gets the same result in the else branch.
                            if (!Operand2And3.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                    binaryInstruction.RightOperand.Expression.LeftOperand.ToString(
                                        UseSymbols));
                            }

                            // A two-character source is allowed only when the destination is a
                            // memory word, a system word, a user function parameter, variable or
                            // return word, or any function block type. Otherwise
                            // TwoCharsInvalidUsing is added, naming the destination rather than
                            // the source.
                            if (binaryInstruction.RightOperand.Expression.LeftOperand.OperandType ==
                                SimpleOperandType.TwoChars)
                            {
                                // SimpleOperandType.TwoChars et SimpleOperandType.SystemWord et SimpleOperandType.MemoryWord et SimpleOperandType.UserFunctionWord
                                if (binaryInstruction.LeftOperand.OperandType != SimpleOperandType.MemoryWord &&
                                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.SystemWord &&
                                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionParamWord &&
                                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionVarWord &&
                                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionRetWord &&
                                    !OperandTypeHelpers.IsFunctionBlock(binaryInstruction.LeftOperand.OperandType)) // bfr extension
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.TwoCharsInvalidUsing, binaryInstruction.LeftOperand.ToString(UseSymbols));
                                }
                            }

                            if (binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock)
                            {
                                // Sources pass the whole instruction to the extension check,
                                // unlike the destination check above.
                                CheckWordExtensionOnly(binaryInstruction.RightOperand.Expression.LeftOperand, binaryInstruction);
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                binaryInstruction.RightOperand.Expression.LeftOperand.ToString(
                                    UseSymbols));
                        }

                        // 2eme operande
                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable ||
                            binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock ||
                            binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                        {
                            // Second source: the same checks as the first, except that type
                            // failures are reported as InvalidTypeOp3RightOperand.
                            if (!Operand2And3.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand,
                                    binaryInstruction.RightOperand.Expression.RightOperand.ToString(
                                        UseSymbols));
                            }

                            if (binaryInstruction.RightOperand.Expression.RightOperand.OperandType ==
                                SimpleOperandType.TwoChars)
                            {
                                // SimpleOperandType.TwoChars et SimpleOperandType.SystemWord et SimpleOperandType.MemoryWord et SimpleOperandType.UserFunctionWord
                                if (binaryInstruction.LeftOperand.OperandType != SimpleOperandType.MemoryWord && 
                                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.SystemWord &&
                                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionParamWord &&
                                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionVarWord &&
                                    binaryInstruction.LeftOperand.OperandType != SimpleOperandType.UserFunctionRetWord &&
                                    !OperandTypeHelpers.IsFunctionBlock(binaryInstruction.LeftOperand.OperandType)) // bfr extension
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.TwoCharsInvalidUsing, binaryInstruction.LeftOperand.ToString(UseSymbols));
                                }
                            }

                            if (binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock)
                            {
                                CheckWordExtensionOnly(binaryInstruction.RightOperand.Expression.RightOperand, binaryInstruction);
                            }
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand,
                                binaryInstruction.RightOperand.Expression.RightOperand.ToString(
                                    UseSymbols));
                        }

                        // Value
                        if (binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
                        {
                            // Literal sources also get integer and hexadecimal integer checks.
                            // These run independently of the type checks above, so one literal can
                            // add several results.
                            CheckInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                            CheckHexaInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                        }
                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                        {
                            CheckInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                            CheckHexaInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                        }
                    }                
                }

                // Any of the three type failures also adds one general incompatibility result for
                // the whole instruction. The Contains guard keeps it from being added twice.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) ||
                    ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand) ||
                    ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
                {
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

        #endregion
    }
}
