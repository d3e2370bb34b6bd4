using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The project's description, as the report prints it.
    /// </summary>
    public class ReportProjectDescriptionData
    {
        /// <summary>
        /// Creates the description of the project described by <paramref name="projectInformations"/>.
        /// </summary>
        public ReportProjectDescriptionData(ProjectInformations projectInformations)
        {
            Description = projectInformations == null ? null : projectInformations.Description;
        }

        /// <summary>Gets the project's description.</summary>
        public string Description { get; private set; }
    }
}
