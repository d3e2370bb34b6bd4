/*
 * Defines the Prism event raised when a translation row is deleted; its arguments carry only the
 * deleted row's mnemonic, set once in the constructor.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events
{
    public class TranslationItemViewModelValueDeleted : CompositePresentationEvent<TranslationItemViewModelValueDeletedEventArgs>
    {
    }

    public class TranslationItemViewModelValueDeletedEventArgs : EventArgs
    {
        public TranslationItemViewModelValueDeletedEventArgs(string mnemonic)
        {
            DeletedMnemonic = mnemonic;
        }

        public string DeletedMnemonic { get; private set; }
    }
}
