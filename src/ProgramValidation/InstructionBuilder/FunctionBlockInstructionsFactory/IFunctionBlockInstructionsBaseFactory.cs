using System.Collections.Generic;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    /// <summary>
    /// Describes base function all function blocks factories.
    /// </summary>
    public interface IFunctionBlockInstructionsBaseFactory
    {
        /// <summary>
        /// Gets the type of the program element.
        /// </summary>
        /// <value>
        /// The type of the program element.
        /// </value>
        ProgramElementTypes ProgramElementType { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }
        /// <summary>
        /// Gets the name of the localized type.
        /// </summary>
        /// <value>
        /// The name of the localized type.
        /// </value>
        string LocalizedTypeName { get; }

        /// <summary>
        /// Gets the inputs.
        /// </summary>
        /// <value>
        /// The inputs.
        /// </value>
        IList<string> Inputs { get; }

        /// <summary>
        /// Gets the outputs.
        /// </summary>
        /// <value>
        /// The outputs.
        /// </value>
        IList<string> Outputs { get; }

        /// <summary>
        /// Gets the extensions word.
        /// </summary>
        /// <value>
        /// The extensions word.
        /// </value>
        IList<string> ExtensionsWord { get; }

        /// <summary>
        /// Gets the extensions double word.
        /// </summary>
        /// <value>
        /// The extensions double word.
        /// </value>
        IList<string> ExtensionsDoubleWord { get; }

        /// <summary>
        /// Gets the base address.
        /// </summary>
        /// <value>
        /// The base address.
        /// </value>
        string BaseAddress { get; }

        /// <summary>
        /// Gets the base address suffix.
        /// </summary>
        /// <value>
        /// The base address suffix.
        /// </value>
        string BaseAddressSuffix { get; }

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
        /// Gets the function block input regex.
        /// </summary>
        /// <returns></returns>
        Regex GetFunctionBlockInputRegex();

        /// <summary>
        /// Gets the function block output regex.
        /// </summary>
        /// <returns></returns>
        Regex GetFunctionBlockOutputRegex();
    }
}
