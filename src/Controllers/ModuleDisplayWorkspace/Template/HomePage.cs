using System.Linq;

using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
  /// <summary>
  /// This class represents a page for Home Screen in Setup application
  /// </summary>
  public class HomePage : MenuTemplate
  {
    /// <summary>
    /// Holds default value for help
    /// </summary>
    private static readonly string DefaultHelp = "";

    /// <summary>
    /// This keeps a reference to the Operating Application entry so that its destination can be
    /// changed after the page is built.
    /// </summary>
    private MenuItemTemplate opApp;

    /// <summary>
    /// Gets page name of the Home in SETUP app
    /// </summary>
    public static string SetupAppPageName
    {
      get
      {
        return "D#HomeP";
      }
    }

    /// <summary>
    /// Initializes a new instance of the HomePage class
    /// </summary>
    public HomePage()
        : base(JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.TemplateType.HomeTemplate, false)
    {
      this.ApplicationOwner = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum.ApplicationOwnerType.SetupApplication;
      this.IsReadOnly = true;
      this.HelpText = DefaultHelp;
      this.PageName = SetupAppPageName;
      this._header.IsLabel = true;
      this._header.Title = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.Home;

      // The alarm action is added before the menu entries, as on the Setup menu.
      this.AddOrUpdateAlarmAction();

      Entities.Display.NavigationStuffActionFile.KP_Navigation gotoSUApp = new Entities.Display.NavigationStuffActionFile.KP_Navigation
      {
        History = Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.AddHistory,
        Name = SetupAppPage.SetupAppPageName
      };

      MenuItemTemplate m1 = new MenuItemTemplate(Resources.Display.Label.Library.SetupApplication, gotoSUApp, this);

      this._scrollPanel.AddScrollPanelObject(m1);

      // This is the initial destination of the Operating Application entry;
      // OperatingApplicationHomePage replaces it.
      Entities.Display.NavigationStuffActionFile.KP_Navigation gotoOpApp = new Entities.Display.NavigationStuffActionFile.KP_Navigation
      {
        History = Entities.Display.NavigationStuffActionFile.Enum.NavigationHistoryType.AddHistory,
        Name = "OpApp"
      };

      this.opApp = new MenuItemTemplate(Resources.Display.Label.Library.OperatingApplication, gotoOpApp, this);
      this._scrollPanel.AddScrollPanelObject(this.opApp);
    }

    /// <summary>
    /// Gets or sets OperatingApplicationHomePage
    /// </summary>
    public string OperatingApplicationHomePage
    {
      get
      {
        return this.opApp.Destination;
      }

      // Changing the destination also writes the page's elements back to its model, so the stored
      // page stays in step with what is shown.
      set
      {
        this.opApp.Destination = value;
        this.SaveInternalElementsToModel();
      }
    }

    /// <summary>
    /// Converts the specified page(KP_Page) to current objectview model
    /// </summary>
    public override DisplayPage ConvertToPage()
    {
      return this;
    }

    public Entities.Display.NavigationStuffActionFile.KP_Page getKPPage()
    {
      // The page's elements are written back to the model before it is returned, so the page returned
      // carries the current operating-application link.
      this.SaveInternalElementsToModel();
      return this._kpPage;
    }

    /// <summary>
    /// Loads all the data from page(model) and return the MenuTemplate as converted
    /// </summary>
    public static HomePage LoadFromPage(DisplayPage page)
    {
      HomePage hp = new HomePage();

      // Only scroll panels are read. Each one's entry at index 1, the Operating Application item,
      // supplies the destination; if there are several panels, the last one wins, and if there are
      // none, the default is kept.
      foreach (ScrollPanelViewModel item in page.Elements.Where(obj => obj is ScrollPanelViewModel).Select(obj => obj as ScrollPanelViewModel))
      {
        MenuItemTemplate mit = new MenuItemTemplate(item.ScrollPanelObject(1), hp);
        hp.OperatingApplicationHomePage = mit.Destination;
      }

      // The alarm action is applied again after the destination is restored.
      hp.AddOrUpdateAlarmAction();

      return hp;
    }
  }
}
