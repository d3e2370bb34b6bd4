namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// Text helpers for the names shown beside entities.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Puts the text between parentheses ("TM221CE16R" gives "(TM221CE16R)"); empty text
        /// stays empty.
        /// </summary>
        public static string InsideParenthesis(this string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : "(" + text + ")";
        }

        /// <summary>
        /// Gives the text as a label, ended by a colon ("Rung" gives "Rung:"); a text already
        /// ending with a colon is kept as it is, and empty text stays empty.
        /// </summary>
        public static string WithColon(this string text)
        {
            if (string.IsNullOrEmpty(text) || text.EndsWith(":"))
            {
                return text ?? string.Empty;
            }

            return text + ":";
        }

        /// <summary>
        /// Gives a label without its ending colon ("F1:" gives "F1"); any other text is kept as it is.
        /// </summary>
        public static string RemoveColon(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }

            return text.TrimEnd().TrimEnd(':').TrimEnd();
        }
    }
}
