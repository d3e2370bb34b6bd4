using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Gathers information about dynamic typed factories.
    /// </summary>
    public class Factory
    {
        #region Parameters

        /// <summary>
        /// Gets or sets the identifier of the factory.
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the assembly name for factory.
        /// </summary>
        [XmlAttribute("assemblyName")]
        public string AssemblyName { get; set; }

        /// <summary>
        /// Gets or sets the type name for factory.
        /// </summary>
        [XmlAttribute("typeName")]
        public string TypeName { get; set; }
        #endregion
    }
}
