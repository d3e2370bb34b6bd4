/*
 * Builds the read-only language page of the setup application, with a header title, a vertical
 * scroll panel listing five language names, and a Confirm event that runs a navigation action. The
 * constructor creates these view models. SaveElementsToModel then writes the page into the screen
 * model: it keeps the scroll panel out of the base save and adds the panel's page zone, keypad
 * zone, widget and foreground zone itself. ConvertToPage returns the instance, and LoadFromPage
 * builds a fresh one, so the page's content comes only from the constructor.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using System.Collections.Generic;
using System.Windows.Controls;

using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
using Orientation = System.Windows.Controls.Orientation;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Fixed-content page whose elements, events and name are all set in the constructor.
    /// </summary>
    public class LanguagePage : EmptyTemplate
    {
        #region Definition du fichier PGin

        /// <summary>
        /// Kept in a field so SaveElementsToModel can take it out of _elements around the base save
        /// and read its position and size.
        /// </summary>
        protected ScrollPanelViewModel _scrollPanel;

        /// <summary>
        /// True while SaveElementsToModel runs, so a nested call returns at once instead of adding
        /// the zone, widget and foreground zone twice.
        /// </summary>
        private bool _isSaving;

        /// <summary>
        /// Fixed name that the constructor assigns to PageName.
        /// </summary>
        public static string SetupAppPageName
        {
            get { return "D#Lang"; }
        }
        #endregion

        #region Definition de la page

        public LanguagePage()
            : base(TemplateType.Language)
        {
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;
            PageName = SetupAppPageName;

            _header.IsLabel = true;
            _header.Title = Library.LanguagesTitle;

            //Scroll panel
            _scrollPanel = new ScrollPanelViewModel { Orientation = Orientation.Vertical, Top = 25, Height = 115, NbDisplayedElements = 5, Left = 1, Width = 238, Composition = ScrollPanelViewModel.ScrollComposition.OneTextOrImage, HasKey = false, FirstColumnAlignment = AlignmentType.Center, IsSelectableInEditor = false};
            // The panel starts at Top 25 and is 115 high, so its bottom edge sits at 140, and it
            // shows five rows at once, the same as the number of entries added below.
            AddElement(_scrollPanel);

            // The language names are literal strings, not library resources, so each name stays in
            // its own language whatever language the library labels use.
            _scrollPanel.AddScrollPanelObject(new ScrollPanelObjectViewModel(ScrollPanelViewModel.ScrollComposition.OneTextOrImage, false) { FirstElement = new CustomTextViewModel("Français", 40) });
            _scrollPanel.AddScrollPanelObject(new ScrollPanelObjectViewModel(ScrollPanelViewModel.ScrollComposition.OneTextOrImage, false) { FirstElement = new CustomTextViewModel("English", 40) });
            _scrollPanel.AddScrollPanelObject(new ScrollPanelObjectViewModel(ScrollPanelViewModel.ScrollComposition.OneTextOrImage, false) { FirstElement = new CustomTextViewModel("Deutsch", 40) });
            _scrollPanel.AddScrollPanelObject(new ScrollPanelObjectViewModel(ScrollPanelViewModel.ScrollComposition.OneTextOrImage, false) { FirstElement = new CustomTextViewModel("Español", 40) });
            _scrollPanel.AddScrollPanelObject(new ScrollPanelObjectViewModel(ScrollPanelViewModel.ScrollComposition.OneTextOrImage, false) { FirstElement = new CustomTextViewModel("Português", 40) });

            // Actions
            _events.Add(new EventSelectorProperty(new List<EventType>(new[] { EventType.Confirm })) { Event = EventType.Confirm, Action = new NavigationViewModel("", NavigationHistoryType.CurrentPageInHistory) });
        }

        #endregion

        #region Methode protégées

        /// <summary>
        /// Elements to the model
        /// </summary>
        protected override void SaveElementsToModel()
        {
            // With no screen attached there is nothing to write into.
            if (_screen == null)
                return;

            if (_isSaving)
                return;

            _isSaving = true;

            // The scroll panel is removed so the base save does not process it, then added back.
            // After Add it sits at the end of _elements, whatever its position was before.
            _elements.Remove(_scrollPanel);
            base.SaveElementsToModel();
            _elements.Add(_scrollPanel);

            // Zone page
            var zonePage = new Zone();
            // The id is the zone count before this zone is appended, so it equals the zone's
            // index: with two existing zones it becomes 2.
            zonePage.ZoneId = _screen.Screen.Zones.Count;
            zonePage.ObjectsInfo.Add(new ObjectInfo { HorizontalOffset = 0, VerticalOffset = 0, ObjectWidgetLink = 1}); // Scrollpanel

            // Zone page -> Attributs
            zonePage.Attributes.Type.TypeAttribute = AttributeTypeEnum.ZonePage;
            zonePage.Attributes.Alignments.Add(new AttributeAlignment(AlignmentType.Left));
            zonePage.Attributes.FontsSize.Add(new AttributeFont(FontSize.Medium));
            zonePage.Attributes.Offsets.Add(new AttributeOffset(0, 0));

            //Zone KP
            var kpZone = new Entities.Display.NavigationStuffActionFile.KP_Zone();
            // The keypad zone takes the page zone's id so the two records stay paired.
            kpZone.Id = zonePage.ZoneId;
            kpZone.NbVisibleElements = 1;
            // Scrollpanel
            var kpObj = new Entities.Display.NavigationStuffActionFile.KP_Object { Id = 0, IsVisible = new Entities.Display.NavigationStuffActionFile.BitValue(true), IsSelectable = new Entities.Display.NavigationStuffActionFile.BitValue(false) };
            // The address evaluates to 2 + 2 * 8 = 18 and is stored as a constant memory value,
            // not a bit.
            kpObj.Attributes.Add(new Entities.Display.NavigationStuffActionFile.KP_Attribute(Entities.Display.NavigationStuffActionFile.Enum.KP_AttributeTypeEnum.Vertical, new Entities.Display.NavigationStuffActionFile.MemoryValue { Address = 2 + (2 * 8), HexFlag = false, TypeMemory = Entities.Display.NavigationStuffActionFile.Enum.MemoryType.Constant, IsBit = false, BitIndex = 0 }));
            kpZone.Objects.Add(kpObj);
            // The keypad zone goes into _kpPage, while the widget, foreground zone and page zone
            // below go into _screen.
            _kpPage.Zones.Add(kpZone);

            #region Save the plc structure

            // Main widget
            _screen.Screen.Widgets.Add(new Widget { HorizontalPosition = 0, VerticalPosition = _scrollPanel.Height, WidgetType = WidgetType.VerticalLine });

            // Zone fond vide jusqu'à l'entête
            _screen.Screen.Configuration.ForegroundZones.Add(new ForegroundZone(_scrollPanel.Left, _scrollPanel.Top + _scrollPanel.Height, _scrollPanel.Width, _scrollPanel.Height, 0));

            // Zone
            _screen.Screen.Zones.Add(zonePage);

            #endregion

            // By this point a widget sits at vertical position 115 (the panel height) and a
            // foreground zone at left 1, top 140 (25 + 115), 238 wide and 115 high. Clearing the
            // flag lets the next save run.
            _isSaving = false;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Creates a new instance of the class DisplayPage or Template and link it to the actual object.
        /// </summary>
        /// <returns>The linked DisplayPage instance</returns>
        public override DisplayPage ConvertToPage()
        {
            // The page itself is returned, not a copy, so changes to the result also change this
            // instance.
            return this;
        }

        /// <summary>
        /// Loads a LanguagePage from a DisplayPage instance
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        static public LanguagePage LoadFromPage(DisplayPage page)
        {
            // The page argument is not read, so a loaded page always equals a newly constructed
            // one.
            return new LanguagePage();
        }
        #endregion
    }
}
