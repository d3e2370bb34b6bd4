/*
 * Builds a fixed, read-only setup page for a monitoring list. The page has a header label, four
 * footer labels, a scroll panel pre-filled with placeholder rows, and key bindings for F1 to F5.
 * The constructor keeps _pageLoading true while it adds elements and events, and clears it at the
 * end. When elements are saved, SaveElementsToModel runs the base save, then finds the zone
 * attached to the screen's first scroll bar, puts it in ZM memory and raises
 * MonitorZoneChangedEvent with it. Each row's SaveToModel writes a selectable, visible object
 * whose on-action increments the variable it also references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
	public class MonitorSetupPage : EmptyTemplate
	{
		#region Constants
		/// <summary>
		/// The name of the application used to returns informations about the page
		/// </summary>
		public static string SetupAppPageName { get { return "D#MonSU"; } }

		/// <summary>
		/// Layout defaults for the scroll panel; DefaultComposition and DefaultHasKey are also
		/// passed to every MonitorSetupItem, so the rows match the panel's three-column layout.
		/// </summary>
		private static readonly Orientation DefaultOrientation = Orientation.Vertical;
		private static readonly int DefaultTop = 25;
		private static readonly int DefaultHeight = 115;
		private static readonly int DefaultLeft = 1;
		private static readonly int DefaultWidth = 238;
		private static readonly int DefaultNbDisplayedElements = 5;
		private static readonly bool DefaultHasKey = false;
		/// <summary>
		/// Column start offsets: within a panel starting at left 1 and 238 wide, the second column
		/// starts at 120 and the third at 200.
		/// </summary>
		private static readonly int DefaultSecondPosition = 120;
		private static readonly int DefaultThirdPosition = 200;
		private static readonly ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.ThreeTextOrImage;
		/// <summary>
		/// Number of rows created up front; with five displayed at a time, the 20 rows make the
		/// panel scroll.
		/// </summary>
		private readonly int MaxNbMonitorItems = 20;
		#endregion Constants

		#region Fields
		/// <summary>
		/// Empty template scroll panel binded into XAML
		/// </summary>
		private ScrollPanelViewModel _scrollPanel;
		#endregion Fields

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public MonitorSetupPage()
			: base(TemplateType.MonitoringSetup)
		{
			// Stays true for the whole constructor, including while the panel is added and events
			// are registered.
			_pageLoading = true;

			ApplicationOwner = ApplicationOwnerType.SetupApplication;

			IsReadOnly = true;

			PageName = SetupAppPageName;
			_header.IsLabel = true;
			_header.Title = Resources.Display.Label.Library.MonitoringTitle;

			_footer.LabelR1 = Resources.Display.Label.Library.Add;
			_footer.LabelR2 = Resources.Display.Label.Library.Delete;
			_footer.LabelR3 = Resources.Display.Label.Library.Edit;
			_footer.LabelR4 = Resources.Display.Label.Library.AlarmVisuButton;

			// The alignments give three columns: left for the name, left-centre for the value,
			// centre for the last text.
			_scrollPanel = new ScrollPanelViewModel
			{
				Orientation = DefaultOrientation,
				Top = DefaultTop,
				Height = DefaultHeight,
				NbDisplayedElements = DefaultNbDisplayedElements,
				Left = DefaultLeft,
				Width = DefaultWidth,
				Composition = DefaultComposition,
				HasKey = DefaultHasKey,
				ThirdElementPosition = DefaultThirdPosition,
				SecondElementPosition = DefaultSecondPosition,
				FirstColumnAlignment = AlignmentType.CenterLeft,
				SecondColumnAlignment = AlignmentType.LeftCenter,
				ThirdColumnAlignment = AlignmentType.CenterCenter,
				IsSelectableInEditor = false
			};

			// Each row is a separate MonitorSetupItem instance, so each saves its own KP_Object.
			for(int i = 0; i < MaxNbMonitorItems; i++)
			{
				_scrollPanel.AddScrollPanelObject(new MonitorSetupItem());
			}
			// The panel is added only after it holds all rows.
			AddElement(_scrollPanel);

			// Back Event Selector
			KP_Navigation navigation = new KP_Navigation { History = NavigationHistoryType.Back, Name = SelectObjectTypePage.SetupAppPageName };
			// F4 navigates back to the object-type selection page; the next line copies
			// navigation.Name into the second entry of the action selector, so that combo box
			// matches the target.
			EventSelectorProperty eventSelector = new EventSelectorProperty(new KP_Action { Event = EventType.EV_F4, DoAction = navigation }, true);
			((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[1] as ComboBoxProperty).Value = navigation.Name;
			_events.Add(eventSelector);

			// Open ZDT Event Selector
			eventSelector = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.EV_F3 };
			(eventSelector.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;
			((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.FUN_C_ActivatePreset;
			((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.Zone;
			((((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.MonitoringScrollPanelZone;
			// F3 calls the activate-preset function with one zone parameter, the monitoring scroll
			// panel zone.
			_events.Add(eventSelector);

			// Exit ZDT Event Selector
			eventSelector = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.EV_F5 };
			(eventSelector.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;
			((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.FUN_C_DeactivatePreset;
			((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.Zone;
			((((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.MonitoringScrollPanelZone;
			((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.Zone;
			((((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.FooterZone;
			// F5 deactivates the preset with two zone parameters: the monitoring scroll panel zone
			// in the second entry and the footer zone in the third.
			_events.Add(eventSelector);

			// Exit Validate ZDT Event Selector
			eventSelector = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.EV_F2 };
			(eventSelector.SubProperties[0] as ActionSelectorProperty).TypeAction = ActionType.Function;
			((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[0] as ComboBoxProperty).Value = FunctionType.FUN_C_DeactivatePreset;
			((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).Parameter = ContentType.Zone;
			((((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[1] as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.MonitoringScrollPanelZone;
			((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).Parameter = ContentType.Zone;
			((((eventSelector.SubProperties[0] as ActionSelectorProperty).Action[2] as FunctionParameterSelectorProperty).SubProperties[0] as ComboBoxProperty)).Value = FunctionType.FooterZone;
			// F2 gets the same function and the same two zone parameters as F5; only the key
			// differs.
			_events.Add(eventSelector);

			// F1 is given a navigation view model that goes to page "D#AlmV" with Back history,
			// instead of a KP_Action.
			_events.Add(new EventSelectorProperty(new List<EventType> { EventType.EV_F1 })
			{
				Event = EventType.EV_F1,
				Action = new NavigationViewModel("D#AlmV", NavigationHistoryType.Back)
			});
			// Cleared only after all elements and events are in place.
			_pageLoading = false;
		}
		#endregion Constructor

		#region Methodes

		/// <summary>
		/// Converts this specialized object to a DisplayPage object.
		/// </summary>
		public override Entities.Display.NavigationStuffActionFile.DisplayPage ConvertToPage()
		{
			// The page is its own DisplayPage, so no conversion is needed.
			return this;
		}

		/// <summary>
		/// Load the MonitorSetupPage from an displayPage.
		/// </summary>
		/// <param name="page">Display page to convert</param>
		/// <returns>An instance of MonitorSetupPage</returns>
		public static MonitorSetupPage LoadFromPage(DisplayPage page)
		{
			// The argument is not read; every call returns a new page with the fixed default
			// content.
			return new MonitorSetupPage();
		}

		/// <summary>
		/// Saves the displayed elements and retrieves
		/// them to basic model i.e. DisplayPage/KP_File.
		/// </summary>
		protected override void SaveElementsToModel()
		{
			// With no screen, nothing is saved and the event is not raised.
			if(_screen == null) return;
			base.SaveElementsToModel();

			// Reads only index 0 of ScrollBars; that bar's AttachedZoneId is then used as an index
			// into the page's zones.
			int firstZoneId = _screen.Screen.ScrollBars[0].AttachedZoneId;	// Only one Scroll Panel
			KP_Zone monitoringZone = _kpPage.Zones[firstZoneId];
			// Set after the base save, so this memory space is what the saved zone carries.
			monitoringZone.Memory = MemorySpace.ZM;

			// Copying the delegate to a local means a subscriber removed between the null check
			// and the call cannot cause a null invocation.
			MonitorZoneChangedHandler temp = MonitorZoneChangedEvent;
			if(temp != null)
			{
				temp(monitoringZone);
			}
		}
		#endregion Methodes

		#region Events
		/// <summary>
		/// Receives the monitoring zone after its memory has been set to ZM.
		/// </summary>
		public delegate void MonitorZoneChangedHandler(KP_Zone monitoringZone);

		public event MonitorZoneChangedHandler MonitorZoneChangedEvent;


		#endregion Events

		#region Sub-classes
		/// <summary>
		/// One placeholder row of the monitoring list, using the panel's composition and key
		/// setting.
		/// </summary>
		private class MonitorSetupItem : ScrollPanelObjectViewModel
		{
			public MonitorSetupItem()
				: base(DefaultComposition, DefaultHasKey)
			{

				// Setting default display Object
				_firstElement.DataObject = new CustomTextViewModel("Monitor Value", 40);
				// Placeholder texts for the three columns: a label, a value of "0" and "F".
				_secondElement.DataObject = new CustomTextViewModel("0", 40);
				_thirdElement.DataObject = new CustomTextViewModel("F", 40);
			}

			public override KP_Object SaveToModel()
			{
				KP_Object obj = new KP_Object();
				// Every saved row is selectable and visible.
				obj.IsSelectable = new BitValue(true);
				obj.IsVisible = new BitValue(true);

				// The name is a string allocated with CM and SZM memory spaces.
				obj.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Name, new AllocatedDataObject(DataObjectType.StringDefinitionWithAP, MemorySpace.CM, MemorySpace.SZM, 12)));

				// The same instance serves as the Reference attribute and as the increment
				// function's parameter, so the on-action increments the variable the object
				// references.
				AllocatedDataObject customIdButtonVariable = new AllocatedDataObject(DataObjectType.BitDefinition, MemorySpace.SZM, MemorySpace.SZM, 0);
				obj.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.Reference, customIdButtonVariable));
				KP_Function onAction = new KP_Function
				{
					FunctionId = FunctionType.FUN_C_IncrementIntegerVariable,
				};
				onAction.Parameters.Add(customIdButtonVariable);
				obj.Attributes.Add(new KP_Attribute(KP_AttributeTypeEnum.OnAction, onAction));
				// The returned object carries three attributes, in this order: Name, Reference,
				// OnAction.
				return obj;
			}
		}

		#endregion Sub-classes
	}
}
