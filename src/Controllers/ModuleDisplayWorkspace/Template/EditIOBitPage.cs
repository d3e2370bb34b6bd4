/*
 * Builds a fixed display-page template for editing one I/O bit, all in the constructor: a
 * page-parameter box, a bit box bound to the temporary variable "BitVal", and a list of event
 * handlers. On initialisation the page reads an I/O value into "BitVal" using page parameter 1.
 * Apply, Force, Force-off and Unforce write or unforce that value, and a second handler for the
 * same event then closes the page and goes to the top page. Cancel only navigates. Conversion
 * returns the object itself, and loading from a saved page always yields a new default instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;

using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
using EventType = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.EventType;
using FunctionType = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.FunctionType;
using KP_Action = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Action;
using KP_Navigation = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation;
using NavigationHistoryType = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType;
using ScreenDefinition = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.ScreenDefinition;
using PResources = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library;
using FontSize = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum.FontSize;
using IOType = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.IOType;
using AlignmentType = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum.AlignmentType;
using ContentType = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.ContentType;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// A template whose content is fully decided by its constructor; no state is taken from
    /// outside.
    /// </summary>
    public class EditIOBitPage : EmptyTemplate
    {
        /// <summary>
        /// Events are appended to the inherited _events collection in a set order, so handlers for
        /// the same event sit in the order they are added here.
        /// </summary>
        public EditIOBitPage()
            : base(JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.TemplateType.Edit_IO_Bit)
        {
            // Marks the page as belonging to the setup application and as not editable.
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;

            // Title
            PageName = SetupAppPageName;

            // Header
            _header.IsLabel = true;
            // The header shows a text label rather than a variable.
            _header.Title = PResources.EditIoBit;

            // Footer
            _footer.LabelR1 = PResources.Apply;
            // The four right-hand footer labels are Apply (R1), Force (R2), Unforce (R3) and
            // Cancel (R4).
            _footer.LabelR2 = PResources.Force;
            _footer.LabelR3 = PResources.Unforce;
            _footer.LabelR4 = PResources.Cancel;

            // PageParameter
            ContentBoxViewModel NamePageParameterE = new ContentBoxViewModel() { Top = 30, Left = 0, Width = 240, Height = 30, Alignment = AlignmentType.Center, FontSize = FontSize.Big, IsSelectable = false, IsSelectableInEditor = false };
            // Set before the cast on the next line, which expects DataObject to already be a
            // PageParameterViewModel; the direct cast would throw on another type. The box's
            // parameter value is 2, while the event functions below use page parameter 1.
            NamePageParameterE.TypeContent = ContentType.Page_param;
            (((PageParameterViewModel)NamePageParameterE.DataObject)[0] as IntProperty).Value = 2;
            // The full-width box (0..240 wide) sits at Top 30, above the bit box at Top 90.
            AddElement(NamePageParameterE);
            
            // BitBox
            BitBoxViewModel BitVal = new BitBoxViewModel() { Top = 90, Left = 70, Width = 100, Height = 40, FontSize = FontSize.Big, IsLabel = true, TextOFF = PResources.Off, TextON = PResources.On, Variable = new TemporaryVariableViewModel("BitVal") };
            // The variable name "BitVal" is repeated as a plain string in every function parameter
            // below, so all copies must match exactly.
            AddElement(BitVal);

            // Events
            EventSelectorProperty eventInitialisationEvent = new EventSelectorProperty(new KP_Action(), true);
            // Action slot 0 holds the function, and slots 1 and 2 hold its two parameters.
            eventInitialisationEvent.Event = EventType.InitialisationEvent;
            (eventInitialisationEvent.SubProperties[0] as ActionSelectorProperty).TypeAction = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.ActionType.Function;

            // Iolist : mode IO (0->..)
            ((eventInitialisationEvent.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.F_IO_DataValue_Read;
            ((eventInitialisationEvent.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.Intern_Variable;
            (((eventInitialisationEvent.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "BitVal";

            // PageParameter
            ((eventInitialisationEvent.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.Page_param;
            (((eventInitialisationEvent.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
            // The read takes the variable first and the page parameter second, the reverse of the
            // write calls below.
            _events.Add(eventInitialisationEvent);

            // switch on button force
            EventSelectorProperty ForceOn = new EventSelectorProperty(new KP_Action(), true);
            // Writes "BitVal" to the I/O point chosen by page parameter 1 when the bit is forced
            // on.
            ForceOn.Event = EventType.ForceTrueEvent;
            (ForceOn.SubProperties[0] as ActionSelectorProperty).TypeAction = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.ActionType.Function;

            // Iolist : mode IO (0->..)
            ((ForceOn.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.F_IO_DataValue_Write;
            ((ForceOn.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.Page_param;
            (((ForceOn.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;


            ((ForceOn.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.Intern_Variable;
            (((ForceOn.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "BitVal";
            // Added before the navigation handler for the same event, so the write comes first in
            // the collection.
            _events.Add(ForceOn);

            // A separate handler for ForceTrueEvent whose only action is to close this page and
            // return to the top page.
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.ForceTrueEvent,
                DoAction = new KP_Navigation()
                {
                    History = NavigationHistoryType.CloseAndGoOnTopPage
                }
            }, true));

            // apply button
            EventSelectorProperty Apply = new EventSelectorProperty(new KP_Action(), true);
            // Same write as the force-on handler, with page parameter 1 first and "BitVal" second.
            Apply.Event = EventType.ApplyChangeEvent;
            (Apply.SubProperties[0] as ActionSelectorProperty).TypeAction = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.ActionType.Function;

            // Iolist : mode IO (0->..)
            ((Apply.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.F_IO_DataValue_Write;
            ((Apply.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.Page_param;
            (((Apply.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;

            ((Apply.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.Intern_Variable;
            (((Apply.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "BitVal";
            // Added ahead of the matching navigation handler, as for the force-on event.
            _events.Add(Apply);

            // Closes the page after Apply.
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.ApplyChangeEvent,
                DoAction = new KP_Navigation()
                {
                    History = NavigationHistoryType.CloseAndGoOnTopPage
                }
            }, true));

            // switch off button force 
            EventSelectorProperty ForceOff = new EventSelectorProperty(new KP_Action(), true);
            // Builds the action directly as a FunctionViewModel instead of filling the property
            // slots; the parameter order matches the force-on and apply writes.
            ForceOff.Event = EventType.ForceFalseEvent;
            // Parameters: page parameter 1, then the temporary variable "BitVal".
            ForceOff.Action = new FunctionViewModel(FunctionType.F_IO_DataValue_Write, new DisplayDataObjectViewModel[]{
                                                            new PageParameterViewModel(1),
                                                            new TemporaryVariableViewModel("BitVal")});
            // Added before the matching navigation handler.
            _events.Add(ForceOff);

            // Closes the page after the force-off write.
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.ForceFalseEvent,
                DoAction = new KP_Navigation()
                {
                    History = NavigationHistoryType.CloseAndGoOnTopPage
                }
            }, true));

            // unforce button
            EventSelectorProperty Unforce = new EventSelectorProperty(new KP_Action(), true);
            Unforce.Event = EventType.UnforceEvent;
            // Uses the unforce function with the same two parameters as the writes.
            Unforce.Action = new FunctionViewModel(FunctionType.F_IO_DataValue_Unforce, new DisplayDataObjectViewModel[]{
                                                            new PageParameterViewModel(1),
                                                            new TemporaryVariableViewModel("BitVal")});
            // Added before the matching navigation handler.
            _events.Add(Unforce);

            // Closes the page after unforcing.
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.UnforceEvent,
                DoAction = new KP_Navigation()
                {
                    History = NavigationHistoryType.CloseAndGoOnTopPage
                }
            }, true));

            // Cancel has no function action, so it leaves the I/O untouched and only closes the
            // page.
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.CancelChangeEvent,
                DoAction = new KP_Navigation()
                {
                    History = NavigationHistoryType.CloseAndGoOnTopPage
                }
            }, true));
            // toto is the same collection object as _events, so anything added through it ends up
            // in the page's event list.
            ObservableCollection<EventSelectorProperty> toto = _events;
            {
                // The selector here is built from a list that holds only InitialisationEvent, not
                // from a KP_Action.
                var tata = new List<EventType>() { EventType.InitialisationEvent };
                // A second InitialisationEvent handler calling F_DOCk_Compute_Duty with no
                // parameters; it is added last, after the read handler for the same event.
                toto.Add(new EventSelectorProperty(tata)
                {
                    Event = EventType.InitialisationEvent,
                    Action = new FunctionViewModel(FunctionType.F_DOCk_Compute_Duty)
                });
            }
        }

        /// <summary>
        /// Fixed page name assigned to PageName in the constructor; being static, it is the same
        /// for every instance.
        /// </summary>
        public static String SetupAppPageName
        {
            get { return "D#IOb"; }
        }
        /// <summary>
        /// Needs no conversion because this template is itself a DisplayPage.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            // Returns the live instance, not a copy, so later changes to this object show up in
            // the returned page.
            return this;
        }

        /// <summary>
        /// The page argument is not read; any data stored in it is dropped.
        /// </summary>
        public static EditIOBitPage LoadFromPage(DisplayPage page)
        {
            // Always rebuilds the default layout and events from the constructor.
            return new EditIOBitPage();
        }
    }
}
