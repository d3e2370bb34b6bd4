/*
 * Defines the Prism event raised when a translation row changes, and its arguments, which describe
 * one of two exclusive kinds of change: a mnemonic rename, or new translation text for one
 * language under a mnemonic.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using Microsoft.Practices.Prism.Events;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events
{
    /// <summary>
    /// An event used to notify of changes in the UserLabelsTransations (ModifiableConfigurationRow)
    /// </summary>
    public class TranslationItemViewModelValueChanged : CompositePresentationEvent<TranslationItemViewModelValueChangedEventArgs>
    {
    }
    
    /// <summary>
    /// The arguments of the TranslationItemViewModelValueChanged event
    /// </summary>
    public class TranslationItemViewModelValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Rename form: Code keeps its default value and both translation properties stay null.
        /// </summary>
        public TranslationItemViewModelValueChangedEventArgs(string oldMnemonic, string newMnemonic)
        {
            MnemonicOld = oldMnemonic;
            MnemonicNew = newMnemonic;
            IsChangingMnemonic = true;
            IsChangingValue = false;
        }

        /// <summary>
        /// Value form: MnemonicOld stays null and MnemonicNew holds the unchanged mnemonic that the
        /// translation belongs to.
        /// </summary>
        public TranslationItemViewModelValueChangedEventArgs(string mnemonic, UserLabelLanguageCode code, string oldTranslation, string newTranslation)
        {
            MnemonicNew = mnemonic;
            Code = code;
            TranslationOld = oldTranslation;
            TranslationNew = newTranslation;
            IsChangingMnemonic = false;
            IsChangingValue = true;
        }

        public UserLabelLanguageCode Code { get; private set; }
        public string MnemonicOld { get; private set; }
        public string MnemonicNew { get; private set; }
        public string TranslationOld { get; private set; }
        public string TranslationNew { get; private set; }
        /// <summary>
        /// Exactly one of these two flags is true, fixed by whichever constructor built the
        /// instance, so subscribers can branch on it.
        /// </summary>
        public bool IsChangingMnemonic { get; private set; }
        public bool IsChangingValue { get; private set; }
    }
}
