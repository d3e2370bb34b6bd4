/*
 * Regenerates PLC address strings and resizes memory object collections when the hardware
 * configuration changes. UpdateSimpleObjectsNumber sizes the project's memory, constant, system,
 * Grafcet-step and motion-table collections to the limits of a newly chosen CPU. UpdateIoAddress
 * numbers a list of extension modules and hands each one to UpdateModuleIoAddress. That method
 * rewrites the address of every channel in six I/O collections. For channels marked used, it calls
 * CheckFunctionBlocks so that schedule blocks, drums and PIDs storing the old address string
 * switch to the new one. UpdateIoAddressForCartridge rewrites cartridge addresses on its own
 * slot-based scheme and touches no function blocks.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    ///     Static helper
    /// </summary>
    public static partial class PlcHelper
    {
        /// <summary>
        ///     updates M bits, M Words, R words, and G steps accoring to the checked cpu.
        /// </summary>
        public static void UpdateSimpleObjectsNumber(ProjectDescriptor currentProject, DeviceObject newCpu)
        {
            // Each collection below goes to PlcObjects.UpdateCollection with a count from the new
            // CPU's technical configuration and a factory that builds an entry whose address is a
            // prefix plus its index. The double-word and float collections get one less than the
            // word maximum. Grafcet steps are named from index + 1, so index 0 becomes step 1. The
            // system bit and word collections are cast to ObservableCollection, which throws
            // InvalidCastException if the stored object is of another type.
            if (currentProject == null || newCpu == null)
            {
                // With no project or no CPU, the method returns without touching any collection.
                return;
            }

            // M Bits
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.InternalBitsMax, currentProject.SoftwareConfiguration.MemoryBits, index => new MemoryBit { Index = index, Address = "%M" + index });

            // M Words
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.MemoryWordsMax, currentProject.SoftwareConfiguration.MemoryWords, index => new MemoryWord { Index = index, Address = "%MW" + index });

            // M Double Words
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.MemoryWordsMax - 1, currentProject.SoftwareConfiguration.MemoryDoubleWords, index => new MemoryDoubleWord { Index = index, Address = "%MD" + index });

            // M Floats
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.MemoryWordsMax - 1, currentProject.SoftwareConfiguration.MemoryFloats, index => new MemoryFloat { Index = index, Address = "%MF" + index });

            // R Words
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.MemoryConstantWordsMax, currentProject.SoftwareConfiguration.ConstantWords, index => new ConstantWord { Index = index, Address = "%KW" + index });

            // R Double Words
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.MemoryConstantWordsMax - 1, currentProject.SoftwareConfiguration.ConstantDoubleWords, index => new ConstantDoubleWord { Index = index, Address = "%KD" + index });

            // R Floats
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.MemoryConstantWordsMax - 1, currentProject.SoftwareConfiguration.ConstantMemoryFloats, index => new ConstantFloat { Index = index, Address = "%KF" + index });

            // S bits
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.PlcNumberSysBits, (ObservableCollection<MemoryBit>)currentProject.SoftwareConfiguration.SystemBits, index => new MemoryBit { Index = index, Address = "%S" + index });
                              
            // S words
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.PlcNumberSysWords, (ObservableCollection<SystemWord>)currentProject.SoftwareConfiguration.SystemWords, index => new SystemWord { Index = index, Address = PlcObjectNameConstants.SystemWordNameConstant + index });

            // G Steps
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.GrafcetBitsMax, currentProject.SoftwareConfiguration.GrafcetSteps, index => new GrafcetStep { Index = index, Address = PlcObjectNameConstants.GrafcetStepNameConstant + (index + 1).ToString(CultureInfo.InvariantCulture) });

            // Motion Task Tables
            PlcObjects.UpdateCollection(newCpu.TechnicalConfiguration.PtoConfiguration.MotionTaskTableMax, currentProject.SoftwareConfiguration.MotionTaskTables, index => new MotionTaskTable { Index = index, Address = PlcObjectNameConstants.MotionTaskTableNameConstant + index });
        }

        /// <summary>
        ///     Used to update address of a modular cartridge.
        ///     The reason this is seperate is because a cartridge is totally different then a POU.
        /// </summary>
        public static void UpdateIoAddressForCartridge(CartridgeObject cartridge, int slot)
        {
            // A null cartridge is ignored and no address changes.
            if (cartridge == null)
            {
                return;
            }

            // Analog Input
            var i = 0;
            // Each kind of channel is numbered upward from the slot with its own counter, so the
            // first analog input and the first digital input both get slot + 0; with slot 2, the
            // third analog input gets 2 + 2 = 4. The device argument is null, which string.Format
            // renders as an empty string, and the module argument is always 0.
            foreach (var analogIo in cartridge.AnalogInputs)
            {
                analogIo.Address = string.Format(AddressTemplate, "%IW", null, 0, slot + i);
                i++;
            }

            // The counter restarts for each collection; without the reset, status channels would
            // continue numbering after the last analog input.
            i = 0;
            foreach (var analogIoStatus in cartridge.AnalogInputsStatus)
            {
                analogIoStatus.Address = string.Format(AddressTemplate, "%IWS", null, 0, slot + i);
                i++;
            }

            i = 0;
            foreach (var analogIo in cartridge.AnalogOutputs)
            {
                analogIo.Address = string.Format(AddressTemplate, "%QW", null, 0, slot + i);
                i++;
            }

            i = 0;
            foreach (var analogIoStatus in cartridge.AnalogOutputsStatus)
            {
                analogIoStatus.Address = string.Format(AddressTemplate, "%QWS", null, 0, slot + i);
                i++;
            }

            i = 0;
            // Discrete channels follow the same scheme. This method does not look up schedules,
            // drums or PIDs that refer to a cartridge's previous address.
            foreach (var discreteInput in cartridge.DigitalInputs)
            {
                discreteInput.Address = string.Format(AddressTemplate, "%I", null, 0, slot + i);
                i++;
            }

            i = 0;
            foreach (var discreteOutput in cartridge.DigitalOutputs)
            {
                discreteOutput.Address = string.Format(AddressTemplate, "%Q", null, 0, slot + i);
                i++;
            }
        }

        /// <summary>
        ///     Use to re-generate address strings for modules, expanders, & cartridges
        /// </summary>
        public static void UpdateIoAddress(int mainIndex, ObservableCollection<ModuleExtensionObject> extensions)
        {
            // A null list leaves all addresses as they are.
            if (extensions == null)
            {
                return;
            }

            //get disable validation service and disable it
            var validationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            // The current flag is saved rather than assumed false, so a caller that had already
            // disabled validation still finds it disabled afterwards; validation stays off for the
            // whole rewrite.
            var disableValidation = validationService.DisableValidation;
            validationService.DisableValidation = true;

            // Numbering starts at 1 and advances only after a non-expander, so an expander shares
            // its number with the module that follows it. For module A, expander E, module B: A
            // gets 1, E gets 2 and B also gets 2.
            var deviceIndex = 1;
            foreach (var item in extensions)
            {
                // Each ModuleExtensionObject is passed where a DeviceObject is expected, and the
                // running number becomes the module part of all its addresses.
                UpdateModuleIoAddress(mainIndex, item, deviceIndex);
                if (!item.IsExpander)
                {
                    deviceIndex++;
                }
            }

            //restore validation service DisableValidation flag
            validationService.DisableValidation = disableValidation;
        }

        /// <summary>
        ///     re-generate the io address strings of a module
        /// </summary>
        public static void UpdateModuleIoAddress(int mainIndex, DeviceObject device, int moduleIndex)
        {
            // The device part of every address comes from GetDeviceIndex applied to mainIndex,
            // computed once and shared by all channels of this module.
            var deviceIndex = GetDeviceIndex(mainIndex);

            // Analog Input
            for (var i = device.AnalogInputs.Count - 1; i >= 0; i--)
            {
                // Used and unused channels get the same new address. Only for a used channel is
                // the previous address captured first, because CheckFunctionBlocks needs both
                // strings to find and replace references. The channel number is the position in
                // the collection, so the entry at position 3 gets 3 as the last format argument.
                if (device.AnalogInputs[i].Used)
                {
                    var oldAddress = device.AnalogInputs[i].Address;
                    device.AnalogInputs[i].Address = string.Format(AddressTemplate, "%IW", deviceIndex,
                                                                   moduleIndex, i);
                    // CheckFunctionBlocks must run after the assignment, since it reads the
                    // channel's Address as the replacement value.
                    CheckFunctionBlocks(oldAddress, device.AnalogInputs[i]);
                }
                else
                {
                    // An unused channel skips the function-block pass, so blocks holding its old
                    // address are not rewritten here.
                    device.AnalogInputs[i].Address = string.Format(AddressTemplate, "%IW", deviceIndex, moduleIndex, i);
                }
            }

            // Analog Input Status
            for (var i = device.AnalogInputsStatus.Count - 1; i >= 0; i--)
            {
                // Analog input status words follow the same pattern with the %IWS prefix.
                if (device.AnalogInputsStatus[i].Used)
                {
                    var oldAddress = device.AnalogInputsStatus[i].Address;
                    device.AnalogInputsStatus[i].Address = string.Format(AddressTemplate, "%IWS", deviceIndex,
                                                                         moduleIndex, i);
                    CheckFunctionBlocks(oldAddress, device.AnalogInputsStatus[i]);
                }
                else
                {
                    device.AnalogInputsStatus[i].Address = string.Format(AddressTemplate, "%IWS", deviceIndex,
                                                                         moduleIndex, i);
                }
            }

            // Analog Output
            for (var i = device.AnalogOutputs.Count - 1; i >= 0; i--)
            {
                // Output channels use the same position-based numbering. A PID whose analog output
                // holds the old string is updated through CheckFunctionBlocks.
                if (device.AnalogOutputs[i].Used)
                {
                    var oldAddress = device.AnalogOutputs[i].Address;
                    device.AnalogOutputs[i].Address = string.Format(AddressTemplate, "%QW", deviceIndex,
                                                                    moduleIndex, i);
                    CheckFunctionBlocks(oldAddress, device.AnalogOutputs[i]); 
                }
                else
                {
                    device.AnalogOutputs[i].Address = string.Format(AddressTemplate, "%QW", deviceIndex, moduleIndex, i);
                }
            }

            // Analog Output Status
            for (var i = device.AnalogOutputsStatus.Count - 1; i >= 0; i--)
            {
                if (device.AnalogOutputsStatus[i].Used)
                {
                    var oldAddress = device.AnalogOutputsStatus[i].Address;
                    device.AnalogOutputsStatus[i].Address = string.Format(AddressTemplate, "%QWS", deviceIndex,
                                                                          moduleIndex, i);
                    CheckFunctionBlocks(oldAddress, device.AnalogOutputsStatus[i]);
                }
                else
                {
                    device.AnalogOutputsStatus[i].Address = string.Format(AddressTemplate, "%QWS", deviceIndex,
                                                                          moduleIndex, i);
                }
            }

            // Discrete Input
            for (var i = device.DigitalInputs.Count - 1; i >= 0; i--)
            {
                // Discrete inputs and outputs repeat the pattern, so drum outputs, schedule output
                // bits and PID bits pointing at them are carried over to the new addresses.
                if (device.DigitalInputs[i].Used)
                {
                    var oldAddress = device.DigitalInputs[i].Address;
                    device.DigitalInputs[i].Address = string.Format(AddressTemplate, "%I", deviceIndex, moduleIndex, i);
                    CheckFunctionBlocks(oldAddress, device.DigitalInputs[i]);
                }
                else
                {
                    device.DigitalInputs[i].Address = string.Format(AddressTemplate, "%I", deviceIndex, moduleIndex, i);
                }
            }

            // Discrete Output
            for (var i = device.DigitalOutputs.Count - 1; i >= 0; i--)
            {
                if (device.DigitalOutputs[i].Used)
                {
                    var oldAddress = device.DigitalOutputs[i].Address;
                    device.DigitalOutputs[i].Address = string.Format(AddressTemplate, "%Q", deviceIndex, moduleIndex, i);
                    CheckFunctionBlocks(oldAddress, device.DigitalOutputs[i]);
                }
                else
                {
                    device.DigitalOutputs[i].Address = string.Format(AddressTemplate, "%Q", deviceIndex, moduleIndex, i);
                }
            }
        }

        /// <summary>
        /// if the old address is in any schedules or drums or pids update it.
        /// </summary>
        private static void CheckFunctionBlocks(string old, BasePlcObject io)
        {
            // Each usage entry is compared with the Address of the schedule blocks, drums and PIDs
            // in the project held by SoMachineBasicContext, so a usage picks which block to patch.
            // An object with no usages changes nothing.
            foreach (var usage in io.Usages)
            {
                // FirstOrDefault takes only the first schedule with that address; the string
                // comparison is exact and case-sensitive.
                var schedule = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.ScheduleBlocks.FirstOrDefault(s => s.Address == usage);
                if (schedule != null)
                {
                    // Only the output bit is compared, and a schedule whose output bit holds
                    // another address is left alone.
                    if (schedule.OutputBit == old)
                    {
                        schedule.OutputBit = io.Address;
                    }
                }

                var drum = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.Drums.FirstOrDefault(d => d.Address == usage);
                if (drum != null)
                {
                    // Every drum bit whose Outputs equals the old address is redirected, not just
                    // the first.
                    foreach (var bit in drum.Bits.Where(b => b.Outputs == old))
                    {
                        bit.Outputs = io.Address;
                    }
                }

                // Each PID field is checked on its own. With old address A and new address B, a
                // PID whose Measurement and Trigger both hold A ends with both set to B, while an
                // AnalogOutput holding C stays C.
                var pid = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.Pids.FirstOrDefault(p => p.Address == usage);
                if (pid != null)
                {
                    if (pid.Measurement == old)
                    {
                        pid.Measurement = io.Address;
                    }

                    if (pid.AlarmLowOutput == old)
                    {
                        pid.AlarmLowOutput = io.Address;
                    }

                    if (pid.AlarmHighOutput == old)
                    {
                        pid.AlarmHighOutput = io.Address;
                    }

                    if (pid.Trigger == old)
                    {
                        pid.Trigger = io.Address;
                    }

                    if (pid.LimitsBit == old)
                    {
                        pid.LimitsBit = io.Address;
                    }

                    if (pid.ManualModeBit == old)
                    {
                        pid.ManualModeBit = io.Address;
                    }

                    if (pid.AnalogOutput == old)
                    {
                        pid.AnalogOutput = io.Address;
                    }

                    if (pid.PwmOutputBit == old)
                    {
                        pid.PwmOutputBit = io.Address;
                    }
                }
            }
        }
    }
}
