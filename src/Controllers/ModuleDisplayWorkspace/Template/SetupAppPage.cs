/*
 * Builds the read-only setup menu of the setup application. The constructor fills the inherited
 * scroll panel with eight MenuItemTemplate entries, and each entry holds a KP_Navigation of type
 * AddHistory that targets the page name another page class publishes through its static
 * SetupAppPageName. An F4 key event steps back through history, and the footer gives R4 the Back
 * label. ConvertToPage hands back the instance itself, and LoadFromPage builds a new instance, so
 * the menu's content and layout come only from the constructor.
 */
using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
  /// <summary>
  /// This class represents a page for Setup app setup Screen in Setup application
  /// </summary>
  public class SetupAppPage : MenuTemplate
  {
    /// <summary>
    /// Gets page name of the SetupApp in SETUP app
    /// </summary>
    public static string SetupAppPageName
    {
      get
      {
        // This fixed name is the navigation target for this menu. HomePage's first menu entry
        // reads it through SetupAppPageName rather than copying the string, so changing the value
        // here also moves that link.
        return "D#SUApp";
      }
    }

    /// <summary>
    /// Initializes a new instance of the SetupAppPage class
    /// </summary>
    public SetupAppPage()
        : base(JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.TemplateType.SetupAppTemplate, false)
    {
      // The owner and the read-only flag are set the same way by CtrlInfosPage and HomePage, which
      // marks this as one of the fixed setup-application pages.
      this.ApplicationOwner = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum.ApplicationOwnerType.SetupApplication;
      this.IsReadOnly = true;
      this.PageName = SetupAppPageName;
      this._header.IsLabel = true;
      this._header.Title = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.SetupMenu;
      this._footer.LabelR4 = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.Back;

      // HomePage's constructor makes the same call before it adds its menu entries, and
      // HomePage.LoadFromPage repeats it after loading.
      this.AddOrUpdateAlarmAction();

      // Every entry uses AddHistory. Choosing Controller Information navigates to "D#CtrlI", and
      // pressing F4 there runs CtrlInfosPage's Back event, which returns to this menu.
      JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation navigatePage1 = new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation()
      {
        History = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.AddHistory,
        Name = CtrlInfosPage.SetupAppPageName
      };

      // The target name is taken from CtrlInfosPage.SetupAppPageName rather than written out, so a
      // renamed page name still matches this link.
      this._scrollPanel.AddScrollPanelObject(new MenuItemTemplate(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.ControllerInformation, navigatePage1, this));

      JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation navigatePage2 = new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation()
      {
        History = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.AddHistory,
        Name = CtrlSetupPage.SetupAppPageName
      };

      this._scrollPanel.AddScrollPanelObject(new MenuItemTemplate(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.ControllerSetup, navigatePage2, this));

      JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation navigatePage3 = new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation()
      {
        History = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.AddHistory,
        Name = DisplaySetupPage.SetupAppPageName
      };

      this._scrollPanel.AddScrollPanelObject(new MenuItemTemplate(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.DisplaySetup, navigatePage3, this));

      JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation navigatePage4 = new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation()
      {
        History = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.AddHistory,
        Name = CtrlStatePage.SetupAppPageName
      };

      // The Controller State and Controller Status entries point at two different classes,
      // CtrlStatePage and CtrlStatusPage, so each has its own target page name.
      this._scrollPanel.AddScrollPanelObject(new MenuItemTemplate(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.ControllerState, navigatePage4, this));

      JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation navigatePage5 = new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation()
      {
        History = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.AddHistory,
        Name = CtrlStatusPage.SetupAppPageName
      };

      this._scrollPanel.AddScrollPanelObject(new MenuItemTemplate(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.ControllerStatus, navigatePage5, this));

      JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation navigatePage6 = new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation()
      {
        History = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.AddHistory,
        Name = AlarmMenuPage.SetupAppPageName
      };

      this._scrollPanel.AddScrollPanelObject(new MenuItemTemplate(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.AlarmMenu, navigatePage6, this));

      JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation navigatePage7 = new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation()
      {
        History = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.AddHistory,
        Name = MonitorSetupPage.SetupAppPageName
      };

      this._scrollPanel.AddScrollPanelObject(new MenuItemTemplate(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.Monitoring, navigatePage7, this));

      JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation navigatePage8 = new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation()
      {
        History = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.AddHistory,
        Name = TransfertInfo.SetupAppPageName
      };

      // This is the eighth and last entry. A new setup page needs another KP_Navigation and
      // MenuItemTemplate pair like the ones above.
      this._scrollPanel.AddScrollPanelObject(new MenuItemTemplate(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.TransfertInformation, navigatePage8, this));

      // The F4 key steps back through the history, which matches the Back label on footer key
      // R4.
      this._events.Add(new JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property.EventSelectorProperty(new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Action()
      {
        Event = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.EventType.OnPressF4Key,
        DoAction = new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Navigation()
        {
          History = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.Back
        }
      }, true));
    }

    /// <summary>
    /// Gets localized page name
    /// </summary>
    public override string LocalizedPageName
    {
      get
      {
        // The localized name comes from the resource library, while PageName stays the fixed
        // "D#SUApp" used for navigation.
        return JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources.SetupAppSetupApp;
      }
    }

    /// <summary>
    /// Converts the specified page(KP_Page) to current objectview model
    /// </summary>
    public override DisplayPage ConvertToPage()
    {
      // The page is its own DisplayPage through MenuTemplate, so no separate model object is
      // built.
      return this;
    }

    /// <summary>
    /// Loads all the data from page(model) and return the MenuTemplate as converted
    /// </summary>
    public static SetupAppPage LoadFromPage(DisplayPage page)
    {
      // The stored page is not read. The result is always a fresh menu built by the constructor,
      // matching the fixed layout whatever the stored page contains.
      return new SetupAppPage();
    }
  }
}
