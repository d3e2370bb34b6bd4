using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement
{
    /// <summary>
    /// The error messages of one information level found by a project check.
    /// </summary>
    public class ErrorsByInformationLevel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorsByInformationLevel"/> class.
        /// </summary>
        public ErrorsByInformationLevel(InformationLevel informationLevel, IEnumerable<string> errors)
        {
            InformationLevel = informationLevel;
            Errors = errors;
        }

        /// <summary>
        /// Gets the information level of the errors.
        /// </summary>
        public InformationLevel InformationLevel { get; private set; }

        /// <summary>
        /// Gets the error messages.
        /// </summary>
        public IEnumerable<string> Errors { get; private set; }
    }
}
