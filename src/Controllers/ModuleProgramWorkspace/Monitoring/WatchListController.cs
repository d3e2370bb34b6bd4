using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.Prism;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring
{
    /// <summary>
    /// WatchListController, it's a member of Global Controller
    /// </summary>
    public class WatchListController : BaseController<IWatchListView>
    {
        #region Consts

        /// <summary>
        /// Watched list maximal size.
        /// </summary>
        public const int WatchListMaxSize = 64;

        #endregion

        #region Events

        /// <summary>
        /// WatchListsChanged event.
        /// </summary>
        public event EventHandler<EventArgs> WatchListsChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Watch lists
        /// </summary>
        private readonly ObservableCollection<WatchListViewModel> _watchLists;

        /// <summary>
        /// Selected watch list.
        /// </summary>
        private WatchListViewModel _selectedWatchlist;

        /// <summary>
        /// New watched address.
        /// </summary>
        private string _newWatchedAddress;

        /// <summary>
        /// Selected watched object.
        /// </summary>
        private WatchListItemViewModel _selectedWatchedObject;

        /// <summary>
        /// Trace time base
        /// </summary>
        private TraceTimeBaseEnum _traceTimeBase;

        /// <summary>
        /// Is notification from _watchLists is available
        /// </summary>
        private bool _isNotificationAvailable;

        /// <summary>
        /// Indicates is it a monitoring or ddt monitoring all open project
        /// </summary>
        private readonly bool _isStaticController;

        /// <summary>
        /// Selected watch lists items.
        /// </summary>
        private List<WatchListItemViewModel> _selectedWatchedObjects;

        /// <summary>
        /// Indicates that the monitoring request is running.
        /// </summary>
        private bool _isTracing;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the collection of watch lists.
        /// </summary>
        public ObservableCollection<WatchListViewModel> WatchLists
        {
            get { return this._watchLists; }
        }

        /// <summary>
        /// Gets selected watchlists
        /// </summary>
        public ObservableCollection<WatchListViewModel> SelectedWatchLists { get; private set; }

        /// <summary>
        /// Gets and sets the selected watchlist.
        /// </summary>
        public WatchListViewModel SelectedWatchList
        {
            get { return this._selectedWatchlist; }
            set
            {
                if (this._selectedWatchlist != value)
                {
                    // The setter only switches lists when the value differs, and SelectWatchList
                    // always runs in single-selection mode, so it clears SelectedWatchLists.
                    SelectWatchList(value);
                }

                // Stay selected.
                if (this.SelectedWatchList != null)
                {
                    // This runs even when the value did not change, so setting the current list
                    // again marks it selected once more after the view has cleared the flag.
                    this.SelectedWatchList.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets new watched address.
        /// </summary>
        public string NewWatchedAddress
        {
            get { return this._newWatchedAddress; }
            set
            {
                if (this._newWatchedAddress != value)
                {
                    this._newWatchedAddress = value;
                    UpdateSuggestions();
                    RaisePropertyChanged("NewWatchedAddress");
                }
            }
        }

        /// <summary>
        /// Gets suggestions for new watched address.
        /// </summary>
        public ObservableCollection<string> Suggestions { get; private set; }

        /// <summary>
        /// Gets and sets the trace time base.
        /// </summary>
        public TraceTimeBaseEnum TraceTimeBase
        {
            get { return this._traceTimeBase; }
            set
            {
                if (this._traceTimeBase != value)
                {
                    this._traceTimeBase = value;
                    CurrentProject.SoftwareConfiguration.TraceTimeBase = value;
                    RaiseWatchListChanged();
                    RaisePropertyChanged("TraceTimeBase");
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected watch object.
        /// </summary>
        public WatchListItemViewModel SelectedWatchedObject
        {
            get { return this._selectedWatchedObject; }
            set
            {
                if (this._selectedWatchedObject != value)
                {
                    if (this._selectedWatchedObject != null)
                    {
                        this._selectedWatchedObject.IsSelected = false;
                    }

                    this._selectedWatchedObject = value;

                    if (this._selectedWatchedObject != null)
                    {
                        this._selectedWatchedObject.IsSelected = true;
                    }

                    RaisePropertyChanged("SelectedWatchedObject");
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected watch objects.
        /// </summary>
        public List<WatchListItemViewModel> SelectedWatchedObjects
        {
            get { return this._selectedWatchedObjects; }
            set
            {
                if (this._selectedWatchedObjects != value)
                {
                    this._selectedWatchedObjects = value;
                    RaisePropertyChanged("SelectedWatchedObjects");
                }
            }
        }

        /// <summary>
        /// Indicates if the monitoring is process or the monitoring all open project
        /// </summary>
        public bool IsStaticController
        {
            get { return this._isStaticController; }
        }

        public bool IsTracing
        {
            get
            {
                return this._isTracing;
            }
            set
            {
                if (this._isTracing != value)
                {
                    this._isTracing = value;
                    this.RaisePropertyChanged("IsTracing");
                }
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the WatchListController class.
        /// </summary>
        public WatchListController(bool isStaticController)
        {
            _isStaticController = isStaticController;

            this._watchLists = new ObservableCollection<WatchListViewModel>();

            // A static controller never subscribes to either collection. Its lists are a snapshot
            // taken when it is built, and it never falls back to another selection when a list is
            // removed.
            if (!isStaticController)
            {
                // Global CollectionChanged (example: Delete Project).
                this._watchLists.CollectionChanged += OnWatchListsCollectionChanged;
            }

            this._selectedWatchedObjects = new List<WatchListItemViewModel>();
            SelectedWatchLists = new ObservableCollection<WatchListViewModel>();
            this.Suggestions = new ObservableCollection<string>();
            this._traceTimeBase = TraceTimeBaseEnum.TraceTimeBase100ms;
            this._isNotificationAvailable = true;

            foreach (WatchListEntity wl in CurrentProject.SoftwareConfiguration.WatchLists)
            {
                var wlvm = new WatchListViewModel(wl);
                wlvm.HasWatchListChanged += OnWatchListHasBeenChanged;
                this._watchLists.Add(wlvm);
            }

            // This subscription keeps _watchLists in step with the project's watch lists. Dispose
            // removes it again.
            if (!isStaticController)
            {
                // Project CollectionChanged (Add or Remove Watch list)
                CurrentProject.SoftwareConfiguration.WatchLists.CollectionChanged += OnWatchListsEntityCollectionChanged;
            }
        }

        /// <summary>
        /// Suspends the WatchListChanged notification during the action.
        /// </summary>
        /// <param name="action">Action to do.</param>
        private void SuspendWatchListChangedNotification(Action action)
        {
            // While this is false, RaiseWatchListChanged does nothing, so a batch of adds or
            // removes produces no event per item.
            this._isNotificationAvailable = false;

            try
            {
                action();
            }
            finally
            {
                // This sits in finally so notification comes back even if the action throws.
                // Listeners then get exactly one WatchListsChanged for the whole batch.
                this._isNotificationAvailable = true;
                RaiseWatchListChanged();
            }
        }

        /// <summary>
        /// Raises the watch list changed event.
        /// </summary>
        private void RaiseWatchListChanged()
        {
            // Nothing is raised while a suspended batch is running. The event is not queued,
            // because the finally block in SuspendWatchListChangedNotification raises it once at
            // the end.
            if (this.WatchListsChanged != null && this._isNotificationAvailable)
            {
                this.WatchListsChanged(this, EventArgs.Empty);
            }
        }

        private void OnWatchListsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (object obj in e.OldItems)
                {
                    var wlist = obj as WatchListViewModel;

                    // When the selected list leaves the collection, the item selection is cleared
                    // first. The first remaining list is then selected, or null if no list is
                    // left.
                    if (wlist != null && this._selectedWatchlist == wlist)
                    {
                        this.SelectedWatchedObject = null;
                        this.SelectedWatchList = this._watchLists.FirstOrDefault();
                    }
                }
            }
        }

        private void OnWatchListsEntityCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On Reset the view models are unhooked before the collection is cleared. Otherwise
            // their HasWatchListChanged handlers would still reach this controller.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (WatchListViewModel wl in this._watchLists)
                {
                    wl.UnsubscribeEvent();
                    wl.HasWatchListChanged -= OnWatchListHasBeenChanged;
                }

                this._watchLists.Clear();
                this.SelectedWatchedObject = null;
                this.SelectedWatchList = null;
            }
            else
            {
                if (e.OldItems != null)
                {
                    foreach (object obj in e.OldItems)
                    {
                        var oldWatchList = obj as WatchListEntity;

                        if (oldWatchList != null)
                        {
                            // The removed entity is matched by name rather than by reference. This
                            // depends on names being unique, which OnWatchListRenaming enforces,
                            // although that check ignores case.
                            WatchListViewModel wlToRemove =
                                this._watchLists.FirstOrDefault(wl => wl.Entity.Name.Equals(oldWatchList.Name));

                            if (wlToRemove != null)
                            {
                                wlToRemove.UnsubscribeEvent();
                                wlToRemove.HasWatchListChanged -= OnWatchListHasBeenChanged;
                                this._watchLists.Remove(wlToRemove);
                            }
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (object obj in e.NewItems)
                    {
                        var newWatchList = obj as WatchListEntity;

                        if (newWatchList != null)
                        {
                            var wlvm = new WatchListViewModel(newWatchList);
                            wlvm.HasWatchListChanged += OnWatchListHasBeenChanged;

                            /// Need to respect order on copy paste
                            int index = CurrentProject.SoftwareConfiguration.WatchLists.IndexOf(newWatchList);

                            if (index >= 0)
                            {
                                this._watchLists.Insert(index, wlvm);
                            }
                            else
                            {
                                this._watchLists.Add(wlvm);
                            }
                        }
                    }
                }
            }

            // This raises once per collection change, whatever the action was.
            RaiseWatchListChanged();
        }

        private void OnWatchListHasBeenChanged(object sender, EventArgs e)
        {
            RaiseWatchListChanged();
        }

        private void OnEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WatchListEntity entitySender = sender as WatchListEntity;

            // Only a rename of a list entity is reported. Other property changes raise nothing.
            if (entitySender != null && e.PropertyName.Equals("Name"))
            {
                RaiseWatchListChanged();
            }
        }

        private void OnWatchListRenaming(object sender, PropertyChangingCancelEventArgs e)
        {
            var watchList = sender as WatchListEntity;

            if (watchList != null)
            {
                // The rename is cancelled when the new name is null, empty or only whitespace. It
                // is also cancelled when another list already has that name, compared ignoring
                // case; the list being renamed is excluded, so changing only the case of its own
                // name is allowed.
                string newName = e.NewValue;

                // If the new value already exist in WatchLists
                // or if the new name is null or worth ""
                // or str.trim == "" (eg: "      ")
                if (string.IsNullOrEmpty(newName) || string.IsNullOrEmpty(newName.Trim())
                    || this._watchLists.Any(
                        w => w.Entity != watchList && w.Entity.Name.Equals(newName, StringComparison.OrdinalIgnoreCase)))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Selects the watch list given in parameter.
        /// </summary>
        /// <param name="watchListViewModel">The watch list.</param>
        /// <param name="multiselect">Indicate if multiselection in treeview is true.</param>
        public void SelectWatchList(WatchListViewModel watchListViewModel, bool multiselect = false)
        {
            // Renaming and PropertyChanged are hooked only on the selected list. A rename of a
            // list that is not selected is therefore neither validated nor reported here.
            if (this._selectedWatchlist != watchListViewModel)
            {
                // Unregister all from previous watch list (if any).
                if (this._selectedWatchlist != null)
                {
                    // Handlers are removed from the old list before the field changes, so an
                    // entity is never subscribed twice.
                    this._selectedWatchlist.Entity.Renaming -= OnWatchListRenaming;
                    this._selectedWatchlist.Entity.PropertyChanged -= OnEntityPropertyChanged;
                }

                this._selectedWatchlist = watchListViewModel;

                this.RaisePropertyChanged("SelectedWatchList");

                // Register all with new watch list (if any).
                if (this._selectedWatchlist != null)
                {
                    this._selectedWatchlist.Entity.Renaming += OnWatchListRenaming;
                    this._selectedWatchlist.Entity.PropertyChanged += OnEntityPropertyChanged;
                }

                if (this._selectedWatchlist != null)
                {
                    // IsSelected is set to false here and back to true at the end of this method,
                    // so the new list always finishes selected.
                    this._selectedWatchlist.IsSelected = false;
                }

                if (!multiselect)
                {
                    // Without multiselect, the new list replaces the whole selection. With
                    // multiselect it is added to the selection, and Contains stops duplicates.
                    this.SelectedWatchLists.Clear();
                }

                if (watchListViewModel != null && !this.SelectedWatchLists.Contains(watchListViewModel))
                {
                    this.SelectedWatchLists.Add(watchListViewModel);
                }

                if (this._selectedWatchlist != null)
                {
                    this._selectedWatchlist.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Extracts the watch lists and puts them in the clipboard for further pasting
        /// </summary>
        /// <param name="projectDescriptor">The current project</param>
        /// <param name = "watchLists"> The watch lists</param>
        public static void CopyWatchLists(ProjectDescriptor projectDescriptor, List<WatchListEntity> watchLists)
        {
            // A null or empty list leaves the clipboard unchanged.
            if (watchLists != null && watchLists.Any())
            {
                WatchListCopyPaste copyPasteObject = CopyPasteHelper.ExtractWatchListCopyPaste(projectDescriptor,
                    watchLists);
                ClipboardHelper.SetXmlDataToClipboard(copyPasteObject);
            }
        }

        /// <summary>
        /// Builds a watch list name from a seed and an index. An index of -1 gives the seed alone.
        /// </summary>
        /// <param name="seed">Seed to use for the naming.</param>
        /// <param name="idx">Index appended to the seed.</param>
        /// <returns>The watch list name.</returns>
        private string BuildWatchlistName(string seed, int idx)
        {
            // For example, the seed "T" with an index of 2 gives "T_2", and an index of -1 gives
            // "T".
            string name = seed;

            if (idx != -1)
            {
                name += "_" + idx;
            }

            return name;
        }

        /// <summary>
        /// Gets a free name for a new watch list in relation with an optional seed. 
        /// If the seed is null the default seed provided is the localized animation table name.
        /// </summary>
        /// <param name="seed">Seed to use for the naming.</param>
        /// <returns>A free watch list name.</returns>
        public string GetFreeWatchlistName(string seed = null)
        {
            // With the default seed, numbering starts at the current list count. For example, 3
            // existing lists give AnimationTable_3, or AnimationTable_4 if that name is taken.
            int idx;
            if (string.IsNullOrEmpty(seed))
            {
                seed = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.AnimationTable;
                idx = WatchLists.Count;
            }
            else
            {
                // A given seed is tried bare first (index -1), then "seed_0", "seed_1", and so on.
                idx = -1;
            }

            // This comparison is case-sensitive, unlike the rename check. A name that differs from
            // an existing one only in case therefore counts as free.
            while (WatchLists.Any(w => w.Entity.Name == BuildWatchlistName(seed, idx)))
            {
                idx++;
            }

            return BuildWatchlistName(seed, idx);
        }

        /// <summary>
        /// Executes the 'AddWatchlist' command.
        /// </summary>
        public void AddWatchlistExecute()
        {
            if (AddWatchlistCanExecute())
            {
                var watchListEntity = new WatchListEntity();
                watchListEntity.Name = GetFreeWatchlistName();
                AddWatchlist(watchListEntity);

                // Select it.
                this.SelectedWatchList =
                    this._watchLists.FirstOrDefault(wl => wl.Entity.Id == watchListEntity.Id);
            }
        }

        /// <summary>
        /// Determines whether the 'AddWatchList' command is executable.
        /// </summary>
        /// <returns>true if the command mode id executable, false else.</returns>
        public bool AddWatchlistCanExecute()
        {
            return this.IsNotProtected;
        }

        /// <summary>
        /// Executes the 'RemoveWatchlist' command.
        /// </summary>
        public void RemoveWatchlistExecute(Guid wathlistId)
        {
            if (RemoveWatchlistCanExecute(wathlistId))
            {
                var wl = WatchLists.FirstOrDefault(w => w.Entity.Id == wathlistId);

                if (wl != null)
                {
                    // Events are unsubscribed before the removal triggers the collection handlers.
                    wl.UnsubscribeEvent();
                    RemoveWatchlist(wl.Entity);
                    // After a removal, the first remaining list is selected, or null when none is
                    // left.
                    this.SelectedWatchList = this.WatchLists.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Determines whether the 'RemoveWatchList' command is executable.
        /// </summary>
        /// <returns>true if the command mode id executable, false else.</returns>
        public bool RemoveWatchlistCanExecute(Guid wathlistId)
        {
            return CurrentProject.SoftwareConfiguration.WatchLists.Any(w => w.Id == wathlistId)
                   && IsNotProtected;
        }

        /// <summary>
        /// Determines whether the 'AddNewObjectToWatchList' command is executable.
        /// </summary>
        /// <returns>true if the command mode id executable, false else.</returns>
        public bool AddNewObjectToWatchListCommandCanExecute(string monitoredValue)
        {
            // A list never grows beyond WatchListMaxSize (64) items through this command. An
            // address given without a selected list is rejected.
            return !string.IsNullOrEmpty(monitoredValue) && this._selectedWatchlist != null
                   && this.IsNotProtected && this._selectedWatchlist.WatchListItemsViewModel.Count() < WatchListMaxSize;
        }

        /// <summary>
        /// Executes the AddNewObjectToWatchList command.
        /// </summary>
        /// <param name="objectDescription">Object to add</param>
        /// <exception cref="InvalidOperationException">Thrown when the command cannot be executed.</exception>
        public void AddNewObjectToWatchListCommandExecute(string objectDescription,
            WatchListItemEntity selectedItem = null)
        {
            if (!AddNewObjectToWatchListCommandCanExecute(objectDescription))
            {
                // Command cannot be executed.
                throw new InvalidOperationException(
                    string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "AddNewObjectToWatchListCommandExecute",
                        "AddNewObjectToWatchListCommandCanExecute"));
            }
            // Transform to upper case in case it's a string between quotes.
            objectDescription = objectDescription.Trim().ToUpperInvariant();

            var newWatchedItems = new List<WatchListItemEntity>();

            // symbols transformed to addresses
            if (SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(objectDescription))
            {
                // A known symbol is replaced by its address before any type check, so everything
                // after this works on addresses.
                objectDescription = SoMachineBasicContext.Instance.PlcObjects.GetAddress(objectDescription);
            }

            // A function block address without '.' is a whole instance. Shift bit register and
            // step counter instances are watched as one item; any other instance is expanded into
            // its parameters.
            if (OperandTypeHelpers.IsFunctionBlock(objectDescription) &&
                !objectDescription.Contains("."))
            {
                if ((OperandTypeHelpers.ItsOperandType(objectDescription) ==
                     SimpleOperandType.ShiftBitRegisterFunctionBlock)
                    || (OperandTypeHelpers.ItsOperandType(objectDescription) ==
                        SimpleOperandType.StepCounterFunctionBlock))
                {
                    // Alone... just add it alone!!
                    newWatchedItems.Add(new WatchListItemEntity { Address = objectDescription });
                }
                else
                {
                    // Add all the parameters of the function block!!
                    List<string> parameters = MonitoringHelper.GetFunctionBlockParameters(objectDescription, false);
                    // All parameters are added even if that pushes the list past 64 items. The
                    // size check was made only once, before the expansion.
                    newWatchedItems.AddRange(parameters.Select(functionBlockParam => new WatchListItemEntity { Address = functionBlockParam }));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(objectDescription))
                {
                    // When TreatMultiples returns nothing, the text is watched as a single
                    // address. Otherwise each element is added through a recursive call.
                    List<string> analysedElements =
                        WatchListHelper.TreatMultiples(objectDescription.ToUpper(CultureInfo.InvariantCulture), false).ToList();

                    if (!analysedElements.Any())
                    {
                        newWatchedItems.Add(new WatchListItemEntity { Address = objectDescription });
                    }
                    else
                    {
                        // Get current count
                        int fromIndex = this.SelectedWatchList.WatchListItemsViewModel.Count();

                        // Disable current notification during multiple add
                        SuspendWatchListChangedNotification(
                            delegate
                            {
                                foreach (string item in analysedElements)
                                {
                                    // Each element is checked against the size cap again. Elements
                                    // beyond 64 items are skipped silently and do not raise an
                                    // error.
                                    if (AddNewObjectToWatchListCommandCanExecute(item))
                                    {
                                        AddNewObjectToWatchListCommandExecute(item, selectedItem);
                                    }
                                }
                            });

                        // Select new watched items
                        int toIndex = this.SelectedWatchList.WatchListItemsViewModel.Count();

                        if (selectedItem == null)
                        {
                            // The appended items form a contiguous range at the end. For example,
                            // 5 items before and 8 after give GetRange(5, 3). This only holds when
                            // appending, so nothing is selected when inserting before
                            // selectedItem.
                            this.SelectedWatchedObjects =
                                this.SelectedWatchList.WatchListItemsViewModel.ToList().GetRange(fromIndex, toIndex - fromIndex);
                        }

                        // The recursive calls have already added everything, so returning here
                        // avoids adding the whole text a second time.
                        return;
                    }
                }
            }

            foreach (WatchListItemEntity t in newWatchedItems)
            {
                if (selectedItem == null)
                {
                    this.SelectedWatchList.Entity.WatchListItemEntities.Add(t);
                }
                else
                {
                    // New watch list item should be injected before selected item
                    int indexToInject =
                        this.SelectedWatchList.Entity.WatchListItemEntities.IndexOf(selectedItem);
                    this.SelectedWatchList.Entity.WatchListItemEntities.Insert(indexToInject, t);
                }
            }

            if (selectedItem == null)
            {
                // Select new watched items
                var watchListIds = newWatchedItems.Select(wl => wl.Id);
                this.SelectedWatchedObjects =
                    this.SelectedWatchList.WatchListItemsViewModel.Where(
                        wl => watchListIds.Contains(wl.WatchListItemEntity.Id)).ToList();
            }
        }

        /// <summary>
        /// Determines whether the 'RemoveObjectFromWatchList' command is executable.
        /// </summary>
        /// <returns>true if the command mode id executable, false else.</returns>
        public bool RemoveObjectFromWatchListCommandCanExecute(WatchListItemEntity watchedObject)
        {
            return watchedObject != null && this.SelectedWatchList != null
                   && this.SelectedWatchList.Entity.WatchListItemEntities.Contains(watchedObject) &&
                   this.IsNotProtected;
        }

        /// <summary>
        /// Executes the RemoveObjectFromWatchList command.
        /// </summary>
        /// <param name = "watchedObject">The object to remove.</param>
        /// <exception cref = "InvalidOperationException">Thrown when the command cannot be executed.</exception>
        public void RemoveObjectFromWatchListCommandExecute(WatchListItemEntity watchedObject)
        {
            if (!RemoveObjectFromWatchListCommandCanExecute(watchedObject))
            {
                // Command cannot be executed.
                throw new InvalidOperationException(
                    string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "RemoveObjectFromWatchListCommandExecute",
                        "RemoveObjectFromWatchListCommandCanExecute"));
            }

            this.SelectedWatchList.Entity.WatchListItemEntities.Remove(watchedObject);
        }

        /// <summary>
        /// Removes the watched objects.
        /// </summary>
        /// <param name="watchedObjects">The objects to remove.</param>
        public void RemoveObjectsFromWatchList(IEnumerable<WatchListItemEntity> watchedObjects)
        {
            // Items that cannot be removed, such as null entries or items not in the selected
            // list, are skipped instead of throwing. Listeners get a single notification at the
            // end.
            SuspendWatchListChangedNotification(
                    delegate
                    {
                        foreach (WatchListItemEntity watchedObject in watchedObjects)
                        {
                            if (RemoveObjectFromWatchListCommandCanExecute(watchedObject))
                            {
                                RemoveObjectFromWatchListCommandExecute(watchedObject);
                            }
                        }
                    });
        }

        /// <summary>
        /// Adds the watch list given in parameter.
        /// </summary>
        /// <param name="watchListEntity">The entity corresponding to the watch list to add.</param>
        /// <param name="index">position to inject the watchlist</param>
        public void AddWatchlist(WatchListEntity watchListEntity, int index = -1)
        {
            // Add via the Undo/Redo mechanism.
            ProgramTreeControllerChanges.BeginAddWatchList();
            ProgramTreeControllerChanges.AddWatchList(watchListEntity, index);
            CurrentProject.SoftwareConfiguration.WatchLists.Add(watchListEntity);
            ProgramTreeControllerChanges.EndAddWatchList();
        }

        /// <summary>
        /// Removes the watch list given in parameter.
        /// </summary>
        /// <param name="watchListEntity">The entity corresponding to the watch list to remove.</param>
        public void RemoveWatchlist(WatchListEntity watchListEntity)
        {
            CurrentProject.SoftwareConfiguration.WatchLists.Remove(watchListEntity);
        }

        /// <summary>
        /// Notification of a project being added in the session.
        /// </summary>
        /// <param name="sender">Caller of the event.</param>
        /// <param name="args">Arguments for this event.</param>
        protected override void OnCurrentProjectLoaded(object sender, ProjectLoadedEventArgs args)
        {
            // Base.
            base.OnCurrentProjectLoaded(sender, args);

            // Init the trace time base
            this._traceTimeBase = CurrentProject.SoftwareConfiguration.TraceTimeBase;
            RaisePropertyChanged("TraceTimeBase");

            // Clearing the address also rebuilds the suggestions through the property setter.
            this.NewWatchedAddress = string.Empty;
        }

        /// <summary>
        /// Notification of a project being unloaded in the session.
        /// </summary>
        /// <param name="disposing">True if the function is called within an explicit Dispose call.</param>
        protected override void Dispose(bool disposing)
        {
            // Call base class Dispose().
            base.Dispose(disposing);

            if (disposing)
            {
                // Unsubscribing here stops a disposed controller from reacting to changes in the
                // project's lists.
                CurrentProject.SoftwareConfiguration.WatchLists.CollectionChanged -=
                    OnWatchListsEntityCollectionChanged;

                foreach (WatchListViewModel wl in this._watchLists)
                {
                    wl.UnsubscribeEvent();
                }

                this._watchLists.CollectionChanged -= OnWatchListsCollectionChanged;
            }
        }

        public void UpdateSuggestions()
        {
            this.Suggestions.Clear();
            // The suggestions are rebuilt from scratch each time the typed address changes.
            this.Suggestions.AddRange(SoMachineBasicContext.Instance.PlcObjects.GetWatchlistSuggestions(this._newWatchedAddress));

            // Continue with terminaison on booleans only for FB Instance
            if (this.Suggestions.Count == 0 && !string.IsNullOrEmpty(this._newWatchedAddress))
            {
                // The fallback applies only when nothing matched and the text contains '.' after
                // at least one character. The part before the last '.' is then treated as a
                // function block instance.
                int index = this._newWatchedAddress.LastIndexOf('.');

                // FB.
                if (index != -1 && index != 0)
                {
                    string fb = this._newWatchedAddress.Substring(0, index).ToUpperInvariant();
                    // A prefix starting with '%' is used as an address. Anything else is resolved
                    // as a symbol to its address.
                    string descriptor = (fb[0] == '%' ? fb : SoMachineBasicContext.Instance.PlcObjects.GetAddress(fb)).ToUpperInvariant();

                    // If FB instance
                    if (OperandTypeHelpers.IsFunctionBlock(descriptor) && !descriptor.Contains(".") &&
                        (OperandTypeHelpers.ItsOperandType(descriptor) !=
                         SimpleOperandType.ShiftBitRegisterFunctionBlock) &&
                        (OperandTypeHelpers.ItsOperandType(descriptor) !=
                         SimpleOperandType.StepCounterFunctionBlock))
                    {
                        // Get all parameters.
                        List<string> parameters = MonitoringHelper.GetFunctionBlockParameters(descriptor, false);
                        // The parameter addresses are rewritten back to the prefix the user typed,
                        // so they can match the typed text. For example, if symbol S resolves to
                        // address A, then "A.X" becomes "S.X".
                        IEnumerable<string> convertedParams =
                            parameters.Select(p => p.Replace(descriptor, fb));

                        // Keep only the one concerned.
                        this.Suggestions.AddRange(convertedParams.Where(fbp => fbp.StartsWith(this._newWatchedAddress,
                            StringComparison.InvariantCultureIgnoreCase)));
                    }
                }
            }

            RaisePropertyChanged("Suggestions");
        }
        public WatchListViewModel GetWatchListViewModel(Guid watchListId)
        {
            // This returns null when no list has that Id.
            return _watchLists.FirstOrDefault(wl => wl.Entity.Id == watchListId);
        }
    }
}
