/*
 * Builds the read-only controller state page for the setup application. A centered box shows the
 * CurrentOsState function, and footer slots R1 to R4 are paired with key events. The begin, end
 * and F1 keys call DefOsState with a label and a word value. F4 opens an alarm-visualisation page
 * through an action whose sub-properties are filled by position.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using System;
using ComputingLibrary = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class CtrlStatePage : EmptyTemplate
    {
        #region APPLICATION SETUP
        public static string SetupAppPageName
        {
            get { return "D#CtrSa"; }
        }
        public override string LocalizedPageName
        {
            get
            {
                return Resources.LocalizationResources.SetupAppCtrlState;
            }
        }
        public CtrlStatePage() : base(TemplateType.CtrlStatePage)
        {
            // Set before any element or event is added and cleared only at the end, so every
            // addition below happens while the flag is set.
            _pageLoading = true;
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;
            PageName = SetupAppPageName;

            _header.IsLabel = true;
            _header.Title = ComputingLibrary.ControllerStateTitle;

            _footer.LabelR1 = ComputingLibrary.Start;
            _footer.LabelR2 = ComputingLibrary.Stop;
            _footer.LabelR3 = ComputingLibrary.Init;
            _footer.LabelR4 = ComputingLibrary.AlarmVisuButton;

            #region Label
            {
                // Spans width 240 from Left 0, 25 high at Top 65, and is not selectable. It only
                // displays CurrentOsState read with word value 2.
                var item = new ContentBoxViewModel()
                {
                    Top = 65,
                    Left = 0,
                    Width = 240,
                    Height = 25,
                    Alignment = AlignmentType.Center,
                    FontSize = FontSize.Medium,
                    IsSelectable = false,
                    DataObject = new FunctionViewModel(FunctionType.CurrentOsState, new WordValueViewModel(2))
                };
                this.AddElement(item);
            }
            #endregion

            #region Buttons 
            // Begin, end and F1 line up with footer labels R1 Start, R2 Stop and R3 Init, with
            // word values 4108, 4109 and 4110 respectively.
            this._events.Add(new EventSelectorProperty(new System.Collections.Generic.List<EventType>() { EventType.OnPressBeginKey }){ Event = EventType.OnPressBeginKey, Action = new FunctionViewModel(FunctionType.DefOsState, new LabelTextViewModel(ComputingLibrary.StartController), new WordValueViewModel(4108)) }); 
            this._events.Add(new EventSelectorProperty(new System.Collections.Generic.List<EventType>() { EventType.OnPressEndKey }){ Event = EventType.OnPressEndKey, Action = new FunctionViewModel(FunctionType.DefOsState, new LabelTextViewModel(ComputingLibrary.StopController), new WordValueViewModel(4109)) });
            this._events.Add(new EventSelectorProperty(new System.Collections.Generic.List<EventType>() { EventType.OnPressF1Key }){ Event = EventType.OnPressF1Key, Action = new FunctionViewModel(FunctionType.DefOsState, new LabelTextViewModel(ComputingLibrary.InitController), new WordValueViewModel(4110)) });

            
            EventSelectorProperty kp_events = new EventSelectorProperty(new KP_Action(), true);
            kp_events.Event = EventType.OnPressF4Key;
            // Relies on the action selector being sub-property 0 and the target combo box being
            // Action[1]. If that layout differs, the as casts yield null and the next assignment
            // throws NullReferenceException.
            ActionSelectorProperty action = kp_events.SubProperties[0] as ActionSelectorProperty; // action
            action.TypeAction = ActionType.AlarmVisu;

            ComboBoxProperty comboBox = action.Action[1] as ComboBoxProperty; // Page to go
            comboBox.Value = "D#AlmV";

            this._events.Add(kp_events);

            _pageLoading = false;
            #endregion
        }
        #endregion

        #region Load and Convert
        /// <summary>
        /// The template is itself the DisplayPage, so the same object is returned.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }
        /// <summary>
        /// Returns a fresh instance with the constructor's fixed content.
        /// </summary>
        public static CtrlStatePage LoadFromPage(DisplayPage page)
        {
            return new CtrlStatePage();
        }
        #endregion
    }
}
