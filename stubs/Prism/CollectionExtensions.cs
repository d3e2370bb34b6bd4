// Stand-in for Prism 4 (Microsoft.Practices.Prism): the collection extension AddRange.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism
{
    /// <summary>Extensions on collections.</summary>
    public static class CollectionExtensions
    {
        /// <summary>Adds every item of <paramref name="items"/> to <paramref name="collection"/>.</summary>
        public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            foreach (var item in items)
            {
                collection.Add(item);
            }
            return collection;
        }
    }
}
