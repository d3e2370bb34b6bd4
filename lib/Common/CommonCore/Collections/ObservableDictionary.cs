/*
 * Keeps key-value entries in a private Dictionary and reports each change to observers. Every
 * change goes through the indexer setter, Add, Remove or Clear, which update the inner dictionary
 * first and then pass an event description to OnChanged. OnChanged raises CollectionChanged, then
 * PropertyChanged for Count, Item[], Keys and Values, so handlers see the state after the change.
 * Reads and enumeration go straight to the inner dictionary and raise nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections
{
    /// <summary>
    /// Dictionary that tells its observers when entries are added, replaced or removed.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys.</typeparam>
    /// <typeparam name="TValue">The type of the values.</typeparam>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds all entries and is changed only inside this class, so each change made through
        /// these members is followed by a notification.
        /// </summary>
        private readonly Dictionary<TKey, TValue> _dictionary;

        /// <summary>
        /// Initializes a new, empty instance of the <see cref="ObservableDictionary{TKey, TValue}"/> class.
        /// </summary>
        public ObservableDictionary()
        {
            _dictionary = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableDictionary{TKey, TValue}"/> class with the entries of a dictionary.
        /// </summary>
        /// <param name="dictionary">The entries.</param>
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            // Copies the entries, so later changes to the given dictionary are not seen here and
            // raise no event.
            _dictionary = new Dictionary<TKey, TValue>(dictionary);
        }

        /// <inheritdoc />
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
            set
            {
                TValue oldValue;
                // An existing key gives a Replace event carrying the new and the old pair; for
                // example, setting "a" from 1 to 2 reports (a,2) replacing (a,1).
                if (_dictionary.TryGetValue(key, out oldValue))
                {
                    _dictionary[key] = value;
                    OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, oldValue)));
                }
                else
                {
                    // A new key goes through Add, so observers get an Add event rather than a
                    // Replace.
                    Add(key, value);
                }
            }
        }

        /// <inheritdoc />
        public ICollection<TKey> Keys => _dictionary.Keys;

        /// <inheritdoc />
        public ICollection<TValue> Values => _dictionary.Values;

        /// <inheritdoc />
        public int Count => _dictionary.Count;

        /// <inheritdoc />
        public bool IsReadOnly => false;

        /// <inheritdoc />
        public void Add(TKey key, TValue value)
        {
            // A duplicate key throws here, before OnChanged, so a failed add raises no event.
            _dictionary.Add(key, value);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)));
        }

        /// <inheritdoc />
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        /// <inheritdoc />
        public bool Remove(TKey key)
        {
            TValue value;
            // The value is read before removal so the Remove event can carry the removed pair; a
            // missing key returns false and raises nothing.
            if (!_dictionary.TryGetValue(key, out value))
            {
                return false;
            }
            _dictionary.Remove(key);
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value)));
            return true;
        }

        /// <inheritdoc />
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes only when both key and value match: with {a:1}, removing (a,2) returns false
            // and keeps the entry.
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item) && Remove(item.Key);
        }

        /// <inheritdoc />
        public void Clear()
        {
            _dictionary.Clear();
            // Reset carries no items, and it is raised even when the dictionary was already empty.
            OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <inheritdoc />
        public bool ContainsKey(TKey key) => _dictionary.ContainsKey(key);

        /// <inheritdoc />
        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item);

        /// <inheritdoc />
        public bool TryGetValue(TKey key, out TValue value) => _dictionary.TryGetValue(key, out value);

        /// <inheritdoc />
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).CopyTo(array, arrayIndex);
        }

        /// <inheritdoc />
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _dictionary.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void OnChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
            // Item[] is the property name that WPF bindings watch for indexer changes.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Keys"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Values"));
        }
    }
}
