/*
 * Pairs a Prism composite presentation event with its payload, which wraps one
 * UserLabelLanguageViewModel. The constructor rejects null, so subscribers can read
 * LanguageActivated without checking it, and the private setter keeps it fixed after construction.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events
{
    public class UserLabelLanguageActivated : CompositePresentationEvent<UserLabelLanguageActivatedEventArgs> { }

    public class UserLabelLanguageActivatedEventArgs : EventArgs
    {
        public UserLabelLanguageActivatedEventArgs(UserLabelLanguageViewModel languageActivated)
        {
            if (languageActivated == null)
            {
                throw new ArgumentNullException("languageActivated");
            }
            LanguageActivated = languageActivated;
        }
        public UserLabelLanguageViewModel LanguageActivated { get; private set; }
    }
}
