using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities
{
    /// <summary>
    /// Defines a BinaryInstructionOperatorEntity
    /// </summary>
    public class BinaryInstructionOperatorEntity : BaseOperatorEntity
    {
        #region Properties

        /// <summary>
        /// Gets the binary instruction operator.
        /// </summary>
        public BinaryInstructionOperator BinaryInstructionOperator { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryInstructionOperatorEntity"/> class.
        /// </summary>
        /// <param name="binaryInstructionOperator">The binary instruction operator.</param>
        /// <param name="name">The name.</param>
        /// <param name="baseOperatorType">Type of the base operator.</param>
        public BinaryInstructionOperatorEntity(BinaryInstructionOperator binaryInstructionOperator, string name, BaseOperatorType baseOperatorType) : this(binaryInstructionOperator, name, baseOperatorType, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryInstructionOperatorEntity"/> class.
        /// </summary>
        /// <param name="binaryInstructionOperator">The binary instruction operator.</param>
        /// <param name="name">The name.</param>
        /// <param name="baseOperatorType">Type of the base operator.</param>
        /// <param name="argumentCount">The argument count.</param>
        public BinaryInstructionOperatorEntity(BinaryInstructionOperator binaryInstructionOperator, string name, BaseOperatorType baseOperatorType, int argumentCount) : base(name, baseOperatorType, argumentCount)
        {
            this.BinaryInstructionOperator = binaryInstructionOperator;
        }

        #endregion
    }
}
