/*
 * Decides whether a PLC object's index falls within the allocated range for its kind in the
 * current project. IsStrictlyAllocated reads the software and hardware configuration from the
 * service locator's current context. It then picks, by operand type, the last allocated object of
 * that kind and compares indexes; some operand types are answered directly without any lookup. Two
 * private GetLastObjectAllocated overloads find that last object: one for typed collections,
 * governed by an allocation mode, and one for generic function blocks, filtered by program element
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;


namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static class AllocationHelper
    {
        #region Public Methods

        /// <summary>
        /// Returns true when basePlcObject.Index is not greater than the Index of the last
        /// allocated object of the chosen kind. For example, if the last allocated index is 9, an
        /// object with index 9 gives true and one with index 10 gives false. When nothing of that
        /// kind is allocated, the result is false.
        /// </summary>
        public static bool IsStrictlyAllocated(BasePlcObject basePlcObject, SimpleOperandType operandType)
        {
            // Both configurations are fetched from the current project on every call, so
            // ServiceLocator.Current must already be set up and hold a context with a current
            // project.
            SoftwareConfiguration softwareConfiguration = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration;
            HardwareConfiguration hardwareConfiguration = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.HardwareConfiguration;
            BasePlcObject simpleObjectAllocated = null;

            switch (operandType)
            {
                case SimpleOperandType.MemoryBit:
                    simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.MemoryBits, softwareConfiguration.MemoryBitsMemoryAllocation);
                    break;
                // Words, double words, floats and their bit extractions all share the MemoryWords
                // collection and its allocation setting. The operand's own Index is compared
                // against the last allocated memory word.
                case SimpleOperandType.MemoryWord:
                case SimpleOperandType.MemoryDoubleWord:
                case SimpleOperandType.MemoryFloatWord:
                case SimpleOperandType.MemoryWordBitExtraction:
                case SimpleOperandType.MemoryDoubleBitExtraction:
                case SimpleOperandType.MemoryFloatBitExtraction:
                    simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.MemoryWords, softwareConfiguration.MemoryWordsMemoryAllocation);
                    break;
                // Constant operands follow the same pattern as memory words, using the
                // ConstantWords collection and its allocation setting.
                case SimpleOperandType.ConstantWord:
                case SimpleOperandType.ConstantDoubleWord:
                case SimpleOperandType.ConstantFloatWord:
                case SimpleOperandType.ConstantWordBitExtraction:
                    simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.ConstantWords, softwareConfiguration.ConstantWordsMemoryAllocation);
                    break;
                case SimpleOperandType.TimerFunctionBlock:
                    simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.Timers, softwareConfiguration.TimersMemoryAllocation);
                    break;
                case SimpleOperandType.ScheduleFunctionBlock:
                    simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.ScheduleBlocks, softwareConfiguration.SchsMemoryAllocation);
                    break;
                case SimpleOperandType.LifoFifoRegisterFunctionBlock:
                    simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.Registers, softwareConfiguration.RegistersMemoryAllocation);
                    break;
                case SimpleOperandType.CounterFunctionBlock:
                    simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.Counters, softwareConfiguration.CountersMemoryAllocation);
                    break;
                case SimpleOperandType.DrumControllerFunctionBlock:
                    simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.Drums, softwareConfiguration.DrumsMemoryAllocation);
                    break;
                case SimpleOperandType.ShiftBitRegisterFunctionBlock:
                    simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.ShiftBitRegisters, softwareConfiguration.SbrsMemoryAllocation);
                    break;
                case SimpleOperandType.StepCounterFunctionBlock:
                    simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.StepCounters, softwareConfiguration.ScsMemoryAllocation);
                    break;
                case SimpleOperandType.FastCounterFunctionBlock:
                case SimpleOperandType.FastCounterFunctionBlockDoubleValue:
                    // Fast counters have no allocation setting. The last configured one, in
                    // collection order, serves as the upper bound.
                    simpleObjectAllocated = softwareConfiguration.FastCounters.LastOrDefault(f => f.IsConfigured);
                    break;
                case SimpleOperandType.HighSpeedCounterFunctionBlock:
                case SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue:
                    // High speed counters, and the pulse and frequency operands below, come from
                    // the CPU in the hardware configuration rather than the software
                    // configuration.
                    simpleObjectAllocated = hardwareConfiguration.Plc.Cpu.HighSpeedCounters.LastOrDefault(f => f.IsConfigured);
                    break;
                case SimpleOperandType.PulseFunctionBlock:
                case SimpleOperandType.PulseWidthModulationFunctionBlock:
                case SimpleOperandType.FrequencyGenerator:
                case SimpleOperandType.FrequencyGeneratorDoubleValue:
                case SimpleOperandType.PulseFunctionBlockDoubleValue:
                    simpleObjectAllocated = hardwareConfiguration.Plc.Cpu.PulseTrainOutputs.LastOrDefault(f => f.IsConfigured);
                    break;
                case SimpleOperandType.GenericFunctionBlock:
                    // The generic block is identified by the first function block whose
                    // BaseAddress occurs in the object's Address string. That block's
                    // ProgramElementType then selects the blocks to compare against. If no block
                    // matches, simpleObjectAllocated stays null and the method returns false.
                    var fb = softwareConfiguration.FunctionBlocks.Where(item => item != null).Cast<IFunctionBlock>().FirstOrDefault(item => basePlcObject.Address.Contains(item.BaseAddress));
                    if (fb != null)
                    {
                        simpleObjectAllocated = GetLastObjectAllocated(softwareConfiguration.FunctionBlocks, fb.ProgramElementType);
                    }
                    break;
                case SimpleOperandType.UserFunctionParamWord:
                case SimpleOperandType.UserFunctionVarWord:
                case SimpleOperandType.UserFunctionRetWord:
                case SimpleOperandType.UserFunctionParamDoubleWord:
                case SimpleOperandType.UserFunctionVarDoubleWord:
                case SimpleOperandType.UserFunctionRetDoubleWord:
                case SimpleOperandType.UserFunctionParamFloat:
                case SimpleOperandType.UserFunctionVarFloat:
                case SimpleOperandType.UserFunctionRetFloat:
                case SimpleOperandType.UserFunctionParamWordBitExtraction:
                case SimpleOperandType.UserFunctionVarWordBitExtraction:
                case SimpleOperandType.UserFunctionRetWordBitExtraction:
                    // For user function operands, allocation means a non-empty CompiledAddress. An
                    // object that is not a UserFunctionObject falls through with a null allocated
                    // object, giving false.
                    var userFunctionObject = basePlcObject as UserFunctionObject;
                    if (userFunctionObject != null)
                    {
                        return !String.IsNullOrEmpty(userFunctionObject.CompiledAddress);
                    }
                    break;
                // User-defined function blocks are always reported as not allocated, and indexed
                // function blocks always as allocated.
                case SimpleOperandType.UserDefineFunctionBlock: return false;
                case SimpleOperandType.IndexedFunctionBlock: return true;
                // I/O, system bits and words, and Grafcet steps are always treated as allocated,
                // with no lookup.
                case SimpleOperandType.DiscretInput:
                case SimpleOperandType.DiscretOutput:
                case SimpleOperandType.AnalogInput:
                case SimpleOperandType.AnalogOutput:
                case SimpleOperandType.AnalogIoStatus:
                case SimpleOperandType.InputAssembly:
                case SimpleOperandType.OutputAssembly:
                case SimpleOperandType.InputRegister:
                case SimpleOperandType.HoldingRegister:
                case SimpleOperandType.DigitalInputIoScanner:
                case SimpleOperandType.DigitalOutputIoScanner:
                case SimpleOperandType.RegisterInputIoScanner:
                case SimpleOperandType.RegisterOutputIoScanner:
                case SimpleOperandType.RegisterDeviceIoScannerStatus:
                case SimpleOperandType.RegisterInputIoScannerStatus:
                case SimpleOperandType.SystemBit:
                case SimpleOperandType.SystemWord:
                case SimpleOperandType.GrafcetStep:
                    return true;
                // Any operand type not listed above is treated as not allocated.
                default:
                    return false;
            }
            // The null check comes first, so a kind with no allocated object yields false instead
            // of throwing.
            return simpleObjectAllocated != null && !(basePlcObject.Index > simpleObjectAllocated.Index);

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// In Force mode, the last allocated object is the one whose Index equals ForcedCount - 1;
        /// for instance, ForcedCount 50 selects index 49. If no object has that index, such as when
        /// ForcedCount is 0 and the target is -1, the result is null. Otherwise, the last object in
        /// collection order with Used or EqUsed set is returned.
        /// </summary>
        private static T GetLastObjectAllocated<T>(ICollection<T> basePlcObjects, MemoryAllocationEntity memoryAllocationEntity) where T : BasePlcObject
        {
            T simpleObject = null;

            if (memoryAllocationEntity.Allocation == AllocationModeEnum.Force)
            {
                simpleObject = basePlcObjects.LastOrDefault(b => b.Index == memoryAllocationEntity.ForcedCount - 1);
            }
            else
            {
                simpleObject = basePlcObjects.LastOrDefault(b => b.Used || b.EqUsed);
            }
            return simpleObject;
        }

        /// <summary>
        /// Returns the highest-index used function block of the given program element type, or null
        /// when none of that type is used.
        /// </summary>
        private static BasePlcObject GetLastObjectAllocated(FunctionBlockCollection functionBlockCollection, ProgramElementTypes programElementType)
        {
            // The blocks are copied into a list and sorted by Index, so that LastOrDefault picks
            // the used block with the highest index regardless of the collection's own order.
            var items = functionBlockCollection.Where(fb => fb.ProgramElementType == programElementType).Cast<BasePlcObject>().ToList();
            items.Sort((item1, item2) => item1.Index.CompareTo(item2.Index));
            BasePlcObject simpleObjectAllocated = items.LastOrDefault(fb => fb.Used);

            if (simpleObjectAllocated != null)
            {
                return simpleObjectAllocated;
            }
            return null;
        }

        #endregion
    }
}
