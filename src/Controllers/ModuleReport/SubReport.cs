using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Report class
    /// </summary>
    public class SubReport
    {
        /// <summary>
        /// Sub Report guid;
        /// </summary>
        [XmlAttribute("guid")]
        public Guid Guid { get; set; }

        /// <summary>
        /// Sub report Id
        /// </summary>
        [XmlAttribute("factoryId")]
        public string FactoryId { get; set; }

        /// <summary>
        /// Sub Report KeyName property
        /// </summary>
        [XmlAttribute("keyName")]
        public string KeyName { get; set; }

        /// <summary>
        /// Sub report default title
        /// </summary>
        [XmlAttribute("defaultTitle")]
        public string DefaultTitle { get; set; }

        /// <summary>
        /// Sub element, element null when this subreport is a parent
        /// </summary>
        [XmlArrayItem("SubReportElement", typeof(string))]
        [XmlArray("SubReportElements")]
        public List<string> SubReportElements { get; set; }

        /// <summary>
        /// Child Subreport
        /// </summary>
        [XmlArray("Children")]
        [XmlArrayItem("SubReport", typeof(SubReport))]
        public List<SubReport> Children { get; set; }

        /// <summary>
        /// This attribute is used to hide a subreport.
        /// True->The subreport and its children won't be visible in the report settings.
        /// False->The subreport is visible with unchecked checkbox.
        /// </summary>
        [XmlAttribute("hideInReportSetting")]
        public bool HideInReportSetting { get; set; }

        /// <summary>
        /// Optional parameter string. 
        /// Only used by subreport which need dynamic generation.
        /// </summary>
        [XmlAttribute("parameter")]
        public string Parameter { get; set; }

        /// <summary>
        /// Optional parameter in the data base.
        /// Only used by subreport which need a parameter in the data base.
        /// </summary>
        [XmlElement("ParameterBool")]
        public ParameterBool ParameterBool { get; set; }

        /// <summary>
        /// The tag is used to describe a data selection collection.
        /// </summary>
        [XmlElement("DataSelection")]
        public DataSelection DataSelection { get; set; }

        /// <summary>
        /// Subreport selection with no data will be hidden.
        /// </summary>
        [XmlAttribute("hideWhenEmpty")]
        public bool HideWhenEmpty { get; set; }
    }
}
