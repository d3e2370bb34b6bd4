/*
 * Builds a fixed password-entry display page for the setup application. The constructor sets the
 * page identity, a label header and two footer labels, then creates four keypad content boxes in a
 * row. It also builds page and key events that all name the same "Pwd" text parameter: each box is
 * bound to a KeyPadAddChar function on "Pwd", the up and down keys call KeyPadIncrement and
 * KeyPadDecrement on it with numeric parameters 0 and 9999, and both enter-key edges call SetPage
 * with it. Closing the page navigates back to the last page, and the boxes are placed in zone 1
 * only after every event is registered.
 */
using System;
using System.Collections.Generic;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using Label = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library;
using JaldeMex.Automation.SoMachineBasic.Entities.Display;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Page template whose whole content is fixed in the constructor; it declares no fields of its
    /// own and writes only to inherited members such as _header, _footer and _events.
    /// </summary>
    public class PwdPage : EditPageBase
    {
        #region ---------------------------------------- SetupApp Template panel -------------------------------
        /// <summary>
        /// Static so callers can match the name without creating a page; the constructor assigns it
        /// to PageName, so every instance carries this exact string.
        /// </summary>
        public static string SetupAppPageName { get { return "D#PwdPg"; } }
        #endregion

        #region ---------------------------------------- Constructors -----------------------------------
        /// <summary>
        /// Order matters where one step reads what an earlier one wrote: each content box gets its
        /// TypeContent before its DataObject is cast to FunctionViewModel, and the boxes are added
        /// to the zone only after all events are built.
        /// </summary>
        public PwdPage()
            : base(TemplateType.SetupApp)
        {
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            // Read-only and the setup-application owner are set on every construction, and nothing
            // in this class changes them afterwards.
            IsReadOnly = true;

            PageName = SetupAppPageName;

            // IsLabel is set before Title is given a label from the resource library.
            _header.IsLabel = true;
            _header.Title = Label.PasswordTitle;

            // Only footer slots R1 and R4 get labels here; the other slots keep whatever the base
            // class gives them.
            _footer.LabelR1 = Label.Valid;
            _footer.LabelR4 = Label.Cancel;

            #region ---------------------------------------- Default content ----------------------------

            // First of four boxes that share Top 65, Width 18, Height 25, font size and centering,
            // and differ only in Left and in the values bound below. The Left values 82, 101, 120
            // and 139 step by 19, which is the width 18 plus one unit of gap, so the four boxes
            // sit in one row without overlapping.
            ContentBoxViewModel defcbx0 = new ContentBoxViewModel
            {
                Top = 65,
                Left = 82,
                Width = 18,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Size27,
                HasKey = true,
            };

            // Word values across the four boxes are 1000, 100, 10 and 1 from left to right, each a
            // tenth of the one before.
            defcbx0.KeySelector.DataObject = new WordValueViewModel(1000);
            // Set before the next line reads DataObject, which is cast with as and then used
            // without a null check; if the box does not hold a FunctionViewModel at that point,
            // the Id assignment throws NullReferenceException.
            defcbx0.TypeContent = ContentType.KeyPad;

            FunctionViewModel defFunction0 = (defcbx0.DataObject as FunctionViewModel);
            defFunction0.Id = FunctionType.KeyPadAddChar;
            // Slot 0 is switched to text and given "Pwd", the same name every event below uses;
            // slot 1 gets 3 here and 2, 1 and 0 in the following boxes, so in each box 10 raised
            // to that integer equals its word value, for example 10^3 = 1000.
            defFunction0[0].Parameter = ContentType.Text;
            (defFunction0[0].DataObject[0] as TextProperty).Value = "Pwd";
            (defFunction0[1].DataObject[0] as IntProperty).Value = 3;

            ContentBoxViewModel defcbx1 = new ContentBoxViewModel
            {
                Top = 65,
                Left = 101,
                Width = 18,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Size27,
                HasKey = true,
            };

            defcbx1.KeySelector.DataObject = new WordValueViewModel(100);
            defcbx1.TypeContent = ContentType.KeyPad;

            FunctionViewModel defFunction1 = (defcbx1.DataObject as FunctionViewModel);
            defFunction1.Id = FunctionType.KeyPadAddChar;
            defFunction1[0].Parameter = ContentType.Text;
            (defFunction1[0].DataObject[0] as TextProperty).Value = "Pwd";
            (defFunction1[1].DataObject[0] as IntProperty).Value = 2;

            ContentBoxViewModel defcbx2 = new ContentBoxViewModel
            {
                Top = 65,
                Left = 120,
                Width = 18,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Size27,
                HasKey = true,
            };

            defcbx2.KeySelector.DataObject = new WordValueViewModel(10);
            defcbx2.TypeContent = ContentType.KeyPad;

            FunctionViewModel defFunction2 = (defcbx2.DataObject as FunctionViewModel);
            defFunction2.Id = FunctionType.KeyPadAddChar;
            defFunction2[0].Parameter = ContentType.Text;
            (defFunction2[0].DataObject[0] as TextProperty).Value = "Pwd";
            (defFunction2[1].DataObject[0] as IntProperty).Value = 1;

            ContentBoxViewModel defcbx3 = new ContentBoxViewModel
            {
                Top = 65,
                Left = 139,
                Width = 18,
                Height = 25,
                Alignment = AlignmentType.Center,
                FontSize = FontSize.Size27,
                HasKey = true,
            };

            defcbx3.KeySelector.DataObject = new WordValueViewModel(1);
            defcbx3.TypeContent = ContentType.KeyPad;

            FunctionViewModel defFunction3 = (defcbx3.DataObject as FunctionViewModel);
            defFunction3.Id = FunctionType.KeyPadAddChar;
            defFunction3[0].Parameter = ContentType.Text;
            (defFunction3[0].DataObject[0] as TextProperty).Value = "Pwd";
            (defFunction3[1].DataObject[0] as IntProperty).Value = 0;

            #endregion

            #region ---------------------------------------- Events ---------------------------------------

            // Event built from a fresh KP_Action whose first sub-property is the action selector,
            // switched to Function before its Action slots are filled. Slot 0 picks the function,
            // and each later slot is a parameter selector whose Parameter kind is set on the line
            // before its first sub-property is cast: Text pairs with TextProperty, Numeric with
            // IntProperty and KeyPad with ComboBoxProperty. If the cast type does not match, as
            // yields null and the assignment throws.
            EventSelectorProperty evt0 = new EventSelectorProperty(new KP_Action(), true)
            {
                Event = EventType.PageOpened
            };

            (evt0.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;

            (((evt0.SubProperties[0] as ActionSelectorProperty).Action[0]) as ComboBoxProperty).Value = FunctionType.KeyPadResetValue;
            (((evt0.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).Parameter = ContentType.Text;
            ((((evt0.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "Pwd";

            (((evt0.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).Parameter = ContentType.Numeric;
            ((((evt0.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 0;

            // Added before the KeyPadSwitchToOutputMode event, so for PageOpened the
            // KeyPadResetValue entry on "Pwd" with 0 comes first in _events.
            _events.Add(evt0);

            // Uses the other constructor, which takes a list of event types and an Action set
            // directly to a FunctionViewModel instead of filling the selector slots of a
            // KP_Action; the list holds only PageOpened, matching Event below.
            _events.Add(new EventSelectorProperty(new List<EventType>() { EventType.PageOpened })
            {
                Event = EventType.PageOpened,
                Action = new FunctionViewModel(FunctionType.KeyPadSwitchToOutputMode)
            });

            // Up key calls KeyPadIncrement on "Pwd" with a KeyPadGetValue keypad parameter and
            // numeric parameters 0 and 9999; 9999 is 9×1000 + 9×100 + 9×10 + 9×1, the largest
            // total the four word values give with single digits.
            EventSelectorProperty evt1 = new EventSelectorProperty(new KP_Action(), true)
            {
                Event = EventType.KeyUpPressed
            };

            (evt1.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;

            (((evt1.SubProperties[0] as ActionSelectorProperty).Action[0]) as ComboBoxProperty).Value = FunctionType.KeyPadIncrement;
            (((evt1.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).Parameter = ContentType.Text;
            ((((evt1.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "Pwd";

            (((evt1.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).Parameter = ContentType.KeyPad;
            ((((evt1.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty).Value = FunctionType.KeyPadGetValue;

            (((evt1.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).Parameter = ContentType.Numeric;
            ((((evt1.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 0;

            (((evt1.SubProperties[0] as ActionSelectorProperty).Action[4]) as FunctionParameterSelectorProperty).Parameter = ContentType.Numeric;
            ((((evt1.SubProperties[0] as ActionSelectorProperty).Action[4]) as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 9999;

            _events.Add(evt1);

            // Down key mirrors the up key with KeyPadDecrement and the same four parameters, so
            // both keys work on the same "Pwd" value and the same 0 and 9999 pair.
            EventSelectorProperty evt2 = new EventSelectorProperty(new KP_Action(), true)
            {
                Event = EventType.KeyDownPressed
            };

            (evt2.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;

            (((evt2.SubProperties[0] as ActionSelectorProperty).Action[0]) as ComboBoxProperty).Value = FunctionType.KeyPadDecrement;
            (((evt2.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).Parameter = ContentType.Text;
            ((((evt2.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "Pwd";

            (((evt2.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).Parameter = ContentType.KeyPad;
            ((((evt2.SubProperties[0] as ActionSelectorProperty).Action[2]) as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty).Value = FunctionType.KeyPadGetValue;

            (((evt2.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).Parameter = ContentType.Numeric;
            ((((evt2.SubProperties[0] as ActionSelectorProperty).Action[3]) as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 0;

            (((evt2.SubProperties[0] as ActionSelectorProperty).Action[4]) as FunctionParameterSelectorProperty).Parameter = ContentType.Numeric;
            ((((evt2.SubProperties[0] as ActionSelectorProperty).Action[4]) as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 9999;

            _events.Add(evt2);

            // Enter press and enter release each get their own SetPage event with only the text
            // parameter "Pwd", so either edge leads to the same call.
            EventSelectorProperty evt3 = new EventSelectorProperty(new KP_Action(), true)
            {
                Event = EventType.KeyPadEnterDown
            };

            (evt3.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;

            (((evt3.SubProperties[0] as ActionSelectorProperty).Action[0]) as ComboBoxProperty).Value = FunctionType.SetPage;
            (((evt3.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).Parameter = ContentType.Text;
            ((((evt3.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "Pwd";

            _events.Add(evt3);

            EventSelectorProperty evt4 = new EventSelectorProperty(new KP_Action(), true)
            {
                Event = EventType.KeyPadEnterUp
            };

            (evt4.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;

            (((evt4.SubProperties[0] as ActionSelectorProperty).Action[0]) as ComboBoxProperty).Value = FunctionType.SetPage;
            (((evt4.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).Parameter = ContentType.Text;
            ((((evt4.SubProperties[0] as ActionSelectorProperty).Action[1]) as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "Pwd";

            _events.Add(evt4);


            // Closing the page uses a navigation action rather than a function: KP_Action gets
            // Event and DoAction set inline with history mode BackReturnLastPage, so the return
            // target comes from navigation history and not from a fixed page name.
            _events.Add(new EventSelectorProperty(new KP_Action()
            {
                Event = EventType.PageClosed,
                DoAction = new KP_Navigation
                {
                    History = NavigationHistoryType.BackReturnLastPage
                }
            }, true));

            #endregion

            #region ---------------------------------------- Add Box Content ------------------------------

            // Boxes go into zone 1 left to right, in the same order as their Left positions and
            // their word values from 1000 down to 1.
            AddContentInZone(defcbx0, ZoneNumber.Zone1);
            AddContentInZone(defcbx1, ZoneNumber.Zone1);
            AddContentInZone(defcbx2, ZoneNumber.Zone1);
            AddContentInZone(defcbx3, ZoneNumber.Zone1);

            #endregion
        }
        #endregion

        #region ---------------------------------------- Methods --------------------------------------------
        /// <summary>
        /// Returns this same instance, not a copy, so changes made through the returned page show
        /// on this template and the reverse.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        /// <summary>
        /// Builds a new instance through the constructor, so the result always has the default
        /// layout, header, footer and events set up above.
        /// </summary>
        public static PwdPage LoadFromPage(DisplayPage page)
        {
            return new PwdPage();
        }
        #endregion
    }
}
