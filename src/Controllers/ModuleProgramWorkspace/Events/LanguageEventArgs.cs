namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events
{
    using System;

    /// <summary>
    /// Language event args.
    /// </summary>
    public class LanguageEventArgs : EventArgs
    {
        /// <summary>
        /// The _old language.
        /// </summary>
        private readonly string _oldLanguage;

        /// <summary>
        /// The _new language.
        /// </summary>
        private readonly string _newLanguage;

        /// <summary>
        /// Initializes a new instance of the <see cref="LanguageEventArgs"/> class.
        /// </summary>
        /// <param name="oldLanguage">
        /// The old language.
        /// </param>
        /// <param name="newLanguage">
        /// The new language.
        /// </param>
        public LanguageEventArgs(string oldLanguage, string newLanguage)
        {
            // Either value may be null; neither is checked.
            this._oldLanguage = oldLanguage;
            this._newLanguage = newLanguage;
        }

        /// <summary>
        /// Gets NewLanguage.
        /// </summary>
        public string NewLanguage
        {
            get
            {
                return this._newLanguage;
            }
        }

        /// <summary>
        /// Gets OldLanguage.
        /// </summary>
        public string OldLanguage
        {
            get
            {
                return this._oldLanguage;
            }
        } 
    }
}
