using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.Exceptions
{
    /// <summary>
    /// Thrown when a functional level or one of its versions cannot be used.
    /// </summary>
    [Serializable]
    public class ManagementLevelException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementLevelException"/> class.
        /// </summary>
        /// <param name="errorType">The cause.</param>
        /// <param name="managementLevel">The name of the level concerned, or an empty string.</param>
        public ManagementLevelException(ManagementLevelErrorType errorType, string managementLevel)
            : base(errorType + (string.IsNullOrEmpty(managementLevel) ? string.Empty : ": " + managementLevel))
        {
            ManagementLevelErrorType = errorType;
            ManagementLevel = managementLevel;
        }

        /// <summary>
        /// Gets the cause.
        /// </summary>
        public ManagementLevelErrorType ManagementLevelErrorType { get; }

        /// <summary>
        /// Gets the name of the level concerned, or an empty string.
        /// </summary>
        public string ManagementLevel { get; }
    }
}
