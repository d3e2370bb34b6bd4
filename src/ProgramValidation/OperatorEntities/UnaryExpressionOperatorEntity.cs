using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities
{
    /// <summary>
    /// Class definition for unary expression operators
    /// </summary>
    public class UnaryExpressionOperatorEntity : BaseOperatorEntity
    {
        #region Properties

        /// <summary>
        /// Gets the unary expression operator.
        /// </summary>
        public UnaryExpressionOperator UnaryExpressionOperator { get; private set; }

        /// <summary>
        /// Gets the user function pou.
        /// </summary>
        public UserFunctionPou UserFunctionPou { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UnaryExpressionOperatorEntity" /> class.
        /// </summary>
        /// <param name="unaryExpressionOperator">The unary expression operator.</param>
        /// <param name="name">The name.</param>
        /// <param name="baseOperatorType">Type of the base operator.</param>
        /// <param name="argumentCount">The argument count.</param>
        public UnaryExpressionOperatorEntity(UnaryExpressionOperator unaryExpressionOperator, string name, BaseOperatorType baseOperatorType, int argumentCount) : base(name, baseOperatorType, argumentCount)
        {
            this.UnaryExpressionOperator = unaryExpressionOperator;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnaryExpressionOperatorEntity" /> class.
        /// </summary>
        /// <param name="unaryExpressionOperator">The unary expression operator.</param>
        /// <param name="userFunctionPou">The user function pou.</param>
        /// <param name="baseOperatorType">Type of the base operator.</param>
        /// <param name="argumentCount">The argument count.</param>
        public UnaryExpressionOperatorEntity(UnaryExpressionOperator unaryExpressionOperator, UserFunctionPou userFunctionPou, BaseOperatorType baseOperatorType, int argumentCount) : base(((ProgramOrganizationUnits)userFunctionPou).Name, baseOperatorType, argumentCount)
        {
            this.UnaryExpressionOperator = unaryExpressionOperator;
            this.UserFunctionPou = userFunctionPou;
        }
        #endregion
    }
}
