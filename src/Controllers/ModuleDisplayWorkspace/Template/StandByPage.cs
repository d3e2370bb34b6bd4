/*
 * Builds a fixed, read-only setup-application page that shows the temporary variable "standby"
 * next to a "min" label and attaches the events that load, convert and save that value. The
 * constructor sets the header and footer, picks one of two layouts from the current functional
 * level, and then appends event properties to _events in a set order. Every function event names
 * the same variable "standby", so the displayed value and the saved value refer to one variable.
 * ConvertToPage hands back the instance itself.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Tools;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using DBEntitiesScreenDefinitionEnum = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using DoSupports = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports;
using PropHelper = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using SharedResources = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display;
using Trans = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject.TemporaryVariableViewModel;
using VMD = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject.DisplayDataObjectViewModel;
using VMF = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject.FunctionViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template {
    /// <summary>
    /// StandBy page page.
    /// </summary>
    public class StandByPage : EmptyTemplate {
        #region Properties

        /// <summary>
        /// Assigned to PageName in the constructor; because it is static, the name can be read
        /// without creating a page.
        /// </summary>
        public static string SetupAppPageName { get { return "D#StdBy"; } }

        #endregion // Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StandByPage"/> class.
        /// </summary>
        public StandByPage()
            : base(TemplateType.STDBY) {
            // Footer slot R4 gets the Back label and slot R1 gets the Apply label further down, so
            // the page has both a back button and an apply button.
            _footer.LabelR4 = SharedResources.Label.Library.Back;
            ApplicationOwner = Enum.ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;
            PageName = SetupAppPageName;
            _header.IsLabel = true;
            _header.Title = SharedResources.Label.Library.StandBySettingsTitle;
            _footer.LabelR1 = SharedResources.Label.Library.Apply;
            // Choice of layout: with display step 3 supported, both boxes sit at Top 30 in a
            // medium font, and the unit label starts at Left 130 = 75 + 55, directly after the
            // value box. Otherwise they sit at Top 60 in a large font, with the label at Left 120
            // = 10 + 110.
            if (DoSupports.SupportsDisplayStep3(DisplayHelper.CurrentFunctionalLevel)) {
                // Non-selectable value box bound to the temporary variable "standby"; the string
                // parameters of the events below use the same name.
                AddElement(new ContentBoxViewModel() {
                    Top = 30, Left = 75, Width = 55, Height = 60, Alignment = DBEntitiesScreenDefinitionEnum.AlignmentType.CENTER,
                    FontSize = DBEntitiesScreenDefinitionEnum.FontSize.MEDIUM, IsSelectable = false, DataObject = new Trans("standby") });
                AddElement(new TextBoxViewModel() {
                    Top = 30, Left = 130, Width = 55, Height = 60, Alignment = DBEntitiesScreenDefinitionEnum.AlignmentType.LEFT,
                    FontSize = DBEntitiesScreenDefinitionEnum.FontSize.MEDIUM, IsSelectable = false, Text = "min"});
            } else {
                // Same binding as the other branch, only wider and larger.
                AddElement(new ContentBoxViewModel() {
                    Top = 60, Left = 10, Width = 110, Height = 60, Alignment = DBEntitiesScreenDefinitionEnum.AlignmentType.CENTER,
                    FontSize = DBEntitiesScreenDefinitionEnum.FontSize.LARGE, IsSelectable = false, DataObject = new Trans("standby") });
                AddElement(new TextBoxViewModel() {
                    Top = 60, Left = 120, Width = 110, Height = 60, Alignment = DBEntitiesScreenDefinitionEnum.AlignmentType.LEFT,
                    FontSize = DBEntitiesScreenDefinitionEnum.FontSize.LARGE, IsSelectable = false, Text = "min"});
            }
            #region Event
            {
                // The save runs on APPLY. This makes the value persist only when Apply is pressed,
                // not when the operator leaves the page.
                PropHelper.EventSelectorProperty saveEvent = new PropHelper.EventSelectorProperty(new KP_Action(), true);
                // The casts below rely on the property layout from EventSelectorProperty:
                // SubProperties[0] is the action selector, Action[0] is the function combo, and
                // later Action entries are parameter selectors. An `as` cast that does not match
                // yields null and the next member access throws.
                saveEvent.Event = EventType.APPLY;
                PropHelper.ActionSelectorProperty saveAction = saveEvent.SubProperties[0] as PropHelper.ActionSelectorProperty;
                saveAction.TypeAction = ActionType.FUNCTION;
                (saveAction.Action[0] as PropHelper.ComboBoxProperty).Value = FunctionType.SAVECONS;
                PropHelper.FunctionParameterSelectorProperty saveName = saveAction.Action[1] as PropHelper.FunctionParameterSelectorProperty;
                saveName.Parameter = ContentType.STRING;
                (saveName.SubProperties[0] as PropHelper.TextProperty).Value = "standby";
                // The third action slot is an enum parameter whose value is the SBY_SaveTimeout
                // function type.
                PropHelper.FunctionParameterSelectorProperty saveKind = saveAction.Action[2] as PropHelper.FunctionParameterSelectorProperty;
                saveKind.Parameter = ContentType.ENUM;
                (saveKind.SubProperties[0] as PropHelper.ComboBoxProperty).Value = FunctionType.SBY_SaveTimeout;
                _events.Add(saveEvent);
            }

            {
                // Parallel arrays paired by index: WRITE calls CSCONVTOUDINT and CONTRAST calls
                // CSCONVTODINT. The loop runs over stepEvents.Length, so stepFunctions must be at
                // least as long.
                EventType[] stepEvents = { EventType.WRITE, EventType.CONTRAST };
                FunctionType[] stepFunctions = { FunctionType.CSCONVTOUDINT, FunctionType.CSCONVTODINT };
                int[] stepValues = { 1, 0, 10 };
                for (int step = 0; step < stepEvents.Length; step++) {
                    PropHelper.EventSelectorProperty stepEvent = new PropHelper.EventSelectorProperty(new KP_Action(), true);
                    stepEvent.Event = stepEvents[step];
                    PropHelper.ActionSelectorProperty stepAction = stepEvent.SubProperties[0] as PropHelper.ActionSelectorProperty;
                    stepAction.TypeAction = ActionType.FUNCTION;
                    (stepAction.Action[0] as PropHelper.ComboBoxProperty).Value = stepFunctions[step];
                    PropHelper.FunctionParameterSelectorProperty stepName = stepAction.Action[1] as PropHelper.FunctionParameterSelectorProperty;
                    stepName.Parameter = ContentType.STRING;
                    (stepName.SubProperties[0] as PropHelper.TextProperty).Value = "standby";
                    // Both conversion events get the same three integers in Action[2], Action[3]
                    // and Action[4]: index 0 puts 1 in Action[2], index 1 puts 0 in Action[3],
                    // index 2 puts 10 in Action[4]. The action list therefore needs at least five
                    // entries.
                    for (int index = 0; index < stepValues.Length; index++) {
                        PropHelper.FunctionParameterSelectorProperty stepValue = stepAction.Action[index + 2] as PropHelper.FunctionParameterSelectorProperty;
                        stepValue.Parameter = ContentType.INT;
                        (stepValue.SubProperties[0] as PropHelper.IntProperty).Value = stepValues[index];
                    }
                    _events.Add(stepEvent);
                }
            }

            {
                // STARTUP and ONINIT each receive three properties in this order: SBY_LoadTimeout
                // on "standby", SBY_GetTimeout with no data objects, and a navigation step that
                // deletes all history. That makes six properties from this loop.
                EventType[] loadEvents = { EventType.STARTUP, EventType.ONINIT };
                foreach (EventType loadEvent in loadEvents) {
                    PropHelper.EventSelectorProperty event_property = new PropHelper.EventSelectorProperty(new KP_Action(), true);
                    event_property.Event = loadEvent;
                    PropHelper.ActionSelectorProperty loadAction = event_property.SubProperties[0] as PropHelper.ActionSelectorProperty;
                    loadAction.TypeAction = ActionType.FUNCTION;
                    (loadAction.Action[0] as PropHelper.ComboBoxProperty).Value = FunctionType.SBY_LoadTimeout;
                    PropHelper.FunctionParameterSelectorProperty loadName = loadAction.Action[1] as PropHelper.FunctionParameterSelectorProperty;
                    loadName.Parameter = ContentType.STRING;
                    (loadName.SubProperties[0] as PropHelper.TextProperty).Value = "standby";
                    _events.Add(event_property);

                    // This overload is built from a list that holds only the current event, unlike
                    // the KP_Action overloads used elsewhere.
                    List<EventType> events = new List<EventType>();
                    events.Add(loadEvent);
                    _events.Add(new PropHelper.EventSelectorProperty(events) { Event = loadEvent, Action = new VMF(FunctionType.SBY_GetTimeout, new VMD[] { }) });

                    // Added after the two function calls for the same event, so the load and get
                    // properties come before the history reset in _events.
                    _events.Add(new PropHelper.EventSelectorProperty(new KP_Action() {
                        Event = loadEvent,
                        DoAction = new KP_Navigation() { History = NavigationHistoryType.DELETE_ALL }
                    }, true));
                }
            }

            // Apply also clears the navigation history. Saving is done by the APPLY handler
            // above.
            _events.Add(new PropHelper.EventSelectorProperty(new KP_Action() {
                Event = EventType.APPLY,
                DoAction = new KP_Navigation() { History = NavigationHistoryType.DELETE_ALL }
            }, true));
            #endregion
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Convert to DisplayPage.
        /// </summary>
        /// <returns></returns>
        public override DisplayPage ConvertToPage() {
            // The template already is the page, so no conversion or copy is made. Changes to the
            // returned page are therefore changes to this template.
            return this;
        }

        #endregion // Methods
    }
}
