using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// The configuration structure of an expansion module as the controller's bus expects it: field name to value text.
    /// Reading a field the catalogue does not give returns null.
    /// </summary>
    public class DeviceConfigurationStructure
    {
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>Gets or sets the value text of a field; null when the field is absent.</summary>
        public string this[string name]
        {
            get
            {
                string value;
                return _fields.TryGetValue(name, out value) ? value : null;
            }
            set
            {
                _fields[name] = value;
            }
        }

        /// <summary>Gets the number of fields given.</summary>
        public int Count
        {
            get { return _fields.Count; }
        }
    }
}
