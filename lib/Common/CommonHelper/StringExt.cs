namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Text helpers.
    /// </summary>
    public static class StringExt
    {
        /// <summary>
        /// Returns the text with its first letter in upper case ("even" gives "Even").
        /// </summary>
        public static string CapitalizeFirstLetter(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }
    }
}
