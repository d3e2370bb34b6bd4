/*
 * Wraps a single integer word value edited through an IntProperty, shows it in invariant-culture
 * digits and converts it to and from the WordValue model.
 */
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class WordValueViewModel : DisplayDataObjectViewModel
    {
        #region properties

        private IntProperty _int;

        #endregion

        #region ctor

        public WordValueViewModel() : this(0) { }
        public WordValueViewModel(int word)
        {
            // IgnorePropertyChanged is set and the bounds span the full int range; the copy
            // constructor repeats both settings on the cloned property.
            _int = new IntProperty("Word", word) { IgnorePropertyChanged = true };
            _int.Min = int.MinValue;
            _int.Max = int.MaxValue;
            AddAbstractProperty(_int);
        }

        public WordValueViewModel(WordValueViewModel obj)
        {
            _int = new IntProperty(obj._int) { IgnorePropertyChanged = true };
            _int.Min = int.MinValue;
            _int.Max = int.MaxValue;
            AddAbstractProperty(_int);
        }
        #endregion

        #region utils

        public int Word
        {
            set { _int.Value = value; }
            get { return _int.Value; }
        }

        #endregion

        #region AbstractViewModel

        public override string DisplayedText
        {
            // Invariant culture keeps the text independent of the user's locale, e.g. -1234 is
            // shown as "-1234".
            get { return Word.ToString(CultureInfo.InvariantCulture); }
        }

        #endregion

        #region DataObjectViewModel

        public override ContentType TypeContent
        {
            get { return ContentType.Word; }

        }

        public override IDataObject SaveToModel()
        {
            var wordValue = new WordValue
                                {
                                    Value = Word
                                };
            return wordValue;
        }

        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            var wordValue = kpDataObject as WordValue;
            // A model object of another type leaves Word unchanged.
            if (wordValue == null) return;
            Word = wordValue.Value;
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new WordValueViewModel(this);
        }

        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            // Copies only from another WordValueViewModel, then raises the displayed-text change
            // because the text is derived from Word.
            var wordValue = value as WordValueViewModel;
            if (wordValue!=null)
            {
                Word = wordValue.Word;
                OnDisplayedTextChanged();
            }
        }
        #endregion
    }
}
