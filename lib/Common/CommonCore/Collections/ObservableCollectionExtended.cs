using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections
{
    /// <summary>
    /// Observable collection that also tells which items a <see cref="Collection{T}.Clear"/> removed
    /// (the reset notification of <see cref="ObservableCollection{T}"/> carries none).
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public class ObservableCollectionExtended<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableCollectionExtended{T}"/> class.
        /// </summary>
        public ObservableCollectionExtended()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableCollectionExtended{T}"/> class with items.
        /// </summary>
        /// <param name="items">The items.</param>
        public ObservableCollectionExtended(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>
        /// Occurs after the collection was cleared, with the items it held.
        /// </summary>
        public event EventHandler<NotifyCollectionClearedEventArgs<T>> CollectionCleared;

        /// <summary>
        /// Removes every item, then raises <see cref="CollectionCleared"/>.
        /// </summary>
        protected override void ClearItems()
        {
            var clearedItems = new List<T>(Items);
            base.ClearItems();
            CollectionCleared?.Invoke(this, new NotifyCollectionClearedEventArgs<T>(clearedItems));
        }
    }
}
