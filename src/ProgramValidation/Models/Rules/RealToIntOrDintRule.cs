/*
 * Validates REAL_TO_INT and REAL_TO_DINT conversion assignments, where the right side is a unary
 * conversion over one float operand. The constructor builds the destination tables. For INT, it
 * also records the minimum management level each destination type needs. Apply chooses a branch
 * from the unary operator: the DINT branch accepts only a float variable as source, while the INT
 * branch also accepts a float function block and enforces the management level against the current
 * project. Errors go into ResultsHelper, and any invalid-type error leads to a single left/right
 * incompatibility entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Rule for the real-to-integer conversion instructions. It holds separate destination tables
    /// for INT and DINT and one source list shared by both.
    /// </summary>
    public class RealToIntOrDintRule : Rule
    {
        /// <summary>
        /// Resolved once in the constructor. It is used only to turn a required management level
        /// into the version number shown in the error.
        /// </summary>
        private readonly IManagementLevelService _managementLevelService;
        /// <summary>
        /// Maps each destination type accepted by REAL_TO_INT to the management level the project
        /// needs before that type may be used.
        /// </summary>
        protected Dictionary<SimpleOperandType, ManagementLevel> Operand1Int;
        /// <summary>
        /// Writable double-word types accepted as the REAL_TO_DINT destination.
        /// </summary>
        protected List<SimpleOperandType> Operand1Dint;
        /// <summary>
        /// Float types accepted as the converted source in both branches.
        /// </summary>
        protected List<SimpleOperandType> Operand2;

        public RealToIntOrDintRule()
        {
            // Resolved from the service locator when the rule is constructed, not on each call to
            // Apply.
            _managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            // Marks the rule as a conversion rule.
            IsRelevantFor = RuleAbout.Convert;
            Operand1Int = new Dictionary<SimpleOperandType, ManagementLevel>();
            foreach (var simpleOperand in InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.Write))
	        {
                // Pattern types are entered with default(ManagementLevel), the enum's zero value.
                // The indexer is used instead of Add, so a repeated type overwrites its entry
                // instead of throwing.
                Operand1Int[simpleOperand] = default(ManagementLevel); 		 
	        }
            // These three types are set to V230 through the indexer. They become accepted
            // destinations even if the pattern list did not contain them, and an existing entry is
            // overwritten.
            Operand1Int[SimpleOperandType.AnalogOutput] = ManagementLevel.V230;
            Operand1Int[SimpleOperandType.OutputAssembly] = ManagementLevel.V230;
            Operand1Int[SimpleOperandType.InputRegister] = ManagementLevel.V230;
            Operand1Dint = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord,
                                                                    ObjectAccessType.Write).ToList();
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float,
                                                                    ObjectAccessType.ReadWrite).ToList();
            // The base class receives both destination sets, so its allowed-left list covers INT
            // and DINT targets together.
            _leftOperandAllowed.AddRange(Operand1Int.Keys);
            _leftOperandAllowed.AddRange(Operand1Dint);
        }

        /// <summary>
        /// Apply the scheme REAL_TO_INT or REAL_TO_DINT
        /// </summary>
        /// <param name="binaryInstruction">the binary instruction to evaluate</param>
        /// <returns>the list of errors</returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base checks run first, and their return value is ignored in favour of
            // ResultsHelper.Results.
            base.Apply(binaryInstruction);
            // Invalid or comparison instructions skip every check and go straight to the return.
            if (binaryInstruction.IsValidBinaryInstruction && binaryInstruction.IsValidComparison == false)
            {
                // The one-operand requirement is checked before the operator, so First below
                // always finds an element in either branch.
                if (binaryInstruction.RightOperand.IsExpression
                    && !binaryInstruction.RightOperand.Expression.IsBinary 
                    && binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
                {
                    // Assigned separately in each branch. A unary operator other than the two
                    // conversions leaves it unused.
                    ComposedOperand op2;
                    // REAL_TO_DINT branch: double-word destination, and a float variable as
                    // source.
                    if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.RealToDInt)
                    {
                        // Check LeftOperand       
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // The destination type must be in the DINT list, whether it is a
                            // variable or a function block.
                            if (!Operand1Dint.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                        binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            // Double extension
                            if (binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                // Function-block destinations get the double-extension check here,
                                // where the INT branch uses the word-extension check.
                                CheckDoubleExtensionOnly(binaryInstruction.LeftOperand, null);
                            }
                        }
                        else
                        {
                            // A destination that is neither a variable nor a function block is
                            // rejected without a type lookup.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                    binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }

                        // Check Operand2
                        op2 = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                        // Only a variable is accepted as the DINT source. A function block falls
                        // to the else branch and is rejected, unlike in the INT branch.
                        if (op2.IsVariable)
                        {
                            if (!Operand2.Contains(op2.OperandType))
                            {
                                // A variable source whose type is not a float type is rejected.
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                        op2.ToString(UseSymbols));
                            }
                        }
                        else
                        {
                            // Any non-variable source is rejected for REAL_TO_DINT.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                    op2.ToString(UseSymbols));
                        }
                    }
                    else if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.RealToInt)
                    {
                        // The context is resolved only in the INT branch, because only the
                        // management-level check needs the current project.
                        var context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                        
                        // Check LeftOperand       
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // The accepted INT destinations are exactly the dictionary keys,
                            // including the three types given V230.
                            if (!Operand1Int.Keys.Contains(binaryInstruction.LeftOperand.OperandType))
                            {
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                        binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            // Word extension
                            if (binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                // Function-block destinations get the word-extension check
                                // whatever the outcome of the type test.
                                CheckWordExtensionOnly(binaryInstruction.LeftOperand, null);
                            }
                            // Management ?
                            if (!context.CurrentProject.ManagementLevel.SupportsMoreObjectsInOperations() &&
                                Operand1Int.Keys.Contains(binaryInstruction.LeftOperand.OperandType) &&
                                Operand1Int[binaryInstruction.LeftOperand.OperandType] > context.CurrentProject.ManagementLevel)
                            {
                                // The level check is skipped when the project supports more
                                // objects in operations, and for types outside the dictionary.
                                // Otherwise it fires when the required level compares greater than
                                // the project's. Example: AnalogOutput needs V230, so a project
                                // whose level compares below V230 gets this error, with the
                                // operand text and V230's version number.
                                ResultsHelper.AddResult(LadderValidationStates.UnsupportedObjectWithActualFunctionalLevel,
                                                        binaryInstruction.LeftOperand.ToString(UseSymbols), _managementLevelService.GetManagementLevelNumberVersion(Operand1Int[binaryInstruction.LeftOperand.OperandType]));
                            }
                        }
                        else
                        {
                            // A destination that is neither a variable nor a function block is
                            // rejected, and no level check runs.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                                                    binaryInstruction.LeftOperand.ToString(UseSymbols));
                        }

                        // Check Operand2
                        op2 = binaryInstruction.RightOperand.Expression.SingleOperand.First();
                        // Unlike the DINT branch, REAL_TO_INT also accepts a function block as
                        // source, provided its type is in the float list.
                        if (op2.IsVariable || op2.IsFunctionBlock)
                        {
                            if (!Operand2.Contains(op2.OperandType))
                            {
                                // A source whose type is not a float type is rejected. For a
                                // function block, the extension check still runs.
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                        op2.ToString(UseSymbols));
                            }
                            // Float extension
                            if (op2.IsFunctionBlock)
                            {
                                // Function-block sources get the float-extension check, with no
                                // instruction argument.
                                CheckFloatExtensionOnly(op2, null);
                            }
                        }
                        else
                        {
                            // A source that is neither a variable nor a function block is
                            // rejected.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand,
                                                    op2.ToString(UseSymbols));
                        }
                        
                    }
                }

                //Check Compatibility between Left and Right
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
                     || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    // This block also runs when the operator was neither conversion or the
                    // expression had the wrong shape. In that case it reacts only to errors
                    // already in ResultsHelper. The guard keeps the incompatibility entry to a
                    // single copy.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                new[] { binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols) });
                };
            }

            // Returns the accumulated results. The management-level error alone does not trigger
            // the incompatibility entry.
            return ResultsHelper.Results;
        }
    }
}
