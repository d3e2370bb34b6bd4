/*
 * Builds a fixed, read-only setup-application display page that shows the temporary variable
 * "contras" followed by a percent sign, and wires the key and screen events that act on that
 * variable. All of the work happens in the constructor. It sets the header and footer labels, then
 * picks one of two layouts depending on whether the current functional level supports display step
 * 3, and adds the value box and the "%" box. Last, it appends event entries to _events: F1 reads
 * the contrast into the variable, R4 and CloseS_F2 step it down or up and then pass it to
 * GetProperty_Contrast, and F4 and timeout events navigate away. LoadFromPage ignores its input
 * and returns a freshly built default page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Tools;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class ContrastPage : EmptyTemplate
    {
        #region Fields
        /// <summary>
        /// Assigned to PageName in the constructor; because it is static, other code can compare
        /// against it without building a page.
        /// </summary>
        public static string SetupAppPageName { get { return "D#Contr"; } }
        #endregion Fields

        #region Ctor
        public ContrastPage()
            : base(TemplateType.TableNumeric_8)
        {
            #region HMI
            // The R4 footer slot shows the Back label, while the R4 event entries below decrement
            // "contras" and then pass it to GetProperty_Contrast.
            _footer.LabelR4 = Library.Back;
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true ;
            PageName = SetupAppPageName;
            #endregion HMI

            #region Header
            _header.IsLabel = true;
            _header.Title = Library.ContrastTitle;
            #endregion Header

            #region Footer
            _footer.LabelR1 = Library.Apply;
            #endregion Footer

            #region Adding objects
            ContentBoxViewModel content;
            TextBoxViewModel text;
            // The layout depends on the functional level. With step 3, the value box spans Left 92
            // to 132 (width 40) at Top 30 in medium font, and the "%" box starts exactly at 132
            // and ends at 152. Otherwise the value box spans 30 to 150 at Top 60 in regular font,
            // and "%" runs from 150 to 210. In both layouts the percent sign sits directly against
            // the value.
            if (Supports.SupportsDisplayStep3(DisplayHelper.CurrentFunctionalLevel))
            {
                // Binds the box to the temporary variable "contras". Every event below uses the
                // same literal name, so renaming it in one place alone would make the display and
                // the handlers refer to different variables.
                content = new ContentBoxViewModel()
                {
                    Top = 30,
                    Left = 92,
                    Width = 40,
                    Height = 60,
                    Alignment = AlignmentType.Left,
                    FontSize = FontSize.medium,
                    IsSelectable = false,
                    DataObject = new TemporaryVariableViewModel("contras"),
                };
                text = new TextBoxViewModel()
                {
                    Top = 30,
                    Left = 132,
                    Width = 20,
                    Height = 60,
                    Alignment = AlignmentType.Left,
                    FontSize = FontSize.medium,
                    IsSelectable = false,
                    Text = "%",
                };
            }
            else
            {
                content = new ContentBoxViewModel()
                {
                    Top = 60,
                    Left = 30,
                    Width = 120,
                    Height = 60,
                    Alignment = AlignmentType.Left,
                    FontSize = FontSize.regular,
                    IsSelectable = false,
                    DataObject = new TemporaryVariableViewModel("contras"),
                };
                text = new TextBoxViewModel()
                {
                    Top = 60,
                    Left = 150,
                    Width = 60,
                    Height = 60,
                    Alignment = AlignmentType.Left,
                    FontSize = FontSize.regular,
                    IsSelectable = false,
                    Text = "%",
                };
            }

            // Both boxes are non-selectable, so the page has no focusable field; the shown value
            // changes only through the key events wired below.
            AddElement(content);
            AddElement(text);
            #endregion Adding objects

            #region Events
            // Each KP_Action-based entry is filled through a fixed slot layout. SubProperties[0]
            // is the action selector, Action[0] is the function combo, and Action[1] onward are
            // the function parameters. The "as" casts yield null if a slot holds a different
            // property type, and the next member access would then throw.
            EventSelectorProperty softKeyF1Event = new EventSelectorProperty(new KP_Action(), true);
            softKeyF1Event.Event = EventType.SoftKey_F1;
            ActionSelectorProperty softKeyF1Action = softKeyF1Event.SubProperties[0] as ActionSelectorProperty;
            softKeyF1Action.TypeAction = ActionType.Function;
            (softKeyF1Action.Action[0] as ComboBoxProperty).Value = FunctionType.UpdateContent;
            // The first parameter names the temporary variable to update, which is "contras".
            FunctionParameterSelectorProperty softKeyF1Variable = softKeyF1Action.Action[1] as FunctionParameterSelectorProperty;
            softKeyF1Variable.Parameter = ContentType.TemporaryVariable;
            (softKeyF1Variable.SubProperties[0] as TextProperty).Value = "contras";
            // The second parameter is itself a function, Read_Contrast, so F1 runs UpdateContent
            // on "contras" with that function as its source.
            FunctionParameterSelectorProperty softKeyF1Function = softKeyF1Action.Action[2] as FunctionParameterSelectorProperty;
            softKeyF1Function.Parameter = ContentType.Function;
            (softKeyF1Function.SubProperties[0] as ComboBoxProperty).Value = FunctionType.Read_Contrast;
            _events.Add(softKeyF1Event);

            // R4 runs Decrease_ValueInNumVariable on "contras" with four parameters: the variable,
            // a step of 1, a minimum of 0 and a maximum of 100, which matches the 0–100 percent
            // shown on screen.
            EventSelectorProperty softKeyR4Event = new EventSelectorProperty(new KP_Action(), true);
            softKeyR4Event.Event = EventType.SoftKey_R4;
            ActionSelectorProperty softKeyR4Action = softKeyR4Event.SubProperties[0] as ActionSelectorProperty;
            softKeyR4Action.TypeAction = ActionType.Function;
            (softKeyR4Action.Action[0] as ComboBoxProperty).Value = FunctionType.Decrease_ValueInNumVariable;
            FunctionParameterSelectorProperty softKeyR4Variable = softKeyR4Action.Action[1] as FunctionParameterSelectorProperty;
            softKeyR4Variable.Parameter = ContentType.TemporaryVariable;
            (softKeyR4Variable.SubProperties[0] as TextProperty).Value = "contras";
            FunctionParameterSelectorProperty softKeyR4Step = softKeyR4Action.Action[2] as FunctionParameterSelectorProperty;
            softKeyR4Step.Parameter = ContentType.IntNumber;
            (softKeyR4Step.SubProperties[0] as IntProperty).Value = 1;
            FunctionParameterSelectorProperty softKeyR4Minimum = softKeyR4Action.Action[3] as FunctionParameterSelectorProperty;
            softKeyR4Minimum.Parameter = ContentType.IntNumber;
            (softKeyR4Minimum.SubProperties[0] as IntProperty).Value = 0;
            FunctionParameterSelectorProperty softKeyR4Maximum = softKeyR4Action.Action[4] as FunctionParameterSelectorProperty;
            softKeyR4Maximum.Parameter = ContentType.IntNumber;
            (softKeyR4Maximum.SubProperties[0] as IntProperty).Value = 100;
            _events.Add(softKeyR4Event);

            // A second entry for SoftKey_R4 is appended after the decrement entry. It uses the
            // event-type-list constructor and a FunctionViewModel that calls GetProperty_Contrast
            // with "contras" as its only argument.
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.SoftKey_R4 })
            {
                Event = EventType.SoftKey_R4,
                Action = new FunctionViewModel(FunctionType.GetProperty_Contrast, new DisplayDataObjectViewModel[] { new TemporaryVariableViewModel("contras") }),
            });

            // CloseS_F2 mirrors the R4 entry but uses Increase_ValueInNumVariable with the same
            // variable, step 1 and bounds 0 to 100.
            EventSelectorProperty closeF2Event = new EventSelectorProperty(new KP_Action(), true);
            closeF2Event.Event = EventType.CloseS_F2;
            ActionSelectorProperty closeF2Action = closeF2Event.SubProperties[0] as ActionSelectorProperty;
            closeF2Action.TypeAction = ActionType.Function;
            (closeF2Action.Action[0] as ComboBoxProperty).Value = FunctionType.Increase_ValueInNumVariable;
            FunctionParameterSelectorProperty closeF2Variable = closeF2Action.Action[1] as FunctionParameterSelectorProperty;
            closeF2Variable.Parameter = ContentType.TemporaryVariable;
            (closeF2Variable.SubProperties[0] as TextProperty).Value = "contras";
            FunctionParameterSelectorProperty closeF2Step = closeF2Action.Action[2] as FunctionParameterSelectorProperty;
            closeF2Step.Parameter = ContentType.IntNumber;
            (closeF2Step.SubProperties[0] as IntProperty).Value = 1;
            FunctionParameterSelectorProperty closeF2Minimum = closeF2Action.Action[3] as FunctionParameterSelectorProperty;
            closeF2Minimum.Parameter = ContentType.IntNumber;
            (closeF2Minimum.SubProperties[0] as IntProperty).Value = 0;
            FunctionParameterSelectorProperty closeF2Maximum = closeF2Action.Action[4] as FunctionParameterSelectorProperty;
            closeF2Maximum.Parameter = ContentType.IntNumber;
            (closeF2Maximum.SubProperties[0] as IntProperty).Value = 100;
            _events.Add(closeF2Event);

            // As with R4, a second CloseS_F2 entry follows the increment and passes "contras" to
            // GetProperty_Contrast.
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.CloseS_F2 })
            {
                Event = EventType.CloseS_F2,
                Action = new FunctionViewModel(FunctionType.GetProperty_Contrast, new DisplayDataObjectViewModel[] { new TemporaryVariableViewModel("contras") }),
            });
            // CloseS_F4 gets two entries: this one calls Unblock_KeypadKeyByType with an empty
            // argument array, and the next one navigates with history type Rrl.
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.CloseS_F4 })
            {
                Event = EventType.CloseS_F4,
                Action = new FunctionViewModel(FunctionType.Unblock_KeypadKeyByType, new DisplayDataObjectViewModel[0])
            });
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.CloseS_F4,
                DoAction = new KP_Navigation(){ History = NavigationHistoryType.Rrl},
            }, true));
            // OpenS_F4 repeats the CloseS_F4 pair, so both states of F4 unblock the keypad and
            // then navigate the same way.
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.OpenS_F4 })
            {
                Event = EventType.OpenS_F4,
                Action = new FunctionViewModel(FunctionType.Unblock_KeypadKeyByType, new DisplayDataObjectViewModel[0])
            });
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.OpenS_F4,
                DoAction = new KP_Navigation() { History = NavigationHistoryType.Rrl },
            }, true));
            // A screen timeout only navigates with history type Rrl; unlike the F4 events, it has
            // no unblock entry.
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.ScreenTimeout,
                DoAction = new KP_Navigation() { History = NavigationHistoryType.Rrl },
            }, true));
            #endregion Events
        }
        #endregion Ctor

        #region Methods

        #region Public

        #region Override
        /// <summary>
        /// Returns this same instance rather than a copy, so changes a caller makes to the returned
        /// page also change this template.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }
        #endregion Override

        #region Static
        /// <summary>
        /// Load the empty page from a page
        /// </summary>
        /// <param name="page">The page</param>
        /// <returns>The brut page</returns>
        public static ContrastPage LoadFromPage(DisplayPage page)
        {
            // Start contrast is undefined
            return new ContrastPage(); 
        }
        #endregion Static
        #endregion Public

        #endregion Methods
    }
}
