/*
 * Builds a fixed page for editing one parameter value, entirely inside the constructor. The page
 * has a labelled header and footer, a value box in zone 1 and a row of six digit keys in zone 2.
 * It also fills the inherited _events list with event handlers in a set order. Each key writes one
 * decimal digit of the temporary variable "var0". ConvertToPage returns the instance itself, and
 * LoadFromPage returns a newly built default page, so the page's content comes only from this
 * constructor.
 */
using System.Collections.Generic;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;

using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// This class is used to manage the page which allows to modify a parameter
    /// </summary>
    public class EditParamPage : EditPageBase
    {
        #region Events

        //should not be visible on display editor (for example in page properties panel)
        public static string SetupAppPageName { get { return "D#Param"; } }
        #endregion Events

        #region Constructor
        /// <summary>
        /// The base constructor receives TemplateType.EditParameterTemplate, so it runs before any
        /// of the header, footer, zone or event setup below, and that setup relies on the fields it
        /// creates (_header, _footer, _events).
        /// </summary>
        public EditParamPage() : base(TemplateType.EditParameterTemplate)
        {
            // Setup-application ownership and the read-only flag are set before any content is
            // added; the page name then comes from the same static SetupAppPageName that other
            // code can read without an instance.
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;

            // PageName and the static SetupAppPageName hold the same string, so anything that
            // looks the page up by that name finds this template.
            PageName = SetupAppPageName;

            // The header shows a fixed label title, and the footer uses only slots R1 (valid) and
            // R4 (cancel); the other footer slots keep whatever the base class gave them.
            _header.IsLabel = true;
            _header.Title = Resources.Display.Label.Library.EditParameter;
            _footer.LabelR1 = Resources.Display.Label.Library.Valid;
            _footer.LabelR4 = Resources.Display.Label.Library.Cancel;

            #region Value editor
            // The value box spans 30..210 horizontally and 30..60 vertically, cannot be selected,
            // and shows page parameter 1 rather than a fixed value.
            ContentBoxViewModel zone1 = new ContentBoxViewModel
                                        {
                                            Top = 30,
                                            Left = 30,
                                            Width = 180,
                                            Height = 30,
                                            Alignment = AlignmentType.MiddleCenter,
                                            FontSize = FontSize.Same_Size_To_Label,
                                            IsSelectable = false,
                                            DataObject = new PageParameterViewModel(1)
                                        };
            #endregion Value editor

            #region Alphanumeric keyboard

            {
                // The six keys share Top = 90, Width = 18 and Height = 25, and each Left is 19
                // more than the one before (63, 82, 101, 120, 139, 158). This leaves a 1-pixel gap
                // between keys, and the last key ends at 176. A key added or resized must keep
                // that step to avoid overlap.
                ContentBoxViewModel cbvm = new ContentBoxViewModel
                                      {
                                          Top = 90,
                                          Left = 63,
                                          Width = 18,
                                          Height = 25,
                                          Alignment = AlignmentType.MiddleCenter,
                                          FontSize = FontSize.Same_Size_To_Label,
                                          HasKey = true
                                      };
                // Each key stores a constant in its key selector that equals 10 raised to the
                // digit index passed to KP_VAR_SET_DIGIT below. For example, this key pairs 100000
                // with index 5 and the last key pairs 1 with index 0. Changing one of the pair
                // without the other breaks that match.
                cbvm.KeySelector.Parameter = ContentType.Dint_Const;
                (cbvm.KeySelector.DataObject as WordValueViewModel).Word = 100000;
                // TypeContent is set to Function before the casts below, which expect DataObject
                // to be a FunctionViewModel. If it is any other type, `as` yields null and the
                // chained member access throws NullReferenceException. For the same reason,
                // parameter slot 0 must hold a TextProperty and slot 1 an IntProperty.
                cbvm.TypeContent = ContentType.Function;
                (cbvm.DataObject as FunctionViewModel).Id = FunctionType.KP_VAR_SET_DIGIT;
                (cbvm.DataObject as FunctionViewModel)[0].Parameter = ContentType.Dint_Var;
                (((cbvm.DataObject as FunctionViewModel)[0].DataObject[0]) as TextProperty).Value = "var0";
                ((((cbvm.DataObject as FunctionViewModel)[1].DataObject[0]) as IntProperty).Value) = 5;

                // Second key: constant 10000 with digit index 4 on "var0", placed 19 pixels right
                // of the first.
                ContentBoxViewModel cbvm1 = new ContentBoxViewModel
                                       {
                                           Top = 90,
                                           Left = 82,
                                           Width = 18,
                                           Height = 25,
                                           Alignment = AlignmentType.MiddleCenter,
                                           FontSize = FontSize.Same_Size_To_Label,
                                           HasKey = true
                                       };
                cbvm1.KeySelector.Parameter = ContentType.Dint_Const;
                (cbvm1.KeySelector.DataObject as WordValueViewModel).Word = 10000;
                cbvm1.TypeContent = ContentType.Function;
                (cbvm1.DataObject as FunctionViewModel).Id = FunctionType.KP_VAR_SET_DIGIT;
                (cbvm1.DataObject as FunctionViewModel)[0].Parameter = ContentType.Dint_Var;
                (((cbvm1.DataObject as FunctionViewModel)[0].DataObject[0]) as TextProperty).Value = "var0";
                ((((cbvm1.DataObject as FunctionViewModel)[1].DataObject[0]) as IntProperty).Value) = 4;

                // Third key: constant 1000 with digit index 3.
                ContentBoxViewModel cbvm2 = new ContentBoxViewModel
                                       {
                                           Top = 90,
                                           Left = 101,
                                           Width = 18,
                                           Height = 25,
                                           Alignment = AlignmentType.MiddleCenter,
                                           FontSize = FontSize.Same_Size_To_Label,
                                           HasKey = true
                                       };
                cbvm2.KeySelector.Parameter = ContentType.Dint_Const;
                (cbvm2.KeySelector.DataObject as WordValueViewModel).Word = 1000;
                cbvm2.TypeContent = ContentType.Function;
                (cbvm2.DataObject as FunctionViewModel).Id = FunctionType.KP_VAR_SET_DIGIT;
                (cbvm2.DataObject as FunctionViewModel)[0].Parameter = ContentType.Dint_Var;
                (((cbvm2.DataObject as FunctionViewModel)[0].DataObject[0]) as TextProperty).Value = "var0";
                ((((cbvm2.DataObject as FunctionViewModel)[1].DataObject[0]) as IntProperty).Value) = 3;

                // Fourth key: constant 100 with digit index 2.
                ContentBoxViewModel cbvm3 = new ContentBoxViewModel
                                       {
                                           Top = 90,
                                           Left = 120,
                                           Width = 18,
                                           Height = 25,
                                           Alignment = AlignmentType.MiddleCenter,
                                           FontSize = FontSize.Same_Size_To_Label,
                                           HasKey = true
                                       };
                cbvm3.KeySelector.Parameter = ContentType.Dint_Const;
                (cbvm3.KeySelector.DataObject as WordValueViewModel).Word = 100;
                cbvm3.TypeContent = ContentType.Function;
                (cbvm3.DataObject as FunctionViewModel).Id = FunctionType.KP_VAR_SET_DIGIT;
                (cbvm3.DataObject as FunctionViewModel)[0].Parameter = ContentType.Dint_Var;
                (((cbvm3.DataObject as FunctionViewModel)[0].DataObject[0]) as TextProperty).Value = "var0";
                ((((cbvm3.DataObject as FunctionViewModel)[1].DataObject[0]) as IntProperty).Value) = 2;

                // Fifth key: constant 10 with digit index 1.
                ContentBoxViewModel cbvm4 = new ContentBoxViewModel
                                       {
                                           Top = 90,
                                           Left = 139,
                                           Width = 18,
                                           Height = 25,
                                           Alignment = AlignmentType.MiddleCenter,
                                           FontSize = FontSize.Same_Size_To_Label,
                                           HasKey = true
                                       };
                cbvm4.KeySelector.Parameter = ContentType.Dint_Const;
                (cbvm4.KeySelector.DataObject as WordValueViewModel).Word = 10;
                cbvm4.TypeContent = ContentType.Function;
                (cbvm4.DataObject as FunctionViewModel).Id = FunctionType.KP_VAR_SET_DIGIT;
                (cbvm4.DataObject as FunctionViewModel)[0].Parameter = ContentType.Dint_Var;
                (((cbvm4.DataObject as FunctionViewModel)[0].DataObject[0]) as TextProperty).Value = "var0";
                ((((cbvm4.DataObject as FunctionViewModel)[1].DataObject[0]) as IntProperty).Value) = 1;

                // Last key: constant 1 with digit index 0, so the keys run from the most
                // significant digit on the left to the least significant on the right.
                ContentBoxViewModel cbvm5 = new ContentBoxViewModel
                                       {
                                           Top = 90,
                                           Left = 158,
                                           Width = 18,
                                           Height = 25,
                                           Alignment = AlignmentType.MiddleCenter,
                                           FontSize = FontSize.Same_Size_To_Label,
                                           HasKey = true
                                       };
                cbvm5.KeySelector.Parameter = ContentType.Dint_Const;
                (cbvm5.KeySelector.DataObject as WordValueViewModel).Word = 1;
                cbvm5.TypeContent = ContentType.Function;
                (cbvm5.DataObject as FunctionViewModel).Id = FunctionType.KP_VAR_SET_DIGIT;
                (cbvm5.DataObject as FunctionViewModel)[0].Parameter = ContentType.Dint_Var;
                (((cbvm5.DataObject as FunctionViewModel)[0].DataObject[0]) as TextProperty).Value = "var0";
                ((((cbvm5.DataObject as FunctionViewModel)[1].DataObject[0]) as IntProperty).Value) = 0;
                #endregion Alphanumeric keyboard

                #region Event selector
                // The first PressClickUp handler is hidden from the editor (IsVisible = false) and
                // runs a batch action.
                EventSelectorProperty event1 = new EventSelectorProperty(new List<EventType>{EventType.PressClickUp}) { IsVisible = false };
                event1.Event = EventType.PressClickUp;
                event1.ActionSelector.TypeAction = ActionType.Batch;

                // function1 is not attached to any event by itself. It passes page parameters 2
                // and 3 to KP_VAR_ASSIGN_VAR and reaches the event only as an argument of
                // function2.
                FunctionViewModel function1 = new FunctionViewModel { Id = FunctionType.KP_VAR_ASSIGN_VAR };
                function1.SetParameter(0, new PageParameterViewModel(2));
                function1.SetParameter(1, new PageParameterViewModel(3));

                // The validate function receives the edited variable "var0" in slot 0 and the
                // whole nested function1 in slot 1, so the two calls form a tree rather than two
                // batch steps.
                FunctionViewModel function2 = new FunctionViewModel { Id = FunctionType.KP_APP_VALUE_ENTRY_VALIDATE };
                function2.SetParameter(0, new TemporaryVariableViewModel("var0"));
                function2.SetParameter(1, function1);

                // Only the outer function2 becomes the event action; replacing it also drops
                // function1.
                event1.ActionSelector.Action = function2;

                _events.Add(event1);

                // A second PressClickUp handler, built with an object initializer, runs
                // KP_INT_ASSIGN_INT_CONST with an empty parameter array, so it carries no
                // arguments of its own.
                _events.Add(new EventSelectorProperty(new List<EventType>{EventType.PressClickUp})
                {
                    Event = EventType.PressClickUp,
                    Action = new FunctionViewModel(FunctionType.KP_INT_ASSIGN_INT_CONST, new DisplayDataObjectViewModel[0])
                }
                    );

                // Handlers built from a KP_Action keep their ActionSelectorProperty at
                // SubProperties[0]. Its Action list is used positionally: slot 0 holds the
                // function id, and slots 1 to 4 each hold a parameter selector whose type must be
                // set before its SubProperties[0] is cast. Here KP_VAR_ADD_INT takes "var0" and a
                // nested KP_INT_ADD_INT whose constant arguments are 4 and 5.
                EventSelectorProperty event3 = new EventSelectorProperty(new KP_Action(), true);
                event3.Event = EventType.PressClickDown;
                (event3.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Batch;
                ((((event3.SubProperties[0] as ActionSelectorProperty).Action[0]) as ComboBoxProperty).Value) = FunctionType.KP_VAR_ADD_INT;
                ((((event3.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Dint_Var;
                ((((((event3.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).SubProperties[0]) as TextProperty).Value) = "var0";
                ((((event3.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Function;
                ((((((event3.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).SubProperties[0]) as ComboBoxProperty).Value) = FunctionType.KP_INT_ADD_INT;
                ((((event3.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Int_Const;
                ((((((event3.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).SubProperties[0]) as IntProperty).Value) = 4;
                ((((event3.SubProperties[0] as ActionSelectorProperty).Action[4]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Int_Const;
                ((((((event3.SubProperties[0] as ActionSelectorProperty).Action[4]) as FunctionParameterSelectorProperty).SubProperties[0]) as IntProperty).Value) = 5;
                // Handlers are appended in this order, and the list keeps it; two handlers may
                // share the same event type.
                _events.Add(event3);

                // Same slot layout and constants as the previous handler, but on PressClickMore
                // and with KP_VAR_SUB_INT as the outer function.
                EventSelectorProperty event4 = new EventSelectorProperty(new KP_Action(), true);
                event4.Event = EventType.PressClickMore;
                (event4.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Batch;
                ((((event4.SubProperties[0] as ActionSelectorProperty).Action[0]) as ComboBoxProperty).Value) = FunctionType.KP_VAR_SUB_INT;
                ((((event4.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Dint_Var;
                ((((((event4.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).SubProperties[0]) as TextProperty).Value) = "var0";
                ((((event4.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Function;
                ((((((event4.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).SubProperties[0]) as ComboBoxProperty).Value) = FunctionType.KP_INT_ADD_INT;
                ((((event4.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Int_Const;
                ((((((event4.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).SubProperties[0]) as IntProperty).Value) = 4;
                ((((event4.SubProperties[0] as ActionSelectorProperty).Action[4]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Int_Const;
                ((((((event4.SubProperties[0] as ActionSelectorProperty).Action[4]) as FunctionParameterSelectorProperty).SubProperties[0]) as IntProperty).Value) = 5;
                _events.Add(event4);

                // For KP_VAR_MULTIPLY_INT the parameter order differs from the add and subtract
                // handlers: slots 1 and 2 are the constants 2 and 3, and "var0" comes last in slot
                // 3. A maintainer copying the pattern must not assume the variable is always in
                // slot 1.
                EventSelectorProperty event5 = new EventSelectorProperty(new KP_Action(), true);
                event5.Event = EventType.PressClick;
                (event5.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Batch;
                ((((event5.SubProperties[0] as ActionSelectorProperty).Action[0]) as ComboBoxProperty).Value) = FunctionType.KP_VAR_MULTIPLY_INT;
                ((((event5.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Int_Const;
                ((((((event5.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).SubProperties[0]) as IntProperty).Value) = 2;
                ((((event5.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Int_Const;
                ((((((event5.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).SubProperties[0]) as IntProperty).Value) = 3;
                ((((event5.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Dint_Var;
                ((((((event5.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).SubProperties[0]) as TextProperty).Value) = "var0";
                // Added before the navigation handlers below, so it precedes the second PressClick
                // entry in the list.
                _events.Add(event5);

                // A second PressClick handler whose action navigates back through the history
                // instead of running a function.
                _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.PressClick, DoAction = new KP_Navigation() { History = NavigationHistoryType.Back } }, true));

                // Key entry also navigates back, using the same KP_Navigation setup as the
                // PressClick handler above.
                _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.KeyEntry, DoAction = new KP_Navigation() { History = NavigationHistoryType.Back } }, true));

                // The start-up handler repeats the PressClick multiply action exactly: the same
                // function, the constants 2 and 3, and "var0" in slot 3.
                EventSelectorProperty event6 = new EventSelectorProperty(new KP_Action(), true);
                event6.Event = EventType.StartUp;
                (event6.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Batch;
                ((((event6.SubProperties[0] as ActionSelectorProperty).Action[0]) as ComboBoxProperty).Value) = FunctionType.KP_VAR_MULTIPLY_INT;
                ((((event6.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Int_Const;
                ((((((event6.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).SubProperties[0]) as IntProperty).Value) = 2;
                ((((event6.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Int_Const;
                ((((((event6.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).SubProperties[0]) as IntProperty).Value) = 3;
                ((((event6.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).Parameter) = ContentType.Dint_Var;
                ((((((event6.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).SubProperties[0]) as TextProperty).Value) = "var0";
                _events.Add(event6);

                // A second start-up handler navigates back, after the multiply handler in the
                // list.
                _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.StartUp, DoAction = new KP_Navigation() { History = NavigationHistoryType.Back } }, true));
                #endregion Event selector

                // Content is placed only after all boxes and events are configured; the value box
                // goes to zone 1 on its own.
                AddContentInZone(zone1, ZoneNumber.Zone1);
                // The keys are added to zone 2 left to right, from the 100000 key to the 1 key,
                // matching their Left positions.
                AddContentInZone(cbvm, ZoneNumber.Zone2);
                AddContentInZone(cbvm1, ZoneNumber.Zone2);
                AddContentInZone(cbvm2, ZoneNumber.Zone2);
                AddContentInZone(cbvm3, ZoneNumber.Zone2);
                AddContentInZone(cbvm4, ZoneNumber.Zone2);
                AddContentInZone(cbvm5, ZoneNumber.Zone2);
            }
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// No conversion is needed because the class itself derives from DisplayPage through
        /// EditPageBase, so the same configured instance is returned.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        #region Factories

        /// <summary>
        /// Loads from page.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns></returns>
        public static EditParamPage LoadFromPage(DisplayPage page)
        {
            // The page argument is not read; every call returns a new page with the constructor's
            // default content, so no settings from the given page carry over.
            return new EditParamPage();
        }

        #endregion Factories
        #endregion Methods
    }
}
