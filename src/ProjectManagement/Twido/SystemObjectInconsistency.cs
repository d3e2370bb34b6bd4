namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    using System.Text.RegularExpressions;
    using System.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// This class is used to detect within the source code of an instruction, the presence of system object and build appropriate messages
    /// </summary>
    public class SystemObjectInconsistency
    {
        /// <summary>
        /// Digits are optional, so in "%SW50" this also yields a bare "%S". That token is in no
        /// table and is never reported.
        /// </summary>
        private static readonly Regex SystemBitRegex = new Regex(@"\s*(%S[0-9]*)\s*", RegexOptions.IgnoreCase);
        /// <summary>
        /// Greedy digits take the whole number: "%SW111" is extracted as is, never as "%SW11" or
        /// "%SW1".
        /// </summary>
        private static readonly Regex SystemWordRegex = new Regex(@"\s*(%SW[0-9]*)\s*", RegexOptions.IgnoreCase);

        /// <summary>
        /// Addresses compare exactly and case-sensitively with the extracted text. An address
        /// listed here and also in AddressesMoved (such as "%S95") is reported under both.
        /// </summary>
        private static readonly IList<string> AddressesRemoved = new[]
                                                                        {
                                                                            "%S8", "%S24", "%S25", "%S26", "%S31", "%S66", "%S69", "%S95", "%S100", "%S118", "%S120", "%S121",
                                                                            "%SW20", "%SW21", "%SW22", "%SW23", "%SW24", "%SW25", "%SW26", "%SW27", "%SW60", "%SW68", "%SW69",
                                                                            "%SW73", "%SW74", "%SW80", "%SW111", "%SW112", "%SW113"
                                                                        };

        private static readonly IList<string> AddressesModified = new[]
                                                                        {
                                                                            "%S110", "%S111", "%S112", "%S113", "%SW6", "%SW7", "%S9", "%SW49", "%SW53", "%SW58", "%SW59", "%SW67", "%SW96"
                                                                        };

        /// <summary>
        /// Each value is the replacement address named in the report. Every key must be unique, or
        /// building the static table throws.
        /// </summary>
        private static readonly Dictionary<string, string> AddressesMoved = new Dictionary<string, string>
                                                                                {
                                                                                    {"%S95", "%S94"}, {"%S97", "%S92"}, {"%SW81", @"%IWS/%QWS"}, {"%SW82", @"%IWS/%QWS"},
                                                                                    {"%SW83", @"%IWS/%QWS"}, {"%SW84", @"%IWS/%QWS"}, {"%SW85", @"%IWS/%QWS"}, {"%SW86", @"%IWS/%QWS"},
                                                                                    {"%SW87", @"%IWS/%QWS"}, {"%SW97", "%SW148"}
                                                                                };

        private const string CommaSeparator = ", ";

        /// <summary>
        /// These lists are static, so every instance shares them. Creating any instance discards
        /// what earlier instances collected.
        /// </summary>
        private static List<SystemObjectConversion> _systemObjectsRemoved;
        private static List<SystemObjectConversion> _systemObjectsModified;
        private static List<SystemObjectConversion> _systemObjectsMoved;

        /// <summary>
        /// Constructor that initializes collection members
        /// </summary>
        public SystemObjectInconsistency()
        {
            // This replaces the shared lists, so existing instances lose their collected addresses
            // too.
            _systemObjectsRemoved = new List<SystemObjectConversion>();
            _systemObjectsModified = new List<SystemObjectConversion>();
            _systemObjectsMoved = new List<SystemObjectConversion>();
        }

        /// <summary>
        /// Clears the collection of system object contained within the search string
        /// </summary>
        public void ResetSearches()
        {
            _systemObjectsRemoved.Clear();
            _systemObjectsModified.Clear();
            _systemObjectsMoved.Clear();
        }

        /// <summary>
        /// Adds the system objects that are found within the source code of a twido instruction
        /// </summary>
        /// <param name="twidoInstruction">The instrcution that could be containing a source code pattern</param>
        public void AddNewAddress(string twidoInstruction)
        {
            // Null or empty text has nothing to scan and adds nothing.
            if (string.IsNullOrEmpty(twidoInstruction))
            {
                return;
            }

            // The three checks are independent, so one address can land in several categories.
            foreach (string systemObject in ExtractSystemObjects(twidoInstruction))
            {
                // Each category keeps an address once, however many times or instructions it
                // appears in, until ResetSearches is called.
                if (AddressesRemoved.Any(a => string.Equals(a, systemObject, System.StringComparison.InvariantCulture))
                 && !_systemObjectsRemoved.Any(s => string.Equals(systemObject, s.TwidoAddress, System.StringComparison.InvariantCulture)))
                {
                    _systemObjectsRemoved.Add(new SystemObjectConversion(ConversionType.Removed, systemObject));
                }

                if (AddressesModified.Any(a => string.Equals(a, systemObject, System.StringComparison.InvariantCulture))
                 && !_systemObjectsModified.Any(s => string.Equals(systemObject, s.TwidoAddress, System.StringComparison.InvariantCulture)))
                {
                    _systemObjectsModified.Add(new SystemObjectConversion(ConversionType.Modified, systemObject));
                }

                if (AddressesMoved.Any(a => string.Equals(a.Key, systemObject, System.StringComparison.InvariantCulture))
                 && !_systemObjectsMoved.Any(s => string.Equals(systemObject, s.TwidoAddress, System.StringComparison.InvariantCulture)))
                {
                    // The replacement is read here so the conversion message can name the new
                    // location.
                    _systemObjectsMoved.Add(new SystemObjectConversion(ConversionType.Moved, systemObject, AddressesMoved[systemObject]));
                }
            }
        }

        /// <summary>
        /// Builds the messages to be displayed in the merge report based on the content of the system objects collection
        /// </summary>
        /// <returns>List of messages to be displayed</returns>
        public IEnumerable<string> BuildMessages()
        {
            var messages = new List<string>();

            // Removed and modified addresses each collapse into one message listing them
            // comma-separated, in first-seen order. For example "%S8, %SW20".
            if (_systemObjectsRemoved.Any())
            {
                messages.Add(
                    string.Format(Resources.LocalizationResources.SystemObjectRemoved, string.Join(CommaSeparator, _systemObjectsRemoved.Select(s => s.TwidoAddress))));
            }

            if (_systemObjectsModified.Any())
            {
                messages.Add(
                    string.Format(Resources.LocalizationResources.SystemObjectModified, string.Join(CommaSeparator, _systemObjectsModified.Select(s => s.TwidoAddress))));
            }

            // Moved addresses each get their own message, because each has its own replacement.
            if (_systemObjectsMoved.Any())
            {
                // The ordering compares strings, not numbers: "%S100" would sort before "%S95".
                messages.AddRange(_systemObjectsMoved.OrderBy(s => s.TwidoAddress).Select(s => s.ConversionMessage));
            }

            return messages;
        }

        /// <summary>
        /// Extracts bit and word system objects
        /// </summary>
        /// <param name="twidoInstruction">The instructions where to look for a system object</param>
        /// <returns>List of found system object for both bit and word</returns>
        private static IEnumerable<string> ExtractSystemObjects(string twidoInstruction)
        {
            var systemObjects = new List<string>();

            // Bits come first, then words. The word pass finds "%SW…" tokens that the bit pass
            // only saw as "%S".
            systemObjects.AddRange(ExtractSystemBit(twidoInstruction));
            systemObjects.AddRange(ExtractSystemWord(twidoInstruction));

            return systemObjects;
        }

        /// <summary>
        /// Extracts the system bit within the specified twido instruction
        /// </summary>
        /// <param name="twidoInstruction">The instructions where to look for a system object bit aaddress</param>
        /// <returns>The list of found system object bit</returns>
        private static IEnumerable<string> ExtractSystemBit(string twidoInstruction)
        {
            var foundSystemBit = new List<string>();

            for (var matchingSystemBit = SystemBitRegex.Match(twidoInstruction); matchingSystemBit.Success; matchingSystemBit = matchingSystemBit.NextMatch())
            {
                // Value includes the whitespace the pattern consumed around the address. Trim is
                // needed so the result compares equal to the table entries.
                foundSystemBit.Add(matchingSystemBit.Value.Trim());
            }

            return foundSystemBit;
        }

        /// <summary>
        /// Extracts the system word within the specified twido instruction
        /// </summary>
        /// <param name="twidoInstruction">The instructions where to look for a system object word address</param>
        /// <returns>The list of found system object word</returns>
        private static IEnumerable<string> ExtractSystemWord(string twidoInstruction)
        {
            var foundSystemWord = new List<string>();

            for (var matchingSystemWord = SystemWordRegex.Match(twidoInstruction); matchingSystemWord.Success; matchingSystemWord = matchingSystemWord.NextMatch())
            {
                foundSystemWord.Add(matchingSystemWord.Value.Trim());
            }

            return foundSystemWord;
        }
    }
}
