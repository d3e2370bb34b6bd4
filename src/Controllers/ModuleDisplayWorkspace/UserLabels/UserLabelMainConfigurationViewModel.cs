/*
 * Backs the main user-label configuration view by exposing translations, the activated languages
 * and commands that are created lazily as RelayCommand instances. Once SubscribeEvents has hooked
 * the manager's languages, an IsActivated change becomes a UserLabelLanguageActivated or
 * UserLabelLanguageDeactivated event on the Prism event aggregator, followed by a VisibleLanguages
 * change notification; UnsubscriveEvents detaches the same handler. Two debug-only commands run
 * the keypad UMS generators for labels or fonts and write the resulting bytes to a fixed folder.
 * They are enabled only while a debugger is attached and at least one translation exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using System.Windows.Input;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator.Labels;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator;
using JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator.Fonts;
using System.Diagnostics;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    public class UserLabelMainConfigurationViewModel : UserLabelConfigurationViewModelBase
    {
        public const string VisibleLanguagesPropertyName = "VisibleLanguages";

        private ICommand _addNewTranslationCommand;
        private ICommand _removeSelectedTranslationsCommand;
        private ICommand _generateDefaultLabelsUmsCommand;
        private ICommand _generateDefaultFontsUmsCommand;

        #region Constructor

        public UserLabelMainConfigurationViewModel(UserLabelManagerViewModel userLabelsManager)
            : base(userLabelsManager)
        {
        }

        #endregion

        #region Event methods

        /// <summary>
        /// Reacts only to language senders and only to IsActivated; other property changes, such as
        /// Name, do nothing here. The activation event is published before VisibleLanguages is
        /// raised.
        /// </summary>
        private void OnLanguagePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UserLabelLanguageViewModel language = sender as UserLabelLanguageViewModel;
            if (language == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case UserLabelLanguageViewModel.IsActivatedPropertyName:
                    {
                        if (language.IsActivated)
                        {
                            OnLanguageActivated(language);
                        }
                        else
                        {
                            OnLanguageDeactivated(language);
                        }

                        OnPropertyChangedWithoutDirty(VisibleLanguagesPropertyName);
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Static and internal, so no instance is needed. The aggregator is resolved through
        /// ServiceLocator on every call, so a locator must be configured before any language is
        /// toggled.
        /// </summary>
        internal static void OnLanguageActivated(UserLabelLanguageViewModel languageActivated)
        {
            IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            eventAggregator.GetEvent<UserLabelLanguageActivated>().Publish(new UserLabelLanguageActivatedEventArgs(languageActivated));
        }

        internal static void OnLanguageDeactivated(UserLabelLanguageViewModel languageDeactivated)
        {
            IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            eventAggregator.GetEvent<UserLabelLanguageDeactivated>().Publish(new UserLabelLanguageDeactivatedEventArgs(languageDeactivated));
        }

        #region AddNewTranslationCommand

        private bool AddNewTranslationCommandCanExecute()
        {
            return true;
        }

        private void AddNewTranslationCommandExecute()
        {
            // The mnemonic comes from the manager, not from this view, and the new translation
            // item is created with it.
            string mnemonicName = UserLabelsManager.GetUniqueMnemonicName();

            TranslationsViewModel.AddNewItemWithMnemonic(mnemonicName);
        }

        #endregion

        #region RemoveSelectedTranslationCommand

        private bool RemoveSelectedTranslationsCommandCanExecute()
        {
            // Disabled when the selection is null or empty; the null test comes first, so Any is
            // never called on null.
            return TranslationsViewModel.SelectedItems != null && TranslationsViewModel.SelectedItems.Any();
        }

        private void RemoveSelectedTranslationsCommandExecute()
        {
            TranslationsViewModel.RemoveSelectedItems();
        }

        #endregion

        #region Properties

        public override ICommand AddNewTranslationCommand
        {
            get
            {
                if (_addNewTranslationCommand == null)
                {
                    _addNewTranslationCommand = new RelayCommand(AddNewTranslationCommandExecute, AddNewTranslationCommandCanExecute);
                }

                return _addNewTranslationCommand;
            }
        }

        public override ICommand RemoveSelectedTranslationsCommand
        {
            get
            {
                if (_removeSelectedTranslationsCommand == null)
                {
                    _removeSelectedTranslationsCommand = new RelayCommand(RemoveSelectedTranslationsCommandExecute, RemoveSelectedTranslationsCommandCanExecute);
                }

                return _removeSelectedTranslationsCommand;
            }
        }

        /// <summary>
        /// Builds a new array from the manager's activated languages on each read. The view picks
        /// up changes only when VisibleLanguagesPropertyName is raised, as
        /// OnLanguagePropertyChanged does.
        /// </summary>
        public override UserLabelLanguageViewModel[] VisibleLanguages
        {
            get
            {
                return UserLabelsManager.LanguagesActivated.Values.ToArray();
            }
        }

        public override bool IsMnemonicReadOnly
        {
            get
            {
                // The use can rename the label
                return false;
            }
        }

        #endregion

        #region Overriden Methods
        /// <summary>
        /// Hooks the handler on a snapshot of the languages present at call time; languages added
        /// later are not hooked until this runs again. Each call adds another subscription, so
        /// calls must be balanced with UnsubscriveEvents, or one change would publish its event
        /// several times.
        /// </summary>
        public override void SubscribeEvents()
        {
            UserLabelsManager.Languages.Values.ToList().ForEach(item =>
            {
                item.PropertyChanged += OnLanguagePropertyChanged;
            });
        }

        public override void UnsubscriveEvents()
        {
            // Detaches from the languages present at call time, so it must run before languages
            // are removed from the manager if they are to be unhooked.
            UserLabelsManager.Languages.Values.ToList().ForEach(item =>
            {
                item.PropertyChanged -= OnLanguagePropertyChanged;
            });
        }

        #endregion

        #region GenerateDefaultLabelsUmsCommand

        public ICommand GenerateDefaultLabelsUmsCommand
        {
            get
            {
                if (_generateDefaultLabelsUmsCommand == null)
                {
                    _generateDefaultLabelsUmsCommand = new RelayCommand(GenerateDefaultLabelsUmsCommandExecute, GenerateDefaultLabelsUmsCommandCanExecute);
                }

                return _generateDefaultLabelsUmsCommand;
            }
        }

        /// <summary>
        /// Two gates apply: the command is off unless DebugCommandsVisibility is Visible, and then
        /// it needs at least one translation item in the manager singleton.
        /// </summary>
        private bool GenerateDefaultLabelsUmsCommandCanExecute()
        {
            if (DebugCommandsVisibility != Visibility.Visible)
            {
                return false;
            }

            return UserLabelManagerViewModel.Instance.TranslationsViewModel.Items.Any();
        }

        private void GenerateDefaultLabelsUmsCommandExecute()
        {
            // 1) Generator instance
            IUmsLabelsFileGenerator generator = KeypadUmsFileManager.Instance.CreateLabelsUmsFileGenerator();

            // 2) Initialize
            generator.Initialize(UserLabelManagerViewModel.Instance.UserLabelsEntityObject,
                                 SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration.LabelVersion,
                                 true);
            
            // 3) Generate
            IUmsFileGenerationResult result = generator.Generate(true);
            // A failed result ends the command with no feedback, and no file is created or
            // changed.
            if (!result.IsSucceeded)
            {
                return;
            }

            // 4) Save to file
            string filePath = System.IO.Path.Combine("C:\\Temp\\Display", "DefaultLabels.ums");
            // FileMode.Create truncates an existing file. The folder is not created here, so if it
            // is missing, the FileStream constructor throws.
            using (System.IO.FileStream stream = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                var data = result.GetUmsData();
                stream.Write(data, 0, data.Length);
                stream.Close();
            }
        }

        #endregion

        #region GenerateDefaultFontsUmsCommand

        public ICommand GenerateDefaultFontsUmsCommand
        {
            get
            {
                if (_generateDefaultFontsUmsCommand == null)
                {
                    _generateDefaultFontsUmsCommand = new RelayCommand(GenerateDefaultFontsUmsCommandExecute, GenerateDefaultFontsUmsCommandCanExecute);
                }

                return _generateDefaultFontsUmsCommand;
            }
        }

        private bool GenerateDefaultFontsUmsCommandCanExecute()
        {
            if (DebugCommandsVisibility != Visibility.Visible)
            {
                return false;
            }

            return UserLabelManagerViewModel.Instance.TranslationsViewModel.Items.Any();
        }

        /// <summary>
        /// Follows the same four steps as the labels command, but the generator receives the
        /// distinct, sorted characters used by the translations instead of the labels entity, and
        /// the output goes to DefaultFonts.ums.
        /// </summary>
        private void GenerateDefaultFontsUmsCommandExecute()
        {
            // 1) Generator instance
            IUmsFontsFileGenerator generator = KeypadUmsFileManager.Instance.CreateFontsUmsFileGenerator();

            // 2) Initialize
            generator.Initialize(ExtractCharactersFromLabels(),
                                 SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration.LabelVersion,
                                 true);

            // 3) Generate
            IUmsFileGenerationResult result = generator.Generate(true);
            if (!result.IsSucceeded)
            {
                return;
            }

            // 4) Save to file
            string filePath = System.IO.Path.Combine("C:\\Temp\\Display", "DefaultFonts.ums");
            using (System.IO.FileStream stream = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                var data = result.GetUmsData();
                stream.Write(data, 0, data.Length);
                stream.Close();
            }
        }

        #endregion

        /// <summary>
        /// Read from Debugger.IsAttached at each access, so the value can change during a session;
        /// both debug commands check it in CanExecute.
        /// </summary>
        public Visibility DebugCommandsVisibility
        {
            get
            {
                if (!Debugger.IsAttached)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gathers every character of every translation value across all languages, removes
        /// duplicates after each append so the list stays short, then sorts by char code. For
        /// example, values "OK" and "Oui" give O, K, u, i after deduplication and K, O, i, u after
        /// sorting.
        /// </summary>
        private char[] ExtractCharactersFromLabels()
        {
            List<Char> characters = new List<char>();
            foreach (UserLabelTranslation currentTranslation in UserLabelManagerViewModel.Instance.UserLabelsEntityObject.Translations)
            {
                foreach (UserLabelLanguage language in UserLabelManagerViewModel.Instance.UserLabelsEntityObject.Languages)
                {
                    // AddRange treats the translated string as a sequence of chars; the value is
                    // looked up by the language's code.
                    characters.AddRange(currentTranslation.TranslationValues[language.Code]);

                    // Remove duplicated
                    characters = characters.Distinct().ToList();
                }
            }

            // Sort
            characters.Sort();

            return characters.ToArray();
        }
    }
}
