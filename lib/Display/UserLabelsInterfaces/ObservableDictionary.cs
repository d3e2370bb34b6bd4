using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace JaldeMex.Automation.SoMachineBasic.Display.UserLabelsInterfaces
{
    /// <summary>
    /// Dictionary that announces its changes (a reset for every change) so a view bound to it is refreshed.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> _dictionary;

        /// <summary>
        /// Creates an empty dictionary.
        /// </summary>
        public ObservableDictionary()
        {
            _dictionary = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// Creates a dictionary holding a copy of the given pairs.
        /// </summary>
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            _dictionary = dictionary == null ? new Dictionary<TKey, TValue>() : new Dictionary<TKey, TValue>(dictionary);
        }

        /// <summary>
        /// Raised when an item is added, replaced or removed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raised when Count, Keys, Values or the indexer change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the value of a key; setting adds the key when it is missing.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
            set
            {
                TValue old;
                if (_dictionary.TryGetValue(key, out old) && Equals(old, value))
                {
                    return;
                }
                _dictionary[key] = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Gets the keys.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get { return _dictionary.Keys; }
        }

        /// <summary>
        /// Gets the values.
        /// </summary>
        public ICollection<TValue> Values
        {
            get { return _dictionary.Values; }
        }

        /// <summary>
        /// Gets the number of pairs.
        /// </summary>
        public int Count
        {
            get { return _dictionary.Count; }
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Adds a pair.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            _dictionary.Add(key, value);
            OnChanged();
        }

        /// <summary>
        /// Adds a pair.
        /// </summary>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        /// <summary>
        /// Removes a key.
        /// </summary>
        public bool Remove(TKey key)
        {
            bool removed = _dictionary.Remove(key);
            if (removed)
            {
                OnChanged();
            }
            return removed;
        }

        /// <summary>
        /// Removes a pair.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item) && Remove(item.Key);
        }

        /// <summary>
        /// Removes every pair.
        /// </summary>
        public void Clear()
        {
            _dictionary.Clear();
            OnChanged();
        }

        /// <summary>
        /// Tells whether the key is held.
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Tells whether the pair is held.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item);
        }

        /// <summary>
        /// Reads the value of a key.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Copies the pairs into an array.
        /// </summary>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Enumerates the pairs.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged()
        {
            var collectionChanged = CollectionChanged;
            if (collectionChanged != null)
            {
                collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs("Count"));
                propertyChanged(this, new PropertyChangedEventArgs("Item[]"));
                propertyChanged(this, new PropertyChangedEventArgs("Keys"));
                propertyChanged(this, new PropertyChangedEventArgs("Values"));
            }
        }
    }
}
