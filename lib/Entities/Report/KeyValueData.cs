namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A row of a two-column table: a label and its value.
    /// </summary>
    public class KeyValueData : TableListData
    {
        /// <summary>
        /// Creates the row.
        /// </summary>
        /// <param name="key">The label.</param>
        /// <param name="value">The value.</param>
        public KeyValueData(string key, string value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public string Value { get; private set; }
    }
}
