/*
 * Validates a NOT assignment, where the right side is a unary NOT over exactly one operand, by
 * checking the destination and the negated source against word operand-type lists built once in
 * the constructor. Apply does this only when the instruction is flagged as a valid binary
 * instruction that is not a comparison. Every problem is recorded through ResultsHelper, and the
 * closing compatibility step reads that same store, so it sees errors added earlier in the call. A
 * destination system word is also looked up in the current CPU's catalog entry through the service
 * locator, so that read-only system objects are rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Rule for the NOT logic instruction. The constructor fills the allowed-type lists once, and
    /// every call to Apply reads them.
    /// </summary>
    public class NotRule : Rule
    {
        /// <summary>
        /// Word operand types accepted as a write destination. The constructor also copies them
        /// into the inherited _leftOperandAllowed list.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Word operand types accepted for the value being negated. They must support read-write
        /// access, not just write access.
        /// </summary>
        protected List<SimpleOperandType> Operand2;

        /// <summary>
        /// Builds both type lists from InstructionPatterns and registers the destination types with
        /// the base class.
        /// </summary>
        public NotRule()
        {
            // Marks the rule as a logic rule.
            IsRelevantFor = RuleAbout.Logic;
            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word,
                                                                    ObjectAccessType.Write).ToList();
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word,
                                                                    ObjectAccessType.ReadWrite).ToList();
            // Only the destination list is published to the base class. Operand2 stays local to
            // this rule.
            _leftOperandAllowed.AddRange(Operand1);
        }

        /// <summary>
        /// Apply the scheme NOT
        /// </summary>
        /// <param name="binaryInstruction">the binary instruction to evaluate</param>
        /// <returns>the list of errors</returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base checks run before the NOT-specific ones. Their return value is ignored, so
            // Apply returns only what ResultsHelper holds at the end.
            base.Apply(binaryInstruction);
            // Anything that is not a valid non-comparison binary instruction skips every check
            // below and falls through to the return.
            if(binaryInstruction.IsValidBinaryInstruction 
                && binaryInstruction.IsValidComparison == false)
            {
                // Operand checks need a unary NOT with exactly one operand. If the right side has
                // any other shape, these checks are skipped, but the compatibility block below
                // still runs.
                if (binaryInstruction.RightOperand.IsExpression
                    && !binaryInstruction.RightOperand.Expression.IsBinary
                    && binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Not
                    && binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
                {

                    // Check LeftOperand       
                    if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                    {
                        // The else-if chain means the read-only checks below run only for
                        // destination types that passed this list test.
                        if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                    binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }
                        else if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWord)
                        {
                            // The context supplies the current project's hardware configuration,
                            // which identifies the CPU whose catalog entry holds the read-only
                            // system objects.
                            ISoMachineBasicContext context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                            ICatalogueService catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>(); // get CatalogueService
                            // The CPU is cast to DeviceObject to get its catalog reference. When
                            // the catalog returns no device, the read-only check is skipped and no
                            // error is recorded.
                            Device device = catalogService.GetCatalogueItem(((DeviceObject)context.CurrentProject.HardwareConfiguration.Plc.Cpu).Reference);
                            if (device != null)
                            {
                                // A destination is rejected when its base variable equals any
                                // entry in the device's read-only system object list.
                                var systemObjects = device.SystemObjectsReadOnly;
                                if (systemObjects.Any(s => s.Equals(binaryInstruction.LeftOperand.Variable.BaseVariable)))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly,
                                                            binaryInstruction.LeftOperand.Variable.BaseVariable);
                                }
                            }
                        }
                        // IO Scanner
                        else if (binaryInstruction.LeftOperand.OperandType == SimpleOperandType.RegisterOutputIoScanner
                                 && IoScannerHelper.IsAddressReadOnly(binaryInstruction.LeftOperand.Variable.BaseVariable))
                        {
                            // An IO scanner output register whose address IoScannerHelper reports
                            // as read-only is rejected, even though its type is in the allowed
                            // list.
                            ResultsHelper.AddResult(
                                LadderValidationStates.IoScannerAddressReadOnly,
                                binaryInstruction.LeftOperand.Variable.BaseVariable);
                        }
                        // Word extension
                        if (binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // The word-extension check runs for function-block destinations
                            // whatever the outcome of the type checks above. Here the instruction
                            // argument is null, while the source check below passes the
                            // instruction.
                            CheckWordExtensionOnly(binaryInstruction.LeftOperand, null);
                        }
                    }
                    else
                    {
                        // A destination that is neither a variable nor a function block is
                        // rejected outright, without a type lookup.
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                binaryInstruction.LeftOperand.ToString(UseSymbols));
                    }

                    // Check Operand2
                    ComposedOperand Op2 = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                    // The source is the single operand inside the NOT expression. The count check
                    // above guarantees First has an element.
                    if (Op2.IsVariable || Op2.IsFunctionBlock)
                    {
                        if (!Operand2.Contains(Op2.OperandType))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                    Op2.ToString(UseSymbols));
                        }
                        // Word extension
                        if (Op2.IsFunctionBlock)
                        {
                            // Unlike the destination check, the source's word-extension check
                            // receives the whole instruction.
                            CheckWordExtensionOnly(Op2, binaryInstruction);
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                Op2.ToString(UseSymbols));
                    }
                }

                //Check Compatibility between Left and Right
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
                     || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    // Contains checks everything ResultsHelper holds, not just what this call
                    // added. The guard keeps IncompatibleLeftRightOperands to a single entry.
                    // Example: a valid destination with a non-variable operand inside NOT adds
                    // InvalidTypeOp2RightOperand, then one incompatibility entry carrying both
                    // operand texts.
                    if(!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                new[] {binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols)});
                };
            }

            // Returns the accumulated results. An empty list means no problem was found.
            return ResultsHelper.Results;
        }
    }

}
