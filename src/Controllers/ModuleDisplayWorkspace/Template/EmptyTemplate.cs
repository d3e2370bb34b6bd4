/*
 * Builds a display page model made of a header and a footer with four soft buttons R1 to R4, and
 * manages the free events tied to those buttons. The constructor creates the header and footer
 * through InitObjects and registers each as an element. For a NewObject page it then calls
 * CreateFreeEventSelector, which labels the buttons, exposes their text properties and offers
 * their free events in the event selector. LoadFreeEvents later restores saved free events using
 * the flags that call stored, and a property-change handler limits how many selectors share one
 * free event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class EmptyTemplate : TemplateBase
    {
        /// <summary>
        /// Holds the header and the footer in that order, as built by InitObjects; each is passed
        /// to AddElement in the constructor and disposed in Dispose.
        /// </summary>
        protected ObservableCollection<DisplayGraphicsBaseViewModel> _templateElements;
        protected HeaderViewModel _header;
        protected FooterViewModel _footer;
        
        /// <summary>
        /// Set only by CreateFreeEventSelector. LoadFreeEvents restores a saved free event only
        /// when the flag for its button is true, so if that method was never called all flags stay
        /// false and nothing is restored.
        /// </summary>
        private bool _hasR1FreeEvents;
        private bool _hasR2FreeEvents;
        private bool _hasR3FreeEvents;
        private bool _hasR4FreeEvents;


        /// <summary>
        /// Runs the NewObject constructor first, so the free event selector already exists. It then
        /// relabels the page as BlankTemplate, which keeps IsTemplate false, and makes the footer
        /// selectable.
        /// </summary>
        public EmptyTemplate()
            : this(TemplateType.NewObject)
        {
            _footer.IsSelectableInEditor = true;
            TemplateId = TemplateType.BlankTemplate;
            _addEventSelector.IsVisible = true;
        }

        public EmptyTemplate(TemplateType templateId)
            : base(templateId)
        {
            // Held true while the constructor builds and adds elements, and cleared at the end.
            _pageLoading = true;
            _templateElements = new ObservableCollection<DisplayGraphicsBaseViewModel>();
            InitObjects();
            // InitObjects must run before this line and the loop below, since both use _footer and
            // the filled element list.
            _footer.IsSelectableInEditor = false;
            
            foreach (var viewModel in _templateElements)
            {
                AddElement(viewModel);
            }

            // Only NewObject pages get the selector here, with all four buttons enabled; the
            // parameterless constructor inherits it through chaining.
            if (templateId == TemplateType.NewObject)
            {
                CreateFreeEventSelector(true, true, true, true);
            }

            _pageLoading = false;
        }

        public ContentBoxViewModel GetButton(ButtonId buttonId)
        {
            // Stays null for any ButtonId other than R1 to R4.
            ContentBoxViewModel result = null;
            switch (buttonId)
            {
                case ButtonId.R1:
                    result = _footer._r1ButtonViewModel;
                    break;
                case ButtonId.R2:
                    result = _footer._r2ButtonViewModel;
                    break;
                case ButtonId.R3:
                    result = _footer._r3ButtonViewModel;
                    break;
                case ButtonId.R4:
                    result = _footer._r4ButtonViewModel;
                    break;
            }
            return result;
        }

        public void SetButtonCaption(ButtonId buttonId, bool isButtonCaptionLabel, string buttonCaption)
        {
            // A caption goes to either the label or the text of a button, and the other is
            // cleared. For example, R1 with isButtonCaptionLabel true and "Ok" gives LabelR1 "Ok"
            // and an empty TextR1. Any other id leaves the footer unchanged.
            switch (buttonId)
            {
                case ButtonId.R1:
                    _footer.LabelR1 = isButtonCaptionLabel ? buttonCaption : string.Empty;
                    _footer.TextR1 = isButtonCaptionLabel ? string.Empty : buttonCaption;
                    break;
                case ButtonId.R2:
                    _footer.LabelR2 = isButtonCaptionLabel ? buttonCaption : string.Empty;
                    _footer.TextR2 = isButtonCaptionLabel ? string.Empty : buttonCaption;
                    break;
                case ButtonId.R3:
                    _footer.LabelR3 = isButtonCaptionLabel ? buttonCaption : string.Empty;
                    _footer.TextR3 = isButtonCaptionLabel ? string.Empty : buttonCaption;
                    break;
                case ButtonId.R4:
                    _footer.LabelR4 = isButtonCaptionLabel ? buttonCaption : string.Empty;
                    _footer.TextR4 = isButtonCaptionLabel ? string.Empty : buttonCaption;
                    break;
            }
        }

        /// <summary>
        /// Create all the need objects
        /// </summary>
        private void InitObjects()
        {

            // The header is added before the footer, so it comes first in _templateElements; its
            // title property is registered as an abstract property.
            _header = new HeaderViewModel(this);
            _header.IsSelectableInEditor = false;
            AddAbstractProperty(_header.TitleProperty);
            _templateElements.Add(_header);

            _footer = new FooterViewModel(this);
            _templateElements.Add(_footer);
            // Button texts start empty; CreateFreeEventSelector later sets them to R1 to R4 for
            // the enabled buttons.
            _footer.TextR1 = "";
            _footer.TextR2 = "";
            _footer.TextR3 = "";
            _footer.TextR4 = "";
        }


        public FooterViewModel Footer
        {
            get { return _footer; }
        }

        public override Boolean IsTemplate
        {
            get
            {
                // || binds tighter than ?:, so BlankTemplate or NewObject gives false, and any
                // other id falls back to TemplateBase, which returns true.
                return TemplateId == TemplateType.BlankTemplate || TemplateType.NewObject == TemplateId ? false : base.IsTemplate;
            }
        }

        public override DisplayPage ConvertToPage()
        {
            return new DisplayPage(this);
        }

        /// <summary>
        /// Dispose method to handle possible memory leaks
        /// </summary>
        public override void Dispose()
        {
            // Dipose header and footer viewModels
            if (_header != null)
            {
                _header.Dispose();
            }
            if (_footer != null)
            {
                _footer.Dispose();
            }

            // Dispose all elements belonging to the template
            if (_templateElements != null)
            {
                // ToList iterates a copy, so the collection itself is not enumerated while its
                // items are disposed.
                _templateElements.ToList().ForEach(item => { item.Dispose(); });
            }

            // Call the base Dispose method
            base.Dispose();
        }

        /// <summary>
        /// Handle when the context event editor has a new event
        /// </summary>
        protected void _addEventSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to a change of the Event property on an EventSelectorProperty that holds
            // one of the four free events.
            if (e.PropertyName != "Event")
            {
                return;
            }

            var addedEvent = sender as EventSelectorProperty;
            if (addedEvent == null)
            {
                return;
            }

            if (addedEvent.Event != EventType.R1_FreeEvent && addedEvent.Event != EventType.R2_FreeEvent &&
                addedEvent.Event != EventType.R3_FreeEvent && addedEvent.Event != EventType.R4_FreeEvent)
            {
                return;
            }

            // When more than three entries in _events carry the same free event, for example a
            // fourth R3_FreeEvent, the sender is removed from both _events and the item list;
            // otherwise this handler is attached to _addEventSelector.
            if (_events.Where(evt => evt.Event == addedEvent.Event).Count() > 3)
            {
                _events.Remove(addedEvent);
                RemoveItem(addedEvent);
            }
            else
            {
                _addEventSelector.PropertyChanged += _addEventSelector_PropertyChanged;
            }
        }
        
        /// <summary>
        /// Create the events editor and add all the free events with flag "NOT USE"
        /// </summary>
        protected void CreateFreeEventSelector(Boolean hasR1, Boolean hasR2, Boolean hasR3, Boolean hasR4)
        {
            // Entry is always offered, and each enabled button adds its free event, so all four
            // flags give five event types.
            var events = new List<EventType>
            {
                EventType.Entry,
            };
            _hasR1FreeEvents = hasR1;
            _hasR2FreeEvents = hasR2;
            _hasR3FreeEvents = hasR3;
            _hasR4FreeEvents = hasR4;
            if (hasR1)
            {
                _footer.TextR1 = "R1";
                AddAbstractProperty(_footer.R1TextProperty);
                events.Add(EventType.R1_FreeEvent);
            }
            if (hasR2)
            {
                _footer.TextR2 = "R2";
                AddAbstractProperty(_footer.R2TextProperty);
                events.Add(EventType.R2_FreeEvent);
            }
            if (hasR3)
            {
                _footer.TextR3 = "R3";
                AddAbstractProperty(_footer.R3TextProperty);
                events.Add(EventType.R3_FreeEvent);
            }
            if (hasR4)
            {
                _footer.TextR4 = "R4";
                AddAbstractProperty(_footer.R4TextProperty);
                events.Add(EventType.R4_FreeEvent);
            }
            // Need to remove the selector from the list because it will be added again in ContextEvent Editor
            Items.Remove(_addEventSelector);
            CreateEventSelector(events);
            _addEventSelector.IsVisible = true;
            // Reset PropertyListener
            _addEventSelector.PropertyChanged += _addEventSelector_PropertyChanged;
        }

        /// <summary>
        /// Load the free events saved for the current page
        /// </summary>
        protected void LoadFreeEvents(DisplayPage page)
        {
            // Index i of each saved event is passed to AddOrInsertEvent, so restored selectors
            // keep their saved position; events for disabled buttons and events of other types are
            // skipped.
            for (int i = 0; i < page.Events.Count; i++)
            {
                var events = page.Events[i];
                if ((_hasR1FreeEvents && EventType.R1_FreeEvent == events.Event)
                    || (_hasR2FreeEvents && EventType.R2_FreeEvent == events.Event)
                    || (_hasR3FreeEvents && EventType.R3_FreeEvent == events.Event)
                    || (_hasR4FreeEvents && EventType.R4_FreeEvent == events.Event))
                {
                    var evtp = new EventSelectorProperty(events);
                    // Each restored selector shares the available items of _addEventSelector and
                    // gets this page as its validator owner.
                    evtp.AvailableItems = _addEventSelector.AvailableItems;
                    evtp.SetCleanValidatorOwner(this, this);
                    AddOrInsertEvent(evtp, i);
                }
            }
        }
    }
}
