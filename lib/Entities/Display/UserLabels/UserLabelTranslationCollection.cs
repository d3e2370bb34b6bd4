using System;
using System.Collections.ObjectModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels
{
    /// <summary>
    /// The user labels of the display, reached by mnemonic.
    /// </summary>
    [Serializable]
    public class UserLabelTranslationCollection : ObservableCollection<UserLabelTranslation>
    {
        /// <summary>
        /// Adds a new label with the given mnemonic, with an empty text in every language (so each
        /// language can be edited), and returns it.
        /// </summary>
        public UserLabelTranslation Add(string mnemonic)
        {
            var translation = new UserLabelTranslation(mnemonic);
            foreach (UserLabelLanguageCode code in System.Enum.GetValues(typeof(UserLabelLanguageCode)))
            {
                if (code != UserLabelLanguageCode.Unknown)
                {
                    translation.TranslationValues[code] = string.Empty;
                }
            }
            Add(translation);
            return translation;
        }

        /// <summary>
        /// Removes the label with the given mnemonic; false when there is none.
        /// </summary>
        public bool Remove(string mnemonic)
        {
            UserLabelTranslation translation = this.FirstOrDefault(item => item.Mnemonic != null && item.Mnemonic.Value == mnemonic);
            return translation != null && Remove(translation);
        }
    }
}
