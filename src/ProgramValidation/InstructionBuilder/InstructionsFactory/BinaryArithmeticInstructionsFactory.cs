/*
 * Defines assignments of the form target := left operator right. BuildRegex builds four patterns:
 * arithmetic on Word, on DoubleWord and on Float, then bitwise logic on Word. Each pattern is an
 * AddPart sequence inside AddOpenBrace/AddCloseBrace, closed by MemorizeRegex.
 * BuildOperatorEntities adds one BinaryExpressionOperatorEntity for each operator symbol that
 * these patterns accept.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// InstructionsFactory for Arithmetical Instructions.
    /// </summary>
    public sealed class BinaryArithmeticInstructionsFactory : InstructionsBaseFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryArithmeticInstructionsFactory"/> class.
        /// </summary>
        public BinaryArithmeticInstructionsFactory()
        {  
            // The constructor does nothing except call the inherited InvalidateAll, and it calls
            // neither build method.
            InvalidateAll();
        }

        #region protected Method

        #region Regex
        /// <summary>
        /// Builds regex 
        /// </summary>
        protected override void BuildRegex()
        {
            // Word Regex
            AddPart(UnaryOperator, "(OPER)?", false);
            // The prefix before this brace is an optional literal OPER, so a line without it can
            // still fit the same pattern.
            AddOpenBrace();
            AddPart(Operand1,ObjectType.Word, ObjectAccessType.Write);
            // The target is a writable Word, and the two sources in Operand2 and Operand3 only
            // need ReadWrite access.
            AddPart(Operator1, ":=", false);
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            // Only the Word pattern lets an operand be one of the three InstructionConstants
            // parameter patterns as well as a Word object, and it does this for both Operand2 and
            // Operand3.
            AddPart(Operand2, InstructionConstants.PtoAxisParameters, false);
            AddPart(Operand2, InstructionConstants.PtoMotionTableParameters, false);
            AddPart(Operand2, InstructionConstants.DriveAxisParameters, false);
            // The alternatives are +, -, *, / and REM, and the escaping keeps + and * literal.
            AddPart(Operator2, @"(\+|-|\*|/|REM)", false);
            AddPart(Operand3, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddPart(Operand3, InstructionConstants.PtoAxisParameters, false);
            AddPart(Operand3, InstructionConstants.PtoMotionTableParameters, false);
            AddPart(Operand3, InstructionConstants.DriveAxisParameters, false);
            AddCloseBrace();
            MemorizeRegex();

            // DoubleWord Regex
            AddPart(UnaryOperator, "(OPER)?", false);
            // The DoubleWord pattern has the same shape as the Word pattern, but its operands
            // accept only DoubleWord objects and none of the parameter constants.
            AddOpenBrace();
            AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            AddPart(Operator2, @"(\+|-|\*|/|REM)", false);
            AddPart(Operand3, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            AddCloseBrace();
            MemorizeRegex();

            // Float Regex
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            // REM is left out here, so a remainder on Float operands matches none of the four
            // patterns.
            AddPart(Operator2, @"(\+|-|\*|/)", false);
            AddPart(Operand3, ObjectType.Float, ObjectAccessType.ReadWrite);
            AddCloseBrace();
            MemorizeRegex();

            // This Word pattern swaps the arithmetic operators for AND, OR and XOR and keeps the
            // rest of the shape.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddPart(Operator2, @"(AND|OR|XOR)", false);
            AddPart(Operand3, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseBrace();
            MemorizeRegex();
        }
        #endregion Regex

        #region Operator Entities
        /// <summary>
        /// Builds operator entities.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // The five arithmetic entities (REM, /, -, +, *) pass true as a fourth argument, while
            // AND, XOR and OR below leave it out.
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Remainder, "REM",
                BaseOperatorType.OperatorWithLeftAndRightOperand, true));

            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Divide, "/",
                BaseOperatorType.OperatorWithLeftAndRightOperand, true));

            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Minus, "-",
                BaseOperatorType.OperatorWithLeftAndRightOperand, true));

            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Plus, "+",
                BaseOperatorType.OperatorWithLeftAndRightOperand, true));

            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Times, "*",
                BaseOperatorType.OperatorWithLeftAndRightOperand, true));

            // AND, XOR and OR appear only in the Word logic pattern above, but they are added here
            // with the arithmetic entities.
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.And, "AND",
                BaseOperatorType.OperatorWithLeftAndRightOperand));

            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Xor, "XOR",
                BaseOperatorType.OperatorWithLeftAndRightOperand));

            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Or, "OR",
                BaseOperatorType.OperatorWithLeftAndRightOperand));
        }
        #endregion Operator Entities

        #endregion Protected Method
    }
}
