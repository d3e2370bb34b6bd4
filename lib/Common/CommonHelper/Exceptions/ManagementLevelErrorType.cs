namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.Exceptions
{
    /// <summary>
    /// Cause of a <see cref="ManagementLevelException"/>.
    /// </summary>
    public enum ManagementLevelErrorType
    {
        /// <summary>No version matches.</summary>
        NoValidVersionFound,

        /// <summary>The level has no version.</summary>
        VersionNotExisting,

        /// <summary>The catalogue of the level does not exist.</summary>
        CatalogNotExisting,

        /// <summary>The level does not exist.</summary>
        ManagementLevelNotExisting,

        /// <summary>The level is not supported.</summary>
        ManagementLevelNotSupported,

        /// <summary>The versions do not match.</summary>
        WrongMatchVersion,

        /// <summary>Properties are missing.</summary>
        MissingProperties,
    }
}
