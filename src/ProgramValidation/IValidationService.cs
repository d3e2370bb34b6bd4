namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    using System;
    using System.Collections.Generic;

    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

    /// <summary>
    /// Validation service.
    /// </summary>
    public interface IValidationService
    {
        /// <summary>
        /// Check if input string is a valid symbol (or identifier)
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        bool IsValidSymbol(string symbol);

        /// <summary>
        /// Validates a comparison expression.
        /// </summary>
        /// <param name="expression">Comparison expression.</param>
        /// <param name="useSymbols">Indicates if the expression use symbols or descriptors.</param>
        /// <returns>True if the comparison expression is valid.</returns>
        bool IsValidComparison(string expression, bool useSymbols = false);

        /// <summary>
        /// Validates a operation expression.
        /// </summary>
        /// <param name="expression">Operation expression.</param>
        /// <param name="useSymbols">Indicates if the expression use symbols or descriptors.</param>
        /// <returns>True if the operation expression is valid.</returns>
        bool IsValidOperation(string expression, bool useSymbols = false);

        /// <summary>
        /// Validates a comparison expression.
        /// </summary>
        /// <param name="expression">Comparison expression.</param>
        /// <param name="useSymbols">Indicates if the expression use symbols or descriptors.</param>
        /// <returns>Validation state.</returns>
        string ValidateComparison(string expression, bool useSymbols = false);

        /// <summary>
        /// Validates a operation expression.
        /// </summary>
        /// <param name="expression">Operation expression.</param>
        /// <param name="useSymbols">Indicates if the expression use symbols or descriptors.</param>
        /// <returns>Validation state.</returns>
        string ValidateOperation(string expression, bool useSymbols = false);

        /// <summary>
        /// Returns the symbol of a descriptor.
        /// </summary>
        /// <param name="descriptor">Descriptor name.</param>
        /// <returns>Symbol name.</returns>
        string GetSymbol(string descriptor);

        /// <summary>
        /// Returns the descriptor of a symbol.
        /// </summary>
        /// <param name="symbol">Symbol name.</param>
        /// <returns>Descriptor name.</returns>
        string GetDescriptor(string symbol);

        /// <summary>
        /// Returns the BasePlcObject of a descriptor.
        /// </summary>
        /// <param name="descriptor">Descriptor name.</param>
        /// <returns>BasePlcObject.</returns>
        BasePlcObject GetPlcObject(string descriptor);

        /// <summary>
        /// Validates a comparison expression.
        /// </summary>
        /// <param name="comparisonExpression">Comparison Expression.</param>
        /// <returns>errorRules list.</returns>
        List<RuleResult> ValidateComparisonExpression(BinaryInstruction comparisonExpression);

        /// <summary>
        /// Validates a operation expression.
        /// </summary>
        /// <param name="operationExpression">Operation Expression.</param>
        /// <returns>errorRules list.</returns>
        List<RuleResult> ValidateOperationExpression(BinaryInstruction operationExpression);

        /// <summary>
        /// Gets the first label index no rung uses, for a grafcet transition.
        /// </summary>
        /// <returns>The label index.</returns>
        int GetFirstAvailableLabelIndexForGrafcet();
    }
}
