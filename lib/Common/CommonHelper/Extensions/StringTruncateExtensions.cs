namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.Extensions
{
    /// <summary>
    /// Shortening of texts shown in titles and headers.
    /// </summary>
    public static class StringTruncateExtensions
    {
        /// <summary>
        /// Gets the text cut to at most <paramref name="maxLength"/> characters, the cut end replaced by
        /// <paramref name="ellipsis"/>; a shorter text is returned as it is.
        /// </summary>
        /// <param name="value">The text.</param>
        /// <param name="maxLength">The greatest length of the result.</param>
        /// <param name="ellipsis">The text put at the end of a cut text.</param>
        public static string Truncate(this string value, int maxLength, string ellipsis)
        {
            if (value == null || value.Length <= maxLength)
            {
                return value;
            }
            ellipsis = ellipsis ?? string.Empty;
            if (ellipsis.Length >= maxLength)
            {
                return value.Substring(0, maxLength);
            }
            return value.Substring(0, maxLength - ellipsis.Length) + ellipsis;
        }
    }
}
