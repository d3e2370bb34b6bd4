using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.FunctionnalLevel
{
    /// <summary>
    /// Containing a management level and the list of versions availables
    /// </summary>
    public class ManagementLevelVersions
    {
        /// <summary>
        /// The associated <see cref="ManagementLevel"/>.
        /// </summary>
        private readonly ManagementLevel _managementLevel;

        /// <summary>
        /// The list of versions availables for the associated management level.
        /// </summary>
        private readonly IList<Version> _versionsAvailable;

        /// <summary>
        /// Gets the management level
        /// </summary>
        public ManagementLevel ManagementLevel { get { return _managementLevel; } }

        /// <summary>
        /// Gets the versions available for the MgmtLevel
        /// </summary>
        public IList<Version> VersionsAvailable { get { return _versionsAvailable; } }

        /// <summary>
        /// Constructor used to set associate the <see cref="_managementLevel"/> with the <see cref="_versionsAvailable"/>.
        /// </summary>
        /// <param name="managementLevel">The management level to set</param>
        /// <param name="versionsAvailable">The versions availables to set </param>
        public ManagementLevelVersions(ManagementLevel managementLevel, IList<Version> versionsAvailable)
        {
            // Neither argument is checked, so a null passed here is kept and later returned as is
            // by the getters.
            _managementLevel = managementLevel;
            // The list is stored by reference, not copied, so VersionsAvailable returns the
            // caller's own list. Adding or removing entries through either reference changes what
            // this instance reports. Readonly fixes only which list is held, not its contents.
            _versionsAvailable = versionsAvailable;
        }
    }
}
