/*
 * Works on copies of the hardware configuration so that expansion and CPU replacements can be
 * checked before they are applied. It also maps modem names to and from the init commands and ids
 * stored in the catalogue, and builds the modem choice list for a management level. The modem
 * lookups read the text of the first parameter of the first connector's host parameter set, with
 * single quotes stripped. Conflict detection compares a current PLC with a simulated one by
 * counter and reflex-output position. Two private routines remove and re-add function-block usages
 * with the same motion-step strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;

using Microsoft.Practices.ServiceLocation;

using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
	public static partial class PlcHelper
	{
		public static ObservableCollection<ModuleExtensionObject> SimulateReplaceExpansion(int position, ObservableCollection<ModuleExtensionObject> extensions, ModuleExtensionObject moduleExtension)
		{
			// Each extension is cloned so that the replacement and re-indexing below never touch
			// the caller's collection. A position outside the collection makes the indexer throw.
			var result = new ObservableCollection<ModuleExtensionObject>(extensions.Select(p => (ModuleExtensionObject)p.Clone()));
			// The new module is stored as given, not cloned, so the result shares that instance
			// with the caller.
			result[position] = moduleExtension;
			// Re-indexing runs after the swap, so the recalculation sees the new module in its
			// slot.
			UpdateDevicesIndexes(result);
			return result;
		}

		public static PlcEntity CreatePlcBackup(PlcEntity plc)
		{
			// Because of the `as` cast, a clone that is not a PlcEntity comes back as null rather
			// than throwing.
			return plc.Clone() as PlcEntity;
		}

		public static PlcEntity SimulateReplaceCpu(string newReference, ProjectDescriptor currentProject, ManagementLevel futurManagementLevel)
		{
			// All changes below are made on this clone, so the project's live PLC stays as it was.
			var plc = currentProject.HardwareConfiguration.Plc.Clone() as PlcEntity;
			if (plc == null)
				throw new InvalidOperationException("The plcEntity clone is corrupted");

			var catalogService = ServiceLocator.Current.GetInstance<ICatalogCustomService>();
			var managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
			// The catalog version comes from the future management level, so the device data
			// loaded below matches the level being switched to, not the current one.
			var futurCatalogVersion = managementLevelService.GetCatalogVersionFromMntLevel(futurManagementLevel);

			plc.Cpu.Reference = newReference;

			// The provider is built on the clone and disposed right after clearing its pulse train
			// output usages.
			using(var ploProvider = new PulseTrainOutputIoProvider(plc))
			    ploProvider.ClearExixstingUsages();
			
			// The load uses newReference directly; the technical configuration is applied first
			// and the consumption is computed afterwards from the updated CPU.
			var catalogDevice = catalogService.LoadCustomDevice(futurCatalogVersion, newReference);
			SetCustomTechnicalConfiguration(plc.Cpu, catalogDevice);
			
			SetConsumption(plc.Cpu);

			return plc;
		}

		public static void AddExpander(int position, ProjectDescriptor project)
		{
			// Unlike the simulation methods, this adds the expander straight into the project's
			// real extension collection.
			string expanderReference = CatalogueService.GetExpanderReference();
			var expander = new ModuleExtensionObject {Reference = expanderReference};
			AddExpansion(expander, position, 0, project.HardwareConfiguration.Plc.Extensions, string.Empty, true, false);
		}
		
        public static string GetModemInitCommand(string modemReference)
        {
            // An empty reference, or "No Modem" in any letter case, means no init command.
            if (string.IsNullOrEmpty(modemReference) || modemReference.Equals("No Modem", StringComparison.OrdinalIgnoreCase))
                return string.Empty;

            var catalogueModems = CatalogueService.GetCatalogueModemItems();

            foreach (var modem in catalogueModems)
            {
                string modemRef = modem.Informations.Name.Default;

                // The name match is ordinal and case-sensitive, unlike the "No Modem" check above.
                // The first modem that matches and has a non-empty first parameter wins.
                if (!string.IsNullOrEmpty(modemRef) && modemRef.Equals(modemReference)
                    && modem.Connectors != null && modem.Connectors.Count > 0
                    && modem.Connectors[0].HostParameterSet.Parameters != null && modem.Connectors[0].HostParameterSet.Parameters.Count>0
                    && modem.Connectors[0].HostParameterSet.Parameters[0].Default != null 
                    && !string.IsNullOrEmpty(modem.Connectors[0].HostParameterSet.Parameters[0].Default.Text))
                {
                    // Trim removes every leading and trailing single quote. For example, stored
                    // text 'X1' is returned as X1.
                    return modem.Connectors[0].HostParameterSet.Parameters[0].Default.Text.Trim('\'');
                }
            }
            //default if unknown modem reference
            return string.Empty;
        }

        public static string GetModemReference(string initCommand)
        {
            // This is the reverse of GetModemInitCommand: an empty command maps back to "No
            // Modem".
            if (string.IsNullOrEmpty(initCommand))
                return "No Modem";

            var catalogueModems = CatalogueService.GetCatalogueModemItems();

            foreach (var modem in catalogueModems)
            {
                if (modem.Connectors != null && modem.Connectors.Count > 0
                    && modem.Connectors[0].HostParameterSet.Parameters != null 
                    && modem.Connectors[0].HostParameterSet.Parameters.Count > 0
                    && modem.Connectors[0].HostParameterSet.Parameters[0].Default != null 
                    && !string.IsNullOrEmpty(modem.Connectors[0].HostParameterSet.Parameters[0].Default.Text))
                {
                    var initComm = modem.Connectors[0].HostParameterSet.Parameters[0].Default.Text.Trim('\'');
                    // The stored text is compared only after its quotes are stripped, so the input
                    // should be in the form GetModemInitCommand returns. The comparison is
                    // case-sensitive.
                    if (!string.IsNullOrEmpty(initComm) && initComm.Equals(initCommand))
                    {
                        return modem.Informations.Name.Default;
                    }
                }
            }
            //default if unknown modem reference
            var genericModem = catalogueModems.FirstOrDefault(m => m.Informations.Name.Default.Equals("Generic Modem", StringComparison.OrdinalIgnoreCase));
            // When no command matches, the catalogue's own "Generic Modem" entry is preferred,
            // found case-insensitively, so its catalogue spelling is returned. The literal name is
            // used only if no such entry exists.
            if (genericModem != null)
            {
                return genericModem.Informations.Name.Default;
            }
            return "Generic Modem";
        }

        /// <summary>
        /// Gets the modem reference from id.
        /// </summary>
        /// <param name="id">Modem language model id.</param>
        /// <returns>Modem Reference</returns>
        public static string GetModemReferenceFromId(string id)
        {
            // An empty id maps to "No Modem", as an empty command does in GetModemReference.
            if (string.IsNullOrEmpty(id))
                return "No Modem";

            var catalogueModems = CatalogueService.GetCatalogueModemItems();

            foreach (var modem in catalogueModems)
            {
                if (modem != null && modem.Identification.Id != null && modem.Identification.Id == id)
                {
                    // A match by id returns Name.ToString(), while the fallback below returns
                    // Name.Default.
                    return modem.Informations.Name.ToString();
                }
            }
            //default if unknown modem reference
            var genericModem = catalogueModems.FirstOrDefault(m => m.Informations.Name.Default.Equals("Generic Modem", StringComparison.OrdinalIgnoreCase));
            if (genericModem != null)
            {
                return genericModem.Informations.Name.Default;
            }
            return "Generic Modem";
        }

        /// <summary>
        /// Get the cartridge reference from its id.
        /// </summary>
        /// <param name="id">The id.</param>
        public static string GetCartridgeReferenceById(string id)
        {
            int cartridgeId;
            // Ids that are empty or not a whole number give an empty reference without reading the
            // catalogue.
            if (string.IsNullOrEmpty(id) || !Int32.TryParse(id, out cartridgeId))
                return string.Empty;

            // Format a little weird because engineering model impose it in this way.
            string formatedId = string.Format("101a {0}", string.Format("{0:00}", cartridgeId));

            // The search uses the formatted id above. For example, "7" becomes "101a 07", "123"
            // stays "101a 123", and "-3" becomes "101a -03".
            var catalogueCartridges = CatalogueService.GetCatalogueCartridgeItems();

            foreach (var cartridge in catalogueCartridges)
            {
                if (cartridge != null && cartridge.Identification.Id != null && cartridge.Identification.Id == formatedId)
                {
                    return cartridge.Informations.Name.ToString();
                }
            }

            // An unmatched id also gives an empty string, the same as invalid input.
            return string.Empty;
        }

        /// <summary>
        /// Gets the modem references.
        /// </summary>
        /// <param name="currentManagementLevel">The current management level.</param>
        /// <param name="cpuReference">The cpu reference.</param>
        /// <param name="display">if set to <c>true</c> return the corresponding reference names list, otherwise return the init commands list</param>
        public static List<string> GetModemReferences(ManagementLevel currentManagementLevel, string cpuReference, bool display)
        {
            List<string> modemReferenceList = new List<string>();
            // A CPU that IsXintuCpu accepts gets no catalogue modems, so the list ends up holding
            // only "No Modem".
            if (!CatalogHelper.IsXintuCpu(CatalogueService.GetCatalogueItem(cpuReference)))
            {
                var catalogueModems = CatalogueService.GetCatalogueModemItems();

                foreach (var modem in catalogueModems)
                {
                    // A modem is kept only if its name is non-empty, it has a catalog version, and
                    // the current level lies within MinLevel..MaxLevel inclusive. After that,
                    // display mode keeps only TMH2GDB and non-display mode keeps every other name.
                    string modemRef = modem.Informations.Name.Default;

                    if (!string.IsNullOrEmpty(modemRef) &&  //impossible add model with empty ref
                        modem.CatalogVersion != null &&
                        (modem.CatalogVersion.MinLevel <= currentManagementLevel &&
                         modem.CatalogVersion.MaxLevel >= currentManagementLevel))
                    {
                        //#SI_M221_MODEM_CAPABILITY
                        //please don't change the condition syntax bellow, it's more clear!!
                        if ((display && modemRef == "TMH2GDB") || (!display && modemRef != "TMH2GDB"))
                            modemReferenceList.Add(modemRef);
                    }
                }
            }
            // "No Modem" is put first in every display list. In non-display mode it is added only
            // when nothing else was collected; for example, a Xintu CPU with display false gives
            // just ["No Modem"].
            if (!modemReferenceList.Any() || display)
                modemReferenceList.Insert(0, "No Modem");

            return modemReferenceList;
        }

		public static List<string> GetConflictsList(PlcEntity currentPlc, PlcEntity simulatedPlc)
		{
			// Reflex outputs are the only conflict source checked here.
			return GetReflexOutputConflictsList(currentPlc, simulatedPlc);
		}

		/// <summary>
		/// Get the list of conflicts which implies reflex outputs.
		/// </summary>
		private static List<string> GetReflexOutputConflictsList(PlcEntity currentPlc, PlcEntity simulatedPlc)
		{
			var reflexOutputConflicts = new List<string>();

			// Counters are paired by index: simulated counter i is compared with current counter
			// i.
			for (int i = 0; i < simulatedPlc.Cpu.HighSpeedCounters.Count; i++)
			{
				var hsc = simulatedPlc.Cpu.HighSpeedCounters[i];
				// The module index is taken from the simulated PLC, so the output address reflects
				// the new hardware layout.
				int moduleIndex = ModuleIndexHelper.GetModuleIndexForAHighSpeedCounterAddress(hsc.Address, simulatedPlc);

				for (int j = 0; j < hsc.ReflexOutputs.Count; j++)
				{
					// The bounds checks skip counters and outputs that exist only in the simulated
					// PLC. Only reflex outputs already activated in the current PLC can cause a
					// conflict.
					if (currentPlc.Cpu.HighSpeedCounters.Count > i
					    && currentPlc.Cpu.HighSpeedCounters[i].ReflexOutputs.Count > j
					    && currentPlc.Cpu.HighSpeedCounters[i].ReflexOutputs[j].Activated)
					{
						var reflexOutput = hsc.ReflexOutputs[j];
						// With module index 0 and MappingIndex 2, the address is "%Q0.2". It is
						// looked up among the current CPU's digital outputs.
						string simulateReflexOutputAddress = String.Format("%Q{0}.{1}", moduleIndex, reflexOutput.MappingIndex);
						var existingReflexOutput = currentPlc.Cpu.DigitalOutputs.FirstOrDefault(output => output.Address == simulateReflexOutputAddress);
						if (existingReflexOutput != null)
						{
							// Usages mentioning %HSC are skipped. Each other usage of the output
							// adds one message naming the address, "%HSC" plus the counter index,
							// and that usage.
							foreach (var usage in existingReflexOutput.Usages.Where(s => !s.Contains("%HSC")))
							{
								reflexOutputConflicts.Add(String.Format(Resources.LocalizationResources.ConflictMessage, simulateReflexOutputAddress, "%HSC" + i, usage));
							}
						}
					}
				}
			}
			return reflexOutputConflicts;
		}

		/// <summary>
		/// Clean the memory object usage of the function blocks
		/// </summary>
		private static void CleanMemoryObjectsUsage(ProjectDescriptor currentProject)
		{
			// The consumers are copied to a list before ForEach runs over them.
			currentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is IMemoryObjectsConsumer).Cast<IMemoryObjectsConsumer>().
				ToList().
				ForEach(item => item.CleanMemoryObjectsUsage());

			// For each motion step, the first PTO block whose Address equals the step's Pto loses
			// the usage string built from the table index. It is the same string
			// UpdateMemoryObjectsUsage adds, so this removal undoes it.
			foreach (MotionTaskTable table in currentProject.SoftwareConfiguration.MotionTaskTables)
			{
				foreach (MotionStep motionStep in table.MotionSteps)
				{
					var ptoFunctionBlock =
						currentProject.SoftwareConfiguration.FunctionBlocks.Where(fb => fb is PtoFunctionBlockBase).Cast<PtoFunctionBlockBase>().
							FirstOrDefault(fb => fb.Address.Equals(motionStep.Pto));

					if (ptoFunctionBlock != null)
						ptoFunctionBlock.RemoveUsage(string.Format(CommonLocalizationResources.MotionTaskStepUsage, table.Index));
				}
			}
		}

		/// <summary>
		/// Updates the memory object usage of the function blocks
		/// </summary>
		private static void UpdateMemoryObjectsUsage(ProjectDescriptor currentProject)
		{
			// This mirrors CleanMemoryObjectsUsage: memory object usages are refreshed first, then
			// each motion step's PTO block gets back its table-index usage.
			currentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is IMemoryObjectsConsumer).
				Cast<IMemoryObjectsConsumer>().
				ToList().
				ForEach(item => item.UpdateMemoryObjectsUsage());

			foreach (MotionTaskTable table in currentProject.SoftwareConfiguration.MotionTaskTables)
			{
				foreach (MotionStep motionStep in table.MotionSteps)
				{
					var ptoFunctionBlock =
						currentProject.SoftwareConfiguration.FunctionBlocks.Where(fb => fb is PtoFunctionBlockBase).Cast<PtoFunctionBlockBase>().
							FirstOrDefault(fb => fb.Address.Equals(motionStep.Pto));

					// Steps whose Pto matches no PTO function block are skipped silently.
					if (ptoFunctionBlock != null)
						ptoFunctionBlock.AddUsage(string.Format(CommonLocalizationResources.MotionTaskStepUsage, table.Index));
				}
			}
		}
		
		public static void SetDefaultMasterTaskConfiguration(string defaultDeviceReference, ProjectDescriptor newProject)
		{
			var device = CatalogueService.GetCatalogueItem(defaultDeviceReference);
			if (device != null)
			{
				bool isXintu = CatalogHelper.IsXintuCpu(device);
				// isCpu excludes Xintu devices, so a Xintu device always takes the second branch
				// even if IsCpu also accepts it.
				bool isCpu = CatalogHelper.IsCpu(device) && !isXintu;
				if (isCpu)
				{
					// Periodic scan is turned off here, but the period is still set to 100.
					newProject.SoftwareConfiguration.MastTask.UsePeriodScanMode = false;
					newProject.SoftwareConfiguration.MastTask.PeriodScan = 100;
				}
				else if (isXintu)
				{
					// #SI_MASTA_SCANMODE 
					// with library above 2.1 : TMC3 CPU scan mode must be cyclic by default or with period 10 ms

					newProject.SoftwareConfiguration.MastTask.UsePeriodScanMode = true;
					// Xintu CPUs default to periodic scan with a 10 period.
					newProject.SoftwareConfiguration.MastTask.PeriodScan = 10;
				}
				else
				{
					// A catalogue device that is neither kind of CPU leaves the task untouched and
					// throws.
					throw new InvalidOperationException(String.Format("The Cpu '{0}' does not correspond to a known family.", defaultDeviceReference));
				}
			}
			else
			{
				// A reference the catalogue does not know also throws before the task is changed.
				throw new InvalidOperationException(String.Format("The Cpu '{0}' does not exist.", defaultDeviceReference));
			}
		}
	}
}
