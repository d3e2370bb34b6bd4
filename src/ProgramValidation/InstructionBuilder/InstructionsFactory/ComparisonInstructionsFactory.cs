/*
 * Defines the grammar for comparison instructions. BuildRegex assembles nine patterns, and each
 * one is a run of AddPart calls closed by MemorizeRegex. BuildOperatorEntities registers the six
 * comparison operators those patterns name. Every pattern starts with the same LD/AND/OR part and
 * wraps its operands in AddOpenBrace and AddCloseBrace. The first three patterns compare word,
 * double word or float operands, and the remaining six compare PTO, motion table or drive items
 * using only = and <>.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums; 
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities; 
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns; 

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Represents the Comparison Instruction Factory 
    /// </summary>
    public sealed class ComparisonInstructionsFactory : InstructionsBaseFactory
    {
        /// <summary>
        /// Constructor for Comparison Instruction Factory 
        /// </summary>
        public ComparisonInstructionsFactory()
        {
            InvalidateAll();
        }

        /// <summary>
        /// Builds Regex for Comparison Instruction
        /// </summary>
        protected override void BuildRegex()
        {
            // Accepts LD, AND or OR, or AND or OR followed by an opening parenthesis such as
            // "AND(". The same part opens each of the nine blocks in this method.
            AddPart(UnaryOperator, @"(LD|AND|OR)|((AND|OR)\()", isOptional: false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Word, ObjectAccessType.ReadWrite);
            // These are the same six symbols that BuildOperatorEntities registers, so a symbol
            // added here needs a matching entity there.
            AddPart(Operator1, @"(>|>=|<|<=|=|<>)", isOptional: false);
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            // Operand2 gets a second part so the right side may also be an indexed word. Operand1
            // has no indexed alternative.
            AddPart(Operand2, ObjectType.IndexWord, ObjectAccessType.ReadWrite);
            AddCloseBrace();
            // Each of the nine blocks ends with MemorizeRegex before the next block's parts begin.
            MemorizeRegex();

            AddPart(UnaryOperator, @"(LD|AND|OR)|((AND|OR)\()", isOptional: false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            AddPart(Operator1, @"(>|>=|<|<=|=|<>)", isOptional: false);
            AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            // IndexDoubleWordPattern lists %KD..[%MW..] under Read and %MD..[%MW..] under Write.
            // With ReadWrite, GetAllowedInstructions concatenates both lists, so either form is
            // covered, for example %MD4[%MW2].
            AddPart(Operand2, ObjectType.IndexDoubleWord, ObjectAccessType.ReadWrite);
            AddCloseBrace();
            MemorizeRegex();

            AddPart(UnaryOperator, @"(LD|AND|OR)|((AND|OR)\()", isOptional: false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Float, ObjectAccessType.ReadWrite);
            AddPart(Operator1, @"(>|>=|<|<=|=|<>)", isOptional: false);
            AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            // IndexFloatPattern supplies %KF..[%MW..] for read and %MF..[%MW..] for write, and
            // ReadWrite yields both, for example %MF10[%MW3].
            AddPart(Operand2, ObjectType.IndexFloat, ObjectAccessType.ReadWrite);
            AddCloseBrace();
            MemorizeRegex();

            AddPart(UnaryOperator, @"(LD|AND|OR)|((AND|OR)\()", isOptional: false);
            AddOpenBrace();
            // The left side of the PTO comparison is given a required plain number, then optional
            // %PTO with a single digit (%PTO0 to %PTO9), %MW or %KW references with any index such
            // as %MW120, or a PTO axis parameter.
            AddPart(Operand1, @"\d+", isOptional: false);
            AddPart(Operand1, @"%PTO[0-9]", isOptional: true);
            AddPart(Operand1, @"%MW\d+", isOptional: true);
            AddPart(Operand1, @"%KW\d+", isOptional: true);
            AddPart(Operand1, InstructionConstants.PtoAxisParameters, isOptional: true);
            // This block and the five after it accept only equality and inequality, not ordering
            // comparisons.
            AddPart(Operator1, @"(=|<>)", isOptional: false);
            AddPart(Operand2, InstructionConstants.PtoAxisParameters, isOptional: true);
            AddCloseBrace();
            MemorizeRegex();

            // Same shape as the PTO block, but with %MT objects and motion table parameters.
            AddPart(UnaryOperator, @"(LD|AND|OR)|((AND|OR)\()", isOptional: false);
            AddOpenBrace();
            AddPart(Operand1, @"\d+", isOptional: false);
            AddPart(Operand1, @"%MT[0-9]", isOptional: true);
            AddPart(Operand1, @"%MW\d+", isOptional: true);
            AddPart(Operand1, @"%KW\d+", isOptional: true);
            AddPart(Operand1, InstructionConstants.PtoMotionTableParameters, isOptional: true);
            AddPart(Operator1, @"(=|<>)", isOptional: false);
            AddPart(Operand2, InstructionConstants.PtoMotionTableParameters, isOptional: true);
            AddCloseBrace();
            MemorizeRegex();

            // Same shape again, for %DRV objects and drive axis parameters.
            AddPart(UnaryOperator, @"(LD|AND|OR)|((AND|OR)\()", isOptional: false);
            AddOpenBrace();
            AddPart(Operand1, @"\d+", isOptional: false);
            AddPart(Operand1, @"%DRV[0-9]", isOptional: true);
            AddPart(Operand1, @"%MW\d+", isOptional: true);
            AddPart(Operand1, @"%KW\d+", isOptional: true);
            AddPart(Operand1, InstructionConstants.DriveAxisParameters, isOptional: true);
            AddPart(Operator1, @"(=|<>)", isOptional: false);
            AddPart(Operand2, InstructionConstants.DriveAxisParameters, isOptional: true);
            AddCloseBrace();
            MemorizeRegex();

            // Mirror of the PTO block: the axis parameter sits on the left, and the number or
            // object reference is on the right of = or <>.
            AddPart(UnaryOperator, @"(LD|AND|OR)|((AND|OR)\()", isOptional: false);
            AddOpenBrace();
            AddPart(Operand1, InstructionConstants.PtoAxisParameters, isOptional: true);
            AddPart(Operator1, @"(=|<>)", isOptional: false);
            AddPart(Operand2, @"\d+", isOptional: false);
            AddPart(Operand2, @"%PTO[0-9]", isOptional: true);
            AddPart(Operand2, @"%MW\d+", isOptional: true);
            AddPart(Operand2, @"%KW\d+", isOptional: true);
            AddPart(Operand2, InstructionConstants.PtoAxisParameters, isOptional: true);
            AddCloseBrace();
            MemorizeRegex();

            // Mirror of the motion table block, with the number or %MT, %MW or %KW reference on
            // the right.
            AddPart(UnaryOperator, @"(LD|AND|OR)|((AND|OR)\()", isOptional: false);
            AddOpenBrace();
            AddPart(Operand1, InstructionConstants.PtoMotionTableParameters, isOptional: true);
            AddPart(Operator1, @"(=|<>)", isOptional: false);
            AddPart(Operand2, @"\d+", isOptional: false);
            AddPart(Operand2, @"%MT[0-9]", isOptional: true);
            AddPart(Operand2, @"%MW\d+", isOptional: true);
            AddPart(Operand2, @"%KW\d+", isOptional: true);
            AddPart(Operand2, InstructionConstants.PtoMotionTableParameters, isOptional: true);
            AddCloseBrace();
            MemorizeRegex();

            // Mirror of the drive block, with the number or %DRV, %MW or %KW reference on the
            // right.
            AddPart(UnaryOperator, @"(LD|AND|OR)|((AND|OR)\()", isOptional: false);
            AddOpenBrace();
            AddPart(Operand1, InstructionConstants.DriveAxisParameters, isOptional: true);
            AddPart(Operator1, @"(=|<>)", isOptional: false);
            AddPart(Operand2, @"\d+", isOptional: false);
            AddPart(Operand2, @"%DRV[0-9]", isOptional: true);
            AddPart(Operand2, @"%MW\d+", isOptional: true);
            AddPart(Operand2, @"%KW\d+", isOptional: true);
            AddPart(Operand2, InstructionConstants.DriveAxisParameters, isOptional: true);
            AddCloseBrace();
            MemorizeRegex();
        }

        /// <summary>
        /// Builds various operators like '=', '&gt;', '&gt;=', "&lt;", etc.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // Each entity pairs an operator enum value with the symbol text used in the patterns
            // above. All six are registered as taking both a left and a right operand.
            OperatorEntities.Add(new BinaryInstructionOperatorEntity(BinaryInstructionOperator.Less, "<", BaseOperatorType.OperatorWithLeftAndRightOperand));
            OperatorEntities.Add(new BinaryInstructionOperatorEntity(BinaryInstructionOperator.Greater, ">", BaseOperatorType.OperatorWithLeftAndRightOperand));
            OperatorEntities.Add(new BinaryInstructionOperatorEntity(BinaryInstructionOperator.Equals, "=", BaseOperatorType.OperatorWithLeftAndRightOperand));
            OperatorEntities.Add(new BinaryInstructionOperatorEntity(BinaryInstructionOperator.LessOrEquals, "<=", BaseOperatorType.OperatorWithLeftAndRightOperand));
            OperatorEntities.Add(new BinaryInstructionOperatorEntity(BinaryInstructionOperator.GreaterOrEquals, ">=", BaseOperatorType.OperatorWithLeftAndRightOperand));
            OperatorEntities.Add(new BinaryInstructionOperatorEntity(BinaryInstructionOperator.Different, "<>", BaseOperatorType.OperatorWithLeftAndRightOperand));
        }
    }
}
