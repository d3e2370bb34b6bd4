/*
 * Event data that carries one LadderCell. The cell is set once through the constructor and exposed
 * read-only, so handlers see the cell's position and element.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.Events
{
    using System;

    public class LadderCellEventArgs : EventArgs
    {
        private readonly LadderCell ladderCell;

        public LadderCellEventArgs(LadderCell ladderCell)
        {
            this.ladderCell = ladderCell;
        }

        public LadderCell LadderCell
        {
            get { return this.ladderCell; }
        }
    }
}
