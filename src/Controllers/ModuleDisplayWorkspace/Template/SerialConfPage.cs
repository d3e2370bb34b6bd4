/*
 * Builds a fixed setup-application page that lists seven serial-line settings, each as one row
 * with a label and a live value. The constructor sets the header, footer and help text, and places
 * a single scroll panel. It then adds page-level events and fills the panel with one SLConfInfo
 * row per CommInterfaceParameters value. Each row reads its value through SerialLine_GetParamValue
 * with page parameter 1 and its own parameter code. Clicking or changing a row navigates to the
 * page named by EditParamPage.SetupAppPageName, passing SerialLine_SetParamValue, page parameter
 * 1, the code and a pair of Word values. The scroll panel is held in a field so that Dispose can
 * release it before the base template.
 */
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    using Display = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display;
    /// <summary>
    /// A read-only page template whose whole content is built in the constructor; no state is taken
    /// from an existing DisplayPage when loading.
    /// </summary>
    public class SerialConfPage : EmptyTemplate
    {
        /// <summary>
        /// Created once in the constructor and added to the page's elements; Dispose calls Dispose
        /// on it, so it must be non-null by then, which the constructor guarantees.
        /// </summary>
        protected ScrollPanelViewModel _scrollPanel;

        /// <summary>
        /// The panel layout constants below feed only the ScrollPanelViewModel initializer in the
        /// constructor.
        /// </summary>
        private static readonly Orientation DefaultOrientation = Orientation.Vertical;
        /// <summary>
        /// With Height 115, the panel spans vertical positions 25 to 140.
        /// </summary>
        private static readonly int DefaultTop = 25;
        private static readonly int DefaultHeight = 115;
        /// <summary>
        /// With Width 238, the panel spans horizontal positions 1 to 239.
        /// </summary>
        private static readonly int DefaultLeft = 1;
        private static readonly int DefaultWidth = 238;
        /// <summary>
        /// Five rows are shown at once, while the constructor adds seven rows.
        /// </summary>
        private static readonly int DefaultNbDisplayedElements = 5;
        private static readonly bool DefaultHasKey = false;
        /// <summary>
        /// Horizontal offset of each row's value column; the label column starts at the row's left
        /// edge.
        /// </summary>
        private static readonly int DefaultSecondPosition = 120;
        /// <summary>
        /// Must agree with the composition each SLConfInfo row passes to its base constructor,
        /// which is also TwoTextOrImage.
        /// </summary>
        private static readonly ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.TwoTextOrImage;

        private static readonly string DefaultHelp =
                LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConf + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL1 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL2 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL3 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL4 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL5 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL6 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL7 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL8 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL9 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL10 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL11 + "\n"
                + LabelTextViewModel.LabelPrefix + Display.Label.Library.SerialLineConfigurationL12;

        /// <summary>
        /// One row of the scroll panel for one serial-line setting. It holds a text label, a
        /// function element that reads the current value, and two events (mouse click and change)
        /// that open the edit page for that setting.
        /// </summary>
        protected class SLConfInfo : ScrollPanelObjectViewModel
        {
            /// <summary>
            /// description becomes the label column, and p picks both the value that is read and
            /// the Word pair sent to the edit page; rows with the same p are built identically.
            /// </summary>
            public SLConfInfo(string description, CommInterfaceParameters p)
                : base(ScrollPanelViewModel.ScrollComposition.TwoTextOrImage, false)
            {
                // First column: plain label text for the setting name.
                _firstElement.DataObject = new LabelTextViewModel(description);

                // The value column calls this function each time it is shown, so it displays the
                // controller's current setting, not a copy stored in the page.
                FunctionViewModel f1 = new FunctionViewModel()
                {
                    Id = FunctionType.SerialLine_GetParamValue
                };
                // Argument 0 is page parameter 1, the same slot the click action forwards and the
                // page's OnLoad apply call reads, so every use refers to one serial line.
                f1.SetParameter(0, new PageParameterViewModel(1));
                // Argument 1 is the enum's integer code; for example a Baudrate row passes
                // (int)CommInterfaceParameters.Baudrate.
                f1.SetParameter(1, new WordValueViewModel((int)p));

                // The value column is marked as a function result so that DataObject is read as
                // the FunctionViewModel above.
                _secondElement.Value = ContentType.Function;
                _secondElement.DataObject = f1;

                // Only Name is read below; it is the page name that the navigation action targets.
                KP_Navigation nav = new KP_Navigation { History = NavigationHistoryType.Add, Name = EditParamPage.SetupAppPageName };
                // The event starts from a default KP_Action, and its slots are then filled through
                // the property tree; each "as" cast relies on the slot types shown here, and a
                // mismatched slot would turn the cast into null and make the assignment throw
                // NullReferenceException.
                EventSelectorProperty ld = new EventSelectorProperty(new KP_Action(), true);

                // Action slots: [1] target page, [2] the function handed to that page, [3] page
                // parameter 1, [4] the setting code, [5] and [6] a pair of Word values chosen by
                // the switch below.
                ld.Event = EventType.OnMouseClick;
                (ld.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Navigation;
                ((ld.SubProperties[0] as ActionSelectorProperty).Action[1] as ComboBoxProperty).Value = nav.Name;
                ((ld.SubProperties[0] as ActionSelectorProperty).Action[2] as PageParameterSelectorProperty).Parameter = ContentType.Function;
                (((ld.SubProperties[0] as ActionSelectorProperty).Action[2] as PageParameterSelectorProperty).SubProperties[0] as ComboBoxProperty)
                    .Value = FunctionType.SerialLine_SetParamValue;

                ((ld.SubProperties[0] as ActionSelectorProperty).Action[3] as PageParameterSelectorProperty).Parameter = ContentType.PageParameter;
                (((ld.SubProperties[0] as ActionSelectorProperty).Action[3] as PageParameterSelectorProperty).SubProperties[0] as IntProperty)
                    .Value = 1;

                ((ld.SubProperties[0] as ActionSelectorProperty).Action[4] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                (((ld.SubProperties[0] as ActionSelectorProperty).Action[4] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value = (int)p;

                // Fills slots 5 and 6 with a per-setting pair of Word values, always the smaller
                // value first; for example Baudrate gives 1200 then 115200, and ModbusAddress
                // gives 0 then 247.
                switch (p)
                {
                    // Pair 0 then 1.
                    case CommInterfaceParameters.HardwareInterrupt:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 0;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 1;
                        break;
                    // Pair 1200 then 115200.
                    case CommInterfaceParameters.Baudrate:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 1200;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 115200;
                        break;
                    // Pair 0 then 2.
                    case CommInterfaceParameters.Parity:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 0;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 2;
                        break;
                    // Pair 0 then 1, the same as HardwareInterrupt.
                    case CommInterfaceParameters.Polarization:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 0;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 1;
                        break;
                    // Pair 1 then 2; unlike the other settings, the lower value is not 0.
                    case CommInterfaceParameters.StopBit:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 1;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 2;
                        break;
                    // Pair 0 then 247.
                    case CommInterfaceParameters.ModbusAddress:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 0;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 247;
                        break;
                    // Pair 7 then 8.
                    case CommInterfaceParameters.DataFormat:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 7;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 8;
                        break;
                    // Any other code leaves slots 5 and 6 as the default KP_Action left them; all
                    // seven codes the page constructs are handled above.
                    default:
                        break;
                }

                // The click event is added to this row's own event list before ld is reassigned,
                // so building the second event does not change it.
                this._events.Add(ld);

                // A second, separate event object; its contents match the click event except for
                // the trigger.
                ld = new EventSelectorProperty(new KP_Action(), true);
                // Fires when the row's value changes, and navigates to the same edit page as a
                // click, with the same arguments.
                ld.Event = EventType.OnChange;
                (ld.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Navigation;
                ((ld.SubProperties[0] as ActionSelectorProperty).Action[1] as ComboBoxProperty).Value = nav.Name;
                ((ld.SubProperties[0] as ActionSelectorProperty).Action[2] as PageParameterSelectorProperty).Parameter = ContentType.Function;
                (((ld.SubProperties[0] as ActionSelectorProperty).Action[2] as PageParameterSelectorProperty).SubProperties[0] as ComboBoxProperty)
                    .Value = FunctionType.SerialLine_SetParamValue;

                ((ld.SubProperties[0] as ActionSelectorProperty).Action[3] as PageParameterSelectorProperty).Parameter = ContentType.PageParameter;
                (((ld.SubProperties[0] as ActionSelectorProperty).Action[3] as PageParameterSelectorProperty).SubProperties[0] as IntProperty)
                    .Value = 1;

                ((ld.SubProperties[0] as ActionSelectorProperty).Action[4] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                (((ld.SubProperties[0] as ActionSelectorProperty).Action[4] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value = (int)p;

                // Must stay in step with the switch above so that a click and a change pass the
                // same Word pair for each setting; for example a DataFormat row passes 7 and 8 in
                // both.
                switch (p)
                {
                    case CommInterfaceParameters.HardwareInterrupt:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 0;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 1;
                        break;
                    case CommInterfaceParameters.Baudrate:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 1200;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 115200;
                        break;
                    case CommInterfaceParameters.Parity:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 0;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 2;
                        break;
                    case CommInterfaceParameters.Polarization:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 0;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 1;
                        break;
                    case CommInterfaceParameters.StopBit:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 1;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 2;
                        break;
                    case CommInterfaceParameters.ModbusAddress:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 0;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 247;
                        break;
                    case CommInterfaceParameters.DataFormat:
                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[5] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 7;

                        ((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).Parameter = ContentType.Word;
                        (((ld.SubProperties[0] as ActionSelectorProperty).Action[6] as PageParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                            = 8;
                        break;
                    default:
                        break;
                }

                // After this, the row carries both events, click first and change second.
                this._events.Add(ld);
            }
        }

        /// <summary>
        /// Name under which this page is registered; LoadFromPage and the constructor do not read
        /// EditParamPage's name here, only this one.
        /// </summary>
        public static string SetupAppPageName { get { return "D#SLSU"; } }

        /// <summary>
        /// Builds the whole page; LoadFromPage calls this with no arguments, so every instance is
        /// identical.
        /// </summary>
        public SerialConfPage()
            : base(Entities.Display.NavigationStuffActionFile.Enum.TemplateType.Serial_Conf)
        {
            // Marks the page as part of the setup application, not the user application.
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            // Sets the page name from the static property, so lookups by name and the page agree.
            PageName = SetupAppPageName;

            // The header shows a resource label as its title, not free text.
            _header.IsLabel = true;
            _header.Title = Display.Label.Library.SerialLine2Title;
            // Footer key labels: position R1 Apply, R2 Edit and R4 Cancel; R3 is left unset.
            _footer.LabelR1 = Display.Label.Library.Apply;
            _footer.LabelR4 = Display.Label.Library.Cancel;
            _footer.LabelR2 = Display.Label.Library.Edit;
            HelpText = DefaultHelp;
            // Read-only is what makes the OnReadOnlyKeypadKeyReleased event added below relevant
            // to this page.
            IsReadOnly = true;

            // Column alignments and IsSelectableInEditor are set inline, while the remaining
            // values come from the static defaults above.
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
                FirstColumnAlignment = Entities.Display.ScreenDefinitionFile.Enum.AlignmentType.Left,
                SecondColumnAlignment = Entities.Display.ScreenDefinitionFile.Enum.AlignmentType.Left,
                IsSelectableInEditor = false
            };
            // Adds the panel to the page's elements before rows are added to it; the rows are
            // attached to the same panel object afterwards.
            this.AddElement(_scrollPanel);

            // OnLoad event that calls SerialLine_ApplyParam with page parameter 1 as its only
            // argument, the same parameter slot each row reads its value from.
            EventSelectorProperty event_Load = new EventSelectorProperty(new KP_Action(), true);
            // Slot 0 holds the function to call and slot 1 holds its argument; this layout differs
            // from the Navigation events in SLConfInfo, where slot 1 is the target page.
            event_Load.Event = EventType.OnLoad;
            (event_Load.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Call;
            ((event_Load.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.SerialLine_ApplyParam;
            ((event_Load.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.PageParameter;
            (((event_Load.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value
                = 1;

            // Added first, so in the event list the apply call comes before the OnLoad
            // back-navigation added next.
            this._events.Add(event_Load);

            // A second OnLoad handler that navigates back in history; it is built directly from a
            // KP_Action, not through the property tree.
            this._events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.OnLoad, DoAction = new KP_Navigation { History = NavigationHistoryType.Back } }, true));

            // Releasing a keypad key on this read-only page navigates back, using the same Back
            // history action as the OnLoad event.
            this._events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.OnReadOnlyKeypadKeyReleased, DoAction = new KP_Navigation { History = NavigationHistoryType.Back } }, true));

            // Rows appear in call order: HW, Baudrate, Parity, DataFormat, StopBit, ModbusAddress,
            // Polarization. This differs from the switch order in SLConfInfo, which only matches
            // on the code.
            _scrollPanel.AddScrollPanelObject(new SLConfInfo(Display.Label.Library.HW, CommInterfaceParameters.HardwareInterrupt));
            _scrollPanel.AddScrollPanelObject(new SLConfInfo(Display.Label.Library.Baudrate, CommInterfaceParameters.Baudrate));
            _scrollPanel.AddScrollPanelObject(new SLConfInfo(Display.Label.Library.Parity, CommInterfaceParameters.Parity));
            _scrollPanel.AddScrollPanelObject(new SLConfInfo(Display.Label.Library.DataFormat, CommInterfaceParameters.DataFormat));
            // StopBit is the only row whose Word pair starts at 1 (1 and 2).
            _scrollPanel.AddScrollPanelObject(new SLConfInfo(Display.Label.Library.StopBit, CommInterfaceParameters.StopBit));
            _scrollPanel.AddScrollPanelObject(new SLConfInfo(Display.Label.Library.ModbusAddress, CommInterfaceParameters.ModbusAddress));
            // The seventh and last row; with five rows shown at once, this row and the one before
            // it are not among the first five shown.
            _scrollPanel.AddScrollPanelObject(new SLConfInfo(Display.Label.Library.Polarization, CommInterfaceParameters.Polarization));
        }

        /// <summary>
        /// The template is itself the DisplayPage, so converting it returns the same instance with
        /// no copy.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        /// <summary>
        /// The page argument is not read; every load returns a freshly built page with the fixed
        /// content from the constructor.
        /// </summary>
        public static SerialConfPage LoadFromPage(DisplayPage page)
        {
            return new SerialConfPage();
        }

        /// <summary>
        /// Releases the scroll panel before the base template is disposed.
        /// </summary>
        public override void Dispose()
        {
            // _scrollPanel is always set by the constructor, so this call does not meet a null
            // field.
            _scrollPanel.Dispose();
            base.Dispose();
        }
    }
}
