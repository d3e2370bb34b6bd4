using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Groups together information about a particular selection.
    /// </summary>
    public class DataSelection
    {
        /// <summary>
        /// Gets or sets a value indicating whether this selection will be only used by default on the selection display.
        /// </summary>
        [XmlAttribute("usedOnlyByDefault")]
        public bool UsedOnlyByDefault { get; set; }

        /// <summary>
        /// Gets or sets the key in the resource associated to this data selection.
        /// </summary>
        [XmlAttribute("keyName")]
        public string KeyName { get; set; }

        /// <summary>
        /// Gets the label of the data selection.
        /// </summary>
        public string Name
        {
            get
            {
                // Starts empty so that a missing key and a key without a resource both fall
                // through to the default name.
                var selectionName = string.Empty;
                // Labels have been moved to resources to be translated.
                if (!string.IsNullOrEmpty(KeyName))
                {
                    selectionName = LocalizationResources.ResourceManager.GetString(KeyName);
                }

                // Check on resources default label occurs only if the resource string is not found.
                if (string.IsNullOrEmpty(selectionName))
                {
                    selectionName = LocalizationResources.DataSelectionDefaultName;
                }

                return selectionName;
            }
        }
    }
}
