/*
 * Pairs a Prism composite presentation event with its payload, which wraps one
 * UserLabelLanguageViewModel. The constructor rejects null, so a subscriber can read
 * LanguageDeactivated without a null check, and the private setter keeps the value fixed once
 * built.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events
{
    public class UserLabelLanguageDeactivated : CompositePresentationEvent<UserLabelLanguageDeactivatedEventArgs> { }

    public class UserLabelLanguageDeactivatedEventArgs : EventArgs
    {
        public UserLabelLanguageDeactivatedEventArgs(UserLabelLanguageViewModel languageDeactivated)
        {
            if (languageDeactivated == null)
            {
                throw new ArgumentNullException("languageDeactivated");
            }
            LanguageDeactivated = languageDeactivated;
        }
        public UserLabelLanguageViewModel LanguageDeactivated { get; private set; }
    }
}
