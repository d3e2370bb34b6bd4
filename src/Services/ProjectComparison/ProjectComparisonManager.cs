/*
 * Compares a PC-side project with a PLC-side project. It fills four result containers: IL code per
 * task, software configuration, hardware configuration and display configuration. Each public
 * Compute method builds extractor views of both projects, tagged with the PC or PLC project type.
 * It then pairs the two sides object by object and feeds each pair to an overloaded
 * RunDiffProcess, which runs a DiffEngine over line strings. Results are read through the four
 * properties, which stay empty until the matching Compute method has run. A pair whose lines all
 * come back unchanged is stored as an empty list, so only differing objects carry entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCompareProjects;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison
{
	/// <summary>
	/// Holds both projects for its whole life. Each Compute method writes only its own diff
	/// container, so the four can be run independently.
	/// </summary>
	public class ProjectComparisonManager : IProjectComparisonManager
	{
		#region Members
		
		/// <summary>
		/// Per-task IL differences keyed by ProgramTreeItemType, rebuilt from scratch on each
		/// ComputeIlLines call.
		/// </summary>
		private readonly IlLinesDiff _ilLineDiffs;
		/// <summary>
		/// Software configuration differences keyed by ProgramTreeItemType.
		/// ComputeSoftwareConfiguration appends to these lists without clearing them first.
		/// </summary>
		private readonly SoftwareObjectsDiff _softwareConfigurationDiffs;
		/// <summary>
		/// Hardware differences split into four parts: CPU, extension modules keyed from 1,
		/// communication slots keyed 0-9, and cartridges.
		/// </summary>
		private readonly HardwareObjectsDiff _hardwareConfigurationDiffs;
		/// <summary>
		/// Display configuration differences keyed by DisplayReportType.
		/// </summary>
		private readonly DisplayObjectsDiff _displayConfigurationDiffs;

		#endregion

		#region Constructor

		/// <summary>
		/// Stores both projects as given and creates empty diff containers; no comparison runs
		/// until a Compute method is called.
		/// </summary>
		public ProjectComparisonManager(ProjectDescriptor pcProject, ProjectDescriptor plcProject)
		{
			_pcProjectCloned = pcProject;
			_plcProjectCloned = plcProject;
			_ilLineDiffs = new IlLinesDiff();
			_softwareConfigurationDiffs = new SoftwareObjectsDiff();
			_hardwareConfigurationDiffs = new HardwareObjectsDiff();
			_displayConfigurationDiffs = new DisplayObjectsDiff();
		}
		#endregion
		
		#region Properties

		/// <summary>
		/// Each task key maps to the concatenated diffs of all that task's POUs, in POU order.
		/// </summary>
		public IlLinesDiff IlLineDiffs
		{
			get { return _ilLineDiffs; }
		}

		public SoftwareObjectsDiff SoftwareConfigurationDiffs
		{
			get { return _softwareConfigurationDiffs; }
		}

		/// <summary>
		/// Filled only by ComputeHardwareConfiguration; its sub-containers gain keys only for
		/// objects found on at least one side.
		/// </summary>
		public HardwareObjectsDiff HardwareConfigurationDiffs
		{
			get { return _hardwareConfigurationDiffs; }
		}

		public DisplayObjectsDiff DisplayConfigurationDiffs
		{
			get { return _displayConfigurationDiffs; }
		}

		#endregion
			
		#region Methods

		/// <summary>
		/// Builds IL lines for both projects, then diffs each task's POUs pairwise by position and
		/// stores the joined results under the task's key.
		/// </summary>
		public void ComputeIlLines()
		{         
			// Two extractors are needed because each is tied to one project type; the same
			// extraction runs on each project.
			var pcIlExtractor = new IlCodeExtractor(ProjectType.PcProject);
			var plcIlExtractor = new IlCodeExtractor(ProjectType.PlcProject);
			// BuildIlLines fills each extractor before any of the Get...PouIlLineFormats getters
			// below is read.
			pcIlExtractor.BuildIlLines(_pcProjectCloned);      
			plcIlExtractor.BuildIlLines(_plcProjectCloned);

			// Clearing first discards the previous run's results so the task keys can be added
			// again.
			_ilLineDiffs.Clear();

			// Every task key is added even when neither project has POUs for it, which leaves an
			// empty list. Mast collects three groups in a fixed order (first, Grafcet, last), so
			// the report lists them in that order.
			_ilLineDiffs.Add(ProgramTreeItemType.TaskMast, new List<ReportIlLineDiff>());
			_ilLineDiffs[ProgramTreeItemType.TaskMast].AddRange(RunDiffProcess(pcIlExtractor.GetFirstMastPouIlLineFormats(), plcIlExtractor.GetFirstMastPouIlLineFormats()));
			_ilLineDiffs[ProgramTreeItemType.TaskMast].AddRange(RunDiffProcess(pcIlExtractor.GetGrafcetMastPouIlLineFormats(), plcIlExtractor.GetGrafcetMastPouIlLineFormats()));
			_ilLineDiffs[ProgramTreeItemType.TaskMast].AddRange(RunDiffProcess(pcIlExtractor.GetLastMastPouIlLineFormats(), plcIlExtractor.GetLastMastPouIlLineFormats()));

			_ilLineDiffs.Add(ProgramTreeItemType.TaskFree, new List<ReportIlLineDiff>());
			_ilLineDiffs[ProgramTreeItemType.TaskFree].AddRange(RunDiffProcess(pcIlExtractor.GetFreePouIlLineFormats(), plcIlExtractor.GetFreePouIlLineFormats()));

			_ilLineDiffs.Add(ProgramTreeItemType.TaskFast, new List<ReportIlLineDiff>());
			_ilLineDiffs[ProgramTreeItemType.TaskFast].AddRange(RunDiffProcess(pcIlExtractor.GetFastPouIlLineFormats().ToList(), plcIlExtractor.GetFastPouIlLineFormats().ToList()));

			_ilLineDiffs.Add(ProgramTreeItemType.TaskEvent, new List<ReportIlLineDiff>());
			_ilLineDiffs[ProgramTreeItemType.TaskEvent].AddRange(RunDiffProcess(pcIlExtractor.GetEventPouIlLineFormats(), plcIlExtractor.GetEventPouIlLineFormats()));

			_ilLineDiffs.Add(ProgramTreeItemType.TaskUserFunctionPou, new List<ReportIlLineDiff>());
			_ilLineDiffs[ProgramTreeItemType.TaskUserFunctionPou].AddRange(RunDiffProcess(pcIlExtractor.GetUserFunctionPouIlLineFormats(), plcIlExtractor.GetUserFunctionPouIlLineFormats()));

			_ilLineDiffs.Add(ProgramTreeItemType.TaskUserFunctionBlockPou, new List<ReportIlLineDiff>());
			_ilLineDiffs[ProgramTreeItemType.TaskUserFunctionBlockPou].AddRange(RunDiffProcess(pcIlExtractor.GetUserFunctionBlockPouIlLineFormats(), plcIlExtractor.GetUserFunctionBlockPouIlLineFormats()));
		}

		/// <summary>
		/// Extracts both software configurations and merges their per-type differences into the
		/// shared container. Nothing is cleared here, so a second call appends to the lists left by
		/// the first.
		/// </summary>
		public void ComputeSoftwareConfiguration()
		{
			var pcCfgExtractor = new ConfigurationExtractor(ProjectType.PcProject);
			var plcCfgExtractor = new ConfigurationExtractor(ProjectType.PlcProject);
			SoftwareObjectsConfiguration pcSoftwareConfiguration = pcCfgExtractor.GetProjectSoftwareConfiguration(_pcProjectCloned);
			SoftwareObjectsConfiguration plcSoftwareConfiguration = plcCfgExtractor.GetProjectSoftwareConfiguration(_plcProjectCloned);

			ComputeSoftwareDifferences(_softwareConfigurationDiffs, pcSoftwareConfiguration, plcSoftwareConfiguration);
		}

		/// <summary>
		/// Compares hardware in four passes: the CPU, numbered extension modules, ten communication
		/// slots holding bus couplers and device modules, and the two cartridges. Objects whose
		/// references match on both sides get a full configuration diff. A mismatched or one-sided
		/// object is reduced to a short list of reference (and optional flag) lines and is reported
		/// only through those.
		/// </summary>
		public void ComputeHardwareConfiguration()
		{
			var pcCfgExtractor = new ConfigurationExtractor(ProjectType.PcProject);
			var plcCfgExtractor = new ConfigurationExtractor(ProjectType.PlcProject);
			HardwareObjectsConfiguration pcHardwareConfiguration = pcCfgExtractor.GetProjectHardwareConfiguration(_pcProjectCloned);
			HardwareObjectsConfiguration plcHardwareConfiguration = plcCfgExtractor.GetProjectHardwareConfiguration(_plcProjectCloned);

			var pcCpuConfiguration = pcHardwareConfiguration.CpuConfiguration;
			var plcCpuConfiguration = plcHardwareConfiguration.CpuConfiguration;
			// The CPU reference is added to each side as an extra CpuDevice object with index 0. A
			// different CPU therefore shows up as a changed Reference line in the same CPU diff.
			var pcCpuInformations = new ConfigurationDatas(LocalizationResources.Reference, _pcProjectCloned.HardwareConfiguration.Plc.Cpu.Reference);
			pcCpuConfiguration.Add(ConfigurationViewType.CpuDevice, new List<ConfigurationObjectContext>());
			pcCpuConfiguration[ConfigurationViewType.CpuDevice].Add(new ConfigurationObjectContext(0, new List<ConfigurationDatas>() { pcCpuInformations }));
			var plcCpuInformations = new ConfigurationDatas(LocalizationResources.Reference, _plcProjectCloned.HardwareConfiguration.Plc.Cpu.Reference);
			plcCpuConfiguration.Add(ConfigurationViewType.CpuDevice, new List<ConfigurationObjectContext>());
			plcCpuConfiguration[ConfigurationViewType.CpuDevice].Add(new ConfigurationObjectContext(0, new List<ConfigurationDatas>() { plcCpuInformations }));
			// The CPU is always diffed, with no reference-matching step, because both sides always
			// have a CpuDevice entry after the lines above.
			ComputeHardwareDifferences(_hardwareConfigurationDiffs.CpuConfiguration, pcCpuConfiguration, plcCpuConfiguration);

			int maxPcExtensionModules = pcHardwareConfiguration.ExtensionsConfiguration.Count;
			int maxPlcExtensionModules = plcHardwareConfiguration.ExtensionsConfiguration.Count;

			// When neither project has extension modules, ExtensionsConfiguration gets no entries
			// at all.
			if(maxPcExtensionModules > 0 || maxPlcExtensionModules > 0)
			{
				int maxExtensionModules = Math.Max(maxPcExtensionModules, maxPlcExtensionModules);
                                // The loop runs from 1 to max because ExtensionsConfiguration is
                                // keyed from 1, while module objects carry a 0-based Index (hence
                                // moduleIndex - 1 below). Example: a PC with 3 modules and a PLC
                                // with 1 gives max 3. For keys 2 and 3 the PLC module is null, so
                                // those keys take the reference-only branch.
                                for (int moduleIndex = 1; moduleIndex <= maxExtensionModules; moduleIndex++)
                                {
                                   _hardwareConfigurationDiffs.ExtensionsConfiguration.Add(moduleIndex, new DeviceObjectsDiff());

					// Expanders are skipped; only the non-expander module at this position is
					// compared.
					ModuleExtensionObject pcModule = _pcProjectCloned.HardwareConfiguration.Plc.Extensions.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex - 1);
					ModuleExtensionObject plcModule = _plcProjectCloned.HardwareConfiguration.Plc.Extensions.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex - 1);
                                        // A full diff requires both sides to have a module with
                                        // the same non-empty reference. Both extractor
                                        // configurations are then indexed by moduleIndex, so each
                                        // is expected to hold that key.
                                        if(pcModule != null && !string.IsNullOrEmpty(pcModule.Reference) && plcModule != null && !string.IsNullOrEmpty(plcModule.Reference) && pcModule.Reference.Equals(plcModule.Reference))						
                                   {
						var pcModuleConfiguration = pcHardwareConfiguration.ExtensionsConfiguration[moduleIndex];
						var plcModuleConfiguration = plcHardwareConfiguration.ExtensionsConfiguration[moduleIndex];
						ComputeHardwareDifferences(_hardwareConfigurationDiffs.ExtensionsConfiguration[moduleIndex], pcModuleConfiguration, plcModuleConfiguration);
					}
					else
					{
						// Reference-only path. A missing side contributes an empty list, so its
						// counterpart's two lines come out as DeleteSource (PC only) or
						// AddDestination (PLC only). Two different references are compared line by
						// line.
						List<ConfigurationDatas> pcModuleInformations = new List<ConfigurationDatas>(), plcModuleCInformations = new List<ConfigurationDatas>();
						if(pcModule != null)
						{
							pcModuleInformations.Add(new ConfigurationDatas(LocalizationResources.Reference, pcModule.Reference));
							pcModuleInformations.Add(new ConfigurationDatas(LocalizationResources.lblOptionalModule, pcModule.IsOptionnal ? LocalizationResources.Yes : LocalizationResources.No));
						}

						if(plcModule != null)
						{
							plcModuleCInformations.Add(new ConfigurationDatas(LocalizationResources.Reference, plcModule.Reference));
							plcModuleCInformations.Add(new ConfigurationDatas(LocalizationResources.lblOptionalModule, plcModule.IsOptionnal ? LocalizationResources.Yes : LocalizationResources.No));
						}

						_hardwareConfigurationDiffs.ExtensionsConfiguration[moduleIndex].Add(ConfigurationViewType.Module, RunDiffProcess(pcModuleInformations, plcModuleCInformations).ToList());
					}
                                }
			}

			// Ten slots, used as CompareProjectsType values 0-9, form five pairs. 0-1 read
			// Cartridge1's additional serial line, 2-3 Cartridge2's, 4-5 the CPU's ModbusTcpSlave
			// devices, 6-7 the PLC serial line, and 8-9 the CPU's additional serial line. Within a
			// pair, the slot minus the pair's first value selects the device; for example, slot 5
			// reads ModbusTcpSlave device 1.
			for(int i = 0; i < 10; ++i)
			{
				var subDeviceObjectsDiff = new Dictionary<CompareProjectsType, DeviceObjectsDiff>();

				Dictionary<CompareProjectsType, DeviceObjectsConfiguration> pcSubConfiguration = null, plcSubConfiguration = null;
				// A slot missing from a project gets a placeholder holding an empty BusCoupler
				// Module list, so the lookups below work on both sides.
				if(!pcHardwareConfiguration.BusCouplersConfiguration.TryGetValue((CompareProjectsType)i, out pcSubConfiguration))
				{
					pcSubConfiguration = new Dictionary<CompareProjectsType, DeviceObjectsConfiguration>();
					pcSubConfiguration.Add(CompareProjectsType.BusCoupler, new DeviceObjectsConfiguration());
					pcSubConfiguration[CompareProjectsType.BusCoupler].Add(ConfigurationViewType.Module, new List<ConfigurationObjectContext>());
				}

				if(!plcHardwareConfiguration.BusCouplersConfiguration.TryGetValue((CompareProjectsType)i, out plcSubConfiguration))
				{
					plcSubConfiguration = new Dictionary<CompareProjectsType, DeviceObjectsConfiguration>();
					plcSubConfiguration.Add(CompareProjectsType.BusCoupler, new DeviceObjectsConfiguration());
					plcSubConfiguration[CompareProjectsType.BusCoupler].Add(ConfigurationViewType.Module, new List<ConfigurationObjectContext>());
				}

				// A full diff runs only when both sides have bus-coupler module contexts.
				// Otherwise the contexts of each side are flattened into one list per side and
				// compared as plain lines.
				if(pcSubConfiguration != null && pcSubConfiguration[CompareProjectsType.BusCoupler][ConfigurationViewType.Module].Count != 0
				&& plcSubConfiguration != null && plcSubConfiguration[CompareProjectsType.BusCoupler][ConfigurationViewType.Module].Count != 0)
				{
					subDeviceObjectsDiff.Add(CompareProjectsType.BusCoupler, new DeviceObjectsDiff());
					ComputeHardwareDifferences(subDeviceObjectsDiff[CompareProjectsType.BusCoupler], pcSubConfiguration[CompareProjectsType.BusCoupler], plcSubConfiguration[CompareProjectsType.BusCoupler]);
				}
				else
				{
					var pcSubConfigurationList = new List<ConfigurationDatas>();
					var plcSubConfigurationList = new List<ConfigurationDatas>();

					// These lookups index BusCoupler and Module directly, so a slot entry taken
					// from BusCouplersConfiguration is expected to hold both keys.
					if(pcSubConfiguration[CompareProjectsType.BusCoupler][ConfigurationViewType.Module].Count != 0)
					{
						foreach(ConfigurationObjectContext subConfContext in pcSubConfiguration[CompareProjectsType.BusCoupler][ConfigurationViewType.Module])
						{
							pcSubConfigurationList.AddRange(subConfContext.Configurations);
						}
					}
					if(plcSubConfiguration[CompareProjectsType.BusCoupler][ConfigurationViewType.Module].Count != 0)
					{
						foreach(ConfigurationObjectContext subConfContext in plcSubConfiguration[CompareProjectsType.BusCoupler][ConfigurationViewType.Module])
						{
							plcSubConfigurationList.AddRange(subConfContext.Configurations);
						}
					}

					// When neither side has any bus-coupler data, no BusCoupler key is added for
					// this slot.
					if(pcSubConfigurationList.Count > 0 || plcSubConfigurationList.Count > 0)
					{
						subDeviceObjectsDiff.Add(CompareProjectsType.BusCoupler, new DeviceObjectsDiff());
						subDeviceObjectsDiff[CompareProjectsType.BusCoupler].Add(ConfigurationViewType.Module, RunDiffProcess(pcSubConfigurationList, plcSubConfigurationList).ToList());
					}
				}

				// Every key other than BusCoupler is treated as a communication-device module of
				// this slot. Only the counts of these keys are used to size the loop below; the
				// modules themselves are looked up in the project by position.
				var pcSubCommunicationsConfiguration = pcSubConfiguration.Where(cfg => cfg.Key != CompareProjectsType.BusCoupler).ToDictionary(cfg => cfg.Key, cfg => cfg.Value);
				var plcSubCommunicationsConfiguration = plcSubConfiguration.Where(cfg => cfg.Key != CompareProjectsType.BusCoupler).ToDictionary(cfg => cfg.Key, cfg => cfg.Value);

				int maxPcComDevices = pcSubCommunicationsConfiguration.Count;
				int maxPlcComDevices = plcSubCommunicationsConfiguration.Count;
				if(maxPcComDevices > 0 || maxPlcComDevices > 0)
				{
					int maxComModules = Math.Max(maxPcComDevices, maxPlcComDevices);
					// Result keys are the 0-based position plus 11; for example, moduleIndex 2
					// gives key value 13. The project lookup matches the module's own Index
					// against moduleIndex directly, with no minus one as used for extension
					// modules.
					for(int moduleIndex = 0; moduleIndex < maxComModules; moduleIndex++)
					{
						var moduleCompareType = (CompareProjectsType)(moduleIndex + 11);
						subDeviceObjectsDiff.Add(moduleCompareType, new DeviceObjectsDiff());

						ModuleExtensionObject pcCommunicationDeviceModule = null, plcCommunicationDeviceModule = null;
						// Each branch checks that the optional path exists (cartridge or
						// additional serial line) and that the device index is within the device
						// count before indexing. If not, the module stays null for that side.
						if(i == 0 || i == 1)
						{
							var pcFirstDeviceIndex = i;
							if(_pcProjectCloned.HardwareConfiguration.Plc.Cartridge1 != null && _pcProjectCloned.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration != null && pcFirstDeviceIndex < _pcProjectCloned.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity.Devices.Count)
							{
								pcCommunicationDeviceModule = _pcProjectCloned.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity.Devices[pcFirstDeviceIndex].ModulesExtensionObject.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex);
							}

							var plcFirstDeviceIndex = i;
							if(_plcProjectCloned.HardwareConfiguration.Plc.Cartridge1 != null && _plcProjectCloned.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration != null && plcFirstDeviceIndex < _plcProjectCloned.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity.Devices.Count)
							{
								plcCommunicationDeviceModule = _plcProjectCloned.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity.Devices[plcFirstDeviceIndex].ModulesExtensionObject.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex);
							}
						}
						else if(i == 2 || i == 3)
						{
							var pcSecondDeviceIndex = i - 2;
							if(_pcProjectCloned.HardwareConfiguration.Plc.Cartridge2 != null && _pcProjectCloned.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration != null && pcSecondDeviceIndex < _pcProjectCloned.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity.Devices.Count)
							{
								pcCommunicationDeviceModule = _pcProjectCloned.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity.Devices[pcSecondDeviceIndex].ModulesExtensionObject.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex);
							}

							var plcSecondDeviceIndex = i - 2;
							if(_plcProjectCloned.HardwareConfiguration.Plc.Cartridge2 != null && _plcProjectCloned.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration != null && plcSecondDeviceIndex < _plcProjectCloned.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity.Devices.Count)
							{
								plcCommunicationDeviceModule = _plcProjectCloned.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity.Devices[plcSecondDeviceIndex].ModulesExtensionObject.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex);
							}
						}
						else if(i == 4 || i == 5)
						{
							var pcEthernetDeviceIndex = i - 4;
							// This branch and the serial-line branch check only the device count,
							// so EthernetConfiguration, ModbusTcpSlave and SerialLineConfiguration
							// are expected to be present on both projects.
							if(pcEthernetDeviceIndex < _pcProjectCloned.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices.Count)
							{
								pcCommunicationDeviceModule = _pcProjectCloned.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices[pcEthernetDeviceIndex].ModulesExtensionObject.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex);
							}

							var plcEthernetDeviceIndex = i - 4;
							if(plcEthernetDeviceIndex < _plcProjectCloned.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices.Count)
							{
								plcCommunicationDeviceModule = _plcProjectCloned.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices[plcEthernetDeviceIndex].ModulesExtensionObject.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex);
							}
						}
						else if(i == 6 || i == 7)
						{
							var pcSerialLineDevice = i - 6;
							if(pcSerialLineDevice < _pcProjectCloned.HardwareConfiguration.Plc.SerialLineConfiguration.IoScannerEntity.Devices.Count)
							{
								pcCommunicationDeviceModule = _pcProjectCloned.HardwareConfiguration.Plc.SerialLineConfiguration.IoScannerEntity.Devices[pcSerialLineDevice].ModulesExtensionObject.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex);
							}

							var plcSerialLineDevice = i - 6;
							if(plcSerialLineDevice < _plcProjectCloned.HardwareConfiguration.Plc.SerialLineConfiguration.IoScannerEntity.Devices.Count)
							{
								plcCommunicationDeviceModule = _plcProjectCloned.HardwareConfiguration.Plc.SerialLineConfiguration.IoScannerEntity.Devices[plcSerialLineDevice].ModulesExtensionObject.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex);
							}
						}
						else if(i == 8 || i == 9)
						{								
							var pcUsbDevice = i - 8;
							if(_pcProjectCloned.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration != null && pcUsbDevice < _pcProjectCloned.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.Devices.Count)
							{
								pcCommunicationDeviceModule = _pcProjectCloned.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.Devices[pcUsbDevice].ModulesExtensionObject.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex);
							}	

							var plcUsbDevice = i - 8;
							if(_plcProjectCloned.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration != null && plcUsbDevice < _plcProjectCloned.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.Devices.Count)
							{
								plcCommunicationDeviceModule = _plcProjectCloned.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.Devices[plcUsbDevice].ModulesExtensionObject.FirstOrDefault(m => !m.IsExpander && m.Index == moduleIndex);
							}	
						}

						// Same matching rule as extension modules. With the same non-empty
						// reference on both sides, both sub-configurations must contain
						// moduleCompareType for the full diff.
						if(pcCommunicationDeviceModule != null && !string.IsNullOrEmpty(pcCommunicationDeviceModule.Reference) && plcCommunicationDeviceModule != null && !string.IsNullOrEmpty(plcCommunicationDeviceModule.Reference) && pcCommunicationDeviceModule.Reference.Equals(plcCommunicationDeviceModule.Reference))
						{
							var pcModuleConfiguration = pcSubConfiguration[moduleCompareType];
							var plcModuleConfiguration = plcSubConfiguration[moduleCompareType];
							ComputeHardwareDifferences(subDeviceObjectsDiff[moduleCompareType], pcModuleConfiguration, plcModuleConfiguration);
						}
						else
						{
							// Reference-only comparison as for extension modules: reference and
							// optional-flag lines, empty for a side without the module.
							var pcCommunicationDeviceModuleInformations = new List<ConfigurationDatas>();
							var plcCommunicationDeviceModuleInformations = new List<ConfigurationDatas>();
							if(pcCommunicationDeviceModule != null)
							{
								pcCommunicationDeviceModuleInformations.Add(new ConfigurationDatas(LocalizationResources.Reference, pcCommunicationDeviceModule.Reference));
								pcCommunicationDeviceModuleInformations.Add(new ConfigurationDatas(LocalizationResources.lblOptionalModule, pcCommunicationDeviceModule.IsOptionnal ? LocalizationResources.Yes : LocalizationResources.No));
							}

							if(plcCommunicationDeviceModule != null)
							{
								plcCommunicationDeviceModuleInformations.Add(new ConfigurationDatas(LocalizationResources.Reference, plcCommunicationDeviceModule.Reference));
								plcCommunicationDeviceModuleInformations.Add(new ConfigurationDatas(LocalizationResources.lblOptionalModule, plcCommunicationDeviceModule.IsOptionnal ? LocalizationResources.Yes : LocalizationResources.No));
							}
							subDeviceObjectsDiff[moduleCompareType].Add(ConfigurationViewType.Module, RunDiffProcess(pcCommunicationDeviceModuleInformations, plcCommunicationDeviceModuleInformations).ToList());
						}
					}
				}
				// Every slot 0-9 gets an entry, which is an empty dictionary when nothing was
				// found on either side.
				_hardwareConfigurationDiffs.BusCouplersConfiguration.Add((CompareProjectsType)i, subDeviceObjectsDiff);
			}

                        // A cartridge entry is created only if at least one project has that
                        // cartridge with a non-empty reference. Otherwise CartridgesConfiguration
                        // gets no Cartridge1 key.
                        if ((_pcProjectCloned.HardwareConfiguration.Plc.Cartridge1 != null && !string.IsNullOrEmpty(_pcProjectCloned.HardwareConfiguration.Plc.Cartridge1.Reference)) || (_plcProjectCloned.HardwareConfiguration.Plc.Cartridge1 != null && !string.IsNullOrEmpty(_plcProjectCloned.HardwareConfiguration.Plc.Cartridge1.Reference)))
				{
				_hardwareConfigurationDiffs.CartridgesConfiguration.Add(ModuleHardwareTreeItemType.Cartridge1, new DeviceObjectsDiff());

				// A full diff of the cartridge's configuration runs only when both references are
				// non-empty and equal.
				if (_pcProjectCloned.HardwareConfiguration.Plc.Cartridge1 != null && !string.IsNullOrEmpty(_pcProjectCloned.HardwareConfiguration.Plc.Cartridge1.Reference) && _plcProjectCloned.HardwareConfiguration.Plc.Cartridge1 != null && !string.IsNullOrEmpty(_plcProjectCloned.HardwareConfiguration.Plc.Cartridge1.Reference) && _pcProjectCloned.HardwareConfiguration.Plc.Cartridge1.Reference.Equals(_plcProjectCloned.HardwareConfiguration.Plc.Cartridge1.Reference))
				{
					var pcSoftwareConfiguration = pcHardwareConfiguration.CartridgesConfiguration[ModuleHardwareTreeItemType.Cartridge1];
					var plcSoftwareConfiguration = plcHardwareConfiguration.CartridgesConfiguration[ModuleHardwareTreeItemType.Cartridge1];
					ComputeHardwareDifferences(_hardwareConfigurationDiffs.CartridgesConfiguration[ModuleHardwareTreeItemType.Cartridge1], pcSoftwareConfiguration, plcSoftwareConfiguration);
					}
					else
					{
					// Otherwise only the references are compared, under the Cartridge1 view. A
					// side without a cartridge object contributes an empty list.
					var pcCartridgeInformations = new List<ConfigurationDatas>();
					var plcCartridgeInformations = new List<ConfigurationDatas>();
					if (_pcProjectCloned.HardwareConfiguration.Plc.Cartridge1 != null)
					{
						pcCartridgeInformations.Add(new ConfigurationDatas(LocalizationResources.Reference, _pcProjectCloned.HardwareConfiguration.Plc.Cartridge1.Reference));
					}

					if (_plcProjectCloned.HardwareConfiguration.Plc.Cartridge1 != null)
					{
						plcCartridgeInformations.Add(new ConfigurationDatas(LocalizationResources.Reference, _plcProjectCloned.HardwareConfiguration.Plc.Cartridge1.Reference));
					}

					_hardwareConfigurationDiffs.CartridgesConfiguration[ModuleHardwareTreeItemType.Cartridge1].Add(ConfigurationViewType.Cartridge1, RunDiffProcess(pcCartridgeInformations, plcCartridgeInformations).ToList());
					}
				}

                        // Same rules as Cartridge1, applied to Cartridge2 with its own view key.
                        if ((_pcProjectCloned.HardwareConfiguration.Plc.Cartridge2 != null && !string.IsNullOrEmpty(_pcProjectCloned.HardwareConfiguration.Plc.Cartridge2.Reference)) || (_plcProjectCloned.HardwareConfiguration.Plc.Cartridge2 != null && !string.IsNullOrEmpty(_plcProjectCloned.HardwareConfiguration.Plc.Cartridge2.Reference)))
				{
				_hardwareConfigurationDiffs.CartridgesConfiguration.Add(ModuleHardwareTreeItemType.Cartridge2, new DeviceObjectsDiff());

				if (_pcProjectCloned.HardwareConfiguration.Plc.Cartridge2 != null && !string.IsNullOrEmpty(_pcProjectCloned.HardwareConfiguration.Plc.Cartridge2.Reference) && _plcProjectCloned.HardwareConfiguration.Plc.Cartridge2 != null && !string.IsNullOrEmpty(_plcProjectCloned.HardwareConfiguration.Plc.Cartridge2.Reference) && _pcProjectCloned.HardwareConfiguration.Plc.Cartridge2.Reference.Equals(_plcProjectCloned.HardwareConfiguration.Plc.Cartridge2.Reference))
				{
					var pcSoftwareConfiguration = pcHardwareConfiguration.CartridgesConfiguration[ModuleHardwareTreeItemType.Cartridge2];
					var plcSoftwareConfiguration = plcHardwareConfiguration.CartridgesConfiguration[ModuleHardwareTreeItemType.Cartridge2];
					ComputeHardwareDifferences(_hardwareConfigurationDiffs.CartridgesConfiguration[ModuleHardwareTreeItemType.Cartridge2], pcSoftwareConfiguration, plcSoftwareConfiguration);
					}
					else
					{
					var pcCartridgeInformations = new List<ConfigurationDatas>();
					var plcCartridgeInformations = new List<ConfigurationDatas>();
					if (_pcProjectCloned.HardwareConfiguration.Plc.Cartridge2 != null)
					{
						pcCartridgeInformations.Add(new ConfigurationDatas(LocalizationResources.Reference, _pcProjectCloned.HardwareConfiguration.Plc.Cartridge2.Reference));
					}

					if (_plcProjectCloned.HardwareConfiguration.Plc.Cartridge2 != null)
					{
						plcCartridgeInformations.Add(new ConfigurationDatas(LocalizationResources.Reference, _plcProjectCloned.HardwareConfiguration.Plc.Cartridge2.Reference));
					}

					_hardwareConfigurationDiffs.CartridgesConfiguration[ModuleHardwareTreeItemType.Cartridge2].Add(ConfigurationViewType.Cartridge2, RunDiffProcess(pcCartridgeInformations, plcCartridgeInformations).ToList());
				}
			}
		}

		/// <summary>
		/// Extracts both display configurations and merges their per-type differences into the
		/// display container; nothing is cleared first.
		/// </summary>
		public void ComputeDisplayConfiguration()
		{
			var pcCfgExtractor = new ConfigurationExtractor(ProjectType.PcProject);
			var plcCfgExtractor = new ConfigurationExtractor(ProjectType.PlcProject);
			DisplayObjectsConfiguration pcDisplayConfiguration = pcCfgExtractor.GetProjectDisplayConfiguration(_pcProjectCloned);
			DisplayObjectsConfiguration plcDisplayConfiguration = plcCfgExtractor.GetProjectDisplayConfiguration(_plcProjectCloned);

			ComputeDisplayDifferences(_displayConfigurationDiffs, pcDisplayConfiguration, plcDisplayConfiguration);
		}
		#endregion

		#region Private
		#region Diff Il Lines

		/// <summary>
		/// Specific overload method in case of Il lines comparison.
		/// A task (mast, fast, etc) is a set of Pous.
		/// Each pous is a set of Il lines -> that's why we browse the List<List<IlLineFormat>> in paremeter and for each used RunDiffProcess(List<IlLineFormat>...).
		/// </summary>
		private static IEnumerable<ReportIlLineDiff> RunDiffProcess(IEnumerable<IEnumerable<IlLineFormat>> pcAllPouIlCode, IEnumerable<IEnumerable<IlLineFormat>> plcAllPouIlCode)
		{
			// POUs are paired by position, not by name: the n-th PC POU is diffed against the n-th
			// PLC POU. Example: a PC with 3 POUs and a PLC with 2 gives three diffs. The last one
			// is against an empty list, so every line of the third PC POU is reported as
			// DeleteSource.
			var diffs = new List<ReportIlLineDiff>();
			int maxPouLength = Math.Max(pcAllPouIlCode.Count(), plcAllPouIlCode.Count());

			for(int pouIndex = 0; pouIndex < maxPouLength; pouIndex++)
			{
				var pcPouIlCode = new List<IlLineFormat>();
				var plcPouIlCode = new List<IlLineFormat>();

				if(pouIndex < pcAllPouIlCode.Count())
				{
					pcPouIlCode.AddRange(pcAllPouIlCode.ElementAt(pouIndex));
				}

				if(pouIndex < plcAllPouIlCode.Count())
				{
					plcPouIlCode.AddRange(plcAllPouIlCode.ElementAt(pouIndex));
				}

				// pcPouIlCode is a List<IlLineFormat>, so this call resolves to the per-POU
				// overload and not back to this one.
				diffs.AddRange(RunDiffProcess(pcPouIlCode, plcPouIlCode));
			}
			return diffs;
		}

		/// <summary>
		/// Specific overload method in case of Il lines comparison.
		/// A POU is the basic item for a Il line set.
		/// </summary>
		private static IEnumerable<ReportIlLineDiff> RunDiffProcess(List<IlLineFormat> pcIlCode, List<IlLineFormat> plcIlCode)
		{
			// Lines are matched on FullLine but reported with IlCode. Protected lines never show
			// code; a protected POU is represented by code-less entries whose title carries the
			// localized protected suffix.
			var diffs = new List<ReportIlLineDiff>();

			// Calling generic diff engine
			var engine = new DiffEngine();
			// PC is the source side and PLC the destination. AddDestination therefore means a line
			// found only in the PLC project, and DeleteSource a line found only in the PC project.
			engine.ProcessDiff(new DiffList(pcIlCode.Select(i => i.FullLine)), new DiffList(plcIlCode.Select(i => i.FullLine)));

                        string protectedDiffComparisonLbl = " (" + LocalizationResources.ProtectedDiffComparisonLbl + ")";
			
			foreach (var svcDiff in engine.DiffReport())
			{
				switch (svcDiff.Status)
				{
					case DiffResultSpanStatus.NoChange:
						for (int i = 0; i < svcDiff.Length; i++)
						{
							// SourceIndex and DestIndex are span starts in the PC and PLC lists.
							// For NoChange and Replace, a span covers Length lines on both sides.
							var pcIlLine = pcIlCode.ElementAt(svcDiff.SourceIndex + i);
							var plcIlLine = plcIlCode.ElementAt(svcDiff.DestIndex + i);
						    // A pair is shown with code only when neither line is protected. If
						    // either is protected, a code-less entry titled after the PC line's
						    // POU is added instead, subject to CanAddDiffInProtectedPou.
						    if (!pcIlLine.IsProtected && !plcIlLine.IsProtected)
						    {
						        diffs.Add(new ReportIlLineDiff(pcIlLine.IlCode, plcIlLine.IlCode, svcDiff.Status, pcIlLine.PouTitle, pcIlLine.RungTitle));
						    }
						    else if (CanAddDiffInProtectedPou(diffs, pcIlLine, plcIlLine, protectedDiffComparisonLbl))
						    {
						        diffs.Add(new ReportIlLineDiff(null, null, svcDiff.Status, pcIlLine.PouTitle + protectedDiffComparisonLbl, pcIlLine.RungTitle));
						    }
						}
						break;
					case DiffResultSpanStatus.Replace:
						for (int i = 0; i < svcDiff.Length; i++)
						{
							var pcIlLine = pcIlCode.ElementAt(svcDiff.SourceIndex + i);
							var plcIlLine = plcIlCode.ElementAt(svcDiff.DestIndex + i);
						    if (!pcIlLine.IsProtected && !plcIlLine.IsProtected)
						    {
						        diffs.Add(new ReportIlLineDiff(pcIlLine.IlCode, plcIlLine.IlCode, svcDiff.Status, pcIlLine.PouTitle, pcIlLine.RungTitle));
						    }
						    else if (CanAddDiffInProtectedPou(diffs, pcIlLine, plcIlLine, protectedDiffComparisonLbl))
						    {
						        diffs.Add(new ReportIlLineDiff(null, null, svcDiff.Status, pcIlLine.PouTitle + protectedDiffComparisonLbl, pcIlLine.RungTitle));
						    }
						}
						break;
					case DiffResultSpanStatus.AddDestination:
						for (int i = 0; i < svcDiff.Length; i++)
						{
							var plcIlLine = plcIlCode.ElementAt(svcDiff.DestIndex + i);
						    if (!plcIlLine.IsProtected)
						    {
						        // String.Empty on the PC side marks a line absent from the PC
						        // project, while protected entries use null for both texts.
						        diffs.Add(new ReportIlLineDiff(String.Empty, plcIlLine.IlCode, svcDiff.Status, plcIlLine.PouTitle, plcIlLine.RungTitle));
						    }
						    else if (CanAddDiffInProtectedPou(diffs, null, plcIlLine, protectedDiffComparisonLbl))
						    {
						        diffs.Add(new ReportIlLineDiff(null, null, svcDiff.Status, plcIlLine.PouTitle + protectedDiffComparisonLbl, plcIlLine.RungTitle));
                            }
						}
						break;
					case DiffResultSpanStatus.DeleteSource:
						for (int i = 0; i < svcDiff.Length; i++)
						{
							var pcIlLine = pcIlCode.ElementAt(svcDiff.SourceIndex + i);
						    if (!pcIlLine.IsProtected)
						    {
						        diffs.Add(new ReportIlLineDiff(pcIlLine.IlCode, String.Empty, svcDiff.Status, pcIlLine.PouTitle, pcIlLine.RungTitle));
						    }
						    else if (CanAddDiffInProtectedPou(diffs, pcIlLine, null, protectedDiffComparisonLbl))
						    {
						        diffs.Add(new ReportIlLineDiff(null, null, svcDiff.Status, pcIlLine.PouTitle + protectedDiffComparisonLbl, pcIlLine.RungTitle));
						    }
						}
						break;
					default:
						{
							// Any status other than the four handled ones throws.
							throw new NotImplementedException();
						}
				}
			}

		    // A POU with no change at all is dropped entirely, including its protected entries.
		    // All is true on an empty list, so Clear is harmless there. When any line changed, the
		    // unchanged lines are kept around it.
		    if (diffs.All(l => l.Status == DiffResultSpanStatus.NoChange))
		    {
		        diffs.Clear();
		    }

			return diffs;
		}

	    /// <summary>
	    /// Allows another entry for a protected POU while every entry already recorded under its
	    /// suffixed title is NoChange; once a changed entry exists, no more are added. Example:
	    /// protected lines NoChange, NoChange, Replace, Replace give entries NoChange, NoChange,
	    /// Replace, and the fourth is refused. The title comes from the PC line when present, else
	    /// the PLC line, so at least one must be non-null. listDiffs holds only the current POU
	    /// pair's results.
	    /// </summary>
	    private static bool CanAddDiffInProtectedPou(IEnumerable<ReportIlLineDiff> listDiffs, IlLineFormat sourceIlCode, IlLineFormat targetIlCode, string protectedDiffComparisonLbl)
	    {
	        var ilCode = (sourceIlCode ?? targetIlCode);
	        return listDiffs.All(diff => diff.PouTitle != ilCode.PouTitle + protectedDiffComparisonLbl || 
	            (diff.PouTitle == ilCode.PouTitle + protectedDiffComparisonLbl && diff.Status == DiffResultSpanStatus.NoChange));
	    }

	    #endregion

		#region Diff Configuration

		/// <summary>
		/// Specific overload method in case of Configuration comparison.
		/// A configuration could contain a complexe type like List<ConfigurationData>
		/// </summary>
		private static IEnumerable<ReportConfigurationDiff> RunDiffProcess(List<ConfigurationDatas> pcConfigurations, List<ConfigurationDatas> plcConfiguration)
		{
			// Compares lines by ConfigurationString but reports the whole ConfigurationDatas
			// objects. A line present on only one side is paired with a new empty
			// ConfigurationDatas.
			var diffs = new List<ReportConfigurationDiff>();

			var engine = new DiffEngine();
			engine.ProcessDiff(new DiffList(pcConfigurations.Select(c => c.ConfigurationString)), new DiffList(plcConfiguration.Select(c => c.ConfigurationString)));

			foreach (var svcDiff in engine.DiffReport())
			{
				switch (svcDiff.Status)
				{
					case DiffResultSpanStatus.NoChange:
						for (int i = 0; i < svcDiff.Length; i++)
						{
							var pcSoftwareConfiguration = pcConfigurations.ElementAt(svcDiff.SourceIndex + i);
							var plcSoftwareConfiguration = plcConfiguration.ElementAt(svcDiff.DestIndex + i);
							diffs.Add(new ReportConfigurationDiff(pcSoftwareConfiguration, plcSoftwareConfiguration, svcDiff.Status));
						}
						break;
					case DiffResultSpanStatus.Replace:
						for (int i = 0; i < svcDiff.Length; i++)
						{
							var pcSoftwareConfiguration = pcConfigurations.ElementAt(svcDiff.SourceIndex + i);
							var plcSoftwareConfiguration = plcConfiguration.ElementAt(svcDiff.DestIndex + i);
							diffs.Add(new ReportConfigurationDiff(pcSoftwareConfiguration, plcSoftwareConfiguration, svcDiff.Status));
						}
						break;
					case DiffResultSpanStatus.AddDestination:
						for (int i = 0; i < svcDiff.Length; i++)
						{
							var plcSoftwareConfiguration = plcConfiguration.ElementAt(svcDiff.DestIndex + i);
							diffs.Add(new ReportConfigurationDiff(new ConfigurationDatas(), plcSoftwareConfiguration, svcDiff.Status));
						}
						break;
					case DiffResultSpanStatus.DeleteSource:
						for (int i = 0; i < svcDiff.Length; i++)
						{
							var pcSoftwareConfiguration = pcConfigurations.ElementAt(svcDiff.SourceIndex + i);
							diffs.Add(new ReportConfigurationDiff(pcSoftwareConfiguration, new ConfigurationDatas(), svcDiff.Status));
						}
						break;
					default:
						{
							throw new NotImplementedException();
						}
				}
			}
			// Clearing when nothing changed means an object that matches entirely leaves no lines,
			// while a changed object keeps its unchanged lines as context.
			if(diffs.All(l => l.Status == DiffResultSpanStatus.NoChange))
			{
				diffs.Clear();
			}
			return diffs;
		}

		/// <summary>
		/// For each ProgramTreeItemType present on either side, objects are paired by their Index
		/// and each pair is diffed. The hardware and display variants below follow the same steps
		/// with a different key enum and container.
		/// </summary>
		private static void ComputeSoftwareDifferences(SoftwareObjectsDiff softwareConfigurationDiffs, SoftwareObjectsConfiguration pcSoftwareConfiguration, SoftwareObjectsConfiguration plcSoftwareConfiguration)
		{
			foreach(ProgramTreeItemType configurationType in Enum.GetValues(typeof(ProgramTreeItemType)))
			{
				if(pcSoftwareConfiguration.ContainsKey(configurationType) || plcSoftwareConfiguration.ContainsKey(configurationType))
				{
					var pcTypeConfiguration = new List<ConfigurationObjectContext>();
					if(pcSoftwareConfiguration.ContainsKey(configurationType))
					{
						pcTypeConfiguration = pcSoftwareConfiguration[configurationType];
					}

					var plcTypeConfiguration = new List<ConfigurationObjectContext>();
					if(plcSoftwareConfiguration.ContainsKey(configurationType))
					{
						plcTypeConfiguration = plcSoftwareConfiguration[configurationType];
					}

					// An absent or empty side contributes 0 to both bounds. The walk runs from the
					// larger of the two minimums to the larger maximum. Example: PC indices {1,2}
					// and PLC {1,3} give 1..3. Index 2 exists only on PC and yields DeleteSource
					// lines; index 3 exists only on PLC and yields AddDestination lines.
					int pcMinIndexForaType = pcTypeConfiguration.Any() ? pcTypeConfiguration.Min(p => p.Index) : 0;
					int plcMinIndexForaType = plcTypeConfiguration.Any() ? plcTypeConfiguration.Min(p => p.Index) : 0;

					int pcMaxIndexForaType = pcTypeConfiguration.Any() ? pcTypeConfiguration.Max(p => p.Index) : 0;
					int plcMaxIndexForaType = plcTypeConfiguration.Any() ? plcTypeConfiguration.Max(p => p.Index) : 0;

					int maxMinIndex = Math.Max(pcMinIndexForaType, plcMinIndexForaType);
                    int maxMaxIndex = Math.Max(pcMaxIndexForaType, plcMaxIndexForaType);

					for(int i=maxMinIndex;i <= maxMaxIndex; ++i)
					{
						List<ConfigurationDatas> pcConfigurationList = new List<ConfigurationDatas>();
						// An index absent from a side gives an empty list for that side.
						var pcConfigurations = pcTypeConfiguration.FirstOrDefault(p => p.Index == i);
						if(pcConfigurations != null)
						{
							pcConfigurationList.AddRange(pcConfigurations.Configurations);
						}

						List<ConfigurationDatas> plcConfigurationList = new List<ConfigurationDatas>();
						var plcConfigurations = plcTypeConfiguration.FirstOrDefault(p => p.Index == i);
						if(plcConfigurations != null)
						{
							plcConfigurationList.AddRange(plcConfigurations.Configurations);
						}

						// The first index creates the type's list and later indices append to it.
						// Every type present on either side therefore gets a key, even when all
						// indices matched and the list is empty.
						if(!softwareConfigurationDiffs.ContainsKey(configurationType))
						{
							softwareConfigurationDiffs.Add(configurationType, RunDiffProcess(pcConfigurationList, plcConfigurationList).ToList());
							continue;
						}
						softwareConfigurationDiffs[configurationType].AddRange(RunDiffProcess(pcConfigurationList, plcConfigurationList));
					}
				}
			}
		}

		/// <summary>
		/// Same pairing by Index as ComputeSoftwareDifferences, keyed by ConfigurationViewType and
		/// writing into the given DeviceObjectsDiff. For the CPU, this includes the added CpuDevice
		/// object at index 0.
		/// </summary>
		private static void ComputeHardwareDifferences(DeviceObjectsDiff deviceObjectsDiff, DeviceObjectsConfiguration pcObjectConfiguration, DeviceObjectsConfiguration plcObjectConfiguration)
		{
			foreach(ConfigurationViewType configurationType in Enum.GetValues(typeof(ConfigurationViewType)))
			{
				if(pcObjectConfiguration.ContainsKey(configurationType) || plcObjectConfiguration.ContainsKey(configurationType))
				{
					var pcTypeConfiguration = new List<ConfigurationObjectContext>();
					if(pcObjectConfiguration.ContainsKey(configurationType))
					{
						pcTypeConfiguration = pcObjectConfiguration[configurationType];
					}

					var plcTypeConfiguration = new List<ConfigurationObjectContext>();
					if(plcObjectConfiguration.ContainsKey(configurationType))
					{
						plcTypeConfiguration = plcObjectConfiguration[configurationType];
					}

					int pcMinIndexForaType = pcTypeConfiguration.Any() ? pcTypeConfiguration.Min(p => p.Index) : 0;
					int plcMinIndexForaType = plcTypeConfiguration.Any() ? plcTypeConfiguration.Min(p => p.Index) : 0;

					int pcMaxIndexForaType = pcTypeConfiguration.Any() ? pcTypeConfiguration.Max(p => p.Index) : 0;
					int plcMaxIndexForaType = plcTypeConfiguration.Any() ? plcTypeConfiguration.Max(p => p.Index) : 0;

					int maxMinIndex = Math.Max(pcMinIndexForaType, plcMinIndexForaType);
					int maxMaxIndex = Math.Max(pcMaxIndexForaType, plcMaxIndexForaType);

					for(int i=maxMinIndex;i <= maxMaxIndex; ++i)
					{
						List<ConfigurationDatas> pcConfigurationList = new List<ConfigurationDatas>();
						var pcConfigurations = pcTypeConfiguration.FirstOrDefault(p => p.Index == i);
						if(pcConfigurations != null)
						{
							pcConfigurationList.AddRange(pcConfigurations.Configurations);
						}

						List<ConfigurationDatas> plcConfigurationList = new List<ConfigurationDatas>();
						var plcConfigurations = plcTypeConfiguration.FirstOrDefault(p => p.Index == i);
						if(plcConfigurations != null)
						{
							plcConfigurationList.AddRange(plcConfigurations.Configurations);
						}

						if(!deviceObjectsDiff.ContainsKey(configurationType))
						{
							deviceObjectsDiff.Add(configurationType, RunDiffProcess(pcConfigurationList, plcConfigurationList).ToList());
							continue;
						}
						deviceObjectsDiff[configurationType].AddRange(RunDiffProcess(pcConfigurationList, plcConfigurationList));
					}
				}
			}
		}

		/// <summary>
		/// Same pairing by Index as ComputeSoftwareDifferences, keyed by DisplayReportType.
		/// </summary>
		private static void ComputeDisplayDifferences(DisplayObjectsDiff displayConfigurationDiffs, DisplayObjectsConfiguration pcSoftwareConfiguration, DisplayObjectsConfiguration plcSoftwareConfiguration)
		{
			foreach(DisplayReportType configurationType in Enum.GetValues(typeof(DisplayReportType)))
			{
				if(pcSoftwareConfiguration.ContainsKey(configurationType) || plcSoftwareConfiguration.ContainsKey(configurationType))
				{
					var pcTypeConfiguration = new List<ConfigurationObjectContext>();
					if(pcSoftwareConfiguration.ContainsKey(configurationType))
					{
						pcTypeConfiguration = pcSoftwareConfiguration[configurationType];
					}

					var plcTypeConfiguration = new List<ConfigurationObjectContext>();
					if(plcSoftwareConfiguration.ContainsKey(configurationType))
					{
						plcTypeConfiguration = plcSoftwareConfiguration[configurationType];
					}

					int pcMinIndexForaType = pcTypeConfiguration.Any() ? pcTypeConfiguration.Min(p => p.Index) : 0;
					int plcMinIndexForaType = plcTypeConfiguration.Any() ? plcTypeConfiguration.Min(p => p.Index) : 0;

					int pcMaxIndexForaType = pcTypeConfiguration.Any() ? pcTypeConfiguration.Max(p => p.Index) : 0;
					int plcMaxIndexForaType = plcTypeConfiguration.Any() ? plcTypeConfiguration.Max(p => p.Index) : 0;

					int maxMinIndex = Math.Max(pcMinIndexForaType, plcMinIndexForaType);
					int maxMaxIndex = Math.Max(pcMaxIndexForaType, plcMaxIndexForaType);

					for(int i=maxMinIndex;i <= maxMaxIndex; ++i)
					{
						List<ConfigurationDatas> pcConfigurationList = new List<ConfigurationDatas>();
						var pcConfigurations = pcTypeConfiguration.FirstOrDefault(p => p.Index == i);
						if(pcConfigurations != null)
						{
							pcConfigurationList.AddRange(pcConfigurations.Configurations);
						}

						List<ConfigurationDatas> plcConfigurationList = new List<ConfigurationDatas>();
						var plcConfigurations = plcTypeConfiguration.FirstOrDefault(p => p.Index == i);
						if(plcConfigurations != null)
						{
							plcConfigurationList.AddRange(plcConfigurations.Configurations);
						}

						if(!displayConfigurationDiffs.ContainsKey(configurationType))
						{
							displayConfigurationDiffs.Add(configurationType, RunDiffProcess(pcConfigurationList, plcConfigurationList).ToList());
							continue;
						}
						displayConfigurationDiffs[configurationType].AddRange(RunDiffProcess(pcConfigurationList, plcConfigurationList));
					}
				}
			}
		}

		#endregion
		#endregion

        #region Declarations

        /// <summary>
        /// The two projects being compared, stored as passed in. The PC project is the source side
        /// and the PLC project the destination side of every diff.
        /// </summary>
        private readonly ProjectDescriptor _pcProjectCloned;
        private readonly ProjectDescriptor _plcProjectCloned;

        #endregion
    }
}
