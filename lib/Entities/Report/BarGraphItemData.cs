namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A bar graph of a display page, printed as a label/value row (its text and variable): the
    /// variable it shows, whether the terminal may write it, and the variables or values giving the
    /// bar's minimum and maximum.
    /// </summary>
    public class BarGraphItemData : KeyValueData
    {
        /// <summary>
        /// Creates the row.
        /// </summary>
        /// <param name="text">The text shown beside the bar.</param>
        /// <param name="variable">The variable shown (its address).</param>
        /// <param name="hasWriteAccess">True when the terminal may write the variable.</param>
        /// <param name="minimum">The bar's minimum (a variable or a value).</param>
        /// <param name="maximum">The bar's maximum (a variable or a value).</param>
        public BarGraphItemData(string text, string variable, bool hasWriteAccess, string minimum, string maximum)
            : base(text, variable)
        {
            Variable = variable;
            HasWriteAccess = hasWriteAccess;
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>Gets the variable shown.</summary>
        public string Variable { get; private set; }

        /// <summary>Gets a value indicating whether the terminal may write the variable.</summary>
        public bool HasWriteAccess { get; private set; }

        /// <summary>Gets the bar's minimum.</summary>
        public string Minimum { get; private set; }

        /// <summary>Gets the bar's maximum.</summary>
        public string Maximum { get; private set; }
    }
}
