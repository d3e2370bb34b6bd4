/*
 * Builds the warnings and notes shown when the project's hardware configuration is moved to the
 * management level selected in the CPU behavior view model, and queues the changes that carry that
 * move out. The checks run against a clone of the PLC, so building the report leaves the live
 * project as it was. Each fix is a closure appended to actionsIfContinue; it writes to the live
 * PLC entity, or to objects reached from it, only when invoked. The selected level's catalog
 * version supplies the device model and the custom exceptions that limits are judged against.
 * Nothing in the method runs the queued actions; it only returns the messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels; 
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
	public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
	{
		/// <summary>
		/// Returns the report messages for the level change and appends to actionsIfContinue one
		/// closure per fix that needs a change to the live configuration. Some warnings queue no
		/// action at all.
		/// </summary>
		private IEnumerable<ReportMessage> BuildHardwareConfigurationReportMessages(List<Action> actionsIfContinue, List<Action> actionsIfCancel)
		{
			List<ReportMessage> reportMessages = new List<ReportMessage>();
			PlcEntity currentPlcEntity = CurrentProject.HardwareConfiguration.Plc;
			// The checks use a clone, so PulseTrainOutputIoProvider and
			// SetCustomTechnicalConfiguration can change it without touching the project. If the
			// clone is not a PlcEntity, every check is skipped and an empty list is returned.
			var virtualizePlcEntity = currentPlcEntity.Clone() as PlcEntity;
			if (virtualizePlcEntity != null)
			{
				var catalogCustomService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ICatalogCustomService>();
				// Catalog version of the selected level. It is reused below and again inside the
				// deferred frame action to load custom devices.
				var currentCatalogVersion = _managementLevelService.GetCatalogVersionFromMntLevel(_cpuBehaviorViewModel.ManagementLevelSelected);
				using (var pulseTrainOutputIoProvider = new PulseTrainOutputIoProvider(virtualizePlcEntity))
				{
					// The order matters here: existing usages are cleared first, then the clone's
					// CPU takes the technical configuration of the target catalog's device, and
					// only then is the pulse train output report built. The using block disposes
					// the provider before the other checks run.
					pulseTrainOutputIoProvider.ClearExixstingUsages();
					var deviceModel = catalogCustomService.LoadCustomDevice(currentCatalogVersion, ((DeviceObject)currentPlcEntity.Cpu).Reference);
					// This also sets the clone CPU's TechnicalConfiguration, which the IO scanner
					// limit checks further down read from.
					JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.PlcHelper.SetCustomTechnicalConfiguration(virtualizePlcEntity.Cpu, deviceModel);
					reportMessages.AddRange(pulseTrainOutputIoProvider.BuildReport());
				}
				
				// Counters are flagged only when the selected level lacks HSC modes.
				if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsHscModes(_cpuBehaviorViewModel.ManagementLevelSelected))
				{
					var hscModified = new List<HighSpeedCounter>();
					// Counter types that are reported and reset to NotUsed when the level has no
					// HSC modes.
					var forbiddenTypes = new List<HscTypeEnum> { HscTypeEnum.QuadratureBinary1, HscTypeEnum.QuadraturePosition1, HscTypeEnum.Pulse, HscTypeEnum.QuadratureBinary2, HscTypeEnum.QuadraturePosition2, HscTypeEnum.QuadratureBinary4, HscTypeEnum.QuadraturePosition4 };

					// Counters are gathered from the CPU and from each cartridge present on the
					// clone. Counters already in the list are skipped.
					hscModified.AddRange(virtualizePlcEntity.Cpu.HighSpeedCounters.Where(
						hsc => !hscModified.Contains(hsc) && forbiddenTypes.Contains(hsc.Type)));
					if (virtualizePlcEntity.Cartridge1 != null)
					{
						hscModified.AddRange(virtualizePlcEntity.Cartridge1.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) && forbiddenTypes.Contains(hsc.Type)));
					}
					if (virtualizePlcEntity.Cartridge2 != null)
					{
						hscModified.AddRange(virtualizePlcEntity.Cartridge2.HighSpeedCounters.Where(hsc => !hscModified.Contains(hsc) && forbiddenTypes.Contains(hsc.Type)));
					}

					foreach (var highSpeedCounter in hscModified)
					{
						reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.lblHscForbiddenTypeInThisFL, highSpeedCounter.Address), true));
						// The action resets counters on the live owner (Cpu or cartridge) that match
						// by Index, because highSpeedCounter belongs to the clone.
						var onCartridge1 = virtualizePlcEntity.Cartridge1 != null && virtualizePlcEntity.Cartridge1.HighSpeedCounters.Any(h => h == highSpeedCounter);
						// The owner is found by reference in the clone before the closure is
						// built, so the closure captures only two flags. A counter found on
						// neither cartridge falls through to the CPU branch.
						var onCartridge2 = !onCartridge1 && virtualizePlcEntity.Cartridge2 != null && virtualizePlcEntity.Cartridge2.HighSpeedCounters.Any(h => h == highSpeedCounter);
						actionsIfContinue.Add(() =>
						{
							if (onCartridge1)
							{
								if (currentPlcEntity.Cartridge1 != null)
								{
									foreach (var hsc in currentPlcEntity.Cartridge1.HighSpeedCounters.Where(hsc => hsc.Index == highSpeedCounter.Index))
									{
										hsc.Type = HscTypeEnum.NotUsed;
									}
								}
							}
							else if (onCartridge2)
							{
								if (currentPlcEntity.Cartridge2 != null)
								{
									foreach (var hsc in currentPlcEntity.Cartridge2.HighSpeedCounters.Where(hsc => hsc.Index == highSpeedCounter.Index))
									{
										hsc.Type = HscTypeEnum.NotUsed;
									}
								}
							}
							else
							{
								foreach (var hsc in
															currentPlcEntity.Cpu.HighSpeedCounters.Where(hsc => hsc.Index == highSpeedCounter.Index))
								{
									hsc.Type = HscTypeEnum.NotUsed;
								}
							}
						});
					}
				}

				// When the level lacks EthIp Modbus mapping, any non-zero assembly size or
				// instance, or any Modbus TCP slave register count, produces one warning. No
				// action is queued for it.
				if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsEthIpModbusMapping(_cpuBehaviorViewModel.ManagementLevelSelected))
				{
					var ethernetEntity = currentPlcEntity.Cpu.EthernetConfiguration;
					var ethernetIpEntity = ethernetEntity.EthernetIpEntity;
					if (ethernetIpEntity.InputAssemblySize > 0 || ethernetIpEntity.InputAssemblyInstance > 0 ||
						ethernetIpEntity.OutputAssemblySize > 0 || ethernetIpEntity.OutputAssemblyInstance > 0
						|| ethernetEntity.ModbusTcpSlave.HoldingRegister > 0 || ethernetEntity.ModbusTcpSlave.InputRegister > 0)
					{
						reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.WarningEraseNeworkObjects, true));
					}
				}

				// Read from the live PLC, so the queued action below writes to the live second
				// serial line. The checks that follow allow it to be null.
				var secondSl = SerialLineHelper.GetSL2Entity(currentPlcEntity);
				// A second serial line whose modem reference is anything other than "No Modem" is
				// warned about. The action restores "No Modem" and empties the init command.
				if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsModemOnSL2(_cpuBehaviorViewModel.ManagementLevelSelected) && secondSl != null && secondSl.ModemReference != "No Modem")
				{
					reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.WarningEraseModemConfiguration,
					2), true));
					actionsIfContinue.Add(() =>
					{

						secondSl.ModemReference = "No Modem";
						secondSl.InitCommand = string.Empty;
					});
				}

				// For the first serial line only a warning is added and no action is queued. A
				// modem reference of "TMH2GDB" selects the display wording instead of the modem
				// wording.
				if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsModem(_cpuBehaviorViewModel.ManagementLevelSelected) && currentPlcEntity.SerialLineConfiguration.ModemReference != "No Modem")
				{
					var resx = currentPlcEntity.SerialLineConfiguration.ModemReference == "TMH2GDB" ? LocalizationResources.WarningEraseDisplayConfiguration : LocalizationResources.WarningEraseModemConfiguration;
					reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, resx,
					1), true));
				}

				int indexFl;
				// The project's IO scanner entity, which may be a ModbusEntity or a serial one. At
				// most one of the three branches below handles it.
				var ioScannerEntity = IoScannerHelper.GetIoScannerEntity(CurrentProject, out indexFl, false);

				// TCP scanning is unsupported: only a ModbusEntity scanner is handled here. A
				// serial scanner falls through to the serial test.
				if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsTcpIoScanner(_cpuBehaviorViewModel.ManagementLevelSelected) && ioScannerEntity is ModbusEntity)
				{
					reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.WarningEraseIoScannerConfiguration), true));
					actionsIfContinue.Add(() =>
					{
						// When it runs, the closure re-checks that the scanner is still the live
						// CPU's Modbus TCP slave, and does nothing otherwise.
						if (currentPlcEntity.Cpu.EthernetConfiguration.ModbusTcpSlave == ioScannerEntity)
						{
							ModbusViewModelSingleton.Cleanup();
							var modbus = (ModbusEntity)ioScannerEntity;
							// Addresses each device holds in the CPU, namely its reset variable
							// and its %-prefixed channel memory bits, are released under the
							// device's id label. This happens before the reset variables are
							// blanked and the ids renumbered, because that step reads both values.
							foreach (var device in ioScannerEntity.Devices)
							{
								var addressesInCpu = new List<string>();
								if (!string.IsNullOrEmpty(device.ResetVariable))
								{
									addressesInCpu.Add(device.ResetVariable);
								}
								foreach (var channel in device.Channels)
								{
									if (!string.IsNullOrEmpty(channel.MemoryBit) && channel.MemoryBit.StartsWith("%", StringComparison.OrdinalIgnoreCase))
									{
										addressesInCpu.Add(channel.MemoryBit);
									}
								}
								// An empty list goes as the first argument and the collected
								// addresses as the second, under a label built from the device's
								// current DeviceId.
								SoMachineBasicContext.Instance.PlcObjects.UpdateUsageOfUsedObjects(new List<string>(), addressesInCpu, String.Format(LocalizationResources.IoScannerDeviceIdFormat, device.DeviceId));
							}
							foreach (var device in ioScannerEntity.Devices)
							{
								device.ResetVariable = string.Empty;
							}
							// Devices with channels or init requests are removed. ToList fixes the
							// selection first, so removing from Devices does not disturb the
							// enumeration.
							foreach (var device in ioScannerEntity.Devices.Where(d => d.Channels.Any() || d.InitRequests.Any()).ToList())
							{
								ioScannerEntity.Devices.Remove(device);                              
							}
							// The remaining device ids are renumbered from 0 in list order. For
							// example, if old devices 0 and 2 are removed, old device 1 becomes
							// device 0.
							for (var i = 0; i < ioScannerEntity.Devices.Count; i++)
							{
								var ioScannerDevice = ioScannerEntity.Devices[i];
								ioScannerDevice.DeviceId = i;
							}
							var context = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
							// Every scanner object, drives included, is snapshotted with ToList
							// and has its address released from the context before the collections
							// are cleared below.
							foreach (var ioscannerObject in ioScannerEntity.DigitalInputsIoScanner.Concat<BasePlcObject>(
																	ioScannerEntity.DigitalOutputsIoScanner).Concat(
																	ioScannerEntity.RegisterInputsIoScanner).Concat(
																	ioScannerEntity.RegisterOutputsIoScanner).Concat(
																	ioScannerEntity.RegisterDeviceStatusIoScanner).Concat(
																	ioScannerEntity.RegisterInputsStatusIoScanner).Concat(
																	ioScannerEntity.Drives).ToList())
							{
								context.PlcObjects.RemoveIoScannerAddress(ioscannerObject);
							}
							ioScannerEntity.Drives.Clear();
							ioScannerEntity.DigitalInputsIoScanner.Clear();
							ioScannerEntity.DigitalOutputsIoScanner.Clear();
							ioScannerEntity.RegisterDeviceStatusIoScanner.Clear();
							ioScannerEntity.RegisterInputsStatusIoScanner.Clear();
							ioScannerEntity.RegisterInputsIoScanner.Clear();
							ioScannerEntity.RegisterOutputsIoScanner.Clear();
							// The scanner flag is switched off only after every collection is
							// empty. The live PLC then raises its TCP IO scanner notification.
							modbus.IsIoScanner = false;
							SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.RaiseTcpIoScanner();
						}
					});
				}
				else if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsSerialIoScanner(
					_cpuBehaviorViewModel.ManagementLevelSelected) && ioScannerEntity != null)
				{
					// Reached when the TCP branch does not apply, the level lacks serial scanning
					// and a scanner exists.
					reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.WarningEraseIoScannerConfiguration), true));
					actionsIfContinue.Add(() =>
					{
						// The view model singleton is cleaned up whichever line matches. Then only
						// the serial line whose scanner is this entity gets Protocol.None and a
						// new empty SerialLineIoScannerEntity.
						SerialLineProtocolIoScannerViewModelSingleton.Cleanup();
						if (currentPlcEntity.SerialLineConfiguration.IoScannerEntity == ioScannerEntity)
						{
							currentPlcEntity.SerialLineConfiguration.Protocol = Protocol.None;
							currentPlcEntity.SerialLineConfiguration.IoScannerEntity =
								new SerialLineIoScannerEntity();
						}
						else if (secondSl != null && secondSl.IoScannerEntity == ioScannerEntity)
						{
							secondSl.Protocol = Protocol.None;
							secondSl.IoScannerEntity = new SerialLineIoScannerEntity();
						}
					});
				}
				else if (ioScannerEntity != null)
				{
					// The level supports the scanner in use, so each collection is compared with
					// its limit from the clone CPU's technical configuration, which carries the
					// target catalog's values.
					var context = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();

					// For example, a limit of 16 with 20 register inputs gives a warning naming
					// 16, the register input label and 20.
					if (((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanRegisterInputMax < ioScannerEntity.RegisterInputsIoScanner.Count)
					{
						reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.MemoryObjectsOutOfRange,
							((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanRegisterInputMax,
							LocalizationResources.RegisterInputIoScanner,
							ioScannerEntity.RegisterInputsIoScanner.Count), true));
						actionsIfContinue.Add(() =>
						{
							// The limit is read through the captured clone when the action runs.
							// Items whose Index is strictly greater than the limit lose their
							// address, and ToList fixes that selection before any removal.
							// UpdateCollection is then called with the limit, the collection and a
							// factory that returns null.
							var registersToBeDeleted = ioScannerEntity.RegisterInputsIoScanner.Where(r => r.Index > ((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanRegisterInputMax);
							foreach (var registerToBeDeleted in registersToBeDeleted.ToList())
							{
								context.PlcObjects.RemoveIoScannerAddress(registerToBeDeleted);
							}
							PlcObjects.UpdateCollection(((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanRegisterInputMax, ioScannerEntity.RegisterInputsIoScanner, i => null);
						});
					}

					// Same check and fix as for register inputs, applied to register outputs and
					// their own limit.
					if (((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanRegisterOutputMax < ioScannerEntity.RegisterOutputsIoScanner.Count)
					{
						reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.MemoryObjectsOutOfRange,
							((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanRegisterOutputMax,
							LocalizationResources.RegisterOutputIoScanner,
							ioScannerEntity.RegisterOutputsIoScanner.Count), true));
						actionsIfContinue.Add(() =>
						{
							var registersToBeDeleted = ioScannerEntity.RegisterOutputsIoScanner.Where(r => r.Index > ((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanRegisterOutputMax);
							foreach (var registerToBeDeleted in registersToBeDeleted.ToList())
							{
								context.PlcObjects.RemoveIoScannerAddress(registerToBeDeleted);
							}
							PlcObjects.UpdateCollection(((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanRegisterOutputMax, ioScannerEntity.RegisterOutputsIoScanner, i => null);
						});
					}

					// Same check and fix, applied to digital inputs and their own limit.
					if (((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanDigitalInputMax < ioScannerEntity.DigitalInputsIoScanner.Count)
					{
						reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.MemoryObjectsOutOfRange,
							((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanDigitalInputMax,
							LocalizationResources.DigitalInputIoScanner,
							ioScannerEntity.DigitalInputsIoScanner.Count), true));
						actionsIfContinue.Add(() =>
						{
							var digitalInputsToBeDeleted = ioScannerEntity.DigitalInputsIoScanner.Where(r => r.Index > ((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanDigitalInputMax);
							foreach (var digitalInputstoBeDeleted in digitalInputsToBeDeleted.ToList())
							{
								context.PlcObjects.RemoveIoScannerAddress(digitalInputstoBeDeleted);
							}
							PlcObjects.UpdateCollection(((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanDigitalInputMax, ioScannerEntity.DigitalInputsIoScanner, i => null);
						});
					}

					// Same check and fix, applied to digital outputs and their own limit.
					if (((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanDigitalOutputMax < ioScannerEntity.DigitalOutputsIoScanner.Count)
					{
						reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, LocalizationResources.MemoryObjectsOutOfRange,
							((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanDigitalOutputMax,
							LocalizationResources.DigitalOutputIoScanner,
							ioScannerEntity.DigitalOutputsIoScanner.Count), true));
						actionsIfContinue.Add(() =>
						{
							var digitalOutputsToBeDeleted = ioScannerEntity.DigitalOutputsIoScanner.Where(r => r.Index > ((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanDigitalOutputMax);
							foreach (var digitalOutputstoBeDeleted in digitalOutputsToBeDeleted.ToList())
							{
								context.PlcObjects.RemoveIoScannerAddress(digitalOutputstoBeDeleted);
							}
							PlcObjects.UpdateCollection(((DeviceObject)virtualizePlcEntity.Cpu).TechnicalConfiguration.ModbusIoScanDigitalOutputMax, ioScannerEntity.DigitalOutputsIoScanner, i => null);
						});
					}
				}

				// Set by a DIO mode downgrade or by a disallowed analog type. One action then
				// repairs all live extension modules.
				var isFramesGenerationNeeded = false;
				// Counts only non-expander modules, so an expander shares the number of the module
				// before it. For modules [A, expander, B] the messages say 1, 1, 2; an expander in
				// first place says 0.
				var expansionIndex = 0;
				var supportsNegTempNtc = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsNegTempNtc(_cpuBehaviorViewModel.ManagementLevelSelected);
				var supportsDIOBuffer = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsDIOBuffer(_cpuBehaviorViewModel.ManagementLevelSelected);
				foreach (var module in virtualizePlcEntity.Extensions)
				{
					if (!module.IsExpander)
					{
						expansionIndex++;
					}
					// DIO modes other than Normal are reported when the level has no DIO buffer
					// support.
					if (!supportsDIOBuffer && module.DIOFunctionalMode != DIOFunctionalMode.Normal)
					{
						reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(CultureInfo.CurrentCulture, CommonLocalizationResources.Tm3DioDowngradeFl,
							expansionIndex), true));
						isFramesGenerationNeeded = true;
					}
					// NTC channels on modules that CatalogHelper.IsTm3Ti8T accepts only get a
					// note. They do not set the repair flag.
					if (!supportsNegTempNtc)
					{
						if (CatalogHelper.IsTm3Ti8T(module.Reference))
						{
							foreach (var analogInput in module.AnalogInputs)
							{
								if (analogInput.Type.Name.Contains("NTC"))
								{
									// A channel is flagged when T is below 1 or T1 is below 0.
									if (analogInput.T < 1 || analogInput.T1 < 0)
									{
										var id = string.Format(CultureInfo.CurrentCulture, CommonLocalizationResources.ModuleChannel, expansionIndex, analogInput.Address);
										reportMessages.Add(new ReportMessage(DeviceMessageLevel.Note, string.Format(CultureInfo.CurrentCulture, CommonLocalizationResources.NegativeTemperature, id), true));
									}
								}
							}
						}
					}
					// Each module's custom device is loaded for the target catalog version.
					// Modules without one, or without a CatalogException, get no type check.
					var customDevice = catalogCustomService.LoadCustomDevice(currentCatalogVersion, module.Reference);
					if (customDevice != null && customDevice.CatalogException != null)
					{
						foreach (var analogInput in module.AnalogInputs)
						{
							// Only the first matching exception counts: same type value, input
							// direction and IsType. A match that is allowed produces nothing.
							var ioCustomException = customDevice.CatalogException.CustomExceptions.FirstOrDefault(ex => ex.Value == analogInput.Type.Value && ex.IsInput && ex.IsType);
							if (ioCustomException != null && !ioCustomException.IsAllowed)
							{
								var id = string.Format(CultureInfo.CurrentCulture, CommonLocalizationResources.ModuleChannel, expansionIndex, analogInput.Address);
								// The text comes from the exception's MessageKey in the common
								// resources, formatted with the module and channel id.
								string message = string.Format(CultureInfo.CurrentCulture, CommonLocalizationResources.ResourceManager.GetString(ioCustomException.MessageKey), id);
								reportMessages.Add(new ReportMessage(DeviceMessageLevel.Note, message, true));
								isFramesGenerationNeeded = true;
							}
						}
						foreach (var analogOutput in module.AnalogOutputs)
						{
							var ioCustomException = customDevice.CatalogException.CustomExceptions.FirstOrDefault(ex => ex.Value == analogOutput.Type.Value && !ex.IsInput && ex.IsType);
							if (ioCustomException != null && !ioCustomException.IsAllowed)
							{
								var id = string.Format(CultureInfo.CurrentCulture, CommonLocalizationResources.ModuleChannel, expansionIndex, analogOutput.Address);
								string message = string.Format(CultureInfo.CurrentCulture, CommonLocalizationResources.ResourceManager.GetString(ioCustomException.MessageKey), id);
								reportMessages.Add(new ReportMessage(DeviceMessageLevel.Note, message, true));
								isFramesGenerationNeeded = true;
							}
						}
					}
				}

				if (isFramesGenerationNeeded)
				{
					// The action walks the live Extensions and reloads each custom device, so it
					// decides anew rather than reusing what the report found. Every module is set
					// to Normal DIO mode, whether flagged or not.
					actionsIfContinue.Add(() =>
					{
						foreach (var module in currentPlcEntity.Extensions)
						{
							module.DIOFunctionalMode = DIOFunctionalMode.Normal;
							var customDevice = catalogCustomService.LoadCustomDevice(currentCatalogVersion, module.Reference);
							if (customDevice != null && customDevice.CatalogException != null)
							{
								foreach (var analogInput in module.AnalogInputs)
								{
									var ioCustomException = customDevice.CatalogException.CustomExceptions.FirstOrDefault(ex => ex.Value == analogInput.Type.Value && ex.IsInput && ex.IsType);
									if (ioCustomException != null && !ioCustomException.IsAllowed)
									{
										// A disallowed input type is replaced by the default type
										// of the catalog's default input module. Outputs below use
										// the default output module in the same way.
										var catalogModuleDefault = customDevice.ConfigurationMapping.Modules[customDevice.ConfigurationMapping.DefaultInputModuleName];
										analogInput.Type = catalogModuleDefault.Types[catalogModuleDefault.DefaultTypeName].ValueType;
									}
								}
								foreach (var analogOutput in module.AnalogOutputs)
								{
									var ioCustomException = customDevice.CatalogException.CustomExceptions.FirstOrDefault(ex => ex.Value == analogOutput.Type.Value && !ex.IsInput && ex.IsType);
									if (ioCustomException != null && !ioCustomException.IsAllowed)
									{

										var catalogModuleDefault = customDevice.ConfigurationMapping.Modules[customDevice.ConfigurationMapping.DefaultOutputModuleName];
										analogOutput.Type = catalogModuleDefault.Types[catalogModuleDefault.DefaultTypeName].ValueType;
									}
								}
							}
						}
					});
				}
			}

			// Empty when the clone was not a PlcEntity. Otherwise it holds the pulse train output
			// report followed by the messages added above.
			return reportMessages;
		}
	}
}
