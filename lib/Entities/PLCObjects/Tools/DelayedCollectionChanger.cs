using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools
{
    /// <summary>
    /// Changes a collection now or after a delay: delayed additions and removals are gathered and
    /// applied together once the delay passed without new ones, then ReferencedCollectionUpdated
    /// is raised. The collection is changed under a lock on it.
    /// </summary>
    public class DelayedCollectionChanger<T> : IDisposable
    {
        #region Fields

        private readonly ICollection<T> _collection;
        private readonly TimeSpan _delay;
        private readonly List<KeyValuePair<bool, T>> _pending = new List<KeyValuePair<bool, T>>();
        private readonly object _pendingLock = new object();
        private readonly Timer _timer;

        #endregion

        /// <summary>
        /// Raised after the collection was changed.
        /// </summary>
        public event EventHandler ReferencedCollectionUpdated;

        /// <summary>
        /// Creates the changer of <paramref name="collection"/>; delayed changes wait <paramref name="delay"/>.
        /// </summary>
        public DelayedCollectionChanger(ICollection<T> collection, TimeSpan delay)
        {
            _collection = collection;
            _delay = delay;
            _timer = new Timer(state => ApplyPending(), null, Timeout.Infinite, Timeout.Infinite);
        }

        #region Immediate changes

        /// <summary>Adds the items now.</summary>
        public void AddRange(IEnumerable<T> items)
        {
            Change(items, true);
        }

        /// <summary>Removes the items now.</summary>
        public void RemoveRange(IEnumerable<T> items)
        {
            Change(items, false);
        }

        /// <summary>Empties the collection now (pending changes stay).</summary>
        public void ClearCollection()
        {
            lock (_collection)
            {
                _collection.Clear();
            }

            OnUpdated();
        }

        #endregion

        #region Delayed changes

        /// <summary>Adds the item after the delay.</summary>
        public void AddDelayed(T item)
        {
            Queue(new[] { item }, true);
        }

        /// <summary>Removes the item after the delay.</summary>
        public void RemoveDelayed(T item)
        {
            Queue(new[] { item }, false);
        }

        /// <summary>Adds the items after the delay.</summary>
        public void AddRangeDelayed(IEnumerable<T> items)
        {
            Queue(items, true);
        }

        /// <summary>Removes the items after the delay.</summary>
        public void RemoveRangeDelayed(IEnumerable<T> items)
        {
            Queue(items, false);
        }

        /// <summary>Drops the changes not applied yet.</summary>
        public void ClearPending()
        {
            lock (_pendingLock)
            {
                _pending.Clear();
            }
        }

        #endregion

        /// <summary>Stops the timer.</summary>
        public void Dispose()
        {
            _timer.Dispose();
        }

        private void Queue(IEnumerable<T> items, bool add)
        {
            lock (_pendingLock)
            {
                _pending.AddRange((items ?? Enumerable.Empty<T>()).Select(item => new KeyValuePair<bool, T>(add, item)));
            }

            _timer.Change(_delay, Timeout.InfiniteTimeSpan);
        }

        private void ApplyPending()
        {
            List<KeyValuePair<bool, T>> changes;
            lock (_pendingLock)
            {
                changes = _pending.ToList();
                _pending.Clear();
            }

            if (changes.Count == 0)
            {
                return;
            }

            lock (_collection)
            {
                foreach (KeyValuePair<bool, T> change in changes)
                {
                    if (change.Key)
                    {
                        _collection.Add(change.Value);
                    }
                    else
                    {
                        _collection.Remove(change.Value);
                    }
                }
            }

            OnUpdated();
        }

        private void Change(IEnumerable<T> items, bool add)
        {
            var list = (items ?? Enumerable.Empty<T>()).ToList();
            lock (_collection)
            {
                foreach (T item in list)
                {
                    if (add)
                    {
                        _collection.Add(item);
                    }
                    else
                    {
                        _collection.Remove(item);
                    }
                }
            }

            OnUpdated();
        }

        private void OnUpdated()
        {
            EventHandler handler = ReferencedCollectionUpdated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
