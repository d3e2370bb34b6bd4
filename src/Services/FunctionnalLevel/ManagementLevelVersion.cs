/*
 * Immutable pairing of a management level with the version in which it is available, both fixed in
 * the constructor.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.FunctionnalLevel
{
    public class ManagementLevelVersion
    {
        private readonly Common.CommonCore.ManagementLevel.ManagementLevel _managementLevel;

        private readonly Version _versionAvailable;

        public Common.CommonCore.ManagementLevel.ManagementLevel ManagementLevel
        {
            get { return _managementLevel; }
        }

        public Version VersionAvailable
        {
            get { return _versionAvailable; }
        }

        /// <summary>
        /// Stores both values exactly as given, and nothing is checked for null.
        /// </summary>
        public ManagementLevelVersion(Common.CommonCore.ManagementLevel.ManagementLevel managementLevel, Version versionAvailable)
        {
            _managementLevel = managementLevel;
            _versionAvailable = versionAvailable;
        }
    }
}
