/*
 * Defines a setup-application display page that shows two centered text lines and binds the F1 and
 * Escape keys to actions. The constructor fills in the header, footer, content boxes and event
 * list inherited from the base template. ConvertToPage returns the instance itself, and
 * LoadFromPage builds a fresh instance while ignoring the stored page, so no per-instance settings
 * are kept in the page definition. Dispose releases the scroll panel, if one was set, before the
 * base cleanup runs.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// a Template displaying the alarm reset page
    /// </summary>
    public class AlarmResetPage : EmptyTemplate
    {
        protected ScrollPanelViewModel _scrollPanel;

        /// <summary>
        /// Static so that other pages can use this page's name as a navigation target without
        /// creating an instance, as this constructor does with AlarmHistoryPage.SetupAppPageName.
        /// </summary>
        public static string SetupAppPageName
        {
            get 
            {
                // should correspond to value in SetupApp.TemplateType.xml
                return "D#AlmR";
            }
        }

        #region Constructor and Destructor

        /// <summary>
        /// normal constructor
        /// will define SetupApp specific events
        /// </summary>
        public AlarmResetPage()
            : base(TemplateType.AlarmReset)
        {
            ApplicationOwner = ApplicationOwnerType.SetupApplication;

            PageName = SetupAppPageName;

            // The header shows the title as a plain label, and the footer's R1 and R4 slots carry
            // the reset and back captions.
            _header.IsLabel = true;
            _header.Title = Resources.Display.Label.Library.AlarmResetTitle;
            _footer.LabelR1 = Resources.Display.Label.Library.AlarmResetButon;
            _footer.LabelR4 = Resources.Display.Label.Library.Back; ;
            
            IsReadOnly = true;

            // Each row is full width and 25 high, and the second starts where the first ends (30 +
            // 25 = 55). Neither row can be selected at runtime or in the editor.
            AddElement(new ContentBoxViewModel { Top = 30, Left = 0, Width = 240, Height = 25, Alignment = AlignmentType.Centered, FontSize = FontSize.Size24_BY_48_49Cols, IsSelectable = false, IsSelectableInEditor = false, DataObject = new LabelTextViewModel(Resources.Display.Label.Library.AlarmResetLine1) });
            AddElement(new ContentBoxViewModel { Top = 55, Left = 0, Width = 240, Height = 25, Alignment = AlignmentType.Centered, FontSize = FontSize.Size24_BY_48_49Cols, IsSelectable = false, IsSelectableInEditor = false, DataObject = new LabelTextViewModel(Resources.Display.Label.Library.AlarmResetLine2) });

            // define events
            EventSelectorProperty eventF1 = new EventSelectorProperty(new KP_Action(), true);
            // F1 gets two separate entries: this one stuffs a Return key, and the next one
            // navigates to the alarm history page with a new history.
            eventF1.Event = EventType.OnKey_F1;
            ((ActionSelectorProperty)eventF1.SubProperties[0]).TypeAction = ActionType.StuffKeys;
            // store function type in comboBoxProperty (not displayed here)
            ((ComboBoxProperty)((ActionSelectorProperty)eventF1.SubProperties[0]).Action[0]).Value = FunctionType.Key_Return;
            _events.Add(eventF1);
            _events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.OnKey_F1, DoAction = new KP_Navigation { History = NavigationHistoryType.NewHistory, Name = AlarmHistoryPage.SetupAppPageName } }, true));
            // Escape removes the previous history entry.
            _events.Add(new EventSelectorProperty(new KP_Action() { Event = EventType.OnKey_Escape, DoAction = new KP_Navigation { History = NavigationHistoryType.RemovePreviousEntry } }, true));
            
        }

        /// <summary>
        /// dispose
        /// </summary>
        public override void Dispose()
        {
            // The null check covers the case where the panel was never assigned, since this
            // constructor does not create it.
            if (_scrollPanel != null)
            {
                _scrollPanel.Dispose();
            }

            // The base cleanup runs after this class's own resources are released.
            base.Dispose();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// convert an AlarmResetPage instance to a DisplayPage instance
        /// </summary>
        /// <returns>the DisplayPage instance</returns>
        public override DisplayPage ConvertToPage()
        {
            // no properties to be saved in the instance
            return this;
        }

        /// <summary>
        /// will reconstitute an AlarmResetPage instance
        /// </summary>
        /// <param name="page">the definition storing the instance parameters</param>
        /// <returns>an AlarmResetPage instance</returns>
        public static AlarmResetPage LoadFromPage(DisplayPage page)
        {
            // create instance
            return new AlarmResetPage();
        }
        #endregion
    }
}
