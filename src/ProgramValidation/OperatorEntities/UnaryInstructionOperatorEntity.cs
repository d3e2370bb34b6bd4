using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities
{
    /// <summary>
    /// Definition of unary instruction operator
    /// </summary>
    public class UnaryInstructionOperatorEntity : BaseOperatorEntity
    {
        #region Properties

        /// <summary>
        /// Gets the unary instruction operator.
        /// </summary>
        public UnaryInstructionOperator UnaryInstructionOperator { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnaryInstructionOperatorEntity" /> class.
        /// </summary>
        /// <param name="unaryInstructionOperator">The unary instruction operator.</param>
        /// <param name="name">The name.</param>
        /// <param name="baseOperatorType">Type of the base operator.</param>
        /// <param name="argument">The argument.</param>
        public UnaryInstructionOperatorEntity(UnaryInstructionOperator unaryInstructionOperator, string name, BaseOperatorType baseOperatorType, int argument) : base(name, baseOperatorType, argument)
        {
            this.UnaryInstructionOperator = unaryInstructionOperator;
        }
        #endregion
    }
}
