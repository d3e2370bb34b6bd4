/*
 * Builds the read-only controller setup menu for the setup application. The constructor fills the
 * header and footer and registers the alarm action. It then appends date/time, serial and Ethernet
 * items to the scroll panel in that order, and binds F4 to go back. The serial and Ethernet items
 * each open their configuration page, are shown or hidden by a port-visibility function, and run a
 * port-configuration function on key events.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using ComputingLibrary = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class CtrlSetupPage : MenuTemplate
    {
        #region APPLICATION SETUP
        /// <summary>
        /// Stored as PageName; other pages expose the same static name, which the menu items below
        /// use as navigation targets.
        /// </summary>
        public static string SetupAppPageName
        {
            get { return "D#CtrSU"; }
        }
        public override string LocalizedPageName
        {
            get
            {
                return Resources.LocalizationResources.SetupAppCtrlSetup;
            }
        }
        /// <summary>
        /// The order of the blocks below sets the order of the items in the scroll panel.
        /// </summary>
        public CtrlSetupPage():base(TemplateType.CtrlSetupPage, false)
        {
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            IsReadOnly = true;
            PageName = SetupAppPageName;

            _header.IsLabel = true;
            _header.Title = ComputingLibrary.ControllerSetupTitle;
            _footer.LabelR4 = ComputingLibrary.Back;
            AddOrUpdateAlarmAction();

            #region Date Time
            {
                // Uses NoHistory, unlike the F4 back action at the end, which uses
                // PreviousHistory.
                var kpNavigation = new KP_Navigation() { History = NavigationHistoryType.NoHistory, Name = DateTimePage.SetupAppPageName };
                MenuItemTemplate item = new MenuItemTemplate(ComputingLibrary.DateTime, kpNavigation, this);
                _scrollPanel.AddScrollPanelObject(item);
            }
            #endregion 

            #region Serial Port
            {
                // Word value 1 goes to the target page, the visibility function and the
                // configuration function, so all three must be changed together.
                MenuItemTemplate item = new MenuItemTemplate(ComputingLibrary.SerialLine2, SerialConfPage.SetupAppPageName, new List<DisplayDataObjectViewModel> { new WordValueViewModel(1) }, this);

                item.Visibility = new FunctionViewModel(FunctionType.PortVisu, new WordValueViewModel(1));

                FunctionViewModel function2 = new FunctionViewModel(FunctionType.PortConfig, new WordValueViewModel(1));
                // Both hidden events share function2, so pressing and holding the begin key run
                // the same configuration.
                EventSelectorProperty event1 = new EventSelectorProperty(new List<EventType>() { EventType.OnPressBeginKey }) { IsVisible = false, Event = EventType.OnPressBeginKey, Action = function2 };
                EventSelectorProperty event2 = new EventSelectorProperty(new List<EventType>() { EventType.WhileKeyPressed }) { IsVisible = false, Event = EventType.WhileKeyPressed, Action = function2 };

                item.AddEvent(event1);
                item.AddEvent(event2);

                _scrollPanel.AddScrollPanelObject(item);
            }

            #endregion

            #region Ethernet
            {
                // Same shape as the serial item, with word value 3 in all three places.
                MenuItemTemplate item = new MenuItemTemplate(ComputingLibrary.Ethernet, EthConfPage.SetupAppPageName, new List<DisplayDataObjectViewModel> { new WordValueViewModel(3) }, this);

                item.Visibility = new FunctionViewModel(FunctionType.PortVisu, new WordValueViewModel(3));

                FunctionViewModel function2 = new FunctionViewModel(FunctionType.PortConfig, new WordValueViewModel(3));
                EventSelectorProperty event1 = new EventSelectorProperty(new List<EventType>() { EventType.OnPressBeginKey }) { IsVisible = false, Event = EventType.OnPressBeginKey};
                
                // Here the action is set through ActionSelector after construction instead of in
                // the initializer.
                event1.ActionSelector.Action = function2;

                EventSelectorProperty event2 = new EventSelectorProperty(new List<EventType>() { EventType.WhileKeyPressed }) { IsVisible = false, Event = EventType.WhileKeyPressed};
                
                event2.ActionSelector.Action = function2;

                item.AddEvent(event1);
                item.AddEvent(event2);

                _scrollPanel.AddScrollPanelObject(item);
            }

            #endregion

            // F4 pairs with the Back label in footer slot R4.
            _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.OnPressF4Key, DoAction = new KP_Navigation { History = NavigationHistoryType.PreviousHistory } }, true));
        }


        #endregion

        #region Load and Convert
        public override DisplayPage ConvertToPage()
        {
            throw new System.Exception();
        }

        /// <summary>
        /// Returns a fresh instance, so the result always has the constructor's fixed content.
        /// </summary>
        public static CtrlSetupPage LoadFromPage(DisplayPage page)
        {
            return new CtrlSetupPage();
        }
        #endregion
    }
}
