using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Reads the global properties status that <see cref="GlobalPropertiesErrorManagementService"/> publishes:
    /// <see cref="MessageLevel.ErrorCritical"/> = project protection invalid, <see cref="MessageLevel.ErrorMajor"/> =
    /// application protection invalid, <see cref="MessageLevel.Error"/> = another page invalid.
    /// </summary>
    public static class MessageLevelConvert
    {
        /// <summary>
        /// Gets the status of the property pages.
        /// </summary>
        /// <param name="projectProtectionValid">Whether the project protection page is valid.</param>
        /// <param name="applicationProtectionValid">Whether the application protection page is valid.</param>
        /// <param name="otherPagesValid">Whether the other pages are valid.</param>
        public static MessageLevel ToStatus(bool projectProtectionValid, bool applicationProtectionValid, bool otherPagesValid)
        {
            if (!projectProtectionValid)
            {
                return MessageLevel.ErrorCritical;
            }

            if (!applicationProtectionValid)
            {
                return MessageLevel.ErrorMajor;
            }

            return otherPagesValid ? MessageLevel.Success : MessageLevel.Error;
        }

        /// <summary>
        /// Gets whether a page of the properties is invalid.
        /// </summary>
        public static bool IsInError(MessageLevel status)
        {
            return status == MessageLevel.Error || status == MessageLevel.ErrorMajor || status == MessageLevel.ErrorCritical;
        }

        /// <summary>
        /// Gets whether the project protection page is invalid.
        /// </summary>
        public static bool IsProjectProtectionInvalid(MessageLevel status)
        {
            return status == MessageLevel.ErrorCritical;
        }

        /// <summary>
        /// Gets whether the application protection page is invalid.
        /// </summary>
        public static bool IsApplicationProtectionInvalid(MessageLevel status)
        {
            return status == MessageLevel.ErrorMajor;
        }
    }
}
