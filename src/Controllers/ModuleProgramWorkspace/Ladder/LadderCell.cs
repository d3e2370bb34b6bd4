/*
 * Serializable record of one ladder grid position. It holds the row and column, the program
 * element placed there and its Connections flags, all freely settable.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder
{
    using System;

    using Entities.Program;
    using Entities.Program.Pou.IlLadder.LadderProgram;

    [Serializable]
    public class LadderCell
    {
        public ILadderProgramElement LadderProgramElement { get; set; }
        public int Row { get; set; }
        public int Column { get; set; }
        public Connections Connection { get; set; }
    }
}
