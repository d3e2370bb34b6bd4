using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// A classic function block (%TM, %C, %R, %DR …) whose pins are named by address
    /// (e.g. "%TM0.Q").
    /// </summary>
    public interface IOtherFunctionBlock
    {
        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        ProgramElementTypes FunctionBlockType { get; }

        /// <summary>
        /// Gets the addresses of the input pins of this instance.
        /// </summary>
        IList<string> GetFunctionBlockInputs { get; }

        /// <summary>
        /// Gets the addresses of the output pins of this instance.
        /// </summary>
        IList<string> GetFunctionBlockOutputs { get; }

        /// <summary>
        /// Gets the addresses of the outputs a program may read to configure an element.
        /// </summary>
        IList<string> GetFunctionBlockReadableOutputs { get; }

        /// <summary>
        /// Gets the addresses of the word and double word extensions of this instance.
        /// </summary>
        IList<string> GetFunctionBlockExtensions { get; }
    }
}
