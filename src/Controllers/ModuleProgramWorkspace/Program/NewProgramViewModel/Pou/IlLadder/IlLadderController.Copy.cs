/*
 * Routes copy requests for a program unit whose rungs are edited as ladder or IL. A ladder-element
 * copy fills the clipboard from the selected cells. An instruction copy is handed to the current
 * rung's own copy command. Ladder elements are tried first, so they win when both are possible.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder
{
    public partial class IlLadderController
    {
        public override void Copy()
        {
            // When neither kind of copy is allowed, the call does nothing.
            if (CanCopy(CopyType.CopyLadderElements))
            {
                CopySelectedLadderItems();
            }
            else if (CanCopy(CopyType.CopyInstructions))
            {
                SelectedRung.CopyCommand.Execute(null);
            }
        }

        public override bool CanCopy()
        {
            // IsActive is overridden in this class to return true, so the password lock and the
            // two selection checks decide the result.
            return IsActive && !CurrentProject.IsPasswordLocked && (CanCopy(CopyType.CopyLadderElements) || CanCopy(CopyType.CopyInstructions));
        }

        /// <summary>
        /// Check if the selected item can be copied or not
        /// </summary>
        /// <param name="type">the type of selected item</param>
        /// <returns>true if the selected item can be copied, false otherwise</returns>
        private bool CanCopy(CopyType type)
        {
            bool answer = false;
            switch (type)
            {
                case CopyType.CopyInstructions:
                    // A null current rung makes the instruction path unavailable instead of
                    // failing.
                    answer = SelectedRung != null && SelectedRung.CopyCommand.CanExecute(null);
                    break;
                case CopyType.CopyLadderElements:
                    answer = CanCopyCutSelectedLadderItems();
                    break;
                // Copy() itself never takes the rung case; GetHighestCopyType asks for it.
                case CopyType.CopyRung:
                    answer = CopySelectedRungsCommandCanExecute();
                    break;
            }
            return answer;
        }
    }
}
