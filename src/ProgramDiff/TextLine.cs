namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    using System;

    /// <summary>
    /// Text for Differently
    /// </summary>
    /// <remarks>
    /// Now the program working efficiently for plain text.
    /// </remarks>
    public class TextLine : IComparable
    {
        /// <summary>
        /// The hash id
        /// </summary>
        private readonly int _hash;

        /// <summary>
        /// Gets or sets The Line Text.
        /// </summary>
        public string Line
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the TextLine
        /// </summary>
        /// <param name="str">
        /// Source Text.
        /// </param>
        public TextLine(string str)
        {
            // Tabs become four spaces only in the stored text; the hash below is taken from the
            // unchanged string.
            this.Line = str.Replace("\t", "    ");
            this._hash = str.GetHashCode();
        }

        /// <summary>
        /// Using For Compare two strings Hash ID. Accept Minus Number, Zero, Positive Number.
        /// </summary>
        /// <param name="obj">
        /// Other Object For Compare
        /// </param>
        /// <returns>
        /// Hash Compare Value;
        /// </returns>
        public int CompareTo(object obj)
        {
            // Lines compare by hash only, so two different lines with the same hash are treated as
            // equal, and the ordering is not by text.
            return this._hash.CompareTo(((TextLine)obj)._hash);
        }
    }
}
