/*
 * Brings a PLC model in line with what a catalogue device supports, and keeps the usage lists on
 * the CPU's digital I/O in step with the high speed counters. High speed counter types the device
 * lacks are reset to NONE on the CPU and on both cartridges. Cartridges are cut back to the CPU's
 * cartridge count and to the device's supported references, and both serial lines are reloaded
 * from the catalogue. Reflex output usages on digital outputs are cleared, rebuilt or dropped on
 * conflict, and input/output usages naming a %HSC object that no longer resolves through the
 * SoMachineBasicContext singleton are pruned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public static partial class PlcHelper
    {
        #region Private methods

        /// <summary>
        /// Counters are first gathered into one list and only reset after all three capability
        /// checks. The !hscModified.Contains test stops a counter matched by several checks from
        /// being listed twice. For example, a device with neither phase connector nor prelatch
        /// support matches a CW_CCW counter in both sets, yet it is added once. A check applies
        /// whenever its catalogue field does not parse as true.
        /// </summary>
        private static void FixHighSpeedCounterConsistency(PlcEntity plcModel, JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog.Device catalogueItem)
        {
            var hscModified = new List<HighSpeedCounter>();

            // Fast counter not supported by saving device, we reset their type to none
            if (!(TryParseHelper.TryParseBool(CatalogHelper.GetDetailFieldValue(catalogueItem, DetailFields.Cpu_HighSpeedCounter_Fast_Support))))
            {
                var forbiddenTypes = new List<HscTypeEnum>() { HscTypeEnum.FAST };
                // The same forbidden-type filter runs over the CPU and then over each cartridge
                // that is present; a null cartridge slot is skipped.
                hscModified.AddRange(plcModel.Cpu.HighSpeedCounters.Where(hsc => (!hscModified.Contains(hsc)) && forbiddenTypes.Contains(hsc.Type)));
                if (plcModel.Cartridge1 != null)
                {
                    hscModified.AddRange(plcModel.Cartridge1.HighSpeedCounters.Where(hsc => (!hscModified.Contains(hsc)) && forbiddenTypes.Contains(hsc.Type)));
                }
                if (plcModel.Cartridge2 != null)
                {
                    hscModified.AddRange(plcModel.Cartridge2.HighSpeedCounters.Where(hsc => (!hscModified.Contains(hsc)) && forbiddenTypes.Contains(hsc.Type)));
                }
            }

            // Phase connector interconnection not supported by saving device, we reset their type to none
            if (!(TryParseHelper.TryParseBool(CatalogHelper.GetDetailFieldValue(catalogueItem, DetailFields.Cpu_HighSpeedCounter_PhaseConnector_Interconnection_Support))))
            {
                var forbiddenTypes = new List<HscTypeEnum>() { HscTypeEnum.SO_CONNECTED, HscTypeEnum.PHASE_A, HscTypeEnum.CW_CCW, HscTypeEnum.PHASE_A_B, HscTypeEnum.PHASE_A_B_I, HscTypeEnum.PHASE_CTRL_A_B };
                hscModified.AddRange(plcModel.Cpu.HighSpeedCounters.Where(hsc => (!hscModified.Contains(hsc)) && forbiddenTypes.Contains(hsc.Type)));
                if (plcModel.Cartridge1 != null)
                {
                    hscModified.AddRange(plcModel.Cartridge1.HighSpeedCounters.Where(hsc => (!hscModified.Contains(hsc)) && forbiddenTypes.Contains(hsc.Type)));
                }
                if (plcModel.Cartridge2 != null)
                {
                    hscModified.AddRange(plcModel.Cartridge2.HighSpeedCounters.Where(hsc => (!hscModified.Contains(hsc)) && forbiddenTypes.Contains(hsc.Type)));
                }
            }

            // Not supported by saving device, we reset their type to none
            if (!(TryParseHelper.TryParseBool(CatalogHelper.GetDetailFieldValue(catalogueItem, DetailFields.Cpu_HighSpeedCounter_Prelatch_Support))))
            {
                // CW_CCW appears here and in the phase connector set, so it is cleared if either
                // capability is missing.
                var forbiddenTypes = new List<HscTypeEnum>() { HscTypeEnum.CW_CCW, HscTypeEnum.PRELATCH };
                hscModified.AddRange(plcModel.Cpu.HighSpeedCounters.Where(hsc => (!hscModified.Contains(hsc)) && forbiddenTypes.Contains(hsc.Type)));
                if (plcModel.Cartridge1 != null)
                {
                    hscModified.AddRange(plcModel.Cartridge1.HighSpeedCounters.Where(hsc => (!hscModified.Contains(hsc)) && forbiddenTypes.Contains(hsc.Type)));
                }
                if (plcModel.Cartridge2 != null)
                {
                    hscModified.AddRange(plcModel.Cartridge2.HighSpeedCounters.Where(hsc => (!hscModified.Contains(hsc)) && forbiddenTypes.Contains(hsc.Type)));
                }
            }

            // Not supported by saving device, we reset their type to none
            foreach (var hsc in hscModified)
            {
                // Counters keep their other settings; only the type changes, which leaves them
                // inactive.
                hsc.Type = HscTypeEnum.NONE;
            }
        }

        private static void UpdateEthernetConfiguration(CpuDeviceObject cpu)
        {
            // The case-insensitive comparison rewrites only the two default names, so a
            // user-chosen network name is left alone. For example, "m221" on a reference
            // containing "M200" becomes "M200". The Contains test on the reference is
            // case-sensitive.
            if (string.Compare(cpu.EthernetConfiguration.NetworkName, "M221", true, CultureInfo.InvariantCulture) == 0 || string.Compare(cpu.EthernetConfiguration.NetworkName, "M200", true, CultureInfo.InvariantCulture) == 0)
            {
                cpu.EthernetConfiguration.NetworkName = cpu.Reference.Contains("M200") ? "M200" : "M221";
            }
        }

        /// <summary>
        /// Only CPU counters are handled here. Each reflex output maps to a CPU digital output
        /// whose address is built from the counter's module index and the output's mapping index.
        /// Module 0 with mapping index 2 gives "%Q0.2". Outputs with no matching address are
        /// skipped.
        /// </summary>
        private static void UpdateHscReflexOutputUsage(PlcEntity plc)
        {
            // Update reflex I/O usages
            foreach (HighSpeedCounter hsc in plc.Cpu.HighSpeedCounters)
            {
                foreach (ReflexOutput output in hsc.ReflexOutputs)
                {
                    int moduleIndex = ModuleIndexHelper.GetModuleIndexForAHighSpeedCounterAddress(hsc.Address, plc);
                    string outputAddress = string.Format("%Q{0}.{1}", moduleIndex, output.MappingIndex);
                    DiscretOutput discretOutput = plc.Cpu.DigitalOutputs.FirstOrDefault(output1 => output1.Address == outputAddress);
                    if (discretOutput != null)
                    {
                        // The counter's usage is always removed first, so re-adding it below never
                        // leaves a duplicate and an inactive counter or deactivated output ends
                        // with no usage.
                        discretOutput.RemoveUsage(hsc.Address);

                        if (hsc.Type != HscTypeEnum.NONE)
                        {
                            if (output.Activated)
                            {
                                discretOutput.AddUsage(hsc.Address);
                            }
                        }

                        // More than one usage after adding means another owner already uses this
                        // output. The reflex output is then switched off and its usage withdrawn,
                        // so the earlier owner keeps the output.
                        if ((output.Activated) && (hsc.Type != HscTypeEnum.NONE) && (discretOutput.Usages.Count > 1))
                        {
                            output.Activated = false;
                            discretOutput.RemoveUsage(hsc.Address);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each input and output gets a rebuilt usage list: usages not starting with "%HSC" are
        /// always kept, and %HSC usages are kept only if the context still returns an object for
        /// them. An empty list stays empty after replacement.
        /// </summary>
        private static void UpdateIoUsage(CpuDeviceObject deviceObject)
        {
            foreach (DiscretInput discretInput in deviceObject.DigitalInputs)
            {
                var newUsages = new ObservableCollection<string>();
                foreach (string usage in discretInput.Usages)
                {
                    if ((!usage.StartsWith("%HSC")) || (SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(usage, false, true) != null))
                    {
                        newUsages.Add(usage);
                    }
                }
                discretInput.ReplaceUsages(newUsages);
            }

            foreach (DiscretOutput discretOutput in deviceObject.DigitalOutputs)
            {
                var newUsages = new ObservableCollection<string>();
                foreach (string usage in discretOutput.Usages)
                {
                    if ((!usage.StartsWith("%HSC")) || (SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(usage, false, true) != null))
                    {
                        newUsages.Add(usage);
                    }
                }
                discretOutput.ReplaceUsages(newUsages);
            }
        }

        /// <summary>
        /// Stale %HSC usages are pruned before the network objects are updated.
        /// </summary>
        public static void CheckVolatileObjects(CpuDeviceObject cpu)
        {
            UpdateIoUsage(cpu);
            UpdateNetworkObjects(cpu);
        }

        /// <summary>
        /// Uses the same %Q address derivation as UpdateHscReflexOutputUsage but only removes the
        /// counter's usage, leaving each reflex output's Activated flag unchanged.
        /// </summary>
        private static void RemoveHscReflexOutputUsage(PlcEntity plc)
        {
            foreach (HighSpeedCounter hsc in plc.Cpu.HighSpeedCounters)
            {
                foreach (ReflexOutput output in hsc.ReflexOutputs)
                {
                    int moduleIndex = ModuleIndexHelper.GetModuleIndexForAHighSpeedCounterAddress(hsc.Address, plc);
                    string outputAddress = string.Format("%Q{0}.{1}", moduleIndex, output.MappingIndex);
                    DiscretOutput discretOutput = plc.Cpu.DigitalOutputs.FirstOrDefault(output1 => output1.Address == outputAddress);
                    if (discretOutput != null)
                    {
                        discretOutput.RemoveUsage(hsc.Address);
                    }
                }
            }
        }

        private static void UpdateSerialLine(ProjectDescriptor currentProject, PlcEntity plcModel, JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog.Device catalogueItem)
        {
            //serial0
            LoadSerialLineConfiguration(currentProject, catalogueItem, 1, plcModel.SerialLineConfiguration);
            //serial1
            SerialLineEntity newSerialLineConfig = LoadSerialLineConfiguration(currentProject, catalogueItem, 2, plcModel.Cpu.AdditionalSerialLineConfiguration);
            if (plcModel.Cpu.AdditionalSerialLineConfiguration == null)
            {
                plcModel.Cpu.AdditionalSerialLineConfiguration = newSerialLineConfig;
            }
            else
            {
                // An existing second serial line is removed when the device yields none. When both
                // exist, the current object is kept and the returned one is not assigned.
                if (newSerialLineConfig == null)
                {
                    plcModel.Cpu.AdditionalSerialLineConfiguration = null;
                    return;
                }
            }
        }

        private static void UpdateCartridges(PlcEntity plcModel, JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog.Device catalogueItem)
        {
            // MaxCartridge 0 clears both slots. A value of 1 keeps a single cartridge: with
            // Cartridge1 null and Cartridge2 set, the cartridge moves to slot 1; otherwise slot 2
            // is dropped. Any other value leaves both slots for the reference checks below.
            if (plcModel.Cpu.MaxCartridge == 0)
            {
                plcModel.Cartridge1 = null;
                plcModel.Cartridge2 = null;
            }
            else if (plcModel.Cpu.MaxCartridge == 1)
            {
                if ((plcModel.Cartridge2 != null) && (plcModel.Cartridge1 == null))
                {
                    plcModel.Cartridge1 = plcModel.Cartridge2;
                    plcModel.Cartridge2 = null;
                }
                else
                {
                    plcModel.Cartridge2 = null;
                }
            }

            // Cartridge 1 check
            List<string> supportedCartridges = CatalogHelper.GetSupportedCartridge(catalogueItem);
            // A null supported list disables both reference checks. Otherwise each slot whose
            // reference is not listed is emptied on its own, so slot 2 can survive while slot 1 is
            // removed.
            if ((supportedCartridges != null) && (plcModel.Cartridge1 != null) && (!(supportedCartridges.Contains(plcModel.Cartridge1.Reference))))
            {
                plcModel.Cartridge1 = null;
            }
            // Cartridge 2 check
            if ((supportedCartridges != null) && (plcModel.Cartridge2 != null) && (!(supportedCartridges.Contains(plcModel.Cartridge2.Reference))))
            {
                plcModel.Cartridge2 = null;
            }
        }

        #endregion
    }
}
