/*
 * Builds a fixed display page for editing a double-word value as decimal digits, entirely in the
 * constructor. A centered box in zone 1 shows a page parameter. Eleven digit boxes across zones 2
 * and 3 each render through DIGIT4111_DWORD_DEC_DC against the shared function parameter "DecVal",
 * and ten of them carry a power-of-ten key value from 10^9 down to 1. Hold-press handlers on the
 * first box and on the page call further digit functions on "DecVal". Release handlers for OK, X
 * and R1 run ACTION1_COPY_VALUE between "DecVal" and content index 1, and X, R1 and F3 also pop
 * navigation history. ConvertToPage and LoadFromPage do no translation of their own and simply
 * hand back this layout.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Declares no fields of its own. All state goes into inherited members (_header, _footer,
    /// _events and the zone contents), which the constructor fills in.
    /// </summary>
    public class EditDWordDecPage : EditPageBase
    {
        /// <summary>
        /// Static, so code can match or navigate to this page by name without building an instance.
        /// The constructor assigns this same value to PageName, so the two never differ.
        /// </summary>
        public static string SetupAppPageName { get { return "D#DWd10"; } }

        /// <summary>
        /// Passes TemplateType.SetupPageEditInfoDWd10 to the base constructor, which runs before
        /// this body, so the inherited _header, _footer and _events must already exist here.
        /// Building is purely declarative: nothing is read from input, and every instance comes out
        /// identical.
        /// </summary>
        public EditDWordDecPage()
            : base(TemplateType.SetupPageEditInfoDWd10)
        {
            // --- PAGE ---
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            // Sets the read-only flag alongside the setup-application owner; the code here only
            // sets the flag and does not check it.
            IsReadOnly       = true;
            // Taken from SetupAppPageName instead of a second literal, so lookups by the static
            // name and by the instance property stay in step.
            PageName         = SetupAppPageName;

            // --- HEADER ---
            _header.IsLabel = true;
            // A label-only header; IsLabel is set first, then the title text from the resource
            // library.
            _header.Title   = Library.EditDWordDec;

            // --- FOOTER ---
            _footer.LabelR1 = Library.Apply;
            // Only R1 and R4 get footer text. The event list further down binds OK, X, R1 and F3;
            // this constructor adds no handler for R4.
            _footer.LabelR4 = Library.Cancel;

            // --- ZONE 1 ---
            ContentBoxViewModel zoomBox = new ContentBoxViewModel
            {
                Top        = 30,
                Left       = 0,
                Width      = 240,  // Width  of zoom box
                Height     = 30,   // Height of zoom box
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                IsSelectable = false,
                IsSelectableInEditor = false,
                DataObject = new PageParameterViewModel(2)
            };

            // --- ZONE 2 ---
            ContentBoxViewModel dataElement0 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 7,
                Width      = 18,  // Width  of digit
                Height     = 25,  // Height of digit
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2
            };
            // The next lines cast DataObject to FunctionViewModel with as. If this assignment did
            // not leave a FunctionViewModel there, the cast yields null and the member access
            // throws NullReferenceException, so TypeContent must be set before them. The first
            // function argument, "DecVal", is shared by every digit box and every action below;
            // renaming it in only one place breaks the link between what is shown and what the
            // actions change. This box's second argument is 10, one above the highest position
            // used by the other ten boxes.
            dataElement0.TypeContent = ContentType.FunctionContent;
            (dataElement0.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement0.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement0.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement0.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 10;

            // Leftmost keyed digit. Unlike the first box it has HasKey set and a key value. Its
            // argument 9 matches the exponent of its key value 1000000000 = 10^9, and the same
            // pairing runs down the row. Ten decimal digits are enough for any 32-bit value, since
            // the largest unsigned one, 4,294,967,295, has ten digits.
            ContentBoxViewModel dataElement1 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 44,
                Width      = 18,  // Width
                Height     = 25,  // Height
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                HasKey     = true
            };
            // The key value is attached only because HasKey is true on this box. The first box has
            // neither, so it takes part in layout and display but carries no key value.
            dataElement1.KeySelector.DataObject = new WordValueViewModel(1000000000);
            // Same order as the first box: content type first, then the casts that depend on it.
            dataElement1.TypeContent = ContentType.FunctionContent;
            (dataElement1.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement1.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement1.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement1.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 9;

            // Boxes step right by 19 pixels, a width of 18 plus a 1-pixel gap (44, 63, 82, ...).
            // All of them sit at Top 90 with height 25.
            ContentBoxViewModel dataElement2 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 63,
                Width      = 18,  // Width  of digit
                Height     = 25,  // Height of digit
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                HasKey     = true
            };
            // Key value 10^8, paired with argument 8 below.
            dataElement2.KeySelector.DataObject = new WordValueViewModel(100000000);
            dataElement2.TypeContent = ContentType.FunctionContent;
            (dataElement2.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement2.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement2.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement2.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 8;

            ContentBoxViewModel dataElement3 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 82,
                Width      = 18,  // Width  of digit
                Height     = 25,  // Height of digit
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                HasKey     = true
            };
            // Key value 10^7 with argument 7; each keyed box follows the rule key value =
            // 10^argument.
            dataElement3.KeySelector.DataObject = new WordValueViewModel(10000000);
            dataElement3.TypeContent = ContentType.FunctionContent;
            (dataElement3.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement3.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement3.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement3.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 7;

            ContentBoxViewModel dataElement4 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 101,
                Width      = 18,  // Width  of digit
                Height     = 25,  // Height of digit
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                HasKey     = true
            };
            // Key value 10^6 with argument 6.
            dataElement4.KeySelector.DataObject = new WordValueViewModel(1000000);
            dataElement4.TypeContent = ContentType.FunctionContent;
            (dataElement4.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement4.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement4.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement4.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 6;

            ContentBoxViewModel dataElement5 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 120,
                Width      = 18,  // Width  of digit
                Height     = 25,  // Height of digit
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                HasKey     = true
            };
            // Key value 10^5 with argument 5. This is the last box placed in zone 2.
            dataElement5.KeySelector.DataObject = new WordValueViewModel(100000);
            dataElement5.TypeContent = ContentType.FunctionContent;
            (dataElement5.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement5.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement5.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement5.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 5;

            ContentBoxViewModel dataElement6 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 139,
                Width      = 18,  // Width  of digit
                Height     = 25,  // Height of digit
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                HasKey     = true
            };
            // Key value 10^4 with argument 4. This is the first of the five boxes that go to zone
            // 3.
            dataElement6.KeySelector.DataObject = new WordValueViewModel(10000);
            dataElement6.TypeContent = ContentType.FunctionContent;
            (dataElement6.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement6.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement6.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement6.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 4;

            ContentBoxViewModel dataElement7 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 157,
                Width      = 18,  // Width  of digit
                Height     = 25,  // Height of digit
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                HasKey     = true
            };
            // Left 157 is only 18 past the previous box at 139, which is exactly that box's width.
            // These two digits therefore touch with no gap, unlike the other steps of 19.
            dataElement7.KeySelector.DataObject = new WordValueViewModel(1000);
            dataElement7.TypeContent = ContentType.FunctionContent;
            (dataElement7.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement7.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement7.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement7.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 3;

            ContentBoxViewModel dataElement8 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 176,
                Width      = 18,  // Width  of digit
                Height     = 25,  // Height of digit
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                HasKey     = true
            };
            // Key value 10^2 with argument 2.
            dataElement8.KeySelector.DataObject = new WordValueViewModel(100);
            dataElement8.TypeContent = ContentType.FunctionContent;
            (dataElement8.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement8.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement8.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement8.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 2;

            ContentBoxViewModel dataElement9 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 195,
                Width      = 18,  // Width  of digit
                Height     = 25,  // Height of digit
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                HasKey     = true
            };
            // Key value 10^1 with argument 1.
            dataElement9.KeySelector.DataObject = new WordValueViewModel(10);
            dataElement9.TypeContent = ContentType.FunctionContent;
            (dataElement9.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement9.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement9.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement9.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 1;

            ContentBoxViewModel dataElement10 = new ContentBoxViewModel
            {
                Top        = 90,
                Left       = 214,
                Width      = 18,  // Width  of digit
                Height     = 25,  // Height of digit
                Alignment  = AlignmentType.Center,
                FontSize   = FontSize.Mode2,
                HasKey     = true
            };
            // The ones digit: key value 1 = 10^0 with argument 0. At Left 214 its right edge is
            // 232, still inside the 240-wide span of the zoom box above.
            dataElement10.KeySelector.DataObject = new WordValueViewModel(1);
            dataElement10.TypeContent = ContentType.FunctionContent;
            (dataElement10.DataObject as FunctionViewModel).Id = FunctionType.DIGIT4111_DWORD_DEC_DC;
            (dataElement10.DataObject as FunctionViewModel)[0].Parameter = ContentType.FunctionParameter;
            ((dataElement10.DataObject as FunctionViewModel)[0].DataObject[0] as TextProperty).Value = "DecVal";
            ((dataElement10.DataObject as FunctionViewModel)[1].DataObject[0] as IntProperty).Value = 0;

            // Zone membership is decided only by these calls, not by the box coordinates. Within
            // each zone, boxes are added from left to right.
            AddContentInZone(zoomBox, ZoneNumber.Zone1);
            // The unkeyed first box opens zone 2, followed by the 10^9 to 10^5 digits.
            AddContentInZone(dataElement0, ZoneNumber.Zone2);
            AddContentInZone(dataElement1, ZoneNumber.Zone2);
            AddContentInZone(dataElement2, ZoneNumber.Zone2);
            AddContentInZone(dataElement3, ZoneNumber.Zone2);
            AddContentInZone(dataElement4, ZoneNumber.Zone2);
            AddContentInZone(dataElement5, ZoneNumber.Zone2);
            // The split falls here: from the 10^4 digit onward, boxes go to zone 3.
            AddContentInZone(dataElement6, ZoneNumber.Zone3);
            AddContentInZone(dataElement7, ZoneNumber.Zone3);
            AddContentInZone(dataElement8, ZoneNumber.Zone3);
            AddContentInZone(dataElement9, ZoneNumber.Zone3);
            AddContentInZone(dataElement10, ZoneNumber.Zone3);

            // --- EVENTS ---
            EventSelectorProperty HoldOnPress_DW01
                     = new EventSelectorProperty(new KP_Action(), true);
            // Right hold-press handler for the first box. It calls DIGIT4113_DWORD_DEC_DC with
            // "DecVal", the integer 1 (marked +1) and content indices 3 and 4. The left handler
            // below differs only in its event and in passing 0.
            HoldOnPress_DW01.Event = EventType.HoldOnPressRHoldOnCntuntThenPress;
            (HoldOnPress_DW01.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;
            ((HoldOnPress_DW01.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.DIGIT4113_DWORD_DEC_DC;
            ((HoldOnPress_DW01.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.FunctionParameter;
            (((HoldOnPress_DW01.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
            ((HoldOnPress_DW01.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.Int;
            (((HoldOnPress_DW01.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1; // +1
            ((HoldOnPress_DW01.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((HoldOnPress_DW01.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 3; // {3}
            ((HoldOnPress_DW01.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((HoldOnPress_DW01.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 4; // {4}
            // Attached to the first box through AddOrInsertEvent rather than added to the page
            // list _events, so it belongs to that box alone. The left handler is attached the same
            // way.
            dataElement0.AddOrInsertEvent(HoldOnPress_DW01, -1);

            // Left hold-press mirror of the handler above, with the same function and content
            // indices.
            EventSelectorProperty HoldOnPress_DW00
                     = new EventSelectorProperty(new KP_Action(), true);
            // Uses the left event and passes 0 where the right handler passes 1; these are the
            // only two differences between the two handlers.
            HoldOnPress_DW00.Event = EventType.HoldOnPressLHoldOnCntuntThenPress;
            (HoldOnPress_DW00.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;
            ((HoldOnPress_DW00.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.DIGIT4113_DWORD_DEC_DC;
            ((HoldOnPress_DW00.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.FunctionParameter;
            (((HoldOnPress_DW00.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
            ((HoldOnPress_DW00.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.Int;
            (((HoldOnPress_DW00.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 0;
            ((HoldOnPress_DW00.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((HoldOnPress_DW00.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 3; // {3}
            ((HoldOnPress_DW00.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((HoldOnPress_DW00.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 4; // {4}
            // Both hold-press handlers now sit on the first box; the page-level hold-press
            // handlers added later are separate entries in _events.
            dataElement0.AddOrInsertEvent(HoldOnPress_DW00, -1);

            // OK release runs ACTION1_COPY_VALUE with "DecVal" first and content index 1 second.
            // Unlike X and R1, no history-pop entry is added for OK here.
            EventSelectorProperty Release_Ok
                     = new EventSelectorProperty(new KP_Action(), true);
            Release_Ok.Event = EventType.ReleaseOk;
            (Release_Ok.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;
            ((Release_Ok.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.ACTION1_COPY_VALUE;
            ((Release_Ok.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.FunctionParameter;
            (((Release_Ok.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
            ((Release_Ok.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((Release_Ok.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
            // Page-level entry, so it is not tied to any one box.
            _events.Add(Release_Ok);

            // A second page-level ReleaseOk entry, built from an event list holding only
            // ReleaseOk. Its action is BUTTON3079_WITHOUTNAVIGATE with an empty argument array,
            // and it sits after the copy entry in _events.
            _events.Add(new EventSelectorProperty(new List<EventType> { EventType.ReleaseOk }) { Event = EventType.ReleaseOk, Action = new FunctionViewModel(FunctionType.BUTTON3079_WITHOUTNAVIGATE, new DisplayDataObjectViewModel[0]) });
            // Page-level hold-press handlers. Unlike the two on the first box, these call
            // DIGIT4140 (right) and DIGIT4141 (left) SET_QAM_LEVEL. Their second argument is the
            // function content RETURNVALUE3072_QUALITY_STATE instead of an integer; content
            // indices 3 and 4 match the box-level handlers.
            EventSelectorProperty HoldOnPress_DW11 = new EventSelectorProperty(new KP_Action(), true);
            HoldOnPress_DW11.Event = EventType.HoldOnPressRHoldOnCntuntThenPress;
            (HoldOnPress_DW11.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;
            ((HoldOnPress_DW11.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.DIGIT4140_SET_QAM_LEVEL;
            ((HoldOnPress_DW11.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.FunctionParameter;
            (((HoldOnPress_DW11.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
            ((HoldOnPress_DW11.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.FunctionContent;
            (((HoldOnPress_DW11.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty).Value = FunctionType.RETURNVALUE3072_QUALITY_STATE;
            ((HoldOnPress_DW11.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((HoldOnPress_DW11.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 3; // {3}
            ((HoldOnPress_DW11.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((HoldOnPress_DW11.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 4; // {4}
            // Added to _events, so it belongs to the page rather than to one box.
            _events.Add(HoldOnPress_DW11);

            // Left counterpart of the handler above; it differs only in its event and function id.
            EventSelectorProperty HoldOnPress_DW10 = new EventSelectorProperty(new KP_Action(), true);
            HoldOnPress_DW10.Event = EventType.HoldOnPressLHoldOnCntuntThenPress;
            (HoldOnPress_DW10.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;
            ((HoldOnPress_DW10.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.DIGIT4141_SET_QAM_LEVEL;
            ((HoldOnPress_DW10.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.FunctionParameter;
            (((HoldOnPress_DW10.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
            ((HoldOnPress_DW10.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.FunctionContent;
            (((HoldOnPress_DW10.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty).Value = FunctionType.RETURNVALUE3072_QUALITY_STATE;
            ((HoldOnPress_DW10.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((HoldOnPress_DW10.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 3; // {3}
            ((HoldOnPress_DW10.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((HoldOnPress_DW10.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 4; // {4}
            // With this entry the page holds one right and one left page-level hold-press handler.
            _events.Add(HoldOnPress_DW10);

            // X release copies between the same two values as OK but lists them in the opposite
            // order: content index 1 first, "DecVal" second.
            EventSelectorProperty Release_X 
                     = new EventSelectorProperty(new KP_Action(), true);
            Release_X.Event = EventType.ReleaseX;
            (Release_X.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;
            ((Release_X.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.ACTION1_COPY_VALUE;
            ((Release_X.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((Release_X.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
            ((Release_X.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.FunctionParameter;
            (((Release_X.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
            // The copy entry for X is added first; the separate ReleaseX entry on the next line
            // pops navigation history.
            _events.Add(Release_X);
            // Built directly from a KP_Action that names the event and a KP_Navigation with
            // History set to Pop, rather than through the sub-property casts used above.
            _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.ReleaseX, DoAction = new KP_Navigation { History = NavigationHistoryType.Pop } }, true));

            // Handler for the footer key labelled Apply.
            EventSelectorProperty Release_R1
                     = new EventSelectorProperty(new KP_Action(), true);
            // R1 (Apply) uses the same parameter order as OK, then pops the history.
            Release_R1.Event = EventType.ReleaseR1;
            (Release_R1.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;
            ((Release_R1.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.ACTION1_COPY_VALUE;
            ((Release_R1.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.FunctionParameter;
            (((Release_R1.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
            ((Release_R1.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.ContentIndex;
            (((Release_R1.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
            // The copy entry is appended before its matching pop entry on the next line, the same
            // order used for X.
            _events.Add(Release_R1);
            _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.ReleaseR1, DoAction = new KP_Navigation { History = NavigationHistoryType.Pop } }, true));
            // F3 only pops history. No copy of "DecVal" is attached, so leaving through F3 runs no
            // ACTION1_COPY_VALUE.
            _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.ReleaseF3, DoAction = new KP_Navigation { History = NavigationHistoryType.Pop } }, true));
        }

        /// <summary>
        /// Returns this instance as the DisplayPage with no conversion or copy, so later changes to
        /// the returned page change this object.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        /// <summary>
        /// Never reads page, so a null argument is accepted. Whatever the page holds, the result
        /// equals a newly constructed EditDWordDecPage with the fixed layout above.
        /// </summary>
        public static EditDWordDecPage LoadFromPage(DisplayPage page)
        {
            return new EditDWordDecPage();
        }
    }
}
