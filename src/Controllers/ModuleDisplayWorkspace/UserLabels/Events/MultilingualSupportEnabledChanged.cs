/*
 * Defines a Prism event whose argument object reports whether multilingual support for display
 * user labels has just been turned on or off.
 */
using Microsoft.Practices.Prism.Events;
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events
{
    public class MultilingualSupportEnabledChanged : CompositePresentationEvent<MultilingualSupportEnabledChangedEventArgs> { }

    public class MultilingualSupportEnabledChangedEventArgs : EventArgs
    {
        public MultilingualSupportEnabledChangedEventArgs(bool isEnabled)
        {
            MultilingualSupportEnabled = isEnabled;
        }

        public bool MultilingualSupportEnabled { get; private set; }
    }
}
