/*
 * Defines a fixed display page for choosing an I/O address by module and channel, with a toggle
 * between decimal and hexadecimal. The constructor lays out a heading, two labelled value boxes
 * and the toggle. It binds them to the temporary variables "Module", "Channel" and "IsHex", and
 * attaches initialization, key and touch handlers. The OK and Cancel handlers pass those same
 * variables to an address setup function and then remove the page from navigation history.
 * SaveElementsToModel later rebuilds the page and screen model from these view models, but only
 * once the constructor has cleared the loading flag.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    using System.Collections.Generic;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
    using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
    using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
    using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
    using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
    using Enum = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
    using Property = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;

    /// <summary>
    /// SelectIOAddressPage class.
    /// </summary>
    /// <seealso cref="JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template.EditPageBase" />
    public class SelectIOAddressPage : EditPageBase
    {
        /// <summary>
        /// Kept in a field, unlike the local content boxes, because SaveElementsToModel must write
        /// it out itself; it is added with AddElement instead of into a content zone.
        /// </summary>
        private BitBoxViewModel _switchBit;

        /// <summary>
        /// Gets the name of the application page.
        /// </summary>
        /// <value>
        /// The name of the application page.
        /// </value>
        public static string SetupAppPageName
        {
            get
            {
                // Also assigned to PageName in the constructor, so other pages can navigate here
                // by this name, as this page navigates to EditWordDecPage.SetupAppPageName.
                return "D#SctIO";
            }
        }

        public SelectIOAddressPage() 
            : base(TemplateType.SelectIOAddress)
        {
            // Marks construction as in progress; SaveElementsToModel returns at once while this is
            // true, so no half-built layout is written to the model.
            _pageLoading = true;

            // The page belongs to the setup application and is flagged read-only, which is how its
            // fixed layout is presented.
            ApplicationOwner = Enum.ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;

            PageName = SetupAppPageName;
            // The header shows a plain label title, and the footer puts Add on R1, Edit on R3 and
            // Cancel on R4.
            _header.IsLabel = true;
            _header.Title = Library.SelectIO;
            _footer.LabelR1 = Library.Add;
            _footer.LabelR4 = Library.Cancel;
            _footer.LabelR3 = Library.Edit;

            // The heading spans x = 30 to 210 and shows page parameter 2, so its text comes from
            // whoever opens the page. It cannot be selected either at run time or in the editor.
            ContentBoxViewModel h3 = new ContentBoxViewModel
            {
                Top = 30,
                Left = 30,
                Width = 180,
                Height = 30,
                Alignment = AlignmentType.Center, 
                FontSize = FontSize.Size14,
                DataObject = new PageParameterViewModel(2),
                IsSelectable = false,
                IsSelectableInEditor = false,
            };
            
            // Each row pairs a right-aligned label at x = 20 to 100 with a left-aligned value at x
            // = 110 to 220, leaving a 10-pixel gap. Rows sit at Top 65 and Top 90 with height 25,
            // so they stack with no space between them.
            ContentBoxViewModel label1 = new ContentBoxViewModel
            {
                Top = 65,
                Left = 20,
                Width = 80, 
                Height = 25,
                Alignment = AlignmentType.Right, 
                FontSize = FontSize.Size14,
                DataObject = new LabelTextViewModel(Library.Module), 
                IsSelectable = false,
                IsSelectableInEditor = false,
            };

            // The value box shows and edits the "Module" temporary variable; the same name is used
            // by the press, up, down, OK and Cancel handlers below, so all of them must be renamed
            // together.
            ContentBoxViewModel valueInt1 = new ContentBoxViewModel
            {
                Top = 65,
                Left = 110,
                Width = 110, 
                Height = 25,
                Alignment = AlignmentType.Left,
                FontSize = FontSize.Size14,
                DataObject = new TemporaryVariableViewModel("Module"),
            };

            ContentBoxViewModel label2 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 20,
                Width = 80, 
                Height = 25,
                Alignment = AlignmentType.Right, 
                FontSize = FontSize.Size14,
                DataObject = new LabelTextViewModel(Library.Channel),
                IsSelectable = false,
                IsSelectableInEditor = false,
            };

            // Same layout as the Module value box one row lower, bound to the "Channel" temporary
            // variable.
            ContentBoxViewModel valueInt2 = new ContentBoxViewModel
            {
                Top = 90,
                Left = 110,
                Width = 110,
                Height = 25,
                Alignment = AlignmentType.Left,
                FontSize = FontSize.Size14,
                DataObject = new TemporaryVariableViewModel("Channel"),
            };

            // It starts at Top 115, which is 90 + 25, directly under the Channel row. It shows
            // Decimal when "IsHex" is off and Hexadecimal when it is on.
            _switchBit = new BitBoxViewModel
            {
                Top = 115, 
                Left = 40, 
                Width = 160, 
                Height = 25, 
                FontSize = FontSize.Size12, 
                IsLabel = true, 
                TextOFF = Library.Decimal, 
                TextON = Library.Hexadecimal, 
                Variable = new TemporaryVariableViewModel("IsHex")
            };

            AddElement(_switchBit);

            // Heading, Module row and Channel row go into zones 1, 2 and 3; SaveElementsToModel
            // writes them back as ScrollType.Zone1, Zone2 and Zone3 in the same order.
            AddContentInZone(h3, ZoneNumber.Zone1);
            AddContentInZone(label1, ZoneNumber.Zone2);
            AddContentInZone(valueInt1, ZoneNumber.Zone2);
            AddContentInZone(label2, ZoneNumber.Zone3);
            AddContentInZone(valueInt2, ZoneNumber.Zone3);

            // Three initialization handlers call IO_DISPLAY_PARAMETER with targets "Dummy1",
            // "Dummy2" and "Dummy3". The first two pass word 0, and the third passes the current
            // "IsHex" value.
            Property.EventSelectorProperty event1 = new Property.EventSelectorProperty(new List<EventType> { EventType.Initialization });
            event1.Event = EventType.Initialization;
            event1.Action = new FunctionViewModel(FunctionType.IO_DISPLAY_PARAMETER, new TemporaryVariableViewModel("Dummy1"), new WordValueViewModel(0));
            AddOrInsertEvent(event1);

            Property.EventSelectorProperty event2 = new Property.EventSelectorProperty(new List<EventType> { EventType.Initialization });
            event2.Event = EventType.Initialization;
            event2.Action = new FunctionViewModel(FunctionType.IO_DISPLAY_PARAMETER, new TemporaryVariableViewModel("Dummy2"), new WordValueViewModel(0));
            AddOrInsertEvent(event2);

            Property.EventSelectorProperty event3 = new Property.EventSelectorProperty(new List<EventType> { EventType.Initialization });
            event3.Event = EventType.Initialization;
            event3.Action = new FunctionViewModel(FunctionType.IO_DISPLAY_PARAMETER, new TemporaryVariableViewModel("Dummy3"), new TemporaryVariableViewModel("IsHex"));
            AddOrInsertEvent(event3);

            // valueInt3 is only another reference to valueInt1, not a copy, so this press handler
            // and the Down and Up handlers below all attach to the Module value box. In the same
            // way, valueInt4, valueInt7 and valueInt8 all refer to the Channel box.
            ContentBoxViewModel valueInt3 = valueInt1;
            Property.EventSelectorProperty event4 = new Property.EventSelectorProperty(new List<EventType> { EventType.Press });
            event4.Event = EventType.Press;
            // Pressing the Module value opens EditWordDecPage and adds to navigation history. It
            // passes the "Module" variable, the Module label, word 0 and page parameter 3, while
            // the Channel handler below passes page parameter 4.
            event4.Action = new NavigationViewModel(EditWordDecPage.SetupAppPageName, NavigationHistoryType.Add, new TemporaryVariableViewModel("Module"), new LabelTextViewModel(Library.Module), new WordValueViewModel(0), new PageParameterViewModel(3));
            valueInt3.AddOrInsertEvent(event4);

            ContentBoxViewModel valueInt4 = valueInt2;
            Property.EventSelectorProperty event5 = new Property.EventSelectorProperty(new List<EventType> { EventType.Press });
            event5.Event = EventType.Press;
            event5.Action = new NavigationViewModel(EditWordDecPage.SetupAppPageName, NavigationHistoryType.Add, new TemporaryVariableViewModel("Channel"), new LabelTextViewModel(Library.Channel), new WordValueViewModel(0), new PageParameterViewModel(4));
            valueInt4.AddOrInsertEvent(event5);

            ContentBoxViewModel valueInt5 = valueInt1;
            Property.EventSelectorProperty event6 = new Property.EventSelectorProperty(new List<EventType> { EventType.Down });
            event6.Event = EventType.Down;
            // Down calls the add function on "Module" with a step of 1, and Up below calls the
            // subtract function. Both also pass word 0 and page parameter 3, the same extra values
            // the press handler gives the edit page.
            event6.Action = new FunctionViewModel(FunctionType.DISPLAY_TOUCH_ADD_VALUE_TO_ALPHANUMERIC, new TemporaryVariableViewModel("Module"), new WordValueViewModel(1), new WordValueViewModel(0), new PageParameterViewModel(3));
            valueInt5.AddOrInsertEvent(event6);

            ContentBoxViewModel valueInt6 = valueInt1;
            Property.EventSelectorProperty event7 = new Property.EventSelectorProperty(new List<EventType> { EventType.Up });
            event7.Event = EventType.Up;
            event7.Action = new FunctionViewModel(FunctionType.DISPLAY_TOUCH_SUBSTRACT_VALUE_TO_ALPHANUMERIC, new TemporaryVariableViewModel("Module"), new WordValueViewModel(1), new WordValueViewModel(0), new PageParameterViewModel(3));
            valueInt6.AddOrInsertEvent(event7);

            ContentBoxViewModel valueInt7 = valueInt2;
            Property.EventSelectorProperty event8 = new Property.EventSelectorProperty(new List<EventType> { EventType.Down });
            event8.Event = EventType.Down;
            event8.Action = new FunctionViewModel(FunctionType.DISPLAY_TOUCH_ADD_VALUE_TO_ALPHANUMERIC, new TemporaryVariableViewModel("Channel"), new WordValueViewModel(1), new WordValueViewModel(0), new PageParameterViewModel(4));
            valueInt7.AddOrInsertEvent(event8);

            ContentBoxViewModel valueInt8 = valueInt2;
            Property.EventSelectorProperty event9 = new Property.EventSelectorProperty(new List<EventType> { EventType.Up });
            event9.Event = EventType.Up;
            event9.Action = new FunctionViewModel(FunctionType.DISPLAY_TOUCH_SUBSTRACT_VALUE_TO_ALPHANUMERIC, new TemporaryVariableViewModel("Channel"), new WordValueViewModel(1), new WordValueViewModel(0), new PageParameterViewModel(4));
            valueInt8.AddOrInsertEvent(event9);

            // The OK handler is built by filling the property tree of a fresh KP_Action. It relies
            // on SubProperties[0] being an ActionSelectorProperty whose Action slots 0 to 4 have
            // the types cast to below. If that shape differs, an "as" cast yields null and the
            // assignment throws NullReferenceException.
            Property.EventSelectorProperty eventOk = new Property.EventSelectorProperty(new KP_Action(), true);
            eventOk.Event = EventType.EnterButtonPressed;

            ((eventOk.SubProperties[0] as Property.ActionSelectorProperty).TypeAction) = ActionType.function;
            ((((eventOk.SubProperties[0] as Property.ActionSelectorProperty).Action[0]) as Property.ComboBoxProperty).Value) = FunctionType.CODESYS_IO_ADDRESS_SETUP;
            ((((eventOk.SubProperties[0] as Property.ActionSelectorProperty).Action[1]) as Property.FunctionParameterSelectorProperty).Parameter) = ContentType.Msb;
            ((((((eventOk.SubProperties[0] as Property.ActionSelectorProperty).Action[1]) as Property.FunctionParameterSelectorProperty).SubProperties[0]) as Property.IntProperty).Value) = 1;
            ((((eventOk.SubProperties[0] as Property.ActionSelectorProperty).Action[2]) as Property.FunctionParameterSelectorProperty).Parameter) = ContentType.Alpha;
            ((((((eventOk.SubProperties[0] as Property.ActionSelectorProperty).Action[2]) as Property.FunctionParameterSelectorProperty).SubProperties[0]) as Property.TextProperty).Value) = "Module";
            ((((eventOk.SubProperties[0] as Property.ActionSelectorProperty).Action[3]) as Property.FunctionParameterSelectorProperty).Parameter) = ContentType.Alpha;
            ((((((eventOk.SubProperties[0] as Property.ActionSelectorProperty).Action[3]) as Property.FunctionParameterSelectorProperty).SubProperties[0]) as Property.TextProperty).Value) = "Channel";
            ((((eventOk.SubProperties[0] as Property.ActionSelectorProperty).Action[4]) as Property.FunctionParameterSelectorProperty).Parameter) = ContentType.Alpha;
            ((((((eventOk.SubProperties[0] as Property.ActionSelectorProperty).Action[4]) as Property.FunctionParameterSelectorProperty).SubProperties[0]) as Property.TextProperty).Value) = "IsHex";

            // Two handlers are appended for the Enter key in this order: the address setup call
            // first, then a navigation entry that deletes this page from history.
            _events.Add(eventOk);
            _events.Add(new Property.EventSelectorProperty(new KP_Action { Event = EventType.EnterButtonPressed, DoAction = new KP_Navigation { History = NavigationHistoryType.Delete } }, true));

            // Cancel gets the same two-step pair as OK, and the Edit-cancel key gets only the
            // history delete.
            Property.EventSelectorProperty eventCancel = new Property.EventSelectorProperty(new KP_Action(), true);
            // The cancel handler passes the same function and parameters as the OK handler,
            // except that the first parameter is 0 so the changes are not committed.
            eventCancel.Event = EventType.CancelButtonPressed;

            ((eventCancel.SubProperties[0] as Property.ActionSelectorProperty).TypeAction) = ActionType.function;
            ((((eventCancel.SubProperties[0] as Property.ActionSelectorProperty).Action[0]) as Property.ComboBoxProperty).Value) = FunctionType.CODESYS_IO_ADDRESS_SETUP;
            ((((eventCancel.SubProperties[0] as Property.ActionSelectorProperty).Action[1]) as Property.FunctionParameterSelectorProperty).Parameter) = ContentType.Msb;
            ((((((eventCancel.SubProperties[0] as Property.ActionSelectorProperty).Action[1]) as Property.FunctionParameterSelectorProperty).SubProperties[0]) as Property.IntProperty).Value) = 0;
            ((((eventCancel.SubProperties[0] as Property.ActionSelectorProperty).Action[2]) as Property.FunctionParameterSelectorProperty).Parameter) = ContentType.Alpha;
            ((((((eventCancel.SubProperties[0] as Property.ActionSelectorProperty).Action[2]) as Property.FunctionParameterSelectorProperty).SubProperties[0]) as Property.TextProperty).Value) = "Module";
            ((((eventCancel.SubProperties[0] as Property.ActionSelectorProperty).Action[3]) as Property.FunctionParameterSelectorProperty).Parameter) = ContentType.Alpha;
            ((((((eventCancel.SubProperties[0] as Property.ActionSelectorProperty).Action[3]) as Property.FunctionParameterSelectorProperty).SubProperties[0]) as Property.TextProperty).Value) = "Channel";
            ((((eventCancel.SubProperties[0] as Property.ActionSelectorProperty).Action[4]) as Property.FunctionParameterSelectorProperty).Parameter) = ContentType.Alpha;
            ((((((eventCancel.SubProperties[0] as Property.ActionSelectorProperty).Action[4]) as Property.FunctionParameterSelectorProperty).SubProperties[0]) as Property.TextProperty).Value) = "IsHex";

            _events.Add(eventCancel);
            _events.Add(new Property.EventSelectorProperty(new KP_Action { Event = EventType.CancelButtonPressed, DoAction = new KP_Navigation { History = NavigationHistoryType.Delete } }, true));
            _events.Add(new Property.EventSelectorProperty(new KP_Action { Event = EventType.EditButtonCancelPressed, DoAction = new KP_Navigation { History = NavigationHistoryType.Delete } }, true));

            // This initialization handler goes straight into _events instead of through
            // AddOrInsertEvent like the first three initialization handlers.
            Property.EventSelectorProperty event00 = new Property.EventSelectorProperty(new List<EventType> { EventType.Initialization });
            event00.Event = EventType.Initialization;
            event00.Action = new FunctionViewModel(FunctionType.DISPLAY_TOUCH_SWITCH_BUTTON_KEYPAD_IS_OPEN);
            _events.Add(event00);

            // Construction is finished, so later calls to SaveElementsToModel may write the model.
            _pageLoading = false;
        }

        /// <summary>
        /// Rebuilds the stored page and screen from scratch. Every collection it fills is cleared
        /// first, so calling it repeatedly replaces the previous output instead of appending
        /// duplicates.
        /// </summary>
        protected override void SaveElementsToModel()
        {
            // Skips saving during construction, when content, zones and events are still being
            // added.
            if (_pageLoading) return;

            // Nothing can be written until both the page model and the screen model have been set,
            // so this returns quietly until then.
            if (_kpPage == null || _screen == null) return;
            _kpPage.Zones.Clear();
            _screen.Screen.BackgroundObjects.Clear();
            _screen.Screen.ScrollBars.Clear();
            _screen.Screen.Widgets.Clear();
            _screen.Screen.Zones.Clear();

            _screen.Screen.Configuration.BackgroundLines.Clear();
            _screen.Screen.Configuration.ForegroundZones.Clear();

            // Header and footer are written first. The three content lists follow, mapped to
            // scroll zones 1 to 3, and the switch comes last because it is held outside those
            // lists.
            _header.SaveToModel(_kpPage, _screen);
            _footer.SaveToModel(_kpPage, _screen);

            ContentBoxViewModel.SaveToModel(_kpPage, _screen, _contents0, ScrollType.Zone1);
            ContentBoxViewModel.SaveToModel(_kpPage, _screen, _contents1, ScrollType.Zone2);
            ContentBoxViewModel.SaveToModel(_kpPage, _screen, _contents2, ScrollType.Zone3);

            _switchBit.SaveToModel(_kpPage, _screen);
        }

        /// <summary>
        /// The page object is already a DisplayPage, so it returns itself rather than building a
        /// new one; changes made through the result affect this instance.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        /// <summary>
        /// Builds a new instance by running the constructor, so the returned page has the fixed
        /// layout and handlers set up there.
        /// </summary>
        public static SelectIOAddressPage LoadFromPage(DisplayPage page)
        {
            return new SelectIOAddressPage();
        }
    }
}
