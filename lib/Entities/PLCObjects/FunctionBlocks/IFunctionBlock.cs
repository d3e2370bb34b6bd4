using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// A function block described by its elements (PTO, drive, communication, clock, data logging blocks).
    /// </summary>
    public interface IFunctionBlock
    {
        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        ProgramElementTypes ProgramElementType { get; }

        /// <summary>
        /// Gets the identifier of the block type (e.g. "MC_Power_PTO").
        /// </summary>
        string FbTypeId { get; }

        /// <summary>
        /// Gets the address prefix of the block type without the percent sign (e.g. "MC_Power_PTO").
        /// </summary>
        string AddressId { get; }

        /// <summary>
        /// Gets the address prefix of the block type (e.g. "%MC_Power_PTO").
        /// </summary>
        string BaseAddress { get; }

        /// <summary>
        /// Gets the address of the block instance.
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Gets the index of the block instance.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Gets the configurable parameters.
        /// </summary>
        IList<IFunctionBlockElement> Parameters { get; }

        /// <summary>
        /// Gets the input pins.
        /// </summary>
        IList<IFunctionBlockElement> Inputs { get; }

        /// <summary>
        /// Gets the output pins.
        /// </summary>
        IList<IFunctionBlockElement> Outputs { get; }

        /// <summary>
        /// Gets inputs, outputs and parameters.
        /// </summary>
        IList<IFunctionBlockElement> AllElements { get; }

        /// <summary>
        /// Gets the name of the block type in the user's language.
        /// </summary>
        string GetLocalizedName();

        /// <summary>
        /// Gets the parameter whose value is raised under the given property name, or null.
        /// </summary>
        IFunctionBlockParameterElement GetParameterByValuePropertyName(string valuePropertyName);
    }
}
