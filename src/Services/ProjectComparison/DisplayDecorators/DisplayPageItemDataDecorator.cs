using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison.DisplayDecorators
{
    /// <summary>
    /// Turns an element of a display page into key and value pairs: one pair per property of the element that
    /// has a value (a row of the report gives the properties its table shows).
    /// </summary>
    internal class DisplayPageItemDataDecorator : IDisplayPageItemDataDecorator
    {
        private readonly object _item;

        /// <summary>
        /// Creates the decorator of <paramref name="item"/>.
        /// </summary>
        public DisplayPageItemDataDecorator(object item)
        {
            _item = item;
        }

        /// <summary>
        /// Returns the element's properties that have a value, as key and value pairs.
        /// </summary>
        public IEnumerable<KeyValueData> ConvertToKeyValues()
        {
            var values = new List<KeyValueData>();
            var keyValue = _item as KeyValueData;
            if (keyValue != null)
            {
                values.Add(keyValue);
                return values;
            }
            if (_item == null)
            {
                return values;
            }
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(_item))
            {
                object value = property.GetValue(_item);
                if (value != null)
                {
                    values.Add(new KeyValueData(property.DisplayName, System.Convert.ToString(value, CultureInfo.CurrentCulture)));
                }
            }
            return values;
        }
    }
}
