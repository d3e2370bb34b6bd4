namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities
{
    /// <summary>
    /// Describes functionality of base operator entity.
    /// </summary>
    public interface IBaseOperatorEntity
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is function operator.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is function operator; otherwise, <c>false</c>.
        /// </value>
        bool IsFunctionOperator { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is single operator.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is single operator; otherwise, <c>false</c>.
        /// </value>
        bool IsSingleOperator { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is not single operator.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is not single operator; otherwise, <c>false</c>.
        /// </value>
        bool IsNotSingleOperator { get; }

        /// <summary>
        /// Gets the type of the base operator.
        /// </summary>
        /// <value>
        /// The type of the base operator.
        /// </value>
        BaseOperatorType BaseOperatorType { get; }

        /// <summary>
        /// Gets the argument count.
        /// </summary>
        /// <value>
        /// The argument count.
        /// </value>
        int ArgumentCount { get; }

        /// <summary>
        /// Gets the string format.
        /// </summary>
        /// <returns></returns>
        string StringFormat();

        /// <summary>
        /// Determines whether this instance has correct format the specified expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="strict">if set to <c>true</c> [strict].</param>
        /// <returns>
        ///   <c>true</c> if this instance has correct format the specified expression; otherwise, <c>false</c>.
        /// </returns>
        bool HasCorrectFormat(string expression, bool strict = true);

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns></returns>
        string[] GetParameters(string expression);
    }
}
