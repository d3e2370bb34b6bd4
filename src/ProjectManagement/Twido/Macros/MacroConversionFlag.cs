/*
 * Flags enum where Com, Drive and Canopen each own one bit, so they combine with the | operator;
 * None is 0 and All is the union, 7.
 */
using System;
using System.Linq.Expressions;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros
{    
    [Flags]
    public enum MacroConversionFlag
    {
        None=0,
        Com=1,
        Drive=2,
        Canopen=4,
        All=Com|Drive|Canopen
    }
}
