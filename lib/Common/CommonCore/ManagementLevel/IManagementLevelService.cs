using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// Maps functional levels to catalogue and project versions and loads the catalogue of a level.
    /// </summary>
    public interface IManagementLevelService
    {
        /// <summary>
        /// Gets the version of the loaded catalogue.
        /// </summary>
        Version CurrentCatalogVersion { get; }

        /// <summary>
        /// Gets the supported levels, highest first.
        /// </summary>
        Array GetAllManagementLevelSortByDescending();

        /// <summary>
        /// Gets the description of a level.
        /// </summary>
        string GetManagementLevelDescription(ManagementLevel managementLevel);

        /// <summary>
        /// Gets the highest supported level.
        /// </summary>
        ManagementLevel GetManagementLevelMax();

        /// <summary>
        /// Gets the catalogue version of the highest supported level.
        /// </summary>
        Version GetCatalogVersionMax();

        /// <summary>
        /// Gets the catalogue version of a level.
        /// </summary>
        Version GetCatalogVersionFromMntLevel(ManagementLevel level);

        /// <summary>
        /// Gets the level of a catalogue version.
        /// </summary>
        ManagementLevel GetManagementLevelFollowingCatalogVersion(Version catalogVersion);

        /// <summary>
        /// Loads the catalogue of a level.
        /// </summary>
        void Load(ManagementLevel managementLevel);

        /// <summary>
        /// Gets a value indicating whether a catalogue version belongs to a level.
        /// </summary>
        bool CheckCatalogManagementLevelCompatibility(ManagementLevel level, Version version);

        /// <summary>
        /// Gets a value indicating whether a catalogue version belongs to any level.
        /// </summary>
        bool CheckCatalogCompatibility(Version version);

        /// <summary>
        /// Gets the highest known catalogue version matching a version.
        /// </summary>
        Version GetCatalogCompatibleVersion(Version version);

        /// <summary>
        /// Gets the project version of a level.
        /// </summary>
        Version GetProjectVersion(ManagementLevel managementLevel);

        /// <summary>
        /// Gets the project version of the highest supported level.
        /// </summary>
        Version GetMaxProjectVersionAvailable();

        /// <summary>
        /// Gets the number of a level as shown to the user ("3.1").
        /// </summary>
        string GetManagementLevelNumberVersion(ManagementLevel level);
    }
}
