/*
 * Builds a fixed, read-only page template for the setup application that edits a word value held
 * in the instance reference "DecVal". The whole page is assembled in the constructor. It fills the
 * inherited header and footer and places seven content boxes in three zones. It binds sign-setting
 * key events to the first character box. It then appends page-level events to the inherited
 * _events list in pairs: a data Move followed by a refresh or back navigation for the same event.
 * ConvertToPage and LoadFromPage do no translation, because the object is its own display page and
 * loading simply rebuilds the same template.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
  /// <summary>
  /// Everything here writes straight into members inherited from EditPageBase (_header, _footer,
  /// _events, AddContentInZone, ZoneNumber). C# runs the base constructor with
  /// TemplateType.PageEditWordDec first, so those members must already be usable when this body
  /// starts.
  /// </summary>
  public class EditWordDecPage : EditPageBase
  {
    /// <summary>
    /// Static, so the page name can be read without building a page. The constructor copies the
    /// same literal into PageName, so every instance carries this name.
    /// </summary>
    public static string SetupAppPageName
    {
      get
      {
        return "D#Wd5";
      }
    }

    /// <summary>
    /// Builds the complete page: settings, then the boxes, then their zones, then the box-level
    /// sign events, then the page-level events. There are no parameters, so every instance comes
    /// out identical.
    /// </summary>
    public EditWordDecPage()
      : base(TemplateType.PageEditWordDec)
    {
      // The page is marked read-only and owned by the setup application, and it takes its fixed
      // name from SetupAppPageName.
      ApplicationOwner = ApplicationOwnerType.SetupApplication;
      IsReadOnly = true;
      PageName = SetupAppPageName;
      // The header shows the library "EditWordDec" label as a label title rather than editable
      // text.
      _header.IsLabel = new bool?(true);
      _header.Title = Resources.Display.Label.Library.EditWordDec;
      // Only the R1 (Apply) and R4 (Cancel) footer labels are set. These are the two soft keys
      // that the page-level events further down handle with KP_KeyR1 and KP_KeyR4.
      _footer.LabelR1 = Resources.Display.Label.Library.Apply;
      _footer.LabelR4 = Resources.Display.Label.Library.Cancel;
      // Title row: a full-width box (Left 0, Width 240) at Top 30. It is non-selectable both on
      // the device and in the editor, and it shows page parameter 2 rather than a function result.
      ContentBoxViewModel contentBoxViewModel1 = new ContentBoxViewModel() { Top = 30, Left = 0, Width = 240, Height = 30, Alignment = AlignmentType.Center, FontSize = FontSize.Medium, IsSelectable = false, IsSelectableInEditor = false, DataObject = (DisplayDataObjectViewModel) new PageParameterViewModel(2) };
      // First box of the value row at Top 90. It has no HasKey and no KeySelector, so it is not
      // one of the keyed digit boxes. It calls F16_WriteChar on "DecVal" with index 5, and the
      // sign events below are attached to it.
      ContentBoxViewModel contentBoxViewModel2 = new ContentBoxViewModel() { Top = 90, Left = 67, Width = 18, Height = 25, Alignment = AlignmentType.Center, FontSize = FontSize.Medium };
      // The casts on the following lines need DataObject to be a FunctionViewModel by then. A
      // direct cast throws InvalidCastException otherwise, so this assignment must stay ahead of
      // them. The "as TextProperty" and "as IntProperty" casts depend on slot 0 and slot 1 having
      // those types; if not, "as" yields null and the .Value write throws NullReferenceException.
      contentBoxViewModel2.TypeContent = ContentType.LblTextContent;
      ((FunctionViewModel) contentBoxViewModel2.DataObject).Id = FunctionType.F16_WriteChar;
      ((FunctionViewModel) contentBoxViewModel2.DataObject)[0].Parameter = ContentType.InstanceRefContent;
      (((FunctionViewModel) contentBoxViewModel2.DataObject)[0].DataObject[0] as TextProperty).Value = "DecVal";
      (((FunctionViewModel) contentBoxViewModel2.DataObject)[1].DataObject[0] as IntProperty).Value = 5;
      // Keyed digit boxes follow, each 18 wide and placed edge to edge: Left 85, 103, 121, 139,
      // 157, so the row from the sign box ends at 157 + 18 = 175. Each key value equals 10 raised
      // to the box's F16_WriteChar index. This box pairs 10000 with index 4.
      ContentBoxViewModel contentBoxViewModel3 = new ContentBoxViewModel() { Top = 90, Left = 85, Width = 18, Height = 25, Alignment = AlignmentType.Center, FontSize = FontSize.Medium, HasKey = true };
      // The key value is what FunctionType.SelectedKeyValue picks up in the increment and
      // decrement events below when this box is the selected one.
      contentBoxViewModel3.KeySelector.DataObject = (DisplayDataObjectViewModel) new WordValueViewModel(10000);
      contentBoxViewModel3.TypeContent = ContentType.LblTextContent;
      ((FunctionViewModel) contentBoxViewModel3.DataObject).Id = FunctionType.F16_WriteChar;
      ((FunctionViewModel) contentBoxViewModel3.DataObject)[0].Parameter = ContentType.InstanceRefContent;
      (((FunctionViewModel) contentBoxViewModel3.DataObject)[0].DataObject[0] as TextProperty).Value = "DecVal";
      (((FunctionViewModel) contentBoxViewModel3.DataObject)[1].DataObject[0] as IntProperty).Value = 4;
      // Same pattern as the box before it: key value 1000 paired with index 3.
      ContentBoxViewModel contentBoxViewModel4 = new ContentBoxViewModel() { Top = 90, Left = 103, Width = 18, Height = 25, Alignment = AlignmentType.Center, FontSize = FontSize.Medium, HasKey = true };
      contentBoxViewModel4.KeySelector.DataObject = (DisplayDataObjectViewModel) new WordValueViewModel(1000);
      contentBoxViewModel4.TypeContent = ContentType.LblTextContent;
      ((FunctionViewModel) contentBoxViewModel4.DataObject).Id = FunctionType.F16_WriteChar;
      ((FunctionViewModel) contentBoxViewModel4.DataObject)[0].Parameter = ContentType.InstanceRefContent;
      (((FunctionViewModel) contentBoxViewModel4.DataObject)[0].DataObject[0] as TextProperty).Value = "DecVal";
      (((FunctionViewModel) contentBoxViewModel4.DataObject)[1].DataObject[0] as IntProperty).Value = 3;
      // Key value 100 paired with index 2.
      ContentBoxViewModel contentBoxViewModel5 = new ContentBoxViewModel() { Top = 90, Left = 121, Width = 18, Height = 25, Alignment = AlignmentType.Center, FontSize = FontSize.Medium, HasKey = true };
      contentBoxViewModel5.KeySelector.DataObject = (DisplayDataObjectViewModel) new WordValueViewModel(100);
      contentBoxViewModel5.TypeContent = ContentType.LblTextContent;
      ((FunctionViewModel) contentBoxViewModel5.DataObject).Id = FunctionType.F16_WriteChar;
      ((FunctionViewModel) contentBoxViewModel5.DataObject)[0].Parameter = ContentType.InstanceRefContent;
      (((FunctionViewModel) contentBoxViewModel5.DataObject)[0].DataObject[0] as TextProperty).Value = "DecVal";
      (((FunctionViewModel) contentBoxViewModel5.DataObject)[1].DataObject[0] as IntProperty).Value = 2;
      // Key value 10 paired with index 1.
      ContentBoxViewModel contentBoxViewModel6 = new ContentBoxViewModel() { Top = 90, Left = 139, Width = 18, Height = 25, Alignment = AlignmentType.Center, FontSize = FontSize.Medium, HasKey = true };
      contentBoxViewModel6.KeySelector.DataObject = (DisplayDataObjectViewModel) new WordValueViewModel(10);
      contentBoxViewModel6.TypeContent = ContentType.LblTextContent;
      ((FunctionViewModel) contentBoxViewModel6.DataObject).Id = FunctionType.F16_WriteChar;
      ((FunctionViewModel) contentBoxViewModel6.DataObject)[0].Parameter = ContentType.InstanceRefContent;
      (((FunctionViewModel) contentBoxViewModel6.DataObject)[0].DataObject[0] as TextProperty).Value = "DecVal";
      (((FunctionViewModel) contentBoxViewModel6.DataObject)[1].DataObject[0] as IntProperty).Value = 1;
      // Rightmost box: key value 1 paired with index 0. Changing the pairing here or in any other
      // box breaks the power-of-ten match between key value and index.
      ContentBoxViewModel contentBoxViewModel7 = new ContentBoxViewModel() { Top = 90, Left = 157, Width = 18, Height = 25, Alignment = AlignmentType.Center, FontSize = FontSize.Medium, HasKey = true };
      contentBoxViewModel7.KeySelector.DataObject = (DisplayDataObjectViewModel) new WordValueViewModel(1);
      contentBoxViewModel7.TypeContent = ContentType.LblTextContent;
      ((FunctionViewModel) contentBoxViewModel7.DataObject).Id = FunctionType.F16_WriteChar;
      ((FunctionViewModel) contentBoxViewModel7.DataObject)[0].Parameter = ContentType.InstanceRefContent;
      (((FunctionViewModel) contentBoxViewModel7.DataObject)[0].DataObject[0] as TextProperty).Value = "DecVal";
      (((FunctionViewModel) contentBoxViewModel7.DataObject)[1].DataObject[0] as IntProperty).Value = 0;
      // The title goes in Zone1, the sign box alone in Zone2, and all five keyed digit boxes in
      // Zone3, in left-to-right order.
      AddContentInZone(contentBoxViewModel1, EditPageBase.ZoneNumber.Zone1);
      AddContentInZone(contentBoxViewModel2, EditPageBase.ZoneNumber.Zone2);
      AddContentInZone(contentBoxViewModel3, EditPageBase.ZoneNumber.Zone3);
      AddContentInZone(contentBoxViewModel4, EditPageBase.ZoneNumber.Zone3);
      AddContentInZone(contentBoxViewModel5, EditPageBase.ZoneNumber.Zone3);
      AddContentInZone(contentBoxViewModel6, EditPageBase.ZoneNumber.Zone3);
      AddContentInZone(contentBoxViewModel7, EditPageBase.ZoneNumber.Zone3);
      // Box-level KP_RefNbrPLus on the sign box calls F17_SetSign on "DecVal" with constant 1,
      // plus word addresses 3 and 4. Each action slot is reached by a fixed index (0 = function, 1
      // to 4 = parameters), so those slots must exist in that order.
      EventSelectorProperty eventSelectorProperty1 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KP_RefNbrPLus };
      (eventSelectorProperty1.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.KP_Instruction;
      ((eventSelectorProperty1.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.F17_SetSign;
      ((eventSelectorProperty1.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.InstanceRefContent;
      (((eventSelectorProperty1.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
      ((eventSelectorProperty1.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.ConstantContent;
      (((eventSelectorProperty1.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
      ((eventSelectorProperty1.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty1.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 3;
      ((eventSelectorProperty1.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty1.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 4;
      // The event is attached to the sign box only, not to the page list.
      contentBoxViewModel2.AddOrInsertEvent(eventSelectorProperty1, -1);
      // Mirror of the plus event. It passes constant 0 instead of 1 to F17_SetSign, with the same
      // "DecVal" target and the same word addresses 3 and 4.
      EventSelectorProperty eventSelectorProperty2 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KP_RefNbrMinus };
      (eventSelectorProperty2.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.KP_Instruction;
      ((eventSelectorProperty2.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.F17_SetSign;
      ((eventSelectorProperty2.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.InstanceRefContent;
      (((eventSelectorProperty2.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
      ((eventSelectorProperty2.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.ConstantContent;
      (((eventSelectorProperty2.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 0;
      ((eventSelectorProperty2.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty2.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 3;
      ((eventSelectorProperty2.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty2.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 4;
      contentBoxViewModel2.AddOrInsertEvent(eventSelectorProperty2, -1);
      // Page OnCreate, first entry: Move copies word address 1 into "DecVal", which loads the
      // value to be edited.
      EventSelectorProperty eventSelectorProperty3 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.OnCreate };
      (eventSelectorProperty3.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.KP_Instruction;
      ((eventSelectorProperty3.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.Move;
      ((eventSelectorProperty3.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.InstanceRefContent;
      (((eventSelectorProperty3.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
      ((eventSelectorProperty3.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty3.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
      // This Move goes into _events ahead of the UpdateDisplay entry for the same OnCreate event,
      // so in list order the value is loaded before the refresh.
      _events.Add(eventSelectorProperty3);
      _events.Add(new EventSelectorProperty(new List<EventType>() { EventType.OnCreate }) { Event = EventType.OnCreate, Action = new FunctionViewModel(FunctionType.UpdateDisplay, new DisplayDataObjectViewModel[0]) });
      // Page-level KP_RefNbrPLus calls F44_IncrementDigit on "DecVal". The step is the selected
      // box's key value (e.g. 100 for the box at Left 121), and the same word addresses 3 and 4
      // are passed as to the sign events. The same key event is also bound on the sign box at box
      // level.
      EventSelectorProperty eventSelectorProperty4 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KP_RefNbrPLus };
      (eventSelectorProperty4.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.KP_Instruction;
      ((eventSelectorProperty4.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.F44_IncrementDigit;
      ((eventSelectorProperty4.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.InstanceRefContent;
      (((eventSelectorProperty4.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
      ((eventSelectorProperty4.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.LblTextContent;
      (((eventSelectorProperty4.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty).Value = FunctionType.SelectedKeyValue;
      ((eventSelectorProperty4.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty4.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 3;
      ((eventSelectorProperty4.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty4.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 4;
      _events.Add(eventSelectorProperty4);
      // Decrement counterpart of the entry above. It uses F45_DecrementDigit with the same
      // parameter slots and values.
      EventSelectorProperty eventSelectorProperty5 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KP_RefNbrMinus };
      (eventSelectorProperty5.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.KP_Instruction;
      ((eventSelectorProperty5.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.F45_DecrementDigit;
      ((eventSelectorProperty5.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.InstanceRefContent;
      (((eventSelectorProperty5.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
      ((eventSelectorProperty5.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.LblTextContent;
      (((eventSelectorProperty5.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty).Value = FunctionType.SelectedKeyValue;
      ((eventSelectorProperty5.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty5.SubProperties[0] as ActionSelectorProperty).Action[3] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 3;
      ((eventSelectorProperty5.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty5.SubProperties[0] as ActionSelectorProperty).Action[4] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 4;
      _events.Add(eventSelectorProperty5);
      // Apply (R1): Move runs the other way from OnCreate, copying "DecVal" back into word address
      // 1.
      EventSelectorProperty eventSelectorProperty6 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KP_KeyR1 };
      (eventSelectorProperty6.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.KP_Instruction;
      ((eventSelectorProperty6.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.Move;
      ((eventSelectorProperty6.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty6.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
      ((eventSelectorProperty6.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.InstanceRefContent;
      (((eventSelectorProperty6.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
      _events.Add(eventSelectorProperty6);
      // A second R1 entry, added after the Move, navigates back. In _events, the write-back comes
      // before the navigation.
      _events.Add(new EventSelectorProperty(new KP_Action() { Event = EventType.KP_KeyR1, DoAction = (IAction) new KP_Navigation() { History = NavigationHistoryType.MoveBack } }, true));
      // KP_EditValidated repeats the Apply pair: write "DecVal" to word address 1, then the
      // back-navigation entry on the next line.
      EventSelectorProperty eventSelectorProperty7 = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.KP_EditValidated };
      (eventSelectorProperty7.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.KP_Instruction;
      ((eventSelectorProperty7.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.Move;
      ((eventSelectorProperty7.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.AddressType_IntoW;
      (((eventSelectorProperty7.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as IntProperty).Value = 1;
      ((eventSelectorProperty7.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.InstanceRefContent;
      (((eventSelectorProperty7.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as TextProperty).Value = "DecVal";
      _events.Add(eventSelectorProperty7);
      _events.Add(new EventSelectorProperty(new KP_Action() { Event = EventType.KP_EditValidated, DoAction = (IAction) new KP_Navigation() { History = NavigationHistoryType.MoveBack } }, true));
      // Cancel (R4) only navigates back. There is no Move, so word address 1 keeps whatever it
      // held before the edit.
      _events.Add(new EventSelectorProperty(new KP_Action() { Event = EventType.KP_KeyR4, DoAction = (IAction) new KP_Navigation() { History = NavigationHistoryType.MoveBack } }, true));
    }

    /// <summary>
    /// No conversion work is done: the cast returns this same object as a DisplayPage, so changes
    /// made through either reference affect the one instance.
    /// </summary>
    public override DisplayPage ConvertToPage()
    {
      return (DisplayPage) this;
    }

    /// <summary>
    /// The page argument is never read. The result is always a new instance produced by the
    /// constructor, identical to any other EditWordDecPage.
    /// </summary>
    public static EditWordDecPage LoadFromPage(DisplayPage page)
    {
      return new EditWordDecPage();
    }
  }
}
