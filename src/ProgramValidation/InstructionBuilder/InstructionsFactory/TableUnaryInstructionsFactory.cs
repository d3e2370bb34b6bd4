/*
 * Describes SORT_ARR, ROL_ARR and ROR_ARR calls as two regex patterns and registers operator
 * entities for them. Both patterns share one shape: an optional OPER prefix, then a braced call
 * whose arguments are a word followed by a range. They differ only in the range type, which is a
 * double word range in the first and a float range in the second. BuildOperatorEntities registers
 * each of the three names twice, once as a binary expression operator and once as a unary
 * instruction operator.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Building and management of unary instruction pattern
    /// Ex : INSTRUCTION arrayParam
    ///       if (arrayParam[0] = condition1) AND (arrayParam[1] = condition2) then
    ///         ope1 := op2;
    ///       endif;
    /// </summary>
    public class TableUnaryInstructionsFactory : InstructionsBaseFactory
    {
        public TableUnaryInstructionsFactory()
        {
            // The constructor only calls InvalidateAll, and the overrides below fill the regex
            // parts and entities.
            this.InvalidateAll();
        }

        protected override void BuildRegex()
        {
            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();

                //Operator
                this.AddPart(Operator1, @"(SORT|ROL|ROR)_ARR", false);
                // The operator alternation (SORT|ROL|ROR)_ARR lets one pattern accept all three
                // names; for example, ROR_ARR matches through the third alternative.
                this.AddOpenParenthesis();

                    //Destination
                    this.AddPart(Operand1, ObjectType.Word, ObjectAccessType.ReadWrite);
                    // The first argument is a single word requested with ReadWrite access, and
                    // this comma separates it from the range argument.
                    this.AddComma(0);

                    //Parameter 1
                    this.AddPart(Operand2, ObjectType.RangeDoubleWord, ObjectAccessType.Write);

                this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();

            //Same instruction, floating point version
            this.AddPart(UnaryOperator, "(OPER)?", false);
            // This repeat differs from the first pattern only in its second argument. That
            // argument is a RangeFloat here, where the first pattern asks for RangeDoubleWord.
            this.AddOpenBrace();

                //Operator
                this.AddPart(Operator1, @"(SORT|ROL|ROR)_ARR", false);
                this.AddOpenParenthesis();

                    //Destination
                    this.AddPart(Operand1, ObjectType.Word, ObjectAccessType.ReadWrite);
                    this.AddComma(0);

                    //Parameter 1
                    this.AddPart(Operand2, ObjectType.RangeFloat, ObjectAccessType.Write);

                this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();
        }

        protected override void BuildOperatorEntities()
        {
            // Every entity carries a trailing 2, equal to the two arguments in the patterns.
            // SORT_ARR maps to Sort in both enums, while the rotate names map to
            // RotateLeft/RotateRight and TableRotateLeft/TableRotateRight.
            this.OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Sort, "SORT_ARR", BaseOperatorType.FunctionWithParenthesis, 2));
            this.OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.Sort, "SORT_ARR", BaseOperatorType.FunctionWithParenthesis, 2));
            this.OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.RotateLeft, "ROL_ARR", BaseOperatorType.FunctionWithParenthesis, 2));
            this.OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.TableRotateLeft, "ROL_ARR", BaseOperatorType.FunctionWithParenthesis, 2));

            this.OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.RotateRight, "ROR_ARR", BaseOperatorType.FunctionWithParenthesis, 2));
            this.OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.TableRotateRight, "ROR_ARR", BaseOperatorType.FunctionWithParenthesis, 2));
        }
    }
}
