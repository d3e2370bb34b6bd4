using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Menu item template, content a label, a navigation instruction and an optional icon
    /// </summary>
    public class MenuItemTemplate : ScrollPanelObjectViewModel, IDataErrorInfo
    {
        #region Members

        /// <summary>
        /// Navigation instruction
        /// </summary>
        private NavigationViewModel _destination = null;

        /// <summary>
        /// Label to display
        /// </summary>
        private DisplayDataObjectViewModel _description = null;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets IsLabel flag
        /// </summary>
        public bool IsLabel { get; set; }

        /// <summary>
        /// Gets languages and their mnemonics
        /// </summary>
        public List<KeyValuePair<string, string>> Values
        {
            // Outside label mode there are no language pairs, so an empty list is handed out
            // instead of the shared manager list.
            get
            {
                if (!IsLabel)
                {
                    return new List<KeyValuePair<string, string>>();
                }

                return UserLabelManagerViewModel.Instance.CurrentLanguagePairs;
            }
        }

        /// <summary>
        /// Gets or sets menu item description
        /// </summary>
        public string Description
        {
            // IsLabel picks which data object is read. It must agree with the element that
            // CreateDescription or UserLabelMultilingualSupportChanged installed, or the cast in
            // the helper property fails.
            get
            {
                if (!IsLabel)
                {
                    return DescriptionText;
                }

                return DescriptionLabel;
            }

            set
            {
                // The value goes to the label mnemonic or to the literal text, depending on
                // IsLabel.
                if (IsLabel)
                {
                    DescriptionLabel = value;
                }
                else
                {
                    DescriptionText = value;
                }

                // The validator owner is reset after every write so the error lookup for
                // "Description" sees the new value. DisplayedName is raised as well, because the
                // shown name follows the description.
                DescriptionDataObject.SetCleanValidatorOwner(this.Page, this, ApplicationOwnerType.Items);
                OnPropertyChanged(new PropertyChangedEventArgs("DisplayedName"));
                OnPropertyChanged(new PropertyChangedEventArgs("Description"));
            }
        }

        /// <summary>
        /// Gets or sets the description data object. (first element)
        /// </summary>
        private DisplayDataObjectViewModel DescriptionDataObject
        {
            get
            {
                // The description is always stored as the data object of the first element. The
                // properties below cast it to the expected type.
                return _firstElement.DataObject;
            }

            set
            {
                _firstElement.SetDataObject(value);
            }
        }

        /// <summary>
        /// Gets or sets the description if it is a label
        /// </summary>
        private string DescriptionLabel
        {
            get
            {
                // This cast only holds while IsLabel is true. The else branch of CreateDescription
                // can store other data object types with IsLabel false.
                return ((LabelTextViewModel)DescriptionDataObject).Label;
            }

            set
            {
                ((LabelTextViewModel)DescriptionDataObject).Label = value;
            }
        }

        /// <summary>
        /// Gets or sets the description if it is a text
        /// </summary>
        private string DescriptionText
        {
            get
            {
                // This expects a CustomTextViewModel. CreateDescription's last branch may
                // store another type, and this getter then returns an empty string.
                CustomTextViewModel customText = DescriptionDataObject as CustomTextViewModel;
                return customText != null ? customText.Text : string.Empty;
            }

            set
            {
                ((CustomTextViewModel)DescriptionDataObject).Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the destination
        /// </summary>
        public string Destination
        {
            // The destination is looked up lazily because _destination stays null until first use.
            // It also stays null when no event carries a navigation action selector, and then an
            // empty string is returned.
            get
            {
                if (_destination == null)
                {
                    InitDestination();
                }

                if (_destination != null)
                {
                    return _destination.Destination;
                }

                return string.Empty;
            }

            // Writes are dropped silently when no navigation event exists. A null value is stored
            // as an empty string.
            set
            {
                if (_destination == null)
                {
                    InitDestination();
                }

                if (_destination != null)
                {
                    _destination.Destination = value ?? string.Empty;
                }
            }
        }
        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the MenuItemTemplate class.
        /// </summary>
        /// <param name="obj">To create the template from</param>
        /// <param name="page">Display page in charge</param>
        public MenuItemTemplate(ScrollPanelObjectViewModel obj, DisplayPage page)
            : base(obj)
        {
            // Page must be set before CreateDescription and CreateNavigation, because both
            // register the validator owner against it.
            this.Page = page;
            // Create custom text element
            CreateDescription(obj.FirstElement);

            // Attempt to find current navigation instruction
            NavigationViewModel nav = null;
            // The first event whose action selector is of navigation type and whose action is a
            // NavigationViewModel is reused. If none matches, nav stays null and CreateNavigation
            // builds an empty instruction.
            foreach (EventSelectorProperty evt in _events.Where(evt => evt.ActionSelector != null && ActionType.Navigation == evt.ActionSelector.TypeAction))
            {
                nav = evt.Action as NavigationViewModel;
                if (nav != null)
                {
                    break;
                }
            }

            // Create navigation event occurence
            CreateNavigation(nav);
        }

        /// <summary>
        /// Initializes a new instance of the MenuItemTemplate class.
        /// </summary>
        /// <param name="page">The view in which to place the template</param>
        /// <param name="description">The string to display</param>
        /// <param name="navigation">The navigation destination to set</param>
        /// <param name="isLabel">To determine whether to use a label or a text</param>
        public MenuItemTemplate(DisplayPage page, string description, string navigation, bool isLabel) : base(ScrollPanelViewModel.ScrollComposition.OneTextOrImage, false)
        {
            // Page and IsLabel come first; CreateDescription then sets IsLabel again from the
            // object type.
            this.Page = page;
            this.IsLabel = isLabel;
            if (isLabel)
            {
                this.CreateDescription(new LabelTextViewModel(description));
            }
            else
            {
                // The value 40 is passed as the text limit parameter of CustomTextViewModel, the
                // same as in every other text created here.
                this.CreateDescription(new CustomTextViewModel(description, 40));
            }

            // The Destination setter finds the action through InitDestination, so the navigation
            // events must exist before it is called.
            this.CreateNavigation(null);
            this.Destination = navigation;
        }

        /// <summary>
        /// Initializes a new instance of the MenuItemTemplate class.
        /// </summary>
        /// <param name="description">description to set</param>
        /// <param name="nav">navigation instruction to set</param>
        /// <param name="page">Display page in charge</param>
        public MenuItemTemplate(string description, KP_Navigation nav, DisplayPage page)
            : base(ScrollPanelViewModel.ScrollComposition.OneTextOrImage, false)
        {
            this.Page = page;
            // Create custom text element
            CreateDescription(new LabelTextViewModel(description));

            // Create navigation event occurence (the only difference between the 2 events is: Event)
            EventSelectorProperty selectorEnter = new EventSelectorProperty(new KP_Action() { Event = EventType.NavigationEnter, DoAction = nav }, true);
            // The code assumes the first sub property is the action selector and that its second
            // action entry is the destination combo box. The name is copied into that box so the
            // event shows the target.
            ActionSelectorProperty actionEnter = selectorEnter.SubProperties[0] as ActionSelectorProperty;
            if (actionEnter != null)
            {
                var comboBox = actionEnter.Action[1] as ComboBoxProperty;
                if (comboBox != null)
                {
                    // nav is dereferenced here without a null check, so a null nav throws.
                    comboBox.Value = nav.Name;
                }
            }

            // Both events are wired to NavigationChanged. Whichever one changes first rebuilds the
            // list as that event plus a copy of it.
            _events.Add(selectorEnter);
            selectorEnter.PropertyChanged += NavigationChanged;

            // Create navigation event occurence (the only difference between the 2 events is: Event)
            EventSelectorProperty selectorLeft = new EventSelectorProperty(new KP_Action() { Event = EventType.NavigationLeft, DoAction = nav }, true);
            ActionSelectorProperty actionLeft = selectorLeft.SubProperties[0] as ActionSelectorProperty;
            if (actionLeft != null)
            {
                var comboBox = actionLeft.Action[1] as ComboBoxProperty;
                if (comboBox != null)
                {
                    comboBox.Value = nav.Name;
                }
            }

            _events.Add(selectorLeft);
            selectorLeft.PropertyChanged += NavigationChanged;
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the MenuItemTemplate class.
        /// </summary>
        /// <param name="description">description to set</param>
        /// <param name="destinationName">Destination of navigation</param>
        /// <param name="parameters">parameter of the navigation</param>
        /// <param name="page">Display page in charge</param>
        /// <param name="notlabel">To use a text instead of a label</param>
		public MenuItemTemplate(string description, string destinationName, List<DisplayDataObjectViewModel> parameters, DisplayPage page, bool notlabel = true)
            : base(ScrollPanelViewModel.ScrollComposition.OneTextOrImage, false)
        {
            this.Page = page;
            // Create custom text element
            if (notlabel)
            {
                CreateDescription(new CustomTextViewModel(description, 40));
            }
            else
            {
                CreateDescription(new LabelTextViewModel(description));
            }

            // Create navigation event occurence
            
            NavigationViewModel nav = new NavigationViewModel()
            {
                HistoryType = NavigationHistoryType.RESET,
                Destination = destinationName
            };

            // A null parameter list means a navigation without parameters.
            if (parameters != null)
            {
                foreach (DisplayDataObjectViewModel param  in parameters)
                {
                    nav.AddParameter(param);
                }
            }

            CreateNavigation(nav);
        }	

        #region Methods

        /// <summary>
        /// Create description element (Text or Label)
        /// </summary>
        /// <param name="description">description to set</param>
        private void CreateDescription(DisplayDataObjectViewModel description)
        {
            // A null description falls back to an empty literal text, and the item leaves label
            // mode.
            if (description == null)
            {
                IsLabel = false;
                // Create custom text element
                _firstElement.Value = ContentType.String;
                // Create custom text element
                DescriptionDataObject = new CustomTextViewModel(string.Empty, 40);
            }
            else if (description is CustomTextViewModel || description is LabelTextViewModel)
            {
                // The content type must match the object: USelect for a label mnemonic, String for
                // literal text.
                IsLabel = description is LabelTextViewModel;
                DescriptionDataObject = description;
                if (IsLabel)
                {
                    _firstElement.Value = ContentType.USelect;
                    ((LabelTextViewModel)DescriptionDataObject).SetLabelValidationContext(UserLabelValidationContext.Menu);
                }
                else
                {
                    _firstElement.Value = ContentType.String;
                }
            }
            else
            {
                IsLabel = false;
                _firstElement.Value = ContentType.String;
                DescriptionDataObject = description;
            }

            DescriptionDataObject.SetCleanValidatorOwner(this.Page, this, ApplicationOwnerType.Items);
            // The first element is added as a sub property on every call.
            AddSubProperty(_firstElement);
        }

        /// <summary>
        /// Create and init navigation element
        /// </summary>
        /// <param name="navigation">navigation instruction to set</param>
        private void CreateNavigation(NavigationViewModel navigation = null)
        {
            // Any events inherited from the source object are discarded. The item always ends with
            // exactly one Left and one Enter event.
            _events.Clear();
            if (navigation == null)
            {
                navigation = new NavigationViewModel();
            }

            // The owner is not registered on pages of the setup application.
            if (this.Page != null && this.Page.ApplicationOwner != ApplicationOwnerType.SetupApplication)
            {
                navigation.SetCleanValidatorOwner(this.Page, this, ApplicationOwnerType.Items);
            }

            // Create navigation event occurence
            EventSelectorProperty EventSelectorNavigationLeft = new EventSelectorProperty(new List<EventType> { EventType.NavigationLeft })
            {
                // Both events share one navigation instance, so editing the destination changes
                // both.
                Event = EventType.NavigationLeft,
                Action = navigation
            };
            _events.Add(EventSelectorNavigationLeft);

            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.NavigationEnter })
            {
                Event = EventType.NavigationEnter,
                Action = navigation
            });
            
            // Only the Left event is listened to, and only its action is shown as a sub property.
            EventSelectorNavigationLeft.PropertyChanged += NavigationChanged;
            AddSubProperty(EventSelectorNavigationLeft.Action);
        }

        /// <summary>
        /// Init destination
        /// </summary>
        private void InitDestination()
        {
            // _destination stays null if no event matches, and each access then searches again.
            foreach (EventSelectorProperty evt in _events.Where(evt => evt.ActionSelector != null && ActionType.Navigation == evt.ActionSelector.TypeAction))
            {
                _destination = evt.ActionSelector.Action as NavigationViewModel;
                break;
            }
        }

        /// <summary>
        /// Navigation instruction changed
        /// </summary>
        /// <param name="sender">Sender of the instruction</param>
        /// <param name="e">Event arguments</param>
        protected void NavigationChanged(object sender, PropertyChangedEventArgs e)
        {
            // The change is forwarded before the sender check, so the view is notified even when
            // the sender is not an event selector.
            this.OnPropertyChanged(e);

            if (sender == null || !(sender is EventSelectorProperty))
            {
                return;
            }

            // The pair is rebuilt from the changed event: that event, plus a copy whose event type
            // is the opposite one (Enter and Left swapped), so the two stay identical apart from
            // the event.
            this._events.Clear();
            this._events.Add(sender as EventSelectorProperty);
            EventSelectorProperty Selector = new EventSelectorProperty(sender as EventSelectorProperty);


            Selector.Event = (sender as EventSelectorProperty).Event == EventType.NavigationEnter ? EventType.NavigationLeft : EventType.NavigationEnter;
            this._events.Add(Selector);
        }

        /// <summary>
        /// To manage UserLabels MultilingualSupport changed
        /// </summary>
        /// <param name="enable">The specifying new MultilingualSupport</param>
        public override void UserLabelMultilingualSupportChanged(bool enable)
        {
            // Nothing changes if the mode already matches. Switching modes discards the current
            // description and starts from an empty one.
            if (this.IsLabel == enable)
            {
                return;
            }

            this.IsLabel = enable;
            if (enable)
            {
                this._firstElement.Value = ContentType.USelect;
                this.DescriptionDataObject = new LabelTextViewModel(string.Empty);
                ((LabelTextViewModel)DescriptionDataObject).SetLabelValidationContext(UserLabelValidationContext.Menu);
            }
            else
            {
                this._firstElement.Value = ContentType.String;
                this.DescriptionDataObject = new CustomTextViewModel(string.Empty, 40);
            }

            DescriptionDataObject.SetCleanValidatorOwner(this.Page, this, ApplicationOwnerType.Items);
        }

        /// <summary>
        /// To manage UserLabel's Translation Changed
        /// </summary>
        /// <param name="e">The Arguments with UserLabel's Translation informations </param>
        public override void UserLabelTranslationChanged(TranslationItemViewModelValueChangedEventArgs e)
        {
            // When a mnemonic is renamed, an item using the old one follows the rename. When only
            // the translated value changes, validation is refreshed.
            if (e.IsChangingMnemonic && this.Description == e.MnemonicOld)
            {
                this.Description = e.MnemonicNew;
            }
            else if (e.IsChangingValue && this.Description == e.MnemonicNew)
            {
                DescriptionDataObject.SetCleanValidatorOwner(this.Page, this, ApplicationOwnerType.Items);
            }
        }

        /// <summary>
        /// To manage UserLabel's Translation Deleted
        /// </summary>
        /// <param name="e">The Arguments with UserLabel's Translation informations </param>
        public override void UserLabelTranslationDeleted(TranslationItemViewModelValueDeletedEventArgs e)
        {
            // A null or empty deletion is ignored, so it cannot clear items whose description is
            // empty.
            if (string.IsNullOrEmpty(e.DeletedMnemonic))
            {
                return;
            }

            if (this.Description == e.DeletedMnemonic)
            {
                this.Description = string.Empty;
            }
        }

        #region IDataErrorInfo

        /// <summary>
        /// Gets the error message
        /// </summary>
        public string this[string name]
        {
            get
            {
                string result = string.Empty;
                switch (name)
                {
                    case "Description":
                        // Only "Description" is validated. Every other name, or a missing data
                        // object, yields no error.
                        if (this._firstElement != null && this._firstElement.DataObject != null)
                        {
                            result = DisplayValidatorManager.FindMessageLevelError(this._firstElement.DataObject);
                        }

                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets error
        /// </summary>
        public string Error
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Dispose specific members
        /// </summary>
        public override void Dispose()
        {
            // Navigation actions are disposed first, then every event action, so a navigation
            // action may be disposed twice.
            foreach (EventSelectorProperty Event in _events.Where(evt => evt.ActionSelector != null && ActionType.Navigation == evt.ActionSelector.TypeAction))
            {
                if (Event.ActionSelector.Action is NavigationViewModel)
                {
                    (Event.ActionSelector.Action as NavigationViewModel).Dispose();
                }
            }

            for (int i = 0; i < _events.Count; i++)
            {
                // This assumes every event has an action selector; an event without one throws
                // here.
                _events[i].ActionSelector.PropertyChanged -= NavigationChanged;
                _events[i].Action.Dispose();
            }

            this._events.Clear();
            base.Dispose();
        }
        #endregion
    }
}
