/*
 * Builds a fixed, read-only display page of the setup application for editing one memory bit, with
 * all layout and wiring done in the constructor. The header shows a label title, and the footer
 * labels its R1 and R4 keys Apply and Cancel. The body holds a memory content box and an on/off
 * bit box bound to the temporary variable "BitVal". Touchpad and keypad entries added to _events
 * run IncInt between "BitVal" and memory 1, navigate backward, or run GetBit. The page converts to
 * itself, and loading from any page rebuilds the same default layout.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class EditMemBitPage : EmptyTemplate
    {
        /// <summary>
        /// Declared with new, so it hides the base member and the value read depends on the static
        /// type used; the constructor assigns it as PageName.
        /// </summary>
        public static new string SetupAppPageName
        {
            get
            {
                return "D#Memb";
            }
        }

        /// <summary>
        /// Passing TemplateType.EditMemoryBit to the base sets the template kind before the header,
        /// footer and elements below are filled in.
        /// </summary>
        public EditMemBitPage() : base(TemplateType.EditMemoryBit)
        {
            this.ApplicationOwner = ApplicationOwnerType.SetupApplication;

            this.IsReadOnly = true;
            this.PageName = EditMemBitPage.SetupAppPageName;

            this._header.IsLabel = true;
            this._header.Title = Resources.Display.Label.Library.EditMemoryBit;

            this._footer.LabelR1 = Resources.Display.Label.Library.Apply;
            this._footer.LabelR4 = Resources.Display.Label.Library.Cancel;

            // Sits at Left 0 with Width 240, so it spans the row at Top 30; it is display-only,
            // being selectable neither at run time nor in the editor.
            ContentBoxViewModel memb = new ContentBoxViewModel() { Top = 30, Left = 0, Width = 240, Height = 30, Alignment = AlignmentType.CC, FontSize = FontSize.Medium, IsSelectable = false, IsSelectableInEditor = false };
            // The next line reads DataObject as a PageParameterViewModel and sets its first entry,
            // an IntProperty, to 2; if either as-cast yields null, that line throws a
            // NullReferenceException.
            memb.TypeContent = ContentType.Memory;
            ((memb.DataObject as DataObject.PageParameterViewModel)[0] as Property.IntProperty).Value = 2;
            AddElement(memb);

            // Bound by name to the temporary variable "BitVal", the same text the Touchpad and
            // TouchpadD handlers pass to IncInt, so the spellings must stay identical.
            BitBoxViewModel b0 = new BitBoxViewModel() { Top = 90, Left = 70, Width = 100, Height = 40, FontSize = FontSize.Medium, IsLabel = true, TextOFF = Resources.Display.Label.Library.Off, TextON = Resources.Display.Label.Library.On, Variable = new DataObject.TemporaryVariableViewModel("BitVal") };
            AddElement(b0);

            // Action slot 0 picks the function and slots 1 and 2 its parameters; here IncInt gets
            // the temporary variable "BitVal" first, then memory 1.
            Property.EventSelectorProperty touchpad_up = new Property.EventSelectorProperty(new KP_Action(), true);
            touchpad_up.Event = EventType.Touchpad;
            ((touchpad_up.SubProperties[0] as Property.ActionSelectorProperty).TypeAction) = Entities.Display.NavigationStuffActionFile.Enum.ActionType.Function;
            (((touchpad_up.SubProperties[0] as Property.ActionSelectorProperty).Action[0] as Property.ComboBoxProperty).Value) = Entities.Display.NavigationStuffActionFile.Enum.FunctionType.IncInt;
            ((((touchpad_up.SubProperties[0] as Property.ActionSelectorProperty).Action[1] as Property.FunctionParameterSelectorProperty).Parameter) ) = Entities.Display.NavigationStuffActionFile.Enum.ContentType.TemporaryVariable;
            (((((touchpad_up.SubProperties[0] as Property.ActionSelectorProperty).Action[1] as Property.FunctionParameterSelectorProperty).SubProperties[0] as Property.TextProperty).Value)) = "BitVal";
            ((((touchpad_up.SubProperties[0] as Property.ActionSelectorProperty).Action[2] as Property.FunctionParameterSelectorProperty).Parameter)) = Entities.Display.NavigationStuffActionFile.Enum.ContentType.Memory;
            (((((touchpad_up.SubProperties[0] as Property.ActionSelectorProperty).Action[2] as Property.FunctionParameterSelectorProperty).SubProperties[0] as Property.IntProperty).Value)) = 1;
            _events.Add(touchpad_up);

            // Same IncInt setup as the Touchpad handler, but with the parameters swapped: memory 1
            // first, then "BitVal".
            var touchpad_down = new Property.EventSelectorProperty(new KP_Action(), true);
            touchpad_down.Event = EventType.TouchpadD;
            ((touchpad_down.SubProperties[0] as Property.ActionSelectorProperty).TypeAction) = Entities.Display.NavigationStuffActionFile.Enum.ActionType.Function;
            (((touchpad_down.SubProperties[0] as Property.ActionSelectorProperty).Action[0] as Property.ComboBoxProperty).Value) = Entities.Display.NavigationStuffActionFile.Enum.FunctionType.IncInt;
            ((((touchpad_down.SubProperties[0] as Property.ActionSelectorProperty).Action[1] as Property.FunctionParameterSelectorProperty).Parameter)) = Entities.Display.NavigationStuffActionFile.Enum.ContentType.Memory;
            (((((touchpad_down.SubProperties[0] as Property.ActionSelectorProperty).Action[1] as Property.FunctionParameterSelectorProperty).SubProperties[0] as Property.IntProperty).Value)) = 1;
            ((((touchpad_down.SubProperties[0] as Property.ActionSelectorProperty).Action[2] as Property.FunctionParameterSelectorProperty).Parameter)) = Entities.Display.NavigationStuffActionFile.Enum.ContentType.TemporaryVariable;
            (((((touchpad_down.SubProperties[0] as Property.ActionSelectorProperty).Action[2] as Property.FunctionParameterSelectorProperty).SubProperties[0] as Property.TextProperty).Value)) = "BitVal";
            _events.Add(touchpad_down);

            // A second TouchpadD entry, so TouchpadD both runs IncInt and navigates backward;
            // Touchpad likewise gets a second entry below.
            _events.Add(new Property.EventSelectorProperty(new KP_Action() { Event = EventType.TouchpadD, DoAction = new KP_Navigation() { History = NavigationHistoryType.Backward } }, true));

            // The Cancel key steps back in navigation history, matching the Cancel label on footer
            // key R4.
            _events.Add(new Property.EventSelectorProperty(new KP_Action() { Event = EventType.KeypadCancel, DoAction = new KP_Navigation() { History = NavigationHistoryType.Backward } }, true));
            // Registers GetBit with an empty parameter array and limits the selector's event list
            // to Touchpad.
            _events.Add(new Property.EventSelectorProperty(new List<EventType> { EventType.Touchpad }) { Event = EventType.Touchpad, Action = new DataObject.FunctionViewModel(FunctionType.GetBit, new DataObject.DisplayDataObjectViewModel[] { }) });
        }

       
        /// <summary>
        /// The template is itself a DisplayPage, so conversion returns this instance unchanged.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        /// <summary>
        /// The page argument is never read, so every call returns a freshly built default
        /// EditMemBitPage; new hides the base LoadFromPage.
        /// </summary>
        public static new EditMemBitPage LoadFromPage(DisplayPage page)
        {
            return new EditMemBitPage();
        }
    }
}
