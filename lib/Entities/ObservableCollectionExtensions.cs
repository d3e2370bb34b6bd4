using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// Sorting of the observable collections the entities hold.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Puts the items of <paramref name="collection"/> in the order <paramref name="comparison"/> gives (items
        /// that compare equal keep their order), moving them in place so the collection stays the same object.
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, Comparison<T> comparison)
        {
            // OrderBy is a stable sort.
            var sorted = collection.OrderBy(item => item, Comparer<T>.Create(comparison)).ToList();
            for (int target = 0; target < sorted.Count; target++)
            {
                int current = target;
                while (!EqualityComparer<T>.Default.Equals(collection[current], sorted[target]))
                {
                    current++;
                }
                if (current != target)
                {
                    collection.Move(current, target);
                }
            }
        }
    }
}
