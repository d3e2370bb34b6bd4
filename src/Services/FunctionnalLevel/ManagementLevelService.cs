/*
 * Translates between management levels and catalog or project versions, and loads the matching
 * catalog through a catalog service. The default constructor builds two tables that pair each of
 * 18 levels with one version. Lookups search these tables and compare versions on major, minor and
 * build only, using the revision just when picking the highest of several. Load first maps the
 * catalog service's current version back to a level, so it can skip reloading. Which levels count
 * as available comes from Supports.IsSupported, while descriptions and number strings come from
 * fixed switches that do not read the tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.Exceptions;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.FunctionnalLevel
{
    /// <summary>
    /// Each instance keeps its two level tables for its whole lifetime, and every lookup below
    /// reads them. Entry order matters, because several lookups take the first matching entry.
    /// </summary>
    public class ManagementLevelService : Common.CommonCore.ManagementLevel.IManagementLevelService
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementLevelService"/> class.
        /// </summary>
        /// <param name="catalogService">The catalog service.</param>
        public ManagementLevelService(Catalog.ServicesCatalog.ICatalogueService catalogService)
        {
            // Only this constructor assigns the catalog service, which CurrentCatalogVersion and
            // Load read.
            _catalogService = catalogService;

            var catalogVersion1_0_0_0 = new Version(1, 0, 0, 0);
            var catalogVersion1_1_0_0 = new Version(1, 1, 0, 0);
            var catalogVersion1_2_0_0 = new Version(1, 2, 0, 0);
            var catalogVersion1_3_0_0 = new Version(1, 3, 0, 0);
            var catalogVersion1_4_0_0 = new Version(1, 4, 0, 0);
            var catalogVersion1_5_0_0 = new Version(1, 5, 0, 0);
            var catalogVersion1_6_0_0 = new Version(1, 6, 0, 0);
            var catalogVersion1_7_0_0 = new Version(1, 7, 0, 0);
            var catalogVersion1_8_0_0 = new Version(1, 8, 0, 0);
            var catalogVersion1_9_0_0 = new Version(1, 9, 0, 0);
            var catalogVersion2_0_0_0 = new Version(2, 0, 0, 0);
            var catalogVersion2_1_0_0 = new Version(2, 1, 0, 0);
            var catalogVersion2_2_0_0 = new Version(2, 2, 0, 0);
            var catalogVersion2_3_0_0 = new Version(2, 3, 0, 0);
            var catalogVersion2_4_0_0 = new Version(2, 4, 0, 0);
            var catalogVersion2_5_0_0 = new Version(2, 5, 0, 0);
            var catalogVersion2_6_0_0 = new Version(2, 6, 0, 0);
            var catalogVersion2_7_0_0 = new Version(2, 7, 0, 0);

            // Each level's list holds a single version, but the lookups accept several versions
            // per level. GetCatalogVersionFromMntLevel picks the highest of them, and the
            // compatibility checks accept any of them.
            var listCatalogVersion1_0_0_0 = new List<Version>();
            listCatalogVersion1_0_0_0.Add(catalogVersion1_0_0_0);
            var listCatalogVersion1_1_0_0 = new List<Version>();
            listCatalogVersion1_1_0_0.Add(catalogVersion1_1_0_0);
            var listCatalogVersion1_2_0_0 = new List<Version>();
            listCatalogVersion1_2_0_0.Add(catalogVersion1_2_0_0);
            var listCatalogVersion1_3_0_0 = new List<Version>();
            listCatalogVersion1_3_0_0.Add(catalogVersion1_3_0_0);
            var listCatalogVersion1_4_0_0 = new List<Version>();
            listCatalogVersion1_4_0_0.Add(catalogVersion1_4_0_0);
            var listCatalogVersion1_5_0_0 = new List<Version>();
            listCatalogVersion1_5_0_0.Add(catalogVersion1_5_0_0);
            var listCatalogVersion1_6_0_0 = new List<Version>();
            listCatalogVersion1_6_0_0.Add(catalogVersion1_6_0_0);
            var listCatalogVersion1_7_0_0 = new List<Version>();
            listCatalogVersion1_7_0_0.Add(catalogVersion1_7_0_0);
            var listCatalogVersion1_8_0_0 = new List<Version>();
            listCatalogVersion1_8_0_0.Add(catalogVersion1_8_0_0);
            var listCatalogVersion1_9_0_0 = new List<Version>();
            listCatalogVersion1_9_0_0.Add(catalogVersion1_9_0_0);
            var listCatalogVersion2_0_0_0 = new List<Version>();
            listCatalogVersion2_0_0_0.Add(catalogVersion2_0_0_0);
            var listCatalogVersion2_1_0_0 = new List<Version>();
            listCatalogVersion2_1_0_0.Add(catalogVersion2_1_0_0);
            var listCatalogVersion2_2_0_0 = new List<Version>();
            listCatalogVersion2_2_0_0.Add(catalogVersion2_2_0_0);
            var listCatalogVersion2_3_0_0 = new List<Version>();
            listCatalogVersion2_3_0_0.Add(catalogVersion2_3_0_0);
            var listCatalogVersion2_4_0_0 = new List<Version>();
            listCatalogVersion2_4_0_0.Add(catalogVersion2_4_0_0);
            var listCatalogVersion2_5_0_0 = new List<Version>();
            listCatalogVersion2_5_0_0.Add(catalogVersion2_5_0_0);
            var listCatalogVersion2_6_0_0 = new List<Version>();
            listCatalogVersion2_6_0_0.Add(catalogVersion2_6_0_0);
            var listCatalogVersion2_7_0_0 = new List<Version>();
            listCatalogVersion2_7_0_0.Add(catalogVersion2_7_0_0);
   
            _managementLevelCatalogVersion = new List<ManagementLevelVersions>();
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel10, listCatalogVersion1_0_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel20, listCatalogVersion1_1_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel30, listCatalogVersion1_2_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel31, listCatalogVersion1_3_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel32, listCatalogVersion1_4_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel33, listCatalogVersion1_5_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel40, listCatalogVersion1_6_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel41, listCatalogVersion1_7_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel50, listCatalogVersion1_8_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel51, listCatalogVersion1_9_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel60, listCatalogVersion2_0_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel61, listCatalogVersion2_1_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel62, listCatalogVersion2_2_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel100, listCatalogVersion2_3_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel101, listCatalogVersion2_4_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel102, listCatalogVersion2_5_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel110, listCatalogVersion2_6_0_0));
            _managementLevelCatalogVersion.Add(new ManagementLevelVersions(
                ManagementLevel.ManagementLevel120, listCatalogVersion2_7_0_0));

            // This is the project-version table that GetProjectVersion reads. It pairs the same
            // levels, in the same order, with the same Version objects as the catalog table.
            _managementLevelProjectVersion = new List<ManagementLevelVersion>();
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel10, catalogVersion1_0_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel20, catalogVersion1_1_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel30, catalogVersion1_2_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel31, catalogVersion1_3_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel32, catalogVersion1_4_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel33, catalogVersion1_5_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel40, catalogVersion1_6_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel41, catalogVersion1_7_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel50, catalogVersion1_8_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel51, catalogVersion1_9_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel60, catalogVersion2_0_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel61, catalogVersion2_1_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel62, catalogVersion2_2_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel100, catalogVersion2_3_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel101, catalogVersion2_4_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel102, catalogVersion2_5_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel110, catalogVersion2_6_0_0));
            _managementLevelProjectVersion.Add(new ManagementLevelVersion(
                ManagementLevel.ManagementLevel120, catalogVersion2_7_0_0));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementLevelService"/> class.
        /// </summary>
        /// <param name="listManagementLevelCatalogVersions">The catalog versions of each management level.</param>
        /// <param name="listManagementLevelMetadataVersion">The project version of each management level.</param>
        public ManagementLevelService(IList<ManagementLevelVersions> listManagementLevelCatalogVersions,
            IList<ManagementLevelVersion> listManagementLevelMetadataVersion)
        {
            // Both lists are stored by reference as given, so later changes the caller makes to
            // them show up in every lookup.
            _managementLevelCatalogVersion = listManagementLevelCatalogVersions;
            _managementLevelProjectVersion = listManagementLevelMetadataVersion;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the current catalog version.
        /// </summary>
        public Version CurrentCatalogVersion { get { return _catalogService.CurrentVersion;  } }
        #endregion

        #region Methods / Public

        /// <summary>
        /// Gets all management level sort by descending.
        /// </summary>
        public Array GetAllManagementLevelSortByDescending()
        {
            // Enum.GetValues returns the values ordered by their underlying numbers, and the
            // filter keeps only those that Supports.IsSupported accepts. Distinct drops repeated
            // values when two enum names share one number. After the reversal the highest value
            // comes first.
            var managementLevelAvailable = Enum.GetValues(typeof(ManagementLevel)).Cast<ManagementLevel>()
                .Where(m => Supports.IsSupported(m)).Distinct().ToArray();

            // Reverse sort the management level values
            Array.Reverse(managementLevelAvailable);

            // The result is a ManagementLevel array returned as Array, and its elements are boxed
            // ManagementLevel values.
            return managementLevelAvailable;
        }

        /// <summary>
        /// Gets the management level description.
        /// </summary>
        /// <param name="managementLevel">The management level.</param>
        public string GetManagementLevelDescription(ManagementLevel managementLevel)
        {
            // Each named level returns its own localization resource entry.
            // ManagementLevelUnkwown, and any value without a case, returns
            // ManagementLevelNoDescription instead of throwing.
            switch (managementLevel)
            {
                case ManagementLevel.ManagementLevel10:
                    return LocalizationResources.ManagementLevelDescription10;
                case ManagementLevel.ManagementLevel20:
                    return LocalizationResources.ManagementLevelDescription20;
                case ManagementLevel.ManagementLevel30:
                    return LocalizationResources.ManagementLevelDescription30;
                case ManagementLevel.ManagementLevel31:
                    return LocalizationResources.ManagementLevelDescription40;
                case ManagementLevel.ManagementLevel32:
                    return LocalizationResources.ManagementLevelDescription50;
                case ManagementLevel.ManagementLevel33:
                    return LocalizationResources.ManagementLevelDescription60;
                case ManagementLevel.ManagementLevel40:
                    return LocalizationResources.ManagementLevelDescription70;
                case ManagementLevel.ManagementLevel41:
                    return LocalizationResources.ManagementLevelDescription80;
                case ManagementLevel.ManagementLevel50:
                    return LocalizationResources.ManagementLevelDescription90;
                case ManagementLevel.ManagementLevel51:
                    return LocalizationResources.ManagementLevelDescription100;
                case ManagementLevel.ManagementLevel60:
                    return LocalizationResources.ManagementLevelDescription110;
                case ManagementLevel.ManagementLevel61:
                    return LocalizationResources.ManagementLevelDescription120;
                case ManagementLevel.ManagementLevel62:
                    return LocalizationResources.ManagementLevelDescription130;
                case ManagementLevel.ManagementLevel100:
                    return LocalizationResources.ManagementLevelDescription140;
                case ManagementLevel.ManagementLevel101:
                    return LocalizationResources.ManagementLevelDescription150;
                case ManagementLevel.ManagementLevel102:
                    return LocalizationResources.ManagementLevelDescription160;
                case ManagementLevel.ManagementLevel110:
                    return LocalizationResources.ManagementLevelDescription170;
                case ManagementLevel.ManagementLevel120:
                    return LocalizationResources.ManagementLevelDescription180;
                default:
                    return LocalizationResources.ManagementLevelNoDescription;
            }
        }

        /// <summary>
        /// Gets the management level maximum.
        /// </summary>
        public ManagementLevel GetManagementLevelMax()
        {
            // Ordering by the enum's numeric value and taking Last gives the highest supported
            // level. If Supports.IsSupported rejects every value, Last throws
            // InvalidOperationException.
            return Enum.GetValues(typeof(ManagementLevel)).Cast<ManagementLevel>()
                .Where(m => Supports.IsSupported(m)).OrderBy(m => m).Last();
        }

        /// <summary>
        /// Gets the catalog version maximum.
        /// </summary>
        public Version GetCatalogVersionMax()
        {
            // Combines the two lookups and passes on their exceptions. With the default tables, if
            // ManagementLevel120 is the highest supported level, this returns 2.7.0.0.
            return GetCatalogVersionFromMntLevel(GetManagementLevelMax());
        }

        /// <summary>
        /// Gets the catalog version from MNT level.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <exception cref="ManagementLevelException">No valid version found</exception>
        public Version GetCatalogVersionFromMntLevel(ManagementLevel level)
        {
            // Stays null only when the level has no table entry, because the First call below
            // either returns an element or throws.
            Version version = null;

            // Yields the version list of the first entry for the level, or null when there is
            // none. A second entry for the same level would never be read.
            var catalogVersions = _managementLevelCatalogVersion.Where(m => m.ManagementLevel == level)
                .Select(m => m.VersionsAvailable).FirstOrDefault();


            if (catalogVersions != null)
            {
                var maxMajorVersion = catalogVersions.Max(cat => cat.Major);
                var maxMinorVersion = catalogVersions.Where(cat => cat.Major == maxMajorVersion).Max(cat => cat.Minor);
                var maxBuildVersion = catalogVersions.Where(cat => cat.Major == maxMajorVersion && cat.Minor == maxMinorVersion).Max(cat => cat.Build);
                var maxRevisionVersion = catalogVersions.Where(cat => cat.Major == maxMajorVersion && cat.Minor == maxMinorVersion && cat.Build == maxBuildVersion).Max(cat => cat.Revision);
                // First cannot fail here, because each maximum was taken from elements that
                // satisfy all the earlier filters.
                version = catalogVersions.First(cat => cat.Major == maxMajorVersion && cat.Minor == maxMinorVersion && cat.Build == maxBuildVersion && cat.Revision == maxRevisionVersion);
            }

            if (version == null)
            {
                // Passes the level's enum name as the error detail.
                throw new ManagementLevelException(ManagementLevelErrorType.NoValidVersionFound, level.ToString());
            }

            return version;
        }

        /// <summary>
        /// Gets the management level following catalog version.
        /// </summary>
        /// <param name="catalogVersion">The catalog version.</param>
        /// <exception cref="ManagementLevelException">No valid version found</exception>
        public ManagementLevel GetManagementLevelFollowingCatalogVersion(Version catalogVersion)
        {
            // Walks the table in its stored order and returns the first level that has a matching
            // version.
            foreach (ManagementLevelVersions level in _managementLevelCatalogVersion)
            {
                var catalogversions = level.VersionsAvailable;
                if (catalogversions.Any(v => v.Major == catalogVersion.Major &&
                                             v.Minor == catalogVersion.Minor &&
                                             v.Build == catalogVersion.Build)
                    )
                {
                    return level.ManagementLevel;
                }
            }
            // No level matched, so the error carries an empty detail string.
            throw new ManagementLevelException(ManagementLevelErrorType.NoValidVersionFound, string.Empty);
        }

        /// <summary>
        /// Loads the specified management level.
        /// </summary>
        /// <param name="managementLevel">The management level.</param>
        public void Load(ManagementLevel managementLevel)
        {
            // Check Current catalog array
            if (_catalogService.CurrentVersion != null)
            {
                //Is Already load
                var level = GetManagementLevelFollowingCatalogVersion(_catalogService.CurrentVersion);
                // The requested level's catalog is already loaded, so nothing is reloaded. If the
                // current version matches no level, the lookup just above throws
                // ManagementLevelException, and nothing is loaded.
                if (level == managementLevel)
                {
                    return;
                }
            }
            // Also reached when the service has no current version. The level's highest table
            // version is loaded. An unknown level throws before LoadCatalog is called.
            _catalogService.LoadCatalog(GetCatalogVersionFromMntLevel(managementLevel), false);
        }

        /// <summary>
        /// Checks the catalog management level compatibility.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="version">The version.</param>
        /// <exception cref="ManagementLevelException">No valid version found</exception>
        public bool CheckCatalogManagementLevelCompatibility(ManagementLevel level, Version version)
        {
            // This is the same first-entry lookup used by GetCatalogVersionFromMntLevel.
            var catalogVersions = _managementLevelCatalogVersion.Where(m => m.ManagementLevel == level)
                .Select(m => m.VersionsAvailable).FirstOrDefault();



            if (catalogVersions != null)
            {
                return catalogVersions.Any(cat => cat.Major == version.Major
                     && cat.Minor == version.Minor
                     && cat.Build == version.Build
                     );
            }
            // A level with no table entry throws, whereas a version mismatch only returns false.
            throw new ManagementLevelException(ManagementLevelErrorType.NoValidVersionFound, level.ToString());
        }

        /// <summary>
        /// Checks the catalog compatibility.
        /// </summary>
        /// <param name="version">The version.</param>
        public bool CheckCatalogCompatibility(Version version)
        {
            // Is there a management level with a version available compatible with the one in parameter
            return version != null && _managementLevelCatalogVersion.Any(m => m.VersionsAvailable
                .Any(c => c.Major == version.Major
                     && c.Minor == version.Minor
                     && c.Build == version.Build
                     ));
        }

        /// <summary>
        /// Gets the catalog compatible version.
        /// </summary>
        /// <param name="version">The version.</param>
        /// <exception cref="ManagementLevelException">No valid management level found</exception>
        public Version GetCatalogCompatibleVersion(Version version)
        {
            // CheckCatalogCompatibility returns false for null or unmatched input, which leads to
            // the exception below. When it returns true, the list built below has at least one
            // element, so Last cannot fail.
            if (CheckCatalogCompatibility(version))
            {
                // Collects matches from every level, not just the first one that matches.
                var listLevelVersions = new List<Version>();
                foreach (ManagementLevelVersions managementLevel in _managementLevelCatalogVersion)
                {
                    // On recupere toutes les versions compatibles
                    listLevelVersions.AddRange(managementLevel.VersionsAvailable
                        .Where(levelVersion => levelVersion.Major == version.Major
                         && levelVersion.Minor == version.Minor
                         && levelVersion.Build == version.Build
                 ));
                }
                return listLevelVersions.OrderBy(v => v).Last();
            }
            // The version was null or matched no level.
            throw new ManagementLevelException(ManagementLevelErrorType.NoValidVersionFound, string.Empty);
        }

        /// <summary>
        /// Gets the version project.
        /// </summary>
        /// <param name="managementLevel">The management level.</param>
        /// <exception cref="ManagementLevelException">No valid version found</exception>
        public Version GetProjectVersion(ManagementLevel managementLevel)
        {

            // Takes the first entry for the level, or null if there is none.
            var version = _managementLevelProjectVersion.FirstOrDefault(m => m.ManagementLevel == managementLevel);

            if (version != null)
            {
                // With the default tables this is the same Version instance as the level's catalog
                // version. For example, ManagementLevel61 gives 2.1.0.0.
                return version.VersionAvailable;
            }
            // Uses the VersionNotExisting error type, unlike the NoValidVersionFound used by the
            // catalog lookups.
            throw new ManagementLevelException(ManagementLevelErrorType.VersionNotExisting, managementLevel.ToString());
        }

        /// <summary>
        /// Gets the maximum version available.
        /// </summary>
        public Version GetMaxProjectVersionAvailable()
        {
            // Reads the project table for the highest supported level. It throws
            // InvalidOperationException when no level is supported and ManagementLevelException
            // when that level has no entry.
            return GetProjectVersion(GetManagementLevelMax());
        }

        /// <summary>
        /// Gets the management level number version.
        /// </summary>
        /// <param name="level">The management level.</param>
        public string GetManagementLevelNumberVersion(ManagementLevel level)
        {
            // Returns fixed strings that do not depend on either table. For example,
            // ManagementLevel120 gives "12.0" while its default catalog version is 2.7.0.0.
            switch (level)
            {
                case ManagementLevel.ManagementLevel10:
                    return "1.0";
                case ManagementLevel.ManagementLevel20:
                    return "2.0";
                case ManagementLevel.ManagementLevel30:
                    return "3.0";
                case ManagementLevel.ManagementLevel31:
                    return "3.1";
                case ManagementLevel.ManagementLevel32:
                    return "3.2";
                case ManagementLevel.ManagementLevel33:
                    return "3.3";
                case ManagementLevel.ManagementLevel40:
                    return "4.0";
                case ManagementLevel.ManagementLevel41:
                    return "4.1";
                case ManagementLevel.ManagementLevel50:
                    return "5.0";
                case ManagementLevel.ManagementLevel51:
                    return "5.1";
                case ManagementLevel.ManagementLevel60:
                    return "6.0";
                case ManagementLevel.ManagementLevel61:
                    return "6.1";
                case ManagementLevel.ManagementLevel62:
                    return "6.2";
                case ManagementLevel.ManagementLevel100:
                    return "10.0";
                case ManagementLevel.ManagementLevel101:
                    return "10.1";
                case ManagementLevel.ManagementLevel102:
                    return "10.2";
                case ManagementLevel.ManagementLevel110:
                    return "11.0";
                case ManagementLevel.ManagementLevel120:
                    return "12.0";
                // Only the unknown level gets a localized text.
                case ManagementLevel.ManagementLevelUnkwown:
                    return LocalizationResources.ManagementLevelUnknown;
                default:
                    // Values without a case get an empty string rather than an exception.
                    return String.Empty;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Catalog Service.
        /// </summary>
        private readonly ICatalogueService _catalogService;
        /// <summary>
        /// ManagementLevelCatalogVersion list.
        /// </summary>
        private IList<ManagementLevelVersions> _managementLevelCatalogVersion;
        /// <summary>
        /// ManagementLevelVersion list.
        /// </summary>
        private IList<ManagementLevelVersion> _managementLevelProjectVersion;
        #endregion
    }
}
