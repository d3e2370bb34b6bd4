using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The report's cover: the project's name and photo.
    /// </summary>
    public class ReportCoverData
    {
        /// <summary>
        /// Creates the cover of the project described by <paramref name="projectInformations"/>.
        /// </summary>
        public ReportCoverData(ProjectInformations projectInformations)
        {
            if (projectInformations != null)
            {
                Name = projectInformations.Name;
                Photo = projectInformations.Photo;
            }
        }

        /// <summary>
        /// Gets the project's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the path of the project's photo.
        /// </summary>
        public string Photo { get; private set; }

        /// <summary>
        /// Gets whether the cover has neither a name nor a photo.
        /// </summary>
        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Photo); }
        }
    }
}
