using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events
{
    /// <summary>
    /// Event arguments of a request to open the ladder toolbar menu of a program.
    /// </summary>
    public class ProgramLadderToolbarEventArgs : EventArgs
    {
    }
}
