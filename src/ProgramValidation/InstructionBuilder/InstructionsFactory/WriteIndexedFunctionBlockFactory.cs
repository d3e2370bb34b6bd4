/*
 * Describes WRITE_FB calls as three regex patterns, one each for word, double word and float
 * values, and registers WRITE_FB as an operator entity. Each call takes a first argument with
 * Write access, a %UDF...RETW reference, and a third argument with ReadWrite access. There is no
 * := assignment: the call follows directly after the optional OPER prefix and the opening brace.
 * Each block ends with MemorizeRegex.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Building and management of the instruction "WRITE_FB" ( write value to indexed function block)
    /// </summary>
    public class WriteIndexedFunctionBlockFactory : InstructionsBaseFactory
    {
        public WriteIndexedFunctionBlockFactory()
        {
            // InvalidateAll is the only step in the constructor, and nothing in this class calls
            // the overrides directly.
            this.InvalidateAll();
        }

        protected override void BuildRegex()
        {
            //Word instruction case
            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();
            this.AddPart(Operator1, @"WRITE_FB", false);
            this.AddOpenParenthesis();

                //Parameter 1
                this.AddPart(Operand1, ObjectType.WordWithAxis, ObjectAccessType.Write);
                // In the word case, the first argument is a WordWithAxis, while the third argument
                // further down is a plain word.
                this.AddComma(0);

                //Parameter 2
                this.AddPart(Operand2, @"%UDF\d+\.RETW\d+", false);
                // The middle argument uses the raw pattern %UDF\d+\.RETW\d+, so a text such as
                // %UDF1.RETW3 fits. This argument is the same in all three patterns.
                this.AddComma(1);

                //Parameter 3
                this.AddPart(Operand3, ObjectType.Word, ObjectAccessType.ReadWrite);

            this.AddCloseParenthesis();
            this.AddCloseBrace();            
            this.MemorizeRegex();

            //DWord instruction case
            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();
            this.AddPart(Operator1, @"WRITE_FB", false);
            this.AddOpenParenthesis();

                //Parameter 1
                this.AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
                // The double word case uses DoubleWord for both the first and the third argument.
                this.AddComma(0);

                //Parameter 2
                this.AddPart(Operand2, @"%UDF\d+\.RETW\d+", false);
                this.AddComma(1);

                //Parameter 3
                this.AddPart(Operand3, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);

            this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();

            //Float instruction case
            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();
            this.AddPart(Operator1, @"WRITE_FB", false);
            this.AddOpenParenthesis();

                //Parameter 1
                this.AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
                // The float case likewise uses Float for both the first and the third argument,
                // with the same middle pattern.
                this.AddComma(0);

                //Parameter 2
                this.AddPart(Operand2, @"%UDF\d+\.RETW\d+", false);
                this.AddComma(1);

                //Parameter 3
                this.AddPart(Operand3, ObjectType.Float, ObjectAccessType.ReadWrite);

            this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();
        }

        protected override void BuildOperatorEntities()
        {
            // WRITE_FB is registered twice, as a unary expression entity and as a unary
            // instruction entity. Both carry a trailing 3, equal to the three arguments in each
            // pattern.
            this.OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.WriteFb, "WRITE_FB", BaseOperatorType.FunctionWithParenthesis, 3));
            
            this.OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.WriteFb, "WRITE_FB", BaseOperatorType.FunctionWithParenthesis, 3));
        }

    }
}
