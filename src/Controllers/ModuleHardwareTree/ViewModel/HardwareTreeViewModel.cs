/*
 * Builds the hardware tree for the current project's controller and keeps it in step with the
 * model. UpdateFromModel rebuilds the whole tree from the PLC view model held by the hardware
 * error management service. The tree has a configuration-messages node and, when the CPU has I/O,
 * a PLC node holding I/O groups, expansions, cartridges, Ethernet and serial lines.
 * ReloadSerialLineTreeView and UpdateEthernetModbusNode refresh only the protocol and
 * scanned-device subtrees, comparing cached protocols and child names with the model. Event
 * handlers move subscriptions when controllers or serial configurations are replaced, then call
 * these refreshes. The public Select methods let other views push their selection into the tree.
 */
#region using

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree.HardwareTreeEntities;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Icons;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using SerialLine = JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using StringExtensions = JaldeMex.Automation.SoMachineBasic.Entities.StringExtensions;
#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree.ViewModel
{
    /// <summary>
    /// View model behind the hardware tree. Items is the bound root collection. The private node
    /// fields keep references into that tree so later partial refreshes and selections can reach a
    /// subtree without searching for it.
    /// </summary>
    public class HardwareTreeViewModel : ViewModelBase
    {
        private readonly ObservableCollection<HardwareTreeItemViewModel> _items;
        /// <summary>
        /// Only the current selection is subscribed to, through OnSelectedItemPropertyChanged; the
        /// SelectedItem setter moves that subscription.
        /// </summary>
        private HardwareTreeItemViewModel _selectedItem;
        /// <summary>
        /// Set to true while a scanned-device subtree is being rebuilt, and back to false once it
        /// is done.
        /// </summary>
        private bool _updating;
        private readonly IHardwareErrorManagementService _hardwareErrorManagementService;
        /// <summary>
        /// PLC node from the latest full build. Cartridge, Ethernet and serial-line nodes hang
        /// under it, and UpdateFromModel's early return leaves it holding the value from an earlier
        /// build.
        /// </summary>
        private HardwareTreeItemViewModel _plcNode;
        private HardwareTreeItemViewModel _serialLine1Node;
        private HardwareTreeItemViewModel _serialLine1IOSCannedNode;
        private HardwareTreeItemViewModel _serialLine2Node;
        private HardwareTreeItemViewModel _serialLine2IOSCannedNode;
        /// <summary>
        /// Holds either the serial-line node under a real cartridge or, for a shadow cartridge, the
        /// shadow cartridge node itself. Either way, the cartridge's protocol child is attached to
        /// it.
        /// </summary>
        private HardwareTreeItemViewModel _cartridge1SerialLineNode;
        private HardwareTreeItemViewModel _cartridge1SerialLineIOScannedNode;
        private HardwareTreeItemViewModel _cartridge2SerialLineNode;
        private HardwareTreeItemViewModel _cartridge2SerialLineIOScannedNode;
        /// <summary>
        /// Ethernet Modbus node. Its name and scanned-device children are set by
        /// UpdateEthernetModbusNode, not at construction.
        /// </summary>
        private HardwareTreeItemViewModel _modbusNode;
        /// <summary>
        /// Protocol last applied to each line's tree. ReloadSerialLineTreeView compares the model's
        /// protocol with these to decide whether a protocol child must be rebuilt. They change only
        /// inside the Set...NodeChild methods.
        /// </summary>
        private SerialLine.Protocol _serialLine1Protocol;
        private SerialLine.Protocol _serialLine2Protocol;
        private SerialLine.Protocol _cartridge1SerialLineProtocol;
        private SerialLine.Protocol _cartridge2SerialLineProtocol;

        /// <summary>
        /// Holds the configuration-messages node and, when the CPU exposes any digital or analog
        /// I/O, the PLC node after it.
        /// </summary>
        public ObservableCollection<HardwareTreeItemViewModel> Items
        {
            get { return _items; }
        }

        public HardwareTreeItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            // When the value really changes, the setter unhooks the old item and hooks the new
            // one. RenamingMode changes are then tracked only for what is selected. It also
            // notifies ContextMenuVisible, since that value depends on the selection.
            set
            {
                if (_selectedItem != value)
                {
                    if (_selectedItem != null)
                    {
                        _selectedItem.PropertyChanged -= OnSelectedItemPropertyChanged;
                    }

                    _selectedItem = value;
                    if (_selectedItem != null)
                    {
                        _selectedItem.PropertyChanged += OnSelectedItemPropertyChanged;
                    }

                    OnPropertyChanged("SelectedItem");
                    OnPropertyChanged("ContextMenuVisible");
                }
            }
        }

        public bool Updating
        {
            get { return _updating; }
            // Also notifies SelectedItem, so bindings read the selection again when a rebuild
            // starts or ends.
            set
            {
                if (_updating != value)
                {
                    _updating = value;
                    OnPropertyChanged("Updating");
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Read from the context singleton on each access, so it follows the project that is
        /// current at the time, including after a new project loads. There is no null check here;
        /// callers that may run without a project check the chain themselves, as
        /// ReloadSerialLineTreeView does.
        /// </summary>
        private PlcEntity PlcEntity
        {
            get { return SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc; }
        }

        /// <summary>
        /// Subscribes before the first build. InitializeHandlers attaches to the PLC's current
        /// controllers and serial configurations, then UpdateFromModel builds the tree once.
        /// </summary>
        public HardwareTreeViewModel()
        {
            _items = new ObservableCollection<HardwareTreeItemViewModel>();
            _hardwareErrorManagementService = ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>();
            // Replacing the CPU or either cartridge view model, or any change to the module list,
            // leads to a full rebuild through the handlers below.
            _hardwareErrorManagementService.PlcViewModel.PropertyChanged += OnPlcViewModelPropertyChanged;
            _hardwareErrorManagementService.PlcViewModel.ModuleDeviceViewModels.CollectionChanged += OnModuleDeviceViewModelsCollectionChanged;
            SoMachineBasicContext.Instance.CurrentProject.PropertyChanged += OnProjectPropertyChanged;
            // Before a new project loads, the serial-line scanner and Modbus singletons are
            // cleaned up. After it has loaded, the tree is rebuilt from the new model.
            SoMachineBasicContext.Instance.CurrentProject.NewProjectLoading += (s, e) =>
            {
                SerialLineProtocolIoScannerViewModelSingleton.Cleanup();
                ModbusViewModelSingleton.Cleanup();
            };
            SoMachineBasicContext.Instance.CurrentProject.NewProjectLoaded += (s, e) => UpdateFromModel();
            // Subscribes to the PLC entity of the project that is current at construction time.
            // Later controller and serial-configuration swaps on that PLC are tracked by
            // PlcOnPropertyChanged.
            SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.PropertyChanged += PlcOnPropertyChanged;
            InitializeHandlers();
            UpdateFromModel();
        }

        /// <summary>
        /// Full rebuild: clears Items, then recreates every node from the service's CPU, cartridge
        /// and module view models, refreshing the cached node fields and protocols on the way.
        /// IoScanner device children are not built inline; they are handed to
        /// AsyncHelper.ExecuteActionInMainThread after the protocol child exists.
        /// </summary>
        private void UpdateFromModel()
        {
            var catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            // Keeps whatever icon the existing configuration-messages node carries across
            // rebuilds. SoMa_green is used only when there is no such node yet, or it has no icon.
            var plcIcon = IconResources.SoMa_green;
            var confMessageItem = _items.FirstOrDefault(i => i.Type == ModuleHardwareTreeItemType.ConfMessage);

            if (confMessageItem != null && confMessageItem.Icon != null)
            {
                plcIcon = confMessageItem.Icon;
            }

            // Items are unsubscribed before the collection is cleared, so discarded nodes stop
            // reacting to model events.
            foreach (var i in _items)
            {
                i.UnsubscribeEvent();
            }
            _items.Clear();


            var cpuDeviceViewModel = _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel;
            var cartridge1DeviceViewModel = _hardwareErrorManagementService.PlcViewModel.Cartridge1DeviceViewModel;
            var cartridge2DeviceViewModel = _hardwareErrorManagementService.PlcViewModel.Cartridge2DeviceViewModel;

            // The configuration-messages node is always the first root item, even when the CPU has
            // no I/O.
            var confMessageItem2 = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.ConfMessage, cpuDeviceViewModel)
            {
                Name = CommonResources.LocalizationResources.TreeItemNameConfigurationMessages,
                Icon = plcIcon
            };
            Items.Add(confMessageItem2);

            // A CPU with zero analog inputs, analog outputs, digital inputs and digital outputs
            // (0+0+0+0 = 0) gets no PLC node. The tree then shows only the messages node, and the
            // cached node fields are left as they were.
            if (cpuDeviceViewModel.DeviceObject.AnalogInputs.Count + cpuDeviceViewModel.DeviceObject.AnalogOutputs.Count +
                cpuDeviceViewModel.DeviceObject.DigitalInputs.Count + cpuDeviceViewModel.DeviceObject.DigitalOutputs.Count == 0)
            {
                return;
            }

            // The ?? only covers a null name. An empty name is kept as is, unlike the cartridges,
            // which also fall back on an empty name.
            _plcNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.Cpu, cpuDeviceViewModel)
            {
                Name = cpuDeviceViewModel.DeviceObject.Name ?? CommonResources.LocalizationResources.TreeItemNamePlc,
                NonEditableName = StringExtensions.InsideParenthesis(cpuDeviceViewModel.DeviceObject.Reference),
                Icon = IconResources.SoMa_device
            };
            AddIosToNode(_plcNode, cpuDeviceViewModel);

            // With no CPU reference, the count stays 0 and no expansions node is added. The
            // catalog is consulted only when a reference exists.
            int ioBusNumberOfExtensions = 0;
            if (cpuDeviceViewModel.DeviceObject.Reference != null)
            {
                var cpuCatalogItem = catalogService.GetCatalogueItem(cpuDeviceViewModel.DeviceObject.Reference);
                ioBusNumberOfExtensions = CatalogHelper.GetNumberOfSupportedExtensions(cpuCatalogItem);
            }

            if (ioBusNumberOfExtensions > 0)
            {
                // Port 0 makes AddIoBusWithExtensions use the PlcIoBus node type for the CPU's own
                // expansion bus.
                AddIoBusWithExtensions(0, _plcNode, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, _hardwareErrorManagementService.PlcViewModel.ModuleDeviceViewModels);
            }

            if (cartridge1DeviceViewModel != null)
            {
                // A real cartridge gets its own node with its I/O groups. A shadow cartridge gets
                // a single placeholder node with a fixed template name and the shadow label.
                if (cartridge1DeviceViewModel.DeviceType != DeviceType.ShadowCartridge)
                {
                    var cartridge1TreeItem = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.Cartridge1, _hardwareErrorManagementService.PlcViewModel.Cartridge1DeviceViewModel, _plcNode);
                    // When the device has no name, the node gets the numbered cartridge template,
                    // and DefaultName records that text. When the device is named, DefaultName is
                    // not set here.
                    if (string.IsNullOrEmpty(cartridge1DeviceViewModel.DeviceObject.Name))
                    {
                        cartridge1TreeItem.Name = String.Format(CommonResources.LocalizationResources.TreeItemNameCartridgeTemplate, 1);
                        cartridge1TreeItem.DefaultName = cartridge1TreeItem.Name;
                    }
                    else
                        cartridge1TreeItem.Name = cartridge1DeviceViewModel.DeviceObject.Name;

                    cartridge1TreeItem.NonEditableName = StringExtensions.InsideParenthesis(cartridge1DeviceViewModel.DeviceObject.Reference);
                    AddIosToNode(cartridge1TreeItem, _hardwareErrorManagementService.PlcViewModel.Cartridge1DeviceViewModel);
                    var cartridge1 = cartridge1DeviceViewModel.DeviceObject as CartridgeObject;
                    if (cartridge1 != null)
                    {
                        // A cartridge carrying an additional serial line gets a child serial-line
                        // node. It is labelled and numbered as port 2, the same number the CPU's
                        // own second line uses.
                        if (cartridge1.AdditionalSerialLineConfiguration != null)
                        {
                            _cartridge1SerialLineNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.SerialLine, _hardwareErrorManagementService.PlcViewModel.Cartridge1DeviceViewModel, cartridge1TreeItem)
                            {
                                Name = String.Format(CommonResources.LocalizationResources.TreeItemNameSerialLine, 2),
                                Icon = IconResources.SoMa_serial,
                                PortNumber = 2
                            };
                            cartridge1TreeItem.Children.Add(_cartridge1SerialLineNode);
                        }
                    }
                    _plcNode.Children.Add(cartridge1TreeItem);
                }
                else
                {
                    // For a shadow cartridge, the placeholder node itself goes into
                    // _cartridge1SerialLineNode. A protocol child built from the PLC entity's
                    // Cartridge1 configuration is then attached under this placeholder.
                    _cartridge1SerialLineNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.ShadowCartridge1, _hardwareErrorManagementService.PlcViewModel.Cartridge1DeviceViewModel, _plcNode)
                    {   Name = String.Format(CommonResources.LocalizationResources.TreeItemNameCartridgeTemplate, 1),
                        DefaultName = String.Format(CommonResources.LocalizationResources.TreeItemNameCartridgeTemplate, 1),
                        NonEditableName = StringExtensions.InsideParenthesis(CommonResources.LocalizationResources.ShadowCartridgeName),
                        Icon = IconResources.SoMa_device
                    };
                    _plcNode.Children.Add(_cartridge1SerialLineNode);
                }
                // The protocol child must exist first. The IoScanner device rebuild adds its nodes
                // under the node returned here, so it is queued only after that node is created.
                SetCartridge1SerialLineNodeChild();
                if (_cartridge1SerialLineProtocol == SerialLine.Protocol.IoScanner)
                {
                    AsyncHelper.ExecuteActionInMainThread(SetCartdrige1IOScannerChildDevices);
                }
            }

            if (cartridge2DeviceViewModel != null)
            {
                if (cartridge2DeviceViewModel.DeviceType != DeviceType.ShadowCartridge)
                {
                    var cartridge2TreeItem = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.Cartridge2, _hardwareErrorManagementService.PlcViewModel.Cartridge2DeviceViewModel, _plcNode);
                    if (string.IsNullOrEmpty(cartridge2DeviceViewModel.DeviceObject.Name))
                    {
                        cartridge2TreeItem.Name = String.Format(CommonResources.LocalizationResources.TreeItemNameCartridgeTemplate, 2);
                        cartridge2TreeItem.DefaultName = cartridge2TreeItem.Name;
                    }
                    else
                        cartridge2TreeItem.Name = cartridge2DeviceViewModel.DeviceObject.Name;

                    cartridge2TreeItem.NonEditableName = StringExtensions.InsideParenthesis(cartridge2DeviceViewModel.DeviceObject.Reference);
                    AddIosToNode(cartridge2TreeItem, _hardwareErrorManagementService.PlcViewModel.Cartridge2DeviceViewModel);
                    var cartridge2 = cartridge2DeviceViewModel.DeviceObject as CartridgeObject;
                    if (cartridge2 != null)
                    {
                        if (cartridge2.AdditionalSerialLineConfiguration != null)
                        {
                            _cartridge2SerialLineNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.SerialLine, _hardwareErrorManagementService.PlcViewModel.Cartridge2DeviceViewModel, cartridge2TreeItem)
                            {
                                Name = String.Format(CommonResources.LocalizationResources.TreeItemNameSerialLine, 2),
                                Icon = IconResources.SoMa_serial,
                                PortNumber = 2
                            };
                            cartridge2TreeItem.Children.Add(_cartridge2SerialLineNode);
                        }
                    }
                    _plcNode.Children.Add(cartridge2TreeItem);
                }
                else
                {
                    _cartridge2SerialLineNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.ShadowCartridge2, _hardwareErrorManagementService.PlcViewModel.Cartridge2DeviceViewModel, _plcNode)
                    {   Name = String.Format(CommonResources.LocalizationResources.TreeItemNameCartridgeTemplate, 2),
                        DefaultName = String.Format(CommonResources.LocalizationResources.TreeItemNameCartridgeTemplate, 2),
                        NonEditableName = StringExtensions.InsideParenthesis(CommonResources.LocalizationResources.ShadowCartridgeName),
                        Icon = IconResources.SoMa_device
                    };
                    _plcNode.Children.Add(_cartridge2SerialLineNode);
                }
                // Same sequence as cartridge 1: create the protocol child, then queue the device
                // rebuild if the cached protocol is IoScanner.
                SetCartridge2SerialLineNodeChild();
                if (_cartridge2SerialLineProtocol == SerialLine.Protocol.IoScanner)
                {
                    AsyncHelper.ExecuteActionInMainThread(SetCartdrige2IOScannerChildDevices);
                }
            }

            // cpu stays null when the device object is not a CpuDeviceObject. In that case, the
            // interface-name suffix and the second serial line are skipped.
            var cpu = cpuDeviceViewModel.DeviceObject as CpuDeviceObject;
            var catalogItem = catalogService.GetCatalogueItem(cpuDeviceViewModel.DeviceObject.Reference);
            var cpuHasEthernet = CatalogHelper.HasEthernet(catalogItem);
            // Whether Ethernet nodes appear is decided by the catalog entry for the CPU reference,
            // not by a flag on the device object.
            if (cpuHasEthernet)
            {
                var ethernetItem = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.Ethernet, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, _plcNode)
                {
                    Name = CommonResources.LocalizationResources.TreeItemNameEthernet,
                    Icon = IconResources.SoMa_ethernet
                };
                // With an interface name such as ETH1, the node reads as the localized Ethernet
                // label followed by " (ETH1)". An empty or null name leaves the label unchanged.
                if (cpu != null && !String.IsNullOrEmpty(cpu.EthernetConfiguration.InterfaceName))
                {
                    ethernetItem.Name += String.Format(" ({0})", cpu.EthernetConfiguration.InterfaceName);
                }
                _plcNode.Children.Add(ethernetItem);

                // The Modbus node is created without a name. UpdateEthernetModbusNode sets its
                // name and scanned devices before the node is attached under the Ethernet node.
                _modbusNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.Modbus, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, ethernetItem)
                {
                    Icon = IconResources.SoMa_ethernet
                };
                UpdateEthernetModbusNode();
                ethernetItem.Children.Add(_modbusNode);

                // The EthernetIp child is left out for CPUs that CatalogHelper.IsXintuCpu reports
                // for the reference.
                if (!CatalogHelper.IsXintuCpu(cpuDeviceViewModel.DeviceObject.Reference))
                {
                    var ethernetIPItem = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.EthernetIp, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, ethernetItem)
                    {
                        Name = CommonResources.LocalizationResources.TreeItemNameEthernetIp,
                        Icon = IconResources.SoMa_ethernet
                    };
                    ethernetItem.Children.Add(ethernetIPItem);
                }
            }

            _serialLine1Node = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.SerialLine, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, _plcNode)
            {
                Name = String.Format(CommonResources.LocalizationResources.TreeItemNameSerialLine, 1),
                Icon = IconResources.SoMa_serial,
                PortNumber = 1
            };
            _plcNode.Children.Add(_serialLine1Node);

            SetSerialLine1NodeChild();
            if (_serialLine1Protocol == SerialLine.Protocol.IoScanner)
            {
                AsyncHelper.ExecuteActionInMainThread(SetSerialLine1IOScannerChildDevices);
            }

            // A second serial line appears only for a CpuDeviceObject that has an additional
            // serial-line configuration. Otherwise _serialLine2Node is not reassigned by this
            // build.
            if (cpu != null)
            {
                if (cpu.AdditionalSerialLineConfiguration != null)
                {
                    _serialLine2Node = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.SerialLine, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, _plcNode)
                    {
                        Name = String.Format(CommonResources.LocalizationResources.TreeItemNameSerialLine, 2),
                        Icon = IconResources.SoMa_serial,
                        PortNumber = 2
                    };
                    _plcNode.Children.Add(_serialLine2Node);

                    SetSerialLine2NodeChild();
                    if (_serialLine2Protocol == SerialLine.Protocol.IoScanner)
                    {
                        AsyncHelper.ExecuteActionInMainThread(SetSerialLine2IOScannerChildDevices);
                    }
                }
            }

            // The PLC node joins Items only after its synchronous subtree is complete. IoScanner
            // device children queued above may be added to it afterwards.
            Items.Add(_plcNode);
        }

        /// <summary>
        /// Initial wiring for the PLC's current CPU, cartridges and main serial configuration. All
        /// serial configurations share SerialLineConfigurationOnPropertyChanged, so a protocol
        /// change on any of them refreshes every line. Controllers or configurations replaced later
        /// are rewired by PlcOnPropertyChanged and ControllerBaseObjectOnPropertyChanged.
        /// </summary>
        private void InitializeHandlers()
        {
            if (PlcEntity != null)
            {
                if (PlcEntity.Cpu != null)
                {
                    PlcEntity.Cpu.PropertyChanged += ControllerBaseObjectOnPropertyChanged;
                    if (PlcEntity.Cpu.AdditionalSerialLineConfiguration != null)
                    {
                        PlcEntity.Cpu.AdditionalSerialLineConfiguration.PropertyChanged += SerialLineConfigurationOnPropertyChanged;
                    }
                }
                if (PlcEntity.Cartridge1 != null)
                {
                    PlcEntity.Cartridge1.PropertyChanged += ControllerBaseObjectOnPropertyChanged;
                    if (PlcEntity.Cartridge1.AdditionalSerialLineConfiguration != null)
                    {
                        PlcEntity.Cartridge1.AdditionalSerialLineConfiguration.PropertyChanged += SerialLineConfigurationOnPropertyChanged;
                    }
                }
                if (PlcEntity.Cartridge2 != null)
                {
                    PlcEntity.Cartridge2.PropertyChanged += ControllerBaseObjectOnPropertyChanged;
                    if (PlcEntity.Cartridge2.AdditionalSerialLineConfiguration != null)
                    {
                        PlcEntity.Cartridge2.AdditionalSerialLineConfiguration.PropertyChanged += SerialLineConfigurationOnPropertyChanged;
                    }
                }
                if (PlcEntity.SerialLineConfiguration != null)
                {
                    PlcEntity.SerialLineConfiguration.PropertyChanged += SerialLineConfigurationOnPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Adds one group node per non-empty I/O kind, in a fixed order: digital inputs, digital
        /// outputs, analog inputs, analog outputs, high-speed counters, pulse train outputs. entity
        /// and portNumber are passed to every group node so groups under a scanned device know
        /// their device and line. Both default to null and 0, the values used for the CPU and
        /// cartridges.
        /// </summary>
        private static void AddIosToNode(HardwareTreeItemViewModel parent, HardwareDeviceViewModel<DeviceObject> hardwareDeviceViewModel, SerialLineIoScannerDeviceEntity entity = null, int portNumber = 0)
        {
            if (hardwareDeviceViewModel.DeviceObject.DigitalInputs.Count > 0)
            {
                var digitalInputNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.DigitalInput, hardwareDeviceViewModel, parent, entity)
                {
                    Name = CommonResources.LocalizationResources.TreeItemNameDigitalInputs,
                    Icon = IconResources.SoMa_digital_in,
                    PortNumber = portNumber
                };
                parent.Children.Add(digitalInputNode);
            }
            if (hardwareDeviceViewModel.DeviceObject.DigitalOutputs.Count > 0)
            {
                var digitalOutputNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.DigitalOutput, hardwareDeviceViewModel, parent, entity)
                {
                    Name = CommonResources.LocalizationResources.TreeItemNameDigitalOutputs,
                    Icon = IconResources.SoMa_digital_out,
                    PortNumber = portNumber
                };
                parent.Children.Add(digitalOutputNode);
            }
            if (hardwareDeviceViewModel.DeviceObject.AnalogInputs.Count > 0)
            {
                // Reference checks come before the device-type check. A cartridge whose reference
                // matches IsTm3Ti8T therefore gets TM3TI8TAnalogInput rather than
                // CartridgeAnalogInput. Only devices matching none of the three checks keep the
                // plain AnalogInput type.
                ModuleHardwareTreeItemType type = ModuleHardwareTreeItemType.AnalogInput;
                if (CatalogHelper.IsTm2Ari8Ht(hardwareDeviceViewModel.DeviceObject.Reference))
                {
                    type = ModuleHardwareTreeItemType.TM2ARI8HTAnalogInput;
                }
                else if (CatalogHelper.IsTm3Ti8T(hardwareDeviceViewModel.DeviceObject.Reference))
                {
                    type = ModuleHardwareTreeItemType.TM3TI8TAnalogInput;
                }
                else if (hardwareDeviceViewModel.DeviceType == DeviceType.Cartridge)
                {
                    type = ModuleHardwareTreeItemType.CartridgeAnalogInput;
                }

                var analogInputNode = new HardwareTreeItemViewModel(type, hardwareDeviceViewModel, parent, entity)
                {
                    Name = CommonResources.LocalizationResources.TreeItemNameAnalogInputs,
                    Icon = IconResources.SoMa_analog_in,
                    PortNumber = portNumber
                };
                parent.Children.Add(analogInputNode);
            }
            if (hardwareDeviceViewModel.DeviceObject.AnalogOutputs.Count > 0)
            {
                var analogOutputNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.AnalogOutput, hardwareDeviceViewModel, parent, entity)
                {
                    Name = CommonResources.LocalizationResources.TreeItemNameAnalogOutputs,
                    Icon = IconResources.SoMa_analog_out,
                    PortNumber = portNumber
                };
                parent.Children.Add(analogOutputNode);
            }
            if (hardwareDeviceViewModel.DeviceObject.HighSpeedCounters.Count > 0)
            {
                var hsCounterNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.HighSpeedCounter, hardwareDeviceViewModel, parent, entity)
                {
                    Name = CommonResources.LocalizationResources.TreeItemNameHighSpeedCounters,
                    Icon = IconResources.SoMa_fast_counter,
                    PortNumber = portNumber
                };
                parent.Children.Add(hsCounterNode);
            }
            if (hardwareDeviceViewModel.DeviceObject.PulseTrainOutputs.Count > 0)
            {
                var ptoNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.PulseTrainOutput, hardwareDeviceViewModel, parent, entity)
                {
                    Name = CommonResources.LocalizationResources.TreeItemNamePulseTrainOutputs,
                    Icon = IconResources.SoMa_pulse_gen,
                    PortNumber = portNumber
                };
                parent.Children.Add(ptoNode);
            }
        }

        private void SetSerialLine1NodeChild()
        {
            _serialLine1Protocol = PlcEntity.SerialLineConfiguration.Protocol;
            _serialLine1IOSCannedNode = AddProtocolChildToSerialLine(_serialLine1Node, _serialLine1Protocol, 1);
        }

        /// <summary>
        /// Does nothing when the last full build created no second serial-line node. In that case,
        /// the cached protocol and the IoScanner node are also left unchanged.
        /// </summary>
        private void SetSerialLine2NodeChild()
        {
            if (_serialLine2Node != null)
            {
                _serialLine2Protocol = PlcEntity.Cpu.AdditionalSerialLineConfiguration.Protocol;
                _serialLine2IOSCannedNode = AddProtocolChildToSerialLine(_serialLine2Node, _serialLine2Protocol, 2);
            }
        }

        /// <summary>
        /// Runs only when the PLC entity's Cartridge1 has an additional serial configuration.
        /// Otherwise the cached protocol and node are kept, so ReloadSerialLineTreeView's
        /// comparison uses the last applied value.
        /// </summary>
        private void SetCartridge1SerialLineNodeChild()
        {
            if (PlcEntity.Cartridge1 != null && PlcEntity.Cartridge1.AdditionalSerialLineConfiguration != null)
            {

                _cartridge1SerialLineProtocol = PlcEntity.Cartridge1.AdditionalSerialLineConfiguration.Protocol;
                _cartridge1SerialLineIOScannedNode = AddProtocolChildToSerialLine(_cartridge1SerialLineNode, _cartridge1SerialLineProtocol, 2);
            }
        }

        private void SetCartridge2SerialLineNodeChild()
        {
            if (PlcEntity.Cartridge2 != null && PlcEntity.Cartridge2.AdditionalSerialLineConfiguration != null)
            {

                _cartridge2SerialLineProtocol = PlcEntity.Cartridge2.AdditionalSerialLineConfiguration.Protocol;
                _cartridge2SerialLineIOScannedNode = AddProtocolChildToSerialLine(_cartridge2SerialLineNode, _cartridge2SerialLineProtocol, 2);
            }
        }

        private void SetSerialLine1IOScannerChildDevices()
        {
            _hardwareErrorManagementService.PlcViewModel.SerialLineDevicesViewModel.Clear();

            AddIOScannerNodesToProtocol(_serialLine1IOSCannedNode, PlcEntity.SerialLineConfiguration.IoScannerEntity.Devices, _hardwareErrorManagementService.PlcViewModel.SerialLineDevicesViewModel, 1);
        }
        /// <summary>
        /// The list is cleared before the null check. When the CPU has no additional configuration,
        /// it therefore ends up empty and no nodes are touched.
        /// </summary>
        private void SetSerialLine2IOScannerChildDevices()
        {
            _hardwareErrorManagementService.PlcViewModel.AdditionalSerialLineDevicesViewModel.Clear();
            if (PlcEntity.Cpu.AdditionalSerialLineConfiguration == null)
            {
                return;
            }

            AddIOScannerNodesToProtocol(_serialLine2IOSCannedNode, PlcEntity.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.Devices, _hardwareErrorManagementService.PlcViewModel.AdditionalSerialLineDevicesViewModel, 2);
        }

        /// <summary>
        /// Same as the serial-line versions, but for cartridge 1's additional line, which always
        /// passes line number 2.
        /// </summary>
        private void SetCartdrige1IOScannerChildDevices()
        {
            _hardwareErrorManagementService.PlcViewModel.Cartdrige1IOScannerChildDevices.Clear();
            if (PlcEntity.Cartridge1.AdditionalSerialLineConfiguration == null)
            {
                return;
            }

            AddIOScannerNodesToProtocol(_cartridge1SerialLineIOScannedNode, PlcEntity.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity.Devices, _hardwareErrorManagementService.PlcViewModel.Cartdrige1IOScannerChildDevices, 2);
        }

        /// <summary>
        /// Cartridge 2 counterpart. The service list is cleared even when the cartridge has no
        /// additional configuration.
        /// </summary>
        private void SetCartdrige2IOScannerChildDevices()
        {
            _hardwareErrorManagementService.PlcViewModel.Cartdrige2IOScannerChildDevices.Clear();
            if (PlcEntity.Cartridge2.AdditionalSerialLineConfiguration == null)
            {
                return;
            }

            AddIOScannerNodesToProtocol(_cartridge2SerialLineIOScannedNode, PlcEntity.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity.Devices, _hardwareErrorManagementService.PlcViewModel.Cartdrige2IOScannerChildDevices, 2);
        }

        /// <summary>
        /// Replaces the scanner node's children with one node per device, in list order, so child i
        /// stands for device i. SelectElement and IOScannedNodesHaveChanged both depend on that
        /// index match.
        /// </summary>
        private void AddIOScannerNodesToProtocol(HardwareTreeItemViewModel serialLineIoScannerNode, ObservableCollection<SerialLineIoScannerDeviceEntity> devices, ObservableCollection<IoScannerDeviceViewModel> devicesViewModel, int serialLineNumber)
        {
            serialLineIoScannerNode.Children.Clear();

            // Updating is set to true for the whole loop and back to false at the end. Each device
            // adds both a tree node and an IoScannerDeviceViewModel to devicesViewModel.
            Updating = true;
            foreach (var device in devices)
            {
                // IOModule devices get the IOModule node type. Every other device type gets the
                // generic scanner-device type. Each node takes its PortNumber from the scanner
                // node, which is 1 or 2.
                var deviceItem = new HardwareTreeItemViewModel((device.DeviceGeneralType == IoScannerDeviceType.IOModule) ? ModuleHardwareTreeItemType.SerialLineIoScannerIOModule : ModuleHardwareTreeItemType.SerialLineIoScannerDevice,
                    _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, serialLineIoScannerNode, device)
                {
                    Name = device.Name,
                    NonEditableName = StringExtensions.InsideParenthesis(device.DeviceTypeName),
                    Icon = IconResources.SoMa_device,
                    PortNumber = serialLineIoScannerNode.PortNumber
                };
                serialLineIoScannerNode.Children.Add(deviceItem);
                var model = new IoScannerDeviceViewModel(device, device.DeviceId, serialLineNumber, PlcEntity.Cpu.TechnicalConfiguration);
                devicesViewModel.Add(model);
                if (device.DeviceGeneralType == IoScannerDeviceType.IOModule)
                {
                    // Only IOModule devices get an expansions subtree, built from the module view
                    // models of their new IoScannerDeviceViewModel. Port numbers 1 and 2 fall to
                    // the default ModuleIoBus type in AddIoBusWithExtensions.
                    AddIoBusWithExtensions(serialLineIoScannerNode.PortNumber, deviceItem, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, model.ModuleDeviceViewModels, model.SerialLineIoScannerDeviceEntity);
                }
            }
            Updating = false;
        }

        /// <summary>
        /// Clears the serial-line node and adds at most one protocol child: Modbus, Ascii, Display
        /// or IoScanner. A protocol value outside these four leaves the line empty.
        /// </summary>
        private HardwareTreeItemViewModel AddProtocolChildToSerialLine(HardwareTreeItemViewModel serialLineNode, SerialLine.Protocol protocol, int portNumber)
        {
            HardwareTreeItemViewModel child = null;
            serialLineNode.Children.Clear();

            switch (protocol)
            {
                case SerialLine.Protocol.Modbus:
                    {
                        var serialLineProtocolModbus = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.SerialLineProtocolModbus, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, _plcNode)
                        {
                            Name = CommonResources.LocalizationResources.TreeItemNameSerialLineModbus,
                            Icon = IconResources.SoMa_serial,
                            PortNumber = portNumber
                        };

                        serialLineNode.Children.Add(serialLineProtocolModbus);
                        break;
                    }
                case SerialLine.Protocol.Ascii:
                    {
                        var serialLineProtocolAscii = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.SerialLineProtocolAscii, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, _plcNode)
                        {
                            Name = CommonResources.LocalizationResources.TreeItemNameSerialLineAscii,
                            Icon = IconResources.SoMa_serial,
                            PortNumber = portNumber
                        };

                        serialLineNode.Children.Add(serialLineProtocolAscii);
                        break;
                    }
                case SerialLine.Protocol.Display:
                    {
                        var serialLineProtocolDisplay = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.SerialLineProtocolDisplay, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, _plcNode)
                        {
                            Name = CommonResources.LocalizationResources.TreeItemNameSerialLineDisplay,
                            Icon = IconResources.SoMa_serial,
                            PortNumber = portNumber
                        };

                        serialLineNode.Children.Add(serialLineProtocolDisplay);
                        break;
                    }
                case SerialLine.Protocol.IoScanner:
                    {
                        child = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.SerialLineProtocolIoScanner, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, _plcNode)
                        {
                            Name = CommonResources.LocalizationResources.TreeItemNameSerialLineIoScanner,
                            Icon = IconResources.SoMa_serial,
                            PortNumber = portNumber
                        };

                        serialLineNode.Children.Add(child);
                        break;
                    }
            }
            // Only the IoScanner case assigns child. Every other protocol returns null, which the
            // Set...NodeChild callers store as the line's scanner node.
            return child;
        }

        /// <summary>
        /// Adds one BusCoupler node under parentNode, carrying the given port number and scanner
        /// device.
        /// </summary>
        private static void AddBusCoupler(int portNumber, HardwareTreeItemViewModel parentNode, HardwareDeviceViewModel<DeviceObject> parentViewModel, ObservableCollection<ModuleDeviceViewModel> moduleDeviceViewModels, SerialLineIoScannerDeviceEntity selectedModbusScannerDevice = null)
        {
            var ioBusNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.BusCoupler,
                parentViewModel, parentNode, selectedModbusScannerDevice)
            {
                Name = "Test",
                Icon = IconResources.SoMa_io_bus,
                PortNumber = portNumber
            };
            parentNode.Children.Add(ioBusNode);
        }

        /// <summary>
        /// Builds an expansions node for a CPU or scanned IOModule and fills it with extension
        /// nodes. The bus node is added to parentNode even when no module qualifies. Module view
        /// models whose type is neither Module nor ShadowModule are skipped.
        /// </summary>
        private static void AddIoBusWithExtensions(int portNumber, HardwareTreeItemViewModel parentNode, HardwareDeviceViewModel<DeviceObject> parentViewModel, ObservableCollection<ModuleDeviceViewModel> moduleDeviceViewModels, SerialLineIoScannerDeviceEntity selectedModbusScannerDevice = null)
        {
            ModuleHardwareTreeItemType type = ModuleHardwareTreeItemType.ModuleIoBus;
            switch (portNumber)
            {
                case 0:
                    type = ModuleHardwareTreeItemType.PlcIoBus;
                    break;
                case 3:
                    type = ModuleHardwareTreeItemType.ModbusSerialLineIoScannerIoBus;
                    break;
            }
            var ioBusNode = new HardwareTreeItemViewModel(type, parentViewModel, parentNode, selectedModbusScannerDevice)
            {
                Name = CommonResources.LocalizationResources.TreeItemNameExpansions,
                Icon = IconResources.SoMa_io_bus,
                PortNumber = portNumber
            };
            // Numbering starts at 1 and advances for each non-expander module, each named module
            // and each shadow module. Example: an unnamed module, an unnamed expander, a module
            // named Pump and a shadow module give template 1, the expander template, Pump with
            // DefaultName template 2, and shadow template 3.
            var extensionCount = 1;
            foreach (var moduleDeviceViewModel in moduleDeviceViewModels)
            {
                if (moduleDeviceViewModel.DeviceType == DeviceType.Module)
                {
                    var extensionNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.Extension, moduleDeviceViewModel, ioBusNode, selectedModbusScannerDevice)
                    {
                        NonEditableName = StringExtensions.InsideParenthesis(moduleDeviceViewModel.DeviceObject.Reference),
                        Icon = IconResources.SoMa_device,
                        PortNumber = portNumber
                    };


                    if (string.IsNullOrEmpty(moduleDeviceViewModel.DeviceObject.Name))
                    {
                        // An unnamed expander takes the expander template, consumes no number and
                        // has its reference label cleared to "".
                        if (moduleDeviceViewModel.DeviceObject.IsExpander)
                        {
                            extensionNode.Name = CommonResources.LocalizationResources.TreeItemNameExpanderTemplate;
                            extensionNode.NonEditableName = "";
                        }
                        else
                        {
                            extensionNode.Name = String.Format(CommonResources.LocalizationResources.TreeItemNameExtensionTemplate, extensionCount);
                            extensionCount++;
                        }
                        extensionNode.DefaultName = extensionNode.Name;
                    }
                    else
                    {
                        extensionNode.Name = moduleDeviceViewModel.DeviceObject.Name;
                        // The user's name is not the default: clearing it gives back the name
                        // the module gets when it has none.
                        extensionNode.DefaultName = moduleDeviceViewModel.DeviceObject.IsExpander ? CommonResources.LocalizationResources.TreeItemNameExpanderTemplate : String.Format(CommonResources.LocalizationResources.TreeItemNameExtensionTemplate, extensionCount);
                        extensionCount++;
                    }

                    AddIosToNode(extensionNode, moduleDeviceViewModel, selectedModbusScannerDevice, portNumber);
                    ioBusNode.Children.Add(extensionNode);
                }
                else if (moduleDeviceViewModel.DeviceType == DeviceType.ShadowModule)
                {
                    // Shadow modules always use the numbered template for both Name and
                    // DefaultName. They get the shadow label and no I/O groups.
                    var extensionNode = new HardwareTreeItemViewModel(ModuleHardwareTreeItemType.ShadowExtension, moduleDeviceViewModel, ioBusNode, selectedModbusScannerDevice)
                    {   Name = String.Format(CommonResources.LocalizationResources.TreeItemNameExtensionTemplate, extensionCount),
                        DefaultName = String.Format(CommonResources.LocalizationResources.TreeItemNameExtensionTemplate, extensionCount),
                        NonEditableName = StringExtensions.InsideParenthesis(CommonResources.LocalizationResources.ShadowModuleName),
                        Icon = IconResources.SoMa_device,
                        PortNumber = portNumber
                    };
                    extensionCount++;
                    ioBusNode.Children.Add(extensionNode);
                }
            }
            parentNode.Children.Add(ioBusNode);
        }

        /// <summary>
        /// Marks the given node selected when any of its direct children is selected, stopping at
        /// the first match. It does nothing for a null node or when no child is selected. It never
        /// clears a selection.
        /// </summary>
        public void SelectRoot(HardwareTreeItemViewModel viewModel)
        {
            if (viewModel != null)
            {
                foreach (var child in viewModel.Children)
                {
                    if (child.IsSelected)
                    {
                        viewModel.IsSelected = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each of these passes the cached IoScanner or Modbus node. When a line is not using
        /// IoScanner, that node is null and the call does nothing.
        /// </summary>
        public void SelectRootSerialLine()
        {
            SelectRoot(_serialLine1IOSCannedNode);
        }

        public void SelectAdditionalSerialLine()
        {
            SelectRoot(_serialLine2IOSCannedNode);
        }

        public void SelectModbus()
        {
            SelectRoot(_modbusNode);
        }

        public void SelectCartdrige1()
        {
            SelectRoot(_cartridge1SerialLineIOScannedNode);
        }

        public void SelectCartdrige2()
        {
            SelectRoot(_cartridge2SerialLineIOScannedNode);
        }

        /// <summary>
        /// These wrappers pair each cached node with the model device list it was built from. The
        /// Modbus wrapper uses the TCP slave's device list. Each one reads through PlcEntity, so
        /// the matching configuration must exist.
        /// </summary>
        public void SelectElementSerialLine(SerialLineIoScannerDeviceEntity selectedElement)
        {
            SelectElement(selectedElement, _serialLine1IOSCannedNode, PlcEntity.SerialLineConfiguration.IoScannerEntity.Devices);
        }

        public void SelectElementAdditionalSerialLine(SerialLineIoScannerDeviceEntity selectedElement)
        {
            SelectElement(selectedElement, _serialLine2IOSCannedNode, PlcEntity.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.Devices);
        }

        public void SelectElementModbus(SerialLineIoScannerDeviceEntity selectedElement)
        {
            SelectElement(selectedElement, _modbusNode, PlcEntity.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices);
        }

        public void SelectElementCartdrige1(SerialLineIoScannerDeviceEntity selectedElement)
        {
            SelectElement(selectedElement, _cartridge1SerialLineIOScannedNode, PlcEntity.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity.Devices);
        }

        public void SelectElementCartdrige2(SerialLineIoScannerDeviceEntity selectedElement)
        {
            SelectElement(selectedElement, _cartridge2SerialLineIOScannedNode, PlcEntity.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity.Devices);
        }

        /// <summary>
        /// Finds the first device whose name equals the selected one and selects the child at the
        /// same index. Duplicate names always resolve to the first one. If nothing matches, or
        /// selectedElement is null, the container node is selected instead. Example: devices A, B,
        /// C with B selected selects child 1.
        /// </summary>
        public void SelectElement(SerialLineIoScannerDeviceEntity selectedElement, HardwareTreeItemViewModel viewModel, ObservableCollection<SerialLineIoScannerDeviceEntity> devicesList)
        {
            if (selectedElement != null)
            {
                var i = 0;
                foreach (var item in devicesList)
                {
                    // The index check skips a match that lies beyond the existing children, such
                    // as a device added to the model but not yet to the tree. The loop then
                    // carries on and may fall back to the container.
                    if (item.Name == selectedElement.Name && i < viewModel.Children.Count)
                    {
                        // IsSelected is assigned only when it is not already true, so an existing
                        // selection raises no further change notification.
                        if (!viewModel.Children[i].IsSelected)
                        {
                            viewModel.Children[i].IsSelected = true;
                        }
                        return;
                    }
                    i++;
                }
            }
            if (!viewModel.IsSelected)
            {
                viewModel.IsSelected = true;
            }
        }

        /// <summary>
        /// A different count means changed. Otherwise names are compared position by position.
        /// Example: children A, B against model B, A returns true at index 0, while a change to a
        /// device's other properties with the same names returns false. Each child must carry a
        /// SelectedModbusIOScannerDevice.
        /// </summary>
        private bool IOScannedNodesHaveChanged(HardwareTreeItemViewModel viewModel, ObservableCollection<SerialLineIoScannerDeviceEntity> model)
        {
            if (viewModel.Children.Count != model.Count)
            {
                return true;
            }

            var i = 0;
            foreach (var item in viewModel.Children)
            {
                if (item.SelectedModbusIOScannerDevice.Name != model[i].Name)
                {
                    return true;
                }
                i++;
            }
            return false;
        }

        /// <summary>
        /// Partial refresh of the four serial lines, which does not rebuild the rest of the tree.
        /// For each line present in the model, it reapplies the protocol child when the model's
        /// protocol differs from the cached one. It then rebuilds the scanned devices when force is
        /// set or the names differ.
        /// </summary>
        public void ReloadSerialLineTreeView(bool force = false)
        {
            // Returns quietly when there is no project, hardware configuration or PLC. Every step
            // below reads through PlcEntity.
            if (SoMachineBasicContext.Instance.CurrentProject == null || SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration == null || SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc == null)
            {
                return;
            }

            if (PlcEntity.SerialLineConfiguration.Protocol != _serialLine1Protocol)
            {
                AsyncHelper.ExecuteActionInMainThread(SetSerialLine1NodeChild);
            }
            // This check reads the cached protocol, which changes only when a queued
            // SetSerialLine1NodeChild actually runs. The device rebuild decision is therefore
            // based on the last applied protocol.
            if (_serialLine1Protocol == SerialLine.Protocol.IoScanner)
            {
                if (force || IOScannedNodesHaveChanged(_serialLine1IOSCannedNode, PlcEntity.SerialLineConfiguration.IoScannerEntity.Devices))
                {
                    AsyncHelper.ExecuteActionInMainThread(SetSerialLine1IOScannerChildDevices);
                }
            }

            // The second CPU line and both cartridge lines are handled only when their additional
            // configuration exists in the model.
            if (PlcEntity.Cpu.AdditionalSerialLineConfiguration != null)
            {
                if (PlcEntity.Cpu.AdditionalSerialLineConfiguration.Protocol != _serialLine2Protocol)
                {
                    AsyncHelper.ExecuteActionInMainThread(SetSerialLine2NodeChild);
                }
                if (_serialLine2Protocol == SerialLine.Protocol.IoScanner)
                {
                    if (force || IOScannedNodesHaveChanged(_serialLine2IOSCannedNode, PlcEntity.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.Devices))
                    {
                        AsyncHelper.ExecuteActionInMainThread(SetSerialLine2IOScannerChildDevices);
                    }
                }
            }
            if (PlcEntity.Cartridge1 != null)
            {
                if (PlcEntity.Cartridge1.AdditionalSerialLineConfiguration != null)
                {
                    if (PlcEntity.Cartridge1.AdditionalSerialLineConfiguration.Protocol != _cartridge1SerialLineProtocol)
                    {
                        AsyncHelper.ExecuteActionInMainThread(SetCartridge1SerialLineNodeChild);
                    }
                    if (_cartridge1SerialLineProtocol == SerialLine.Protocol.IoScanner && PlcEntity.Cartridge1 != null)
                    {
                        if (force || IOScannedNodesHaveChanged(_cartridge1SerialLineIOScannedNode, PlcEntity.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity.Devices))
                        {
                            AsyncHelper.ExecuteActionInMainThread(SetCartdrige1IOScannerChildDevices);
                        }
                    }
                }
            }
            if (PlcEntity.Cartridge2 != null)
            {
                if (PlcEntity.Cartridge2.AdditionalSerialLineConfiguration != null)
                {
                    if (PlcEntity.Cartridge2.AdditionalSerialLineConfiguration.Protocol != _cartridge2SerialLineProtocol)
                    {
                        AsyncHelper.ExecuteActionInMainThread(SetCartridge2SerialLineNodeChild);
                    }
                    if (_cartridge2SerialLineProtocol == SerialLine.Protocol.IoScanner && PlcEntity.Cartridge2 != null)
                    {
                        if (force || IOScannedNodesHaveChanged(_cartridge2SerialLineIOScannedNode, PlcEntity.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity.Devices))
                        {
                            AsyncHelper.ExecuteActionInMainThread(SetCartdrige2IOScannerChildDevices);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the Ethernet Modbus node from the CPU's TCP slave settings. This expects
        /// _modbusNode to have been built, which happens only for CPUs the catalog lists with
        /// Ethernet.
        /// </summary>
        public void UpdateEthernetModbusNode(bool force = false)
        {
            // In scanner mode the node is renamed and its device children are rebuilt only when
            // force is set or device names differ. Otherwise all children are cleared and the
            // plain Modbus name is restored.
            if (PlcEntity.Cpu.HasEthernet && PlcEntity.Cpu.EthernetConfiguration.ModbusTcpSlave.IsIoScanner)
            {
                _modbusNode.Name = CommonResources.LocalizationResources.TreeItemNameModbusIoScanner;
                if (force || IOScannedNodesHaveChanged(_modbusNode, PlcEntity.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices))
                {
                    _modbusNode.Children.Clear();

                    Updating = true;
                    // The service's IoScannerDevicesViewModel list is cleared and refilled in the
                    // same loop as the nodes, keeping one view model per device node in order.
                    _hardwareErrorManagementService.PlcViewModel.IoScannerDevicesViewModel.Clear();
                    foreach (var device in PlcEntity.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices)
                    {
                        // Device nodes here get no PortNumber and keep their default. Only the
                        // expansions subtree below passes a port, and it uses 3.
                        var deviceItem = new HardwareTreeItemViewModel((device.DeviceGeneralType == IoScannerDeviceType.IOModule) ? ModuleHardwareTreeItemType.ModbusSerialLineIoScannerIOModule : ModuleHardwareTreeItemType.ModbusSerialLineIoScannerDevice,
                            _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, _modbusNode, device)
                        {
                            Name = device.Name,
                            NonEditableName = StringExtensions.InsideParenthesis(device.DeviceTypeName),
                            Icon = IconResources.SoMa_device
                        };
                        _modbusNode.Children.Add(deviceItem);
                        // This path passes 5 as the line number to IoScannerDeviceViewModel, where
                        // the serial-line path passes 1 or 2.
                        var model = new IoScannerDeviceViewModel(device, device.DeviceId, 5, PlcEntity.Cpu.TechnicalConfiguration);
                        _hardwareErrorManagementService.PlcViewModel.IoScannerDevicesViewModel.Add(model);
                        if (device.DeviceGeneralType == IoScannerDeviceType.IOModule)
                        {
                            // Port 3 gives IOModule devices a ModbusSerialLineIoScannerIoBus
                            // expansions node, so they are told apart from serial-line scanner
                            // buses.
                            AddIoBusWithExtensions(3, deviceItem, _hardwareErrorManagementService.PlcViewModel.CpuDeviceViewModel, model.ModuleDeviceViewModels, model.SerialLineIoScannerDeviceEntity);
                        }
                    }
                    Updating = false;
                }
            }
            else
            {
                _modbusNode.Children.Clear();
                _modbusNode.Name = CommonResources.LocalizationResources.TreeItemNameModbus;
            }
        }

        /// <summary>
        /// Turns the selected item's RenamingMode changes into a single IsRenamed or IsNotRenamed
        /// notification, depending on the new value. Changes to other properties are ignored.
        /// </summary>
        private void OnSelectedItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var hardwareTreeItemViewModel = sender as HardwareTreeItemViewModel;
            if (hardwareTreeItemViewModel != null && e.PropertyName.Equals("RenamingMode"))
            {
                OnPropertyChanged(hardwareTreeItemViewModel.RenamingMode ? "IsRenamed" : "IsNotRenamed");
            }
        }

        /// <summary>
        /// Any add, remove, move or reset in the module view-model list triggers a full rebuild.
        /// Expansion numbering is recomputed from scratch each time.
        /// </summary>
        private void OnModuleDeviceViewModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateFromModel();
        }

        /// <summary>
        /// Only replacing the CPU or a cartridge view model triggers a rebuild. Other changes to
        /// the PLC view model are ignored here.
        /// </summary>
        private void OnPlcViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CpuDeviceViewModel") || e.PropertyName.Equals("Cartridge1DeviceViewModel") || e.PropertyName.Equals("Cartridge2DeviceViewModel"))
            {
                UpdateFromModel();
            }
        }

        /// <summary>
        /// A change of password lock rebuilds the whole tree and stops there. A change of build
        /// state refreshes only the serial-line subtrees, without force.
        /// </summary>
        private void OnProjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPasswordLocked")
            {
                UpdateFromModel();
                return;
            }

            if (e.PropertyName == "IsBuilt")
            {
                ReloadSerialLineTreeView();
            }
        }

        /// <summary>
        /// Uses paired notifications from the PLC. "...Changing" arrives while the old controller
        /// or configuration is still attached, and the handler unhooks it. The bare name arrives
        /// once the new one is in place, and the handler hooks it. Without the Changing step, the
        /// handlers would stay attached to replaced objects.
        /// </summary>
        private void PlcOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var plc = sender as PlcEntity;
            if (plc != null)
            {
                if (e.PropertyName.Equals("CpuChanging"))
                {
                    if (plc.Cpu != null)
                    {
                        plc.Cpu.PropertyChanged -= ControllerBaseObjectOnPropertyChanged;
                        if (plc.Cpu.AdditionalSerialLineConfiguration != null)
                        {
                            plc.Cpu.AdditionalSerialLineConfiguration.PropertyChanged -= SerialLineConfigurationOnPropertyChanged;
                        }
                    }
                }
                else if (e.PropertyName.Equals("Cpu"))
                {
                    if (plc.Cpu != null)
                    {
                        plc.Cpu.PropertyChanged += ControllerBaseObjectOnPropertyChanged;
                        if (plc.Cpu.AdditionalSerialLineConfiguration != null)
                        {
                            plc.Cpu.AdditionalSerialLineConfiguration.PropertyChanged += SerialLineConfigurationOnPropertyChanged;
                            // The serial lines are refreshed only when the new controller has an
                            // additional serial configuration. A new controller without one is
                            // only subscribed to.
                            ReloadSerialLineTreeView();
                        }
                    }
                }
                else if (e.PropertyName.Equals("Cartridge1Changing"))
                {
                    if (plc.Cartridge1 != null)
                    {
                        plc.Cartridge1.PropertyChanged -= ControllerBaseObjectOnPropertyChanged;
                        if (plc.Cartridge1.AdditionalSerialLineConfiguration != null)
                        {
                            plc.Cartridge1.AdditionalSerialLineConfiguration.PropertyChanged -= SerialLineConfigurationOnPropertyChanged;
                        }
                    }
                }
                else if (e.PropertyName.Equals("Cartridge1"))
                {
                    if (plc.Cartridge1 != null)
                    {
                        plc.Cartridge1.PropertyChanged += ControllerBaseObjectOnPropertyChanged;
                        if (plc.Cartridge1.AdditionalSerialLineConfiguration != null)
                        {
                            plc.Cartridge1.AdditionalSerialLineConfiguration.PropertyChanged += SerialLineConfigurationOnPropertyChanged;
                            ReloadSerialLineTreeView();
                        }
                    }
                }
                else if (e.PropertyName.Equals("Cartridge2Changing"))
                {
                    if (plc.Cartridge2 != null)
                    {
                        plc.Cartridge2.PropertyChanged -= ControllerBaseObjectOnPropertyChanged;
                        if (plc.Cartridge2.AdditionalSerialLineConfiguration != null)
                        {
                            plc.Cartridge2.AdditionalSerialLineConfiguration.PropertyChanged -= SerialLineConfigurationOnPropertyChanged;
                        }
                    }
                }
                else if (e.PropertyName.Equals("Cartridge2"))
                {
                    if (plc.Cartridge2 != null)
                    {
                        plc.Cartridge2.PropertyChanged += ControllerBaseObjectOnPropertyChanged;
                        if (plc.Cartridge2.AdditionalSerialLineConfiguration != null)
                        {
                            plc.Cartridge2.AdditionalSerialLineConfiguration.PropertyChanged += SerialLineConfigurationOnPropertyChanged;
                            ReloadSerialLineTreeView();
                        }
                    }
                }
                else if (e.PropertyName.Equals("SerialLineConfigurationChanging"))
                {
                    if (plc.SerialLineConfiguration != null)
                    {
                        plc.SerialLineConfiguration.PropertyChanged -= SerialLineConfigurationOnPropertyChanged;
                    }
                }
                else if (e.PropertyName.Equals("SerialLineConfiguration"))
                {
                    if (plc.SerialLineConfiguration != null)
                    {
                        plc.SerialLineConfiguration.PropertyChanged += SerialLineConfigurationOnPropertyChanged;
                        ReloadSerialLineTreeView();
                    }
                }
                else if (e.PropertyName.Equals("TcpIoScanner"))
                {
                    // A TCP scanner change refreshes only the Ethernet Modbus node, unforced, so
                    // its devices are rebuilt only when names or count differ.
                    UpdateEthernetModbusNode();
                }
            }
        }

        /// <summary>
        /// Applies the same Changing/changed pairing to a controller's additional serial
        /// configuration. This handler is attached to the CPU and to both cartridges, so it cannot
        /// tell which one raised the change. It refreshes every serial line.
        /// </summary>
        private void ControllerBaseObjectOnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            var controllerBaseObject = sender as ControllerBaseObject;
            if (controllerBaseObject != null)
            {
                if (e.PropertyName.Equals("AdditionalSerialLineConfigurationChanging"))
                {
                    if (controllerBaseObject.AdditionalSerialLineConfiguration != null)
                    {
                        controllerBaseObject.AdditionalSerialLineConfiguration.PropertyChanged -= SerialLineConfigurationOnPropertyChanged;
                    }
                }
                else if (e.PropertyName.Equals("AdditionalSerialLineConfiguration"))
                {
                    if (controllerBaseObject.AdditionalSerialLineConfiguration != null)
                    {
                        controllerBaseObject.AdditionalSerialLineConfiguration.PropertyChanged += SerialLineConfigurationOnPropertyChanged;
                        ReloadSerialLineTreeView();
                    }
                }
            }
        }

        /// <summary>
        /// Shared by all serial configurations. Only a Protocol change matters, and it triggers an
        /// unforced refresh of all serial lines. Other setting changes leave the tree as it is.
        /// </summary>
        private void SerialLineConfigurationOnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            var serialLineEntity = sender as SerialLineEntity;
            if (serialLineEntity != null)
            {
                if (e.PropertyName.Equals("Protocol"))
                {
                    ReloadSerialLineTreeView();
                }
            }
        }
    }
}
