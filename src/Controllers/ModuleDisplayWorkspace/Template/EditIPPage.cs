/*
 * Builds one fixed setup-application screen for editing an IP address: a top input box, four text
 * fields for the address parts with dot separators between them, and a set of key handlers. All of
 * the work happens in the constructor. It sets the page identity, labels the header and footer,
 * places the content boxes into three zones, and appends handlers to the inherited _events list.
 * Each handler is built by filling a nested tree of selector properties. The class keeps no fields
 * of its own, and ConvertToPage and LoadFromPage only hand back instances built by that
 * constructor.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using TemplateType = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.TemplateType;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Page template derived from EditPageBase with TemplateType.EditIP; every instance gets the
    /// same layout and events, since nothing outside the constructor changes them.
    /// </summary>
    public class EditIPPage : EditPageBase
    {
        #region Members
        /// <summary>
        /// Return page setup App application page name.
        /// </summary>
        public static string SetupAppPageName
        {
            get
            {
                // The literal is returned on every read, and the constructor assigns it to
                // PageName, so code that finds this page through EditIPPage.SetupAppPageName and
                // the page's own name always agree.
                return "D#EdtIP";
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initiliaze a new instance of <see cref="EditIPPage"/> class.
        /// </summary>
        public EditIPPage()
            : base(TemplateType.EditIP)
        {
            // Owner, read-only flag and name are set before any content or event is added, and all
            // three are the same for every instance.
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;
            PageName = SetupAppPageName;

            // The header is a label whose title comes from the Library resources; the footer
            // labels only slots R1 and R4, and the other footer slots keep what the base class
            // gave them.
            _header.IsLabel = true;
            _header.Title = Library.EditIp;
            _footer.LabelR1 = Library.Valid;
            _footer.LabelR4 = Library.Cancel;

            // init input IP
            var zone1 = new ContentBoxViewModel
            {
                Top = 30,
                Left = 0,
                Width = 240,
                Height = 30,
                Alignment = AlignmentType.TopDefault,
                FontSize = FontSize.SizeInput,
                IsSelectable = false,
                IsSelectableInEditor = false,
                TypeContent = ContentType.CTNT_TI_IP_255_REAL
            };
            (zone1.DataObject as PageParameterViewModel)[0].CastTo<IntProperty>().Value = 1;

            // IP1
            var zone2_part1 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 5,
                Width = 50,
                Height = 25,
                Alignment = AlignmentType.TopDefault,
                FontSize = FontSize.SizeInput,
                TypeContent = ContentType.CTNT_TI_TEXT_REAL
            };
            // Each field box keeps its variable name as text in its first DataObject entry; the
            // same names IP1 to IP4 are written again in the key handlers and in the F1 and F4
            // actions below, so renaming a field means changing every copy of its name.
            zone2_part1.DataObject[0].CastTo<TextProperty>().Value = "IP1";
            // Dots are plain text boxes that cannot be selected at runtime or in the editor, each
            // 10 units wide between 50-wide fields: IP1 spans 5 to 55, this dot 55 to 65, IP2 65
            // to 115, and so on.
            var zone2_part2 = new TextBoxViewModel
            {
                Top = 90,
                Left = 55,
                Width = 10,
                Height = 25,
                Alignment = AlignmentType.TopDefault,
                FontSize = FontSize.SizeInput,
                Text = ".",
                IsSelectable = false,
                IsSelectableInEditor = false
            };

            // IP2
            var zone2_part3 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 65,
                Width = 50,
                Height = 25,
                Alignment = AlignmentType.TopDefault,
                FontSize = FontSize.SizeInput,
                TypeContent = ContentType.CTNT_TI_TEXT_REAL
            };
            // Second field starts at 65, where the first dot (55 + 10) ends.
            zone2_part3.DataObject[0].CastTo<TextProperty>().Value = "IP2";
            // Second dot at 115, that is 65 + 50.
            var zone2_part4 = new TextBoxViewModel
            {
                Top = 90,
                Left = 115,
                Width = 10,
                Height = 25,
                Alignment = AlignmentType.TopDefault,
                FontSize = FontSize.SizeInput,
                Text = ".",
                IsSelectable = false,
                IsSelectableInEditor = false
            };

            // IP3
            var zone2_part5 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 125,
                Width = 50,
                Height = 25,
                Alignment = AlignmentType.TopDefault,
                FontSize = FontSize.SizeInput,
                TypeContent = ContentType.CTNT_TI_TEXT_REAL
            };
            // Third field at 125, that is 115 + 10.
            zone2_part5.DataObject[0].CastTo<TextProperty>().Value = "IP3";
            // Third dot at 175, that is 125 + 50.
            var zone2_part6 = new TextBoxViewModel
            {
                Top = 90,
                Left = 175,
                Width = 10,
                Height = 25,
                Alignment = AlignmentType.TopDefault,
                FontSize = FontSize.SizeInput,
                Text = ".",
                IsSelectable = false,
                IsSelectableInEditor = false
            };

            // IP4
            var zone2_part7 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 185,
                Width = 50,
                Height = 25,
                Alignment = AlignmentType.TopDefault,
                FontSize = FontSize.SizeInput,
                TypeContent = ContentType.CTNT_TI_TEXT_REAL
            };
            // Last field at 185 with no dot after it; 185 + 50 = 235 leaves 5 units on the right
            // of the 240-wide row, the same as the 5-unit margin left of IP1.
            zone2_part7.DataObject[0].CastTo<TextProperty>().Value = "IP4";

            // zone1, the 240 by 30 input box at top 30, goes alone into Zone1; its first page
            // parameter was set to the integer 1 when it was built.
            AddContentInZone(zone1, ZoneNumber.Zone1);
            // The four fields go to Zone2 and the three dots to Zone3, so the calls are grouped by
            // zone rather than in left-to-right screen order.
            AddContentInZone(zone2_part1, ZoneNumber.Zone2);
            AddContentInZone(zone2_part3, ZoneNumber.Zone2);
            AddContentInZone(zone2_part5, ZoneNumber.Zone2);
            AddContentInZone(zone2_part7, ZoneNumber.Zone2);
            AddContentInZone(zone2_part2, ZoneNumber.Zone3);
            AddContentInZone(zone2_part4, ZoneNumber.Zone3);
            AddContentInZone(zone2_part6, ZoneNumber.Zone3);

            // Key Down (IP1)
            var keyDown = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KeyDown };
            // Every key handler below follows one shape: set the action kind on SubProperties[0],
            // then fill numbered Action slots, where slot 0 is a ComboBoxProperty choosing the
            // function and the later slots are FunctionParameterSelectorProperty parameters;
            // TypeAction is always set before any slot is read.
            keyDown.SubProperties[0].CastTo<ActionSelectorProperty>().TypeAction = ActionType.Action;
            var keyDownIncrementValue = keyDown.SubProperties[0].CastTo<ActionSelectorProperty>().Action[0].CastTo<ComboBoxProperty>();
            // Outer function of this handler: increment the text variable named in slot 1.
            keyDownIncrementValue.Value = FunctionType.Increment;
            var keyDownVariableName = keyDown.SubProperties[0].CastTo<ActionSelectorProperty>().Action[1].CastTo<FunctionParameterSelectorProperty>();
            // For a CTNT_TI_TEXT_REAL parameter the value is a TextProperty in SubProperties[0];
            // for Constant and CTNT_TI_IP_255_REAL parameters it is an IntProperty, so the cast
            // must follow the parameter type chosen on the line before.
            keyDownVariableName.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            keyDownVariableName.SubProperties[0].CastTo<TextProperty>().Value = "IP1";

            // Slot 2 nests a second function: an AssignBargraph node whose SubProperties hold the
            // function (ProgressiveBargraph) at index 0, a condition at index 1 and a constant at
            // index 2.
            var keyDownAssignProgressiveBargraph = keyDown.SubProperties[0].CastTo<ActionSelectorProperty>().Action[2].CastTo<FunctionParameterSelectorProperty>();
            keyDownAssignProgressiveBargraph.Parameter = ContentType.AssignBargraph;
            var keyDownProgressiveBargraph = keyDownAssignProgressiveBargraph.SubProperties[0].CastTo<ComboBoxProperty>();
            keyDownProgressiveBargraph.Value = FunctionType.ProgressiveBargraph;
            // The condition is itself an AssignBargraph node, with ConditionEqual at index 0 and
            // its two operands at indexes 1 and 2, both CTNT_TI_IP_255_REAL, holding the integers
            // 2 and 3.
            var parCondition = keyDownAssignProgressiveBargraph.SubProperties[1].CastTo<FunctionParameterSelectorProperty>();
            parCondition.Parameter = ContentType.AssignBargraph;
            parCondition.SubProperties[0].CastTo<ComboBoxProperty>().Value = FunctionType.ConditionEqual;
            var parVariableToCompare = parCondition.SubProperties[1].CastTo<FunctionParameterSelectorProperty>();
            parVariableToCompare.Value = ContentType.CTNT_TI_IP_255_REAL;
            parVariableToCompare.SubProperties[0].CastTo<IntProperty>().Value = 2;
            var parValue = parCondition.SubProperties[2].CastTo<FunctionParameterSelectorProperty>();
            parValue.Value = ContentType.CTNT_TI_IP_255_REAL;
            parValue.SubProperties[0].CastTo<IntProperty>().Value = 3;
            var keyDownBargraphDirection =
                keyDownAssignProgressiveBargraph.SubProperties[2].CastTo<FunctionParameterSelectorProperty>();
            // This constant and the variable name in slot 1 are the only values that differ among
            // the four field handlers: 0 here, then 1, 2 and 3 in the IP2, IP3 and IP4 handlers.
            keyDownBargraphDirection.Value = ContentType.Constant;
            keyDownBargraphDirection.SubProperties[0].CastTo<IntProperty>().Value = 0;

            // Handlers are appended to the inherited _events list in the order they are built.
            _events.Add(keyDown);

            // Key Down (IP2)
            var keyUp = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KeyDown };
            // Same structure as the IP1 handler, with the event set to KeyDown in the initializer
            // above; here the incremented variable is IP2.
            keyUp.SubProperties[0].CastTo<ActionSelectorProperty>().TypeAction = ActionType.Action;
            var keyUpIncrementValue = keyUp.SubProperties[0].CastTo<ActionSelectorProperty>().Action[0].CastTo<ComboBoxProperty>();
            keyUpIncrementValue.Value = FunctionType.Increment;
            var keyUpVariableName = keyUp.SubProperties[0].CastTo<ActionSelectorProperty>().Action[1].CastTo<FunctionParameterSelectorProperty>();
            keyUpVariableName.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            // Second field name, matching the text stored in zone2_part3.
            keyUpVariableName.SubProperties[0].CastTo<TextProperty>().Value = "IP2";

            var keyUpAssignProgressiveBargraph = keyUp.SubProperties[0].CastTo<ActionSelectorProperty>().Action[2].CastTo<FunctionParameterSelectorProperty>();
            keyUpAssignProgressiveBargraph.Parameter = ContentType.AssignBargraph;
            var keyUpProgressiveBargraph = keyUpAssignProgressiveBargraph.SubProperties[0].CastTo<ComboBoxProperty>();
            keyUpProgressiveBargraph.Value = FunctionType.ProgressiveBargraph;
            var parCondition1 = keyUpAssignProgressiveBargraph.SubProperties[1].CastTo<FunctionParameterSelectorProperty>();
            // The condition node repeats the IP1 handler's ConditionEqual comparison with operands
            // 2 and 3 unchanged.
            parCondition1.Parameter = ContentType.AssignBargraph;
            parCondition1.SubProperties[0].CastTo<ComboBoxProperty>().Value = FunctionType.ConditionEqual;
            var parVariableToCompare1 = parCondition1.SubProperties[1].CastTo<FunctionParameterSelectorProperty>();
            parVariableToCompare1.Value = ContentType.CTNT_TI_IP_255_REAL;
            parVariableToCompare1.SubProperties[0].CastTo<IntProperty>().Value = 2;
            var parValue1 = parCondition1.SubProperties[2].CastTo<FunctionParameterSelectorProperty>();
            parValue1.Value = ContentType.CTNT_TI_IP_255_REAL;
            parValue1.SubProperties[0].CastTo<IntProperty>().Value = 3;
            var keyUpBargraphDirection = keyUpAssignProgressiveBargraph.SubProperties[2].CastTo<FunctionParameterSelectorProperty>();
            keyUpBargraphDirection.Value = ContentType.Constant;
            // Constant 1 for the IP2 handler.
            keyUpBargraphDirection.SubProperties[0].CastTo<IntProperty>().Value = 1;

            // Second of the four field handlers added to _events.
            _events.Add(keyUp);

            // Key Down (IP3)
            var keyLeft = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KeyDown };
            // Third field handler, again on KeyDown and built with the same slot layout; only the
            // variable name and the final constant change.
            keyLeft.SubProperties[0].CastTo<ActionSelectorProperty>().TypeAction = ActionType.Action;
            var keyLeftIncrementValue = keyLeft.SubProperties[0].CastTo<ActionSelectorProperty>().Action[0].CastTo<ComboBoxProperty>();
            keyLeftIncrementValue.Value = FunctionType.Increment;
            var keyLeftVariableName = keyLeft.SubProperties[0].CastTo<ActionSelectorProperty>().Action[1].CastTo<FunctionParameterSelectorProperty>();
            keyLeftVariableName.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            // Third field name, matching the text stored in zone2_part5.
            keyLeftVariableName.SubProperties[0].CastTo<TextProperty>().Value = "IP3";

            var keyLeftAssignProgressiveBargraph = keyLeft.SubProperties[0].CastTo<ActionSelectorProperty>().Action[2].CastTo<FunctionParameterSelectorProperty>();
            keyLeftAssignProgressiveBargraph.Parameter = ContentType.AssignBargraph;
            var keyLeftProgressiveBargraph = keyLeftAssignProgressiveBargraph.SubProperties[0].CastTo<ComboBoxProperty>();
            keyLeftProgressiveBargraph.Value = FunctionType.ProgressiveBargraph;
            var parCondition2 = keyLeftAssignProgressiveBargraph.SubProperties[1].CastTo<FunctionParameterSelectorProperty>();
            // The condition is again ConditionEqual over the integers 2 and 3.
            parCondition2.Parameter = ContentType.AssignBargraph;
            parCondition2.SubProperties[0].CastTo<ComboBoxProperty>().Value = FunctionType.ConditionEqual;
            var parVariableToCompare2 = parCondition2.SubProperties[1].CastTo<FunctionParameterSelectorProperty>();
            parVariableToCompare2.Value = ContentType.CTNT_TI_IP_255_REAL;
            parVariableToCompare2.SubProperties[0].CastTo<IntProperty>().Value = 2;
            var parValue2 = parCondition2.SubProperties[2].CastTo<FunctionParameterSelectorProperty>();
            parValue2.Value = ContentType.CTNT_TI_IP_255_REAL;
            parValue2.SubProperties[0].CastTo<IntProperty>().Value = 3;
            var keyLeftBargraphDirection = keyLeftAssignProgressiveBargraph.SubProperties[2].CastTo<FunctionParameterSelectorProperty>();
            keyLeftBargraphDirection.Value = ContentType.Constant;
            // Constant 2 for the IP3 handler.
            keyLeftBargraphDirection.SubProperties[0].CastTo<IntProperty>().Value = 2;

            // Third field handler added to _events.
            _events.Add(keyLeft);

            // Key Down (IP4)
            var keyRight = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KeyDown };
            // Fourth field handler, with the same slot layout and KeyDown event as the three
            // before it.
            keyRight.SubProperties[0].CastTo<ActionSelectorProperty>().TypeAction = ActionType.Action;
            var keyRightIncrementValue = keyRight.SubProperties[0].CastTo<ActionSelectorProperty>().Action[0].CastTo<ComboBoxProperty>();
            keyRightIncrementValue.Value = FunctionType.Increment;
            var keyRightVariableName = keyRight.SubProperties[0].CastTo<ActionSelectorProperty>().Action[1].CastTo<FunctionParameterSelectorProperty>();
            keyRightVariableName.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            // Fourth field name, matching the text stored in zone2_part7.
            keyRightVariableName.SubProperties[0].CastTo<TextProperty>().Value = "IP4";

            var keyRightAssignProgressiveBargraph = keyRight.SubProperties[0].CastTo<ActionSelectorProperty>().Action[2].CastTo<FunctionParameterSelectorProperty>();
            keyRightAssignProgressiveBargraph.Parameter = ContentType.AssignBargraph;
            var keyRightProgressiveBargraph = keyRightAssignProgressiveBargraph.SubProperties[0].CastTo<ComboBoxProperty>();
            keyRightProgressiveBargraph.Value = FunctionType.ProgressiveBargraph;
            var parCondition3 = keyRightAssignProgressiveBargraph.SubProperties[1].CastTo<FunctionParameterSelectorProperty>();
            // The condition is unchanged from the other field handlers: ConditionEqual with
            // operands 2 and 3.
            parCondition3.Parameter = ContentType.AssignBargraph;
            parCondition3.SubProperties[0].CastTo<ComboBoxProperty>().Value = FunctionType.ConditionEqual;
            var parVariableToCompare3 = parCondition3.SubProperties[1].CastTo<FunctionParameterSelectorProperty>();
            parVariableToCompare3.Value = ContentType.CTNT_TI_IP_255_REAL;
            parVariableToCompare3.SubProperties[0].CastTo<IntProperty>().Value = 2;
            var parValue3 = parCondition3.SubProperties[2].CastTo<FunctionParameterSelectorProperty>();
            parValue3.Value = ContentType.CTNT_TI_IP_255_REAL;
            parValue3.SubProperties[0].CastTo<IntProperty>().Value = 3;
            var keyRightBargraphDirection =
                keyRightAssignProgressiveBargraph.SubProperties[2].CastTo<FunctionParameterSelectorProperty>();
            keyRightBargraphDirection.Value = ContentType.Constant;
            // Constant 3 for the IP4 handler, ending the sequence 0, 1, 2, 3 across the four field
            // handlers.
            keyRightBargraphDirection.SubProperties[0].CastTo<IntProperty>().Value = 3;

            // Fourth field handler added to _events.
            _events.Add(keyRight);

            // Key Enter
            var keyEnter = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KeyEnter };
            // Enter runs ConfigurationWrite with four parameters: an AssignBargraph node selecting
            // LocalParameterWrite in slot 1, then the constants 1, 0 and 255 in slots 2 to 4.
            keyEnter.SubProperties[0].CastTo<ActionSelectorProperty>().TypeAction = ActionType.Action;
            var keyEnterRWA = keyEnter.SubProperties[0].CastTo<ActionSelectorProperty>().Action[0].CastTo<ComboBoxProperty>();
            keyEnterRWA.Value = FunctionType.ConfigurationWrite;
            var keyEnterIPSavingID = keyEnter.SubProperties[0].CastTo<ActionSelectorProperty>().Action[1].CastTo<FunctionParameterSelectorProperty>();
            // Here the AssignBargraph parameter carries a function choice in its first
            // sub-property, not a value, as in the nested bargraph nodes above.
            keyEnterIPSavingID.Parameter = ContentType.AssignBargraph;
            keyEnterIPSavingID.SubProperties[0].CastTo<ComboBoxProperty>().Value = FunctionType.LocalParameterWrite;
            var keyEnterVariableName1 = keyEnter.SubProperties[0].CastTo<ActionSelectorProperty>().Action[2].CastTo<FunctionParameterSelectorProperty>();
            keyEnterVariableName1.Parameter = ContentType.Constant;
            // First of three Constant parameters; each one stores its integer in an IntProperty.
            keyEnterVariableName1.SubProperties[0].CastTo<IntProperty>().Value = 1;
            var keyEnterVariableName2 = keyEnter.SubProperties[0].CastTo<ActionSelectorProperty>().Action[3].CastTo<FunctionParameterSelectorProperty>();
            keyEnterVariableName2.Parameter = ContentType.Constant;
            keyEnterVariableName2.SubProperties[0].CastTo<IntProperty>().Value = 0;
            var keyEnterVariableName3 = keyEnter.SubProperties[0].CastTo<ActionSelectorProperty>().Action[4].CastTo<FunctionParameterSelectorProperty>();
            keyEnterVariableName3.Parameter = ContentType.Constant;
            keyEnterVariableName3.SubProperties[0].CastTo<IntProperty>().Value = 255;

            // Enter handler added after the four field handlers.
            _events.Add(keyEnter);

            // Key Escape
            var keyEscape = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KeyEscape };
            // Escape is built exactly as Enter except that slot 0 selects ConfigurationRead
            // instead of ConfigurationWrite; the LocalParameterWrite node and the constants 1, 0
            // and 255 are the same.
            keyEscape.SubProperties[0].CastTo<ActionSelectorProperty>().TypeAction = ActionType.Action;
            var keyEscapeRWA = keyEscape.SubProperties[0].CastTo<ActionSelectorProperty>().Action[0].CastTo<ComboBoxProperty>();
            keyEscapeRWA.Value = FunctionType.ConfigurationRead;
            var keyEscapeIPSavingID = keyEscape.SubProperties[0].CastTo<ActionSelectorProperty>().Action[1].CastTo<FunctionParameterSelectorProperty>();
            keyEscapeIPSavingID.Parameter = ContentType.AssignBargraph;
            // Same LocalParameterWrite choice as in the Enter handler.
            keyEscapeIPSavingID.SubProperties[0].CastTo<ComboBoxProperty>().Value = FunctionType.LocalParameterWrite;
            var keyEscapeVariableName1 = keyEscape.SubProperties[0].CastTo<ActionSelectorProperty>().Action[2].CastTo<FunctionParameterSelectorProperty>();
            keyEscapeVariableName1.Parameter = ContentType.Constant;
            keyEscapeVariableName1.SubProperties[0].CastTo<IntProperty>().Value = 1;
            var keyEscapeVariableName2 = keyEscape.SubProperties[0].CastTo<ActionSelectorProperty>().Action[3].CastTo<FunctionParameterSelectorProperty>();
            keyEscapeVariableName2.Parameter = ContentType.Constant;
            keyEscapeVariableName2.SubProperties[0].CastTo<IntProperty>().Value = 0;
            var keyEscapeVariableName3 = keyEscape.SubProperties[0].CastTo<ActionSelectorProperty>().Action[4].CastTo<FunctionParameterSelectorProperty>();
            keyEscapeVariableName3.Parameter = ContentType.Constant;
            // Last constant 255, identical to slot 4 of the Enter handler.
            keyEscapeVariableName3.SubProperties[0].CastTo<IntProperty>().Value = 255;

            // Escape handler added to _events.
            _events.Add(keyEscape);

            // Key Function 1
            var keyFunction1 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KeyF1 };
            // F1 assigns label values through five parameters in slots 1 to 5, one more than the
            // Enter and Escape handlers use.
            keyFunction1.SubProperties[0].CastTo<ActionSelectorProperty>().TypeAction = ActionType.Action;
            var keyFunction1HeaderAssign = keyFunction1.SubProperties[0].CastTo<ActionSelectorProperty>().Action[0].CastTo<ComboBoxProperty>();
            keyFunction1HeaderAssign.Value = FunctionType.AssignLabelValue;
            var keyFunction1VariableHeaderAssign1 = keyFunction1.SubProperties[0].CastTo<ActionSelectorProperty>().Action[1].CastTo<FunctionParameterSelectorProperty>();
            // Slot 1 is a CTNT_TI_IP_255_REAL parameter holding the integer 3, the same type and
            // value as the second operand in the field handlers' conditions.
            keyFunction1VariableHeaderAssign1.Parameter = ContentType.CTNT_TI_IP_255_REAL;
            keyFunction1VariableHeaderAssign1.SubProperties[0].CastTo<IntProperty>().Value = 3;
            var keyFunction1VariableHeaderAssign2 = keyFunction1.SubProperties[0].CastTo<ActionSelectorProperty>().Action[2].CastTo<FunctionParameterSelectorProperty>();
            keyFunction1VariableHeaderAssign2.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            // Slots 2 to 5 name the four field variables in screen order, IP1 to IP4.
            keyFunction1VariableHeaderAssign2.SubProperties[0].CastTo<TextProperty>().Value = "IP1";
            var keyFunction1VariableHeaderAssign3 = keyFunction1.SubProperties[0].CastTo<ActionSelectorProperty>().Action[3].CastTo<FunctionParameterSelectorProperty>();
            keyFunction1VariableHeaderAssign3.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            keyFunction1VariableHeaderAssign3.SubProperties[0].CastTo<TextProperty>().Value = "IP2";
            var keyFunction1VariableHeaderAssign4 = keyFunction1.SubProperties[0].CastTo<ActionSelectorProperty>().Action[4].CastTo<FunctionParameterSelectorProperty>();
            keyFunction1VariableHeaderAssign4.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            keyFunction1VariableHeaderAssign4.SubProperties[0].CastTo<TextProperty>().Value = "IP3";
            var keyFunction1VariableHeaderAssign5 = keyFunction1.SubProperties[0].CastTo<ActionSelectorProperty>().Action[5].CastTo<FunctionParameterSelectorProperty>();
            keyFunction1VariableHeaderAssign5.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            keyFunction1VariableHeaderAssign5.SubProperties[0].CastTo<TextProperty>().Value = "IP4";

            // First of two KeyF1 entries in _events.
            _events.Add(keyFunction1);

            // Second KeyF1 entry, built by passing a KP_Action that carries its own Event and a
            // KP_Navigation with Previous history, instead of filling Action slots; both F1
            // entries stay in _events.
            _events.Add(new EventSelectorProperty(new KP_Action
            {
                Event = EventType.KeyF1,
                DoAction = new KP_Navigation
                {
                    History = NavigationHistoryType.Previous
                }
            }, true));

            // Key Function 4
            var showPage2 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KeyF4 };
            // F4 builds the same AssignLabelValue action as F1, with the same five parameters, and
            // is followed by its own Previous navigation entry.
            showPage2.SubProperties[0].CastTo<ActionSelectorProperty>().TypeAction = ActionType.Action;
            var showPageId = showPage2.SubProperties[0].CastTo<ActionSelectorProperty>().Action[0].CastTo<ComboBoxProperty>();
            showPageId.Value = FunctionType.AssignLabelValue;
            var showPageIdParameter = showPage2.SubProperties[0].CastTo<ActionSelectorProperty>().Action[1].CastTo<FunctionParameterSelectorProperty>();
            showPageIdParameter.Parameter = ContentType.CTNT_TI_IP_255_REAL;
            // Same integer 3 as F1's first parameter.
            showPageIdParameter.SubProperties[0].CastTo<IntProperty>().Value = 3;
            var showPageIdParameter2 = showPage2.SubProperties[0].CastTo<ActionSelectorProperty>().Action[2].CastTo<FunctionParameterSelectorProperty>();
            showPageIdParameter2.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            // Field names again follow screen order, IP1 to IP4, in slots 2 to 5.
            showPageIdParameter2.SubProperties[0].CastTo<TextProperty>().Value = "IP1";
            var showPageIdParameter3 = showPage2.SubProperties[0].CastTo<ActionSelectorProperty>().Action[3].CastTo<FunctionParameterSelectorProperty>();
            showPageIdParameter3.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            showPageIdParameter3.SubProperties[0].CastTo<TextProperty>().Value = "IP2";
            var showPageIdParameter4 = showPage2.SubProperties[0].CastTo<ActionSelectorProperty>().Action[4].CastTo<FunctionParameterSelectorProperty>();
            showPageIdParameter4.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            showPageIdParameter4.SubProperties[0].CastTo<TextProperty>().Value = "IP3";
            var showPageIdParameter5 = showPage2.SubProperties[0].CastTo<ActionSelectorProperty>().Action[5].CastTo<FunctionParameterSelectorProperty>();
            showPageIdParameter5.Parameter = ContentType.CTNT_TI_TEXT_REAL;
            showPageIdParameter5.SubProperties[0].CastTo<TextProperty>().Value = "IP4";

            // First of two KeyF4 entries in _events.
            _events.Add(showPage2);

            // Second KeyF4 entry, built like the second F1 entry, with a KP_Navigation set to
            // Previous history.
            _events.Add(new EventSelectorProperty(new KP_Action
            {
                Event = EventType.KeyF4,
                DoAction = new KP_Navigation
                {
                    History = NavigationHistoryType.Previous
                }
            }, true));

            // Cancel
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.KeyPageEscape })
            {
                // Cancel uses the constructor overload that takes a list of events, and sets
                // Action directly to a navigation with an empty target name, Previous history and
                // an empty data-object array.
                Event = EventType.KeyPageEscape,
                Action = new NavigationViewModel(string.Empty, NavigationHistoryType.Previous, new DisplayDataObjectViewModel[0])
            });

            // Validate
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.KeyDown })
            {
                // Built with the same overload on KeyDown and set directly to InvokeRtEdit with an
                // empty parameter array; it is one more KeyDown entry, added after the four field
                // handlers.
                Event = EventType.KeyDown,
                Action = new FunctionViewModel(FunctionType.InvokeRtEdit, new DisplayDataObjectViewModel[0])
            });
        }
        #endregion

        #region Methods
        /// <summary>
        /// Convert <see cref="EditIPPage"/> to <see cref="DisplayPage"/>
        /// </summary>
        /// <returns>DisplayPage converted</returns>
        public override DisplayPage ConvertToPage()
        {
            // Returns the instance itself rather than building a new page, so the layout and
            // events set in the constructor go with it.
            return this;
        }

        /// <summary>
        /// Load from general page
        /// </summary>
        /// <param name="page">page to load</param>
        /// <returns>page converted</returns>
        public static EditIPPage LoadFromPage(DisplayPage page)
        {
            // Builds a new instance through the constructor, so the result carries the layout and
            // events defined there.
            return new EditIPPage();
        }
        #endregion
    }
}
