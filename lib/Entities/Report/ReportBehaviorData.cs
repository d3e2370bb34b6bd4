using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The controller's behavior settings of the project (start mode, watchdog, fallback …), at its functional level.
    /// </summary>
    public class ReportBehaviorData
    {
        private readonly List<KeyValueData> _values;

        /// <summary>
        /// Creates the data of <paramref name="cpuBehavior"/> at <paramref name="managementLevel"/>.
        /// </summary>
        public ReportBehaviorData(ManagementLevel managementLevel, object cpuBehavior)
        {
            _values = new List<KeyValueData>
            {
                new KeyValueData("Functional level", managementLevel.ToString())
            };
            if (cpuBehavior != null)
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(cpuBehavior))
                {
                    object value = property.GetValue(cpuBehavior);
                    if (value != null && (value is string || value.GetType().IsPrimitive || value.GetType().IsEnum))
                    {
                        string text = value is bool ? ((bool)value ? LocalizationResources.Yes : LocalizationResources.No) : System.Convert.ToString(value, CultureInfo.CurrentCulture);
                        _values.Add(new KeyValueData(property.DisplayName, text));
                    }
                }
            }
        }

        /// <summary>
        /// Gets whether there is no behavior setting to print.
        /// </summary>
        public bool IsEmpty
        {
            get { return _values.Count <= 1; }
        }

        /// <summary>
        /// Returns the settings as label/value rows.
        /// </summary>
        public IEnumerable<KeyValueData> ToValues()
        {
            return _values.ToList();
        }
    }
}
