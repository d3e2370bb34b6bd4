using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// Reads single characteristics (detail fields) of a catalogue device by name.
    /// </summary>
    public class CliCatalogService : ICliCatalogService
    {
        private readonly ICatalogueService _catalogueService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CliCatalogService"/> class.
        /// </summary>
        /// <param name="catalogueService">The catalogue read.</param>
        public CliCatalogService(ICatalogueService catalogueService)
        {
            _catalogueService = catalogueService;
        }

        /// <summary>Reads a property as an unsigned short; returns false and leaves the value when it is absent.</summary>
        public bool GetUshortProperty(string reference, string propertyName, ref ushort value)
        {
            string text = GetText(reference, propertyName);
            ushort result;
            if (text != null && ushort.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                value = result;
                return true;
            }
            return false;
        }

        /// <summary>Reads a property as text; returns false and leaves the value when it is absent.</summary>
        public bool GetStringProperty(string reference, string propertyName, ref string value)
        {
            string text = GetText(reference, propertyName);
            if (text != null)
            {
                value = text;
                return true;
            }
            return false;
        }

        /// <summary>Reads a property as an integer; returns false and leaves the value when it is absent.</summary>
        public bool GetIntProperty(string reference, string propertyName, ref int value)
        {
            string text = GetText(reference, propertyName);
            int result;
            if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                value = result;
                return true;
            }
            return false;
        }

        private string GetText(string reference, string propertyName)
        {
            Device device = _catalogueService.GetCatalogueItem(reference);
            string text;
            if (device != null && device.Details.TryGetValue(propertyName, out text))
            {
                return text;
            }
            return null;
        }
    }
}
