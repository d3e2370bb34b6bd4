/*
 * Models one item of a scroll panel as a property with child sub-properties: three content
 * selectors, a key selector, a hidden visibility selector, and a list of event selectors. Three
 * constructors build an item from scratch, by copying another item, or by loading a KP_Object.
 * Each of them also adds one trailing event selector set to None that is kept out of _events. When
 * a real event is picked on it, AddEventChanged moves it into _events and adds a new trailing
 * selector; EventChanged drops any listed event that is set back to None. The composition and key
 * flag decide which selectors ElementVisibility shows and which attributes SaveToModel writes, and
 * CompositionOrKeyChanged reloads both from a ScrollPanelViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    /// <summary>
    /// This class manage behavior of ScrollElement.
    /// </summary>
    public class ScrollPanelObjectViewModel : ButtonProperty
    {

        #region Private variables



        /// <summary>
        /// Composition of object.
        /// </summary>
        protected ScrollPanelViewModel.ScrollComposition _composition;

        /// <summary>
        /// Object "HasKey".
        /// </summary>
        protected bool _hasKey;
      
        /// <summary>
        /// First Object.
        /// </summary>
        protected ContentSelectorProperty _firstElement;

        /// <summary>
        /// Second Object.
        /// </summary>
        protected ContentSelectorProperty _secondElement;

        /// <summary>
        /// Third Object.
        /// </summary>
        protected ContentSelectorProperty _thirdElement;
     
        /// <summary>
        /// Key object.
        /// </summary>
        protected ContentSelectorProperty _key;

        /// <summary>
        /// Visibility Object.
        /// </summary>
        protected ContentSelectorProperty _visibility;

        /// <summary>
        /// Collection of events.
        /// </summary>
        protected ObservableCollection<EventSelectorProperty> _events;

        /// <summary>
        /// Is the object selectable.
        /// </summary>
        protected bool _isSelectable;

        /// <summary>
        /// Position in the scrollpanel object collection
        /// </summary>
        private int _objectPosition;
        /// <summary>
        /// Holds the item's index in the panel's collection. Setting it does not change the
        /// selectors.
        /// </summary>
        public int ObjectPosition
        {
            get { return _objectPosition; }
            set
            {
                // Assigning the current value returns early, so no change notification is raised.
                if (_objectPosition == value)
                {
                    return;
                }

                _objectPosition = value;
                // The notification is raised for DisplayedName, not for ObjectPosition, so
                // listeners bound to DisplayedName refresh when the index changes.
                this.OnPropertyChanged(new PropertyChangedEventArgs("DisplayedName"));
            }
        }
        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="composition"></param>
        /// <param name="hasKey"></param>
        public ScrollPanelObjectViewModel(ScrollPanelViewModel.ScrollComposition composition, bool hasKey)
            : base("ScrollPanelItem", "Delete")
        {

            // Composition and key flag must be set before ElementVisibility runs at the end,
            // because they decide which selectors it shows.
            _composition = composition;
            _hasKey = hasKey;

            // Creates the five content selectors, defaults _isSelectable to true and registers the
            // selectors as sub-properties.
            InitObjects();

            _events = new ObservableCollection<EventSelectorProperty>();
          
            // This trailing selector offers None plus seven events. It is registered as a
            // sub-property but not added to _events, so SaveToModel skips it until a real event is
            // chosen.
            EventSelectorProperty newEvent = new EventSelectorProperty(
                new List<EventType>() { EventType.None,
                                       EventType.OnMouseDown,
                                       EventType.OnMouseUp,
                                       EventType.OnMouseOut,
                                       EventType.OnMouseOver,
                                       EventType.OnFocusLost,
                                       EventType.OnGotFocus,
                                       EventType.OnKeyPress});
            // Uses AddEventChanged rather than EventChanged, so choosing an event promotes this
            // selector instead of removing it.
            newEvent.PropertyChanged += AddEventChanged;
            this.AddSubProperty(newEvent);
            ElementVisibility();
        }

        /// <summary>
        /// Clone constructor.
        /// </summary>
        /// <param name="obj"></param>
        public ScrollPanelObjectViewModel(ScrollPanelObjectViewModel obj)
            : base("ScrollPanelItem", "Delete")
        {

            // Copy constructor: each selector is rebuilt from the source's selector, so the copy
            // does not share selector objects with the source.
            _composition = obj._composition;
            _hasKey = obj._hasKey;

            _firstElement = new ContentSelectorProperty(obj._firstElement);
            this.AddSubProperty(_firstElement);

            _secondElement = new ContentSelectorProperty(obj._secondElement);
            this.AddSubProperty(_secondElement);

            _thirdElement = new ContentSelectorProperty(obj._thirdElement);
            this.AddSubProperty(_thirdElement);

            _key = new ContentSelectorProperty(obj._key);
            this.AddSubProperty(_key);
            _visibility = new ContentSelectorProperty(obj._visibility);
            // Visibility is forced hidden in the copy, matching InitObjects, whatever the source's
            // flag was.
            _visibility.IsVisible = false;
            this.AddSubProperty(_visibility);


            _events = new ObservableCollection<EventSelectorProperty>();

            EventSelectorProperty tempEvent;
            // Only events already in the source's _events are copied. The source's trailing None
            // selector is not, so the copy gets a fresh one below.
            foreach (var evt in obj._events)
            {
                tempEvent = new EventSelectorProperty(evt);
                // Copied events use EventChanged, so setting one back to None removes it from the
                // copy.
                tempEvent.PropertyChanged += EventChanged;
                _events.Add(tempEvent);
                this.AddSubProperty(tempEvent);
            }

            EventSelectorProperty newEvent = new EventSelectorProperty(
                new List<EventType>() { EventType.None,
                                       EventType.OnMouseDown,
                                       EventType.OnMouseUp,
                                       EventType.OnMouseOut,
                                       EventType.OnMouseOver,
                                       EventType.OnFocusLost,
                                       EventType.OnGotFocus,
                                       EventType.OnKeyPress});
            newEvent.PropertyChanged += AddEventChanged;
            this.AddSubProperty(newEvent);

            // ElementVisibility is not called here. The visible flags of the first, second, third
            // and key selectors are whatever the ContentSelectorProperty copy constructor gives
            // them.
            this._isSelectable = obj._isSelectable;
        }

        /// <summary>
        /// Load constructor.
        /// </summary>
        /// <param name="composition"></param>
        /// <param name="hasKey"></param>
        /// <param name="kpObject"></param>
        public ScrollPanelObjectViewModel(ScrollPanelViewModel.ScrollComposition composition, bool hasKey,
            KP_Object kpObject)
            : base("ScrollPanelItem", "Delete")
        {
            _composition = composition;
            _hasKey = hasKey;
            // InitObjects must run first because it creates _events and the selectors that the
            // loading code below fills.
            InitObjects();

            // A KP_Object with null Actions loads no events.
            if (kpObject.Actions != null)
            {
                EventSelectorProperty tempEvent;
                foreach (KP_Action act in kpObject.Actions)
                {
                    // Each stored action becomes one event selector listed in _events and watched
                    // by EventChanged.
                    tempEvent = new EventSelectorProperty(act, true);
                    tempEvent.PropertyChanged += EventChanged;
                    _events.Add(tempEvent);
                    this.AddSubProperty(tempEvent);
                }
            }

            _visibility.LoadFromModel((KP_DataObject)kpObject.IsVisible);

            // The flag is read only when it is stored as a BitValue; otherwise _isSelectable keeps
            // the true default from InitObjects.
            if (kpObject.IsSelectable is BitValue)
            {
                _isSelectable = (kpObject.IsSelectable as BitValue).Value;
            }

            // Each attribute is routed by its type and by the composition; attributes with no
            // matching case are ignored. Example: with TwoTextOrImage, an Image attribute fills
            // the first selector and a Text attribute fills the second.
            foreach (KP_Attribute currentAttribute in kpObject.Attributes)
            {
                if (currentAttribute.Type == KP_AttributeTypeEnum.Key)
                {
                    _key.LoadFromModel((KP_DataObject)currentAttribute.DataObject);
                }
                else if (currentAttribute.Type == KP_AttributeTypeEnum.Text)
                {
                    // A Text attribute fills the first selector for OneTextOrImage and the second
                    // selector for the two- and three-element compositions. It is ignored for
                    // BarGraph and VuMeter.
                    switch (_composition)
                    {
                        case ScrollPanelViewModel.ScrollComposition.BarGraph:
                        case ScrollPanelViewModel.ScrollComposition.VuMeter:
                            break;
                        case ScrollPanelViewModel.ScrollComposition.OneTextOrImage:

                            _firstElement.LoadFromModel((KP_DataObject)currentAttribute.DataObject);
                            break;

                        case ScrollPanelViewModel.ScrollComposition.TwoTextOrImage:
                        case ScrollPanelViewModel.ScrollComposition.ThreeTextOrImage:
                            _secondElement.LoadFromModel((KP_DataObject)currentAttribute.DataObject);
                            break;
                    }
                }
                else if (currentAttribute.Type == KP_AttributeTypeEnum.Image)
                {
                    // Image has no OneTextOrImage case, so an image attribute on a one-element
                    // item is not loaded.
                    switch (_composition)
                    {
                        case ScrollPanelViewModel.ScrollComposition.BarGraph:
                        case ScrollPanelViewModel.ScrollComposition.VuMeter:
                            break;

                        case ScrollPanelViewModel.ScrollComposition.TwoTextOrImage:
                        case ScrollPanelViewModel.ScrollComposition.ThreeTextOrImage:
                            _firstElement.LoadFromModel((KP_DataObject)currentAttribute.DataObject);
                            break;
                    }
                }
                else if (currentAttribute.Type == KP_AttributeTypeEnum.Text2)
                {
                    // Text2 is only read for ThreeTextOrImage, into the third selector.
                    switch (_composition)
                    {
                        case ScrollPanelViewModel.ScrollComposition.BarGraph:
                        case ScrollPanelViewModel.ScrollComposition.VuMeter:
                            break;

                        case ScrollPanelViewModel.ScrollComposition.ThreeTextOrImage:
                            _thirdElement.LoadFromModel((KP_DataObject)currentAttribute.DataObject);
                            break;
                    }
                }
                else if (currentAttribute.Type == KP_AttributeTypeEnum.Value)
                {
                    switch (_composition)
                    {
                        case ScrollPanelViewModel.ScrollComposition.BarGraph:
                        case ScrollPanelViewModel.ScrollComposition.VuMeter:
                            break;
                    }

                }
                else if (currentAttribute.Type == KP_AttributeTypeEnum.Scale)
                {
                    switch (_composition)
                    {
                        case ScrollPanelViewModel.ScrollComposition.BarGraph:
                        case ScrollPanelViewModel.ScrollComposition.VuMeter:
                            break;
                    }
                }
            }

            // Like the other constructors, loading ends with a trailing None selector that is not
            // part of _events.
            EventSelectorProperty newEvent = new EventSelectorProperty(
                new List<EventType>() { EventType.None,
                                       EventType.OnMouseDown,
                                       EventType.OnMouseUp,
                                       EventType.OnMouseOut,
                                       EventType.OnMouseOver,
                                       EventType.OnFocusLost,
                                       EventType.OnGotFocus,
                                       EventType.OnKeyPress});
            newEvent.PropertyChanged += AddEventChanged;
            this.AddSubProperty(newEvent);
            ElementVisibility();
        }


        /// <summary>
        /// Gets FirstElement.
        /// </summary>
        public DisplayDataObjectViewModel FirstElement
        {
            // Each element property forwards to the DataObject of its content selector, so reads
            // and writes go straight to the sub-property.
            get { return _firstElement.DataObject; }
            set { _firstElement.DataObject = value; }
        }

        /// <summary>
        /// Gets SecondElement.
        /// </summary>
        public DisplayDataObjectViewModel SecondElement
        {
            get { return _secondElement.DataObject; }
            set { _secondElement.DataObject = value; }
        }

        /// <summary>
        /// Gets ThirdElement.
        /// </summary>
        public DisplayDataObjectViewModel ThirdElement
        {
            get { return _thirdElement.DataObject; }
            set { _thirdElement.DataObject = value; }
        }



        /// <summary>
        /// Gets Key.
        /// </summary>
        public DisplayDataObjectViewModel Key
        {
            // Key is read-only here. It changes through its selector or by loading, not through
            // this property.
            get { return _key.DataObject; }
        }

        /// <summary>
        /// Gets or sets visibility.
        /// </summary>
        public DisplayDataObjectViewModel Visibility
        {
            get { return _visibility.DataObject; }
            set { _visibility.DataObject = value; }
        }


        #region Private functions

        /// <summary>
        /// Init element.
        /// </summary>
        private void InitObjects()
        {
            // Creates the selectors in a fixed order (first, second, third, key, visibility), and
            // that is the order in which they are added as sub-properties.
            _firstElement = new ContentSelectorProperty("FirstElement");
            this.AddSubProperty(_firstElement);


            _secondElement = new ContentSelectorProperty("SecondElement");
            this.AddSubProperty(_secondElement);

            _thirdElement = new ContentSelectorProperty("ThirdElement");
            this.AddSubProperty(_thirdElement);

            _key = new ContentSelectorProperty("Key");
            this.AddSubProperty(_key);
            _events = new ObservableCollection<EventSelectorProperty>();
            // New items are selectable unless a loaded model says otherwise.
            _isSelectable = true;

            _visibility = new ContentSelectorProperty("Visibility");
            // Visibility starts as a constant and hidden. With a constant parameter, SaveToModel
            // writes the item's own IsVisible instead of the selector's data object.
            _visibility.Parameter = ContentType.Constant;
            _visibility.IsVisible = false;
            AddSubProperty(_visibility);
        }

        /// <summary>
        /// Change element visibility.
        /// </summary>
        private void ElementVisibility()
        {
            // The key selector is shown only when the panel has a key.
            _key.IsVisible = _hasKey;
            // Shows as many element selectors as the composition names. Example: ThreeTextOrImage
            // shows all three, and BarGraph or VuMeter hide all three. A composition value not
            // listed leaves the current flags unchanged.
            switch (_composition)
            {
                case ScrollPanelViewModel.ScrollComposition.OneTextOrImage:
                    _firstElement.IsVisible = true;
                    _secondElement.IsVisible = false;
                    _thirdElement.IsVisible = false;
                    break;

                case ScrollPanelViewModel.ScrollComposition.TwoTextOrImage:
                    _firstElement.IsVisible = true;
                    _secondElement.IsVisible = true;
                    _thirdElement.IsVisible = false;
                    break;

                case ScrollPanelViewModel.ScrollComposition.ThreeTextOrImage:
                    _firstElement.IsVisible = true;
                    _secondElement.IsVisible = true;
                    _thirdElement.IsVisible = true;
                    break;

                case ScrollPanelViewModel.ScrollComposition.BarGraph:
                case ScrollPanelViewModel.ScrollComposition.VuMeter:
                    _firstElement.IsVisible = false;
                    _secondElement.IsVisible = false;
                    _thirdElement.IsVisible = false;
                    break;
            }
        }

        /// <summary>
        /// add event selector
        /// </summary>
        /// <param name="evt"></param>
        public void AddEvent(EventSelectorProperty evt)
        {
            // A null event is ignored. Otherwise it is listed, watched by EventChanged so that
            // choosing None removes it, and registered as a sub-property.
            if (evt != null)
            {
                _events.Add(evt);
                evt.PropertyChanged += new PropertyChangedEventHandler(EventChanged);
                this.AddSubProperty(evt);
            }

        }

        #endregion

        #region persistence

        /// <summary>
        /// Update element when user label mutli language is changed
        /// </summary>
        /// <param name="enable"></param>
        public virtual void UserLabelMultilingualSupportChanged(bool enable)
        {
        }

        /// <summary>
        /// Update element when a user label translation value is changed
        /// </summary>
        /// <param name="e"></param>
        public virtual void UserLabelTranslationChanged(TranslationItemViewModelValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Update element when a user label translation value is deleted
        /// </summary>
        /// <param name="e"></param>
        public virtual void UserLabelTranslationDeleted(TranslationItemViewModelValueDeletedEventArgs e)
        {
        }

        /// <summary>
        /// Update object cpommposition and key, from the scrollpanel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void CompositionOrKeyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Meant as a PropertyChanged handler on the panel. A sender that is not a
            // ScrollPanelViewModel is ignored.
            ScrollPanelViewModel panel = sender as ScrollPanelViewModel;
            if (panel == null) return;
             // Both values are re-read whichever property changed, then visibility is recomputed
             // from them.
             _hasKey = panel.HasKey;
             _composition = panel.Composition;
             ElementVisibility();
        }

        /// <summary>
        /// Add a new event and remove the choose none event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void AddEventChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the Event property of an event selector are handled. Other senders
            // and property names return early.
            EventSelectorProperty eventChanged = sender as EventSelectorProperty;
            if (eventChanged == null || "Event" != e.PropertyName)
            {
                return;
            }
            // Picking None again on the trailing selector does nothing. Example: choosing
            // OnMouseDown moves this selector into _events and adds a new trailing None selector
            // below it.
            if (eventChanged.Event != EventType.None)
            {
                // The handler is swapped so that from now on setting this selector back to None
                // removes it through EventChanged. The selector is already a sub-property, so it
                // is not added again.
                eventChanged.PropertyChanged -= AddEventChanged;
                _events.Add(eventChanged);
                eventChanged.PropertyChanged += EventChanged;

                EventSelectorProperty newEvent = new EventSelectorProperty(
                    new List<EventType>() { EventType.None,
                                       EventType.OnMouseDown,
                                       EventType.OnMouseUp,
                                       EventType.OnMouseOut,
                                       EventType.OnMouseOver,
                                       EventType.OnFocusLost,
                                       EventType.OnGotFocus,
                                       EventType.OnKeyPress});
                newEvent.PropertyChanged += AddEventChanged;
                this.AddSubProperty(newEvent);
            }
        }

        /// <summary>
        /// Remove event if none is choosed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void EventChanged(object sender, PropertyChangedEventArgs e)
        {
            // This handler does not filter by property name. Any change on a listed event checks
            // whether its Event is now None.
            EventSelectorProperty eventSender = sender as EventSelectorProperty;
            if (eventSender == null) return;

            // An event reset to None is removed from both _events and the sub-properties, so
            // _events holds no None entries and SaveToModel never sees them.
            if (eventSender.Event == EventType.None)
            {
                _events.Remove(eventSender);
                this.RemoveSubProperty(eventSender);
            }
        }

        /// <summary>
        /// Transform to modelObject
        /// </summary>
        /// <returns></returns>
        public virtual KP_Object SaveToModel()
        {

            // Builds a new KP_Object in the order selectable, visibility, actions, key, element
            // attributes. SaveToModel returns null when a needed element selector is null.
            KP_Object res = new KP_Object();
            // save isSelectable
            res.IsSelectable = new BitValue(_isSelectable);

            // A constant visibility writes the item's own IsVisible as a bit. Otherwise the
            // visibility selector's data object is saved, which must then be set.
            if (_visibility.Parameter == ContentType.Constant)
                res.IsVisible = new BitValue(this.IsVisible);
            else
                res.IsVisible = _visibility.DataObject.SaveToModel();

            KP_Action tempAction;
            foreach (EventSelectorProperty evt in _events)
            {
                // Events whose SaveToModel returns null are left out of Actions.
                tempAction = evt.SaveToModel();
                if (tempAction != null) res.Actions.Add(tempAction);
            }
            // The key attribute is written only when the panel has a key, even though the key
            // selector always exists after construction.
            if (_hasKey && _key != null)
            {
                res.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Key, _key.SaveToModel()));
            }

            // BarGraph and VuMeter items write no Text, Image or Text2 attributes.
            if (ScrollPanelViewModel.ScrollComposition.BarGraph != _composition
                &&
                ScrollPanelViewModel.ScrollComposition.VuMeter != _composition)
            {
                // A missing first selector makes the whole save return null instead of a partial
                // object.
                if (_firstElement == null) return null;
                switch (_composition)
                {
                    // Saving reverses the loading map. One element is saved as Text. Two or three
                    // elements save the first as Image, the second as Text and the third as Text2.
                    case ScrollPanelViewModel.ScrollComposition.OneTextOrImage:
                        res.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Text, _firstElement.SaveToModel()));
                        break;
                    // The default case covers TwoTextOrImage, ThreeTextOrImage and any other
                    // composition that is neither OneTextOrImage nor BarGraph or VuMeter.
                    default:
                        res.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Image, _firstElement.SaveToModel()));

                        if (_secondElement == null) return null;
                        res.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Text, _secondElement.SaveToModel()));

                        // Text2 is written only for ThreeTextOrImage, matching the loading code,
                        // which reads it only for that composition.
                        if (ScrollPanelViewModel.ScrollComposition.ThreeTextOrImage == _composition)
                        {
                            if (_thirdElement == null) return null;
                            res.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Text2, _thirdElement.SaveToModel()));
                        }
                        break;
                }
            }

            return res;
        }


        #endregion
        /// <summary>
        /// Delete all properties
        /// </summary>
        public override void Dispose()
        {
            // Walks the listed events, detaching the AddEventChanged handler from each and
            // removing it as a sub-property.
            for (int i = 0; i < _events.Count; i++)
            {
                _events[i].PropertyChanged -= AddEventChanged;
                this.RemoveSubProperty(_events[i]);
            }

            // Clears the remaining sub-properties, including the trailing event selector and the
            // key and visibility selectors, then disposes the three element selectors before the
            // base class disposes itself.
            this.ClearSubProperties();
            _firstElement.Dispose();
            _secondElement.Dispose();
            _thirdElement.Dispose();


            base.Dispose();
        }
    }
}
