/*
 * Lists validation kinds as bit flags that can be combined; All is its own bit (16), not the union
 * of the others.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.Program
{
    [Flags]
    public enum ValidationTypes
    {
        None = 0,
        Symbol = 1,
        Descriptor = 2,
        LabelOrSubroutine = 4,
        Events = 8,
        All = 16,
        PouAndRung = 32
    }
}
