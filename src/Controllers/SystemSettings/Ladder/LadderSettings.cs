/*
 * Holds fixed ladder layout values and the user's ladder settings, loaded through UserDataHelper.
 * The grid line style and the reset-pointer flag are read when the type is initialised, the column
 * count is re-read on every get, and the shortcut set is loaded the first time it is read. Changes
 * are announced through static events with a null sender: GridLinesStyleChanged fires when the
 * style setter receives a different value, and ShortcutSetChanged fires each time
 * UpdateShortcutSet reloads the stored set, carrying both the previous and the new set. None of
 * the setters write values back to storage.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder
{
    /// <summary>
    /// Ladder Settings class defining ressources for views and viewmodels.
    /// </summary>
    public static class LadderSettings
    {
        #region readonly

        public static readonly double CellHeight = 68;
        public static readonly double CellWidth = 80;
        public static readonly double LastRowHeight = 68;
        public static readonly double GridThickness = 0.2;
        public static readonly double DashSize = 25;
        public static readonly double DotRadius = 0.5;
        public static readonly double MoveThreshold = 10;
        public static readonly double RungContainerSize = 28;

        #endregion

        #region fields

        /// <summary>
        /// The current grid lines style.
        /// </summary>
        private static GridLinesStyle _gridLinesStyle = UserDataHelper.RetrieveLadderGridLinesStyle();

        /// <summary>
        /// The current shortcut set.
        /// </summary>
        private static ShortcutSet _shortcutSet;

        #endregion

        #region events

        public static event EventHandler GridLinesStyleChanged;

        public static event EventHandler<ShortcutSetEventArgs> ShortcutSetChanged;

        #endregion

        #region properties

        public static GridLinesStyle GridLinesStyle
        {
            get { return _gridLinesStyle; }
            set
            {
                // Only a different value is stored and announced; the sender is null because the
                // class is static.
                if (_gridLinesStyle != value)
                {
                    _gridLinesStyle = value;

                    if (GridLinesStyleChanged != null)
                    {
                        GridLinesStyleChanged(null, EventArgs.Empty);
                    }
                }
            }
        }

        public static bool ResetPointer { get; set; }

        public static ShortcutSet ShortcutSet
        {
            get
            {
                // Loaded on first access; after that, only UpdateShortcutSet replaces the cached
                // set.
                if (_shortcutSet == null)
                {
                    _shortcutSet = GetStoredShortcutSet();
                }

                return _shortcutSet;
            }
        }

        public static int ColumnCount
        {
            // Re-read from user data on every get; the setter discards its value, so assigning has
            // no effect.
            get { return UserDataHelper.RetrieveLadderColumnCount(); }
            set
            {
                // Do nothing.
            }
        }

        #endregion

        #region constructor

        static LadderSettings()
        {
            // Read once, when the type is first used; later assignments change only the in-memory
            // value.
            ResetPointer = UserDataHelper.RetrieveLadderResetPointer();
        }

        #endregion

        #region methods

        public static void UpdateShortcutSet()
        {
            // Reloads from storage and raises the event even when the stored set has not changed.
            // The old value is null if ShortcutSet was never read.
            var newFormat = GetStoredShortcutSet();
            var oldFormat = _shortcutSet;
            _shortcutSet = newFormat;

            if (ShortcutSetChanged != null)
            {
                ShortcutSetChanged(null, new ShortcutSetEventArgs(oldFormat, newFormat));
            }
        }

        private static ShortcutSet GetStoredShortcutSet()
        {
            // The SoMachine set is the fallback, used when the stored key is empty or matches no
            // known set.
            ShortcutSet shortcutSet = DefaultShortcutSets.SoMachineShortcutSet;
            string storedFormatKey = UserDataHelper.RetrieveLadderShortcutSet();
            if (!String.IsNullOrEmpty(storedFormatKey))
            {
                // Keys are compared case-insensitively, and the first matching set in this order
                // wins.
                if (String.Equals(storedFormatKey, DefaultShortcutSets.MelsoftShortcutSet.Key, StringComparison.InvariantCultureIgnoreCase))
                {
                    shortcutSet = DefaultShortcutSets.MelsoftShortcutSet;
                }
                else if (String.Equals(storedFormatKey, DefaultShortcutSets.SysmacShortcutSet.Key, StringComparison.InvariantCultureIgnoreCase))
                {
                    shortcutSet = DefaultShortcutSets.SysmacShortcutSet;
                }
                else if (String.Equals(storedFormatKey, DefaultShortcutSets.SoMachineShortcutSet.Key, StringComparison.InvariantCultureIgnoreCase))
                {
                    shortcutSet = DefaultShortcutSets.SoMachineShortcutSet;
                }
                else if (String.Equals(storedFormatKey, DefaultShortcutSets.BasicLiteShortcutSet.Key, StringComparison.InvariantCultureIgnoreCase))
                {
                    shortcutSet = DefaultShortcutSets.BasicLiteShortcutSet;
                }
                else if (String.Equals(storedFormatKey, DefaultShortcutSets.RockwellShortcutSet.Key, StringComparison.InvariantCultureIgnoreCase))
                {
                    shortcutSet = DefaultShortcutSets.RockwellShortcutSet;
                }
            }

            return shortcutSet;
        }

        #endregion
    }
}
