namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines SearchResultEventArgs event.
    /// </summary>
    public class SearchResultEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets IsAbout
        /// </summary>
        public string IsAbout { get; set; }

        /// <summary>
        /// Gets or sets Value
        /// </summary>
        public string Value { get; set; }
    }

    /// <summary>
    /// Determines wheter two <see cref="SearchResultEventArgs"/> are equals.
    /// </summary>
    public class SearchResultEventArgsEquality : EqualityComparer<SearchResultEventArgs>
    {
        /// <summary>
        /// Evaluates equality of two searches result arguments based on unique key.
        /// </summary>
        /// <param name="x">The <see cref="SearchResultEventArgs"/>.</param>
        /// <param name="y">The <see cref="SearchResultEventArgs"/>.</param>
        /// <returns><c>true</c> if both arguments are equal else <c>false</c>.</returns>
        public override bool Equals(SearchResultEventArgs x, SearchResultEventArgs y)
        {
            // Exactly one side being null means the two are not equal; this must come before the
            // member comparison below, which dereferences both.
            if ((x != null && y == null) || (x == null && y != null))
            {
                return false;
            }
            // Two nulls count as equal, matching the convention of the default comparer.
            if (x == null && y == null)
            {
                return true;
            }

            // Both IsAbout and Value must be non-null on x, because they are dereferenced here;
            // comparison is ordinal and case-sensitive through string.Equals.
            return x.IsAbout.Equals(y.IsAbout) && x.Value.Equals(y.Value);
        }

        /// <summary>
        /// Returns the sum of the hash codes of the 'IsAbout' and 'Value' properties.
        /// </summary>
        /// <param name="obj">The object looked at.</param>
        /// <returns>The combined hash code of the 'IsAbout' and 'Value' properties.</returns>
        public override int GetHashCode(SearchResultEventArgs obj)
        {
            // A null entry hashes to 0, so it still gets a consistent bucket in a dictionary or
            // set.
            if (obj != null)
            {
                // Summing the two hashes is consistent with Equals, because equal pairs give equal
                // sums. Swapped pairs such as ("a","b") and ("b","a") collide, but Equals still
                // tells them apart.
                return obj.IsAbout.GetHashCode() + obj.Value.GetHashCode();
            }

            return 0;
        }
    }
}
