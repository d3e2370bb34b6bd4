/*
 * Base view model for user-label configuration views, built on DirtyViewModelBase and bound to a
 * required UserLabelManagerViewModel. It exposes the manager's translations view model and a
 * per-language position map. Subclasses supply the visible languages, mnemonic editability, the
 * add and remove commands, and event subscription.
 */
using System;
using System.Windows.Input;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    public abstract class UserLabelConfigurationViewModelBase : DirtyViewModelBase
    {
        private readonly UserLabelManagerViewModel _userLabelsManager;
        /// <summary>
        /// Maps each language code to a position; it is filled once by the constructor and exposed
        /// through VisiblePositions.
        /// </summary>
        private	 ObservableDictionary<UserLabelLanguageCode,int> _visiblePositions;

        public abstract UserLabelLanguageViewModel[] VisibleLanguages { get; }
        public abstract bool IsMnemonicReadOnly { get; }
        public abstract ICommand AddNewTranslationCommand { get; }
        public abstract ICommand RemoveSelectedTranslationsCommand { get; }
        public abstract void SubscribeEvents();
        public abstract void UnsubscriveEvents();

        #region constructors
        /// <summary>
        /// Throws ArgumentNullException for a null manager, then builds the position map, so both
        /// are set before a subclass constructor body runs.
        /// </summary>
        protected UserLabelConfigurationViewModelBase(UserLabelManagerViewModel userLabelsManager)
        {
            if (userLabelsManager == null)
            {
                throw new ArgumentNullException("userLabelsManager");
            }

            _userLabelsManager = userLabelsManager;

            InitializeVisiblePositions();
        }
        #endregion

        #region properties
        public UserLabelManagerViewModel UserLabelsManager
        {
            get {return _userLabelsManager; }
        }

        /// <summary>
        /// Reads through the manager on each access, so it reflects the manager's current
        /// translations view model.
        /// </summary>
        public TranslationsViewModel TranslationsViewModel
        {
            get { return _userLabelsManager.TranslationsViewModel; }
        }

        public ObservableDictionary<UserLabelLanguageCode,int> VisiblePositions
        {
            get { return _visiblePositions; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Adds one entry per enum member, using the member's numeric value as its initial
        /// position; a code whose value is 3 starts at position 3.
        /// </summary>
        private void InitializeVisiblePositions()
        {
            _visiblePositions = new ObservableDictionary<UserLabelLanguageCode, int>();
            foreach (UserLabelLanguageCode userLabelLanguageCode in System.Enum.GetValues(typeof(UserLabelLanguageCode)))
            {
                _visiblePositions.Add(userLabelLanguageCode, (int) userLabelLanguageCode);
            }
        }
        #endregion

        /// <summary>
        /// Raises the notification through the base class and then calls SetClean, so a change
        /// reported here is followed by the clean state.
        /// </summary>
        protected void OnPropertyChangedWithoutDirty(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            SetClean();
        }
    }
}
