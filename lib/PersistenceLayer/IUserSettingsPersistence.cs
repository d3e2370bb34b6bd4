namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer
{
    /// <summary>
    /// Saves the user settings to their file and reads them back.
    /// </summary>
    public interface IUserSettingsPersistence
    {
        /// <summary>
        /// Loads the settings file into the user settings; false when the file can't be read now.
        /// </summary>
        bool LoadUserSettings(string path);

        /// <summary>
        /// Writes the setting <paramref name="propertyName"/> into the settings file, keeping the others.
        /// </summary>
        void SaveUserSettings(string path, string propertyName);
    }
}
