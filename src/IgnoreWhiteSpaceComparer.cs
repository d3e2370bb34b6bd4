namespace JaldeMex.Automation.SoMachineBasic.Business
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Compares two texts (IL lines) as equal when they differ only in white space.
    /// </summary>
    public class IgnoreWhiteSpaceComparer : IEqualityComparer<string>
    {
        /// <summary>
        /// Gets the shared instance.
        /// </summary>
        public static readonly IgnoreWhiteSpaceComparer Instance = new IgnoreWhiteSpaceComparer();

        /// <summary>
        /// Tells whether both texts are equal once their white space is removed.
        /// </summary>
        public bool Equals(string x, string y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }

            return RemoveWhiteSpace(x) == RemoveWhiteSpace(y);
        }

        /// <summary>
        /// Gives a hash code of the text without its white space.
        /// </summary>
        public int GetHashCode(string obj)
        {
            return obj == null ? 0 : RemoveWhiteSpace(obj).GetHashCode();
        }

        private static string RemoveWhiteSpace(string text)
        {
            return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }
    }
}
