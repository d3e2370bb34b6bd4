/*
 * Keeps the list of event selectors attached to a graphic element, plus one spare selector for
 * adding the next event. When the spare gets an event other than None, AddEventChanged moves it
 * into _events, swaps its handler to EventChanged and creates a new spare. When a listed selector
 * goes back to None, EventChanged removes it and renumbers the rest. EventPosition is each
 * selector's 1-based place in _events. CreateEventSelector must run first, because it stores the
 * allowed event types that later spares are built from.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace
{
    /// <summary>
    /// Abastract class used by the graphic elements with event.
    /// </summary>
    public abstract class DisplayGraphicsBaseWithEventsViewModel : DisplayGraphicsBaseViewModel
    {
        #region Fields
        /// <summary>
        /// Only one instance of _addEventSelector.
        /// </summary>
        protected EventSelectorProperty _addEventSelector;

        /// <summary>
        /// Allowed event types, stored by CreateEventSelector and reused for every replacement
        /// spare.
        /// </summary>
        private List<EventType> _listEvents;

        /// <summary>
        /// Selectors that have an event chosen, in order. The spare _addEventSelector joins this
        /// list only when it is promoted.
        /// </summary>
        protected ObservableCollection<EventSelectorProperty> _events = new ObservableCollection<EventSelectorProperty>();

        #endregion

        #region Constructor

        /// <summary>
        /// C.c.
        /// </summary>
        public DisplayGraphicsBaseWithEventsViewModel()
        {
        }

        #endregion

        #region Properties

        public ObservableCollection<EventSelectorProperty> Events
        {
            get { return _events ?? (_events = new ObservableCollection<EventSelectorProperty>()); }
        }

        #endregion

        #region Methods

        protected void CreateEventSelector(List<EventType> listEvents)
        {
            _listEvents = listEvents;
            _addEventSelector = new EventSelectorProperty(_listEvents);
            _addEventSelector.PropertyChanged += AddEventChanged;
            // The spare is numbered one past the last listed event.
            _addEventSelector.EventPosition = _events.Count + 1;
            AddAbstractProperty(_addEventSelector);
        }

        protected EventSelectorProperty AddEventSelector(KP_Action kpAction)
        {
            EventSelectorProperty es = new EventSelectorProperty(kpAction, true);
            AddOrInsertEvent(es);
            return es;
        }

        public void AddOrInsertEvent(EventSelectorProperty eventSelector, int position = -1)
        {
            eventSelector.PropertyChanged += EventChanged;
            // Out-of-range positions append, including the default -1 and Count itself. Otherwise
            // the selector is inserted and the whole list is renumbered. Example: with three
            // events, inserting at 1 gives the new selector position 2, and the former second and
            // third become 3 and 4.
            if (position < 0 || position >= _events.Count)
            {
                eventSelector.EventPosition = _events.Count + 1;
                _events.Add(eventSelector);
            }
            else
            {
                int i = 0;
                _events.Insert(position, eventSelector);
                _events.ToList().ForEach(item => item.EventPosition = ++i);
            }
            // The selector is appended to the property collection, whatever its place in _events.
            AddAbstractProperty(eventSelector);
        }

        protected void AddEventChanged(Object sender, PropertyChangedEventArgs e)
        {
            EventSelectorProperty es = sender as EventSelectorProperty;
            if (es == null) return;
            if ("Event" != e.PropertyName) return;
            if (es.Event != EventType.None)
            {
                // The handler is swapped before the move, so later changes to this selector are
                // handled as a listed event and not as the spare.
                es.PropertyChanged -= AddEventChanged;
                _events.Add(es);
                es.PropertyChanged += EventChanged;
                // This runs after the Add, so Count is the promoted selector's own place in the
                // list.
                es.EventPosition = _events.Count;
                _addEventSelector = new EventSelectorProperty(_listEvents);
                _addEventSelector.SetValidatorOwner(Page, this);
                _addEventSelector.PropertyChanged += AddEventChanged;
                AddAbstractProperty(_addEventSelector);
            }
        }

        protected void EventChanged(Object sender, PropertyChangedEventArgs e)
        {
            EventSelectorProperty es = sender as EventSelectorProperty;
            if (es == null) return;
            if (es.Event == EventType.None)
            {
                // The selector leaves both _events and the property collection. The remaining
                // selectors are then renumbered from 1 so that no gap is left.
                _events.Remove(es);
                RemoveItem(es);
                int i = 0;
                foreach (EventSelectorProperty item in _events)
                    item.EventPosition = ++i;
            }
        }

        #endregion

        #region Validator

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public override void SetValidatorOwner(DisplayPage page, IDisplayValidator parent)
        {
        }

        #endregion

        /// <summary>
        /// _addEventSelector must already exist, so CreateEventSelector has to run before this
        /// method.
        /// </summary>
        protected void CleanListEvent()
        {
            foreach (EventSelectorProperty item in _events)
            {
                // The spare is skipped so that it stays in the property collection.
                if (item != _addEventSelector)
                    RemoveItem(item);
            }
            _events.Clear();
            _addEventSelector.EventPosition = 1;
        }
        
    }
}
