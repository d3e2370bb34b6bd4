using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels
{
    /// <summary>
    /// The user labels of the display, reached by mnemonic.
    /// </summary>
    [Serializable]
    public class UserLabelTranslationCollection : ObservableCollection<UserLabelTranslation>
    {
        /// <summary>
        /// Adds a new label with the given mnemonic and returns it.
        /// </summary>
        public UserLabelTranslation Add(string mnemonic)
        {
            var translation = new UserLabelTranslation(mnemonic);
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
