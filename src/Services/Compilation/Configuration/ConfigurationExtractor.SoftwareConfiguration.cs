/*
 * Fills a SoftwareObjectsConfiguration from a ProjectDescriptor by handing each group of PLC
 * objects, tagged with its program tree item type, to BuildSoftwareTextConfiguration overloads
 * kept in other parts of this partial class. Fixed collections from the software configuration and
 * from the CPU's network setup are passed first, in a set order. IO scanner tables are added only
 * when a serial line runs the slave protocol. Function blocks are then grouped by element type,
 * sorted by Index and mapped to a tree item type through a switch. SMS and data logging blocks are
 * routed to typed overloads instead of the shared call.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration{internal partial class ConfigurationExtractor : IConfigurationExtractor {
/// <summary>
/// Reads only from projectDescriptor and writes only through the BuildSoftwareTextConfiguration
/// calls. Apart from the null check on the additional serial line, none of the nested configuration
/// objects is checked for null here.
/// </summary>
static void BuildSoftwareConfiguration(SoftwareObjectsConfiguration configuration,ProjectDescriptor projectDescriptor){
// An explicit type argument selects the generic overload for that element type. Calls without one,
// such as Drums below, rely on type inference or on another overload.
BuildSoftwareTextConfiguration<ConstantWord>(configuration, ProgramTreeItemType.ConstantWord,projectDescriptor.SoftwareConfiguration.ConstantWords);
BuildSoftwareTextConfiguration<Counter>(configuration, ProgramTreeItemType.Counter,projectDescriptor.SoftwareConfiguration.Counters);
BuildSoftwareTextConfiguration(configuration, ProgramTreeItemType.Drum,projectDescriptor.SoftwareConfiguration.Drums);
BuildSoftwareTextConfiguration(configuration, ProgramTreeItemType.MemoryBit,projectDescriptor.SoftwareConfiguration.MemoryBitsMemoryAllocation);
BuildSoftwareTextConfiguration(configuration, ProgramTreeItemType.MemoryWord,projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation);
// These three collections come from the CPU's hardware configuration, not the software
// configuration, but are all passed as NetworkObject.
BuildSoftwareTextConfiguration<NetworkObject>(configuration, ProgramTreeItemType.InputAssembly,projectDescriptor.HardwareConfiguration.Plc.Cpu.InputAssemblys);
BuildSoftwareTextConfiguration<NetworkObject>(configuration, ProgramTreeItemType.OutputAssembly,projectDescriptor.HardwareConfiguration.Plc.Cpu.OutputAssemblys);
BuildSoftwareTextConfiguration<NetworkObject>(configuration, ProgramTreeItemType.InputRegister,projectDescriptor.HardwareConfiguration.Plc.Cpu.InputRegisters);
// At most one serial line contributes IO scanner tables. The main line is checked first, and the
// additional line is only looked at when the main one is not a slave. If both are slaves, the
// additional line's scanner is skipped.
if (projectDescriptor.HardwareConfiguration.Plc.SerialLineConfiguration.Protocol == Protocol.Slave) {
BuildSoftwareTextConfiguration<DigitalIoScanner>(
                                   configuration, ProgramTreeItemType.DigitalInputIoScanner, projectDescriptor.HardwareConfiguration.Plc.SerialLineConfiguration.IoScannerEntity.DigitalInputsIoScanner);
BuildSoftwareTextConfiguration<DigitalIoScanner>(
                                   configuration, ProgramTreeItemType.DigitalOutputIoScanner, projectDescriptor.HardwareConfiguration.Plc.SerialLineConfiguration.IoScannerEntity.DigitalOutputsIoScanner);
BuildSoftwareTextConfiguration<RegisterIoScanner>(
                                   configuration, ProgramTreeItemType.RegisterInputIoScanner, projectDescriptor.HardwareConfiguration.Plc.SerialLineConfiguration.IoScannerEntity.RegisterInputsIoScanner);
BuildSoftwareTextConfiguration<RegisterIoScanner>(
                                   configuration, ProgramTreeItemType.RegisterOutputIoScanner, projectDescriptor.HardwareConfiguration.Plc.SerialLineConfiguration.IoScannerEntity.RegisterOutputsIoScanner);
// The status entry is built from the whole IoScannerEntity, not from one of its lists.
BuildSoftwareTextConfiguration(configuration, ProgramTreeItemType.IoScannerStatus,
                                   projectDescriptor.HardwareConfiguration.Plc.SerialLineConfiguration.IoScannerEntity); }
else if (projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration != null &&
                                      projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.Protocol == Protocol.Slave) {
// These are the same four tables and status entry as above, read from the additional serial line's
// scanner.
BuildSoftwareTextConfiguration<DigitalIoScanner>(
                                   configuration, ProgramTreeItemType.DigitalInputIoScanner,
                                   projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.
                                   DigitalInputsIoScanner);
BuildSoftwareTextConfiguration<DigitalIoScanner>(
                                   configuration, ProgramTreeItemType.DigitalOutputIoScanner,
                                   projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.
                                   DigitalOutputsIoScanner);
BuildSoftwareTextConfiguration<RegisterIoScanner>(
                                   configuration, ProgramTreeItemType.RegisterInputIoScanner,
                                   projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.
                                   RegisterInputsIoScanner);
BuildSoftwareTextConfiguration<RegisterIoScanner>(
                                   configuration, ProgramTreeItemType.RegisterOutputIoScanner,
                                   projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.
                                   RegisterOutputsIoScanner);
BuildSoftwareTextConfiguration(
                                   configuration, ProgramTreeItemType.IoScannerStatus,
                                   projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity);
                              }
// Runs whether or not a scanner was built, so these objects always follow any scanner entries.
BuildSoftwareTextConfiguration<Register>(configuration, ProgramTreeItemType.Register,projectDescriptor.SoftwareConfiguration.Registers);
BuildSoftwareTextConfiguration(configuration, ProgramTreeItemType.ScheduleBlock,projectDescriptor.SoftwareConfiguration.ScheduleBlocks);
BuildSoftwareTextConfiguration<StepCounter>(configuration, ProgramTreeItemType.StepCounter,projectDescriptor.SoftwareConfiguration.StepCounters);
BuildSoftwareTextConfiguration<TimerTM>(configuration, ProgramTreeItemType.Timer,projectDescriptor.SoftwareConfiguration.Timers);
BuildSoftwareTextConfiguration<FastCounter>(configuration, ProgramTreeItemType.FastCounter,projectDescriptor.SoftwareConfiguration.FastCounters);
BuildSoftwareTextConfiguration<Pid>(configuration, ProgramTreeItemType.PID,projectDescriptor.SoftwareConfiguration.Pids);
BuildSoftwareTextConfiguration(configuration, ProgramTreeItemType.MotionTaskTables, projectDescriptor.SoftwareConfiguration.MotionTaskTables);
// GroupBy keeps the order in which each element type first appears in FunctionBlocks. Each type is
// therefore handled once, with all its blocks in one call.
var funcBlockList= projectDescriptor.SoftwareConfiguration.FunctionBlocks.GroupBy(item => item.ProgramElementType);
foreach (var funcBlock in funcBlockList) {
// Cast to BasePlcObject gives one list type for every group, so the same Sort and shared call work
// for all of them. Cast throws InvalidCastException for an element that is not a BasePlcObject.
var funcBlockItemList= funcBlock.ToList().Cast<BasePlcObject>().ToList();
// Orders blocks by ascending Index, so indexes 3, 0, 1 become 0, 1, 3. List.Sort is not stable, so
// blocks with equal Index may come out in any order.
funcBlockItemList.Sort((item1, item2) => item1.Index.CompareTo(item2.Index));
// Every case that breaks sets treeItem. Cases that continue or throw never reach the use below,
// which keeps definite assignment intact.
ProgramTreeItemType treeItem;
switch (funcBlock.Key) {
// The PTO motion blocks map one to one onto tree item types, mostly with the same name.
case ProgramElementTypes.McMotionTaskPTO:
treeItem= ProgramTreeItemType.McMotionTaskPto;
break;
case ProgramElementTypes.McPowerPTO:
treeItem = ProgramTreeItemType.McPowerPto;
break;
case ProgramElementTypes.McMoveVelocityPTO:
treeItem = ProgramTreeItemType.McMoveVelocityPto;
break;
case ProgramElementTypes.McMoveRelativePTO:
treeItem = ProgramTreeItemType.McMoveRelativePto;
break;
case ProgramElementTypes.McMoveAbsolutePTO:
treeItem = ProgramTreeItemType.McMoveAbsolutePto;
break;
case ProgramElementTypes.McHomePTO:
treeItem = ProgramTreeItemType.McHomePto;
break;
case ProgramElementTypes.McSetPositionPTO:
treeItem = ProgramTreeItemType.McSetPositionPto;
break;
case ProgramElementTypes.McStopPTO:
treeItem = ProgramTreeItemType.McStopPto;
break;
case ProgramElementTypes.McHaltPTO:
treeItem = ProgramTreeItemType.McHaltPto;
break;
case ProgramElementTypes.McReadActualVelocityPTO:
treeItem = ProgramTreeItemType.McReadActualVelocityPto;
break;
case ProgramElementTypes.McReadActualPositionPTO:
treeItem = ProgramTreeItemType.McReadActualPositionPto;
break;
case ProgramElementTypes.McReadStatusPTO:
treeItem = ProgramTreeItemType.McReadStsPto;
break;
case ProgramElementTypes.McReadMotionStatePTO:
treeItem = ProgramTreeItemType.McReadMotionStatePto;
break;
case ProgramElementTypes.McReadAxisErrorPTO:
treeItem = ProgramTreeItemType.McReadAxisErrorPto;
break;
case ProgramElementTypes.McResetPTO:
treeItem= ProgramTreeItemType.McResetPto;
break;
case ProgramElementTypes.McTouchProbePTO:
treeItem = ProgramTreeItemType.McTouchProbePto;
break;
case ProgramElementTypes.McAbortTriggerPTO:
treeItem = ProgramTreeItemType.McAbortTriggerPto;
break;
case ProgramElementTypes.McReadParameterPTO:
treeItem = ProgramTreeItemType.McReadParameterPto;
break;
case ProgramElementTypes.McWriteParameterPTO:
treeItem = ProgramTreeItemType.McWriteParameterPto;
break;
case ProgramElementTypes.ReadVarBasic:
treeItem = ProgramTreeItemType.ReadVarBasic;
break;
case ProgramElementTypes.WriteVarBasic:
treeItem = ProgramTreeItemType.WriteVarBasic;
break;
case ProgramElementTypes.WriteReadVarBasic:
treeItem = ProgramTreeItemType.WriteReadVarBasic;
break;
case ProgramElementTypes.SendRecvMsgBasic:
treeItem = ProgramTreeItemType.SendRecvMsgBasic;
break;
// SMS blocks go to a typed overload, and continue skips the shared call at the end of the loop.
// OfType drops any element of the group that is not a SendRecvSMS.
case ProgramElementTypes.SendRecvSMS:
BuildSoftwareTextConfiguration(configuration, ProgramTreeItemType.SendRecvSMS,
funcBlockItemList.OfType<SendRecvSMS>());
continue;
case ProgramElementTypes.RtcFunctionBlock:
treeItem = ProgramTreeItemType.RtcFunctionBlock;
break;
// Handled like the SMS case: only DataLoggingBlock elements reach the typed overload, and the
// shared call is skipped.
case ProgramElementTypes.DataLoggingFunctionBlock:
BuildSoftwareTextConfiguration(configuration, ProgramTreeItemType.DataLoggingBlock,
funcBlockItemList.OfType<DataLoggingBlock>());
continue;
// The ATV motion blocks follow the same one-to-one mapping as the PTO ones.
case ProgramElementTypes.McPowerATV:
treeItem = ProgramTreeItemType.McPowerAtv;
break;
case ProgramElementTypes.McResetATV:
treeItem = ProgramTreeItemType.McResetAtv;
break;
case ProgramElementTypes.McJogATV:
treeItem = ProgramTreeItemType.McJogAtv;
break;
case ProgramElementTypes.McMoveVelATV:
treeItem = ProgramTreeItemType.McMoveVelAtv;
break;
case ProgramElementTypes.McStopATV:
treeItem = ProgramTreeItemType.McStopAtv;
break;
case ProgramElementTypes.McReadStatusATV:
treeItem = ProgramTreeItemType.McReadStatusAtv;
break;
case ProgramElementTypes.McReadMotionStateATV:
treeItem = ProgramTreeItemType.McReadMotionStateAtv;
break;
// Any element type without a case throws here. The remaining groups are not processed, and the
// calls already made are not undone.
default:
throw new NotImplementedException();
}
// This shared call receives the sorted list typed as BasePlcObject for every mapped type except
// the two routed above.
BuildSoftwareTextConfiguration(configuration, treeItem, funcBlockItemList);
}}
}}
