using System;
using System.IO;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Folders of the application: its data folder in the user's profile, and the catalogue,
    /// firmware and help folders shipped beside the program.
    /// </summary>
    public static class ApplicationPathHelper
    {
        /// <summary>
        /// Gets the folder the program runs from.
        /// </summary>
        public static string GetApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Gets the data folder of the application in the user's profile, creating it when missing.
        /// </summary>
        public static string GetApplicationDataPath()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JaldeMex", "Automation");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Gets the root folder of the hardware catalogue.
        /// </summary>
        public static string GetCatalogRootPath()
        {
            return Path.Combine(GetApplicationPath(), "lib", "Catalog");
        }

        /// <summary>
        /// Gets the root folder of the controller firmwares.
        /// </summary>
        public static string GetFirmwareRootPath()
        {
            return Path.Combine(GetApplicationPath(), "Firmwares");
        }

        /// <summary>
        /// Gets the firmware folder of a controller family.
        /// </summary>
        /// <param name="folderName">The folder of the family below the firmware root.</param>
        public static string GetFirmwarePath(string folderName)
        {
            return Path.Combine(GetFirmwareRootPath(), folderName ?? string.Empty);
        }

        /// <summary>
        /// Gets the root folder of the help files.
        /// </summary>
        /// <param name="isXintu">True for the help of the Xintu controllers.</param>
        public static string GetMainHelpFilePath(bool isXintu)
        {
            return Path.Combine(GetApplicationPath(), "Help", isXintu ? "Xintu" : string.Empty);
        }

        /// <summary>
        /// Gets the help folder of a language.
        /// </summary>
        /// <param name="languageCode">The code of the language ("en").</param>
        /// <param name="isXintu">True for the help of the Xintu controllers.</param>
        public static string GetHelpFilePath(string languageCode, bool isXintu)
        {
            return Path.Combine(GetMainHelpFilePath(isXintu), languageCode ?? string.Empty);
        }
    }
}
