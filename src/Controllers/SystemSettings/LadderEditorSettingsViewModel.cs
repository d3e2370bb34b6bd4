using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using DirtyViewModelBase = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.DirtyViewModelBase;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings
{
    /// <summary>
    /// The ladder editor page of the system settings: grid lines, column count, shortcut set, symbols only and
    /// pointer reset. Edits reach the user settings only through <see cref="SaveCurrentViewModel"/>.
    /// </summary>
    public class LadderEditorSettingsViewModel : DirtyViewModelBase, IDirtyViewModel
    {
        private GridLinesStyle _gridLinesStyle;
        private int _columnCount;
        private ShortcutSet _shortcutSet;
        private bool _useOnlySymbols;
        private bool _resetPointer;

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderEditorSettingsViewModel"/> class with the stored values.
        /// </summary>
        public LadderEditorSettingsViewModel()
        {
            CleanCurrentViewModel();
        }

        /// <summary>
        /// Gets the shortcut sets the user can choose.
        /// </summary>
        public IList<ShortcutSet> ShortcutSets
        {
            get
            {
                return new List<ShortcutSet>
                {
                    DefaultShortcutSets.SoMachineShortcutSet,
                    DefaultShortcutSets.BasicLiteShortcutSet,
                    DefaultShortcutSets.MelsoftShortcutSet,
                    DefaultShortcutSets.SysmacShortcutSet,
                    DefaultShortcutSets.RockwellShortcutSet
                };
            }
        }

        /// <summary>
        /// Gets or sets the grid lines style.
        /// </summary>
        public GridLinesStyle GridLinesStyle
        {
            get { return _gridLinesStyle; }
            set
            {
                _gridLinesStyle = value;
                OnPropertyChanged("GridLinesStyle");
            }
        }

        /// <summary>
        /// Gets or sets the number of columns (stored between 11 and 30).
        /// </summary>
        public int ColumnCount
        {
            get { return _columnCount; }
            set
            {
                _columnCount = value;
                OnPropertyChanged("ColumnCount");
            }
        }

        /// <summary>
        /// Gets or sets the shortcut set.
        /// </summary>
        public ShortcutSet ShortcutSet
        {
            get { return _shortcutSet; }
            set
            {
                _shortcutSet = value;
                OnPropertyChanged("ShortcutSet");
            }
        }

        /// <summary>
        /// Gets or sets whether the editor shows only symbols.
        /// </summary>
        public bool UseOnlySymbols
        {
            get { return _useOnlySymbols; }
            set
            {
                _useOnlySymbols = value;
                OnPropertyChanged("UseOnlySymbols");
            }
        }

        /// <summary>
        /// Gets or sets whether the pointer comes back after an instruction is inserted.
        /// </summary>
        public bool ResetPointer
        {
            get { return _resetPointer; }
            set
            {
                _resetPointer = value;
                OnPropertyChanged("ResetPointer");
            }
        }

        #region Members of IDirtyViewModel

        /// <summary>
        /// Gets whether the page holds edits not applied.
        /// </summary>
        public bool DeepDirty
        {
            get { return Dirty; }
        }

        /// <summary>
        /// Stores the edits and applies them to the ladder editor.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            UserDataHelper.StoreLadderGridLinesStyle(_gridLinesStyle);
            UserDataHelper.StoreLadderColumnCount(_columnCount);
            UserDataHelper.StoreLadderUseOnlySymbols(_useOnlySymbols);
            UserDataHelper.StoreLadderResetPointer(_resetPointer);
            LadderSettings.GridLinesStyle = _gridLinesStyle;
            LadderSettings.ResetPointer = _resetPointer;
            if (_shortcutSet != null && _shortcutSet.Key != UserDataHelper.RetrieveLadderShortcutSet())
            {
                UserDataHelper.StoreLadderShortcutSet(_shortcutSet.Key);
                LadderSettings.UpdateShortcutSet();
            }

            CleanCurrentViewModel();
        }

        /// <summary>
        /// Drops the edits: the page shows the stored values again.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            GridLinesStyle = UserDataHelper.RetrieveLadderGridLinesStyle();
            ColumnCount = UserDataHelper.RetrieveLadderColumnCount();
            ShortcutSet = LadderSettings.ShortcutSet;
            UseOnlySymbols = UserDataHelper.RetrieveLadderUseOnlySymbols();
            ResetPointer = UserDataHelper.RetrieveLadderResetPointer();
            SetClean();
        }

        /// <summary>
        /// Gets whether the page is valid (every choice is).
        /// </summary>
        public bool IsValid
        {
            get { return true; }
        }

        #endregion Members of IDirtyViewModel
    }
}
