using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Gathers information about subreport factory.
    /// </summary>
    [XmlRoot("SubReportElement")]
    public class SubReportElement
    {
        /// <summary>
        /// Gets or sets the name of the factory.
        /// </summary>
        [XmlElement("Name")]
        public string Name { get; set; }
    }
}
