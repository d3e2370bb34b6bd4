/*
 * Holds the ladder program element currently chosen as the editing tool, shared by all code
 * through one static property.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public static class ProgramEditorContext
    {
        public static ILadderProgramElement SelectedTool
        {
            get;
            set;
        }
    }
}
