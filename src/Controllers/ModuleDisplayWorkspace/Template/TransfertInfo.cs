/*
 * Builds the read-only transfer-information page of the setup application: header and footer
 * labels, two centred text lines, and two side-by-side boxes for PLC-to-SD and SD-to-PLC transfer.
 * Each box runs a DataLog function on Focus and on Confirm, passing its label and a multi-line
 * message assembled from library strings. Page-level events navigate to another page on Return,
 * reset the go-back timeout when its time slot expires, and run a navigation on ShortcutPressed.
 * All content is set in the constructor.
 */
using KP_Action = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Action;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class TransfertInfo : EmptyTemplate
    {
        #region Definition du fichier PGin

        /// <summary>
        /// Fixed name that the constructor assigns to PageName.
        /// </summary>
        public static string SetupAppPageName
        {
            get { return "D#TxRx"; }
        }
        #endregion

        #region Definition de la page

        public TransfertInfo()
            : base(TemplateType.TransfertInfo)
        {
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;
            PageName = SetupAppPageName;
            // DefaultHelp is declared at the end of the class, but as a static field it is
            // initialized before any instance is built, so this line reads its assigned value.
            HelpText = DefaultHelp;

            _header.IsLabel = true;
            _header.Title = Library.TransfertInformationTitle;
            _footer.LabelR1 = Library.Select;
            _footer.LabelR2 = Library.AlarmVisuButton;
            _footer.LabelR4 = Library.Back;

            // Libellés
            AddElement(new ContentBoxViewModel { Top = 25+5, Left = 0, Width = 240, Height = 25, Alignment = AlignmentType.Center, FontSize = FontSize.Medium, IsSelectable = false, IsSelectableInEditor = false, DataObject = new LabelTextViewModel(Library.TranfertInfoLine1)});
            AddElement(new ContentBoxViewModel { Top = 25+5+25, Left = 0, Width = 240, Height = 25, Alignment = AlignmentType.Center, FontSize = FontSize.Medium, IsSelectable = false, IsSelectableInEditor = false, DataObject = new LabelTextViewModel(Library.TranfertInfoLine2)});

            // The two boxes split the 240 width in halves, at left 0 and left 120. Unlike the text
            // lines, IsSelectable is not set to false here; they are only excluded from selection
            // in the editor.
            ContentBoxViewModel cbPlcToSd = new ContentBoxViewModel { Top = 25+5+25+25, Left = 0, Width = 120, Height = 25, Alignment = AlignmentType.Center, FontSize = FontSize.Medium, IsSelectableInEditor = false, DataObject = new LabelTextViewModel(Library.PLCtoSD)};
            // Nine library lines, each prefixed with LabelTextViewModel.LabelPrefix, are joined by
            // newlines, with none after the last. The length given to CustomTextViewModel is the
            // whole string's length, newlines included.
            string message = LabelTextViewModel.LabelPrefix + Library.PLCtoSD_Line1 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.PLCtoSD_Line2 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.PLCtoSD_Line3 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.PLCtoSD_Line4 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.PLCtoSD_Line5 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.PLCtoSD_Line6 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.PLCtoSD_Line7 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.PLCtoSD_Line8 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.PLCtoSD_Line9;
            // Focus and Confirm get identical DataLog actions, each built from its own new view
            // model instances.
            cbPlcToSd.AddOrInsertEvent(new EventSelectorProperty(new System.Collections.Generic.List<EventType>(new[] { EventType.Focus })) { Event = EventType.Focus, Action = new FunctionViewModel(FunctionType.DataLog, new LabelTextViewModel(Library.PLCtoSD), new CustomTextViewModel(message, message.Length))}, -1);
            cbPlcToSd.AddOrInsertEvent(new EventSelectorProperty(new System.Collections.Generic.List<EventType>(new[] { EventType.Confirm })) { Event = EventType.Confirm, Action = new FunctionViewModel(FunctionType.DataLog, new LabelTextViewModel(Library.PLCtoSD), new CustomTextViewModel(message, message.Length))}, -1);
            AddElement(cbPlcToSd);
            ContentBoxViewModel cbSdToPlc = new ContentBoxViewModel { Top = 25+5+25+25, Left = 120, Width = 120, Height = 25, Alignment = AlignmentType.Center, FontSize = FontSize.Medium, IsSelectableInEditor = false, DataObject = new LabelTextViewModel(Library.SDtoPLC)};
            // The message variable is reused for six lines. This message ends with a newline,
            // which counts toward the length passed with it.
            message = LabelTextViewModel.LabelPrefix + Library.SDtoPLC_Line1 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.SDtoPLC_Line2 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.SDtoPLC_Line3 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.SDtoPLC_Line4 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.SDtoPLC_Line5 + "\n" +
                LabelTextViewModel.LabelPrefix + Library.SDtoPLC_Line6 + "\n";
            cbSdToPlc.AddOrInsertEvent(new EventSelectorProperty(new System.Collections.Generic.List<EventType>(new[] { EventType.Focus })) { Event = EventType.Focus, Action = new FunctionViewModel(FunctionType.DataLog, new LabelTextViewModel(Library.SDtoPLC), new CustomTextViewModel(message, message.Length))}, -1);
            cbSdToPlc.AddOrInsertEvent(new EventSelectorProperty(new System.Collections.Generic.List<EventType>(new[] { EventType.Confirm })) { Event = EventType.Confirm, Action = new FunctionViewModel(FunctionType.DataLog, new LabelTextViewModel(Library.SDtoPLC), new CustomTextViewModel(message, message.Length))}, -1);
            AddElement(cbSdToPlc);

            // The event is built from an empty KP_Action and then edited through its
            // sub-properties. Index 0 must be an ActionSelectorProperty and its Action[1] a
            // ComboBoxProperty, or the as casts yield null and the assignments throw
            // NullReferenceException.
            EventSelectorProperty eventPlcToSd = new EventSelectorProperty(new KP_Action(), true);
            eventPlcToSd.Event = EventType.Return;
            (eventPlcToSd.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Navigation;
            (((eventPlcToSd.SubProperties[0] as ActionSelectorProperty).Action[1]) as ComboBoxProperty).Value = "D#AlmV";
            _events.Add(eventPlcToSd);

            // When the go-back time slot expires, the page resets that timeout.
            _events.Add(new EventSelectorProperty(new System.Collections.Generic.List<EventType>(new[] { EventType.GoBackTimeSlotTimeout })) { Event = EventType.GoBackTimeSlotTimeout, Action = new FunctionViewModel(FunctionType.ResetGoBackTimeout)});

            // The shortcut runs a navigation with an empty target name and CurrentPageInHistory
            // mode, the same action LanguagePage uses on Confirm.
            _events.Add(new EventSelectorProperty(new System.Collections.Generic.List<EventType>(new[] { EventType.ShortcutPressed })) { Event = EventType.ShortcutPressed, Action = new DataObject.NavigationViewModel("", NavigationHistoryType.CurrentPageInHistory)});
        }

        #endregion
        /// <summary>
        /// Read once per instance by the constructor as the page's help text.
        /// </summary>
        private static readonly string DefaultHelp = "";
    }
}
