using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Clipboard;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder
{
    public partial class IlLadderController
    {
        public override void Paste()
        {
            // If it is possible to check the possibility to paste on ILRung, it takes precedence
            if (CanPaste(CopyType.CopyInstructions))
            {
                SelectedRung.PasteCommand.Execute(null);
            }
            else if (CanPaste(CopyType.CopyLadderElements))
            {
                PasteLadderItems();
            }
        }

        public override bool CanPaste()
        {
            return IsActive && !CurrentProject.IsPasswordLocked && (CanPaste(CopyType.CopyLadderElements) || CanPaste(CopyType.CopyInstructions));
        }

        /// <summary>
        /// Check if the selected item can be pasted or not
        /// </summary>
        /// <param name="type">the type of selected item</param>
        /// <returns>true if the selected item can be pasted, false otherwise</returns>
        private bool CanPaste(CopyType type)
        {
            bool answer = false;
            switch (type)
            {
                case CopyType.CopyInstructions:
                    answer = SelectedRung != null && SelectedRung.PasteCommand.CanExecute(null);
                    break;
                case CopyType.CopyLadderElements:
                    answer = CanPasteLadderItems();
                    break;
                case CopyType.CopyRung:
                    answer = PasteRungsCommandCanExecute();
                    break;
            }
            return answer;
        }
    }
}
