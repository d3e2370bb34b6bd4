using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// A configurable parameter of a function block.
    /// </summary>
    public interface IFunctionBlockParameterElement : IFunctionBlockElement
    {
        /// <summary>
        /// Gets the type the parameter is compiled as.
        /// </summary>
        TypeClass CompiledType { get; }

        /// <summary>
        /// Gets whether the value must lie between <see cref="MinValue"/> and <see cref="MaxValue"/>.
        /// </summary>
        bool IsRange { get; }

        /// <summary>
        /// Gets the lowest value allowed when <see cref="IsRange"/> is set.
        /// </summary>
        object MinValue { get; }

        /// <summary>
        /// Gets the highest value allowed when <see cref="IsRange"/> is set.
        /// </summary>
        object MaxValue { get; }

        /// <summary>
        /// Gets whether the value is one of the members of an enumeration.
        /// </summary>
        bool IsEnumeration { get; }

        /// <summary>
        /// Gets or sets the configured value.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Gets the name of the property raised when the value changes.
        /// </summary>
        string ValuePropertyName { get; }

        /// <summary>
        /// Gets the access a program has to the parameter offline.
        /// </summary>
        AccessRight OfflineAccessRight { get; }

        /// <summary>
        /// Checks a value for the parameter of the given block; the errors name what is wrong.
        /// </summary>
        bool IsValueValid(IFunctionBlock functionBlock, object value, out List<string> errors, bool isFromProgram);
    }
}
