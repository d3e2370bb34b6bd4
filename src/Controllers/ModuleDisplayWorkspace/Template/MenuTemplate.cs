/*
 * Builds editable menu pages whose items sit in a single-column scroll panel, and converts them to
 * and from stored display pages. The constructor sets the Select footer label and creates and
 * registers the scroll panel. Depending on the template type, it also sets up free event
 * selectors, validator ownership and user-label subscriptions. LoadFromPage rebuilds a menu by
 * copying the header, footer, free events and scroll panel items from a stored page, while
 * ConvertToPage adds an OnEnter selector and wraps the menu in a new DisplayPage. Items are
 * created and added through the private helpers, and Dispose releases each item before the panel
 * and the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using System.Xml.Serialization;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public class MenuTemplate : EmptyTemplate
    {
        private static readonly Orientation DefaultOrientation = Orientation.Vertical;
        private static readonly int DefaultTop = 25;
        private static readonly int DefaultHeight = 115;
        private static readonly int DefaultLeft = 1;
        private static readonly int DefaultWidth = 238;
        private static readonly int DefaultNbDisplayedElements = 5;
        private static readonly bool DefaultHasKey = false;
        /// <summary>
        /// Same geometry as the controller status page but with one text or image per row, so no
        /// second column position is set.
        /// </summary>
        private static readonly ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.OneTextOrImage;

        #region Private attributes

        protected ScrollPanelViewModel _scrollPanel;

        #endregion

        #region constructor

        /// <summary>
        /// Construct a display page item instance.
        /// </summary>
        public MenuTemplate()
            : this(TemplateType.TemplateMenu, true)
        {
        }

        /// <summary>
        /// Subclasses pass their own template type. Only TemplateMenu gets free event selectors,
        /// and only TemplateLoaderConfiguration skips the validator owner setup and the page-level
        /// user-label subscription; subscribeToUserLabelEvents controls just the scroll panel's own
        /// subscription.
        /// </summary>
        public MenuTemplate(TemplateType tt, bool subscribeToUserLabelEvents)
            : base(tt)
        {
            _footer.LabelR1 = Library.Select;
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
                                        FirstColumnAlignment = AlignmentType.Left,
                                        IsSelectableInEditor = false
                                    };
            if (subscribeToUserLabelEvents)
            {
                _scrollPanel.SubscribeUserLabelsEvents();
            }
            this.AddElement(this._scrollPanel);

            // Create the free event selectors managed by the menu page
            if (tt == TemplateType.TemplateMenu)
            {
                CreateFreeEventSelector(false, true, true, true);
            }

            if (tt != TemplateType.TemplateLoaderConfiguration )
            {
                SetCleanValidatorOwner(this, this, ApplicationOwnerType.Page);
                SubscribeUserLabelsEvents();
            }
        }

        #endregion

        /// <summary>
        /// Returns null when the stored page is not a menu or holds no scroll panel. The fresh menu
        /// keeps its constructor defaults, including the Select label on R1, which is not
        /// overwritten here. Free events, flags, name and password are copied next, then elements
        /// are mapped by kind, and elements of any other kind are ignored.
        /// </summary>
        public static MenuTemplate LoadFromPage(DisplayPage page)
        {
            if (page.TemplateId != TemplateType.TemplateMenu)
            {
                return null;
            }

            if (!page.Elements.Any(elt => elt is ScrollPanelViewModel))
            {
                return null;
            }

            var menu = new MenuTemplate();
            menu.LoadFreeEvents(page);
            menu.IsReadOnly = page.IsReadOnly;
            menu.PageName = page.PageName;
            menu.Password = page.Password;
            menu.IsPasswordProtected = page.IsPasswordProtected;

            // Transfer all data from page to MenuTemplate
            foreach (DisplayGraphicsBaseViewModel graphicElement in page.Elements)
            {
                if (graphicElement is HeaderViewModel)
                {
                    menu._header.TitleProperty.Value = (graphicElement as HeaderViewModel).TitleProperty.Value;
                }
                else if (graphicElement is FooterViewModel)
                {
                    // A footer whose R2 button shows the fixed alarm label key gets the localized
                    // alarm button label back; any other R2 content is copied as text.
                    if ((graphicElement as FooterViewModel)._r2ButtonViewModel.DisplayedText == "Lbl_X#B_AlmVisu")
                    {
                        menu._footer.LabelR2 = Library.AlarmVisuButton;
                    }
                    else
                    {
                        menu._footer.R2TextProperty.Value = (graphicElement as FooterViewModel).R2TextProperty.Value;
                    }

                    menu._footer.TextR3 = (graphicElement as FooterViewModel).TextR3;
                    menu._footer.TextR4 = (graphicElement as FooterViewModel).TextR4;
                }
                else if (graphicElement is ScrollPanelViewModel)
                {
                    var p = graphicElement as ScrollPanelViewModel;
                    // Items of every scroll panel on the stored page are appended in order to this
                    // menu's single panel, each wrapped in a new MenuItemTemplate owned by the new
                    // menu.
                    for (int i = 0; p.ItemsCount > i; i++)
                    {
                        var item = p.ScrollPanelObject(i);
                        menu.AddItem(new MenuItemTemplate(item, menu));
                    }
                }
            }

            return menu;
        }

        #region Public Methods

        public void AddMenuItemTemplate(String description, String destination, Boolean isLabel)
        {
            MenuItemTemplate menuItem = this.CreateItem(description, destination, isLabel);
            this.AddItem(menuItem);
        }

        /// <summary>
        /// Same as AddMenuItemTemplate, but the new item is placed at index instead of at the end.
        /// </summary>
        public void InsertMenuItemTemplate(int index, String description, String destination, Boolean isLabel)
        {
            MenuItemTemplate menuItem = this.CreateItem(description, destination, isLabel);
            this.InsertItem(index, menuItem);
        }

        public void DeleteItem(MenuItemTemplate item)
        {
            // A null item is ignored instead of being passed to the panel.
            if (item == null)
            {
                return;
            }
            _scrollPanel.RemoveScrollPanelObject(item);
        }

        /// <summary>
        /// Keeps at most one UpdateAlarm selector: the existing one is removed and a fresh one
        /// appended, so repeated calls do not pile up selectors. SingleOrDefault throws
        /// InvalidOperationException if the list already holds two or more.
        /// </summary>
        public override void AddOrUpdateAlarmAction()
        {
            // We update the event
            var allarm = _events.SingleOrDefault(item => item.Event == EventType.UpdateAlarm);
            if (allarm != null)
            {
                _events.Remove(allarm);
            }

            // Display Alarm button
            _footer.LabelR2 = Library.AlarmVisuButton;

            // The new selector's action is switched to navigation, and its second action entry,
            // when it is a combo box, gets the alarm visualization page name; if either cast
            // fails, the selector is still added with its default action.
            var ep = new EventSelectorProperty(new KP_Action(), true) { Event = EventType.UpdateAlarm };
            var eventAlarm = ep.SubProperties[0] as ActionSelectorProperty;
            if (eventAlarm != null)
            {
                eventAlarm.TypeAction = ActionType.KP_Navigation;
                var eventAlarmNavigation = eventAlarm.Action[1] as ComboBoxProperty;
                if (eventAlarmNavigation != null)
                {
                    eventAlarmNavigation.Value = "D#AlmV";
                }
            }

            _events.Add(ep);
        }
        #endregion

        #region Private Methods

        private MenuItemTemplate CreateItem(String description, String destination, Boolean isLabel)
        {
            return new MenuItemTemplate(this, description, destination, isLabel);
        }

        /**
        * Adds a MenuItemTemplate to the list of the page
        * @param obj the MenuItemTemplate to add
        **/

        private void AddItem(MenuItemTemplate obj)
        {
            this._scrollPanel.AddScrollPanelObject(obj);
        }

        private void InsertItem(int index, MenuItemTemplate obj)
        {
            this._scrollPanel.InsertScrollPanelObject(index, obj);
        }

        #endregion

        /// <summary>
        /// Every scroll panel object is cast directly to MenuItemTemplate, so any other object type
        /// in the panel throws InvalidCastException here. Items lose their sub-properties and are
        /// disposed first, then the panel, and the page base last.
        /// </summary>
        public override void Dispose()
        {
            //dispose all items in the menu
            for (int i = 0; i < this._scrollPanel.ItemsCount; i++)
            {
                MenuItemTemplate menuItem = (MenuItemTemplate)(this._scrollPanel.ScrollPanelObject(i));
                menuItem.ClearSubProperties();
                menuItem.Dispose();
            }

            //dispose the scrollPanel
            this._scrollPanel.Dispose();

            //dispose the page
            base.Dispose();
        }

        public override DisplayPage ConvertToPage()
        {
            // Each call registers an OnEnter selector on this menu before a new DisplayPage is
            // constructed from it.
            AddEventSelector(new KP_Action() { Event = EventType.OnEnter });
            return new DisplayPage(this);
        }
    }
}
