using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// The general properties of the project's display: its settings, the objects its F1 and F2 keys drive and its
    /// home page.
    /// </summary>
    public class ReportDisplayGeneralPropertiesData
    {
        private readonly object _displayConfiguration;

        /// <summary>
        /// Creates the data of <paramref name="displayConfiguration"/>.
        /// </summary>
        /// <param name="displayConfiguration">The display configuration of the project.</param>
        /// <param name="printOnlyUsedItems">Whether only the items used are printed.</param>
        public ReportDisplayGeneralPropertiesData(object displayConfiguration, bool printOnlyUsedItems)
        {
            _displayConfiguration = displayConfiguration;
            PrintOnlyUsedItems = printOnlyUsedItems;
            F1Key = Read("F1Key");
            F2Key = Read("F2Key");
            OperatorInterfaceHomePage = Read("OperatorInterfaceHomePage");
        }

        /// <summary>Gets whether only the items used are printed.</summary>
        public bool PrintOnlyUsedItems { get; private set; }

        /// <summary>Gets the object the F1 key drives.</summary>
        public string F1Key { get; private set; }

        /// <summary>Gets the object the F2 key drives.</summary>
        public string F2Key { get; private set; }

        /// <summary>Gets or sets the display's home page.</summary>
        public string OperatorInterfaceHomePage { get; set; }

        /// <summary>
        /// Returns the display's settings as label/value rows, with its home page.
        /// </summary>
        public IEnumerable<KeyValueData> ToValues()
        {
            List<KeyValueData> values = ReportSettings.ToKeyValues(_displayConfiguration)
                .Where(v => v.Key != "OperatorInterfaceHomePage").ToList();
            values.Add(new KeyValueData("OperatorInterfaceHomePage", OperatorInterfaceHomePage));
            return values;
        }

        private string Read(string name)
        {
            PropertyDescriptor property = _displayConfiguration == null ? null : TypeDescriptor.GetProperties(_displayConfiguration).Find(name, false);
            return property == null ? null : System.Convert.ToString(property.GetValue(_displayConfiguration), CultureInfo.InvariantCulture);
        }
    }
}
