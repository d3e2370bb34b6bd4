/*
 * Builds a read-only setup-application page that lists four controller status rows in a two-column
 * scroll panel, each row pairing a localized label with a controller information parameter. The
 * constructor sets the help text, header and footer, then creates and registers the scroll panel.
 * It adds two event selectors: the right key opens the alarm visualization page and the left key
 * goes back through navigation history. Unlike the menu template, it converts to a display page by
 * returning itself, and loading from a stored page discards the stored data.
 */
using System;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class CtrlStatusPage : EmptyTemplate
    {
        #region Static attributes

        private static readonly Orientation DefaultOrientation = Orientation.Vertical;
        private static readonly int DefaultTop = 25;
        private static readonly int DefaultHeight = 115;
        private static readonly int DefaultLeft = 1;
        private static readonly int DefaultWidth = 238;
        private static readonly int DefaultNbDisplayedElements = 5;
        private static readonly bool DefaultHasKey = false;
        /// <summary>
        /// Position of the second column of each row; the panel itself spans from Left 1 across
        /// Width 238 and from Top 25 down Height 115.
        /// </summary>
        private static readonly int DefaultSecondPosition = 120;
        private static readonly ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.TwoTextOrImage;
        #endregion

        #region Private attributes

        /// <summary>
        /// Owned by this page and registered among its elements in the constructor; protected so
        /// subclasses can reach it.
        /// </summary>
        protected ScrollPanelViewModel _scrollPanel;

        #endregion

        #region Public properties

        #region Static

        public static string SetupAppPageName
        {
            get { return "D#Statu"; }
        }

        #endregion
        #endregion

        #region constructor

        public CtrlStatusPage()
            : base(TemplateType.TemplateDeviceState)
        {
            // Functions
            ApplicationOwner = ApplicationOwnerType.SetupApplication;

            //Properties
            PageName = CtrlStatusPage.SetupAppPageName;
            // Four help lines, each starting with the label prefix and joined by three newlines,
            // with none after the last.
            HelpText = LabelTextViewModel.LabelPrefix + Library.ControllerStatusHelpL1 + "\n"
                              + LabelTextViewModel.LabelPrefix + Library.ControllerStatusHelpL2 + "\n"
                              + LabelTextViewModel.LabelPrefix + Library.ControllerStatusHelpL3 + "\n"
                              + LabelTextViewModel.LabelPrefix + Library.ControllerStatusHelpL4;

            // Header
            _header.IsLabel = true;
            _header.Title = Library.ControllerStatusTitle;

            //Footer
            _footer.LabelR1 = Library.AlarmVisuButton;
            _footer.LabelR4 = Library.Back;

            IsReadOnly = true;

            //Create ScrollPanel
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
                SecondElementPosition = DefaultSecondPosition,
                FirstColumnAlignment = AlignmentType.Left,
                SecondColumnAlignment = AlignmentType.Left,
                IsSelectableInEditor = false
            };
            // Rows are added after the panel is registered, in display order: application, backup
            // application, bus I/O configuration and inserted cartridge state.
            this.AddElement(this._scrollPanel);

            //Add menu items
            _scrollPanel.AddScrollPanelObject(new CtrlInfosPage.CtrlInfo(Library.Application, GetControllerInfoParameters.ApplicationType));
            _scrollPanel.AddScrollPanelObject(new CtrlInfosPage.CtrlInfo(Library.BackupAppli, GetControllerInfoParameters.BackupAppState));
            _scrollPanel.AddScrollPanelObject(new CtrlInfosPage.CtrlInfo(Library.BusIoConf, GetControllerInfoParameters.BusIOConfigurationState));
            _scrollPanel.AddScrollPanelObject(new CtrlInfosPage.CtrlInfo(Library.CartridgeConf, GetControllerInfoParameters.InsertedCartridgeState));

            //Add event selector
            var eventButton = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.OnRight };
            // The selector's first sub-property is taken as its action selector and switched to
            // navigation. Its second action entry, read as a combo box, then receives the target
            // page name, so the right key opens the same alarm visualization page the alarm menu
            // targets.
            var actionSelectorSA = eventButton.SubProperties[0] as ActionSelectorProperty;
            actionSelectorSA.TypeAction = ActionType.KP_Navigation;
            var cpNavigation = actionSelectorSA.Action[1] as ComboBoxProperty;
            cpNavigation.Value = "D#AlmV";
            _events.Add(eventButton);

            //add the history with in onLeft event selector
            _events.Add(new EventSelectorProperty(new KP_Action{Event = EventType.OnLeft, DoAction = new KP_Navigation { History = NavigationHistoryType.Back }}, true));
            
        }

        #endregion

        public override string LocalizedPageName
        {
            get
            {
                return LocalizationResources.SetupAppCtrlStatus;
            }
        }

        /// <summary>
        /// Returns this instance itself rather than building a new DisplayPage, so no OnEnter
        /// selector is added here as MenuTemplate does.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

       
        /// <summary>
        /// Ignores the stored page; the result is always a new page from the constructor.
        /// </summary>
        public static CtrlStatusPage LoadFromPage(DisplayPage page)
        {
            //do not use infos in page, because there is no setup apps
            return new CtrlStatusPage();
        }
    }
}
