/*
 * Holds the single view model behind the user label manager. It wraps a
 * DisplayUserLabelsConfiguration entity, builds one language view model per entity language plus a
 * translations view model, and exposes the selected, resolved and reference languages to the
 * views. LoadModel must run first. Later calls to Update, or an import, rebuild languages and
 * translations from the same entity while the main configuration's event subscriptions are paused.
 * Language deactivation events clear any selection pointing to that language, and dirty state,
 * validity, save and clean are passed down to every language and to the translations.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Export;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Import;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

#endregion using

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    // http://msdn.microsoft.com/fr-fr/library/ff650316.aspx
    /// <summary>
    /// This class is the viewmodel of the user label manager
    /// </summary>
    public class UserLabelManagerViewModel : ViewModelBase, IDirtyViewModel
    {
        #region fields

        /// <summary>
        /// Lock object used only while the singleton is first created in Instance.
        /// </summary>
        private static readonly object SyncRoot = new object();
        private static UserLabelManagerViewModel _instance;
        private ICommand _autoApplyCommand;
        /// <summary>
        /// The entity this view model was loaded from. It is handed as-is to the exporters and
        /// importers, so an import writes into this same object before Update reloads from it.
        /// </summary>
        private DisplayUserLabelsConfiguration _userLabelsModel;
        private UserLabelMainConfigurationViewModel _mainConfiguration;
        private SpecificLanguageUserLabelsConfViewModel _specificLanguageConfiguration;
        private UserLabelLanguageViewModel _selectedLanguage;

        private UserLabelLanguageViewModel _selectedResolvedLanguage;
        private UserLabelLanguageViewModel _selectedReferenceLanguage;
        #endregion fields

        #region constants

        public const string SelectedLanguagePropertyName = "SelectedLanguage";

        #endregion constants

        #region constructor
        private UserLabelManagerViewModel()
        {
            // Both collections exist from construction, so DeepDirty, IsValid and the language
            // lookups work on empty data before LoadModel is called.
            Languages = new ObservableDictionary<UserLabelLanguageCode, UserLabelLanguageViewModel>();
            TranslationsViewModel = new TranslationsViewModel();
            
            // Subscribing here means the service locator and its event aggregator must be
            // configured before Instance is first read.
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<UserLabelLanguageDeactivated>()
                .Subscribe(OnLanguageDeactivated);

        }


        /// <summary>
        /// Compares by reference against the two stored selections. A match is set to null through
        /// the setter, so bound views receive a PropertyChanged notification.
        /// </summary>
        private void OnLanguageDeactivated(UserLabelLanguageDeactivatedEventArgs e)
        {
            if (e.LanguageDeactivated == SelectedResolvedLanguage)
            {
                SelectedResolvedLanguage = null; 
            }
            if (e.LanguageDeactivated == SelectedReferenceLanguage)
            {
                SelectedReferenceLanguage = null; 
            }
        }


        #endregion constructor

        #region Command

        /// <summary>
        /// Gets the auto apply command.
        /// </summary>
        public ICommand AutoApplyCommand
        {
            get
            {
                // Created lazily on first read. The execute action does nothing; all the work
                // happens in the can-execute check.
                return _autoApplyCommand ??
                       (_autoApplyCommand = new RelayCommand(() => { },
                           AutoApplyCommandCanExecute));
            }
        }

        #endregion Command

        #region properties

        /// <summary>
        /// Gets the instance of the <see cref="UserLabelManagerViewModel"/>
        /// </summary>
        public static UserLabelManagerViewModel Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids taking the lock once the instance
                // exists, and the inner test stops two threads that both passed the outer test
                // from creating two instances.
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new UserLabelManagerViewModel();
                        }
                    }
                }

                return _instance;
            }
        }

        internal DisplayUserLabelsConfiguration UserLabelsEntityObject
        {
            get
            {
                return _userLabelsModel;
            }
        }

        public UserLabelLanguageViewModel SelectedResolvedLanguage
        {
            get
            {
                return _selectedResolvedLanguage;
            }

            set
            {
                // Setting the same reference again returns early, so no duplicate change
                // notification is raised.
                if (_selectedResolvedLanguage == value)
                    return;
                _selectedResolvedLanguage = value;
                OnPropertyChanged("SelectedResolvedLanguage");
            }
        }

        public UserLabelLanguageViewModel SelectedReferenceLanguage
        {
            get
            {
                return _selectedReferenceLanguage;
            }

            set
            {
                if (_selectedReferenceLanguage == value)
                    return;
                _selectedReferenceLanguage = value;
                OnPropertyChanged("SelectedReferenceLanguage");
            }
        }

        /// <summary>
        /// Retrieves mnemonic names of all translations
        /// </summary>
        private String[] MnemonicValues
        {
            // Projects every translation item's mnemonic, including ones that do not follow the
            // default naming pattern; GetUniqueMnemonicName filters them.
            get { return TranslationsViewModel.Items.Select(item => item.MnemonicValue).ToArray(); }
        }

        public UserLabelLanguageViewModel SelectedLanguage
        {
            get { return _selectedLanguage; }

            set
            {
                // Whenever a non-null language is chosen, a fresh language-specific configuration
                // is built. Setting null keeps the previous configuration object in place.
                if (_selectedLanguage == value)
                    return;
                _selectedLanguage = value;
                OnPropertyChanged(SelectedLanguagePropertyName);
                if (_selectedLanguage != null)
                {
                    _specificLanguageConfiguration = new SpecificLanguageUserLabelsConfViewModel(this);
                }
            }
        }

        public UserLabelMainConfigurationViewModel MainConfiguration
        {
            get { return _mainConfiguration; }
        }

        public SpecificLanguageUserLabelsConfViewModel SpecificLanguageConfiguration
        {
            get { return _specificLanguageConfiguration; }
        }

        

		public TranslationsViewModel TranslationsViewModel { get; private set; }

        public UserLabelLanguageViewModel SelectedResolveLanguage
        {
            // Computed on each read from the activated languages, unlike SelectedResolvedLanguage,
            // which is a stored value set during loading and cleared on deactivation. If several
            // are flagged as resolved, the first in dictionary order wins.
            get { return LanguagesActivated.Values.FirstOrDefault(language => language.IsResolvedLanguage); }
        }

        public ObservableDictionary<UserLabelLanguageCode, UserLabelLanguageViewModel> Languages
        {
            get;
            private set;
        }

        public ObservableDictionary<UserLabelLanguageCode, UserLabelLanguageViewModel> LanguagesActivated
        {
            get
            {
                // Builds a new dictionary on every read, so callers get a snapshot. Adding to or
                // removing from it does not change Languages.
                var languagesActivated = new ObservableDictionary<UserLabelLanguageCode, UserLabelLanguageViewModel>();
                foreach (var language in Languages)
                {
                    if (language.Value.IsActivated)
                    {
                        languagesActivated.Add(language.Key, language.Value);
                    }
                }
                return languagesActivated;
            }
        }

        public List<KeyValuePair<string,string>> CurrentLanguagePairs
        {
            get
            {
                // The first pair always has an empty key, standing for no selection, and is the
                // only pair returned when there are no translations.
                var noneChoice = new KeyValuePair<string, string>(string.Empty, LocalizationResources.NoValue);
                var pairs = new List<KeyValuePair<string, string>>(new[] {noneChoice});
                if (TranslationsViewModel.Items == null || TranslationsViewModel.Items.Count == 0)
                {
                    return pairs;
                }
                if (SelectedResolveLanguage != null)
                {
                    UserLabelLanguageCode code = SelectedResolveLanguage.Code;
                    // With a resolved language, the display text puts that language's text before
                    // the mnemonic. For example, an item whose text is "Start" and whose mnemonic
                    // is KS-0001 shows as "Start (KS-0001)". Without one, the mnemonic alone is
                    // shown.
                    pairs.AddRange(TranslationsViewModel.Items.Select(item => new KeyValuePair<string, string>(item.MnemonicValue, String.Format("{0} ({1})", item[code], item.MnemonicValue))));
                    return pairs;
                }
                pairs.AddRange(TranslationsViewModel.Items.Select(item=> new KeyValuePair<string,string>(item.MnemonicValue,item.MnemonicValue)));
                return pairs;
            }
        }
        #endregion properties

        #region MEthods

        /// <summary>
        /// Loads the model.
        /// </summary>
        public void LoadModel(DisplayUserLabelsConfiguration displayUserLabelsConfiguration)
        {
            if(displayUserLabelsConfiguration == null)
            {
                throw new ArgumentNullException("displayUserLabelsConfiguration");
            }
            // Saves entity object
            _userLabelsModel = displayUserLabelsConfiguration;
            
            // Languages and translations are loaded before the main configuration is created with
            // this view model, then its event subscriptions are opened last.
            LoadLanguages();
            LoadTranslations();

           this._mainConfiguration = new UserLabelMainConfigurationViewModel(this);
           _mainConfiguration.SubscribeEvents();

        }

        private void LoadLanguages()
        {
            // Every language from the previous load is announced as deactivated before the list is
            // rebuilt, so listeners can drop the old view models.
            Languages.Values.ToList().ForEach(item => UserLabelMainConfigurationViewModel.OnLanguageDeactivated(item));

        	var languages = new ObservableDictionary<UserLabelLanguageCode,UserLabelLanguageViewModel>();
            UserLabelLanguageViewModel viewModel;

            foreach (UserLabelLanguage language in _userLabelsModel.Languages)
            {
                viewModel = new UserLabelLanguageViewModel(language);
                if (viewModel.IsActivated)
                {
                    // Only languages already activated in the entity are announced as activated.
                    // All languages, active or not, go into the dictionary under their code.
                    UserLabelMainConfigurationViewModel.OnLanguageActivated(viewModel);
                }
                languages.Add(language.Code, viewModel);
            }
            // Replaces the reference rather than refilling the old dictionary; anything still
            // holding the old dictionary keeps the old view models.
            Languages = languages;


            // Reads the freshly built Languages. Both selections are null when no activated
            // language carries the matching flag.
            SelectedResolvedLanguage = SelectedResolveLanguage;

            SelectedReferenceLanguage = LanguagesActivated.Values.FirstOrDefault(language => language.IsReferenceLanguage);

        }


        private void LoadTranslations()
        {
            // Clears existing items first so that reloading replaces translations instead of
            // appending to them.
            TranslationsViewModel.Items.Clear();
            TranslationsViewModel.LoadModel(_userLabelsModel.Translations);
        }

        public TranslationItemViewModel FindTranslationItemFromKey(string key)
        {
            // Returns null when no item has exactly this mnemonic (ordinal, case-sensitive string
            // equality).
            return TranslationsViewModel.Items.FirstOrDefault(item => item.MnemonicValue == key);
        }

        public void Update(DisplayUserLabelsConfiguration displayUserLabelsConfiguration)
        {
            // Before any LoadModel there is no main configuration, so Update behaves like a first
            // load.
            if (_mainConfiguration == null) { LoadModel(displayUserLabelsConfiguration); return; }
            if (_mainConfiguration != null)
            {
                // Keeps the existing main configuration instance but pauses its subscriptions
                // during the reload, then resubscribes once languages and translations are
                // rebuilt.
                _mainConfiguration.UnsubscriveEvents();
            }
            // Saves entity object
            _userLabelsModel = displayUserLabelsConfiguration;
            LoadLanguages();
            LoadTranslations();
            _mainConfiguration.SubscribeEvents();
        }


        #region commands implementation

        private bool AutoApplyCommandCanExecute()
        {
            // Each time the command's can-execute state is queried, pending changes are saved if
            // anything is dirty. Returning false keeps the command permanently disabled.
            if (DeepDirty)
            {
                SaveCurrentViewModel();
            }
            return false;
        }

        #endregion commands implementation

        /// <summary>
        /// Provides a default unique name for a translation item
        /// </summary>
        public string GetUniqueMnemonicName()
        {
            var defaultMnemonicRegex = new Regex("^(KS\\-[0-9]{4})$");
            // Only mnemonics of the form KS- followed by exactly four digits count. Substring(3)
            // drops the prefix, so "KS-0042" yields 42, while "KS-42" or "Motor" are ignored. For
            // example, existing KS-0000, KS-0001 and KS-0003 give KS-0002.
            var mnemonicValuesAsInt = MnemonicValues.Where(item => defaultMnemonicRegex.IsMatch(item)).Select(item => Convert.ToInt32(item.Substring(3)));

            // Candidates are 0..9998, since Enumerable.Range(0, 9999) yields 9999 values. Except
            // skips every number already used by a "KS-nnnn" mnemonic; null when nothing is left.
            int? firstInexistentMnemonic = Enumerable.Range(0, 9999).Except(mnemonicValuesAsInt).Cast<int?>().FirstOrDefault();

            if(!firstInexistentMnemonic.HasValue)
            {
                throw new OverflowException("The maximum number of mnemonics is reached");
            }
            
            // D4 pads the number to four digits, so 7 becomes "KS-0007".
            return string.Format("KS-{0:D4}",firstInexistentMnemonic);
        }

        public void ExportTranslations(ImportExportFormat format, UserLabelLanguageCode[] languageCodes)
        {
            UserLabelsExporter exporter = null;
            switch (format)
            {
                case ImportExportFormat.Xml:
                    exporter = new UserLabelsXmlExporter(_userLabelsModel);
                    break;
                case ImportExportFormat.Xls:
                    exporter = new UserLabelsXlsExporter(_userLabelsModel);
                    break;
            }
            // A format other than Xml or Xls leaves the exporter null, and the call then does
            // nothing.
            if(exporter == null)
            {
                return;
            }
            exporter.Export(languageCodes);
        }

        public void ImportTranslations(ImportExportFormat format, UserLabelLanguageCode[] languageCodes)
        {
            UserLabelsImporter importer = null;
            switch (format)
            {
                case ImportExportFormat.Xml:
                    importer = new UserLabelsXmlImporter(_userLabelsModel);
                    break;
                case ImportExportFormat.Xls:
                    importer = new UserLabelsXlsImporter(_userLabelsModel);
                    break;
            }
            if(importer == null)
            {
                return;
            }
            importer.Import(languageCodes);
            // After importing into the entity, Update rebuilds the language and translation view
            // models so the imported data is shown.
            Update(_userLabelsModel);
        }
        
        #endregion methods

        #region IDirtyViewModel
        public bool DeepDirty
        {
            get
            {
                // True as soon as any language view model or the translations report unsaved
                // changes.
                bool isChildDirty = Languages.Values.Any(item => item.Dirty);
                isChildDirty = isChildDirty || this.TranslationsViewModel.DeepDirty;
                return isChildDirty;
            }
        }

        public bool IsValid
        {
            get
            {
                // All on an empty dictionary is true, so with no languages validity rests on the
                // translations alone.
                bool isChildDirty = Languages.Values.All(item => item.IsValid);
                isChildDirty = isChildDirty && this.TranslationsViewModel.IsValid;
                return isChildDirty;
            }
        }

        public void SaveCurrentViewModel()
        {
            // Copies the values into a list before iterating, so the loop walks a fixed snapshot
            // of the languages.
            Languages.Values.ToList().ForEach(item => item.Save());
            this.TranslationsViewModel.SaveCurrentViewModel();
        }

        public void CleanCurrentViewModel()
        {
            Languages.Values.ToList().ForEach(item => item.Clean());
            this.TranslationsViewModel.CleanCurrentViewModel();
        }

        #endregion IDirtyViewModel

    }
}
