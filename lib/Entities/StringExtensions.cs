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
    }
}
