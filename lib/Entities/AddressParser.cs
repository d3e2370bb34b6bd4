using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// Reads addresses: their family prefix (operand mask), their numbers, the pattern of each
    /// family and of tables ("%MW10:5" = 5 words from %MW10), and the highest index of a family.
    /// </summary>
    public static class AddressParser
    {
        #region Patterns

        /// <summary>Name of the group holding the first index of a memory word table.</summary>
        public const string MemoryWordRangeStartRangeName = "StartRange";

        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Compiled;
        private const string Module = @"(\d+\.)*\d+";

        /// <summary>A decimal integer.</summary>
        public static readonly Regex Integer = new Regex(@"^[+-]?\d+$", Options);

        /// <summary>A decimal number with optional fraction and exponent.</summary>
        public static readonly Regex Float = new Regex(@"^[+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?$", Options);

        /// <summary>A symbol.</summary>
        public static readonly Regex Symbol = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$", Options);

        /// <summary>An object of a user function inside a text ("%UDF1.2").</summary>
        public static readonly Regex BusinessUdfObject = new Regex(@"%UDF[A-Z]*\d+(\.\d+)*", Options);

        /// <summary>A memory bit.</summary>
        public static readonly Regex MemoryBit = new Regex(@"^%M\d+$", Options);

        /// <summary>An analog input word.</summary>
        public static readonly Regex AnalogInput = new Regex("^%IW" + Module + "$", Options);

        /// <summary>A table of memory words whose length is missing ("%MW10:").</summary>
        public static readonly Regex MemoryWordIncompleteRange = new Regex(@"%MW(?<" + MemoryWordRangeStartRangeName + @">\d+):", Options);

        /// <summary>A table of memory bits.</summary>
        public static readonly Regex MemoryBitRange = Range(@"%M\d+");

        /// <summary>A table of memory words.</summary>
        public static readonly Regex MemoryWordRange = new Regex(@"^%MW(?<" + MemoryWordRangeStartRangeName + @">\d+):\d+$", Options);

        /// <summary>A table of memory double words.</summary>
        public static readonly Regex MemoryDoubleWordRange = Range(@"%MD\d+");

        /// <summary>A table of memory floats.</summary>
        public static readonly Regex MemoryFloatWordRange = Range(@"%MF\d+");

        /// <summary>A table of constant words.</summary>
        public static readonly Regex ConstantWordRange = Range(@"%KW\d+");

        /// <summary>A table of constant double words.</summary>
        public static readonly Regex ConstantDoubleWordRange = Range(@"%KD\d+");

        /// <summary>A table of constant floats.</summary>
        public static readonly Regex ConstantFloatWordRange = Range(@"%KF\d+");

        /// <summary>A table of system bits.</summary>
        public static readonly Regex SystemBitRange = Range(@"%S\d+");

        /// <summary>A table of system words.</summary>
        public static readonly Regex SystemWordRange = Range(@"%SW\d+");

        /// <summary>A table of Grafcet step bits.</summary>
        public static readonly Regex GraphcetRange = Range(@"%X\d+");

        /// <summary>A table of digital inputs.</summary>
        public static readonly Regex DiscretInputRange = Range("%I" + Module);

        /// <summary>A table of digital outputs.</summary>
        public static readonly Regex DiscretOutputRange = Range("%Q" + Module);

        /// <summary>A table of analog words.</summary>
        public static readonly Regex AnalogIoRange = Range("%(IW|QW)" + Module);

        /// <summary>A table of analog status words.</summary>
        public static readonly Regex AnalogIoStatusRange = Range("%(IWS|QWS)" + Module);

        /// <summary>A table of I/O scanner input bits.</summary>
        public static readonly Regex DigitalInputIoScannerRange = Range("%IN" + Module);

        /// <summary>A table of I/O scanner output bits.</summary>
        public static readonly Regex DigitalOutpuIoScannerRange = Range("%QN" + Module);

        /// <summary>A table of I/O scanner input words.</summary>
        public static readonly Regex RegisterInputIoScannerRange = Range("%IWN" + Module);

        /// <summary>A table of I/O scanner output words.</summary>
        public static readonly Regex RegisterOutputIoScannerRange = Range("%QWN" + Module);

        private static readonly Regex Numbers = new Regex(@"\d+", RegexOptions.Compiled);
        private static readonly string[] IoMasks = { "%I", "%Q", "%IW", "%QW", "%IWS", "%QWS" };
        private static readonly string[] IoScannerMasks = { "%IN", "%QN", "%IWN", "%QWN", "%IWNS" };
        private static readonly string[] DoubleMasks = { "%MD", "%MF", "%KD", "%KF" };

        private static Regex Range(string start)
        {
            return new Regex("^" + start + @":\d+$", Options);
        }

        #endregion

        #region Masks

        /// <summary>
        /// Gets the family prefix of an address, upper case ("%mw10" gives "%MW", "%IW0.1" gives
        /// "%IW"); empty when the text is not an address.
        /// </summary>
        public static string ItsOperandMask(string address)
        {
            if (string.IsNullOrEmpty(address) || address[0] != '%')
            {
                return string.Empty;
            }

            int end = 1;
            while (end < address.Length && char.IsLetter(address[end]))
            {
                end++;
            }

            return address.Substring(0, end).ToUpperInvariant();
        }

        /// <summary>Tells whether the address or mask is of an embedded or module I/O.</summary>
        public static bool IsTheAddressAnIo(string addressOrMask)
        {
            return IoMasks.Contains(ItsOperandMask(addressOrMask));
        }

        /// <summary>Tells whether the address or mask is of an I/O scanner object.</summary>
        public static bool IsTheAddressIoScanner(string addressOrMask)
        {
            return IoScannerMasks.Contains(ItsOperandMask(addressOrMask));
        }

        /// <summary>Tells whether the address or mask is of a 32-bit object (%MD, %MF, %KD, %KF).</summary>
        public static bool IsTheAddressDouble(string addressOrMask)
        {
            return DoubleMasks.Contains(ItsOperandMask(addressOrMask));
        }

        #endregion

        #region Indexes

        /// <summary>Gets the first number of the address ("%MW10:5" gives 10).</summary>
        public static bool ExtractIndexFromVariable(string address, out int index)
        {
            List<int> numbers = AllNumbers(address);
            index = numbers.Count > 0 ? numbers[0] : -1;
            return numbers.Count > 0;
        }

        /// <summary>Gets the last number of the address ("%MW10:5" gives 5).</summary>
        public static bool ExtractLastIndexFromVariable(string address, out int index)
        {
            List<int> numbers = AllNumbers(address);
            index = numbers.Count > 0 ? numbers[numbers.Count - 1] : -1;
            return numbers.Count > 0;
        }

        /// <summary>Gets the number before the last one ("%IW1.2:3" gives 2).</summary>
        public static bool ExtractLastLastIndexFromVariable(string address, out int index)
        {
            List<int> numbers = AllNumbers(address);
            index = numbers.Count > 1 ? numbers[numbers.Count - 2] : -1;
            return numbers.Count > 1;
        }

        /// <summary>
        /// Gets the numbers of the address at the given positions ("%IWN1.2.3" with positions
        /// 0 and 2 gives 1 and 3); false when the address has fewer numbers.
        /// </summary>
        public static bool ExtractIndexesFromVariable(string address, int[] positions, out int[] indexes)
        {
            List<int> numbers = AllNumbers(address);
            positions = positions ?? new int[0];
            if (positions.Any(p => p < 0 || p >= numbers.Count))
            {
                indexes = new int[0];
                return false;
            }

            indexes = positions.Select(p => numbers[p]).ToArray();
            return true;
        }

        private static List<int> AllNumbers(string address)
        {
            var numbers = new List<int>();
            if (string.IsNullOrEmpty(address))
            {
                return numbers;
            }

            foreach (Match match in Numbers.Matches(address))
            {
                int value;
                if (int.TryParse(match.Value, NumberStyles.None, CultureInfo.InvariantCulture, out value))
                {
                    numbers.Add(value);
                }
            }

            return numbers;
        }

        #endregion

        #region Limits

        /// <summary>
        /// Gets the highest index the current controller has in the address's family (for an
        /// I/O, on the address's module); 0 when the family or the module is not known.
        /// </summary>
        public static int GetLimitationFollowingAddress(string address)
        {
            ProjectDescriptor project = SoMachineBasicContext.Instance.CurrentProject;
            PlcEntity plc = project == null || project.HardwareConfiguration == null ? null : project.HardwareConfiguration.Plc;
            if (plc == null || plc.Cpu == null || plc.Cpu.TechnicalConfiguration == null)
            {
                return 0;
            }

            TechnicalConfiguration technical = plc.Cpu.TechnicalConfiguration;
            string mask = ItsOperandMask(address);
            switch (mask)
            {
                case "%M":
                    return Highest(technical.InternalBitsMax);
                case "%MW":
                    return Highest(technical.MemoryWordsMax);
                case "%MD":
                case "%MF":
                    return Highest(technical.MemoryWordsMax - 1);
                case "%KW":
                    return Highest(technical.MemoryConstantWordsMax);
                case "%KD":
                case "%KF":
                    return Highest(technical.MemoryConstantWordsMax - 1);
                case "%S":
                    return Highest(technical.PlcNumberSysBits);
                case "%SW":
                    return Highest(technical.PlcNumberSysWords);
                case "%X":
                    return technical.GrafcetBitsMax;
            }

            // I/O: "%I1.3" is channel 3 of module 1 (0 = the controller).
            List<int> numbers = AllNumbers(address);
            if (numbers.Count < 1 || !IsTheAddressAnIo(mask))
            {
                return 0;
            }

            PLCObjects.DeviceEntities.DeviceObject device = numbers[0] == 0
                ? plc.Cpu
                : plc.Extensions.FirstOrDefault(e => e.Index + 1 == numbers[0]) ?? plc.Extensions.ElementAtOrDefault(numbers[0] - 1);
            if (device == null)
            {
                return 0;
            }

            switch (mask)
            {
                case "%I":
                    return Highest(device.DigitalInputs.Count);
                case "%Q":
                    return Highest(device.DigitalOutputs.Count);
                case "%IW":
                case "%IWS":
                    return Highest(device.AnalogInputs.Count);
                default:
                    return Highest(device.AnalogOutputs.Count);
            }
        }

        private static int Highest(int count)
        {
            return Math.Max(0, count - 1);
        }

        #endregion
    }
}
