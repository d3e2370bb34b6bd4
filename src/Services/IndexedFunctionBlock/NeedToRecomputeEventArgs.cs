/*
 * Carries the signed change of the last user-logic index passed to NeedToRecompute handlers.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock
{
    public class NeedToRecomputeEventArgs : EventArgs
    {
        public int Changed { get; private set; }

        public NeedToRecomputeEventArgs(int changed)
        {
            Changed = changed;
        }
    }
}
