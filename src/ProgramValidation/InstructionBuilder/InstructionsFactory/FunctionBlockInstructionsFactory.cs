/*
 * Defines the instruction forms for function block programs. BuildRegex assembles one pattern per
 * form by adding parts and closing each one with MemorizeRegex. BuildOperatorEntities registers
 * the operator tokens used when instructions are solved. The forms cover PID and EXCH1–EXCH3 calls
 * with an optional OPER prefix, BLK and BLK_UDFB openers, CU/CD, IN, I/O, R, S and U lines on
 * their objects, the %MSG error connectors, and the OUT_BLK/END_BLK/END_BLK_UDFB closers. Of
 * these, BLK, PID, EXCH1–EXCH3, OUT_BLK and END_BLK get operator entities, and PID and each EXCH
 * token are added twice, as an expression entity and as an instruction entity.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    #region Namespaces used
    using Enums;
    using OperatorEntities;
    using Patterns;

    #endregion

    /// <summary>
    /// Factory for Function Block Instructions
    /// </summary>
    public sealed class FunctionBlockInstructionsFactory : InstructionsBaseFactory
    {
        #region Constructor
        /// <summary>
        /// Default Constructor
        /// </summary>
        public FunctionBlockInstructionsFactory() : base()
        {
            InvalidateAll();
        }
        #endregion

        #region IInstructionsFactory Members

        /// <summary>
        /// Method building regex according to the Programming Rules.
        /// </summary>
        protected override void BuildRegex()
        {            
            // Base instruction pattern for PID 
            AddPart(UnaryOperator2, "(OPER)?", false);
            // The operator and operand are added between AddOpenBrace and AddCloseBrace, while the
            // optional OPER part stays outside them.
            AddOpenBrace();
            // The trailing \s keeps the operand a separate word, so "PID 3" fits this part plus
            // the \d+ operand but "PID3" does not.
            AddPart(UnaryOperator, @"(PID)\s", false);
            AddPart(UnaryOperand, @"\d+", false);
            AddCloseBrace();
            MemorizeRegex();

            // Base instruction pattern for EXCH 
            AddPart(UnaryOperator2, "(OPER)?", false);
            AddOpenBrace();
            // The class [1-3] admits only EXCH1, EXCH2 and EXCH3, the same three names registered
            // as entities below.
            AddPart(UnaryOperator, "(EXCH[1-3])", false);
            // The operand is an object pattern for a word range with write access, not a literal
            // regex like the PID number.
            AddPart(UnaryOperand, ObjectType.RangeWord, ObjectAccessType.Write);
            AddCloseBrace();
            MemorizeRegex();

            // Base pattern for function blocks, e.g. BLK 
            AddPart(UnaryOperator, @"(BLK)\s", false);
            // Block names come from InstructionConstants.ValidFunctionBlocks, and this is the only
            // part in the method added with true as its last argument.
            AddPart(UnaryOperand, InstructionConstants.ValidFunctionBlocks, true);
            MemorizeRegex();

            // Base pattern for user-defined function blocks, e.g. BLK_UDFB 
            AddPart(UnaryOperator, @"(BLK_UDFB)\s\d+", false);
            // The operator and its number form one part with no operand, e.g. "BLK_UDFB 2".
            MemorizeRegex();

            // The count functions
            AddPart(UnaryOperator, @"(CU|CD)\s", false);
            // Matches a counter such as %C4, or %SBR1 and %SC1, with each letter group and number
            // captured separately.
            AddPart(UnaryOperand, @"(%(C)(\d+)|%(SBR|SC)(\d+))", false);
            MemorizeRegex();

            // Timer
            AddPart(UnaryOperator, @"(IN)\s", false);
            // IN accepts %TM and %FC, or the %VFC, %HSC, %PWM and %PLS objects, each followed by a
            // number.
            AddPart(UnaryOperand, @"(%(TM)(\d+)|%(FC)(\d+)|%(VFC|HSC|PWM|PLS)(\d+))", false);
            MemorizeRegex();

            // I\O
            AddPart(UnaryOperator, @"(I|O)\s", false);
            AddPart(UnaryOperand, @"(%(R)(\d+))", false);
            MemorizeRegex();

            // RESET Instruction
            AddPart(UnaryOperator, @"(R)\s", false);
            // Reset has the widest operand set: %C, %R, %FC, %SBR, %SC, %DR and %PLS with a
            // number, or %MSG1 to %MSG3 with no further digits.
            AddPart(UnaryOperand, @"(%(C)(\d+)|%(R|FC)(\d+)|%(SBR|SC|DR)(\d+)|%(PLS)(\d+)|%MSG[1-3])", false);
            MemorizeRegex();

            // SET Instruction
            AddPart(UnaryOperator, @"(S)\s", false);
            AddPart(UnaryOperand, @"(%(C)(\d+)|%(VFC|HSC)(\d+))", false);
            MemorizeRegex();

            // Up Access
            AddPart(UnaryOperator, @"(U)\s", false);
            AddPart(UnaryOperand, @"(%(DR)(\d+))", false);
            MemorizeRegex();

            // Error connector 
            AddPart(UnaryOperator, @"(%MSG[1-3]\.[DE])", false);            
            // The whole instruction is one part with no operand, e.g. "%MSG2.D" or "%MSG1.E".
            MemorizeRegex();
            
            // Borne of the function block
            AddPart(OnlyOneOperator, @"(OUT_BLK|END_BLK|(END_BLK_UDFB)(\s\d+))", false);
            // OUT_BLK and END_BLK stand alone, while END_BLK_UDFB needs whitespace and a number,
            // e.g. "END_BLK_UDFB 2".
            MemorizeRegex();
        }

        /// <summary>
        /// Method building the Solver Operators.
        /// </summary>
        protected override void BuildOperatorEntities()
        {                     
            // Begin Function Block.
            OperatorEntities.Add(new BasicOperatorEntity("BLK", false));

            OperatorEntities.Add(new UnaryExpressionOperatorEntity(
                UnaryExpressionOperator.Pid,
                "PID",
                BaseOperatorType.FunctionWithoutParenthesis,
                1));
            // This uses the same PID name, base type and operand count as the expression entity
            // above, registered again in the instruction role.
            OperatorEntities.Add(new UnaryInstructionOperatorEntity(
                UnaryInstructionOperator.Pid,
                "PID",
                BaseOperatorType.FunctionWithoutParenthesis,
                1));

            // string.Format yields "EXCH1", and the pairs below repeat this for 2 and 3 with the
            // Exchange base type and one operand.
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Exchange,
                            string.Format("{0}{1}", "EXCH", 1),
                            BaseOperatorType.Exchange, 1));
            OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.Exchange,
                            string.Format("{0}{1}", "EXCH", 1),
                            BaseOperatorType.Exchange, 1));

            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Exchange,
                            string.Format("{0}{1}", "EXCH", 2),
                            BaseOperatorType.Exchange, 1));
            OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.Exchange,
                            string.Format("{0}{1}", "EXCH", 2),
                            BaseOperatorType.Exchange, 1));

            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Exchange,
                            string.Format("{0}{1}", "EXCH", 3),
                            BaseOperatorType.Exchange, 1));
            OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.Exchange,
                            string.Format("{0}{1}", "EXCH", 3),
                            BaseOperatorType.Exchange, 1));

            // End Function Block.
            OperatorEntities.Add(new BasicOperatorEntity("OUT_BLK", true));
            // Both closers are registered with true, whereas BLK at the start is registered with
            // false.
            OperatorEntities.Add(new BasicOperatorEntity("END_BLK", true));
        }
        #endregion
    }
}
