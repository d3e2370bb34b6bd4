/*
 * Checks a FIND assignment whose right side is a binary expression with one of the FirstEqual,
 * FirstGreater or FirstLess operators, and records each problem in the inherited ResultsHelper.
 * The constructor fills five lists of allowed operand types from InstructionPatterns: one for the
 * result, two for the table argument and two for the searched value. Apply checks the result
 * operand, then the table, then the searched value, and then whether the table and the value have
 * the same element kind (double word or float). If any invalid-type result is present at the end,
 * it adds one generic IncompatibleLeftRightOperands result. It returns the helper's accumulated
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;


namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Checks IL=FIND(...) instruction
    /// </summary>
    public class FindRule : Rule
    {
        #region Local variables

        /// <summary>
        /// Types allowed for the result operand on the left of the assignment: word objects without
        /// the legacy forms, with write access.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Types allowed for FIND's first argument, the table being searched, when it is a
        /// double-word range; the float range list below is the alternative, and whichever list
        /// matches decides what step 4 requires of the second argument.
        /// </summary>
        protected List<SimpleOperandType> Operand2DWordTable;
        protected List<SimpleOperandType> Operand2FWordTable;
        /// <summary>
        /// Types allowed for FIND's second argument, the value searched for: a single double word
        /// here and a single float below, both with read-write access.
        /// </summary>
        protected List<SimpleOperandType> Operand3DWordTable;
        protected List<SimpleOperandType> Operand3FWordTable;

        #endregion

        #region Constructors

        /// <summary>
        /// Marks the rule as relevant to table instructions and builds every allowed-type list
        /// once, so Apply only performs Contains lookups.
        /// </summary>
        public FindRule()
            : base()
        {
            this.IsRelevantFor = RuleAbout.Table;
            this.Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.Write).ToList();
            this.Operand2DWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeDoubleWord, ObjectAccessType.ReadWrite).ToList();
            this.Operand2FWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeFloat, ObjectAccessType.ReadWrite).ToList();
            this.Operand3DWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList();
            this.Operand3FWordTable = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();

            // The allowed result types are also added to the base class's _leftOperandAllowed
            // list.
            this._leftOperandAllowed.AddRange(this.Operand1);
        } // FindRule

        #endregion

        #region public methods

        /// <summary>
        /// Check the IL=Find(...) instruction. It doesn't exist inside an expression
        /// </summary>
        /// <returns>list of results</returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base check runs first and shares ResultsHelper, so step 5 below also sees any
            // invalid-type result already held there.
            base.Apply(binaryInstruction);

            // Only valid binary instructions that are not comparisons are examined; for anything
            // else the results come back as they stand after base.Apply.
            if ((binaryInstruction.IsValidBinaryInstruction) && !binaryInstruction.IsValidComparison)
            {
                // <left> = Find(<right> , <right> , <right>)
                if (binaryInstruction.RightOperand.IsExpression && binaryInstruction.RightOperand.Expression.IsBinary)
                {
                    // Case instruction &0I0.1 = FIND(&0MW2, &0MW40, &0MW0), ... 
                    if ((binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.FirstEqual) ||
                        (binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.FirstGreater) ||
                        (binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.FirstLess))
                    {
                        //  Check the LeftOperand is ok  =>...
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // A function block on the left is still type-checked through
                            // OperandType, and then it also goes through CheckWordExtensionOnly.
                            if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                            {  //...&0I0.1 = FIND (...), ...  
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            if (binaryInstruction.LeftOperand.IsFunctionBlock)
                                CheckWordExtensionOnly(binaryInstruction.LeftOperand);
                        }
                        else
                            this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));


                        // 2) Check the operand 1 type,  => ... = FIND( &0MW2, ...)
                        if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable)
                        {
                            // The table passes if it is in either range list, so a double-word
                            // table and a float table are both accepted here; matching it with the
                            // searched value happens in step 4.
                            if (!Operand2DWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType) &&
                                !Operand2FWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                            {   // = FIND(&0MW100, ... 
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
                            }
                        }
                        else  //  = FIND(1000, ...   ou =FIND(%MW200.0, ...
                            this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));

                        // 3) Check the operand 2 type,  =>  = FIND(&0MW2, &0MW3,...)
                        if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable)
                        {
                            // The same either-list acceptance applies to the searched value; a
                            // constant or any other non-variable falls to the else branch.
                            if (!Operand3DWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType) &&
                                !Operand3FWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                            {  // ... = FIND( &0MW100),...) 
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                            }
                        }
                        else  // = FIND (,&0MW16,-500)  or = FIND (,&0MW16,%MW50.0)
                            this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));


                        // 4) Check the operand 1 and 2 compatibility  => = FIND(&0MW2, &0MW3 or %D2.0,...)
                        if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable)
                        {// between D2.0 and MW3S or between F2S and MW3
                            // For example, if the table matches the double-word range list and the
                            // searched value is a variable found only in the float list, step 3
                            // passes, but this branch adds IncompatibleLeftRightOperands with both
                            // argument texts. A non-variable value is skipped here because step 3
                            // has already reported it.
                            if (Operand2DWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                            { // operand 1 is D2S => operand 3 must be D2S 
                                if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable)
                                {
                                    if (!Operand3DWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                                        this.ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                                     binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                                }
                            }
                            else if (Operand2FWordTable.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                            { // operand 1 is F2S => operand 3 must be R2S 
                                if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable)
                                {
                                    if (!Operand3FWordTable.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                                        this.ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands,
                                                                     binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
                                }
                            }
                        }
                    }
                }

                // 5) Add a generic message if at least one check failed
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) ||
                     (ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand)) ||
                     (ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand)))
                {
                    // The generic result uses the whole left and right operands and is added only
                    // once: it is skipped if step 4 or an earlier check has already recorded
                    // IncompatibleLeftRightOperands. This step runs even when the right side was
                    // not a FIND expression.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));

                }
            }

            // Holds every result added by base.Apply and by the steps above; it is
            // empty-equivalent only if none of them added anything.
            return this.ResultsHelper.Results;
        }

        #endregion
    } // FindRule
}
