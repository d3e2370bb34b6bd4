/*
 * Mirrors a watch list entity's item entities as item view models and keeps both in step: entity
 * collection resets, removals and insertions are replayed on the view-model collection, and
 * HasWatchListChanged is raised when the list, its Name, or an item's Expression,
 * ValueRepresentation or IsTraced changes. Tracing is coordinated across items. Toggling IsTraced
 * on one item copies the flag to every item view model with the same Expression and to every
 * entity whose Address matches. Counting distinct traced expressions against MaxTraceItem then
 * decides IsTraceEnabled on untraced items. The constructor attaches all handlers, and
 * UnsubscribeEvent detaches them and empties the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring
{
    /// <summary>
    /// View Model taking care of display purpose for WatchListEntity
    /// </summary>
    public class WatchListViewModel : ViewModelBase, IReleaseEvent
    {
        #region Constants

        /// <summary>
        /// Limit on distinct traced expressions: once 8 distinct expressions are traced, 8 &lt; 8
        /// is false, so untraced items whose DisplayValue is true get IsTraceEnabled set to false.
        /// </summary>
        public const int MaxTraceItem = 8;

        #endregion

        #region Members

        /// <summary>
        /// Kept in the same order as the entity's item entities; each view model is subscribed to
        /// OnItemPropertyChanged while it is in this collection.
        /// </summary>
        private readonly ObservableCollectionExtended<WatchListItemViewModel> _watchListItemsViewModel;

        /// <summary>
        /// Underlying Entity
        /// </summary>
        private readonly WatchListEntity _entity;

        /// <summary>
        /// Tells if we are updating the trace current count
        /// </summary>
        private bool _isUpdatingTraceLimit;

        /// <summary>
        /// Tells if the view associated to this ViewModel is active (i.e. displayed in the shell).
        /// </summary>
        private bool _isSelected;

        #endregion

        #region Events

        /// <summary>
        /// Event raised when WatchList is changed
        /// </summary>
        public event EventHandler<EventArgs> HasWatchListChanged;

        #endregion

        #region Accessors

        /// <summary>
        /// Gets the WatchListItems view model.
        /// </summary>
        /// <value>
        /// The WatchListItems collection.
        /// </value>
        public ObservableCollectionExtended<WatchListItemViewModel> WatchListItemsViewModel
        {
            get { return _watchListItemsViewModel; }
        }

        /// <summary>
        /// Gets the underlying entity
        /// </summary>
        /// <value>
        /// The WatchList entity.
        /// </value>
        public WatchListEntity Entity
        {
            get { return _entity; }
        }

        /// <summary>
        /// Gets or sets whether the WatchList is selected or not.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                // Assigning the current value does nothing, so neither the recount nor the
                // notification runs.
                if (_isSelected != value)
                {
                    _isSelected = value;

                    // ValueContexts can update validity when value changes. So if this one
                    // has just been selected, update the traced state count.
                    if(_isSelected)
                    {
                        UpdateTracedCount();
                    }

                    OnPropertyChanged("IsSelected");
                }

            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WatchListViewModel"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public WatchListViewModel(WatchListEntity entity)
        {
            // Set to false so that the first IsTraced notification runs the full sync block in
            // OnItemPropertyChanged.
            _isUpdatingTraceLimit = false;
            _watchListItemsViewModel = new ObservableCollectionExtended<WatchListItemViewModel>();

            _entity = entity;

            _entity.PropertyChanged += OnEntityPropertyChanged;

            // Existing entities are wrapped before the collection handlers are attached below, so
            // these adds trigger no recount; the single UpdateTracedCount at the end of the
            // constructor covers them.
            foreach (WatchListItemEntity watchListItem in _entity.WatchListItemEntities)
            {
                WatchListItemViewModel wiVM = new WatchListItemViewModel(watchListItem);
                wiVM.PropertyChanged += OnItemPropertyChanged;

                _watchListItemsViewModel.Add(wiVM);
            }

            // From here on, changes to the entity collection are replayed by
            // OnWatchListItemEntitiesCollectionChanged, and any change to the view-model
            // collection recomputes IsTraceEnabled.
            _entity.WatchListItemEntities.CollectionChanged += OnWatchListItemEntitiesCollectionChanged;
            _watchListItemsViewModel.CollectionChanged += OnWatchedObjectsCollectionChanged;
            _watchListItemsViewModel.CollectionCleared += OnWatchedObjectsCollectionCleared;

            UpdateTracedCount();
        }

        #endregion

        #region Event handlers

        private void OnWatchListItemEntitiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no item lists, so every view model is detached from its handlers and
            // the whole collection is cleared.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (WatchListItemViewModel watchListItemViewModel in _watchListItemsViewModel)
                {
                    watchListItemViewModel.PropertyChanged -= OnItemPropertyChanged;
                    watchListItemViewModel.UnsubscribeEvent();
                }

                _watchListItemsViewModel.Clear();
            }
            else
            {
                // Other actions are handled as removals followed by insertions, so Replace and
                // Move, which fill both lists, become a remove and then an insert at the new
                // position.
                if (e.OldItems != null)
                {
                    foreach (WatchListItemEntity item in e.OldItems)
                    {
                        // View models are matched to removed entities by Id, not by reference; an
                        // entity with no matching view model is skipped.
                        WatchListItemViewModel watchedObjectVM = _watchListItemsViewModel.FirstOrDefault(wl => wl.WatchListItemEntity.Id == item.Id);
                        if (watchedObjectVM != null)
                        {
                            watchedObjectVM.PropertyChanged -= OnItemPropertyChanged;
                            watchedObjectVM.UnsubscribeEvent();
                            _watchListItemsViewModel.Remove(watchedObjectVM);
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (WatchListItemEntity item in e.NewItems)
                    {
                        // The index is read from the entity collection after the change, so it is
                        // the item's final position.
                        int index = _entity.WatchListItemEntities.IndexOf(item);

                        WatchListItemViewModel wiVM = new WatchListItemViewModel(item);
                        wiVM.PropertyChanged += OnItemPropertyChanged;

                        // If the view-model collection is shorter than that index, for example
                        // index 5 with only 3 view models, the item is appended instead, because
                        // Insert would throw.
                        if (index > _watchListItemsViewModel.Count)
                        {
                            _watchListItemsViewModel.Add(wiVM);
                        }
                        else
                        {
                            _watchListItemsViewModel.Insert(index, wiVM);
                        }
                    }
                }
            }

            // Raised for every action, including Reset.
            RaiseWatchListChanged();
        }

        private void OnEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Name"))
            {
                RaiseWatchListChanged();
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WatchListItemViewModel modifiedWatchListItem = sender as WatchListItemViewModel;

            if (modifiedWatchListItem == null)
            {
                return;
            }

            // Changing an item's expression or representation can change which items count as
            // traced, so the limit is re-applied.
            if (e.PropertyName == "Expression" || e.PropertyName == "ValueRepresentation")
            {
                UpdateTracedCount();
            }
            else if (e.PropertyName == "IsTraced" && !_isUpdatingTraceLimit)
            {
                // Assigning IsTraced on matching items below raises this handler again for each of
                // them; while the flag is set, those nested calls skip this block and only raise
                // HasWatchListChanged.
                _isUpdatingTraceLimit = true;

                // Sync, "di-trace", items of the same address
                List<WatchListItemViewModel> items = new List<WatchListItemViewModel>();
                // One pass does two things: it keeps the first item for each distinct Expression,
                // and it copies the sender's IsTraced to every item sharing its Expression.
                foreach (WatchListItemViewModel watchListItemViewModel in _watchListItemsViewModel)
                {
                    if (items.All(o => o.Expression != watchListItemViewModel.Expression))
                    {
                        items.Add(watchListItemViewModel);
                    }

                    if (modifiedWatchListItem.Expression == watchListItemViewModel.Expression)
                    {
                        if (watchListItemViewModel.IsTraced != modifiedWatchListItem.IsTraced)
                        {
                            watchListItemViewModel.IsTraced = modifiedWatchListItem.IsTraced;
                        }
                    }
                }

                // Counts traced expressions rather than items; for example, items A, A, B and C
                // with A and B traced give 2.
                int tracedItemCount = items.Count(o => o.IsTraced);

                // Re-enabled traced state for item that could have been disabled
                foreach (var item in _watchListItemsViewModel.Where(o => !o.IsTraced && o.DisplayValue))
                {
                    // Applies to untraced items with DisplayValue set, so dropping from 8 traced
                    // expressions to 7 re-enables them; items with DisplayValue false are left as
                    // they are.
                    item.IsTraceEnabled = tracedItemCount < MaxTraceItem;
                }

                // Sync trace in entities too
                ObservableCollection<WatchListItemEntity> watchListItems = _entity.WatchListItemEntities;
                // Entities are matched by comparing their Address to the view model's Expression,
                // so every entity at that address receives the flag.
                foreach (WatchListItemEntity watchListItemEntity in watchListItems.Where(watchListItemEntity => modifiedWatchListItem.Expression == watchListItemEntity.Address))
                {
                    watchListItemEntity.IsTraced = modifiedWatchListItem.IsTraced;
                }

                // Cleared so that the next IsTraced change made outside this handler is
                // synchronised again.
                _isUpdatingTraceLimit = false;
            }

            // Nested IsTraced notifications also reach this point, so one toggle raises the event
            // once for each updated sibling plus once for the original change.
            if (e.PropertyName == "Expression" || e.PropertyName == "ValueRepresentation" || e.PropertyName == "IsTraced")
            {
                RaiseWatchListChanged();
            }
        }

        /// <summary>
        /// Any add, remove, insert or move on the view-model collection re-applies the trace limit.
        /// </summary>
        private void OnWatchedObjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateTracedCount();
        }

        /// <summary>
        /// After a clear, no items remain, so the recount finds nothing to update.
        /// </summary>
        private void OnWatchedObjectsCollectionCleared(object sender, NotifyCollectionClearedEventArgs<WatchListItemViewModel> e)
        {
            UpdateTracedCount();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Raised with this view model as sender; does nothing when nothing is subscribed.
        /// </summary>
        private void RaiseWatchListChanged()
        {
            if (HasWatchListChanged != null)
            {
                HasWatchListChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Counts distinct traced expressions the same way as the IsTraced branch of
        /// OnItemPropertyChanged, but does not synchronise any flags. For example, A traced, A
        /// traced and B untraced give a count of 1.
        /// </summary>
        private void UpdateTracedCount()
        {
            List<WatchListItemViewModel> items = new List<WatchListItemViewModel>();
            foreach (WatchListItemViewModel watchListItemViewModel in _watchListItemsViewModel)
            {
                if (items.All(o => o.Expression != watchListItemViewModel.Expression))
                {
                    items.Add(watchListItemViewModel);
                }
            }

            int tracedItemCount = items.Count(o => o.IsTraced);

            // Re-enabled traced state for item that could have been disabled
            foreach (var item in _watchListItemsViewModel.Where(o => !o.IsTraced && o.DisplayValue))
            {
                item.IsTraceEnabled = tracedItemCount < MaxTraceItem;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Unsubscribe entity and viewmodel events.
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Collection handlers are removed first, so the Clear at the end triggers no recount.
            _entity.WatchListItemEntities.CollectionChanged -= OnWatchListItemEntitiesCollectionChanged;
            _entity.PropertyChanged -= OnEntityPropertyChanged;
            _watchListItemsViewModel.CollectionChanged -= OnWatchedObjectsCollectionChanged;
            _watchListItemsViewModel.CollectionCleared -= OnWatchedObjectsCollectionCleared;

            foreach (WatchListItemViewModel watchListItemViewModel in _watchListItemsViewModel)
            {
                // Each item is told to release its own subscriptions before this view model
                // detaches from it.
                watchListItemViewModel.UnsubscribeEvent();
                watchListItemViewModel.PropertyChanged -= OnItemPropertyChanged;
            }

            // Only the view models are cleared; the entity and its item entities are left
            // unchanged.
            _watchListItemsViewModel.Clear();
        }

        #endregion
    }
}
