/*
 * Builds a read-only setup-application display page that shows two fixed localized texts in a
 * vertical scroll panel. The page has Back and Cancel footer labels, a default event that
 * navigates to the home page, and a left-arrow event that goes back. On save, it clears the page's
 * and screen's model collections and lets the header and footer write theirs. It then adds one
 * parameter zone with a row slot per visible row, a scroll bar, a foreground zone, and a matching
 * local keypad zone of 15 label objects. ConvertToPage returns the instance itself, and
 * LoadFromPage builds a fresh default page.
 */
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Tools;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using ScrollBar = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.ScrollBar;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class InformationPage : EmptyTemplate
    {
        #region data

        /// <summary>
        /// Panel added as an element in the constructor; SaveElementsToModel reads its geometry,
        /// row count, alignment and font size back from this same instance.
        /// </summary>
        protected ScrollPanelViewModel _scrollPanel;
        private static readonly Orientation DefaultOrientation = Orientation.Vertical;
        /// <summary>
        /// Geometry of the panel: it spans y 25 to 140 (25 + 115) and x 1 to 239 (1 + 238).
        /// </summary>
        private static readonly int DefaultTop = 25;
        private static readonly int DefaultHeight = 115;
        private static readonly int DefaultLeft = 1;
        private static readonly int DefaultWidth = 238;
        /// <summary>
        /// Used as the visible row count and as a divisor on save: 115 / 5 gives a row height of
        /// 23.
        /// </summary>
        private static readonly int DefaultNbDisplayedElements = 5;
        private static readonly bool DefaultHasKey = false;
        private static readonly ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.OneTextOrImage;
        /// <summary>
        /// Count of keypad objects written on save, independent of the five visible rows.
        /// </summary>
        private readonly uint NbLines = 15;
		/// <summary>
		/// Line buffers are allocated one larger than these counts, so 80 or 40.
		/// </summary>
		private readonly uint NbCharsPerLineL7 = 79;  
		private readonly uint NbCharsPerLineBL7 = 39;  
        #endregion
        
    	#region properties
		/// <summary>
		/// Assigned to PageName in the constructor.
		/// </summary>
		public static string SetupAppPageName { get { return "D#InfoP"; } }
        #endregion
        #region constructors

        public InformationPage()
        : base(TemplateType.INFORMATIONSTRINGS)
        {
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            PageName = SetupAppPageName;
            IsReadOnly = true;
            _header.TitleViewModel = new PageParameterViewModel(1);
            _footer.LabelR1 = Library.Back;
            _footer.LabelR4 = Library.Cancel;

            //KP_NAvigation for Default Event (shall be same then in HomePage)
            var naviPageDefault = new KP_Navigation { History = NavigationHistoryType.NONE, Name = HomePage.SetupAppPageName};
            var defaultNavAction = new KP_Action() { Event = EventType.DEFAULT, DoAction = naviPageDefault};
            var defaultkp_EventNavigation = new EventSelectorProperty(defaultNavAction, true);
            // The selector built from the action exposes its action selector at SubProperties[0]
            // and the target combo at Action[1]; the combo value is then set to the home page
            // name. If either `as` cast yields null, the following line throws.
            var defaultpropertyselector = defaultkp_EventNavigation.SubProperties[0] as ActionSelectorProperty;
            var comboProperty = defaultpropertyselector.Action[1] as ComboBoxProperty;
            comboProperty.Value = naviPageDefault.Name;
            _events.Add(defaultkp_EventNavigation);
        	// Left-arrow key-up navigates with BACK history and no target name.
        	var leftnaviPage = new KP_Navigation { History = NavigationHistoryType.BACK };
        	_events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.LEFTARROWKEYUP, DoAction = leftnaviPage }, true));
            #region init scrollpanel
            _scrollPanel = new ScrollPanelViewModel
            {
                Orientation = DefaultOrientation,
                Top = DefaultTop,
                Height = DefaultHeight,
                NbDisplayedElements = DefaultNbDisplayedElements,
                Left = DefaultLeft,
                Width = DefaultWidth,
                Composition = DefaultComposition,
                HasKey = DefaultHasKey,
                FirstColumnAlignment = AlignmentType.LEFT,
                IsSelectableInEditor = false
            };

            // The panel is registered as a page element first and then filled with the two text
            // rows.
            AddElement(_scrollPanel);
           
            _scrollPanel.AddScrollPanelObject(new InfoItem(LocalizationResources.DisplayInfoScr1));
            _scrollPanel.AddScrollPanelObject(new InfoItem(LocalizationResources.DisplayInfoScr2));
            #endregion init
            
        }


        

        /// <summary>
        /// Row with a single label that cannot be selected.
        /// </summary>
        protected class InfoItem : ScrollPanelObjectViewModel
        {
            public InfoItem(string description)
                : base(ScrollPanelViewModel.ScrollComposition.OneTextOrImage, false)
            {
                _isSelectable = false;
                _firstElement.DataObject = new LabelTextViewModel(description);
            }


        }
        #endregion
        #region methods


        /// <summary>
        /// Rebuilds the whole page and screen model from the current elements. Nothing is written
        /// while the page is loading or before both models exist.
        /// </summary>
        protected override void SaveElementsToModel()
        {
            if (_pageLoading)
                return;

            if (_kpPage == null || _screen == null)
                return;

            // Clearing first means repeated saves replace the zones, scroll bars and widgets
            // rather than adding duplicates.
            _kpPage.Zones.Clear();
            _screen.Screen.BackgroundObjects.Clear();
            _screen.Screen.ScrollBars.Clear();
            _screen.Screen.Widgets.Clear();
            _screen.Screen.Zones.Clear();
            _screen.Screen.Configuration.BackgroundLines.Clear();
            _screen.Screen.Configuration.ForegroundZones.Clear();

            // Header and footer write before the scroll zone, so the zone id computed next follows
            // whatever zones they added.
            _header.SaveToModel(_kpPage, _screen);
            _footer.SaveToModel(_kpPage, _screen);

            var zone = new Zone();
            // The id equals the current zone count, which is the index the zone gets when added
            // below. For example, if the header and footer added two zones, the id is 2.
            zone.ZoneId = _screen.Screen.Zones.Count;

            zone.Attributes.Type.TypeAttribute = AttributeTypeEnum.PARAMETER;
            zone.Attributes.Alignments.Add(new AttributeAlignment(_scrollPanel.FirstColumnAlignment));
            zone.Attributes.FontsSize.Add(new AttributeFont(_scrollPanel.FirstColumnFontSize));
            // The offset uses the page Width minus 10, the width of the scroll bar created below.
            zone.Attributes.Offsets.Add(new AttributeOffset(Width - 10, _scrollPanel.FirstColumnAlignment, _scrollPanel.FirstColumnFontSize, 0, 0));
            for (double i = 0; _scrollPanel.NbDisplayedElements > i; ++i)
            {
                var info = new ObjectInfo();
                info.HorizontalOffset = 0;
                // `i` is a double, so the ratio is not truncated. With height 115 and 5 rows, the
                // offsets are 92, 69, 46, 23 and 0, so the first row gets the largest offset.
                info.VerticalOffset = (int)(_scrollPanel.Height * ((_scrollPanel.NbDisplayedElements - 1 - i) / _scrollPanel.NbDisplayedElements));
                info.ObjectWidgetLink = 0;
                zone.ObjectsInfo.Add(info);
            }
            if (zone.ObjectZone == null)
                zone.ObjectZone = new ObjectZone();

            // Guards against division by zero; with the defaults this gives 115 / 5 = 23.
            zone.ObjectZone.Height = (_scrollPanel.Height / ((_scrollPanel.NbDisplayedElements != 0) ? _scrollPanel.NbDisplayedElements : 1));
            zone.ObjectZone.Width = _scrollPanel.Width - 10;
            if (zone.DisplayMode == null)
                zone.DisplayMode = new DisplayMode();

            zone.DisplayMode.Mode = DisplayModeType.DISPLAY;
            zone.DisplayMode.SelectedMode = SelectedModeType.NORMAL;
            zone.DisplayMode.HorizontalOffset = 0;
            zone.DisplayMode.VerticalOffset = 0;

            var scrollBar = new ScrollBar();

            // The bar sits in the panel's right 10 units: x = 1 + 238 - 10 = 229. Its vertical
            // position is the bottom edge, 25 + 115 = 140, the same convention the foreground zone
            // uses below.
            scrollBar.HorizontalPosition = _scrollPanel.Left + _scrollPanel.Width - 10;
            scrollBar.VerticalPosition = _scrollPanel.Top + _scrollPanel.Height;
            scrollBar.Width = 10;
            scrollBar.Height = _scrollPanel.Height;
            scrollBar.AttachedZoneId = zone.ZoneId;
            // Direct enum cast, so the two Orientation enums must share underlying values.
            scrollBar.Orientation = (Entities.Display.ScreenDefinitionFile.Enum.Orientation)_scrollPanel.Orientation;

            var kpZone = new KP_Zone();
            kpZone.Memory = MemorySpace.LOCAL;
            // The keypad zone shares the screen zone's id, which links the two.
            kpZone.Id = zone.ZoneId;
            kpZone.Type = ScrollType.DATAOBJECTSELECTOR;
            kpZone.NbVisibleElements = _scrollPanel.NbDisplayedElements;
            // Creates objects with ids 0 to 14, each a non-selectable, visible label.
            for (int i = 0; NbLines > i; ++i)
            {

                var kpObject = new KP_Object { Id = i, IsSelectable = new BitValue(false), IsVisible = new BitValue(true) };

                var kpAttribute = new KP_Attribute { Type = KP_AttributeTypeEnum.LABEL };
                // Buffer size depends on the functional level: 80 characters when step 3 is
                // supported, otherwise 40.
                if (Supports.SupportsDisplayStep3(DisplayHelper.CurrentFunctionalLevel))
                {
                    kpAttribute.DataObject = new AllocatedDataObject(DataObjectType.PARAM, MemorySpace.LOCAL, MemorySpace.LOCAL, NbCharsPerLineL7 + 1);
                }
                else
                {
                    kpAttribute.DataObject = new AllocatedDataObject(DataObjectType.PARAM, MemorySpace.LOCAL, MemorySpace.LOCAL, NbCharsPerLineBL7 + 1);
                }
    

                kpObject.Attributes.Add(kpAttribute);
                kpZone.Objects.Add(kpObject);


            }

            // The zone is added at the index matching its ZoneId.
            _screen.Screen.Zones.Add(zone);
            _screen.Screen.ScrollBars.Add(scrollBar);
            _screen.Screen.Configuration.ForegroundZones.Add(new ForegroundZone(_scrollPanel.Left, _scrollPanel.Top + _scrollPanel.Height, _scrollPanel.Width, _scrollPanel.Height, 0));
            _kpPage.Zones.Add(kpZone);
            
        }    
        #endregion
        #region Interfaces
        /// <summary>
        /// The page is its own DisplayPage representation.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        /// <summary>
        /// The page argument is not read; the result is always a new page with default settings.
        /// </summary>
        public static InformationPage LoadFromPage(DisplayPage page)
        {
            return new InformationPage();
        }

        #endregion
    }
}
