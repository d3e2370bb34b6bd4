using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Gathers the information needed on a per report basis
    /// </summary>
    [XmlRoot("ReportConfiguration")]
    public class ReportConfiguration
    {
        /// <summary>
        /// Gets or sets the list of subreports necessary to build a particular report.
        /// </summary>
        [XmlArray("SubReports")]
        [XmlArrayItem("SubReport", typeof(SubReport))]
        public List<SubReport> SubReports { get; set; }

        /// <summary>
        /// Gets or sets the list of subreport factories.
        /// </summary>
        [XmlArray("Factories")]
        [XmlArrayItem("Factory", typeof(Factory))]
        public List<Factory> Factories { get; set; }
    }
}
