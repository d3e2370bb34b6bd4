using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Tools;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// A page of the display designer: its name, help text and password, the graphic elements
    /// drawn on it and its page events. It saves itself into a page of the navigation model
    /// (KP_Page) and the screen drawn behind it (ScreenSummary), and is rebuilt from them.
    /// </summary>
    public class DisplayPage : DisplayGraphicsBaseWithEventsViewModel
    {
        #region Fields

        /// <summary>
        /// Name of the property telling whether the page asks a password.
        /// </summary>
        public const string IsPasswordProtectedPropertyName = "IsPasswordProtected";

        /// <summary>
        /// The page of the navigation model the page saves into.
        /// </summary>
        protected KP_Page _kpPage;

        /// <summary>
        /// The screen the page saves its zones, lines and widgets into.
        /// </summary>
        protected ScreenSummary _screen;

        /// <summary>
        /// Set while the page is built or loaded, so the setup is not saved as edits.
        /// </summary>
        protected bool _pageLoading;

        /// <summary>
        /// The graphic elements drawn on the page.
        /// </summary>
        protected ObservableCollection<DisplayGraphicsBaseViewModel> _elements = new ObservableCollection<DisplayGraphicsBaseViewModel>();

        /// <summary>
        /// The page name.
        /// </summary>
        protected TextProperty _name;

        /// <summary>
        /// The help text (added to the editor by the pages that show it).
        /// </summary>
        protected TextProperty _helpText;

        /// <summary>
        /// Whether the page asks a password.
        /// </summary>
        protected BoolProperty _isPasswordProtected;

        /// <summary>
        /// The password.
        /// </summary>
        protected IntProperty _password;

        private bool _userLabelsEventsSubscribed;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an empty operating-application page with its own empty model.
        /// </summary>
        public DisplayPage()
        {
            _pageLoading = true;
            _top.IsVisible = false;
            _left.IsVisible = false;
            _width.IsVisible = false;
            _height.IsVisible = false;
            _name = new TextProperty("PageName");
            AddAbstractProperty(_name);
            _helpText = new TextProperty("HelpText");
            _isPasswordProtected = new BoolProperty(IsPasswordProtectedPropertyName, false);
            AddAbstractProperty(_isPasswordProtected);
            _password = new IntProperty("Password", 0) { Min = 0, Max = ushort.MaxValue };
            AddAbstractProperty(_password);
            ApplicationOwner = ApplicationOwnerType.OperatingApplication;
            TemplateId = TemplateType.EmptyTemplate;
            _kpPage = new KP_Page();
            _screen = new ScreenSummary();
            CreateEventSelector(new List<EventType> { EventType.None, EventType.Entry, EventType.Exit, EventType.Timer1, EventType.Timer2 });
            _pageLoading = false;
        }

        /// <summary>
        /// Rebuilds a page from a page of the navigation model and its screen: the header, footer,
        /// scroll panels, content boxes and lines of the screen, and the page events.
        /// </summary>
        public DisplayPage(KP_Page kpPage, ScreenSummary screen)
            : this()
        {
            if (kpPage == null)
            {
                throw new ArgumentNullException("kpPage");
            }
            if (screen == null)
            {
                throw new ArgumentNullException("screen");
            }
            LoadModel(kpPage, screen);
        }

        /// <summary>
        /// Creates a plain page holding what another page (a template) saves: the template is
        /// saved into a new model, and the page is rebuilt from it.
        /// </summary>
        public DisplayPage(DisplayPage page)
            : this()
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }
            var kpPage = new KP_Page();
            var screen = new ScreenSummary { ScreenName = page._screen == null ? null : page._screen.ScreenName };
            page.SaveToModel(kpPage, screen);
            LoadModel(kpPage, screen);
            ApplicationOwner = page.ApplicationOwner;
            IsReadOnly = page.IsReadOnly;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The page is its own page.
        /// </summary>
        public override DisplayPage Page
        {
            get { return this; }
        }

        /// <summary>
        /// Gets or sets the page id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the template the page was built from.
        /// </summary>
        public TemplateType TemplateId { get; set; }

        /// <summary>
        /// Gets whether the page is a template (only templates say so).
        /// </summary>
        public virtual bool IsTemplate
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets whether the page can't be edited.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the application the page belongs to.
        /// </summary>
        public ApplicationOwnerType ApplicationOwner { get; set; }

        /// <summary>
        /// Gets or sets the page name.
        /// </summary>
        public string PageName
        {
            get { return _name.Value; }
            set { _name.Value = value; }
        }

        /// <summary>
        /// Gets the name shown for the page; system pages give their translated name.
        /// </summary>
        public virtual string LocalizedPageName
        {
            get { return PageName; }
        }

        /// <summary>
        /// Gets the name shown in lists of pages.
        /// </summary>
        public virtual string LocalizedPageNameForPageList
        {
            get { return LocalizedPageName; }
        }

        /// <summary>
        /// Gets or sets the help text.
        /// </summary>
        public string HelpText
        {
            get { return _helpText.Value; }
            set { _helpText.Value = value; }
        }

        /// <summary>
        /// Gets or sets whether the page asks a password.
        /// </summary>
        public bool IsPasswordProtected
        {
            get { return _isPasswordProtected.Value; }
            set { _isPasswordProtected.Value = value; }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public int Password
        {
            get { return _password.Value; }
            set { _password.Value = value; }
        }

        /// <summary>
        /// Gets the graphic elements of the page.
        /// </summary>
        public ObservableCollection<DisplayGraphicsBaseViewModel> Elements
        {
            get { return _elements; }
        }

        /// <summary>
        /// Gets the number of graphic elements.
        /// </summary>
        public int CountElements
        {
            get { return _elements.Count; }
        }

        /// <summary>
        /// Gets the page of the navigation model the page last saved into or was loaded from.
        /// </summary>
        public KP_Page KPPage
        {
            get { return _kpPage; }
        }

        /// <summary>
        /// Gets the screen the page last saved into or was loaded from.
        /// </summary>
        public ScreenSummary Screen
        {
            get { return _screen; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a graphic element, ties it to the page and saves the page.
        /// </summary>
        public void AddElement(DisplayGraphicsBaseViewModel element)
        {
            if (element == null || _elements.Contains(element))
            {
                return;
            }
            _elements.Add(element);
            element.Changed += ElementChanged;
            element.SetValidatorOwner(this, this);
            SaveInternalElementsToModel();
        }

        /// <summary>
        /// Removes a graphic element and saves the page.
        /// </summary>
        public void RemoveElement(DisplayGraphicsBaseViewModel element)
        {
            if (element == null || !_elements.Remove(element))
            {
                return;
            }
            element.Changed -= ElementChanged;
            SaveInternalElementsToModel();
        }

        /// <summary>
        /// Saves the page into the given page of the navigation model and screen, which become
        /// the page's model.
        /// </summary>
        public override void SaveToModel(KP_Page kpPage, ScreenSummary screen)
        {
            _kpPage = kpPage;
            _screen = screen;
            bool loading = _pageLoading;
            _pageLoading = false;
            SaveInternalElementsToModel();
            _pageLoading = loading;
        }

        /// <summary>
        /// Writes the page into its model: name, template, help text, password, the screen name,
        /// the elements (SaveElementsToModel) and the page events. Does nothing while the page loads.
        /// </summary>
        protected void SaveInternalElementsToModel()
        {
            if (_pageLoading || _kpPage == null || _screen == null)
            {
                return;
            }
            if (_screen.Screen == null)
            {
                _screen.Screen = new Screen();
            }
            if (string.IsNullOrEmpty(_screen.ScreenName))
            {
                _screen.ScreenName = PageName;
            }
            _kpPage.Id = Id;
            _kpPage.Name = PageName;
            _kpPage.TemplateId = TemplateId;
            _kpPage.BackgroundName = _screen.ScreenName;
            _kpPage.HelpText = HelpText;
            _kpPage.IsPasswordProtected = IsPasswordProtected;
            _kpPage.Password = Password;

            SaveElementsToModel();

            _kpPage.Actions.Clear();
            foreach (EventSelectorProperty eventSelector in _events.Where(item => item.Event != EventType.None))
            {
                KP_Action kpAction = eventSelector.SaveToModel();
                if (kpAction != null)
                {
                    _kpPage.Actions.Add(kpAction);
                }
            }
        }

        /// <summary>
        /// Writes the elements: the zones of the page and the zones, lines and widgets of the screen
        /// are rebuilt from the elements, in their order.
        /// </summary>
        protected virtual void SaveElementsToModel()
        {
            _kpPage.Zones.Clear();
            _screen.Screen.BackgroundObjects.Clear();
            _screen.Screen.ScrollBars.Clear();
            _screen.Screen.Widgets.Clear();
            _screen.Screen.Zones.Clear();
            _screen.Screen.Configuration.BackgroundLines.Clear();
            _screen.Screen.Configuration.ForegroundZones.Clear();
            foreach (DisplayGraphicsBaseViewModel element in _elements)
            {
                element.SaveToModel(_kpPage, _screen);
            }
        }

        /// <summary>
        /// Validates the page: its help text, then what the kind of page checks.
        /// </summary>
        public override void Valid()
        {
            List<Tuple<Common.CommonCore.UserNotification.DeviceMessageLevel, string>> errors;
            if (!string.IsNullOrEmpty(HelpText) && !Business.Controllers.ModuleDisplayWorkspace.Mapping.DisplayValidationHelper.IsValidHelpText(HelpText, this, out errors))
            {
                errors.ForEach(error => AddWarning(error.Item2));
            }
            SpecificPageValid();
        }

        /// <summary>
        /// Validation of a kind of page; nothing for a plain page.
        /// </summary>
        protected virtual void SpecificPageValid()
        {
        }

        /// <summary>
        /// Adds or refreshes the event that opens the alarms page; nothing for a plain page.
        /// </summary>
        public virtual void AddOrUpdateAlarmAction()
        {
        }

        /// <summary>
        /// Listens to the user-label events (multilingual support, translation changed or deleted).
        /// </summary>
        protected void SubscribeUserLabelsEvents()
        {
            if (_userLabelsEventsSubscribed)
            {
                return;
            }
            DisplayHelper.MessagingEventManager.GetEvent<MultilingualSupportEnabledChanged>().Subscribe(OnMultilingualSupportEnabledChanged);
            DisplayHelper.MessagingEventManager.GetEvent<TranslationItemViewModelValueChanged>().Subscribe(UserLabelTranslationChanged);
            DisplayHelper.MessagingEventManager.GetEvent<TranslationItemViewModelValueDeleted>().Subscribe(UserLabelTranslationDeleted);
            _userLabelsEventsSubscribed = true;
        }

        /// <summary>
        /// Stops listening to the user-label events.
        /// </summary>
        protected void UnsubscribeUserLabelsEvents()
        {
            if (!_userLabelsEventsSubscribed)
            {
                return;
            }
            DisplayHelper.MessagingEventManager.GetEvent<MultilingualSupportEnabledChanged>().Unsubscribe(OnMultilingualSupportEnabledChanged);
            DisplayHelper.MessagingEventManager.GetEvent<TranslationItemViewModelValueChanged>().Unsubscribe(UserLabelTranslationChanged);
            DisplayHelper.MessagingEventManager.GetEvent<TranslationItemViewModelValueDeleted>().Unsubscribe(UserLabelTranslationDeleted);
            _userLabelsEventsSubscribed = false;
        }

        /// <summary>
        /// Called when the multilingual support is switched on or off.
        /// </summary>
        public virtual void UserLabelMultilingualSupportChanged(bool enable)
        {
        }

        /// <summary>
        /// Called when the text of a user label changes.
        /// </summary>
        public virtual void UserLabelTranslationChanged(TranslationItemViewModelValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called when a user label is deleted.
        /// </summary>
        public virtual void UserLabelTranslationDeleted(TranslationItemViewModelValueDeletedEventArgs e)
        {
        }

        /// <summary>
        /// Stops listening, disposes the elements and the page.
        /// </summary>
        public override void Dispose()
        {
            UnsubscribeUserLabelsEvents();
            foreach (DisplayGraphicsBaseViewModel element in _elements.ToList())
            {
                element.Changed -= ElementChanged;
                element.Dispose();
            }
            _elements.Clear();
            if (_helpText != null && !Contains(_helpText))
            {
                _helpText.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Saves the page when one of its own properties changes.
        /// </summary>
        protected override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModelChanged(sender, e);
            SaveInternalElementsToModel();
        }

        private void ElementChanged(object sender, PropertyChangedEventArgs e)
        {
            SaveInternalElementsToModel();
        }

        private void OnMultilingualSupportEnabledChanged(MultilingualSupportEnabledChangedEventArgs e)
        {
            UserLabelMultilingualSupportChanged(e.MultilingualSupportEnabled);
        }

        private void LoadModel(KP_Page kpPage, ScreenSummary screen)
        {
            _pageLoading = true;
            _kpPage = kpPage;
            _screen = screen;
            if (_screen.Screen == null)
            {
                _screen.Screen = new Screen();
            }
            Id = kpPage.Id;
            PageName = kpPage.Name;
            TemplateId = kpPage.TemplateId;
            HelpText = kpPage.HelpText;
            IsPasswordProtected = kpPage.IsPasswordProtected;
            Password = kpPage.Password;

            Screen screenContent = _screen.Screen;
            foreach (KP_Zone kpZone in kpPage.Zones)
            {
                Zone zone = screenContent.Zones.FirstOrDefault(item => item.ZoneId == kpZone.Id);
                if (zone == null)
                {
                    continue;
                }
                AttributeTypeEnum zoneType = zone.Attributes.Type.TypeAttribute;
                if ((zoneType & AttributeTypeEnum.AttributeWidgetPageHeader) != 0)
                {
                    AddElement(new HeaderViewModel(this, kpZone, screenContent));
                }
                else if (zoneType == AttributeTypeEnum.Buffer)
                {
                    AddElement(new FooterViewModel(this, kpZone, screenContent));
                }
                else if (kpZone.Type == ScrollType.ScrollPanel)
                {
                    AddElement(new ScrollPanelViewModel(kpZone, zone, screenContent));
                }
                else
                {
                    ContentBoxViewModel.LoadFromModel(kpZone, zone, screenContent.Configuration).ForEach(AddElement);
                }
            }
            // The header and footer draw their own lines again, so the lines they saved are skipped.
            var scratch = new ScreenSummary { Screen = new Screen() };
            foreach (DisplayGraphicsClusterViewModel cluster in _elements.OfType<DisplayGraphicsClusterViewModel>())
            {
                cluster.SaveToModel(new KP_Page(), scratch);
            }
            List<BackgroundLine> clusterLines = scratch.Screen.Configuration.BackgroundLines;
            foreach (BackgroundLine line in screenContent.Configuration.BackgroundLines)
            {
                BackgroundLine clusterLine = clusterLines.FirstOrDefault(item => item.HorizontalPosition == line.HorizontalPosition
                    && item.VerticalPosition == line.VerticalPosition && item.Width == line.Width && item.Height == line.Height);
                if (clusterLine != null)
                {
                    clusterLines.Remove(clusterLine);
                    continue;
                }
                AddElement(new LineViewModel(line));
            }
            foreach (KP_Action kpAction in kpPage.Actions)
            {
                AddEventSelector(kpAction).SetCleanValidatorOwner(this, this);
            }
            _pageLoading = false;
        }

        #endregion
    }
}
