/*
 * Builds the read-only alarm history page of the setup application as a fixed layout: a vertical
 * scroll panel holding 40 identical rows, each with a text cell, a date cell and a time cell, plus
 * three key bindings. The constructor does all of the setup while _pageLoading is raised.
 * LoadFromPage ignores the stored page and rebuilds the same defaults, and ConvertToPage returns
 * the instance itself. On save, the zone attached to the first scroll bar is made persistent,
 * passed to AlarmZoneChangedEvent, and given list-history column attributes taken from the scroll
 * panel.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class AlarmHistoryPage : EmptyTemplate
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlarmHistoryPage"/> class.
        /// </summary>
        public AlarmHistoryPage()
            : base(TemplateType.AlarmHistoryPage)
        {
            // _pageLoading is set here and cleared only as the constructor's last step, so every
            // assignment and added element below happens while it is raised.
            _pageLoading = true;
            this.ApplicationOwner = ApplicationOwnerType.SetupApplication;
            this.PageName = AlarmHistoryPage.SetupAppPageName;
            _header.IsLabel = true;
            _header.Title = Library.AlarmHistoryTitle;
            _footer.LabelR1 = Library.AlarmVisuButton;
            _footer.LabelR2 = Library.AlarmResetButon;
            _footer.LabelR4 = Library.Back;
            this.IsReadOnly = true;

            // The three columns are centered, the second starts at 145 and the third at 170; four
            // rows show at a time in an area 238 wide and 115 high, starting 25 from the top.
            this._scrollPanel = new ScrollPanelViewModel()
            {
                Orientation = DefaultOrientation,
                Top = DefaultTop,
                Height = DefaultHeight,
                NbDisplayedElements = DefaultNbDisplayedElements,
                Left = DefaultLeft,
                Width = DefaultWidth,
                Composition = DefaultComposition,
                HasKey = DefaultHasKey, ThirdElementPosition = 170, SecondElementPosition = DefaultSecondPosition, FirstColumnAlignment = AlignmentType.Center, SecondColumnAlignment = AlignmentType.Center, ThirdColumnAlignment = AlignmentType.Center, FirstColumnFontSize = FontSize.Small, SecondColumnFontSize = FontSize.Normal, ThirdColumnFontSize = FontSize.Normal, IsSelectableInEditor = false
            };

            // Exactly 40 rows are added, and SpecificPageValid checks the panel against the same
            // count of 40, so the two numbers must change together.
            var i = 0;
            while (i < 40)
            {
                this._scrollPanel.AddScrollPanelObject(new AlarmHistoryPanelObject());
                i++;
            }

            AddElement(this._scrollPanel);

            // The key-press binding is built by editing sub-properties: the first is cast to
            // ActionSelectorProperty and set to Navigation, and the second entry of its Action
            // list, read as a combo box, takes the target page name "D#AlmV". This depends on that
            // sub-property layout and fails at run time if it differs.
            var test = new EventSelectorProperty(new KP_Action(), true);

            test.Event = EventType.EvtKeyPressed;
            ((ActionSelectorProperty) (test.SubProperties[0])).TypeAction = ActionType.Navigation;
            (((ActionSelectorProperty) (test.SubProperties[0])).Action[1] as ComboBoxProperty).Value = "D#AlmV";

            _events.Add(test);

            // The right key opens the alarm reset page with GoEditPage history, and Escape returns
            // to the previous page.
            _events.Add(new EventSelectorProperty(new KP_Action
            {
                Event = EventType.EvtKeyRightPressed,
                DoAction = new KP_Navigation{ History = NavigationHistoryType.GoEditPage, Name = AlarmResetPage.SetupAppPageName  }
            }, true));

            _events.Add(new EventSelectorProperty(new KP_Action
            {
                Event = EventType.EvtKeyEscPressed,
                DoAction = new KP_Navigation { History = NavigationHistoryType.GoPrevious }
            },true));

            
            _pageLoading = false;
            
        }
    
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        /// <summary>
        /// The passed page is never read, so every load yields a fresh page with the constructor's
        /// defaults.
        /// </summary>
        public static AlarmHistoryPage LoadFromPage(DisplayPage page)
        {
            return new AlarmHistoryPage();
        }

        protected override void SaveElementsToModel()
        {
            // Nothing is written until a screen model exists.
            if (this._screen == null) return;
            base.SaveElementsToModel();

            // Runs after the base save. Index 0 throws if the screen model has no scroll bar, and
            // the same zone id indexes both the _kpPage zones and the screen model zones.
            var test = this._screen.Screen.ScrollBars[0].AttachedZoneId;
            var zone = _kpPage.Zones[test];
            // The zone is set to persistent memory before the event is raised, so handlers already
            // see it that way.
            zone.Memory = MemorySpace.Persistent;
            if (AlarmZoneChangedEvent != null)
                AlarmZoneChangedEvent(zone);
            var zoneModel = this._screen.Screen.Zones[test];
            zoneModel.Attributes.Type.TypeAttribute = AttributeTypeEnum.ListHistory;
            // Each column gets an alignment, a font size and an offset, the second column first
            // and the third after it. With ThirdElementPosition 170, the first offset starts at
            // 170 and spans the page Width minus 10 minus 170, with 13 as its last argument. The
            // second offset starts at 145 and spans 170 - 145 = 25, with 0 as its last argument.
            zoneModel.Attributes.Alignments.Add(new AttributeAlignment(this._scrollPanel.SecondColumnAlignment));
            zoneModel.Attributes.FontsSize.Add(new AttributeFont(this._scrollPanel.SecondColumnFontSize));
            zoneModel.Attributes.Offsets.Add(new AttributeOffset(this.Width - 10 -this._scrollPanel.ThirdElementPosition, this._scrollPanel.SecondColumnAlignment, this._scrollPanel.SecondColumnFontSize, this._scrollPanel.ThirdElementPosition, 13));
            zoneModel.Attributes.Alignments.Add(new AttributeAlignment(this._scrollPanel.ThirdColumnAlignment));
            zoneModel.Attributes.FontsSize.Add(new AttributeFont(this._scrollPanel.ThirdColumnFontSize));
            zoneModel.Attributes.Offsets.Add(new AttributeOffset(this._scrollPanel.ThirdElementPosition - this._scrollPanel.SecondElementPosition, this._scrollPanel.ThirdColumnAlignment, this._scrollPanel.SecondColumnFontSize, this._scrollPanel.SecondElementPosition, 0));
        }

        /// <summary>
        /// The page's only scroll panel; the constructor creates it and Dispose releases it
        /// together with its rows.
        /// </summary>
        protected ScrollPanelViewModel _scrollPanel;
        private static readonly Orientation DefaultOrientation = Orientation.Vertical;
        private static readonly int DefaultTop = 25;
        private static readonly int DefaultHeight = 115;
        private static readonly int DefaultLeft = 1;
        private static readonly int DefaultWidth = 238;
        private static readonly int DefaultNbDisplayedElements = 4;
        private static readonly bool DefaultHasKey = false;
        private static readonly int DefaultSecondPosition = 145;
        private static readonly ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.HistoryPanel;

        /// <summary>
        /// Raised from SaveElementsToModel with the zone attached to the scroll bar, once that zone
        /// has been set to persistent memory.
        /// </summary>
        public delegate void AlarmZoneChangedHandler(KP_Zone alarmZone);
        public event AlarmZoneChangedHandler AlarmZoneChangedEvent;

        /// <summary>
        /// Gets the setup app page name.
        /// </summary>
        /// <value>The setup app page name.</value>
        public static string SetupAppPageName
        {
            get { return "D#AlmL"; }
        }

        #region private class
        /// <summary>
        /// One history row, built with the page's default composition and no key: a fixed text
        /// cell, a date cell with the time hidden and a time cell with the date hidden.
        /// </summary>
        private class AlarmHistoryPanelObject : ScrollPanelObjectViewModel
        {
            public AlarmHistoryPanelObject()
                : base(DefaultComposition, DefaultHasKey)
            {
                this._firstElement.DataObject = new CustomTextViewModel("Alarm history", 40);
                this._secondElement.DataObject = new DateSystemViewModel { ShowTime = false };
                this._thirdElement.DataObject = new DateSystemViewModel { ShowDate = false };
            }

            /// <summary>
            /// The three cells are not used here. Every row saves as the same visible,
            /// non-selectable object with four Word attributes for text, key, index and additional
            /// data, each allocated in persistent memory at 0.
            /// </summary>
            public override KP_Object SaveToModel()
            {
                return new KP_Object
                           {
                               IsSelectable = new BitValue(false),
                               IsVisible = new BitValue(true),
                               Attributes =
                                   {
                                       new KP_Attribute(KP_AttributeTypeEnum.DisplayText, new AllocatedDataObject(DataObjectType.Word, MemorySpace.Persistent, MemorySpace.Persistent, 0)),
                                       new KP_Attribute(KP_AttributeTypeEnum.DisplayKey, new AllocatedDataObject(DataObjectType.Word, MemorySpace.Persistent, MemorySpace.Persistent, 0)),
                                       new KP_Attribute(KP_AttributeTypeEnum.DisplayIndex, new AllocatedDataObject(DataObjectType.Word, MemorySpace.Persistent, MemorySpace.Persistent, 0)),
                                       new KP_Attribute(KP_AttributeTypeEnum.DisplayAdditionalData, new AllocatedDataObject(DataObjectType.Word, MemorySpace.Persistent, MemorySpace.Persistent, 0))
                                   }
                           };
            }

            public override void Dispose()
            {
                _firstElement.DataObject.Dispose();
                _secondElement.DataObject.Dispose();
                _thirdElement.DataObject.Dispose();
                base.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Only the first ScrollPanelViewModel in Elements is checked, against 40 rows. Null
        /// Elements or no scroll panel adds no error, and a non-empty helper message becomes one
        /// error.
        /// </summary>
        protected override void SpecificPageValid()
        {
            String message = "";

            if (Elements != null)
            {
                if (Elements.Any(elt => elt is ScrollPanelViewModel))
                {
                    var scroll = Elements.First(sc => sc is ScrollPanelViewModel) as ScrollPanelViewModel;
                    if (scroll != null)
                    {
                        DisplayValidationHelper.IsValidScrollPanel(scroll, 40, out message);
                        if (!String.IsNullOrEmpty(message)) AddError(message);
                    }
                }
            }
        }

        /// <summary>
        /// Releases each row, then the panel, then the base page. _scrollPanel is never null here
        /// because the constructor assigns it unconditionally.
        /// </summary>
        public override void Dispose()
        {
            for(int i=0; i < this._scrollPanel.Objects.Count; i++)
            {
                this._scrollPanel.Objects[i].Dispose();
            }
            this._scrollPanel.Dispose();
            base.Dispose();
        }
    }
}
