/*
 * Builds a display page template for editing a word value as four hexadecimal digits. The
 * constructor sets up the whole page: the header and footer labels, a description line bound to a
 * page parameter, a fixed "0x" prefix, and four digit boxes that each show one element of the
 * "HexVal" array. It then appends event bindings for the function key, the up and down buttons and
 * the encoder. The digit boxes and the increment, decrement and conversion actions all refer to
 * "HexVal" by name, which is what ties the shown digits to the values those actions change.
 * ConvertToPage hands back the instance itself, and LoadFromPage builds a new default instance.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class EditWordHexPage : EditPageBase
    {
        /// <summary>
        /// Page name that the constructor assigns to PageName; it is static so other code can match
        /// this page by name without building the template.
        /// </summary>
        public static string SetupAppPageName { get { return "D#Wd4"; } }

        /// <summary>
        /// All layout and event setup happens here, so any instance, including the one LoadFromPage
        /// returns, comes out with the same content.
        /// </summary>
        public EditWordHexPage()
            : base(TemplateType.WordHexEdit)
        {
            // The page belongs to the setup application and is flagged read-only.
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;
            PageName = SetupAppPageName;
            _header.IsLabel = true;
            _header.Title = Library.EditWordHex;
            // Only footer slots R1 and R4 get labels here (Apply and Cancel); the other slots keep
            // whatever the base class sets.
            _footer.LabelR1 = Library.Apply;
            _footer.LabelR4 = Library.Cancel;

            #region Description

            // Description line at the top, filled from page parameter 2. It is not selectable on
            // the device or in the editor, so it never takes focus away from the digit boxes.
            var descriptionContentAction = new ContentBoxViewModel
            {
                Top = 30,
                Left = 30,
                Width = 180,
                Height = 30,
                Alignment = AlignmentType.MiddleLeft,
                FontSize = FontSize.Medium,
                DataObject = new PageParameterViewModel(2),
                IsSelectable = false,
                IsSelectableInEditor = false
            };

            #endregion

            #region Hexadecimal value

            // Fixed "0x" prefix, 23 wide and starting at x 60. Each digit box starts at the
            // previous box's Left plus Width, so with width 23 the digits sit at 83, 106, 129 and
            // 152 and the row ends at 175.
            var hexaTxt = new TextBoxViewModel
            {
                Top = 90,
                Left = 60,
                Width = 23,
                Height = 25,
                Alignment = AlignmentType.MiddleLeft,
                FontSize = FontSize.Medium,
                Text = "0x",
                IsSelectable = false,
                IsSelectableInEditor = false
            };
            // Most significant digit. Its key value is 4096, which is 16 cubed; the next boxes use
            // 256, 16 and 1, one weight per hexadecimal place.
            var hex4dDg = new ContentBoxViewModel() { Top = 90, Left = hexaTxt.Left + hexaTxt.Width, Width = 23, Height = 25, Alignment = AlignmentType.MiddleLeft, FontSize = FontSize.Medium, HasKey = true };
            hex4dDg.KeySelector.DataObject = new WordValueViewModel(4096);
            // TypeContent must be set before the cast on the next line. The code relies on
            // DataObject being a FunctionViewModel once this is set; otherwise the explicit cast
            // throws.
            hex4dDg.TypeContent = ContentType.Function;
            var hex4dDgFunction = ((FunctionViewModel)hex4dDg.DataObject);
            hex4dDgFunction.Id = FunctionType.Convert_OneDimensionalArrayToString;
            // Argument 0 names the array "HexVal", and argument 1 picks element 3. So the leftmost
            // box shows element 3, and the boxes to its right show elements 2, 1 and 0.
            hex4dDgFunction[0].Parameter = ContentType.Text;
            (hex4dDgFunction[0].DataObject[0] as TextProperty).Value = "HexVal";
            (hex4dDgFunction[1].DataObject[0] as IntProperty).Value = 3;

            // Same setup as the box before it, with key 256 and element 2. The four boxes differ
            // only in Left, key value and element index, so change all four together.
            var hex3dDg = new ContentBoxViewModel() { Top = 90, Left = hex4dDg.Left + hex4dDg.Width, Width = 23, Height = 25, Alignment = AlignmentType.MiddleLeft, FontSize = FontSize.Medium, HasKey = true };
            hex3dDg.KeySelector.DataObject = new WordValueViewModel(256);
            hex3dDg.TypeContent = ContentType.Function;
            var hex3dDgFunction = ((FunctionViewModel)hex3dDg.DataObject);
            hex3dDgFunction.Id = FunctionType.Convert_OneDimensionalArrayToString;
            hex3dDgFunction[0].Parameter = ContentType.Text;
            (hex3dDgFunction[0].DataObject[0] as TextProperty).Value = "HexVal";
            (hex3dDgFunction[1].DataObject[0] as IntProperty).Value = 2;

            var hex2dDg = new ContentBoxViewModel() { Top = 90, Left = hex3dDg.Left + hex3dDg.Width, Width = 23, Height = 25, Alignment = AlignmentType.MiddleLeft, FontSize = FontSize.Medium, HasKey = true };
            hex2dDg.KeySelector.DataObject = new WordValueViewModel(16);
            hex2dDg.TypeContent = ContentType.Function;
            var hex2dDgFunction = ((FunctionViewModel)hex2dDg.DataObject);
            hex2dDgFunction.Id = FunctionType.Convert_OneDimensionalArrayToString;
            hex2dDgFunction[0].Parameter = ContentType.Text;
            (hex2dDgFunction[0].DataObject[0] as TextProperty).Value = "HexVal";
            (hex2dDgFunction[1].DataObject[0] as IntProperty).Value = 1;

            // Least significant digit, with key 1 and element 0.
            var hex1dDg = new ContentBoxViewModel() { Top = 90, Left = hex2dDg.Left + hex2dDg.Width, Width = 23, Height = 25, Alignment = AlignmentType.MiddleLeft, FontSize = FontSize.Medium, HasKey = true };
            hex1dDg.KeySelector.DataObject = new WordValueViewModel(1);
            hex1dDg.TypeContent = ContentType.Function;
            var hex1dDgFunction = ((FunctionViewModel)hex1dDg.DataObject);
            hex1dDgFunction.Id = FunctionType.Convert_OneDimensionalArrayToString;
            hex1dDgFunction[0].Parameter = ContentType.Text;
            (hex1dDgFunction[0].DataObject[0] as TextProperty).Value = "HexVal";
            (hex1dDgFunction[1].DataObject[0] as IntProperty).Value = 0;

            #endregion

            // The description goes in zone 1. The digits go in zone 2, added from most to least
            // significant, and the "0x" prefix goes in zone 3.
            AddContentInZone(descriptionContentAction, ZoneNumber.Zone1);
            AddContentInZone(hex4dDg, ZoneNumber.Zone2);
            AddContentInZone(hex3dDg, ZoneNumber.Zone2);
            AddContentInZone(hex2dDg, ZoneNumber.Zone2);
            AddContentInZone(hex1dDg, ZoneNumber.Zone2);
            AddContentInZone(hexaTxt, ZoneNumber.Zone3);

            #region Events

            // Each of these selectors starts from an empty KP_Action and is filled by casting its
            // sub-properties. A cast throws if a slot holds a different property type.
            var eventPush = new EventSelectorProperty(new KP_Action(), true);
            eventPush.Event = EventType.FunctionKeyPushed;
            var pushAction = (ActionSelectorProperty)eventPush.SubProperties[0];
            // Function key: runs Convert_ByteToString on the "HexVal" array, with the number 1 as
            // the last argument.
            pushAction.TypeAction = ActionType.SetModuleDisplayActiveDisplayPageView;
            ((ComboBoxProperty)pushAction.Action[0]).Value = FunctionType.Convert_ByteToString;
            ((FunctionParameterSelectorProperty)pushAction.Action[1]).Parameter = ContentType.Text;
            ((TextProperty)((FunctionParameterSelectorProperty)pushAction.Action[1]).SubProperties[0]).Value = "HexVal";
            ((FunctionParameterSelectorProperty)pushAction.Action[2]).Parameter = ContentType.Number;
            ((IntProperty)((FunctionParameterSelectorProperty)pushAction.Action[2]).SubProperties[0]).Value = 1;
            _events.Add(eventPush);

            // A second binding for the same function key, added after the conversion. It calls
            // SetModuleDisplayActiveDisplayPage with an empty argument array.
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.FunctionKeyPushed })
            {
                Event = EventType.FunctionKeyPushed,
                Action = new FunctionViewModel(FunctionType.SetModuleDisplayActiveDisplayPage, new DisplayDataObjectViewModel[0])
            });

            // Up button: increments the "HexVal" element whose index is the result of
            // GetModuleDisplaySelectedItem, and passes the numbers 3 and 4 as the last two
            // arguments.
            var eventIncrement = new EventSelectorProperty(new KP_Action(), true);
            eventIncrement.Event = EventType.UpButton_Pushed;
            var incrementAction = (ActionSelectorProperty)eventIncrement.SubProperties[0];
            incrementAction.TypeAction = ActionType.SetModuleDisplayActiveDisplayPageView;
            ((ComboBoxProperty)incrementAction.Action[0]).Value = FunctionType.IncrementArrayItem;
            ((FunctionParameterSelectorProperty)incrementAction.Action[1]).Parameter = ContentType.Text;
            ((TextProperty)((FunctionParameterSelectorProperty)incrementAction.Action[1]).SubProperties[0]).Value = "HexVal";
            ((FunctionParameterSelectorProperty)incrementAction.Action[2]).Parameter = ContentType.Function;
            ((ComboBoxProperty)((FunctionParameterSelectorProperty)incrementAction.Action[2]).SubProperties[0]).Value = FunctionType.GetModuleDisplaySelectedItem;
            ((FunctionParameterSelectorProperty)incrementAction.Action[3]).Parameter = ContentType.Number;
            ((IntProperty)((FunctionParameterSelectorProperty)incrementAction.Action[3]).SubProperties[0]).Value = 3;
            ((FunctionParameterSelectorProperty)incrementAction.Action[4]).Parameter = ContentType.Number;
            ((IntProperty)((FunctionParameterSelectorProperty)incrementAction.Action[4]).SubProperties[0]).Value = 4;
            _events.Add(eventIncrement);

            // Down button: mirrors the up binding, using DecrementArrayItem with the same five
            // arguments. Keep the two argument lists in step when editing either one.
            var eventDecrement = new EventSelectorProperty(new KP_Action(), true);
            eventDecrement.Event = EventType.DownButton_Pushed;
            var decrementAction = (ActionSelectorProperty)eventDecrement.SubProperties[0];
            decrementAction.TypeAction = ActionType.SetModuleDisplayActiveDisplayPageView;
            ((ComboBoxProperty)decrementAction.Action[0]).Value = FunctionType.DecrementArrayItem;
            ((FunctionParameterSelectorProperty)decrementAction.Action[1]).Parameter = ContentType.Text;
            ((TextProperty)((FunctionParameterSelectorProperty)decrementAction.Action[1]).SubProperties[0]).Value = "HexVal";
            ((FunctionParameterSelectorProperty)decrementAction.Action[2]).Parameter = ContentType.Function;
            ((ComboBoxProperty)((FunctionParameterSelectorProperty)decrementAction.Action[2]).SubProperties[0]).Value = FunctionType.GetModuleDisplaySelectedItem;
            ((FunctionParameterSelectorProperty)decrementAction.Action[3]).Parameter = ContentType.Number;
            ((IntProperty)((FunctionParameterSelectorProperty)decrementAction.Action[3]).SubProperties[0]).Value = 3;
            ((FunctionParameterSelectorProperty)decrementAction.Action[4]).Parameter = ContentType.Number;
            ((IntProperty)((FunctionParameterSelectorProperty)decrementAction.Action[4]).SubProperties[0]).Value = 4;
            _events.Add(eventDecrement);

            // Encoder turned left: runs Convert_ByteToString, with slot 1 holding the number 1 and
            // slot 2 holding the text "HexVal".
            var eventLeft = new EventSelectorProperty(new KP_Action(), true);
            eventLeft.Event = EventType.EncoderLeft;
            var leftAction = (ActionSelectorProperty)eventLeft.SubProperties[0];
            leftAction.TypeAction = ActionType.SetModuleDisplayActiveDisplayPageView;
            ((ComboBoxProperty)leftAction.Action[0]).Value = FunctionType.Convert_ByteToString;
            ((FunctionParameterSelectorProperty)leftAction.Action[1]).Parameter = ContentType.Number;
            ((IntProperty)((FunctionParameterSelectorProperty)leftAction.Action[1]).SubProperties[0]).Value = 1;
            ((FunctionParameterSelectorProperty)leftAction.Action[2]).Parameter = ContentType.Text;
            ((TextProperty)((FunctionParameterSelectorProperty)leftAction.Action[2]).SubProperties[0]).Value = "HexVal";
            _events.Add(eventLeft);

            // Then a navigation action for the same left turn, with History set to None.
            _events.Add(new EventSelectorProperty(new KP_Action
            {
                Event = EventType.EncoderLeft,
                DoAction = new KP_Navigation
                {
                    History = NavigationHistoryType.None
                }
            }, true));

            // Encoder turned right: the same pair as the left turn, a Convert_ByteToString action
            // followed by a navigation with History None.
            var eventRight = new EventSelectorProperty(new KP_Action(), true);
            eventRight.Event = EventType.EncoderRight;
            var rightAction = (ActionSelectorProperty)eventRight.SubProperties[0];
            rightAction.TypeAction = ActionType.SetModuleDisplayActiveDisplayPageView;
            ((ComboBoxProperty)rightAction.Action[0]).Value = FunctionType.Convert_ByteToString;
            ((FunctionParameterSelectorProperty)rightAction.Action[1]).Parameter = ContentType.Number;
            ((IntProperty)((FunctionParameterSelectorProperty)rightAction.Action[1]).SubProperties[0]).Value = 1;
            ((FunctionParameterSelectorProperty)rightAction.Action[2]).Parameter = ContentType.Text;
            ((TextProperty)((FunctionParameterSelectorProperty)rightAction.Action[2]).SubProperties[0]).Value = "HexVal";
            _events.Add(eventRight);

            _events.Add(new EventSelectorProperty(new KP_Action
            {
                Event = EventType.EncoderRight,
                DoAction = new KP_Navigation
                {
                    History = NavigationHistoryType.None
                }
            }, true));

            // Encoder pushed: only a navigation with History None, with no conversion bound before
            // it.
            _events.Add(new EventSelectorProperty(new KP_Action
            {
                Event = EventType.EncoderPushed,
                DoAction = new KP_Navigation
                {
                    History = NavigationHistoryType.None
                }
            }, true));

            #endregion
        }

        /// <summary>
        /// Returns this same instance rather than a copy, so any change made through the returned
        /// page also changes this template.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        /// <summary>
        /// The page argument is not read. The result is always a freshly built instance whose
        /// content and events all come from the constructor.
        /// </summary>
        public static EditWordHexPage LoadFromPage( DisplayPage page )
        {
            return new EditWordHexPage();
        }
    }
}
