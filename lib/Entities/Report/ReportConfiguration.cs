using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The report settings stored in the project: the settings of each section.
    /// </summary>
    public class ReportConfiguration
    {
        /// <summary>
        /// Creates settings with no section set (every section printed with its defaults).
        /// </summary>
        public ReportConfiguration()
        {
            SubReportConfigurations = new List<SubReportConfiguration>();
        }

        /// <summary>
        /// Gets or sets the settings of the sections.
        /// </summary>
        [XmlArray("SubReportConfigurations")]
        [XmlArrayItem("SubReportConfiguration", typeof(SubReportConfiguration))]
        public List<SubReportConfiguration> SubReportConfigurations { get; set; }
    }
}
