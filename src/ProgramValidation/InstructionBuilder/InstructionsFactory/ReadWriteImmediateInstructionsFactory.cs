using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Building and management of the instructions "READ_IMM" and "WRITE_IMM", allowing immediate reading or writing
    /// </summary>
    public sealed class ReadWriteImmediateInstructionsFactory : InstructionsBaseFactory
    {
        #region Constructor

        public ReadWriteImmediateInstructionsFactory()
        {
            this.InvalidateAll();
        }

        #endregion

        /// <summary>
        /// Here we build Regex to recognize the instructions. All is not build yet, parameters should be build dynamically in the Build method.
        /// There is an area in regex for each object type managed (Word, DoubleWord etc).
        /// </summary>
        protected override void BuildRegex()
        {
            //Word instruction case
            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();
            // Both instruction names share a single pattern, and the object type is not part of
            // the match.
            this.AddPart(Operator1, @"READ_IMM|WRITE_IMM", false);
            this.AddOpenParenthesis();

                //Parameter 2
                this.AddPart(Operand2, @"%HSC(\d+)\.(V|VD|P|PD)", false);

            this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();
        }

        /// <summary>
        /// Operator entities creation.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // The names registered here are READ_IMM_IN and WRITE_IMM_OUT, which differ from the
            // READ_IMM and WRITE_IMM text that the pattern matches.
            this.OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.ReadDigitalInput, "READ_IMM_IN", BaseOperatorType.FunctionWithParenthesis, 1));
            this.OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.WriteDigitalOutput, "WRITE_IMM_OUT", BaseOperatorType.FunctionWithParenthesis, 1));
        }
    }
}
