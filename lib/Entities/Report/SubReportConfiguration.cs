using System;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The project's settings of one section of the report.
    /// </summary>
    public class SubReportConfiguration
    {
        /// <summary>
        /// Creates the settings of a printed section that prints only used data.
        /// </summary>
        public SubReportConfiguration()
        {
            IsSelected = true;
            PrintOnlyUsedData = true;
        }

        /// <summary>
        /// Gets or sets the id of the section (the guid of its sub report).
        /// </summary>
        [XmlAttribute("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets whether the section is printed.
        /// </summary>
        [XmlAttribute("isSelected")]
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets whether the section prints only the data the program uses.
        /// </summary>
        [XmlAttribute("printOnlyUsedData")]
        public bool PrintOnlyUsedData { get; set; }
    }
}
