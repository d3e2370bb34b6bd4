using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// Bus coupler addresses, free addresses offered for a symbol, and function-block descriptors.
    /// </summary>
    public partial class PlcObjects
    {
        #region Bus coupler

        /// <summary>
        /// The scanner channel of a bus coupler device that exchanges the I/O of its modules.
        /// </summary>
        private const string BusCouplerIoChannelName = "io_tm3bc";

        private static readonly Regex BusCouplerIoRegex = new Regex(@"^(?<address>%(I|Q|IW|QW|IWS|QWS)(?<device>[123][0-9][0-9])\.[0-9]+\.[0-9]+)(?<rest>.*)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex ScannerWordRegex = new Regex(@"^%(?<kind>IWN|QWN)(?<device>[0-9]+)\.(?<channel>[0-9]+)\.(?<word>[0-9]+)(:X(?<bit>[0-9]+))?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Gives, for an I/O of a module behind a bus coupler of this project (%I103.1.4), the I/O scanner
        /// word that carries it (%IWN103.2.0:X4); any other instruction is given back as it is.
        /// </summary>
        public string ConvertInstructionFromBusCoupler(string instruction)
        {
            return ConvertInstructionFromBusCoupler(_project, instruction);
        }

        /// <summary>
        /// Gives, for an I/O of a module behind a bus coupler of the project (%I103.1.4), the I/O scanner
        /// word that carries it (%IWN103.2.0:X4); any other instruction is given back as it is.
        /// The coupler's exchange channel reads the digital input words of the modules (16 points a word),
        /// then their analog inputs, analog input statuses and analog output statuses, and writes the digital
        /// output words, then the analog outputs.
        /// </summary>
        public static string ConvertInstructionFromBusCoupler(ProjectDescriptor project, string instruction)
        {
            if (string.IsNullOrEmpty(instruction))
            {
                return instruction;
            }

            Match match = BusCouplerIoRegex.Match(instruction.Trim());
            if (!match.Success)
            {
                return instruction;
            }

            int channelId;
            SerialLineIoScannerDeviceEntity device = FindBusCouplerDevice(project, int.Parse(match.Groups["device"].Value, CultureInfo.InvariantCulture), out channelId);
            if (device == null)
            {
                return instruction;
            }

            string address = match.Groups["address"].Value;
            foreach (BusCouplerIo io in GetBusCouplerIos(device))
            {
                if (string.Equals(io.PlcObject.Address, address, StringComparison.OrdinalIgnoreCase))
                {
                    return io.ToScannerAddress(match.Groups["device"].Value, channelId) + match.Groups["rest"].Value;
                }
            }

            return instruction;
        }

        /// <summary>
        /// Gives, for an I/O scanner word of a bus coupler's exchange channel (%IWN103.2.0:X4), the module I/O it
        /// carries (%I103.1.4; for a whole word of digital points, the first of them); any other instruction is
        /// given back as it is.
        /// </summary>
        public static string ConvertBackInstructionFromBusCoupler(ProjectDescriptor project, string instruction)
        {
            if (string.IsNullOrEmpty(instruction))
            {
                return instruction;
            }

            Match match = ScannerWordRegex.Match(instruction.Trim());
            if (!match.Success)
            {
                return instruction;
            }

            int channelId;
            SerialLineIoScannerDeviceEntity device = FindBusCouplerDevice(project, int.Parse(match.Groups["device"].Value, CultureInfo.InvariantCulture), out channelId);
            if (device == null || channelId != int.Parse(match.Groups["channel"].Value, CultureInfo.InvariantCulture))
            {
                return instruction;
            }

            bool isOutput = match.Groups["kind"].Value.ToUpperInvariant() == "QWN";
            int word = int.Parse(match.Groups["word"].Value, CultureInfo.InvariantCulture);
            int bit = match.Groups["bit"].Success ? int.Parse(match.Groups["bit"].Value, CultureInfo.InvariantCulture) : -1;
            foreach (BusCouplerIo io in GetBusCouplerIos(device))
            {
                if (io.IsOutput == isOutput && io.Word == word && (io.Bit < 0 || bit < 0 || io.Bit == bit))
                {
                    return io.PlcObject.Address;
                }
            }

            return instruction;
        }

        private static SerialLineIoScannerDeviceEntity FindBusCouplerDevice(ProjectDescriptor project, int deviceNumber, out int channelId)
        {
            channelId = -1;
            int busIndex;
            IoScannerEntityBase ioScanner = IoScannerHelper.GetIoScannerEntity(project, out busIndex);
            if (ioScanner == null)
            {
                return null;
            }

            SerialLineIoScannerDeviceEntity device = ioScanner.Devices.FirstOrDefault(d => busIndex * 100 + d.DeviceId == deviceNumber);
            SerialLineIoScannerChannelEntity channel = device == null ? null : device.Channels.FirstOrDefault(c => string.Equals(c.Name, BusCouplerIoChannelName, StringComparison.OrdinalIgnoreCase));
            if (channel == null || device.ModulesExtensionObject == null)
            {
                return null;
            }

            channelId = channel.ChannelId;
            return device;
        }

        private static IEnumerable<BusCouplerIo> GetBusCouplerIos(SerialLineIoScannerDeviceEntity device)
        {
            var ios = new List<BusCouplerIo>();
            int inputWord = 0;
            int outputWord = 0;
            foreach (ModuleExtensionObject module in device.ModulesExtensionObject)
            {
                for (int i = 0; i < module.DigitalInputs.Count; i++)
                {
                    ios.Add(new BusCouplerIo(module.DigitalInputs[i], false, inputWord + i / 16, i % 16));
                }

                for (int i = 0; i < module.DigitalOutputs.Count; i++)
                {
                    ios.Add(new BusCouplerIo(module.DigitalOutputs[i], true, outputWord + i / 16, i % 16));
                }

                inputWord += (module.DigitalInputs.Count + 15) / 16;
                outputWord += (module.DigitalOutputs.Count + 15) / 16;
            }

            foreach (AnalogIO analogInput in device.ModulesExtensionObject.SelectMany(m => m.AnalogInputs))
            {
                ios.Add(new BusCouplerIo(analogInput, false, inputWord++, -1));
            }

            foreach (AnalogIoStatus status in device.ModulesExtensionObject.SelectMany(m => m.AnalogInputsStatus).Concat(device.ModulesExtensionObject.SelectMany(m => m.AnalogOutputsStatus)))
            {
                ios.Add(new BusCouplerIo(status, false, inputWord++, -1));
            }

            foreach (AnalogIO analogOutput in device.ModulesExtensionObject.SelectMany(m => m.AnalogOutputs))
            {
                ios.Add(new BusCouplerIo(analogOutput, true, outputWord++, -1));
            }

            return ios.Where(io => io.PlcObject != null && !string.IsNullOrEmpty(io.PlcObject.Address));
        }

        /// <summary>
        /// A module I/O and the scanner word (and bit) that carries it.
        /// </summary>
        private sealed class BusCouplerIo
        {
            public BusCouplerIo(BasePlcObject plcObject, bool isOutput, int word, int bit)
            {
                PlcObject = plcObject;
                IsOutput = isOutput;
                Word = word;
                Bit = bit;
            }

            public BasePlcObject PlcObject { get; private set; }

            public bool IsOutput { get; private set; }

            public int Word { get; private set; }

            public int Bit { get; private set; }

            public string ToScannerAddress(string deviceNumber, int channelId)
            {
                string address = string.Format(CultureInfo.InvariantCulture, "{0}{1}.{2}.{3}", IsOutput ? "%QWN" : "%IWN", deviceNumber, channelId, Word);
                return Bit < 0 ? address : address + ":X" + Bit.ToString(CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region Address families

        /// <summary>
        /// Matches the analog I/O of the first cartridge (%IW0.1nn, %QW0.1nn and their status words).
        /// </summary>
        public static readonly Regex Cartridge1AnalogIoRegex = new Regex(@"^%(IW|QW|IWS|QWS)0\.1[0-9]{2}$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Matches the digital I/O of the first cartridge (%I0.1nn, %Q0.1nn).
        /// </summary>
        public static readonly Regex Cartridge1DigitalIoRegex = new Regex(@"^%(I|Q)0\.1[0-9]{2}$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Matches the analog I/O of the second cartridge (%IW0.2nn, %QW0.2nn and their status words).
        /// </summary>
        public static readonly Regex Cartridge2AnalogIoRegex = new Regex(@"^%(IW|QW|IWS|QWS)0\.2[0-9]{2}$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Matches the digital I/O of the second cartridge (%I0.2nn, %Q0.2nn).
        /// </summary>
        public static readonly Regex Cartridge2DigitalIoRegex = new Regex(@"^%(I|Q)0\.2[0-9]{2}$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Matches the device and channel status words of the I/O scanner of serial line 1 (%IWNS1nn, %IWNS1nn.c).
        /// </summary>
        public static readonly Regex IoScanSL1StatusRegex = new Regex(@"^%IWNS1[0-9]{2}(\.[0-9]+)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Matches the device and channel status words of the I/O scanner of serial line 2 (%IWNS2nn, %IWNS2nn.c).
        /// </summary>
        public static readonly Regex IoScanSL2StatusRegex = new Regex(@"^%IWNS2[0-9]{2}(\.[0-9]+)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Matches the device and channel status words of the Modbus TCP I/O scanner (%IWNS3nn, %IWNS3nn.c).
        /// </summary>
        public static readonly Regex IoScanETHStatusRegex = new Regex(@"^%IWNS3[0-9]{2}(\.[0-9]+)?$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        #endregion

        #region User function block symbols

        /// <summary>
        /// Takes away the custom symbols given to the instances of a user function block (%NAMEn and their
        /// members, %NAMEn.x) and gives them back readdressed to the block's new name, for
        /// <see cref="AssociateUdfbCustomSymbols"/> once the block is renamed.
        /// </summary>
        public IList<CustomSymbol> DissociateUdfbCustomSymbols(UserFunctionBlockPou udfb, string newName)
        {
            var moved = new List<CustomSymbol>();
            if (udfb == null || string.IsNullOrEmpty(udfb.Name) || _project == null)
            {
                return moved;
            }

            var instance = new Regex("^%" + Regex.Escape(udfb.Name) + "(?<rest>[0-9]+(\\..*)?)$", RegexOptions.IgnoreCase);
            foreach (CustomSymbol customSymbol in _project.SoftwareConfiguration.CustomSymbols.ToList())
            {
                Match match = customSymbol.Address == null ? Match.Empty : instance.Match(customSymbol.Address);
                if (!match.Success)
                {
                    continue;
                }

                moved.Add(new CustomSymbol
                {
                    Address = "%" + newName + match.Groups["rest"].Value,
                    Symbol = customSymbol.Symbol,
                    Comment = customSymbol.Comment
                });
                DissociateSymbolAndComment(customSymbol.Address);
            }

            return moved;
        }

        /// <summary>
        /// Gives back the custom symbols <see cref="DissociateUdfbCustomSymbols"/> took away, at their new addresses.
        /// </summary>
        public void AssociateUdfbCustomSymbols(IEnumerable<CustomSymbol> customSymbols)
        {
            if (customSymbols == null)
            {
                return;
            }

            foreach (CustomSymbol customSymbol in customSymbols)
            {
                Associate(customSymbol.Address, customSymbol.Symbol, customSymbol.Comment);
            }
        }

        #endregion

        #region Available addresses

        /// <summary>
        /// Gets the objects found for a descriptor: those whose address is the descriptor (whatever the case)
        /// and the one that carries it as symbol.
        /// </summary>
        public IEnumerable<BasePlcObject> GetPlcObjects(string descriptor)
        {
            if (string.IsNullOrWhiteSpace(descriptor))
            {
                return new List<BasePlcObject>();
            }

            string trimmed = descriptor.Trim();
            return AllPlcObjects().Where(o => string.Equals(o.Address, trimmed, StringComparison.OrdinalIgnoreCase)
                                              || string.Equals(o.Symbol, trimmed, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Gets the addresses a coil may be given for a new symbol: memory bits and digital outputs with neither
        /// symbol nor usage; for a set or reset coil, memory bits only.
        /// </summary>
        public IEnumerable<string> GetCoilAvailableAddresses(bool setOrResetCoil)
        {
            return FreeAddresses(o => o is MemoryBit || (!setOrResetCoil && o is DiscretOutput));
        }

        /// <summary>
        /// Gets the addresses a contact may be given for a new symbol: memory bits, digital inputs and digital
        /// outputs with neither symbol nor usage; for an edge contact, memory bits and digital inputs only.
        /// </summary>
        public IEnumerable<string> GetContactAvailableAddresses(bool edgeContact)
        {
            return FreeAddresses(o => o is MemoryBit || o is DiscretInput || (!edgeContact && o is DiscretOutput));
        }

        /// <summary>
        /// Gets the instances a function block element of the given kind may be given for a new symbol: those of
        /// its kind (%TM for a timer, %C for a counter …) with neither symbol nor usage. Kinds with no instance
        /// family (user function blocks) get none. The element's user function block (<paramref name="parentPou"/>)
        /// and name do not change the list.
        /// </summary>
        public IEnumerable<string> GetFunctionBlockAvailableAddresses(UserFunctionBlockPou parentPou, ProgramElementTypes elementType, string elementName)
        {
            Regex family = GetFunctionBlockFamily(elementType);
            if (family == null)
            {
                return new List<string>();
            }

            return FreeAddresses(o => o.Address != null && family.IsMatch(o.Address));
        }

        /// <summary>
        /// Tells whether a descriptor (address or symbol) names an instance of the function block family of the
        /// ladder element (%TM for a timer …). Elements of kinds with no instance family need an existing object.
        /// </summary>
        public bool IsValidForFunctionBlock(string descriptor, ILadderProgramElement ladderProgramElement)
        {
            if (string.IsNullOrWhiteSpace(descriptor) || ladderProgramElement == null)
            {
                return false;
            }

            string address = descriptor.Trim();
            if (!address.StartsWith("%", StringComparison.Ordinal))
            {
                BasePlcObject bySymbol = GetPlcObject(address, false, true);
                if (bySymbol == null)
                {
                    return false;
                }

                address = bySymbol.Address;
            }

            Regex family = GetFunctionBlockFamily(ladderProgramElement.ElementType);
            return family != null ? family.IsMatch(address) : GetPlcObject(address, false, false) != null;
        }

        private IEnumerable<string> FreeAddresses(Func<BasePlcObject, bool> family)
        {
            return AllPlcObjects().Where(o => !(o is CustomSymbol) && family(o) && !string.IsNullOrEmpty(o.Address) && string.IsNullOrEmpty(o.Symbol) && !o.Used)
                                  .Select(o => o.Address)
                                  .Distinct(StringComparer.OrdinalIgnoreCase)
                                  .OrderBy(a => a, new Tools.MemoryComparator(true))
                                  .ToList();
        }

        private static Regex GetFunctionBlockFamily(ProgramElementTypes elementType)
        {
            string prefix;
            switch (elementType)
            {
                case ProgramElementTypes.TimerBlock:
                    prefix = "TM";
                    break;
                case ProgramElementTypes.CounterBlock:
                    prefix = "C";
                    break;
                case ProgramElementTypes.DrumBlock:
                    prefix = "DR";
                    break;
                case ProgramElementTypes.RegisterBlock:
                    prefix = "R";
                    break;
                case ProgramElementTypes.FastCounterBlock:
                    prefix = "FC";
                    break;
                case ProgramElementTypes.HighSpeedCounterBlock:
                    prefix = "HSC";
                    break;
                case ProgramElementTypes.MessageBlock:
                    prefix = "MSG";
                    break;
                case ProgramElementTypes.ShiftBitRegisterBlock:
                    prefix = "SBR";
                    break;
                case ProgramElementTypes.PulseWidthModulationBlock:
                    prefix = "PWM";
                    break;
                case ProgramElementTypes.FrequencyGeneratorBlock:
                    prefix = "FREQGEN";
                    break;
                case ProgramElementTypes.PulseBlock:
                    prefix = "PLS";
                    break;
                default:
                    return null;
            }

            return new Regex("^%" + prefix + "[0-9]+$", RegexOptions.IgnoreCase);
        }

        #endregion
    }
}
