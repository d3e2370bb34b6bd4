using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
  /// <summary>
  /// This class represents a page for Controller Information Screen in Setup application
  /// </summary>
  public class CtrlInfosPage : EmptyTemplate
  {
    /// <summary>
    /// Holds Default Orientation for scroll stackpanel
    /// </summary>
    private static readonly System.Windows.Controls.Orientation DefaultOrientation = System.Windows.Controls.Orientation.Vertical;

    /// <summary>
    /// Panel definition's top position
    /// </summary>
    private static readonly int DefaultTop = 25;

    /// <summary>
    /// Panel definition's height
    /// </summary>
    private static readonly int DefaultHeight = 115;

    /// <summary>
    /// Panel definition's left position
    /// </summary>
    private static readonly int DefaultLeft = 1;

    /// <summary>
    /// Panel definition's width
    /// </summary>
    private static readonly int DefaultWidth = 238;

    /// <summary>
    /// Holds Default value for how many elements that can be seen inside the stackpanel
    /// </summary>
    private static readonly int DefaultNbDisplayedElements = 5;

    /// <summary>
    /// Holds default value for HasKey property for All elements inside the stackpanel
    /// </summary>
    private static readonly bool DefaultHasKey = false;

    /// <summary>
    /// Holds default value for position of the second element inside the stackpanel
    /// </summary>
    private static readonly int DefaultSecondPosition = 120;

    /// <summary>
    /// Holds default value for composition type of all elements inside the stackpanel
    /// </summary>
    private static readonly ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.TwoTextOrImage;

    /// <summary>
    /// Scroll Panel model that holds multiple ScrollPanelObjects
    /// </summary>
    protected ScrollPanelViewModel _scrollPanel;

    /// <summary>
    /// Gets page name of the ControllerInfos in SETUP app
    /// </summary>
    public static string SetupAppPageName
    {
      get
      {
        return "D#CtrlI";
      }
    }

    /// <summary>
    /// Initializes a new instance of the CtrlInfosPage class
    /// </summary>
    public CtrlInfosPage()
        : base(JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.TemplateType.EmptyTemplate)
    {
      // The page belongs to the Setup application, and it is fixed: it is read-only, so its layout
      // and actions come only from this constructor.
      this.ApplicationOwner = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum.ApplicationOwnerType.SetupApplication;
      this.PageName = SetupAppPageName;
      this._header.IsLabel = true;
      this._header.Title = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.ControllerInformationTitle;
      this._footer.LabelR1 = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.AlarmVisuButton;
      this._footer.LabelR4 = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.Back;
      this.IsReadOnly = true;

      // The panel shows 5 rows in 115 pixels of height starting at top 25, which is about 23
      // pixels per row. The second column starts at 120 of the 238 width, so the label and the
      // value each get about half the row.
      this._scrollPanel = new ScrollPanelViewModel
      {
        Orientation = DefaultOrientation,
        Top = DefaultTop,
        Height = DefaultHeight,
        NbDisplayedElements = DefaultNbDisplayedElements,
        Left = DefaultLeft,
        Width = DefaultWidth,
        Composition = DefaultComposition,
        HasKey = DefaultHasKey,
        SecondElementPosition = DefaultSecondPosition,
        FirstColumnAlignment = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum.AlignmentType.Center,
        SecondColumnAlignment = JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum.AlignmentType.Center,
        IsSelectableInEditor = false
      };

      // The panel is added to the page before it is filled; the rows added below go into the same
      // instance that the page already holds.
      this.AddElement(this._scrollPanel);

      // The rows appear in the order they are added: name, firmware version, then the last,
      // minimum and maximum cycle times. Each row asks the controller for one value, using the
      // parameter code passed to CtrlInfo.
      this._scrollPanel.AddScrollPanelObject(new CtrlInfo(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.ControllerName, JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.GetControllerInfoParameters.PU_ControllerName));
      this._scrollPanel.AddScrollPanelObject(new CtrlInfo(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.FwVersion, JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.GetControllerInfoParameters.PU_FirmwareVersion));
      this._scrollPanel.AddScrollPanelObject(new CtrlInfo(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.LastMastCycleTime, JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.GetControllerInfoParameters.PU_TaskCycleTimeLast));
      this._scrollPanel.AddScrollPanelObject(new CtrlInfo(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.MinMastCycleTime, JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.GetControllerInfoParameters.PU_TaskCycleTimeMin));
      this._scrollPanel.AddScrollPanelObject(new CtrlInfo(JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label.Library.MaxMastCycleTime, JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.GetControllerInfoParameters.PU_TaskCycleTimeMax));

      // The OK key leads to the alarm page, which matches the AlarmVisuButton label set on footer
      // key R1.
      JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property.EventSelectorProperty navigateRightAction = new JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property.EventSelectorProperty(new JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.KP_Action(), true)
      {
        Event = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.EventType.OkAction
      };

      // This relies on the event property having created its action selector as the first
      // sub-property. If that layout changes, the cast yields null and the next line throws.
      JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property.ActionSelectorProperty eventSelectorProperty = navigateRightAction.SubProperties[0] as JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property.ActionSelectorProperty;
      eventSelectorProperty.TypeAction = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.ActionType.Navigation;

      // The second entry of the action list is taken to be the destination combo box for a
      // navigation action, so TypeAction must be set to Navigation before this lookup.
      JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property.ComboBoxProperty destination = eventSelectorProperty.Action[1] as JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property.ComboBoxProperty;
      // This page name must match the name the alarm page registers; a mismatch leaves OK pointing
      // at a page that does not exist.
      destination.Value = "D#AlmV";

      this._events.Add(navigateRightAction);

      // The F4 key goes back through the navigation history, which matches the Back label on
      // footer key R4.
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
        return JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources.SetupAppCtrlInfo;
      }
    }

    /// <summary>
    /// Converts the specified page(KP_Page) to current objectview model
    /// </summary>
    public override DisplayPage ConvertToPage()
    {
      // The page is its own display model, so no conversion takes place.
      return this;
    }

    /// <summary>
    /// Loads all the data from page(model) and return the CtrlInfosPage as converted
    /// </summary>
    public static CtrlInfosPage LoadFromPage(DisplayPage page)
    {
      // The stored page is ignored and the page is always rebuilt from its fixed definition, so
      // any edits saved in the model are dropped.
      return new CtrlInfosPage();
    }

    /// <summary>
    /// This class represents the Scroll panel Object for the CTRL INFO screen
    /// </summary>
    public class CtrlInfo : JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property.ScrollPanelObjectViewModel
    {
      /// <summary>
      /// Initializes a new instance of the CtrlInfo class
      /// This class is intended to be used in the Ctrl Info Screen
      /// </summary>
      public CtrlInfo(string description, JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.GetControllerInfoParameters p)
        : base(ScrollPanelViewModel.ScrollComposition.TwoTextOrImage, false)
      {
        // Rows are display-only; the user cannot select them with the keys.
        this._isSelectable = false;

        this._firstElement.DataObject = new JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject.LabelTextViewModel(description);
        // The value column calls the controller-info function at run time, passing the parameter
        // enum as a numeric word argument. Its underlying integer values are therefore part of the
        // stored format, and reordering the enum changes which value is shown.
        this._secondElement.DataObject = new JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject.FunctionViewModel(JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.FunctionType.FCT_GetControllerInfo,
          new JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject.DisplayDataObjectViewModel[] { new JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject.WordValueViewModel((int)p) });
      }
    }
  }
}
