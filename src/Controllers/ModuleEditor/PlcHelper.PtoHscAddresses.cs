/*
 * Assigns PLC addresses and adjusts pulse-output and counter settings on a PLC model. One method
 * picks an address format template for a pulse-generator slot from its type and the configured
 * maxima. Another numbers the CPU's high-speed counters and, for a CPU reference ending in "RN"
 * with four counters, sets the second and fourth to Advanced and then removes them. Backlash
 * compensation is zeroed on every pulse train output of the CPU and its extensions when the
 * management level lacks support.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public static partial class PlcHelper
    {

        #region Utils

        /// <summary>
        /// Returns a format string with {0} as the slot index. For Mixed slots the template lists
        /// only the functions whose maximum is above that index.
        /// </summary>
        internal static string GetAddressTemplateAccordingPtoType(PtoTypeEnum type, TechnicalConfiguration technicalConfiguration, int ptoAddressIndex)
        {
            switch (type)
            {
                case PtoTypeEnum.Mixed:
                    int maxPto = technicalConfiguration.PtoMax;
                    int maxPlsPwm = technicalConfiguration.PlsPwmMax;
                    int maxFreqGen = technicalConfiguration.FreqGenMax;

                    // Example with PtoMax 4, PlsPwmMax 2 and FreqGenMax 2: index 1 passes all
                    // three checks and gets the full template, while index 3 is only below PtoMax
                    // and falls through to "%PTO{0}".
                    if (ptoAddressIndex < maxPto && ptoAddressIndex < maxPlsPwm && ptoAddressIndex < maxFreqGen)
                        return "%PLS{0}/%PWM{0}/%PTO{0}/%FREQGEN{0}";

                    if (ptoAddressIndex < maxPto && ptoAddressIndex < maxPlsPwm)
                        return "%PLS{0}/%PWM{0}/%PTO{0}";

                    if (ptoAddressIndex < maxPto && ptoAddressIndex < maxFreqGen)
                        return "%PTO{0}/%FREQGEN{0}";

                    if (ptoAddressIndex < maxPto)
                        return "%PTO{0}";

                    if (ptoAddressIndex < maxPlsPwm)
                        return "%PLS{0}/%PWM{0}";

                    // Reached when the index is at or above both PtoMax and PlsPwmMax, even if it
                    // is still below FreqGenMax.
                    throw new ArgumentOutOfRangeException("type");

                case PtoTypeEnum.PlsOnly:
                    return "%PLS{0}";

                case PtoTypeEnum.PwmOnly:
                    return "%PWM{0}";

                case PtoTypeEnum.PtoOnly:
                    return "%PTO{0}";

                case PtoTypeEnum.FreqGenOnly:
                    return "%FREQGEN{0}";

                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        private static void UpdatePtoBacklashCompensation(ManagementLevel managementLevel, PlcEntity plcModel)
        {
            if (!Supports.SupportsBacklashCompensation(managementLevel))
            {
                // Seeds the sequence with the CPU's outputs and appends each extension's outputs
                // in turn, so every output in the model is reset.
                IEnumerable<PulseTrainOutput> allPtos = plcModel.Extensions.Aggregate(
                    (IEnumerable<PulseTrainOutput>)((DeviceObject)plcModel.Cpu).PulseTrainOutputs,
                    (current, extension) => current.Concat(((DeviceObject)extension).PulseTrainOutputs));

                foreach (PulseTrainOutput pto in allPtos)
                    pto.PtoObject.BacklashCompensation = 0;
            }
        }

        #endregion

        public static void UpdateHscAddress(PlcEntity plcModel)
        {
            if (plcModel == null)
                return;

            int hscIndex = 0;

            // Addresses follow list order starting at %HSC0. Numbering happens before any removal,
            // so on an "RN" CPU the remaining counters keep %HSC0 and %HSC2.
            foreach (HighSpeedCounter hsc in plcModel.Cpu.HighSpeedCounters)
            {
                hsc.Address = string.Format("%HSC{0}", hscIndex);
                hscIndex++;
            }

            if (plcModel.Cpu.Reference.EndsWith("RN") &&
                plcModel.Cpu.HighSpeedCounters.Count == 4)
            {
                plcModel.Cpu.HighSpeedCounters[1].Type = HscTypeEnum.Advanced;
                plcModel.Cpu.HighSpeedCounters[1].UpdateIoUsage(plcModel);

                plcModel.Cpu.HighSpeedCounters[3].Type = HscTypeEnum.Advanced;
                plcModel.Cpu.HighSpeedCounters[3].UpdateIoUsage(plcModel);

                // Index 3 is removed before index 1, because removing index 1 first would shift
                // the fourth counter down to index 2.
                plcModel.Cpu.HighSpeedCounters.RemoveAt(3);
                plcModel.Cpu.HighSpeedCounters.RemoveAt(1);
            }
        }

        /// <summary>
        /// Sets the custom technical configuration.
        /// </summary>
        /// <param name="draggedDevice">The dragged device.</param>
        public static void SetTechnicalConfiguration(DeviceObject draggedDevice)
        {
            if (draggedDevice == null)
                return;

            // The catalogue entry is looked up by the dragged device's reference, and the custom
            // configuration is taken from it.
            Device deviceFromCatalog = CatalogueService.GetCatalogueItem(draggedDevice.Reference);

            SetCustomTechnicalConfiguration(draggedDevice, deviceFromCatalog);
        }
    }
}
