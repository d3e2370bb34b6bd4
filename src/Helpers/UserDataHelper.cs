using System.IO;
using System.ComponentModel;
using System.Threading;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static class UserDataHelper
    {
        #region Variables
        private static FileSystemWatcher _userSettingsWatcher;
        #endregion

        #region Methods
        /// <summary>
        /// Initializes user settings.
        /// </summary>
        public static void InitializeUserSettings()
        {
            // The handler is attached before the first load. LoadUserSettings detaches and
            // reattaches it, so the values it loads are not saved back to the file.
            UserSettings.Instance.PropertyChanged += UserSettingsPropertyChanged;
            LoadUserSettings();

            // Only last-write changes to UserSettings.xml in the application data folder trigger a
            // reload, so edits made by another instance are picked up.
            _userSettingsWatcher = new FileSystemWatcher()
            {
                Path        = ApplicationPathHelper.GetApplicationDataPath(),
                Filter      = "UserSettings.xml",
                NotifyFilter= NotifyFilters.LastWrite
            };

            // The watcher raises events on a thread-pool thread, so reloads can run at the same
            // time as UI-thread changes.
            _userSettingsWatcher.Changed += ((s, e) => { LoadUserSettings(); });
            _userSettingsWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Each property change saves only that property to the file.
        /// </summary>
        private static void UserSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e != null)
            {
                // To prevent recursive load
                _userSettingsWatcher.EnableRaisingEvents = false;
                SaveUserSettings(e.PropertyName);
                _userSettingsWatcher.EnableRaisingEvents = true;
            }
        }

        private static void LoadUserSettings()
        {
            // To prevent recursive save
            UserSettings.Instance.PropertyChanged -= UserSettingsPropertyChanged;

            IUserSettingsPersistence userSettingsPersistence = ServiceLocator.Current.GetInstance<IUserSettingsPersistence>();
            string userSettingsPath = Path.Combine(ApplicationPathHelper.GetApplicationDataPath(), "UserSettings.xml");

            // File is tryed to load serveral times in order to wait
            // for its availability.
            int nbFailure = 10;
            // Up to 10 attempts are made, 50 ms apart, so about 0.5 s in total. If every attempt
            // fails, the settings stay as they were and nothing is reported.
            while (nbFailure-- > 0)
            {
                bool loadStatus = userSettingsPersistence.LoadUserSettings(userSettingsPath);

                if (loadStatus)
                {
                    break;
                }
                else
                {
                    // Let a chance to the other user to finish using the file
                    Thread.Sleep(50);
                }
            }

            // Restored once user settings is loaded
            UserSettings.Instance.PropertyChanged += UserSettingsPropertyChanged;
        }

        private static void SaveUserSettings(string propertyToSave)
        {
            IUserSettingsPersistence userSettingsPersistence = ServiceLocator.Current.GetInstance<IUserSettingsPersistence>();
            string userSettingsPath = Path.Combine(ApplicationPathHelper.GetApplicationDataPath(), "UserSettings.xml");

            userSettingsPersistence.SaveUserSettings(userSettingsPath, propertyToSave);
        }

        /// <summary>
        /// Stores the name of the prefered PLC.
        /// </summary>
        /// <param name="name">The name.</param>
        public static void StorePreferedPlcName(string name)
        {
            UserSettings.Instance.PreferedPlcName = name;
        }

        /// <summary>
        /// Retrieves the name of the prefered PLC.
        /// </summary>
        /// <returns>Prefered PLC name if exist, otherwise null.</returns>
        public static string RetrievePreferedPlcName()
        {
            return UserSettings.Instance.PreferedPlcName;
        }

        /// <summary>
        /// Stores the value for auto completion activation.
        /// </summary>
        /// <param name="isActivated">Status of smart coding auto completion.</param>
        public static void StoreSmartCodingAutoCompletion(bool isActivated)
        {
            UserSettings.Instance.SmartCodingAutoCompletion = isActivated;
        }

        /// <summary>
        /// Retrieves the value for auto completion activation.
        /// </summary>
        /// <returns>Status of smart coding auto completion.</returns>
        public static bool RetrieveSmartCodingAutoCompletion()
        {
            return UserSettings.Instance.SmartCodingAutoCompletion;
        }

        /// <summary>
        /// Stores the value to activate or deactivate tooltip helper.
        /// </summary>
        /// <param name="isActivated">Status of smart coding tooltip helper.</param>
        public static void StoreSmartCodingTooltipHelper(bool isActivated)
        {
            UserSettings.Instance.SmartCodingTooltipHelper = isActivated;
        }

        /// <summary>
        /// Retrieves the value to activate or deactivate tooltip helper.
        /// </summary>
        /// <returns>Status of smart coding tooltip helper.</returns>
        public static bool RetrieveSmartCodingTooltipHelper()
        {
            return UserSettings.Instance.SmartCodingTooltipHelper;
        }

        /// <summary>
        /// Stores the value for the ladder grid lines style type.
        /// </summary>
        /// <param name="style">The ladder grid lines style.</param>
        public static void StoreLadderGridLinesStyle(GridLinesStyle style)
        {
            UserSettings.Instance.LadderGridLinesStyle = style.ToString();
        }

        /// <summary>
        /// Stores the value for selected Ladder ShortcutSet
        /// </summary>
        /// <param name="name">Name of the ShortcutSet</param>
        public static void StoreLadderShortcutSet(string name)
        {
            UserSettings.Instance.LadderShortcutSet = name;
        }

        /// <summary>
        /// Stores the value for selected Ladder use only symbols
        /// </summary>
        /// <param name="useOnlySymbols">Use only symbol in Ladder editor ?</param>
        public static void StoreLadderUseOnlySymbols(bool useOnlySymbols)
        {
            UserSettings.Instance.LadderUseOnlySymbols = useOnlySymbols;
        }

        /// <summary>
        /// Stores the value for selected Ladder reset pointer
        /// </summary>
        /// <param name="resetPointer">Default pointer after instruction insertion</param>
        public static void StoreLadderResetPointer(bool resetPointer)
        {
            UserSettings.Instance.LadderResetPointer = resetPointer;
        }

        /// <summary>
        /// Retrieves the selected Ladder shortcut set (name)
        /// </summary>
        /// <returns>Ladder shortcut set name</returns>
        public static string RetrieveLadderShortcutSet()
        {
            return UserSettings.Instance.LadderShortcutSet;
        }

        /// <summary>
        /// Retrieves the selected Ladder use only symbols
        /// </summary>
        /// <returns>Ladder use only symbols</returns>
        public static bool RetrieveLadderUseOnlySymbols()
        {
            return UserSettings.Instance.LadderUseOnlySymbols;
        }

        /// <summary>
        /// Retrieves the selected Ladder reset pointer
        /// </summary>
        /// <returns>Ladder reset pointer</returns>
        public static bool RetrieveLadderResetPointer()
        {
            return UserSettings.Instance.LadderResetPointer;
        }

        /// <summary>
        /// Retrieves the value for the ladder grid lines style type.
        /// </summary>
        /// <returns>The ladder grid lines style.</returns>
        public static GridLinesStyle RetrieveLadderGridLinesStyle()
        {
            GridLinesStyle style;

            // A missing or unrecognized stored value falls back to Dots.
            if (!GridLinesStyle.TryParse(UserSettings.Instance.LadderGridLinesStyle, out style))
            {
                style = GridLinesStyle.Dots;
            }

            return style;
        }

        /// <summary>
        /// Stores the prefred path for a folder dialog.
        /// </summary>
        /// <param name="path">Path to be store.</param>
        public static void StoreLastFolderDialogPath(string path)
        {
            UserSettings.Instance.LastFolderDialogPath = path;
        }

        /// <summary>
        /// Retrieves the prefred path for a folder dialog.
        /// </summary>
        /// <returns>Prefred path for a folder dialog.</returns>
        public static string RetrieveLastFolderDialogPath()
        {
            return UserSettings.Instance.LastFolderDialogPath;
        }

        /// <summary>
        /// Stores the invert help shortcut value.
        /// </summary>
        /// <param name="invertHelp">Invert help shortcut value to be stored.</param>
        public static void StoreInvertHelpShortcut(bool invertHelp)
        {
            UserSettings.Instance.InvertHelpShortcut = invertHelp;
        }

        /// <summary>
        /// Retrieves the invert help shortcut value.
        /// </summary>
        /// <returns>The invert help shortcut value.</returns>
        public static bool RetrieveInvertHelpShortcut()
        {
            return UserSettings.Instance.InvertHelpShortcut;
        }

        /// <summary>
        /// Stores the ladder column number.
        /// </summary>
        /// <param name="columnCount">Ladder column number to be stored.</param>
        public static void StoreLadderColumnCount(int columnCount)
        {
            // The stored count is clamped to the range 11 to 30. For example, 5 becomes 11 and 40
            // becomes 30.
            if (columnCount < 11)
            {
                columnCount = 11;
            }
            if (columnCount > 30)
            {
                columnCount = 30;
            }
            UserSettings.Instance.LadderColumnCount = columnCount;
        }

        /// <summary>
        /// Retrieves the ladder column number.
        /// </summary>
        /// <returns>The ladder column number.</returns>
        public static int RetrieveLadderColumnCount()
        {
            return UserSettings.Instance.LadderColumnCount;
        }

        /// <summary>
        /// Store the last license check to the file
        /// </summary>
        /// <param name="date">Date to store.</param>
        public static void StoreLastLicenseCheck(System.DateTime date)
        {
            UserSettings.Instance.LastLicenseCheck = date;
        }

        /// <summary>
        /// Retrieve the last license check to the file
        /// </summary>
        /// <returns>Date retrieved.</returns>
        public static System.DateTime RetrieveLastLicenseCheck()
        {
            return UserSettings.Instance.LastLicenseCheck;
        }

        #endregion
    }
}
