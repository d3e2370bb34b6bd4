/*
 * Assigns generated symbols to the I/O objects of the current project's CPU and extension modules,
 * but only while the ladder shortcut set is the Melsoft set. ApplyPredefinedSymbols collects each
 * device's I/O through GetIOs and hands every object to UpdateSymbol. UpdateSymbol reads indices
 * out of the object's address with AddressParser and fills in a format chosen by the object's
 * type. An object that already has a symbol keeps it unless overwrite is true.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Controllers.SystemSettings.Ladder;
    using Entities;
    using Entities.PLCObjects;
    using Entities.PLCObjects.DeviceEntities;
    using Entities.PLCObjects.IOObjects;

    public static class PredefinedSymbolsHelper
    {
        /// <summary>
        /// Format placeholders: {0} takes the first index from the address and {1} the last one,
        /// both written in lowercase hexadecimal by UpdateSymbol.
        /// </summary>
        private const string DiscreteInputPredefinedSymbolFormat = "X{0}{1}";
        private const string DiscreteOutputPredefinedSymbolFormat = "Y{0}{1}";
        private const string AnalogInputPredefinedSymbolFormat = "J{0}\\X{1}";
        private const string AnalogOutputPredefinedSymbolFormat = "J{0}\\Y{1}";

        /// <summary>
        /// Does nothing unless LadderSettings.ShortcutSet equals
        /// DefaultShortcutSets.MelsoftShortcutSet. The CPU's I/O are handled before those of the
        /// extensions, and the extensions follow their list order.
        /// </summary>
        public static void ApplyPredefinedSymbols(ShortcutSet oldFormat = null, bool overwrite = false)
        {
            if (LadderSettings.ShortcutSet == DefaultShortcutSets.MelsoftShortcutSet)
            {
                var plcObjects = new List<BasePlcObject>();
                plcObjects.AddRange(GetIOs(SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu));
                foreach (var moduleExtensionObject in SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Extensions)
                {
                    plcObjects.AddRange(GetIOs(moduleExtensionObject));
                }

                foreach (var plcObject in plcObjects)
                {
                    UpdateSymbol(plcObject, overwrite);
                }
            }
        }

        private static void UpdateSymbol(BasePlcObject plcObject, bool overwrite = false)
        {
            if (!string.IsNullOrEmpty(plcObject.Symbol) && !overwrite)
            {
                return;
            }

            int index;
            // In each typed branch the first extracted index is kept as baseIndex.
            // ExtractLastIndexFromVariable then overwrites index, and its return value decides
            // whether any format is used.
            AddressParser.ExtractIndexFromVariable(plcObject.Address, out index);

            var predefinedSymbol = string.Empty;
            var baseIndex = -1;
            if (plcObject is DiscretInput)
            {
                baseIndex = index;
                if (AddressParser.ExtractLastIndexFromVariable(plcObject.Address, out index))
                {
                    predefinedSymbol = DiscreteInputPredefinedSymbolFormat;
                }
                else
                {
                    predefinedSymbol = string.Empty;
                }
            }
            else if (plcObject is DiscretOutput)
            {
                baseIndex = index;
                if (AddressParser.ExtractLastIndexFromVariable(plcObject.Address, out index))
                {
                    predefinedSymbol = DiscreteOutputPredefinedSymbolFormat;
                }
                else
                {
                    predefinedSymbol = string.Empty;
                }
            }
            else if (plcObject is AnalogIO)
            {
                baseIndex = index;
                if (AddressParser.ExtractLastIndexFromVariable(plcObject.Address, out index))
                {
                    predefinedSymbol = AnalogInputPredefinedSymbolFormat;
                    // Analog objects start with the input format and switch to the output format
                    // when the address contains '%QW'; the comparison ignores case through
                    // ToUpperInvariant.
                    if (plcObject.Address.ToUpperInvariant().Contains("%QW"))
                    {
                        predefinedSymbol = AnalogOutputPredefinedSymbolFormat;
                    }
                }
                else
                {
                    predefinedSymbol = string.Empty;
                }
            }

            // Objects of any other type, or whose last index could not be extracted, keep their
            // symbol unchanged. Example: baseIndex 1 and index 10 on a discrete input give 'X1a';
            // baseIndex 2 and index 3 on an analog output give 'J2\Y3'.
            if (!string.IsNullOrEmpty(predefinedSymbol))
            {
                if (baseIndex != -1)
                {
                    plcObject.Symbol = string.Format(CultureInfo.InvariantCulture, predefinedSymbol, Convert.ToString(baseIndex, 16), Convert.ToString(index, 16));
                }
                else
                {
                    plcObject.Symbol = string.Format(CultureInfo.InvariantCulture, predefinedSymbol, Convert.ToString(index, 16));
                }
            }
        }

        /// <summary>
        /// Lazily yields one device's analog inputs, then analog outputs, then digital inputs, then
        /// digital outputs.
        /// </summary>
        private static IEnumerable<BasePlcObject> GetIOs(DeviceObject deviceObject)
        {
            foreach (var io in deviceObject.AnalogInputs)
            {
                yield return io;
            }

            foreach (var io in deviceObject.AnalogOutputs)
            {
                yield return io;
            }

            foreach (var io in deviceObject.DigitalInputs)
            {
                yield return io;
            }

            foreach (var io in deviceObject.DigitalOutputs)
            {
                yield return io;
            }
        }
    }
}
