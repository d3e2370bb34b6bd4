/*
 * Builds a fixed display template for editing a string. The constructor sets the page name, header
 * and footer labels, a full-width value box, a row of three boxes around a framed middle cell, and
 * an ordered list of event-bound actions, all while _pageLoading is true. The actions share a
 * temporary string StrVal and the variables cpt1 and "cpt1 +1". The three row boxes read StrVal
 * through HexToStr with those variables as parameters, so what the events write to them changes
 * what the row shows. ConvertToPage returns the instance itself, and LoadFromPage builds a fresh
 * template without reading its argument.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    using System.Windows.Controls;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
	using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
	using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
	using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
	using Enum = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
	
    /// <summary>
    /// Class EditStrPage
    /// </summary>
    public class EditStrPage : EditPageBase
    {
        #region Const

        /// <summary>
        /// Get the SetUp App Page Name
        /// </summary>
        public static string SetupAppPageName
        {
            // Static, so callers can get the name without building a page; the constructor copies
            // it into PageName, so every instance carries this same fixed value.
            get
            {
                return "D#Str";
            }
        }
		
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the EditStrPage class
        /// </summary>
        public EditStrPage() : base(Enum.TemplateType.EditStrFile)
        {
            // Set before anything else and cleared only as the constructor's last step, so every
            // AddContentInZone, event registration and AddLine below runs while it is true; new
            // setup steps belong between the two assignments.
            this._pageLoading = true;
            this.ApplicationOwner = ApplicationOwnerType.SetupApplication;
            this.IsReadOnly = true;
            // Taking PageName from the static property keeps the instance name and
            // SetupAppPageName from drifting apart.
            this.PageName = SetupAppPageName;
            // Header
            this._header.IsLabel = true;
			// The header title and the four footer labels come from the resource class rather than
			// literals, so their text follows whichever resources are in use.
			this._header.Title = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.EditString;
            // Footer
            this._footer.LabelR1 = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.Valid;
            // The right-side footer slots are filled in order R1 to R4 with Valid, Previous, Next
            // and Cancel.
            this._footer.LabelR2 = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.Previous;
            this._footer.LabelR3 = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.Next;
            this._footer.LabelR4 = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.Cancel;
			// Editor
			ContentBoxViewModel valueBox = new ContentBoxViewModel()
			{
				Top = 30,
				Left = 0,
				Width = 240,
				Height = 30,
				Alignment = AlignmentType.Centered,
				FontSize = FontSize.Large,
				IsSelectable = false,
				DataObject = new PageParameterViewModel(1)
            };
			// The three HexToStr boxes share Top 90 and Height 25 and tile the same 240-wide row
			// as the value box: left spans 0 to 105, middle 110 to 130, right 135 to 240, with
			// 5-pixel gaps between. All three read StrVal and differ only in their second and
			// third parameters: this one uses 0 and cpt1, the middle one cpt1 and 1, the right one
			// "cpt1 +1" and 16.
			ContentBoxViewModel leftCharsBox = new ContentBoxViewModel()
			{
				Top = 90,
				Left = 0,
				Width = 105,
				Height = 25,
				Alignment = AlignmentType.LeftBottom,
				FontSize = FontSize.Large,
				IsSelectable = false,
				DataObject = new FunctionViewModel(Enum.FunctionType.HexToStr, new DisplayDataObjectViewModel[]{
					new TemporaryStrVariableViewModel("StrVal"),
					new WordValueViewModel(0),
					new TemporaryVariableViewModel("cpt1")
				})
            };
			// The narrow middle cell, 20 wide and centered, is the one framed by the lines added
			// at the end; its parameters are cpt1 and a fixed 1, so any event that writes cpt1
			// changes what this cell shows.
			ContentBoxViewModel currentCharBox = new ContentBoxViewModel()
			{
				Top = 90,
				Left = 110,
				Width = 20,
				Height = 25,
				Alignment = AlignmentType.Centered,
				FontSize = FontSize.Large,
				IsSelectable = false,
				DataObject = new FunctionViewModel(Enum.FunctionType.HexToStr, new DisplayDataObjectViewModel[]{
					new TemporaryStrVariableViewModel("StrVal"),
					new TemporaryVariableViewModel("cpt1"),
					new WordValueViewModel(1)
				})
            };
			// Right-aligned so its text sits against the row's right edge at 240; its second
			// parameter is "cpt1 +1", which prop2, prop9 and prop10 write, and its third is the
			// fixed 16.
			ContentBoxViewModel rightCharsBox = new ContentBoxViewModel()
			{
				Top = 90,
				Left = 135,
				Width = 105,
				Height = 25,
				Alignment = AlignmentType.RightBottom,
				FontSize = FontSize.Large,
				IsSelectable = false,
				DataObject = new FunctionViewModel(Enum.FunctionType.HexToStr, new DisplayDataObjectViewModel[]{
					new TemporaryStrVariableViewModel("StrVal"),
					new TemporaryVariableViewModel("cpt1 +1"),
					new WordValueViewModel(16)
				}),
            };
            // The value box goes alone into Zone1 and the three row boxes into Zone3, added left,
            // middle, right; the value box shows page parameter 1 rather than StrVal, so none of
            // the temporaries below feed it.
            this.AddContentInZone(valueBox, ZoneNumber.Zone1);
            this.AddContentInZone(leftCharsBox, ZoneNumber.Zone3);
            this.AddContentInZone(currentCharBox, ZoneNumber.Zone3);
            this.AddContentInZone(rightCharsBox, ZoneNumber.Zone3);
            // Logic
            EventSelectorProperty prop0 = new EventSelectorProperty(new KP_Action(), true);
			// Each property-built action follows one path: SubProperties[0] is cast to
			// ActionSelectorProperty, Action[0] picks the function, and Action[1] onward are its
			// parameters, each set by choosing a content type and then writing its
			// SubProperties[0]. Each cast matches the type chosen just before it, TextProperty
			// after a named variable or string and IntProperty after Byte or ConstantInteger, so
			// changing a Parameter means changing the cast that follows it.
			prop0.Event = Enum.EventType.IN_ActionInx_1;
			((ActionSelectorProperty)prop0.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop0.SubProperties[0]).Action[0]).Value = Enum.FunctionType.Assign;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop0.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.TemporaryNotInitializedStr;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop0.SubProperties[0]).Action[1]).SubProperties[0]).Value = "StrVal";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop0.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.Var;
			((ComboBoxProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop0.SubProperties[0]).Action[2]).SubProperties[0]).Value = Enum.FunctionType.StrHex;
			((FunctionParameterSelectorProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop0.SubProperties[0]).Action[2]).SubProperties[1]).Value = Enum.ContentType.Byte;
			((IntProperty)((FunctionParameterSelectorProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop0.SubProperties[0]).Action[2]).SubProperties[1]).SubProperties[0]).Value = 2;
			((FunctionParameterSelectorProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop0.SubProperties[0]).Action[2]).SubProperties[2]).Value = Enum.ContentType.Byte;
			((IntProperty)((FunctionParameterSelectorProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop0.SubProperties[0]).Action[2]).SubProperties[2]).SubProperties[0]).Value = 3;
			// prop0 fills StrVal from a nested function: Action[2] is a Var whose SubProperties[0]
			// selects StrHex and whose SubProperties[1] and [2] hold Byte 2 and Byte 3. The same
			// two bytes reappear with StrVal in the SortWord actions on OUT and IN_Enter.
			this._events.Add(prop0);
			
			// prop0, prop1 and prop2 all hang on IN_ActionInx_1 and are added in that order: fill
			// StrVal, set cpt1 to 0, then set "cpt1 +1" to 1, so on that event the two variables
			// start one apart.
			EventSelectorProperty prop1 = new EventSelectorProperty(new KP_Action(), true);
			prop1.Event = Enum.EventType.IN_ActionInx_1;
			((ActionSelectorProperty)prop1.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop1.SubProperties[0]).Action[0]).Value = Enum.FunctionType.Assign;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop1.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.Variable;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop1.SubProperties[0]).Action[1]).SubProperties[0]).Value = "cpt1";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop1.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop1.SubProperties[0]).Action[2]).SubProperties[0]).Value = 0;
			this._events.Add(prop1);
			
			EventSelectorProperty prop2 = new EventSelectorProperty(new KP_Action(), true);
			prop2.Event = Enum.EventType.IN_ActionInx_1;
			((ActionSelectorProperty)prop2.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop2.SubProperties[0]).Action[0]).Value = Enum.FunctionType.Assign;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop2.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.Variable;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop2.SubProperties[0]).Action[1]).SubProperties[0]).Value = "cpt1 +1";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop2.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop2.SubProperties[0]).Action[2]).SubProperties[0]).Value = 1;
			this._events.Add(prop2);
			
			// prop3 and prop4 take identical parameters, StrVal and cpt1, and differ only in
			// event, IN_ActionInx_16 versus IN_ActionInx_17, and in function, MemSetDefault versus
			// MemSetNext.
			EventSelectorProperty prop3 = new EventSelectorProperty(new KP_Action(), true);
			prop3.Event = Enum.EventType.IN_ActionInx_16;
			((ActionSelectorProperty)prop3.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop3.SubProperties[0]).Action[0]).Value = Enum.FunctionType.MemSetDefault;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop3.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.TemporaryNotInitializedStr;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop3.SubProperties[0]).Action[1]).SubProperties[0]).Value = "StrVal";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop3.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.Variable;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop3.SubProperties[0]).Action[2]).SubProperties[0]).Value = "cpt1";
			this._events.Add(prop3);
			
			EventSelectorProperty prop4 = new EventSelectorProperty(new KP_Action(), true);
			prop4.Event = Enum.EventType.IN_ActionInx_17;
			((ActionSelectorProperty)prop4.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop4.SubProperties[0]).Action[0]).Value = Enum.FunctionType.MemSetNext;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop4.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.TemporaryNotInitializedStr;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop4.SubProperties[0]).Action[1]).SubProperties[0]).Value = "StrVal";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop4.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.Variable;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop4.SubProperties[0]).Action[2]).SubProperties[0]).Value = "cpt1";
			this._events.Add(prop4);
			
			// OUT and IN_Enter each get two entries: a SortWord taking Byte 2, Byte 3 and StrVal,
			// then a navigation to the previous page; in both cases the SortWord is added first.
			EventSelectorProperty prop5 = new EventSelectorProperty(new KP_Action(), true);
			prop5.Event = Enum.EventType.OUT;
			((ActionSelectorProperty)prop5.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop5.SubProperties[0]).Action[0]).Value = Enum.FunctionType.SortWord;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop5.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.Byte;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop5.SubProperties[0]).Action[1]).SubProperties[0]).Value = 2;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop5.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.Byte;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop5.SubProperties[0]).Action[2]).SubProperties[0]).Value = 3;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop5.SubProperties[0]).Action[3]).Parameter = Enum.ContentType.TemporaryNotInitializedStr;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop5.SubProperties[0]).Action[3]).SubProperties[0]).Value = "StrVal";
			this._events.Add(prop5);
			
			// Navigation entries set Event and DoAction directly in a KP_Action initializer
			// instead of going through the property tree, as they carry no function parameters.
			this._events.Add(new EventSelectorProperty(new KP_Action(){
				Event = Enum.EventType.OUT,
				DoAction = new KP_Navigation(){
					History = Enum.NavigationHistoryType.Previous
				}
			}, true));

			// prop11 repeats prop5's SortWord on IN_Enter, so any change to those parameters has
			// to be made in both.
			EventSelectorProperty prop11 = new EventSelectorProperty(new KP_Action(), true);
			prop11.Event = Enum.EventType.IN_Enter;
			((ActionSelectorProperty)prop11.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop11.SubProperties[0]).Action[0]).Value = Enum.FunctionType.SortWord;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop11.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.Byte;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop11.SubProperties[0]).Action[1]).SubProperties[0]).Value = 2;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop11.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.Byte;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop11.SubProperties[0]).Action[2]).SubProperties[0]).Value = 3;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop11.SubProperties[0]).Action[3]).Parameter = Enum.ContentType.TemporaryNotInitializedStr;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop11.SubProperties[0]).Action[3]).SubProperties[0]).Value = "StrVal";
			this._events.Add(prop11);

			// Same back-navigation as on OUT, registered after prop11 so IN_Enter keeps the
			// SortWord-then-navigate order.
			this._events.Add(new EventSelectorProperty(new KP_Action(){
				Event = Enum.EventType.IN_Enter,
				DoAction = new KP_Navigation(){
					History = Enum.NavigationHistoryType.Previous
				}
			}, true));

			// Both IN_Down entries call Equal with a 1 followed by two bounds: cpt1 with 0 and 15
			// here, "cpt1 +1" with 1 and 16 in prop7. Each bound of the second pair is the first
			// shifted up by one, matching the one-apart start set on IN_ActionInx_1.
			EventSelectorProperty prop6 = new EventSelectorProperty(new KP_Action(), true);
			prop6.Event = Enum.EventType.IN_Down;
			((ActionSelectorProperty)prop6.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop6.SubProperties[0]).Action[0]).Value = Enum.FunctionType.Equal;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop6.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.Variable;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop6.SubProperties[0]).Action[1]).SubProperties[0]).Value = "cpt1";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop6.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop6.SubProperties[0]).Action[2]).SubProperties[0]).Value = 1;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop6.SubProperties[0]).Action[3]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop6.SubProperties[0]).Action[3]).SubProperties[0]).Value = 0;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop6.SubProperties[0]).Action[4]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop6.SubProperties[0]).Action[4]).SubProperties[0]).Value = 15;
			this._events.Add(prop6);
			
			// The name "cpt1 +1", space included, is written the same way here, in the right-hand
			// box and in prop2, prop9 and prop10; each place refers to it by this exact text, so a
			// rename must touch them all.
			EventSelectorProperty prop7 = new EventSelectorProperty(new KP_Action(), true);
			prop7.Event = Enum.EventType.IN_Down;
			((ActionSelectorProperty)prop7.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop7.SubProperties[0]).Action[0]).Value = Enum.FunctionType.Equal;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop7.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.Variable;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop7.SubProperties[0]).Action[1]).SubProperties[0]).Value = "cpt1 +1";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop7.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop7.SubProperties[0]).Action[2]).SubProperties[0]).Value = 1;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop7.SubProperties[0]).Action[3]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop7.SubProperties[0]).Action[3]).SubProperties[0]).Value = 1;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop7.SubProperties[0]).Action[4]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop7.SubProperties[0]).Action[4]).SubProperties[0]).Value = 16;
			this._events.Add(prop7);
			
			// prop8 is the only action that reaches Action[5]; it passes StrVal and cpt1 to
			// StrToHexByte followed by 1, 0 and 15, the same constants prop6 uses for cpt1.
			EventSelectorProperty prop8 = new EventSelectorProperty(new KP_Action(), true);
			prop8.Event = Enum.EventType.offVisible;
			((ActionSelectorProperty)prop8.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[0]).Value = Enum.FunctionType.StrToHexByte;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.TemporaryNotInitializedStr;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[1]).SubProperties[0]).Value = "StrVal";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.Variable;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[2]).SubProperties[0]).Value = "cpt1";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[3]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[3]).SubProperties[0]).Value = 1;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[4]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[4]).SubProperties[0]).Value = 0;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[5]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop8.SubProperties[0]).Action[5]).SubProperties[0]).Value = 15;
			this._events.Add(prop8);
			
			// offVisible has three entries added in this order: StrToHexByte on StrVal at cpt1,
			// then "cpt1 +1" assigned from cpt1, then Increment on "cpt1 +1".
			EventSelectorProperty prop9 = new EventSelectorProperty(new KP_Action(), true);
			prop9.Event = Enum.EventType.offVisible;
			((ActionSelectorProperty)prop9.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop9.SubProperties[0]).Action[0]).Value = Enum.FunctionType.Assign;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop9.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.Variable;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop9.SubProperties[0]).Action[1]).SubProperties[0]).Value = "cpt1 +1";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop9.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.Variable;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop9.SubProperties[0]).Action[2]).SubProperties[0]).Value = "cpt1";
			this._events.Add(prop9);
			
			// Increment runs on "cpt1 +1" only after prop9 has copied cpt1 into it, with 1, 1 and
			// 16, the same constants prop7 gives Equal for that variable.
			EventSelectorProperty prop10 = new EventSelectorProperty(new KP_Action(), true);
			prop10.Event = Enum.EventType.offVisible;
			((ActionSelectorProperty)prop10.SubProperties[0]).TypeAction = Enum.ActionType.Standard;
			((ComboBoxProperty)((ActionSelectorProperty)prop10.SubProperties[0]).Action[0]).Value = Enum.FunctionType.Increment;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop10.SubProperties[0]).Action[1]).Parameter = Enum.ContentType.Variable;
			((TextProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop10.SubProperties[0]).Action[1]).SubProperties[0]).Value = "cpt1 +1";
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop10.SubProperties[0]).Action[2]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop10.SubProperties[0]).Action[2]).SubProperties[0]).Value = 1;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop10.SubProperties[0]).Action[3]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop10.SubProperties[0]).Action[3]).SubProperties[0]).Value = 1;
			((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop10.SubProperties[0]).Action[4]).Parameter = Enum.ContentType.ConstantInteger;
			((IntProperty)((FunctionParameterSelectorProperty)((ActionSelectorProperty)prop10.SubProperties[0]).Action[4]).SubProperties[0]).Value = 16;
			this._events.Add(prop10);
			
			// IN_Escape only navigates back; unlike OUT and IN_Enter it has no SortWord entry
			// before the navigation.
			this._events.Add(new EventSelectorProperty(new KP_Action(){
				Event = Enum.EventType.IN_Escape,
				DoAction = new KP_Navigation(){
					History = Enum.NavigationHistoryType.Previous
				}
			}, true));

            // Links
            this.AddLine(new LineViewModel() { Top = 89, Left = 107, Orientation = System.Windows.Controls.Orientation.Horizontal, Thickness = 1, Width = 26, IsSelectableInEditor = false });
            // With the first line, these frame the middle box: the horizontals at Top 89 and 115
            // span Left 107 to 133, and the verticals at Left 107 and 132 run 27 high from 89 to
            // 116, enclosing the box at 110–130 by 90–115. The coordinates are fixed, so moving or
            // resizing currentCharBox means updating these too.
            this.AddLine(new LineViewModel() { Top = 115, Left = 107, Orientation = System.Windows.Controls.Orientation.Horizontal, Thickness = 1, Width = 26, IsSelectableInEditor = false });
            this.AddLine(new LineViewModel() { Top = 89, Left = 107, Orientation = System.Windows.Controls.Orientation.Vertical, Thickness = 1, Height = 27, IsSelectableInEditor = false });
            this.AddLine(new LineViewModel() { Top = 89, Left = 132, Orientation = System.Windows.Controls.Orientation.Vertical, Thickness = 1, Height = 27, IsSelectableInEditor = false });
			
            // Cleared only after every box, event and line has been added.
            this._pageLoading = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Convert the edit string page to a page
        /// </summary>
        /// <returns>Converted page</returns>
        public override DisplayPage ConvertToPage()
        {
            // Returns this same instance rather than a copy, so changes made through the result
            // change this page.
            return this;
        }
        /// <summary>
        /// Load an edit string page from a page
        /// </summary>
        /// <param name="page">The page</param>
        /// <returns>The loaded edit string page</returns>
        public static EditStrPage LoadFromPage(DisplayPage page)
        {
            // The page argument is not read; the result is a new instance built by the
            // constructor, holding only the fixed template content.
            return new EditStrPage();
        }

        #endregion
    }
}
