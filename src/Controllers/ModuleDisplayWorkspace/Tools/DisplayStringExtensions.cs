namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Tools
{
    /// <summary>
    /// Checks of the texts sent to the remote graphic terminal.
    /// </summary>
    public static class DisplayStringExtensions
    {
        /// <summary>
        /// Gives the index of the first character the terminal can't show, or -1 when it can show
        /// them all: with <paramref name="asciiOnly"/> only printable ASCII (space to '~') is
        /// accepted, otherwise any character but control characters and lone surrogates. The
        /// <paramref name="allowed"/> characters (the line breaks of a text shown on several lines) pass.
        /// </summary>
        public static int IsSerializable(this string text, bool asciiOnly, params char[] allowed)
        {
            if (string.IsNullOrEmpty(text))
            {
                return -1;
            }
            for (int i = 0; i < text.Length; i++)
            {
                char character = text[i];
                if (System.Array.IndexOf(allowed, character) >= 0)
                {
                    continue;
                }
                if (asciiOnly)
                {
                    if (character < ' ' || character > '~')
                    {
                        return i;
                    }
                }
                else if (char.IsControl(character)
                         || (char.IsHighSurrogate(character) && (i + 1 >= text.Length || !char.IsLowSurrogate(text[i + 1])))
                         || (char.IsLowSurrogate(character) && (i == 0 || !char.IsHighSurrogate(text[i - 1]))))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
