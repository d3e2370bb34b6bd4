namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A row of a table of up to five text columns (Value1 … Value5).
    /// </summary>
    public class MultiValueData : TableListData
    {
        /// <summary>Gets or sets the first column's text.</summary>
        public string Value1 { get; set; }

        /// <summary>Gets or sets the second column's text.</summary>
        public string Value2 { get; set; }

        /// <summary>Gets or sets the third column's text.</summary>
        public string Value3 { get; set; }

        /// <summary>Gets or sets the fourth column's text.</summary>
        public string Value4 { get; set; }

        /// <summary>Gets or sets the fifth column's text.</summary>
        public string Value5 { get; set; }
    }
}
