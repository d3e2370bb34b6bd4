/*
 * Builds the setup-application page where the user picks which kind of PLC object to address, and
 * writes that page back to the screen model. The constructor sets the header and footer, registers
 * page-level events, and fills a vertical scroll panel with one SelectObjItem per object kind.
 * Each item carries a key and reads limits from the current project's CPU. On touch-up or Enter,
 * an item resets temporary variables and navigates to either the memory-address page or the
 * I/O-address page, passing its limits. A loading flag blocks model saves until construction
 * finishes, and each save marks the first scroll bar's zone as a system zone.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.ScreenDefinitionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using System.Collections.Generic;
using System.Windows.Controls;
using Label = JaldeMex.Automation.SoMachineBasic.Business.Resources.Display.Label;
using Orientation = System.Windows.Controls.Orientation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// Template page built entirely in code. Its layout does not depend on any saved page content,
    /// so loading and converting it always yield the same fixed list of object types.
    /// </summary>
    public class SelectObjectTypePage : EmptyTemplate
    {
        // Page default value
        private static readonly Orientation DefaultOrientation = Orientation.Vertical;
        /// <summary>
        /// Panel geometry in display units: the list starts 25 below the top and spans 115 high and
        /// 238 wide, just inside the left edge.
        /// </summary>
        private static readonly int DefaultTop = 25;
        private static readonly int DefaultHeight = 115;
        private static readonly int DefaultLeft = 1;
        private static readonly int DefaultWidth = 238;
        /// <summary>
        /// Only five rows are shown at once, while the constructor adds twelve items, so the panel
        /// has to scroll to reach the rest.
        /// </summary>
        private static readonly int DefaultNbDisplayedElements = 5;
        private static readonly bool DefaultHasKey = true;
        /// <summary>
        /// Also passed to every SelectObjItem's base constructor with DefaultHasKey, so items and
        /// panel agree on one text-or-image column with a key.
        /// </summary>
        private static readonly ScrollPanelViewModel.ScrollComposition DefaultComposition = ScrollPanelViewModel.ScrollComposition.OneTextOrImage;

        // Page members
        protected ScrollPanelViewModel _scrollPanel;

        /// <summary>
        /// Identifier other pages use to navigate here, matching how this page navigates to
        /// SelectMemoryAddressPage and SelectIOAddressPage through their own SetupAppPageName.
        /// </summary>
        public static string SetupAppPageName
        {
            get { return "D#SctTp"; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SelectObjectTypePage():
            base(TemplateType.SelectObjectTypePage)
        {
            // Set before any property is touched so that SaveElementsToModel returns early while
            // the page is still being assembled; cleared at the very end of the constructor.
            _pageLoading = true;

            // Set PageName
            ApplicationOwner = ApplicationOwnerType.SetupApplication;
            // The page is identified by this fixed name rather than a user-chosen one.
            PageName = SetupAppPageName;

            // Set initial value.
            IsReadOnly = true;
            // The header shows a fixed title, and the footer offers only the Select and Cancel
            // labels on its first and fourth right-hand keys.
            this._header.IsLabel = true;
            this._header.Title = Label.Library.SelectObjectType;
            this._footer.LabelR1 = Label.Library.Select;
            this._footer.LabelR4 = Label.Library.Cancel;
            // Password protection is created switched off, so the page opens without a prompt.
            this._isPasswordProtected = new BoolProperty(IsPasswordProtectedPropertyName, false);

            // Add keyboard command
            this._events.Add(new EventSelectorProperty(new KP_Action { Event = EventType.KeyFunctionKey, DoAction = new KP_Navigation { History = NavigationHistoryType.Previous } }, true));

            // Build page
            _scrollPanel = new ScrollPanelViewModel()
            {
                Orientation = DefaultOrientation,
                Top = DefaultTop,
                Height = DefaultHeight,
                NbDisplayedElements = DefaultNbDisplayedElements,
                Left = DefaultLeft,
                Width = DefaultWidth,
                Composition = DefaultComposition,
                HasKey = DefaultHasKey,
                FirstColumnAlignment = AlignmentType.Center,
                IsSelectableInEditor = false
            };

            // Add keyboard command
            AddOrInsertEvent(new EventSelectorProperty(new List<EventType> { EventType.MouseTouchDown })
            {
                // Touch-down on the page stores 0 into the temporary variable Dummy1; the next
                // event does the same for Dummy2. Both are registered through AddOrInsertEvent
                // with an index of -1.
                Event = EventType.MouseTouchDown,
                Action = new FunctionViewModel(FunctionType.StoreValueInTemporaryVariable,
                    new DisplayDataObjectViewModel[]
                    {
                        new TemporaryVariableViewModel("Dummy1"),
                        new WordValueViewModel(0),
                    })
            }, -1);

            // Add keyboard command
            AddOrInsertEvent(new EventSelectorProperty(new List<EventType> { EventType.MouseTouchDown })
            {
                Event = EventType.MouseTouchDown,
                Action = new FunctionViewModel(FunctionType.StoreValueInTemporaryVariable,
                    new DisplayDataObjectViewModel[]
                    {
                        new TemporaryVariableViewModel("Dummy2"),
                        new WordValueViewModel(0),
                    })
            }, -1);

            // Memory
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.SystemBit,
                true,
                0x0001));
            // Every item receives a label, a flag choosing the memory or I/O target page, and a
            // key that SelectObjItem's switch uses to pick its index and module limits. The items
            // are added in the sequence written here.
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.SystemWord,
                true,
                0x0101));
            // %Mx
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.MemoryBit,
                true,
                0x0201));
            // %MWx
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.MemoryWord,
                true,
                0x0301));
            // %KWx
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.ConstantWord,
                true,
                0x0401));

            // %MDx
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.MemoryDWord,
                true,
                0x0701));

            // Input/Output
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
               Label.Library.InputBit,
                false,
                0x0100));
            // Items in this group pass false, so selecting them navigates to SelectIOAddressPage
            // with module and channel limits instead of a plain address range.
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.OutputBit,
                false,
                0x0200));
            // %IWxxx
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.InputWord,
                false,
                0x0300));
            // %QWxxx
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.OutputWord,
                false,
                0x0400));
            // Status-word items fall in the same switch case as the I/O word items, so they get
            // identical limits of 14 and 201.
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.InputStatusWord,
                false,
                0x0500));
            this._scrollPanel.AddScrollPanelObject(new SelectObjItem(
                Label.Library.OutputStatusWord,
                false,
                0x0600));

            // The panel is added as a page element only after all twelve items exist, so it is
            // registered with its full content.
            AddElement(this._scrollPanel);

            // Clearing the flag last means model saves resume only once the header, events and
            // panel are all in place.
            this._pageLoading = false;
        }


        #region DisplayPage Members

        /// <summary>
        /// The template already is a DisplayPage, so it returns itself and no conversion happens.
        /// </summary>
        public override DisplayPage ConvertToPage()
        {
            return this;
        }

        #endregion

        /// <summary>
        /// The contents of the page argument are not read; the result is always a fresh page with
        /// the default list.
        /// </summary>
        public static SelectObjectTypePage LoadFromPage(DisplayPage page)
        {
            // init template
            return new SelectObjectTypePage();
        }

        #region IDisposable Members

        public override void Dispose()
        {
            // The scroll panel is released first, then base.Dispose frees the page's own property
            // list.
            if (this._scrollPanel != null)
            {
                this._scrollPanel.Dispose();
            }

            // Free property list
            base.Dispose();
        }

        #endregion

        protected override void SaveElementsToModel()
        {
            // Skips saving during construction, when the panel and events are only partly built.
            if (this._pageLoading)
            {
                return;
            }
            // Without a screen model there is nothing to write to, so the save is skipped rather
            // than failing on the zone lookup below.
            if (this._screen is null)
            {
                return;
            }

            // Save page attribute
            base.SaveElementsToModel();

            // Set 1st zone as system type
            int firstZindx = this._screen.Screen.ScrollBars[0].AttachedZoneId;
            // The first scroll bar's AttachedZoneId is used directly as an index into Zones, so
            // the screen must have at least one scroll bar and that id must be a valid zone index.
            Zone firstZone = this._screen.Screen.Zones[firstZindx];
            // Runs after base.SaveElementsToModel so that this type attribute is set on the zone
            // the base save has just written.
            firstZone.Attributes.Type.TypeAttribute = AttributeTypeEnum.System;
        }

        /// <summary>
        /// One selectable row in the list. It holds a label, a numeric key, and a set of touch-up
        /// and Enter events that prepare temporary variables and open the address page matching its
        /// memory flag.
        /// </summary>
        protected class SelectObjItem : ScrollPanelObjectViewModel
        {
            /// <summary>
            /// The field initializer runs before the constructor body, so the CPU configuration is
            /// read from the current project each time an item is created.
            /// </summary>
            private readonly DeviceObject _cpu = SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu;

            #region Constructor
            /// <summary>
            /// The description becomes the visible label, isMemory chooses the target page and the
            /// names of the temporary variables to reset, and pk is both the stored key and the
            /// switch selector.
            /// </summary>
            public SelectObjItem(string description, bool isMemory, int pk) :
                base(DefaultComposition, DefaultHasKey)
            {
                // Max value for index and module
                WordValueViewModel maxIndex;
                // Left null by the memory cases and filled with int.MaxValue after the switch, so
                // only the I/O cases set a real second limit.
                WordValueViewModel maxModule = null;

                // Each memory key turns a CPU count into the highest valid index by subtracting
                // one. For example, if PlcNumberSysBits is 160, the limit is 159.
                switch (pk)
                {
                    // System Bit
                    case 0x0001:
                        maxIndex = new WordValueViewModel(_cpu.TechnicalConfiguration.PlcNumberSysBits - 1);
                        break;

                    // System Word
                    case 0x0101:
                        maxIndex = new WordValueViewModel(_cpu.TechnicalConfiguration.PlcNumberSysWords - 1);
                        break;

                    // Memory Bit
                    case 0x0201:
                        maxIndex = new WordValueViewModel(_cpu.TechnicalConfiguration.InternalBitsMax - 1);
                        break;

                    // Memory Word
                    case 0x0301:
                        maxIndex = new WordValueViewModel(_cpu.TechnicalConfiguration.MemoryWordsMax - 1);
                        break;

                    // Constant Word
                    case 0x0401:
                        maxIndex = new WordValueViewModel(_cpu.TechnicalConfiguration.MemoryConstantWordsMax - 1);
                        break;

                    // Memory Double Word
                    case 0x0701:
                        // A double word spans two memory words, so the limit is MemoryWordsMax -
                        // 2. For example, with MemoryWordsMax = 8000, the last double word starts
                        // at 7998 and ends at 7999.
                        maxIndex = new WordValueViewModel(_cpu.TechnicalConfiguration.MemoryWordsMax - 2);
                        break;

                    // Input/Output Bit
                    case 0x0100:
                    // Both I/O bit keys share a limit of 14 for maxIndex and 31 for maxModule,
                    // independent of the CPU configuration.
                    case 0x0200:
                        // Module max
                        maxIndex = new WordValueViewModel(14);
                        // Channel max
                        maxModule = new WordValueViewModel(31);
                        break;

                    // Input/Output Word and Status Word
                    case 0x0300:
                    // The word and status-word keys keep 14 for maxIndex but raise maxModule to
                    // 201.
                    case 0x0400:
                    case 0x0500:
                    case 0x0600:
                        // Module max
                        maxIndex = new WordValueViewModel(14);
                        // Channel max
                        maxModule = new WordValueViewModel(201);
                        break;

                    // An unrecognised key gets int.MaxValue as maxIndex, and later as maxModule
                    // too, so no limit is applied.
                    default:
                        maxIndex = new WordValueViewModel(int.MaxValue);
                        break;
                }

                // Gives the memory cases and the default case an unrestricted second argument, so
                // the navigation below always receives four parameters.
                if (null == maxModule)
                {
                    maxModule = new WordValueViewModel(int.MaxValue);
                }

                // add label
                this._firstElement.DataObject = new LabelTextViewModel(description);

                // add key
                this._key.DataObject = new WordValueViewModel(pk);

                // Action when touch
                // Touch up
                this._events.Add(new EventSelectorProperty(new List<EventType> { EventType.MouseTouchUp })
                {
                    // Navigation passes four parameters in fixed order: the address-type and
                    // format-type functions, then maxIndex and maxModule. The Enter event below
                    // reuses the same two limit objects.
                    Event = EventType.MouseTouchUp,
                    Action = new NavigationViewModel(
                       (isMemory ? SelectMemoryAddressPage.SetupAppPageName : SelectIOAddressPage.SetupAppPageName),
                       NavigationHistoryType.Current,
                       new DisplayDataObjectViewModel[]
                       {
                            new FunctionViewModel(FunctionType.SetAddressType),
                            new FunctionViewModel(FunctionType.SetFormatType),
                            maxIndex,
                            maxModule
                       })
                });

                // Press key
                this._events.Add(new EventSelectorProperty(new List<EventType> { EventType.KeyEnter })
                {
                    Event = EventType.KeyEnter,
                    Action = new NavigationViewModel(
                        (isMemory ? SelectMemoryAddressPage.SetupAppPageName : SelectIOAddressPage.SetupAppPageName),
                        NavigationHistoryType.Current,
                        new DisplayDataObjectViewModel[]
                        {
                            new FunctionViewModel(FunctionType.SetAddressType),
                            new FunctionViewModel(FunctionType.SetFormatType),
                            maxIndex,
                            maxModule
                        })
                });

                // Touch up (Value init to 0)
                this._events.Add(new EventSelectorProperty(new List<EventType> { EventType.MouseTouchUp })
                {
                    // Resets the first temporary variable on the target page to 0, named Address
                    // for memory items and Module for I/O items, on both touch-up and Enter.
                    Event = EventType.MouseTouchUp,
                    Action = new FunctionViewModel(FunctionType.StoreValueInTemporaryVariable,
                        new DisplayDataObjectViewModel[]
                        {
                            new TemporaryVariableViewModel((isMemory ? "Address" : "Module")),
                            new WordValueViewModel(0)
                        })
                });

                // Key enter (Value init to 0)
                this._events.Add(new EventSelectorProperty(new List<EventType> { EventType.KeyEnter })
                {
                    Event = EventType.KeyEnter,
                    Action = new FunctionViewModel(FunctionType.StoreValueInTemporaryVariable,
                        new DisplayDataObjectViewModel[]
                        {
                            new TemporaryVariableViewModel((isMemory ? "Address" : "Module")),
                            new WordValueViewModel(0)
                        })
                });

                // Touch up
                this._events.Add(new EventSelectorProperty(new List<EventType> { EventType.MouseTouchUp })
                {
                    // The second variable reset is IsHex for memory items and Channel for I/O
                    // items, so each path clears both of its own inputs.
                    Event = EventType.MouseTouchUp,
                    Action = new FunctionViewModel(FunctionType.StoreValueInTemporaryVariable,
                        new DisplayDataObjectViewModel[]
                        {
                            new TemporaryVariableViewModel((isMemory ? "IsHex" : "Channel")),
                            new WordValueViewModel(0)
                        })
                });

                // Key enter
                this._events.Add(new EventSelectorProperty(new List<EventType> { EventType.KeyEnter })
                {
                    Event = EventType.KeyEnter,
                    Action = new FunctionViewModel(FunctionType.StoreValueInTemporaryVariable,
                        new DisplayDataObjectViewModel[]
                        {
                            new TemporaryVariableViewModel((isMemory ? "IsHex" : "Channel")),
                            new WordValueViewModel(0)
                        })
                });

                // I/O items also clear IsHex, since their earlier resets used Module and Channel
                // instead.
                if (!isMemory)
                {
                    // Touch up
                    this._events.Add(new EventSelectorProperty(new List<EventType> { EventType.MouseTouchUp })
                    {
                        Event = EventType.MouseTouchUp,
                        Action = new FunctionViewModel(FunctionType.StoreValueInTemporaryVariable,
                            new DisplayDataObjectViewModel[]
                            {
                                new TemporaryVariableViewModel("IsHex"),
                                new WordValueViewModel(0)
                            })
                    });
                    
                    // Press key
                    this._events.Add(new EventSelectorProperty(new List<EventType> { EventType.KeyEnter })
                    {
                        Event = EventType.KeyEnter,
                        Action = new FunctionViewModel(FunctionType.StoreValueInTemporaryVariable,
                            new DisplayDataObjectViewModel[]
                            {
                                new TemporaryVariableViewModel("IsHex"),
                                new WordValueViewModel(0)
                            })
                    });
                }
            }
            #endregion

            #region ScrollPanelObject Members

            public override KP_Object SaveToModel()
            {
                // Builds the object with the base save, then changes only the second attribute's
                // type, so the result must have at least two attributes.
                KP_Object result = base.SaveToModel();

                result.Attributes[1].Type = KP_AttributeTypeEnum.Visibility;

                return result;
            }
            #endregion
        }
    }
}
