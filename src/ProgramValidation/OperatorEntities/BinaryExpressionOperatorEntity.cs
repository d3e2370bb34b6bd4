using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities
{
    /// <summary>
    /// Defines a BinaryExpressionOperatorEntity
    /// </summary>
    public class BinaryExpressionOperatorEntity : BaseOperatorEntity
    {
        #region Properties

        /// <summary>
        /// Gets the binary expression operator.
        /// </summary>
        public BinaryExpressionOperator BinaryExpressionOperator { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryExpressionOperatorEntity"/> class.
        /// </summary>
        /// <param name="binaryExpressionOperator">The binary expression operator.</param>
        /// <param name="name">The name.</param>
        /// <param name="baseOperatorType">The type of the base operator.</param>
        public BinaryExpressionOperatorEntity(BinaryExpressionOperator binaryExpressionOperator, string name, BaseOperatorType baseOperatorType) : this(binaryExpressionOperator, name, baseOperatorType, -1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryExpressionOperatorEntity"/> class.
        /// </summary>
        /// <param name="binaryExpressionOperator">The binary expression operator.</param>
        /// <param name="name">The name.</param>
        /// <param name="baseOperatorType">Type of the base operator.</param>
        /// <param name="argumentCount">The argument count.</param>
        public BinaryExpressionOperatorEntity(BinaryExpressionOperator binaryExpressionOperator, string name, BaseOperatorType baseOperatorType, int argumentCount) : base(name, baseOperatorType, argumentCount)
        {
            // Set after the base constructor, so the base never sees this value.
            this.BinaryExpressionOperator = binaryExpressionOperator;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryExpressionOperatorEntity"/> class.
        /// </summary>
        /// <param name="binaryExpressionOperator">The binary expression operator.</param>
        /// <param name="name">The name.</param>
        /// <param name="baseOperatorType">Type of the base operator.</param>
        /// <param name="escape">if set to <c>true</c> [escape].</param>
        public BinaryExpressionOperatorEntity(BinaryExpressionOperator binaryExpressionOperator, string name, BaseOperatorType baseOperatorType, bool escape) : base(name, baseOperatorType, -1, escape)
        {
            this.BinaryExpressionOperator = binaryExpressionOperator;
        }

        #endregion
    }
}
