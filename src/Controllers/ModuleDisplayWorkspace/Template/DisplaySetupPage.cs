using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
	public class DisplaySetupPage : MenuTemplate
	{
		#region Constants

		/// <summary>
		/// The name of the application used to returns informations about the page
		/// </summary>
		public static string SetupAppPageName { get { return "D#Displ"; } }

		#endregion Constants

		/// <summary>
		/// Display Setup Page
		/// </summary>
		public DisplaySetupPage() : base(TemplateType.DisplaySetup, false)
		{
			// Pages owned by the setup application are read-only in the editor.
			ApplicationOwner = ApplicationOwnerType.SetupApplication;

			IsReadOnly = true;

			PageName = SetupAppPageName;
			_header.IsLabel = true;
			_header.Title = Resources.Display.Label.Library.DisplaySetupTitle;

			_footer.LabelR4 = Resources.Display.Label.Library.Back;

			// Called before the F1 Initial navigation and the menu items are added.
			AddOrUpdateAlarmAction();

			// Add Return event to leave the page
			_events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.EV_F1, DoAction = new KP_Navigation { History = NavigationHistoryType.Initial } }, true));

			// Languages Page added to menu item
			KP_Navigation languagesPageAction = new KP_Navigation { History = NavigationHistoryType.Back, Name = LanguagePage.SetupAppPageName };			
			// Each menu item gets this page as its owner. Items show in the order they are added:
			// languages, contrast, standby.
			MenuItemTemplate languagePageItem = new MenuItemTemplate(Resources.Display.Label.Library.Languages, languagesPageAction, this);
			_scrollPanel.AddScrollPanelObject(languagePageItem);

			// Contrast Page added to menu item
			KP_Navigation contrastPageAction = new KP_Navigation { History = NavigationHistoryType.Back, Name = ContrastPage.SetupAppPageName };
			MenuItemTemplate contrastPageItem = new MenuItemTemplate(Resources.Display.Label.Library.Contrast, contrastPageAction, this);
			_scrollPanel.AddScrollPanelObject(contrastPageItem);

			// Stand By Page added to menu item
			KP_Navigation standByPageAction = new KP_Navigation { History = NavigationHistoryType.Back, Name = StandByPage.SetupAppPageName };
			MenuItemTemplate standByPageItem = new MenuItemTemplate(Resources.Display.Label.Library.StandBySettings, standByPageAction, this);
			_scrollPanel.AddScrollPanelObject(standByPageItem);
		}

		/// <summary>
		/// Localized Page Name is a dedicated name used to display the local language name of the setupApplicationmenupage.
		/// </summary>
		public override string LocalizedPageName
		{
			get
			{
				// Gives a localized name for this page, separate from the fixed PageName
				// "D#Displ".
				return Resources.LocalizationResources.SetupAppDisplaySetup;
			}
		}

		/// <summary>
		/// Converts this specialized object to a DisplayPage object.
		/// </summary>
		public override Entities.Display.NavigationStuffActionFile.DisplayPage ConvertToPage()
		{
			return this;
		}

		/// <summary>
		/// Load the DisplaySetupPage from an displayPage.
		/// </summary>
		/// <param name="page">Display page to convert</param>
		/// <returns>An instance of DisplaySetupPage</returns>
		public static DisplaySetupPage LoadFromPage(DisplayPage page)
		{
			// The page argument is ignored and the fixed menu is always rebuilt.
			return new DisplaySetupPage();
		}
	}
}
