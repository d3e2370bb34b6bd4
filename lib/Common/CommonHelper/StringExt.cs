namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Forms of words read from files.
    /// </summary>
    public static class StringExt
    {
        /// <summary>
        /// Gets the text with its first letter in upper case ("even" gives "Even"); null or empty stays as it is.
        /// </summary>
        /// <param name="value">The text.</param>
        public static string CapitalizeFirstLetter(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return char.ToUpperInvariant(value[0]) + value.Substring(1);
        }
    }
}
