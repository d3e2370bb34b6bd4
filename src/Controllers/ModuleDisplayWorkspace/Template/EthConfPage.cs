/*
 * Builds the view model for the Ethernet configuration page of the setup application. The
 * constructor sets the header and footer labels, a five-row scroll panel and the page-level key
 * events. Each row is an EthConfInfo, which pairs a label with a GetStringValue function that
 * reads one interface parameter, and which adds Exit and Enter events that open the matching edit
 * page. ConvertToPage and LoadFromPage do no mapping: the first returns the instance itself and
 * the second always builds a fresh default page. Dispose releases the scroll panel before the base
 * template.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Ethernet Config page view model.
    /// </summary>
    public class EthConfPage : EmptyTemplate
    {
        #region Fields

        /// <summary>
        /// The panel holding the rows, kept in a field so Dispose can release it; it is protected,
        /// so a subclass may replace it.
        /// </summary>
        protected ScrollPanelViewModel _scrollPanel;

        // -------------------------------------------------
        #region Default Parameters for Ethernet Conf Page

        private static readonly Orientation DefaultOrientation = Orientation.Vertical;
        /// <summary>
        /// The panel spans from y=25 down to y=140 (25 + 115) and from x=1 to x=239 (1 + 238), with
        /// the second column starting at x=120.
        /// </summary>
        private static readonly int DefaultTop = 25;
        private static readonly int DefaultHeight = 115;
        private static readonly int DefaultLeft = 1;
        private static readonly int DefaultWidth = 238;
        /// <summary>
        /// Five displayed elements matches the five rows the constructor adds.
        /// </summary>
        private static readonly int DefaultNbDisplayedElements = 5;
        private static readonly bool DefaultHasKey = false;
        private static readonly int DefaultSecondPosition = 120;
        private static readonly ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.TwoTextOrImage;

        #endregion Default Parameters for Ethernet Conf Page
        // -------------------------------------------------

        #endregion Fields

        #region Static Properties

        /// <summary>
        /// Page name << Setup App >>
        /// </summary>
        public static string SetupAppPageName
        {
            // Fixed page name, assigned to PageName. The same name is what other pages would use
            // to navigate here.
            get
            {
                return "D#EthSU";
            }
        }

        #endregion Static Properties

        // -------------------------------------------------

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public EthConfPage()
            : base(TemplateType.ScrollPage)
        {
            // Header, footer and help are set before the panel and events are added. The four
            // right-hand footer slots read Apply, Edit, Refresh and Cancel (R1 to R4).
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            PageName = SetupAppPageName;
            _header.IsLabel = true;
            _header.Title = Resources.Display.Label.Library.EthernetTitle;
            _footer.LabelR1 = Resources.Display.Label.Library.Apply;
            _footer.LabelR4 = Resources.Display.Label.Library.Cancel;
            _footer.LabelR3 = Resources.Display.Label.Library.Refresh;
            _footer.LabelR2 = Resources.Display.Label.Library.Edit;
            // DefaultHelp is a static field, so it is initialised before any instance constructor
            // runs, even though it is declared further down.
            HelpText = DefaultHelp;
            IsReadOnly = true;

            // Both columns are left-aligned. IsSelectableInEditor = false keeps the panel from
            // being picked as a separate element in the editor.
            _scrollPanel = new ScrollPanelViewModel()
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
                FirstColumnAlignment = AlignmentType.Left,     // Left
                SecondColumnAlignment = AlignmentType.Left,    // Left
                IsSelectableInEditor = false
            };

            // The panel is registered as a page element before rows are added to it.
            this.AddElement(_scrollPanel);


            // Event on show
            EventSelectorProperty show = new EventSelectorProperty(new KP_Action(), true);
            // The show event runs a DoNothing function with an integer parameter of 3. Every cast
            // below uses `as`, so if the sub-property layout changed, the cast would yield null
            // and the next assignment would throw NullReferenceException.
            show.Event = EventType.Show;
            // The action selector is expected at SubProperties[0]. Its Action list holds the
            // function combo at index 0 and the parameter selector at index 1.
            ActionSelectorProperty aSelector = show.SubProperties[0] as ActionSelectorProperty;
            aSelector.TypeAction = ActionType.PerformFunction;
            ((aSelector.Action[0] as ComboBoxProperty)).Value = FunctionType.DoNothing;
            FunctionParameterSelectorProperty fSelector = aSelector.Action[1] as FunctionParameterSelectorProperty;
            // The parameter kind is set to Integer before SubProperties[0] is read as an
            // IntProperty. That sub-property is read only after the kind is chosen.
            fSelector.Parameter = ContentType.Integer;
            IntProperty iProperty = fSelector.SubProperties[0] as IntProperty;
            iProperty.Value = 3;

            _events.Add(show);


            // Event on exit
            EventSelectorProperty exit = new EventSelectorProperty(new KP_Action(), true);
            // The exit event repeats the show setup step for step, including the same integer 3.
            exit.Event = EventType.Exit;
            aSelector = exit.SubProperties[0] as ActionSelectorProperty;
            aSelector.TypeAction = ActionType.PerformFunction;
            ((aSelector.Action[0] as ComboBoxProperty)).Value = FunctionType.DoNothing;
            fSelector = aSelector.Action[1] as FunctionParameterSelectorProperty;
            fSelector.Parameter = ContentType.Integer;
            iProperty = fSelector.SubProperties[0] as IntProperty;
            iProperty.Value = 3;

            _events.Add(exit);

            // A second exit event is added, and this one navigates back through the history. The
            // page therefore carries two Exit entries: the function one above and this navigation.
            _events.Add(new EventSelectorProperty(
                new KP_Action()
                {
                    Event = EventType.Exit,
                    DoAction = new KP_Navigation() { History = NavigationHistoryType.BackHistory }
                },
                true));

            // Event F1
            _events.Add(new EventSelectorProperty(new List<EventType>() { EventType.F1 })
                {
                    // This EventSelectorProperty overload takes the list of allowed event types,
                    // and Event and Action are then set directly through the initializer.
                    Event = EventType.F1,
                    Action = new FunctionViewModel(FunctionType.Operator, new DisplayDataObjectViewModel[] { new WordValueViewModel(3) /* Action Up */ })
                });

            // Event F2
            _events.Add(new EventSelectorProperty(
                new KP_Action()
                {
                    Event = EventType.F2,
                    DoAction = new KP_Navigation() { History = NavigationHistoryType.BackHistory }
                },
                true));

            // Rows are added in display order: IP mode, address, subnet mask, gateway, then
            // network name. Each row is told which CommInterfaceParameters value it shows and
            // edits.
            _scrollPanel.AddScrollPanelObject(new EthConfInfo(Resources.Display.Label.Library.IpMode, CommInterfaceParameters.Mode));
            _scrollPanel.AddScrollPanelObject(new EthConfInfo(Resources.Display.Label.Library.IpAddress, CommInterfaceParameters.Address));
            _scrollPanel.AddScrollPanelObject(new EthConfInfo(Resources.Display.Label.Library.Mask, CommInterfaceParameters.SubnetMask));
            _scrollPanel.AddScrollPanelObject(new EthConfInfo(Resources.Display.Label.Library.Gateway, CommInterfaceParameters.DefaultGateway));
            _scrollPanel.AddScrollPanelObject(new EthConfInfo(Resources.Display.Label.Library.NetworkName, CommInterfaceParameters.NetworkName));
        }

        #endregion Constructor

        // -------------------------------------------------

        #region Public Methods

        /// <summary>
        /// Convert Page to XmlDisplayPage .
        /// </summary>
        /// <returns></returns>
        public override DisplayPage ConvertToPage()
        {
            // The view model is itself the DisplayPage, so the instance is returned as is.
            return this;
        }

        /// <summary>
        /// Load From Page.
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public static EthConfPage LoadFromPage(DisplayPage page)
        {
            // The page argument is not read. The result is always the default page built by the
            // constructor.
            return new EthConfPage();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            // The panel is disposed only when present, then base.Dispose runs for the rest of the
            // template's elements.
            if (_scrollPanel != null)
            {
                _scrollPanel.Dispose();
            }
            base.Dispose();
        }

        #endregion Public Methods

        // -------------------------------------------------

        #region Help

        private static readonly string DefaultHelp = LabelTextViewModel.LabelPrefix + Resources.Display.Label.Library.EthernetConfiguration + "\n" +
                                                     LabelTextViewModel.LabelPrefix + Resources.Display.Label.Library.SerialLineConfigurationL1 + "\n" +
                                                     LabelTextViewModel.LabelPrefix + Resources.Display.Label.Library.SerialLineConfigurationL2 + "\n" +
                                                     LabelTextViewModel.LabelPrefix + Resources.Display.Label.Library.EthernetConfigurationL3 + "\n" +
                                                     LabelTextViewModel.LabelPrefix + Resources.Display.Label.Library.EthernetConfigurationL5 + "\n" +
                                                     LabelTextViewModel.LabelPrefix + Resources.Display.Label.Library.EthernetConfigurationL6 + "\n" +
                                                     LabelTextViewModel.LabelPrefix + Resources.Display.Label.Library.EthernetConfigurationL7 + "\n" +
                                                     LabelTextViewModel.LabelPrefix + Resources.Display.Label.Library.EthernetConfigurationL8;

        #endregion Help

        // -------------------------------------------------

        #region Nested types

        protected class EthConfInfo : ScrollPanelObjectViewModel
        {
            /// <summary>
            /// A scroll row built from a label and a CommInterfaceParameters value. Its second
            /// column shows the parameter's current string, and its Exit and Enter events open an
            /// edit page for that parameter.
            /// </summary>
            public EthConfInfo(string description, CommInterfaceParameters p)
                : base(ScrollPanelViewModel.ScrollComposition.TwoTextOrImage, false)
            {
                // First column: the static description text.
                _firstElement.DataObject = new LabelTextViewModel(description);

                // Function
                FunctionViewModel f06 = new FunctionViewModel();
                // Second column: GetStringValue with page parameter 1 and, as a word, the enum
                // value of p. For example, Address passes (int)CommInterfaceParameters.Address.
                f06.Id = FunctionType.GetStringValue;
                // First Parameter
                f06.SetParameter(0, new PageParameterViewModel(1));
                // Second Parameter
                f06.SetParameter(1, new WordValueViewModel() { Word = (int)p });
                // The content type is set to StrConf before the function is attached as the data
                // object.
                _secondElement.Value = ContentType.StrConf;
                _secondElement.DataObject = f06;

                // Only Name is used further down: it is copied into the actions of both events.
                // The navigation object is otherwise not attached.
                KP_Navigation navigation = new KP_Navigation() { History = NavigationHistoryType.StoreHistory };
                // Picks the edit page by parameter kind. Mode opens EditParamPage; Address,
                // SubnetMask and DefaultGateway share EditIPPage; NetworkName opens EditStrPage.
                switch (p)
                {
                    case CommInterfaceParameters.Mode:
                        navigation.Name = EditParamPage.SetupAppPageName;
                        break;
                    case CommInterfaceParameters.Address:
                    case CommInterfaceParameters.SubnetMask:
                    case CommInterfaceParameters.DefaultGateway:
                        navigation.Name = EditIPPage.SetupAppPageName;
                        break;
                    case CommInterfaceParameters.NetworkName:
                        navigation.Name = EditStrPage.SetupAppPageName;
                        break;
                    default:
                        // Any other parameter returns here, so the row keeps its label and value
                        // but gets no Exit or Enter events.
                        return;
                }

                // Event Exit
                EventSelectorProperty f5 = new EventSelectorProperty(new KP_Action(), true);
                // On Exit the row runs a Login action. Action[1] is the target page, Action[2] a
                // StrConf parameter with SetStringValue, Action[3] a BitField of 1 and Action[4]
                // the parameter's enum value. For Mode only, Action[5] and Action[6] add integers
                // 0 and 2.
                f5.Event = EventType.Exit;
                ActionSelectorProperty aSelector = f5.SubProperties[0] as ActionSelectorProperty;
                aSelector.TypeAction = ActionType.Login;
                (aSelector.Action[1] as ComboBoxProperty).Value = navigation.Name;
                (aSelector.Action[2] as PageParameterSelectorProperty).Parameter = ContentType.StrConf;
                ((aSelector.Action[2] as PageParameterSelectorProperty).SubProperties[0] as ComboBoxProperty).Value = FunctionType.SetStringValue;
                (aSelector.Action[3] as PageParameterSelectorProperty).Parameter = ContentType.BitField;
                ((aSelector.Action[3] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
                (aSelector.Action[4] as PageParameterSelectorProperty).Parameter = ContentType.Integer;
                ((aSelector.Action[4] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value = (int)p;

                // Add extra select for local mode
                if (p == CommInterfaceParameters.Mode)
                {
                    (aSelector.Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Integer;
                    ((aSelector.Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 0;
                    (aSelector.Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Integer;
                    ((aSelector.Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 2;
                }

                // Add the event 
                _events.Add(f5);

                // Event Enter
                EventSelectorProperty f4 = new EventSelectorProperty(new KP_Action(), true);
                // The Enter event is built exactly like the Exit event, so both keys open the same
                // edit page with the same parameters. Any change must be made in both blocks.
                f4.Event = EventType.Enter;
                aSelector = f4.SubProperties[0] as ActionSelectorProperty;
                aSelector.TypeAction = ActionType.Login;
                (aSelector.Action[1] as ComboBoxProperty).Value = navigation.Name;
                (aSelector.Action[2] as PageParameterSelectorProperty).Parameter = ContentType.StrConf;
                ((aSelector.Action[2] as PageParameterSelectorProperty).SubProperties[0] as ComboBoxProperty).Value = FunctionType.SetStringValue;
                (aSelector.Action[3] as PageParameterSelectorProperty).Parameter = ContentType.BitField;
                ((aSelector.Action[3] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
                (aSelector.Action[4] as PageParameterSelectorProperty).Parameter = ContentType.Integer;
                ((aSelector.Action[4] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value = (int)p;

                // Add extra select for local mode
                if (p == CommInterfaceParameters.Mode)
                {
                    (aSelector.Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Integer;
                    ((aSelector.Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 0;
                    (aSelector.Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Integer;
                    ((aSelector.Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 2;
                }

                // Add the event 
                _events.Add(f4);
            }
        }

        #endregion Nested types
    }
}
