/*
 * Numbers the function keys F1–F2 and R1–R4 from zero, F keys first.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum
{
    public enum ButtonId
    {
        F1 = 0,
        F2 = 1,
        R1 = 2,
        R2 = 3,
        R3 = 4,
        R4 = 5,
    }
}
