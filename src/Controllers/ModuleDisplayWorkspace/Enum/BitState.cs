/*
 * Off and on states of a bit, numbered zero and one.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum
{
    public enum BitState
    {
        BIT_OFF = 0,
        BIT_ON = 1,
    }
}
