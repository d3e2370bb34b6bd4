using JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization;
using System.Collections.Generic;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// The descriptive part of a catalogue device: name (its reference), description, image and family codes.
    /// </summary>
    public class DeviceInformations
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInformations"/> class.
        /// </summary>
        public DeviceInformations()
        {
            Family = new List<string>();
        }

        /// <summary>Gets or sets the name of the device; its default text is the reference.</summary>
        public GlobalObject<string> Name { get; set; }

        /// <summary>Gets or sets the description of the device.</summary>
        public GlobalObject<string> Description { get; set; }

        /// <summary>Gets or sets the image file of the device, relative to the catalogue resource path.</summary>
        public GlobalObject<string> Image { get; set; }

        /// <summary>Gets the family codes ("vendor:product") of the device.</summary>
        public List<string> Family { get; private set; }
    }
}
