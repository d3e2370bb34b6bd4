/*
 * Builds the list of view models that the program workspace shows for one kind of program tree
 * item. A single switch on the item type picks the source: memory objects, constants and function
 * blocks come from the project's software configuration, and I/O, status and network objects come
 * from its hardware configuration. Hardware I/O is gathered from the CPU, then the optional
 * cartridges, then the extension modules, then the modules of each IO scanner device. Simple kinds
 * return deferred LINQ projections, while multi-source kinds build their lists eagerly. An
 * unrecognised type yields an empty list.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
	public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo,
	                                          IProgramWorkspaceController, INotifyPropertyChanged
	{
		#region Things to show

		/// <summary>
		/// Gets the view models from mapping type.
		/// </summary>
		/// <param name="programTreeItemType">Type of the program tree item.</param>
		public IEnumerable<IDataConfigurationViewModel> GetViewModelsFromMappingType(ProgramTreeItemType programTreeItemType)
		{
			// Every branch returns either a Select projection or a newly built list, so the result
			// is never null. The caller only has to enumerate it and may get zero items.
			switch (programTreeItemType)
			{
				// The Select branches are deferred. The source collection is read, and new view
				// models are created, each time the caller enumerates the result. Two enumerations
				// therefore give two separate sets of view model instances that reflect the
				// collection at that moment.
				case ProgramTreeItemType.MemoryBit:
					return CurrentProject.SoftwareConfiguration.MemoryBits.Select(memoryBit => new MemoryBitViewModel(memoryBit));
				case ProgramTreeItemType.MemoryWord:
					return CurrentProject.SoftwareConfiguration.MemoryWords.Select(memoryWord => new MemoryWordViewModel(memoryWord));
				case ProgramTreeItemType.MemoryDoubleWord:
					return
						CurrentProject.SoftwareConfiguration.MemoryDoubleWords.Select(
							memoryDoubleWord => new MemoryDoubleWordViewModel(memoryDoubleWord));
				case ProgramTreeItemType.MemoryFloat:
					return CurrentProject.SoftwareConfiguration.MemoryFloats.Select(memoryFloat => new MemoryFloatViewModel(memoryFloat));
				case ProgramTreeItemType.ConstantWord:
					return
						CurrentProject.SoftwareConfiguration.ConstantWords.Select(constantWord => new ConstantWordViewModel(constantWord));
				case ProgramTreeItemType.ConstantDoubleWord:
					return
						CurrentProject.SoftwareConfiguration.ConstantDoubleWords.Select(
							constantDoubleWord => new ConstantDoubleWordViewModel(constantDoubleWord));
				case ProgramTreeItemType.ConstantMemoryFloat:
					return
						CurrentProject.SoftwareConfiguration.ConstantMemoryFloats.Select(
							constantMemoryFloat => new ConstantFloatViewModel(constantMemoryFloat));
				// Each timer view model is also given the CPU's NumberOf1MsTimerBase setting.
				// Because this read sits inside the lambda, it happens at enumeration time, not
				// when this method is called.
				case ProgramTreeItemType.Timer:
					return
						CurrentProject.SoftwareConfiguration.Timers.Select(
							timer =>
							new TimerViewModel(timer, CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.NumberOf1MsTimerBase));
				case ProgramTreeItemType.Counter:
					return CurrentProject.SoftwareConfiguration.Counters.Select(counter => new CounterViewModel(counter));
				case ProgramTreeItemType.FastCounter:
					return CurrentProject.SoftwareConfiguration.FastCounters.Select(fastCounter => new FastCounterViewModel(fastCounter));
				case ProgramTreeItemType.Drum:
					return CurrentProject.SoftwareConfiguration.Drums.Select(drum => new DrumViewModel(drum));
				case ProgramTreeItemType.Register:
					return CurrentProject.SoftwareConfiguration.Registers.Select(register => new RegisterViewModel(register));
				case ProgramTreeItemType.Msg:
					return CurrentProject.SoftwareConfiguration.MessageBlocks.Select(message => new MsgViewModel(message));
				// Shift bit registers, like step counters, system bits, system words and several
				// status kinds below, have no dedicated view model and use the generic
				// BasicMemoryObjectViewModel.
				case ProgramTreeItemType.ShiftBitRegister:
					return
						CurrentProject.SoftwareConfiguration.ShiftBitRegisters.Select(
							shiftBitRegister => new BasicMemoryObjectViewModel(shiftBitRegister));
				case ProgramTreeItemType.StepCounter:
					return CurrentProject.SoftwareConfiguration.StepCounters.Select(stepCounter => new BasicMemoryObjectViewModel(stepCounter));
				case ProgramTreeItemType.ScheduleBlock:
					return
						CurrentProject.SoftwareConfiguration.ScheduleBlocks.Select(
							scheduleBlock => new ScheduleBlockViewModel(scheduleBlock));
				case ProgramTreeItemType.PID:
					return CurrentProject.SoftwareConfiguration.Pids.Select(pid => new PidViewModel(pid));
				// Analog outputs are collected eagerly into one list in a fixed order: CPU,
				// Cartridge1, Cartridge2, each extension in the order of the Extensions
				// collection, then the modules of each IO scanner device. The input, digital and
				// status branches below follow the same order.
				case ProgramTreeItemType.AnalogOutput:
					var analogOutputs = new List<IDataConfigurationViewModel>();
					analogOutputs.AddRange(
						CurrentProject.HardwareConfiguration.Plc.Cpu.AnalogOutputs.Select(
							analogOutput => new AnalogIoViewModel(analogOutput)));
					
					// A cartridge slot can be null, and an empty slot simply adds nothing. The
					// Extensions collection is enumerated without such a check.
					if (CurrentProject.HardwareConfiguration.Plc.Cartridge1 != null)
					{
						analogOutputs.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge1.AnalogOutputs.Select(
								analogOutput => new AnalogIoViewModel(analogOutput)));
					}

					if (CurrentProject.HardwareConfiguration.Plc.Cartridge2 != null)
					{
						analogOutputs.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge2.AnalogOutputs.Select(
								analogOutput => new AnalogIoViewModel(analogOutput)));
					}
					
					foreach (var moduleExtensionObject in CurrentProject.HardwareConfiguration.Plc.Extensions)
					{
						analogOutputs.AddRange(
							moduleExtensionObject.AnalogOutputs.Select(
								analogOutput => new AnalogIoViewModel(analogOutput)));
					}

					// Only the returned scanner entity is used. The out start address is declared
					// because the call requires it and is ignored in this branch.
					int addressStart;
					var ioscanner = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStart);
					// A null scanner means there are no scanner device modules to add, so the list
					// stays limited to the local PLC I/O.
					if (ioscanner != null)
					{
						// Outputs of scanner devices are appended device by device, and within a
						// device module by module. This keeps their position stable relative to
						// the order of the scanner's Devices collection.
						foreach (var device in ioscanner.Devices)
						{
							foreach (var moduleExtensionObject in device.ModulesExtensionObject)
							{
								analogOutputs.AddRange(moduleExtensionObject.AnalogOutputs.Select(
									analogOutput => new AnalogIoViewModel(analogOutput)));
							}
						}
					}
					return analogOutputs;
				// Same gathering order as analog outputs, reading AnalogInputs from each source
				// and wrapping each item in AnalogIoViewModel.
				case ProgramTreeItemType.AnalogInput:
					var analogInputs = new List<IDataConfigurationViewModel>();
					analogInputs.AddRange(
						CurrentProject.HardwareConfiguration.Plc.Cpu.AnalogInputs.Select(
							analogInput => new AnalogIoViewModel(analogInput)));
					
					if (CurrentProject.HardwareConfiguration.Plc.Cartridge1 != null)
					{
						analogInputs.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge1.AnalogInputs.Select(
								analogInput => new AnalogIoViewModel(analogInput)));
					}

					if (CurrentProject.HardwareConfiguration.Plc.Cartridge2 != null)
					{
						analogInputs.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge2.AnalogInputs.Select(
								analogInput => new AnalogIoViewModel(analogInput)));
					}
					
					foreach (var moduleExtensionObject in CurrentProject.HardwareConfiguration.Plc.Extensions)
					{
						analogInputs.AddRange(
							moduleExtensionObject.AnalogInputs.Select(analogInput => new AnalogIoViewModel(analogInput)));
					}

					// A separately named out variable is declared here, because case sections
					// share the scope of the whole switch block and the name addressStart is
					// already taken.
					int addressStartAnalogInput;
					var ioscannerAnalogInput = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStartAnalogInput);
					if (ioscannerAnalogInput != null)
					{
						foreach (var device in ioscannerAnalogInput.Devices)
						{
							foreach (var moduleExtensionObject in device.ModulesExtensionObject)
							{
								analogInputs.AddRange(
									moduleExtensionObject.AnalogInputs.Select(analogInput => new AnalogIoViewModel(analogInput)));
							}
						}
					}
					return analogInputs;
				// Digital inputs follow the same source order but are wrapped in
				// DiscretIoViewModel rather than the analog view model.
				case ProgramTreeItemType.DigitalInput:
					var digitalInputs = new List<IDataConfigurationViewModel>();
					digitalInputs.AddRange(
						CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalInputs.Select(
							digitalInput => new DiscretIoViewModel(digitalInput)));
					
					if (CurrentProject.HardwareConfiguration.Plc.Cartridge1 != null)
					{
						digitalInputs.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge1.DigitalInputs.Select(
								digitalInput => new DiscretIoViewModel(digitalInput)));
					}

					if (CurrentProject.HardwareConfiguration.Plc.Cartridge2 != null)
					{
						digitalInputs.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge2.DigitalInputs.Select(
								digitalInput => new DiscretIoViewModel(digitalInput)));
					}
					
					foreach (var moduleExtensionObject in CurrentProject.HardwareConfiguration.Plc.Extensions)
					{
						digitalInputs.AddRange(
							moduleExtensionObject.DigitalInputs.Select(digitalInput => new DiscretIoViewModel(digitalInput)));
					}

					int addressStartDigitalInput;
					var ioscannerDigitalInput = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStartDigitalInput);
					if (ioscannerDigitalInput != null)
					{
						foreach (var device in ioscannerDigitalInput.Devices)
						{
							foreach (var moduleExtensionObject in device.ModulesExtensionObject)
							{
								digitalInputs.AddRange(
									moduleExtensionObject.DigitalInputs.Select(digitalInput => new DiscretIoViewModel(digitalInput)));
							}
						}
					}
					return digitalInputs;
				// Digital outputs mirror the digital input branch, reading DigitalOutputs from
				// each source.
				case ProgramTreeItemType.DigitalOutput:
					var digitalOutputs = new List<IDataConfigurationViewModel>();
					digitalOutputs.AddRange(
						CurrentProject.HardwareConfiguration.Plc.Cpu.DigitalOutputs.Select(
							digitalOutput => new DiscretIoViewModel(digitalOutput)));
					
					if (CurrentProject.HardwareConfiguration.Plc.Cartridge1 != null)
					{
						digitalOutputs.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge1.DigitalOutputs.Select(
								digitalOutput => new DiscretIoViewModel(digitalOutput)));
					}
					
					if (CurrentProject.HardwareConfiguration.Plc.Cartridge2 != null)
					{
						digitalOutputs.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge2.DigitalOutputs.Select(
								digitalOutput => new DiscretIoViewModel(digitalOutput)));
					}
					
					foreach (var moduleExtensionObject in CurrentProject.HardwareConfiguration.Plc.Extensions)
					{
						digitalOutputs.AddRange(
							moduleExtensionObject.DigitalOutputs.Select(digitalOutput => new DiscretIoViewModel(digitalOutput)));
					}

					int addressStartDigitalOutput;
					var ioscannerDigitalOutput = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStartDigitalOutput);
					if (ioscannerDigitalOutput != null)
					{
						foreach (var device in ioscannerDigitalOutput.Devices)
						{
							foreach (var moduleExtensionObject in device.ModulesExtensionObject)
							{
								digitalOutputs.AddRange(
									moduleExtensionObject.DigitalOutputs.Select(
										digitalOutput => new DiscretIoViewModel(digitalOutput)));
							}
						}
					}
					return digitalOutputs;
				// High speed counters come from the controller's ConfiguredHighSpeedCounters, not
				// directly from the project's software configuration.
				case ProgramTreeItemType.HighSpeedCounter:
					return ConfiguredHighSpeedCounters.Select(hsc => new BasicMemoryObjectViewModel(hsc));
				// The filter compares against SelectedPulseGeneratorType when the result is
				// enumerated, not when it is returned. If the selection changes in between, a
				// different subset of pulse generators is produced.
				case ProgramTreeItemType.PulseTrainOutput:
					return
						ConfiguredPulseTrainOutputs.Where(e => e.Type == SelectedPulseGeneratorType)
						                           .Select(pto => new PulseGeneratorViewModel(pto, true));
				case ProgramTreeItemType.SystemBit:
					return CurrentProject.SoftwareConfiguration.SystemBits.Select(systemBit => new BasicMemoryObjectViewModel(systemBit));
				case ProgramTreeItemType.SystemWord:
					return CurrentProject.SoftwareConfiguration.SystemWords.Select(systemWord => new BasicMemoryObjectViewModel(systemWord));
				// The list is typed as BasicMemoryObjectViewModel and returned through IEnumerable
				// covariance. This works only because that view model is a reference type usable
				// as IDataConfigurationViewModel.
				case ProgramTreeItemType.InputStatus:
					var inputStatus = new List<BasicMemoryObjectViewModel>();
					// Input status gathers the analog input status entries in the same order as
					// the analog input branch: CPU, cartridges, extensions, then IO scanner device
					// modules.
					inputStatus.AddRange(
						CurrentProject.HardwareConfiguration.Plc.Cpu.AnalogInputsStatus.Select(
							analogInputStatus => new BasicMemoryObjectViewModel(analogInputStatus)));
					
					if (CurrentProject.HardwareConfiguration.Plc.Cartridge1 != null)
					{
						inputStatus.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge1.AnalogInputsStatus.Select(
								analogInputStatus => new BasicMemoryObjectViewModel(analogInputStatus)));
					}

					if (CurrentProject.HardwareConfiguration.Plc.Cartridge2 != null)
					{
						inputStatus.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge2.AnalogInputsStatus.Select(
								analogInputStatus => new BasicMemoryObjectViewModel(analogInputStatus)));
					}
					
					foreach (var moduleExtensionObject in CurrentProject.HardwareConfiguration.Plc.Extensions)
					{
						inputStatus.AddRange(
							moduleExtensionObject.AnalogInputsStatus.Select(analogInputStatus => new BasicMemoryObjectViewModel(analogInputStatus)));
					}

					int addressStartInputStatus;
					var ioscannerInputStatus = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStartInputStatus);
					if (ioscannerInputStatus != null)
					{
						foreach (var device in ioscannerInputStatus.Devices)
						{
							foreach (var moduleExtensionObject in device.ModulesExtensionObject)
							{
								inputStatus.AddRange(
									moduleExtensionObject.AnalogInputsStatus.Select(analogInputStatus => new BasicMemoryObjectViewModel(analogInputStatus)));
							}
						}
					}
					return inputStatus;
				// Output status mirrors input status, using the AnalogOutputsStatus entries from
				// each source.
				case ProgramTreeItemType.OutputStatus:
					var outputStatus = new List<BasicMemoryObjectViewModel>();
					outputStatus.AddRange(
						CurrentProject.HardwareConfiguration.Plc.Cpu.AnalogOutputsStatus.Select(
							analogOutputStatus => new BasicMemoryObjectViewModel(analogOutputStatus)));
					
					if (CurrentProject.HardwareConfiguration.Plc.Cartridge1 != null)
					{
						outputStatus.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge1.AnalogOutputsStatus.Select(
								analogOutputStatus => new BasicMemoryObjectViewModel(analogOutputStatus)));
					}
					
					if (CurrentProject.HardwareConfiguration.Plc.Cartridge2 != null)
					{
						outputStatus.AddRange(
							CurrentProject.HardwareConfiguration.Plc.Cartridge2.AnalogOutputsStatus.Select(
								analogOutputStatus => new BasicMemoryObjectViewModel(analogOutputStatus)));
					}
					
					foreach (var moduleExtensionObject in CurrentProject.HardwareConfiguration.Plc.Extensions)
					{
						outputStatus.AddRange(
							moduleExtensionObject.AnalogOutputsStatus.Select(
								analogOutputStatus => new BasicMemoryObjectViewModel(analogOutputStatus)));
					}

					int addressStartOutputStatus;
					var ioscannerOutputStatus = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStartOutputStatus);
					if (ioscannerOutputStatus != null)
					{
						foreach (var device in ioscannerOutputStatus.Devices)
						{
							foreach (var moduleExtensionObject in device.ModulesExtensionObject)
							{
								outputStatus.AddRange(
									moduleExtensionObject.AnalogOutputsStatus.Select(
										analogOutputStatus => new BasicMemoryObjectViewModel(analogOutputStatus)));
							}
						}
					}
					return outputStatus;
				// Unlike the other I/O branches, IO scanner status reads only from the scanner
				// entity and adds no PLC-local entries. With no scanner, the list is empty.
				case ProgramTreeItemType.IoScannerStatus:
					var ioscannerStatus = new List<BasicMemoryObjectViewModel>();
					int addressStartIoscannerStatus;
					var ioscannerStatusEntity = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStartIoscannerStatus);
					if (ioscannerStatusEntity != null)
					{
						// The result interleaves entries: each device status register is followed
						// by the input status registers whose Address string starts with that
						// device's address. Matching is a plain string prefix test. With device
						// addresses "A1" and "A10", an input "A10x" matches both and is listed
						// under each, and an input matching no device address is left out.
						foreach (var registerDeviceStatusIoScanner in ioscannerStatusEntity.RegisterDeviceStatusIoScanner)
						{
							ioscannerStatus.Add(new BasicMemoryObjectViewModel(registerDeviceStatusIoScanner));
							ioscannerStatus.AddRange(
								ioscannerStatusEntity.RegisterInputsStatusIoScanner.Where(
									r => r.Address.StartsWith(
										registerDeviceStatusIoScanner.Address)).Select(
											ds => new BasicMemoryObjectViewModel(ds)));
						}
					}
					return ioscannerStatus;
				case ProgramTreeItemType.GrafcetStep:
					return CurrentProject.SoftwareConfiguration.GrafcetSteps.Select(
						grafcetStep => new GrafcetStepViewModel(grafcetStep));
				// Input and output assemblies and input and holding registers are read only from
				// the CPU, and all four share NetworkObjectViewModel.
				case ProgramTreeItemType.InputAssembly:
					return CurrentProject.HardwareConfiguration.Plc.Cpu.InputAssemblys.Select(assemblyInput => new NetworkObjectViewModel(assemblyInput));
				case ProgramTreeItemType.OutputAssembly:
					return
						CurrentProject.HardwareConfiguration.Plc.Cpu.OutputAssemblys.Select(
							assemblyOutput => new NetworkObjectViewModel(assemblyOutput));
				case ProgramTreeItemType.InputRegister:
					return
						CurrentProject.HardwareConfiguration.Plc.Cpu.InputRegisters.Select(
							inputRegister => new NetworkObjectViewModel(inputRegister));
				case ProgramTreeItemType.HoldingRegister:
					return
						CurrentProject.HardwareConfiguration.Plc.Cpu.HoldingRegisters.Select(
							inputRegister => new NetworkObjectViewModel(inputRegister));
				// Motion task tables are passed true as the second view model argument, as pulse
				// generators and IO scanner objects are elsewhere in this method.
				case ProgramTreeItemType.MotionTaskTables:
					return CurrentProject.SoftwareConfiguration.MotionTaskTables.Select(
						motionTable => new MotionTaskTablesViewModel(motionTable, true));
				// This case reuses the addressStart variable declared in the analog output
				// section, which is legal because switch sections share one scope. The out call
				// assigns it before use, and its value is then ignored.
				case ProgramTreeItemType.DigitalInputIoScanner:
					var ioscanner1 = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStart);
					if (ioscanner1 != null)
					{
						return
							ioscanner1.DigitalInputsIoScanner.Select(obj => new IoScannerObjectViewModel(obj, true));
					}
					// With no IO scanner configured, an empty list is returned rather than null,
					// so callers can enumerate without a check. The other scanner-only branches
					// below behave the same way.
					return new List<IDataConfigurationViewModel>();
				case ProgramTreeItemType.DigitalOutputIoScanner:
					var ioscanner2 = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStart);
					if (ioscanner2 != null)
					{
						return
							ioscanner2.DigitalOutputsIoScanner.Select(obj => new IoScannerObjectViewModel(obj, true));
					}
					return new List<IDataConfigurationViewModel>();
				// Register inputs and outputs of the scanner are wrapped in
				// IoScannerObjectViewModel, like the scanner's digital points.
				case ProgramTreeItemType.RegisterInputIoScanner:
					var ioscanner3 = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStart);
					if (ioscanner3 != null)
					{
						return
							ioscanner3.RegisterInputsIoScanner.Select(obj => new IoScannerObjectViewModel(obj, true));
					}
					return new List<IDataConfigurationViewModel>();
				case ProgramTreeItemType.RegisterOutputIoScanner:
					var ioscanner4 = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStart);
					if (ioscanner4 != null)
					{
						return
							ioscanner4.RegisterOutputsIoScanner.Select(obj => new IoScannerObjectViewModel(obj, true));
					}
					return new List<IDataConfigurationViewModel>();
				// Drives are taken from the IO scanner entity and wrapped in the generic view
				// model.
				case ProgramTreeItemType.Drive:
					var ioscanner5 = IoScannerHelper.GetIoScannerEntity(CurrentProject, out addressStart);
					if (ioscanner5 != null)
					{
						return ioscanner5.Drives.Select(obj => new BasicMemoryObjectViewModel(obj));
					}
					return new List<IDataConfigurationViewModel>();
				// User function block instances are listed only for the POU currently selected in
				// the tree, identified by its name.
				case ProgramTreeItemType.UserDefineFunctionBlock:
					var viewModels = new List<UserDefineFunctionBlockViewModel>();
					// If several POUs share the selected name, FirstOrDefault keeps the first in
					// collection order. If none matches, the result is null and an empty list is
					// returned.
					UserFunctionBlockPou currentUfbPou =
						CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Where(
							x => x.Name == SelectedProgramTreeItemName).FirstOrDefault();

					if (currentUfbPou != null)
					{
						// Instances are linked to their POU by Id, not by name. Only blocks whose
						// UserDefineFunctionPouId equals the found POU's Id are included, and the
						// list is built eagerly.
						IEnumerable<UserDefineFunctionBlock> ufbList = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Where(x => x.UserDefineFunctionPouId == currentUfbPou.Id);
						
						foreach (UserDefineFunctionBlock ufb in ufbList)
						{
							viewModels.Add(new UserDefineFunctionBlockViewModel(ufb));
						}
					}

					return viewModels;
				// Any item type without a case, including ones added to the enum later, yields an
				// empty list instead of throwing.
				default:
					return new List<IDataConfigurationViewModel>();
			}
		}

		#endregion
	}
}
