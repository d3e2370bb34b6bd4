namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// Reads single characteristics of a catalogue device by name, as the code generator sees them.
    /// </summary>
    public interface ICliCatalogService
    {
        /// <summary>Reads a property as an unsigned short; returns false and leaves the value when it is absent.</summary>
        bool GetUshortProperty(string reference, string propertyName, ref ushort value);

        /// <summary>Reads a property as text; returns false and leaves the value when it is absent.</summary>
        bool GetStringProperty(string reference, string propertyName, ref string value);

        /// <summary>Reads a property as an integer; returns false and leaves the value when it is absent.</summary>
        bool GetIntProperty(string reference, string propertyName, ref int value);
    }
}
