/*
 * Holds a label key for a display and turns it into shown text, saved models and validation
 * errors. A key is treated as a user label when the user label manager has a translation item for
 * it, and as a standard label otherwise. User labels are saved with the "C#" prefix and standard
 * labels with "X#"; LoadFromModel strips either prefix again. Valid checks each of the eight
 * user-label translations against a validation context, which must be set through
 * SetLabelValidationContext first.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Display;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class LabelTextViewModel : DisplayDataObjectViewModel
    {
        /// <summary>
        /// Passed unchanged to UserLabelValidation.ValidateTranslation. It stays null until
        /// SetLabelValidationContext is called.
        /// </summary>
        private UserLabelValidationContext _context;

        /// <summary>
        /// Both prefixes are added by SaveToModel and removed by LoadFromModel, so the Label
        /// property itself holds the bare key.
        /// </summary>
        internal static readonly string LabelPrefix = "X#";
        internal static readonly string UserLabelPrefix = "C#";

        private TextProperty _label;

        #region Property

        public static string LabelPropertyName
        {
            get
            {
                return "Label";
            }
        }

        #endregion Property

        #region Ctor

        public LabelTextViewModel()
            : this("")
        { }

        public LabelTextViewModel(string label)
        {
            _label = new TextProperty(LabelPropertyName);
            _label.Value = label;
            AddAbstractProperty(_label);
        }

        public LabelTextViewModel(LabelTextViewModel obj)
        {
            _label = new TextProperty(obj._label);
            AddAbstractProperty(_label);
        }

        #endregion Ctor

        public string Label
        {
            get { return _label.Value; }
            set
            {
                _label.Value = value;
            }
        }

        public override string DisplayedText
        {
            get
            {
                // An empty or null key shows nothing instead of "Lbl_".
                if (string.IsNullOrEmpty(Label))
                {
                    return string.Empty;
                }

                try
                {
                    // A user label shows its translation in the selected resolve language, or
                    // "Lbl_" plus the key when no language is selected. A standard label shows its
                    // resource string. A missing resource, or any exception during lookup, falls
                    // through to "Lbl_" plus the key. For example, an unknown key "Speed" shows as
                    // "Lbl_Speed".
                    var translationItem = UserLabelManagerViewModel.Instance.FindTranslationItemFromKey(this.Label);
                    if (translationItem != null)
                    {
                        // Labels starting with C# are user labels
                        var resolveLang = UserLabelManagerViewModel.Instance.SelectedResolveLanguage;
                        return (resolveLang == null) ? string.Format("Lbl_{0}", this.Label) :
                                                       string.Format("{0}", translationItem[resolveLang.Code]);
                    }
                    else
                    {
                        // Labels starting with X# are standard labels coded the standard way
                        var resultStd = LocalizedDisplayLabel.ResourceManager.GetString(Label);
                        if (!string.IsNullOrEmpty(resultStd))
                        {
                            return resultStd;
                        }
                    }
                }
                catch
                {
                    // do nothing
                }

                return string.Format("Lbl_{0}", Label);
            }
        }

        /// <summary>
        /// Override from base class
        /// </summary>
        public override ContentType TypeContent
        {
            get { return ContentType.Label; }
        }

        public override IDataObject SaveToModel()
        {
            // An empty label saves no data object at all, so callers can receive null here.
            if (string.IsNullOrEmpty(this.Label))
                return null;

            var translationItem = UserLabelManagerViewModel.Instance.FindTranslationItemFromKey(this.Label);
            // The prefix depends on whether the key is currently known as a user label. For
            // example, "Speed" saves as "C#Speed" when a translation item exists and as "X#Speed"
            // otherwise.
            bool isUseTranslationItem = (translationItem != null);
            var dataObject = isUseTranslationItem ? new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Label()
            {
                Name = UserLabelPrefix + this.Label
            }
                : new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Label()
            {
                Name = LabelPrefix + Label,
            };

            return dataObject;
        }

        public override void CopyValue(DisplayDataObjectViewModel value)
        {
            LabelTextViewModel pValue = value as LabelTextViewModel;
            if (pValue != null)
            {
                this.Label = pValue.Label;
                this.OnDisplayedTextChanged();
            }
        }

        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Label kpLabel = kpDataObject as JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Label;
            if (kpLabel == null)
                return;

            this.Label = kpLabel.Name;
            // "X#" is tested before "C#", and only one prefix is removed. A name with neither
            // prefix is kept unchanged, so "X#Speed" and "C#Speed" both load as "Speed".
            if (this.Label.StartsWith(LabelPrefix))
            {
                this.Label = this.Label.Substring(LabelPrefix.Length);
            }
            else
                if (this.Label.StartsWith(UserLabelPrefix))
                {
                    this.Label = this.Label.Substring(UserLabelPrefix.Length);
                }

        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new LabelTextViewModel(this);
        }

        public override void Valid()
        {
            base.Valid();

            // Standard labels are not checked here. Only keys with a translation item have their
            // translations validated, one language at a time.
            var translationItem = UserLabelManagerViewModel.Instance.FindTranslationItemFromKey(this.Label);
            if (translationItem != null)
            {
                ValidateTranslation(translationItem, UserLabelLanguageCode.eng);
                ValidateTranslation(translationItem, UserLabelLanguageCode.rus);
                ValidateTranslation(translationItem, UserLabelLanguageCode.deu);
                ValidateTranslation(translationItem, UserLabelLanguageCode.fra);
                ValidateTranslation(translationItem, UserLabelLanguageCode.ita);
                ValidateTranslation(translationItem, UserLabelLanguageCode.esp);
                ValidateTranslation(translationItem, UserLabelLanguageCode.chn);
                ValidateTranslation(translationItem, UserLabelLanguageCode.prt);
            }
        }

        private void ValidateTranslation(TranslationItemViewModel translationItem, UserLabelLanguageCode code)
        {
            // A missing translation for a language is skipped instead of reported.
            string translation = translationItem[code];
            if (translation == null)
                return;

            if (!UserLabelValidation.ValidateTranslation(_context, translation))
            {
                // The message names the mnemonic, the language code and that code's StringEnum
                // string value, so each failing language gets its own error.
                AddError(string.Format("ToResx-Invalid length for {0} in {1}({2})", translationItem.MnemonicValue, code, StringEnum.GetStringValue(code)));
            }
        }

        public void SetLabelValidationContext(UserLabelValidationContext context)
        {
            this._context = context;
        }
    }
}
