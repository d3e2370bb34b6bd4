/*
 * Builds a fixed, read-only setup-application menu page with three entries that navigate, without
 * recording history, to the alarm visualization, alarm history and alarm reset pages. The
 * constructor relies on the MenuTemplate base having already created the header, footer, event
 * list and scroll panel. It then adjusts the labels, strips alarm-update selectors, and appends
 * the items and a back-navigation selector. Loading from a stored page ignores its contents and
 * rebuilds this same layout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class AlarmMenuPage : MenuTemplate
    {
        public static string SetupAppPageName
        {
            get { return "D#AlmM"; }
        }

        /// <summary>
        /// Passing false keeps the scroll panel from subscribing to user-label events, and not
        /// being TemplateMenu means no free event selectors are created; because the type is not
        /// the loader configuration, the base still sets the validator owner and subscribes the
        /// page itself.
        /// </summary>
        public AlarmMenuPage()
            : base(TemplateType.TemplateDeviceAlarmMenu, false)
        {
            // Functions
            ApplicationOwner = ApplicationOwnerType.SetupApplication;

            //Properties
            IsReadOnly = true;
            PageName = AlarmMenuPage.SetupAppPageName; 

            // Header
            _header.IsLabel = true;
            _header.Title = Library.AlarmMenuTitle;

            // footer Label
            _footer.LabelR1 = Library.Select;
            _footer.LabelR4 = Library.Back;

            // footer empty
            _footer.LabelR2 = "";
            // R2 is blanked in both its label and its text, so neither a localized label nor free
            // text appears on that button.
            _footer.TextR2 = "";

            //Remove useless events
            int eventCount = Events.Count;
            // Walks from the end so that removing an entry does not shift the indices still to be
            // visited; every UpdateAlarm selector is dropped, so this page carries no alarm-button
            // navigation.
            for (int i = eventCount - 1; i >= 0; i--)
            {
                if (_events[i].Event == EventType.UpdateAlarm)
                {
                    _events.Remove(_events[i]);
                }
            }

            //add menu items
            KP_Navigation tarPageSetupApp = new KP_Navigation { History = NavigationHistoryType.Without, Name = "D#AlmV" };
            _scrollPanel.AddScrollPanelObject(new MenuItemTemplate(Library.AlarmVisu, tarPageSetupApp, this));

            KP_Navigation tarPageAlarmHistory = new KP_Navigation { History = NavigationHistoryType.Without, Name = AlarmHistoryPage.SetupAppPageName };
            _scrollPanel.AddScrollPanelObject(new MenuItemTemplate(Library.AlarmHistory, tarPageAlarmHistory, this));

            KP_Navigation tarPageAlarmReset = new KP_Navigation { History = NavigationHistoryType.Without, Name = AlarmResetPage.SetupAppPageName };
            _scrollPanel.AddScrollPanelObject(new MenuItemTemplate(Library.AlarmReset, tarPageAlarmReset, this));

            //add the history with in onLeft event selector
            _events.Add(
                new EventSelectorProperty(
                    new KP_Action
                        {
                            Event = EventType.OnLeft,
                            DoAction = new KP_Navigation { History = NavigationHistoryType.Back }
                        }, true));
        }

        public override DisplayPage ConvertToPage()
        {
            throw new Exception();
        }

        /// <summary>
        /// The page argument is ignored; every call returns a freshly built page identical to one
        /// from the constructor.
        /// </summary>
        public static AlarmMenuPage LoadFromPage(DisplayPage page)
        {
            //do not use infos in page, because there is no setup apps
            return new AlarmMenuPage();
        }

        public virtual bool SavePage
        {
            get { return true; }
        }

        public override void Dispose()
        {
            _scrollPanel.Dispose();
            base.Dispose();
        }
    }
}
