/*
 * Keeps a project's PLC hardware configuration in step with edits: the CPU reference, up to two
 * cartridges and an ordered list of expansion modules. Adding a cartridge or expansion looks its
 * reference up in the catalogue, then fills in IO, slots, image, hardware id and serial or analog
 * settings before storing it. After storing, it refreshes message blocks or recomputes indexes and
 * IO addresses. Validation methods return a localized message on the first failed check and an
 * empty string on success. The Simulate methods apply a move, add or remove to a cloned extension
 * list so the result can be checked without touching the live one. Index bookkeeping follows one
 * rule throughout: an expander takes a list position but no module index of its own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.CliCatalogEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;
using JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public static partial class PlcHelper
    {
        /// <summary>
        /// For each of the device's six IO kinds, every occurrence of the object's current address
        /// is search-and-replaced with a reference built from AddressTemplate. That reference uses
        /// the kind prefix (%IW, %IWS, %QW, %QWS, %I, %Q), the index from
        /// GetDeviceIndex(mainIndex), "@" and the IO object's own index.
        /// </summary>
        public static void RemoveModuleIoAddress(int mainIndex, DeviceObject device)
        {
            string deviceIndex = GetDeviceIndex(mainIndex);
            foreach (AnalogIO analog in device.AnalogInputs)
            {
                string tempOldValue = analog.Address;
                string currentRef = string.Format(AddressTemplate, "%IW", deviceIndex, "@", analog.Index);
                BusinessSearchAndReplaceTools.SearchAndReplace(tempOldValue, currentRef);
            }
            foreach (AnalogIoStatus analog in device.AnalogInputsStatus)
            {
                string tempOldValue = analog.Address;
                string currentRef = string.Format(AddressTemplate, "%IWS", deviceIndex, "@", analog.Index);
                BusinessSearchAndReplaceTools.SearchAndReplace(tempOldValue, currentRef);
            }
            foreach (AnalogIO analog in device.AnalogOutputs)
            {
                string tempOldValue = analog.Address;
                string currentRef = string.Format(AddressTemplate, "%QW", deviceIndex, "@", analog.Index);
                BusinessSearchAndReplaceTools.SearchAndReplace(tempOldValue, currentRef);
            }
            foreach (AnalogIoStatus analog in device.AnalogOutputsStatus)
            {
                string tempOldValue = analog.Address;
                string currentRef = string.Format(AddressTemplate, "%QWS", deviceIndex, "@", analog.Index);
                BusinessSearchAndReplaceTools.SearchAndReplace(tempOldValue, currentRef);
            }
            foreach (DiscretInput discret in device.DigitalInputs)
            {
                string tempOldValue = discret.Address;
                string currentRef = string.Format(AddressTemplate, "%I", deviceIndex, "@", discret.Index);
                BusinessSearchAndReplaceTools.SearchAndReplace(tempOldValue, currentRef);
            }
            foreach (DiscretOutput discret in device.DigitalOutputs)
            {
                string tempOldValue = discret.Address;
                string currentRef = string.Format(AddressTemplate, "%Q", deviceIndex, "@", discret.Index);
                
                BusinessSearchAndReplaceTools.SearchAndReplace(tempOldValue, currentRef);
            }

        }

        /// <summary>
        /// Resolution order: the stored preference if it names a catalogue CPU, then the product's
        /// configured default if the catalogue has it, then the first catalogue CPU's default name,
        /// then an empty string. Only the last two non-empty outcomes are written back as the new
        /// preference.
        /// </summary>
        public static string LoadDefaultCpuReference()
        {
            string preferedPlc = UserDataHelper.RetrievePreferedPlcName();
            var listCPU = new ObservableCollection<Device>(CatalogueService.GetCatalogueCPUItems());

            if (!string.IsNullOrEmpty(preferedPlc) && listCPU.Count(item => item.Informations.Name.Default == preferedPlc) > 0)
                return preferedPlc;

            IProductVersionProvider productVersionProvider = ServiceLocator.Current.GetInstance<IProductVersionProvider>();
            FamilyType currentProduct = productVersionProvider.GetProductVersionsDeployed().FirstOrDefault();
            // Magelis reads DefaultM221CPUReference and Xintu reads DefaultXintuCPUReference. For
            // any other family, preferedPlc keeps the stored name that just failed the CPU check.
            if (currentProduct == FamilyType.Magelis)
                preferedPlc = ConfigurationManager.AppSettings["DefaultM221CPUReference"];
            else if (currentProduct == FamilyType.Xintu)
                preferedPlc = ConfigurationManager.AppSettings["DefaultXintuCPUReference"];

            // GetCatalogueItem looks up any catalogue reference, not only the CPU list built
            // above, so a configured default is accepted whenever the catalogue knows it.
            if (CatalogueService.GetCatalogueItem(preferedPlc) != null)
            {
                UserDataHelper.StorePreferedPlcName(preferedPlc);
                return preferedPlc;
            }
            // Reached when neither the preference nor the configured default resolves; an empty
            // catalogue or a first item without name information falls through to the empty
            // result.
            if (listCPU.Count > 0 && listCPU[0].Informations != null && listCPU[0].Informations.Name != null)
            {
                string defaultRef = listCPU[0].Informations.Name.Default;
                UserDataHelper.StorePreferedPlcName(defaultRef);
                return defaultRef;
            }

            return string.Empty;
        }

        /// <summary>
        /// Position 200 stores the cartridge in slot 2; every other value stores it in slot 1. An
        /// unknown reference still creates a cartridge, just without image or serial configuration.
        /// The method always returns an empty string.
        /// </summary>
        public static string AddCartridge(string cartridgeReference, ProjectDescriptor currentProject, int position, bool updateProgramValidation = true)
        {
            PlcEntity plcEntity = currentProject.HardwareConfiguration.Plc;
            Device cpuDevice = CatalogueService.GetCatalogueItem(cartridgeReference);

            var cartridge = new CartridgeObject();

            //Fill the associated cartridge object.
            if (cpuDevice != null)
            {
                cartridge.ImagePath = GetImagePath(cpuDevice, false);
                // The serial configuration of the cartridge currently in the target slot is handed
                // to LoadSerialLineConfiguration together with the new catalogue device.
                CartridgeObject oldCartridge = position == 200 ? plcEntity.Cartridge2 : plcEntity.Cartridge1;
                SerialLineEntity oldAdditionalSerialLine = oldCartridge?.AdditionalSerialLineConfiguration;
                SerialLineEntity supportedSerial = LoadSerialLineConfiguration(currentProject, cpuDevice, 1, oldAdditionalSerialLine);

                // The new cartridge receives the loaded serial line only while the CPU has no
                // additional serial line of its own. If the CPU has one and the device supports
                // none, the cartridge's line is cleared.
                if (cartridge.AdditionalSerialLineConfiguration == null && plcEntity.Cpu.AdditionalSerialLineConfiguration == null)
                    cartridge.AdditionalSerialLineConfiguration = supportedSerial;
                else if (supportedSerial == null)
                    cartridge.AdditionalSerialLineConfiguration = null;
            }
            cartridge.Reference = cartridgeReference;
            cartridge.Name = string.Empty;

            //Common properies
            LoadCommonSlots(cartridge);
            UInt16 cartridgeValue = 0;
            // cartridgeValue starts at 0, so HardwareId stays 0 unless the catalogue writes a
            // PlcType value for this reference.
            CliCatalogService.GetUshortProperty(cartridgeReference, "PlcType", ref cartridgeValue);
            cartridge.HardwareId = cartridgeValue;

            // Main index and offset are 0 for cartridges, and the slot position (100 or 200) is
            // passed through, as UpdateAnalogStatusObjects does.
            AddIoIfNecessary(cartridge, 0, 0, position);

            switch (position)
            {
                case 200:
                    plcEntity.Cartridge2 = cartridge;
                    break;
                default:
                    plcEntity.Cartridge1 = cartridge;
                    break;
            }

            // Update blocs
            UpdateMessageBlocks(currentProject);

            // Update program validation
            if (updateProgramValidation)
            {
                // Skipped when updateProgramValidation is false, so a caller adding several
                // devices can run the main validation once at the end.
                IProgramValidationService programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
                programValidationService.RunMainValidation();
            }

            return string.Empty;
        }

        /// <summary>
        /// Positions are encoded in hundreds: position / 100 gives the slot, 1 or 2. For example,
        /// position 200 on a CPU whose MaxCartridge is 1 gives 2 &gt; 1 and returns
        /// NoCartridgeOnCpu.
        /// </summary>
        public static string CartridgeValidation(string cartridgeReference, ProjectDescriptor currentProject, int position)
        {
            //Cartridge reduced perimeter 
            if (string.IsNullOrEmpty(cartridgeReference) || currentProject == null)
            {
                return LocalizationResources.CartridgeNotFound;
            }

            // Verification of existing cartridge
            PlcEntity plcEntity = currentProject.HardwareConfiguration.Plc;
            // The supported-cartridge list comes from the CPU's catalogue entry, not from the
            // cartridge being added.
            Device cpuDevice = CatalogueService.GetCatalogueItem(plcEntity.Cpu.Reference);

            if (position / 100 > plcEntity.Cpu.MaxCartridge)
            {
                return LocalizationResources.NoCartridgeOnCpu;
            }

            //Cartridge is valid in Catalog ?
            List<string> supportedCartridges = CatalogHelper.GetSupportedCartridge(cpuDevice);
            // A null or empty supported list places no restriction; only a non-empty list that
            // lacks the reference rejects it.
            if (supportedCartridges != null && supportedCartridges.Count > 0 && !supportedCartridges.Contains(cartridgeReference))
            {
                return string.Format(LocalizationResources.dlgInvalidCartridge, plcEntity.Cpu.Reference,
                    cartridgeReference);
            }

            //Cartridge is a serial cartridge ?
            //There are still a serial port on the cartridge 1 ?
            //There are still a serial port on the cartridge 2 ?
            //There are still a serial port on the cartridge 1 & 2 ?
            bool hasSerialCartridge1 = plcEntity.Cartridge1 != null && plcEntity.Cartridge1.Reference != null &&
                                       CatalogHelper.GetSerialLineNumber(CatalogueService.GetCatalogueItem(plcEntity.Cartridge1.Reference)) > 0;
            // Each slot counts as serial when its catalogue device reports at least one serial
            // line; an empty slot or a slot without a reference counts as non-serial.
            bool hasSerialCartridge2 = plcEntity.Cartridge2 != null && plcEntity.Cartridge2.Reference != null &&
                                       CatalogHelper.GetSerialLineNumber(CatalogueService.GetCatalogueItem(plcEntity.Cartridge2.Reference)) > 0;
            bool isSerialCartridge = CatalogHelper.GetSerialLineNumber(CatalogueService.GetCatalogueItem(cartridgeReference)) > 0;
            // When the CPU already has an additional serial line, any serial cartridge is refused,
            // whatever the slot.
            if (plcEntity.Cpu.AdditionalSerialLineConfiguration != null)
            {
                if (isSerialCartridge)
                {
                    return LocalizationResources.NoMoreThan2Serials;
                }
            }
            else
            {
                // Only the other slot is checked, so replacing a serial cartridge in its own slot
                // passes. Example: slot 1 serial, adding a serial cartridge at 200 is refused, but
                // at 100 it is allowed.
                if (isSerialCartridge && ((hasSerialCartridge1 && position / 100 == 2) || (hasSerialCartridge2 && position / 100 == 1)))
                {
                    return LocalizationResources.NoMoreThanOneSerialCartridge;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Inserts moduleExtension into extensions at list position position, then recomputes
        /// indexes and IO addresses for the whole list. It returns an empty string, a
        /// multiple-expander error (nothing inserted) or an unknown-device message (module still
        /// inserted).
        /// </summary>
        public static string AddExpansion(ModuleExtensionObject moduleExtension, int position, int mainIndex,
            ObservableCollection<ModuleExtensionObject> extensions, string oldRef = "", bool changeTmAnaConf = true, bool getPrenaming = false)
        {
            string errorMessage = "";

            //Set all expansion informations.
            string reference = moduleExtension.Reference;
            Device moduleExtensionCatalogItem = CatalogueService.GetCatalogueItem(reference);

            //Adapt index
            bool isAfterExpander = IsAfterExpander(position, extensions);
            // Modules placed after the expander get position - 1, because the expander holds a
            // list slot without a module index. This index is provisional; UpdateDevicesIndexes
            // below recomputes it after insertion.
            if (isAfterExpander)
            {
                //Is after expander
                moduleExtension.Index = position - 1;
            }
            else
            {
                moduleExtension.Index = position;
            }

            // If expander, force modules
            moduleExtension.IsExpander = moduleExtensionCatalogItem.IsExpander();
            
            // Set Consumption
            SetConsumption(moduleExtension);
            // Only one expander is allowed. The early return comes after Index, IsExpander and
            // consumption were already set on moduleExtension, but before it is added to the list.
            if (moduleExtension.IsExpander && GetExpanderIndex(extensions) != -1)
            {
                return LocalizationResources.MultipleExpanderError;
            }
            else
            {
                if (moduleExtensionCatalogItem == null)
                {
                    //It means we cannot find the module in the device
                    AddIoIfNecessary(moduleExtension, mainIndex, position + 1, 0, changeTmAnaConf, getPrenaming);
                    // The message names the unknown reference when there is one; otherwise it
                    // reports oldRef and the target position.
                    if (!string.IsNullOrEmpty(reference))
                    {
                        errorMessage = string.Format(LocalizationResources.ErrorUnknownDevice, reference);
                    }
                    else
                    {
                        errorMessage = string.Format(LocalizationResources.ErrorUnknownDevicePosition, oldRef, position);
                    }
                }
                else
                {
                    UInt16 extensionValue = 0;
                    // extensionValue starts at 0, so HardwareId stays 0 unless the catalogue
                    // returns a ModuleType value.
                    CliCatalogService.GetUshortProperty(reference, "ModuleType", ref extensionValue);
                    moduleExtension.HardwareId = extensionValue;

                    //This IoObject will now have sub device value, until user change it.
                    AddIoIfNecessary(moduleExtension, mainIndex, position + 1, 0, changeTmAnaConf, getPrenaming);
                    SetTechnicalConfiguration(moduleExtension);

                    ConfigurationMapping analogModuleMapping = moduleExtensionCatalogItem.ConfigurationMapping;
                    // The catalogue's default analog input and output modules are applied only
                    // when the name exists in the mapping and the extension has no module yet, so
                    // an already assigned module is kept.
                    if (analogModuleMapping != null && analogModuleMapping.DefaultInputModuleName != null
                        && analogModuleMapping.Modules.ContainsKey(analogModuleMapping.DefaultInputModuleName)
                        && moduleExtension.InputModule == null)
                        moduleExtension.InputModule = analogModuleMapping.Modules[analogModuleMapping.DefaultInputModuleName].ValueModule;
                    if (analogModuleMapping != null && analogModuleMapping.DefaultOutputModuleName != null
                        && analogModuleMapping.Modules.ContainsKey(analogModuleMapping.DefaultOutputModuleName)
                        && moduleExtension.OutputModule == null)
                        moduleExtension.OutputModule = analogModuleMapping.Modules[analogModuleMapping.DefaultOutputModuleName].ValueModule;
                }
                
                moduleExtension.ImagePath = GetImagePath(moduleExtensionCatalogItem, false);

                LoadCommonSlots(moduleExtension);

                // Insertion shifts every later module by one list position. The following reindex
                // and address update make their indexes and IO addresses follow that shift.
                extensions.Insert(position, moduleExtension);
                UpdateDevicesIndexes(extensions);

                UpdateIoAddress(mainIndex, extensions);

                return errorMessage;
            }
        }

        /// <summary>
        /// Returns the first symbol of the form base_N, counting N from 0, that plcObjects does not
        /// already contain. A trailing numeric suffix is stripped only when the symbol has exactly
        /// one underscore. For example, "MOTOR_3" becomes base "MOTOR" and tries MOTOR_0 first,
        /// while "MY_MOTOR_3" keeps its suffix and tries "MY_MOTOR_3_0".
        /// </summary>
        public static string GetNewSymbol(PlcObjects plcObjects, string symbol)
        {
            // Remove "_{INDEX}" if already exists
            string[] values = symbol.Split(new[] {"_"}, StringSplitOptions.None);
            int dummy;
            if (values.Length == 2 && int.TryParse(values[1], out dummy))
            {
                symbol = values[0];
            }

            // Add new "_{INDEX}" to have other symbol if already exists
            int i = 0;
            while (true)
            {
                string newSymbol = $"{symbol}_{i}";

                if (!plcObjects.ContainsSymbol(newSymbol))
                {
                    return newSymbol;
                }
                i++;
            }
        }

        /// <summary>
        /// Indexes count only non-expander modules, and an expander shares the index of the module
        /// after it. Example: [A, Expander, B, C] gives A=0, Expander=1, B=1, C=2.
        /// </summary>
        public static void UpdateDevicesIndexes(ObservableCollection<ModuleExtensionObject> extensions)
        {
            int realIndex = 0;
            foreach (ModuleExtensionObject module in extensions)
            {
                module.Index = realIndex;

                if (!module.IsExpander)
                {
                    realIndex += 1;
                }
            }
        }

        /// <summary>
        /// True only when an expander exists at a list position strictly lower than position,
        /// meaning the slot being filled comes after it.
        /// </summary>
        public static bool IsAfterExpander(int position, ObservableCollection<ModuleExtensionObject> extensions)
        {
            int expanderIndex = GetExpanderIndex(extensions);
            return expanderIndex != -1 && expanderIndex < position;
        }

        /// <summary>
        /// Returns the list position of the first expander, or -1 for a null list or a list without
        /// an expander.
        /// </summary>
        public static int GetExpanderIndex(ObservableCollection<ModuleExtensionObject> extensions)
        {
            if (extensions != null)
            {
                ModuleExtensionObject module = extensions.FirstOrDefault(d => d.IsExpander);
                if (module == null)
                    return -1;
                else
                {
                    return extensions.IndexOf(module);
                }
            }
            return -1;
        }

        /// <summary>
        /// Re-runs AddIoIfNecessary with its boolean flag false for every extension, passing each
        /// extension's own Index as the main index. It also covers each present cartridge with its
        /// slot position, 100 or 200.
        /// </summary>
        private static void UpdateAnalogStatusObjects(PlcEntity plcModel)
        {
            foreach (ModuleExtensionObject extension in plcModel.Extensions)
            {
                AddIoIfNecessary(extension, extension.Index, 0, 0, false);
            }

            if (plcModel.Cartridge1 != null)
            {
                AddIoIfNecessary(plcModel.Cartridge1, 0, 0, 100, false);
            }

            if (plcModel.Cartridge2 != null)
            {
                AddIoIfNecessary(plcModel.Cartridge2, 0, 0, 200, false);
            }
        }

        public static ObservableCollection<ModuleExtensionObject> SimulateMoveExpansion(int oldPos, int newPos, ObservableCollection<ModuleExtensionObject> extensions)
        {
            // Each module is cloned, so moving and reindexing the copy leaves the caller's list
            // and its modules unchanged.
            var newExtensions = new ObservableCollection<ModuleExtensionObject>(extensions.Select(p=> (ModuleExtensionObject)p.Clone()));

            newExtensions.Move(oldPos, newPos);
            UpdateDevicesIndexes(newExtensions);

            return newExtensions;
        }

        /// <summary>
        /// Moves the item, then removes the one now just before the moved item's new spot, so the
        /// moved module takes that module's place. Example: [A,B,C,D] with oldPos 3 and newPos 2
        /// gives [A,B,D,C], then [A,D,C]. A newPos of 0 makes RemoveAt(-1) throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static ObservableCollection<ModuleExtensionObject> SimulateMoveForReplacementExpansion(int oldPos, int newPos, ObservableCollection<ModuleExtensionObject> extensions)
        {
            var newExtensions = new ObservableCollection<ModuleExtensionObject>(extensions.Select(p => (ModuleExtensionObject)p.Clone()));

            newExtensions.Move(oldPos, newPos);
            newExtensions.RemoveAt(newPos-1);
            UpdateDevicesIndexes(newExtensions);

            return newExtensions;
        }

        /// <summary>
        /// Only the existing modules are cloned. moduleExtension itself is changed by AddExpansion
        /// and inserted into the copy, and AddExpansion's error message is dropped. If AddExpansion
        /// refuses a second expander, the copy comes back without the new module.
        /// </summary>
        public static ObservableCollection<ModuleExtensionObject> SimulateAddExpansion(ModuleExtensionObject moduleExtension, int position, int mainIndex, ObservableCollection<ModuleExtensionObject> extensions)
        {
            var newExtensions = new ObservableCollection<ModuleExtensionObject>(extensions.Select(p => (ModuleExtensionObject)p.Clone()));

            AddExpansion(moduleExtension, position, mainIndex, newExtensions);
            UpdateDevicesIndexes(newExtensions);

            return newExtensions;
        }

        private static ProjectDescriptor CreateSimulatedProject(ProjectDescriptor project)
        {
            // Only the PLC entity is cloned into the new descriptor; its extensions are then
            // reindexed with the same expander rule.
            var newProject = new ProjectDescriptor(false);
            newProject.HardwareConfiguration.Plc = project.HardwareConfiguration.Plc.Clone() as PlcEntity;

            UpdateDevicesIndexes(newProject.HardwareConfiguration.Plc.Extensions);

            return newProject;
        }

        public static ObservableCollection<ModuleExtensionObject> SimulateRemoveExpansion(ObservableCollection<ModuleExtensionObject> Extensions,
           ModuleExtensionObject removedDevice)
        {
            // The position is found in the original list and then removed from the clone at that
            // same position. When removedDevice is not found, IndexOf yields -1 and an unmodified
            // copy is returned.
            int position = Extensions.IndexOf(removedDevice);
          
            var newExtensions = new ObservableCollection<ModuleExtensionObject>(Extensions.Select(p => (ModuleExtensionObject)p.Clone()));
            if (position >= 0 && position < newExtensions.Count)
            {
                newExtensions.RemoveAt(position);
                UpdateDevicesIndexes(newExtensions);
            }
            
            return newExtensions;
        }
    }

}
