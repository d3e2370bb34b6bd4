namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using System.Collections.Generic;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

    public partial class ProgramWorkspaceController
    {
        /// <summary>
        /// Pastes an IL/Ladder pou into the list its kind belongs to (user function block, user function,
        /// event, fast task, free or Mast), at the given index (-1: at the end).
        /// </summary>
        /// <param name="pastedPou">The pasted pou.</param>
        /// <param name="udfsToBeCreated">Names of the user functions the pasted user function block creates.</param>
        /// <param name="index">The index.</param>
        /// <returns>The pou added to the project.</returns>
        public T PasteIlLadderPou<T>(T pastedPou, IEnumerable<string> udfsToBeCreated, int index = -1) where T : IlLadderPou
        {
            // As for pasted grafcet steps, the ladder takes the user's column count, widened to hold
            // the widest pasted element.
            pastedPou.UpdateRungIndexes();
            pastedPou.ColumnCount = UserDataHelper.RetrieveLadderColumnCount();
            UpdateIlLadderPouMaxColumn(pastedPou, FindIlLadderPouMaxColumn(pastedPou));

            IlLadderPou pou = pastedPou;
            if (pou is UserFunctionBlockPou)
            {
                return AddUserFunctionBlockPou((UserFunctionBlockPou)pou, pou.LanguageType, udfsToBeCreated, index) as T;
            }
            if (pou is UserFunctionPou)
            {
                return AddUserFunctionPou((UserFunctionPou)pou, pou.LanguageType, index) as T;
            }
            if (pou is EventPou)
            {
                return AddEventPou((EventPou)pou, pou.LanguageType, ((EventPou)pou).LinkedEvent) as T;
            }
            if (pou is PeriodicPou)
            {
                return AddFastPou((PeriodicPou)pou, pou.LanguageType) as T;
            }
            if (pou is FreePou)
            {
                return AddFreePou((FreePou)pou, pou.LanguageType, index) as T;
            }
            return AddIlLadderMastPou(pou, pou.LanguageType, index) as T;
        }
    }
}
