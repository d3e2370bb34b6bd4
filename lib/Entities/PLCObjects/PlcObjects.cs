using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// The addressable objects of a project (%M, %MW, %KW, %I, %Q, %TM, %C, function blocks,
    /// custom symbols …), found by address or by symbol. The index is rebuilt when the project is
    /// (re)loaded or an object collection is resized through <see cref="UpdateCollection{T}"/>.
    /// </summary>
    public partial class PlcObjects : IDisposable
    {
        #region Fields

        private static int _collectionsVersion;
        private readonly List<INotifyCollectionChanged> _watchedCollections = new List<INotifyCollectionChanged>();

        private readonly ProjectDescriptor _project;
        private readonly object _sync = new object();
        private Dictionary<string, BasePlcObject> _byAddress;
        private int _indexVersion = -1;
        private bool _disposed;
        private bool _delaying;
        private bool _invalidatePending;
        private bool _watching = true;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the object collections of the project changed (objects added or removed).
        /// </summary>
        public event EventHandler BaseEntityCollectionChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the index of the objects of <paramref name="project"/>.
        /// </summary>
        public PlcObjects(ProjectDescriptor project)
            : this(project, null)
        {
        }

        /// <summary>
        /// Creates the index of the objects of <paramref name="project"/>; <paramref name="owner"/>
        /// is the context the index belongs to, if any.
        /// </summary>
        public PlcObjects(ProjectDescriptor project, ISoMachineBasicContext owner)
        {
            _project = project;
            if (_project != null)
            {
                _project.NewProjectLoaded += OnProjectChanged;
                _project.NewProjectReLoaded += OnProjectChanged;
            }
        }

        #endregion

        #region Collections

        /// <summary>
        /// Brings <paramref name="collection"/> to <paramref name="count"/> items: items past the
        /// count are removed (and disposed), missing ones are made by <paramref name="create"/>
        /// from their index.
        /// </summary>
        public static void UpdateCollection<T>(int count, IList<T> collection, Func<int, T> create)
        {
            if (collection == null)
            {
                return;
            }

            count = Math.Max(0, count);
            while (collection.Count > count)
            {
                T removed = collection[collection.Count - 1];
                collection.RemoveAt(collection.Count - 1);
                var disposable = removed as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            while (collection.Count < count)
            {
                collection.Add(create(collection.Count));
            }

            System.Threading.Interlocked.Increment(ref _collectionsVersion);
        }

        /// <summary>
        /// Tells the index that objects were added to or removed from the project.
        /// </summary>
        public void Invalidate()
        {
            lock (_sync)
            {
                _byAddress = null;
                if (_delaying)
                {
                    // Raised once by ExecuteDelayedUserFunctionBlockActions.
                    _invalidatePending = true;
                    return;
                }
            }

            EventHandler handler = BaseEntityCollectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts gathering the changes of the object collections (user function blocks added or
        /// removed): the change notification is held until
        /// <see cref="ExecuteDelayedUserFunctionBlockActions"/>.
        /// </summary>
        public void InitializeDelayedUserFunctionBlockActions()
        {
            lock (_sync)
            {
                _delaying = true;
            }
        }

        /// <summary>
        /// Stops gathering and tells the subscribers once if the collections changed meanwhile.
        /// </summary>
        public void ExecuteDelayedUserFunctionBlockActions()
        {
            bool pending;
            lock (_sync)
            {
                _delaying = false;
                pending = _invalidatePending;
                _invalidatePending = false;
            }

            if (pending)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Stops following the object collections of the project (while a user function or
        /// block is rebuilt); queries still see the objects.
        /// </summary>
        public void UnsubscribeAllUserFunctionHandlers()
        {
            _watching = false;
            UnwatchCollections();
            lock (_sync)
            {
                _byAddress = null;
            }
        }

        /// <summary>
        /// Follows the object collections of the project again and tells the subscribers.
        /// </summary>
        public void SubscribeAllUserFunctionHandlers()
        {
            _watching = true;
            Invalidate();
        }

        private void OnProjectChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        #endregion

        #region Queries

        /// <summary>
        /// Gets every addressable object of the project.
        /// </summary>
        public IEnumerable<BasePlcObject> AllPlcObjects()
        {
            return Index().Values.ToList();
        }

        /// <summary>
        /// Gets the objects that carry a symbol.
        /// </summary>
        public IEnumerable<BasePlcObject> GetObjectsWithSymbols()
        {
            return AllPlcObjects().Where(o => !string.IsNullOrEmpty(o.Symbol)).ToList();
        }

        /// <summary>
        /// Gets the object of an address (or of a symbol), custom symbols included.
        /// </summary>
        public BasePlcObject GetPlcObject(string descriptor)
        {
            return GetPlcObject(descriptor, true, true);
        }

        /// <summary>
        /// Gets the object of an address (or of a symbol); custom symbols are found when
        /// <paramref name="includeCustomSymbols"/> is set.
        /// </summary>
        public BasePlcObject GetPlcObject(string descriptor, bool includeCustomSymbols)
        {
            return GetPlcObject(descriptor, includeCustomSymbols, true);
        }

        /// <summary>
        /// Gets the object of an address, or of a symbol when <paramref name="searchSymbol"/> is
        /// set; a bit extraction ("%MW3:X2") gives its word. Custom symbols are found when
        /// <paramref name="includeCustomSymbols"/> is set. Null when none.
        /// </summary>
        public BasePlcObject GetPlcObject(string descriptor, bool includeCustomSymbols, bool searchSymbol)
        {
            if (string.IsNullOrWhiteSpace(descriptor))
            {
                return null;
            }

            string key = Normalize(descriptor);
            BasePlcObject found = Lookup(key);
            if (found == null)
            {
                int bitExtraction = key.IndexOf(":X", StringComparison.Ordinal);
                if (bitExtraction > 0)
                {
                    found = Lookup(key.Substring(0, bitExtraction));
                }
            }

            if (found == null && searchSymbol && !descriptor.TrimStart().StartsWith("%", StringComparison.Ordinal))
            {
                found = FindBySymbol(descriptor.Trim());
            }

            if (found is CustomSymbol && !includeCustomSymbols)
            {
                return null;
            }

            return found;
        }

        /// <summary>
        /// Gets the objects of several addresses or symbols (none for those not found).
        /// </summary>
        public IEnumerable<BasePlcObject> GetPlcObjects(IEnumerable<string> descriptors)
        {
            return descriptors.Select(d => GetPlcObject(d, true, true)).Where(o => o != null).ToList();
        }

        /// <summary>
        /// Gets the object of an address with the objects that stand for its bits ("%MW3" gives
        /// %MW3 and the objects whose address is "%MW3:Xn"); a bit address gives its word too.
        /// </summary>
        public IList<BasePlcObject> GetPlcObjectAndBitExtractions(string address)
        {
            var found = new List<BasePlcObject>();
            BasePlcObject plcObject = GetPlcObject(address, false, true);
            if (plcObject == null)
            {
                return found;
            }

            found.Add(plcObject);
            string prefix = Normalize(plcObject.Address) + ":X";
            found.AddRange(Index().Where(pair => pair.Key.StartsWith(prefix, StringComparison.Ordinal) && !ReferenceEquals(pair.Value, plcObject))
                                  .Select(pair => pair.Value));
            return found;
        }

        /// <summary>
        /// Gets the addresses and symbols that begin with the typed text, addresses in address
        /// order then symbols in alphabetical order.
        /// </summary>
        public IEnumerable<string> GetWatchlistSuggestions(string typedText)
        {
            if (string.IsNullOrWhiteSpace(typedText))
            {
                return new List<string>();
            }

            string text = typedText.Trim();
            List<BasePlcObject> objects = AllPlcObjects().ToList();
            IEnumerable<string> addresses = objects.Where(o => !(o is CustomSymbol) && o.Address != null && o.Address.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                                                   .Select(o => o.Address)
                                                   .Distinct(StringComparer.OrdinalIgnoreCase)
                                                   .OrderBy(a => a, new Tools.MemoryComparator(true));
            IEnumerable<string> symbols = objects.Where(o => !string.IsNullOrEmpty(o.Symbol) && o.Symbol.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                                                 .Select(o => o.Symbol)
                                                 .Distinct(StringComparer.OrdinalIgnoreCase)
                                                 .OrderBy(symbol => symbol, StringComparer.OrdinalIgnoreCase);
            return addresses.Concat(symbols).ToList();
        }

        /// <summary>
        /// Tells whether an object of the project has the address; <paramref name="isAllocated"/>
        /// tells whether that object is allocated (the project's collections hold the allocated objects).
        /// </summary>
        public bool ContainsAddress(string address, out bool isAllocated)
        {
            BasePlcObject found = string.IsNullOrWhiteSpace(address) ? null : Lookup(Normalize(address));
            isAllocated = found != null && !(found is CustomSymbol);
            return isAllocated;
        }

        /// <summary>
        /// Tells whether the address is used somewhere.
        /// </summary>
        public bool IsAddressUsed(string address)
        {
            BasePlcObject found = string.IsNullOrWhiteSpace(address) ? null : Lookup(Normalize(address));
            return found != null && !(found is CustomSymbol) && found.Used;
        }

        /// <summary>
        /// Tells whether an object carries the symbol (symbols ignore case).
        /// </summary>
        public bool ContainsSymbol(string symbol)
        {
            return FindBySymbol(symbol) != null;
        }

        /// <summary>
        /// Gets the symbol of an address, or null.
        /// </summary>
        public string GetSymbol(string address)
        {
            BasePlcObject found = string.IsNullOrWhiteSpace(address) ? null : Lookup(Normalize(address));
            return found == null || string.IsNullOrEmpty(found.Symbol) ? null : found.Symbol;
        }

        /// <summary>
        /// Gets the comment of an address, or null.
        /// </summary>
        public string GetComment(string address)
        {
            BasePlcObject found = string.IsNullOrWhiteSpace(address) ? null : Lookup(Normalize(address));
            return found == null ? null : found.Comment;
        }

        /// <summary>
        /// Gets the address that carries the symbol, or null.
        /// </summary>
        public string GetAddress(string symbol)
        {
            BasePlcObject found = FindBySymbol(symbol);
            return found == null ? null : found.Address;
        }

        #endregion

        #region Symbols

        /// <summary>
        /// Gives a symbol and a comment to an address. An address no object has gets a custom
        /// symbol. Refused (false) when another address already carries the symbol.
        /// </summary>
        public bool Associate(string address, string symbol, string comment)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return false;
            }

            BasePlcObject owner = string.IsNullOrEmpty(symbol) ? null : FindBySymbol(symbol);
            BasePlcObject target = Lookup(Normalize(address));
            if (owner != null && !ReferenceEquals(owner, target))
            {
                return false;
            }

            if (target == null)
            {
                if (_project == null || _project.SoftwareConfiguration == null)
                {
                    return false;
                }

                var custom = new CustomSymbol { Address = address.Trim(), Index = _project.SoftwareConfiguration.CustomSymbols.Count };
                _project.SoftwareConfiguration.CustomSymbols.Add(custom);
                Invalidate();
                target = custom;
            }

            target.Symbol = symbol ?? string.Empty;
            if (comment != null)
            {
                target.Comment = comment;
            }

            return true;
        }

        /// <summary>
        /// Takes the symbol from the address when it carries it; a custom symbol left without
        /// symbol nor comment goes away.
        /// </summary>
        public void Dissociate(string address, string symbol)
        {
            BasePlcObject target = string.IsNullOrWhiteSpace(address) ? null : Lookup(Normalize(address));
            if (target == null || !string.Equals(target.Symbol, symbol, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            target.Symbol = string.Empty;
            RemoveIfEmptyCustomSymbol(target);
        }

        /// <summary>
        /// Takes symbol and comment from the address.
        /// </summary>
        public void DissociateSymbolAndComment(string address)
        {
            BasePlcObject target = string.IsNullOrWhiteSpace(address) ? null : Lookup(Normalize(address));
            if (target == null)
            {
                return;
            }

            target.Symbol = string.Empty;
            target.Comment = string.Empty;
            RemoveIfEmptyCustomSymbol(target);
        }

        private void RemoveIfEmptyCustomSymbol(BasePlcObject target)
        {
            var custom = target as CustomSymbol;
            if (custom != null && string.IsNullOrEmpty(custom.Symbol) && string.IsNullOrEmpty(custom.Comment)
                && _project != null && _project.SoftwareConfiguration.CustomSymbols.Remove(custom))
            {
                Invalidate();
            }
        }

        #endregion

        #region Usages

        /// <summary>
        /// Adds (or removes when <paramref name="add"/> is false) a usage on the object of the
        /// descriptor; false when no object has it.
        /// </summary>
        public bool UseDescriptor(string descriptor, string usage, bool add)
        {
            BasePlcObject target = GetPlcObject(descriptor, false, true);
            if (target == null)
            {
                return false;
            }

            if (add)
            {
                if (!target.Usages.Contains(usage))
                {
                    target.AddUsage(usage);
                }
            }
            else
            {
                target.RemoveUsage(usage);
            }

            return true;
        }

        /// <summary>
        /// Moves a usage: removed from the objects of <paramref name="oldAddresses"/> no longer in
        /// <paramref name="newAddresses"/>, added to the objects of the new ones.
        /// </summary>
        public void UpdateUsageOfUsedObjects(IEnumerable<string> newAddresses, IEnumerable<string> oldAddresses, string usage)
        {
            var added = new HashSet<string>((newAddresses ?? Enumerable.Empty<string>()).Where(a => !string.IsNullOrWhiteSpace(a)), StringComparer.OrdinalIgnoreCase);
            foreach (string address in (oldAddresses ?? Enumerable.Empty<string>()).Where(a => !string.IsNullOrWhiteSpace(a) && !added.Contains(a)).ToList())
            {
                UseDescriptor(address, usage, false);
            }

            foreach (string address in added)
            {
                UseDescriptor(address, usage, true);
            }
        }

        #endregion

        #region I/O scanner objects

        /// <summary>
        /// Makes an object an I/O scanner just created findable by its address.
        /// </summary>
        public void CreateIoScannerAddress(BasePlcObject ioScannerObject)
        {
            Invalidate();
        }

        /// <summary>
        /// Forgets an object an I/O scanner no longer exchanges: it goes away (disposed) and the
        /// index no longer finds it.
        /// </summary>
        public void RemoveIoScannerAddress(BasePlcObject ioScannerObject)
        {
            if (ioScannerObject != null)
            {
                ioScannerObject.Dispose();
            }

            Invalidate();
        }

        /// <summary>
        /// Makes the objects of an I/O scanner findable by their addresses.
        /// </summary>
        public void AddIoScannerEntities(IoScannerEntityBase ioScanner)
        {
            Invalidate();
        }

        /// <summary>
        /// Forgets the objects of an I/O scanner: they go away (disposed).
        /// </summary>
        public void RemoveIoScannerEntities(IoScannerEntityBase ioScanner)
        {
            if (ioScanner != null)
            {
                foreach (BasePlcObject plcObject in ioScanner.DigitalInputsIoScanner.Cast<BasePlcObject>().Concat(ioScanner.DigitalOutputsIoScanner)
                                                             .Concat(ioScanner.RegisterInputsIoScanner).Concat(ioScanner.RegisterOutputsIoScanner)
                                                             .Concat(ioScanner.RegisterInputsStatusIoScanner).Concat(ioScanner.RegisterDeviceStatusIoScanner)
                                                             .Concat(ioScanner.Drives).ToList())
                {
                    plcObject.Dispose();
                }
            }

            Invalidate();
        }

        #endregion

        #region Index

        private static string Normalize(string address)
        {
            return address.Trim().ToUpper(CultureInfo.InvariantCulture);
        }

        private BasePlcObject Lookup(string key)
        {
            BasePlcObject found;
            Dictionary<string, BasePlcObject> index = Index();
            if (index.TryGetValue(key, out found) && found.Address != null && Normalize(found.Address) == key)
            {
                return found;
            }

            if (found == null)
            {
                // The objects of user functions stand in their POUs, which the index doesn't walk; the controller
                // reads them by their compiled address.
                return _project == null ? null : _project.SoftwareConfiguration.UserFunctionPous.SelectMany(p => p.UserFunctionObjects)
                    .FirstOrDefault(o => key == Normalize(o.Address ?? string.Empty) || key == Normalize(o.CompiledAddress ?? string.Empty));
            }

            // The object was readdressed since the index was built.
            index = Rebuild();
            return index.TryGetValue(key, out found) ? found : null;
        }

        private BasePlcObject FindBySymbol(string symbol)
        {
            if (string.IsNullOrWhiteSpace(symbol))
            {
                return null;
            }

            string trimmed = symbol.Trim();
            return Index().Values.FirstOrDefault(o => string.Equals(o.Symbol, trimmed, StringComparison.OrdinalIgnoreCase));
        }

        private Dictionary<string, BasePlcObject> Index()
        {
            lock (_sync)
            {
                if (_byAddress != null && _indexVersion == _collectionsVersion && _watching)
                {
                    return _byAddress;
                }
            }

            return Rebuild();
        }

        private Dictionary<string, BasePlcObject> Rebuild()
        {
            var index = new Dictionary<string, BasePlcObject>(StringComparer.Ordinal);
            UnwatchCollections();
            if (_project != null && !_disposed)
            {
                foreach (BasePlcObject plcObject in Collect(_project, _watchedCollections))
                {
                    if (string.IsNullOrEmpty(plcObject.Address))
                    {
                        continue;
                    }

                    string key = Normalize(plcObject.Address);

                    // A configured object wins over a custom symbol left on the same address.
                    BasePlcObject existing;
                    if (!index.TryGetValue(key, out existing) || existing is CustomSymbol)
                    {
                        index[key] = plcObject;
                    }
                }
            }

            lock (_sync)
            {
                _byAddress = index;
                _indexVersion = _collectionsVersion;
            }

            return index;
        }

        private void UnwatchCollections()
        {
            lock (_sync)
            {
                foreach (INotifyCollectionChanged collection in _watchedCollections)
                {
                    collection.CollectionChanged -= OnWatchedCollectionChanged;
                }

                _watchedCollections.Clear();
            }
        }

        private void OnWatchedCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Invalidate();
        }

        private IEnumerable<BasePlcObject> Collect(ProjectDescriptor project, List<INotifyCollectionChanged> watched)
        {
            var found = new List<BasePlcObject>();
            var roots = new BaseEntity[] { project.SoftwareConfiguration, project.HardwareConfiguration };
            foreach (BaseEntity root in roots.Where(r => r != null))
            {
                root.Visit(entity =>
                {
                    var plcObject = entity as BasePlcObject;
                    if (plcObject != null)
                    {
                        found.Add(plcObject);
                    }

                    // Objects added to or removed from a list of the project reset the index.
                    if (!_watching)
                    {
                        return;
                    }

                    foreach (INotifyCollectionChanged collection in entity.GetChildCollections().OfType<INotifyCollectionChanged>())
                    {
                        collection.CollectionChanged += OnWatchedCollectionChanged;
                        watched.Add(collection);
                    }
                });
            }

            return found;
        }

        #endregion

        /// <summary>
        /// Stops following the project.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            UnwatchCollections();
            if (_project != null)
            {
                _project.NewProjectLoaded -= OnProjectChanged;
                _project.NewProjectReLoaded -= OnProjectChanged;
            }
        }
    }
}
