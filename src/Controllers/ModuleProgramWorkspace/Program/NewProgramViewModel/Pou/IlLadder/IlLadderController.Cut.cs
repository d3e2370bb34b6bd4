/*
 * Handles cut for the same unit. Unlike copy, IL instructions are tried before ladder elements. A
 * ladder cut goes through CutSelectedLadderItems, which copies and then deletes the selection. An
 * instruction cut is delegated to the current rung's cut command, and the caret is then placed
 * back where the cut began.
 */
using System.Linq;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder
{
    public partial class IlLadderController
    {
        public override void Cut()
        {
            if (CanCut(CopyType.CopyInstructions))
            {
                int instructionLineIndex = SelectedRung.SelectedInstructions.OrderBy(o => o.SerialNumber).First().SerialNumber;
                SelectedRung.CutCommand.Execute(null);
                SelectedRung.SetFocusInInstructionLine(instructionLineIndex);
            }
            else if (CanCut(CopyType.CopyLadderElements))
            {
                CutSelectedLadderItems();
            }
        }

        public override bool CanCut()
        {
            return IsActive && !CurrentProject.IsPasswordLocked && (CanCut(CopyType.CopyLadderElements) || CanCut(CopyType.CopyInstructions));
        }

        /// <summary>
        /// Check if the selected item can be cut or not
        /// </summary>
        /// <param name="type">the type of selected item</param>
        /// <returns>true if the selected item can be cut, false otherwise</returns>
        private bool CanCut(CopyType type)
        {
            bool answer = false;
            switch (type)
            {
                case CopyType.CopyInstructions:
                    // A null current rung simply makes instruction cut unavailable.
                    answer = SelectedRung != null && SelectedRung.CutCommand.CanExecute(null);
                    break;
                case CopyType.CopyLadderElements:
                    // The ladder and rung cases reuse the copy predicates, so cutting is allowed
                    // exactly when copying the same selection is allowed.
                    answer = CanCopyCutSelectedLadderItems();
                    break;
                case CopyType.CopyRung:
                    answer = CopySelectedRungsCommandCanExecute();
                    break;
            }
            return answer;
        }
    }
}
