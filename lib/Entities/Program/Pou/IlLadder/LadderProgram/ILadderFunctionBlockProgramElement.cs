using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram
{
    /// <summary>
    /// A kind of function block as the ladder editor places it, with its pins.
    /// </summary>
    public interface ILadderFunctionBlockProgramElement : ILadderProgramElement
    {
        /// <summary>Input pins.</summary>
        IList<string> Inputs { get; }

        /// <summary>Output pins.</summary>
        IList<string> Outputs { get; }
    }
}
