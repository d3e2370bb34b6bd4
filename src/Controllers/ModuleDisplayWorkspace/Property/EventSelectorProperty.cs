/*
 * Models one event of a display item as a combo-box property whose value is an EventType and
 * which, for most events, owns a single ActionSelectorProperty sub-property describing what to do.
 * Changing the event adds or removes that sub-property in OnPropertyChanged. SaveToModel turns the
 * pair back into a KP_Action only when both an event and a real action are chosen. The six
 * hardware key events (F1, F2, R1 to R4) map to their own application owner types for validation,
 * and IsButtonEvent matches them to a ButtonId.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    public class EventSelectorProperty : ComboBoxProperty
    {
        #region private constructor

        /// <summary>
        /// Starts with EventNone selected and adds no available items.
        /// </summary>
        private EventSelectorProperty()
            : base("Event", EventType.EventNone)
        {
        }

        #endregion

        #region public constructor

        /// <summary>
        /// Each event is listed under the key "Event_" plus its enum name, so Event_R1 becomes
        /// "Event_Event_R1", and the first one is selected; an empty list adds nothing and leaves
        /// Value as the base constructor set it.
        /// </summary>
        public EventSelectorProperty(List<EventType> listEvents)
            : base("Event")
        {
            foreach (EventType eventType in listEvents)
            {
                AddAvailableItem("Event_" + eventType, eventType);
            }
            if (listEvents.Count > 0)
                Value = listEvents[0];
        }

        public EventSelectorProperty(KP_Action kpAction, bool disposable = true)
            : base("Event", kpAction.Event)
        {
            // When the model action carries a DoAction, the sub-properties are replaced by one
            // ActionSelectorProperty built from it, with this property as its validator parent;
            // otherwise no selector is created here.
            if (kpAction != null && kpAction.DoAction != null)
            {
                ClearSubProperties();
                ActionSelector = new ActionSelectorProperty(kpAction.DoAction);
                ActionSelector.SetValidatorOwner(Page, this);
                AddSubProperty(ActionSelector);
            }
        }

        /// <summary>
        /// When the source has a selector, the copy gets its own ActionSelectorProperty built from
        /// it, so the two do not share one.
        /// </summary>
        public EventSelectorProperty(EventSelectorProperty eventSelector)
            : base(eventSelector)
        {
            // Drops any sub-properties the base copy may have brought along, so SubProperties ends
            // with at most the new selector, the single-entry shape SaveToModel expects.
            ClearSubProperties();
            ActionSelector = eventSelector.ActionSelector == null ? null : new ActionSelectorProperty(eventSelector.ActionSelector);
            if (ActionSelector != null)
                AddSubProperty(ActionSelector);
        }

        #endregion

        #region public properties

        public EventType Event
        {
            // Casts the combo-box Value, so it relies on Value holding an EventType.
            get { return (EventType)Value; }
            set { Value = value; }
        }

        /// <summary>
        /// Set by the constructors and by OnPropertyChanged; null whenever the current event takes
        /// no action.
        /// </summary>
        public ActionSelectorProperty ActionSelector { get; private set; }

        public ActionBaseViewModel Action
        {
            // Without a selector the getter yields null and the setter does nothing.
            get { return ActionSelector == null ? null : ActionSelector.Action; }
            set { if (ActionSelector != null) ActionSelector.Action = value; }
        }

        public string TypeOfEvent
        {
            // Empty string when no selector exists, otherwise the name of the selector's action
            // type.
            get { return this != null && ActionSelector != null ? ActionSelector.TypeAction.ToString() : ""; }
        }

        public int EventPosition { get; set; }

        #endregion

        #region public static methods

        static public EventSelectorProperty LoadFromModel(KP_Action kpAction)
        {
            return null;
        }

        /// <summary>
        /// Only the six hardware key events get their own owner type; every other event, such as
        /// Event_Start or onClick, falls back to Items.
        /// </summary>
        static public ApplicationOwnerType GetApplicationOwnerTypeFromEventType(EventType eventType)
        {
            switch (eventType)
            {
                case EventType.Event_F1:
                    return ApplicationOwnerType.F1Events;

                case EventType.Event_F2:
                    return ApplicationOwnerType.F2Events;

                case EventType.Event_R1:
                    return ApplicationOwnerType.R1Events;

                case EventType.Event_R2:
                    return ApplicationOwnerType.R2Events;

                case EventType.Event_R3:
                    return ApplicationOwnerType.R3Events;

                case EventType.Event_R4:
                    return ApplicationOwnerType.R4Events;

                default:
                    return ApplicationOwnerType.Items;
            }
        }

        public KP_Action SaveToModel()
        {
            // Returns null unless an event is chosen and SubProperties holds exactly one entry
            // that is an ActionSelectorProperty with a real action type; for example Event_R1 with
            // its selector still on ActionNone yields null, so that pair is not saved.
            if (Event == EventType.EventNone || !HasSubProperties || 1 != SubProperties.Count)
                return null;
            var _action = SubProperties[0] as ActionSelectorProperty;
            if (_action == null)
                return null;
            if (_action.TypeAction == ActionType.ActionNone)
                return null;
            KP_Action ret = new KP_Action();
            ret.Event = Event;
            // The action part of the model is produced by the selector's own SaveToModel.
            ret.DoAction = _action.SaveToModel();
            return ret;
        }

        public void functionChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Forwards an outside change notification through this property's own change event.
            OnPropertyChanged(e);
        }

        public void SetCleanValidatorOwner(DisplayPage page, IDisplayValidator parent)
        {
            // Does nothing without a selector; otherwise the owner type comes from the current
            // Event, so the event should be set before this call for validation to use the right
            // group.
            if (ActionSelector != null)
                ActionSelector.SetCleanValidatorOwner(page, parent, GetApplicationOwnerTypeFromEventType(Event));
        }

        public bool IsButtonEvent(ButtonId buttonId)
        {
            // True only for the six hardware key events when the button matches, e.g. Event_R2
            // with ButtonId.R2; free events such as R1_FreeEvent and all others return false.
            switch (Event)
            {
                case EventType.Event_R1:
                    return buttonId == ButtonId.R1;

                case EventType.Event_R2:
                    return buttonId == ButtonId.R2;

                case EventType.Event_R3:
                    return buttonId == ButtonId.R3;

                case EventType.Event_R4:
                    return buttonId == ButtonId.R4;

                case EventType.Event_F1:
                    return buttonId == ButtonId.F1;

                case EventType.Event_F2:
                    return buttonId == ButtonId.F2;

                default:
                    break;
            }
            return false;
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Empty override: the nested selector gets its validator owner when it is created or
        /// through SetCleanValidatorOwner.
        /// </summary>
        public override void SetValidatorOwner(DisplayPage page, IDisplayValidator parent)
        {
        }

        protected override void OnPropertyChanged()
        {
            // EventNone and any event not listed below drop the action sub-property.
            switch (Event)
            {
                case EventType.EventNone:
                    ClearSubProperties();
                    ActionSelector = null;
                    break;

                case EventType.Event_Display_Release:
                case EventType.Event_Display_Pressure:
                case EventType.Event_R1:
                case EventType.Event_R2:
                case EventType.Event_R3:
                case EventType.Event_R4:
                case EventType.Event_Start:
                case EventType.Event_Stop:
                case EventType.Event_F1:
                case EventType.Event_F2:
                case EventType.Event_IntruderInTheSafetyZone: // Interruption
                case EventType.Event_IntruderOutOfTheSafetyZone:  // Interruption resettable
                case EventType.Event_SafetyEDM:
                case EventType.Event_SafetyFault:
                case EventType.Event_TimerTM3: // Timer
                case EventType.Entry: case EventType.Exit: case EventType.Timer1: case EventType.Timer2: case EventType.OpenPage: case EventType.OpenPopup:
                case EventType.StopKey: case EventType.StopKeyAndReleaseHardware: case EventType.UpKey: case EventType.DownKey: case EventType.UpdateAlarm: case EventType.OnEnter:
                case EventType.R1_FreeEvent: case EventType.R2_FreeEvent: case EventType.R3_FreeEvent: case EventType.R4_FreeEvent:
                case EventType.onPressStart: case EventType.onClick: case EventType.onRelease: case EventType.onRepeat:
                case EventType.onEnterFocus: case EventType.onExitFocus: case EventType.onChangedValue: case EventType.onCrossedValue:
                    // A listed event creates a selector only when no sub-property exists yet, so
                    // switching between two listed events keeps the action already set.
                    if (!HasSubProperties)
                    {
                        ActionSelector = new ActionSelectorProperty();
                        ActionSelector.SetValidatorOwner(Page, this);
                        AddSubProperty(ActionSelector);
                    }
                    break;

                default:
                    ClearSubProperties();
                    ActionSelector = null;
                    break;
            }
            // The base notification runs after the sub-properties match the new event.
            base.OnPropertyChanged();
        }
        #endregion

        #region dispose process
        public override void Dispose()
        {
            // Disposes the action first, then every disposable sub-property, then the selector,
            // before the base cleanup.
            if (Action != null)
            {
                Action.Dispose();
            }

            foreach (var prop in SubProperties)
            {
                if (prop is System.IDisposable)
                    (prop as System.IDisposable).Dispose();
            }

            if (ActionSelector != null)
            {
                ActionSelector.Dispose();
            }

            base.Dispose();
        }
        #endregion
    }
}
