using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// Tells that the program's status (errors, warnings) changed.
    /// </summary>
    public class ProgramStatusEventArgs : EventArgs
    {
    }
}
