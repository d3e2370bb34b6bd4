namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Text helpers for names shown in titles and reports.
    /// </summary>
    public static class TextExtensions
    {
        /// <summary>
        /// Shortens a text to at most <paramref name="maxLength"/> characters, the last ones being
        /// <paramref name="ellipsis"/> when the text was cut ("LongProjectName".Truncate(8, "...") gives "LongP...").
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="maxLength">The longest result.</param>
        /// <param name="ellipsis">What marks the cut.</param>
        public static string Truncate(this string text, int maxLength, string ellipsis)
        {
            if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
            {
                return text;
            }
            ellipsis = ellipsis ?? string.Empty;
            if (ellipsis.Length >= maxLength)
            {
                return text.Substring(0, maxLength);
            }
            return text.Substring(0, maxLength - ellipsis.Length) + ellipsis;
        }
    }
}
