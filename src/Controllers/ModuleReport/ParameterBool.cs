using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Gathers information about boolean parameters.
    /// </summary>
    [XmlRoot("ParameterBool")]
    public class ParameterBool
    {
        /// <summary>
        /// Gets or sets the labels associated to the boolean true value.
        /// </summary>
        [XmlAttribute("labelTrue")]
        public string LabelTrue { get; set; }

        /// <summary>
        /// Gets or sets the labels associated to the boolean false value.
        /// </summary>
        [XmlAttribute("labelFalse")]
        public string LabelFalse { get; set; }

        /// <summary>
        /// Gets or sets the resource key associated to the label of the report parameter.
        /// </summary>
        [XmlAttribute("labelKeyName")]
        public string LabelkeyName { get; set; }

        /// <summary>
        /// Gets or sets the default value for the parameter.
        /// </summary>
        [XmlAttribute("defaultValue")]
        public bool DefaultValue { get; set; }

        /// <summary>
        /// Gets the localized name of the parameter.
        /// </summary>
        public string Label
        {
            get
            {
                // A missing key gives an empty label rather than a resource lookup.
                if (string.IsNullOrEmpty(LabelkeyName))
                {
                    return string.Empty;
                }

                // The resource manager returns null when the key is not found, so the label may be
                // null rather than empty.
                return LocalizationResources.ResourceManager.GetString(LabelkeyName);
            }
        }

        /// <summary>
        /// Gets the label associated to the boolean true value.
        /// </summary>
        public string LabelForTrue
        {
            get
            {
                // LabelTrue and LabelFalse hold resource keys, not display text; the localized
                // text is read from the resources.
                if (string.IsNullOrEmpty(LabelTrue))
                {
                    return string.Empty;
                }

                return LocalizationResources.ResourceManager.GetString(LabelTrue); ;
            }
        }

        /// <summary>
        /// Gets the label associated to the boolean false value.
        /// </summary>
        public string LabelForFalse
        {
            get
            {
                if (string.IsNullOrEmpty(LabelFalse))
                {
                    return string.Empty;
                }

                return LocalizationResources.ResourceManager.GetString(LabelFalse);
            }
        }
    }
}
