using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections
{
    /// <summary>
    /// Event data of a cleared collection: the items it held.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class NotifyCollectionClearedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotifyCollectionClearedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="clearedItems">The items the collection held.</param>
        public NotifyCollectionClearedEventArgs(IList<T> clearedItems)
        {
            ClearedItems = clearedItems;
        }

        /// <summary>
        /// Gets the items the collection held.
        /// </summary>
        public IList<T> ClearedItems { get; }
    }
}
