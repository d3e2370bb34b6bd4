/*
 * Builds a fixed display page for editing a 32-bit value as eight hexadecimal digits, with all
 * content created in the constructor. The header and footer get label texts, and zone 1 shows page
 * parameter 2. A "0x" prefix goes in zone 3, and eight key-selectable digit boxes go in zone 2;
 * each digit box calls the edit-portion function with the text "HexVal" and its digit index.
 * Keypad and touch events are then appended to the inherited event list, and some keys get a
 * function entry followed by a navigation entry. Every digit box and every function event passes
 * the same literal "HexVal", so a rename has to touch all of them. ConvertToPage and LoadFromPage
 * keep no state, so a page of this type always has the layout and events the constructor builds.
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

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Page template with no fields of its own: it fills the header, footer, zones and event list
    /// it inherits from EditPageBase, and the constructor is the only place its content is defined.
    /// </summary>
    public class EditDWordHexPage : EditPageBase
    {
        #region public static properties  ---------------------------------------------------------
        /// <summary>
        /// Static so other code can refer to this page by name without building one; the
        /// constructor copies it into PageName, so the instance name and the static name stay
        /// equal.
        /// </summary>
        public static string SetupAppPageName
        {
            get
            {
                return "D#DWd8";
            }
        }
        #endregion

        #region Constructor  ----------------------------------------------------------------------

        /// <summary>
        /// Tags the base with TemplateType.EditDWordHex; everything after this only sets inherited
        /// members and appends content and events.
        /// </summary>
        public EditDWordHexPage() : base(TemplateType.EditDWordHex)
        {
            // The page is owned by the setup application and flagged read-only before any zone
            // content or event is added.
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;

            // Uses the static property rather than its own literal, so changing the name in one
            // place updates both.
            PageName = SetupAppPageName;
            // The header shows a fixed label text taken from the resource library.
            _header.IsLabel = true;
            _header.Title = Library.EditDWordHex;

            // Only the R1 and R4 footer slots get labels here; the other footer slots keep
            // whatever EditPageBase gives them.
            _footer.LabelR1 = Library.Apply;
            _footer.LabelR4 = Library.Cancel;

            //OOO zone 1 contained в index
            var textWithIndex = new ContentBoxViewModel
            {
                Top = 30,
                Left = 30,
                Width = 180,
                Height = 30,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Large,
                DataObject = new PageParameterViewModel(2),
                IsSelectable = false,
                IsSelectableInEditor = false
            };

            // Fixed "0x" prefix: Left 11 plus Width 23 ends at 34, leaving an 11-unit gap before
            // the first digit box at Left 45; it shares Top 90 and Height 25 with the digits and
            // cannot be selected.
            var textWith8 = new TextBoxViewModel
            {
                Top = 90,
                Left = 11,
                Width = 23,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Large,
                Text = "0x",
                IsSelectable = false,
                IsSelectableInEditor = false
            };

            // Most significant digit. All eight digit boxes share Top 90, Width 23 and Height 25
            // and sit side by side at Left = 45 + 23 × k for k = 0 to 7 (45, 68, ... 206), so the
            // row ends at 229; changing the width means shifting every Left value.
            var glassButton_1 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 45,
                Width = 23,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Large,
                HasKey = true
            };

            // The key value is 16 to the power of the digit index: 0x10000000 = 16^7, matching
            // index 7 set below; each following box divides this value by 16 and lowers the index
            // by one.
            glassButton_1.KeySelector.DataObject = new WordValueViewModel(0x10000000);
            // TypeContent is set to Function before the casts that follow, which treat DataObject
            // as a FunctionViewModel. Argument 0's Parameter is likewise set to TextProperty
            // before its DataObject[0] is cast to TextProperty. Argument 0 carries "HexVal" and
            // argument 1 the digit index.
            glassButton_1.TypeContent = ContentType.Function;
            ((FunctionViewModel)glassButton_1.DataObject).Id = FunctionType.EditPortionOfADWordThroughTheInterfaceDevice;
            ((FunctionViewModel)glassButton_1.DataObject)[0].Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionViewModel)glassButton_1.DataObject)[0].DataObject[0]).Value = "HexVal";
            ((IntProperty)((FunctionViewModel)glassButton_1.DataObject)[1].DataObject[0]).Value = 7;

            var glassButton_2 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 68,
                Width = 23,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Large,
                HasKey = true
            };

            // Second digit: Left 68 = 45 + 23, key value 0x1000000 = 16^6 and index 6.
            glassButton_2.KeySelector.DataObject = new WordValueViewModel(0x1000000);
            glassButton_2.TypeContent = ContentType.Function;
            ((FunctionViewModel)glassButton_2.DataObject).Id = FunctionType.EditPortionOfADWordThroughTheInterfaceDevice;
            ((FunctionViewModel)glassButton_2.DataObject)[0].Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionViewModel)glassButton_2.DataObject)[0].DataObject[0]).Value = "HexVal";
            ((IntProperty)((FunctionViewModel)glassButton_2.DataObject)[1].DataObject[0]).Value = 6;

            var glassButton_3 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 91,
                Width = 23,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Large,
                HasKey = true
            };

            // Third digit: Left 91 = 45 + 2 × 23, key value 0x100000 = 16^5 and index 5.
            glassButton_3.KeySelector.DataObject = new WordValueViewModel(0x100000);
            glassButton_3.TypeContent = ContentType.Function;
            ((FunctionViewModel)glassButton_3.DataObject).Id = FunctionType.EditPortionOfADWordThroughTheInterfaceDevice;
            ((FunctionViewModel)glassButton_3.DataObject)[0].Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionViewModel)glassButton_3.DataObject)[0].DataObject[0]).Value = "HexVal";
            ((IntProperty)((FunctionViewModel)glassButton_3.DataObject)[1].DataObject[0]).Value = 5;

            var glassButton_4 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 114,
                Width = 23,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Large,
                HasKey = true
            };

            glassButton_4.KeySelector.DataObject = new WordValueViewModel(0x10000);
            glassButton_4.TypeContent = ContentType.Function;
            ((FunctionViewModel)glassButton_4.DataObject).Id = FunctionType.EditPortionOfADWordThroughTheInterfaceDevice;
            ((FunctionViewModel)glassButton_4.DataObject)[0].Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionViewModel)glassButton_4.DataObject)[0].DataObject[0]).Value = "HexVal";
            ((IntProperty)((FunctionViewModel)glassButton_4.DataObject)[1].DataObject[0]).Value = 4;

            var glassButton_5 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 137,
                Width = 23,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Large,
                HasKey = true
            };

            // Fifth digit: Left 137 = 45 + 4 × 23, key value 0x1000 = 16^3 and index 3.
            glassButton_5.KeySelector.DataObject = new WordValueViewModel(0x1000);
            glassButton_5.TypeContent = ContentType.Function;
            ((FunctionViewModel)glassButton_5.DataObject).Id = FunctionType.EditPortionOfADWordThroughTheInterfaceDevice;
            ((FunctionViewModel)glassButton_5.DataObject)[0].Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionViewModel)glassButton_5.DataObject)[0].DataObject[0]).Value = "HexVal";
            ((IntProperty)((FunctionViewModel)glassButton_5.DataObject)[1].DataObject[0]).Value = 3;

            var glassButton_6 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 160,
                Width = 23,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Large,
                HasKey = true
            };

            glassButton_6.KeySelector.DataObject = new WordValueViewModel(0x100);
            glassButton_6.TypeContent = ContentType.Function;
            ((FunctionViewModel)glassButton_6.DataObject).Id = FunctionType.EditPortionOfADWordThroughTheInterfaceDevice;
            ((FunctionViewModel)glassButton_6.DataObject)[0].Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionViewModel)glassButton_6.DataObject)[0].DataObject[0]).Value = "HexVal";
            ((IntProperty)((FunctionViewModel)glassButton_6.DataObject)[1].DataObject[0]).Value = 2;

            var glassButton_7 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 183,
                Width = 23,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Large,
                HasKey = true
            };

            glassButton_7.KeySelector.DataObject = new WordValueViewModel(0x10);
            glassButton_7.TypeContent = ContentType.Function;
            ((FunctionViewModel)glassButton_7.DataObject).Id = FunctionType.EditPortionOfADWordThroughTheInterfaceDevice;
            ((FunctionViewModel)glassButton_7.DataObject)[0].Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionViewModel)glassButton_7.DataObject)[0].DataObject[0]).Value = "HexVal";
            ((IntProperty)((FunctionViewModel)glassButton_7.DataObject)[1].DataObject[0]).Value = 1;

            var glassButton_8 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 206,
                Width = 23,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Large,
                HasKey = true
            };

            // Least significant digit: key value 0x1 = 16^0 and index 0; this box covers Left 206
            // to 229, the right end of the row.
            glassButton_8.KeySelector.DataObject = new WordValueViewModel(0x1);
            glassButton_8.TypeContent = ContentType.Function;
            ((FunctionViewModel)glassButton_8.DataObject).Id = FunctionType.EditPortionOfADWordThroughTheInterfaceDevice;
            ((FunctionViewModel)glassButton_8.DataObject)[0].Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionViewModel)glassButton_8.DataObject)[0].DataObject[0]).Value = "HexVal";
            ((IntProperty)((FunctionViewModel)glassButton_8.DataObject)[1].DataObject[0]).Value = 0;

            // Zone 1 gets the box declared under the comment above. It shows page parameter 2
            // centred at Top 30, Left 30 over a width of 180, and cannot be selected either at run
            // time or in the editor.
            AddContentInZone(textWithIndex, ZoneNumber.Zone1);

            // Digits are added from most to least significant, so zone 2 holds them in the same
            // left-to-right order as their Left values.
            AddContentInZone(glassButton_1, ZoneNumber.Zone2);
            AddContentInZone(glassButton_2, ZoneNumber.Zone2);
            AddContentInZone(glassButton_3, ZoneNumber.Zone2);
            AddContentInZone(glassButton_4, ZoneNumber.Zone2);
            AddContentInZone(glassButton_5, ZoneNumber.Zone2);
            AddContentInZone(glassButton_6, ZoneNumber.Zone2);
            AddContentInZone(glassButton_7, ZoneNumber.Zone2);
            AddContentInZone(glassButton_8, ZoneNumber.Zone2);

            // The prefix goes alone into zone 3, apart from the selectable digits in zone 2.
            AddContentInZone(textWith8, ZoneNumber.Zone3);

            // Bound to OnDown. It calls ComAccessTableInDword with the "HexVal" text and the
            // constant 0x1. Action[0] chooses the function and Action[1] onward are its arguments;
            // each argument's Parameter kind is set before its SubProperties[0] is cast to the
            // matching property type.
            var sel_e_up_action = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.OnDown };
            ((ActionSelectorProperty)sel_e_up_action.SubProperties[0]).TypeAction = ActionType.Function;
            ((ComboBoxProperty)((ActionSelectorProperty)sel_e_up_action.SubProperties[0]).Action[0]).Value = FunctionType.ComAccessTableInDword;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_up_action.SubProperties[0]).Action[1]).Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_up_action.SubProperties[0]).Action[1]).SubProperties[0]).Value = "HexVal";
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_up_action.SubProperties[0]).Action[2]).Parameter = ContentType.Constants;
            ((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_up_action.SubProperties[0]).Action[2]).SubProperties[0]).Value = 0x1;
            _events.Add(sel_e_up_action);

            // Second OnDown entry, appended after the first, calls StopMainAccess. It uses the
            // constructor that takes a list of allowed events, rather than a KP_Action.
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.OnDown })
            {
                Event = EventType.OnDown,
                Action = new FunctionViewModel(FunctionType.StopMainAccess)
            });

            // OnLeft calls ChangeTheValueOfAVariableByPortionOfADWord with four arguments: the
            // "HexVal" text, DecrementVariable as a nested function argument, and the constants 3
            // and 4. Action indices 1 to 4 must line up with that function's argument order.
            var sel_e_left_action = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.OnLeft };
            ((ActionSelectorProperty)sel_e_left_action.SubProperties[0]).TypeAction = ActionType.Function;
            ((ComboBoxProperty)((ActionSelectorProperty)sel_e_left_action.SubProperties[0]).Action[0]).Value = FunctionType.ChangeTheValueOfAVariableByPortionOfADWord;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_left_action.SubProperties[0]).Action[1]).Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_left_action.SubProperties[0]).Action[1]).SubProperties[0]).Value = "HexVal";
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_left_action.SubProperties[0]).Action[2]).Parameter = ContentType.Function;
            ((ComboBoxProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_left_action.SubProperties[0]).Action[2]).SubProperties[0]).Value = FunctionType.DecrementVariable;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_left_action.SubProperties[0]).Action[3]).Parameter = ContentType.Constants;
            ((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_left_action.SubProperties[0]).Action[3]).SubProperties[0]).Value = 3;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_left_action.SubProperties[0]).Action[4]).Parameter = ContentType.Constants;
            ((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_left_action.SubProperties[0]).Action[4]).SubProperties[0]).Value = 4;
            _events.Add(sel_e_left_action);

            // OnRight uses the Right variant of the same function with the same argument list,
            // including DecrementVariable and the constants 3 and 4. The two arrow events
            // therefore differ only in Action[0].
            var sel_e_right_action = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.OnRight };
            ((ActionSelectorProperty)sel_e_right_action.SubProperties[0]).TypeAction = ActionType.Function;
            ((ComboBoxProperty)((ActionSelectorProperty)sel_e_right_action.SubProperties[0]).Action[0]).Value = FunctionType.ChangeTheValueOfAVariableByPortionOfADWordRight;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_right_action.SubProperties[0]).Action[1]).Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_right_action.SubProperties[0]).Action[1]).SubProperties[0]).Value = "HexVal";
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_right_action.SubProperties[0]).Action[2]).Parameter = ContentType.Function;
            ((ComboBoxProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_right_action.SubProperties[0]).Action[2]).SubProperties[0]).Value = FunctionType.DecrementVariable;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_right_action.SubProperties[0]).Action[3]).Parameter = ContentType.Constants;
            ((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_right_action.SubProperties[0]).Action[3]).SubProperties[0]).Value = 3;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_right_action.SubProperties[0]).Action[4]).Parameter = ContentType.Constants;
            ((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_right_action.SubProperties[0]).Action[4]).SubProperties[0]).Value = 4;
            _events.Add(sel_e_right_action);

            // OnEnter calls ComAccessTableInDword with the constant 1 first and "HexVal" second,
            // the reverse of the OnDown entry's argument order. Keep each position's Parameter
            // kind in step with the cast made on it.
            var sel_e_enter_action = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.OnEnter };
            ((ActionSelectorProperty)sel_e_enter_action.SubProperties[0]).TypeAction = ActionType.Function;
            ((ComboBoxProperty)((ActionSelectorProperty)sel_e_enter_action.SubProperties[0]).Action[0]).Value = FunctionType.ComAccessTableInDword;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_enter_action.SubProperties[0]).Action[1]).Parameter = ContentType.Constants;
            ((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_enter_action.SubProperties[0]).Action[1]).SubProperties[0]).Value = 1;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_enter_action.SubProperties[0]).Action[2]).Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_enter_action.SubProperties[0]).Action[2]).SubProperties[0]).Value = "HexVal";
            _events.Add(sel_e_enter_action);

            // Second OnEnter entry, appended after the function call: navigation with History set
            // to Remove, built directly from a KP_Action whose Event and DoAction are set in its
            // initializer.
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.OnEnter,
                DoAction = new KP_Navigation { History = NavigationHistoryType.Remove }
            }, true));

            // OnEsc registers the same ComAccessTableInDword call as OnEnter, with the same
            // argument order and values, and the same navigation entry follows it.
            var sel_e_esc_action = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.OnEsc };
            ((ActionSelectorProperty)sel_e_esc_action.SubProperties[0]).TypeAction = ActionType.Function;
            ((ComboBoxProperty)((ActionSelectorProperty)sel_e_esc_action.SubProperties[0]).Action[0]).Value = FunctionType.ComAccessTableInDword;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_esc_action.SubProperties[0]).Action[1]).Parameter = ContentType.Constants;
            ((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_esc_action.SubProperties[0]).Action[1]).SubProperties[0]).Value = 1;
            ((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_esc_action.SubProperties[0]).Action[2]).Parameter = ContentType.TextProperty;
            ((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)sel_e_esc_action.SubProperties[0]).Action[2]).SubProperties[0]).Value = "HexVal";
            _events.Add(sel_e_esc_action);

            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.OnEsc,
                DoAction = new KP_Navigation { History = NavigationHistoryType.Remove }
            }, true));

            // Touching the left area registers only a navigation entry with History Remove. It has
            // no function entry before it, unlike OnEnter and OnEsc.
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.OnTouch_Left,
                DoAction = new KP_Navigation { History = NavigationHistoryType.Remove }
            }, true));
        }

        /// <summary>
        /// The template is itself the DisplayPage, so conversion returns this instance and no copy
        /// is made; changes to the returned page are changes to this template.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        /// <summary>
        /// The result comes from the constructor alone, so every page loaded this way has the fixed
        /// layout and events built above.
        /// </summary>
        public static EditDWordHexPage LoadFromPage(DisplayPage page)
        {
            return new EditDWordHexPage();
        }
        #endregion
    }
}
