using System;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels
{
    /// <summary>
    /// One language's text of a user label, as written in the project file.
    /// </summary>
    [Serializable]
    public class UserLabelTranslationValue
    {
        /// <summary>
        /// Gets or sets the language.
        /// </summary>
        public UserLabelLanguageCode Code { get; set; }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Value { get; set; }
    }
}
