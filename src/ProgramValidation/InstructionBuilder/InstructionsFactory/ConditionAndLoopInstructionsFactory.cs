/*
 * Describes IF, THEN, ELSE, ENDIF, FOR and ENDFOR instructions as regex patterns and registers
 * operator entities for them. BuildRegex chains AddPart calls and closes each chain with
 * MemorizeRegex, so each keyword gets its own pattern. BuildOperatorEntities adds one entity per
 * keyword and index. The constructor only calls the inherited InvalidateAll, and neither override
 * is called within this class.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Building and management instructions IF/THEN/ELSE/ENDIF
    /// </summary>
    public class ConditionAndLoopInstructionsFactory : InstructionsBaseFactory
    {
        public ConditionAndLoopInstructionsFactory()
        {
            this.InvalidateAll();
        }

        /// <summary>
        /// Here we build Regex to recognize the instructions
        /// </summary>
        protected override void BuildRegex()
        {
            // The one to three digit group holds the instruction's index, so IF7 and IF127 fit
            // while a bare IF does not.
            this.AddPart(OnlyOneOperator, @"IF([0-9]{1,3})", false);
            this.MemorizeRegex();

            this.AddPart(OnlyOneOperator, @"THEN([0-9]{1,3})", false);
            this.MemorizeRegex();

            this.AddPart(OnlyOneOperator, @"ELSE([0-9]{1,3})", false);
            this.MemorizeRegex();

            this.AddPart(OnlyOneOperator, @"ENDIF([0-9]{1,3})", false);
            this.MemorizeRegex();

            // FOR takes five arguments in fixed order: a %MW word, a word or signed integer, a
            // comparison operator, and two more words or signed integers. For example,
            // FOR3(%MW10,0,<,10,1) follows this sequence.
            this.AddPart(UnaryOperator, @"FOR([0-9]{1,3})", false);
            this.AddOpenParenthesis();
            this.AddPart(Operand + "1", @"%MW\d+", false);
            this.AddComma(2);
            this.AddPart(Operand + "2", @"(%MW\d+)|(-?\d+)", false);
            this.AddComma(3);
            this.AddPart(Operator1, @"(>|>=|<|<=|=|<>)", false);
            this.AddComma(4);
            this.AddPart(Operand + "3", @"(%MW\d+)|(-?\d+)", false);
            this.AddComma(5);
            this.AddPart(Operand + "4", @"(%MW\d+)|(-?\d+)", false);
            this.AddCloseParenthesisFor();
            this.MemorizeRegex();

            this.AddPart(OnlyOneOperator, @"ENDFOR\d+", false);
            this.MemorizeRegex();
        }

        /// <summary>
        /// Operator entities creation.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // Entities cover indices 0 through 127 at six per index, giving 768 in total. FOR is
            // the only keyword created with false as the second argument.
            for (int cpt = 0; cpt < 128; ++cpt)
            {
                this.OperatorEntities.Add(new BasicOperatorEntity(string.Format("IF{0}", cpt), true));
                this.OperatorEntities.Add(new BasicOperatorEntity(string.Format("THEN{0}", cpt), true));
                this.OperatorEntities.Add(new BasicOperatorEntity(string.Format("ELSE{0}", cpt), true));
                this.OperatorEntities.Add(new BasicOperatorEntity(string.Format("ENDIF{0}", cpt), true));
                this.OperatorEntities.Add(new BasicOperatorEntity(string.Format("FOR{0}", cpt), false));
                this.OperatorEntities.Add(new BasicOperatorEntity(string.Format("ENDFOR{0}", cpt), true));
            }
        }
    }
}
