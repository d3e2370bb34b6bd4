using System.Collections.Generic;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Describes base functions for all factories.
    /// </summary>
    public interface IInstructionsBaseFactory
    {
        /// <summary>
        /// Gets the name of the format.
        /// </summary>
        /// <value>
        /// The name of the format.
        /// </value>
        IList<string> FormatName { get; }

        /// <summary>
        /// Gets the operator entities.
        /// </summary>
        /// <value>
        /// The operator entities.
        /// </value>
        List<IBaseOperatorEntity> OperatorEntities { get; }

        /// <summary>
        /// Gets the regex.
        /// </summary>
        /// <returns></returns>
        Regex GetRegex();

        /// <summary>
        /// Gets the symbol regex.
        /// </summary>
        /// <returns></returns>
        Regex GetSymbolRegex();

        /// <summary>
        /// Gets the regex, but ensures not a "whole input", e.g., is part of a larger input
        /// </summary>
        /// <returns></returns>
        Regex GetRegexNotWholeInput();
    }
}
