using System;
using System.Globalization;
using System.Linq;
using JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// Symbol and comment a catalogue gives to an I/O in advance, in each of its languages.
    /// </summary>
    [Serializable]
    public class IoPrenaming : BaseEntity
    {
        private GlobalObject<string> _symbol;
        private GlobalObject<string> _comment;

        /// <summary>
        /// Gets or sets the symbol, per culture.
        /// </summary>
        public GlobalObject<string> Symbol
        {
            get { return _symbol; }
            set
            {
                if (!Equals(_symbol, value))
                {
                    _symbol = value;
                    RaisePropertyChanged("Symbol");
                }
            }
        }

        /// <summary>
        /// Gets or sets the comment, per culture.
        /// </summary>
        public GlobalObject<string> Comment
        {
            get { return _comment; }
            set
            {
                if (!Equals(_comment, value))
                {
                    _comment = value;
                    RaisePropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// Tells whether an object still carries this prenaming: its symbol (case ignored) and its comment are
        /// those of one of the prenaming's cultures. A missing symbol or comment stands for an empty one.
        /// </summary>
        public bool AreSymbolAndCommentEquals(string symbol, string comment)
        {
            var cultures = (_symbol != null ? _symbol.AvailableCultures : Enumerable.Empty<CultureInfo>())
                .Concat(_comment != null ? _comment.AvailableCultures : Enumerable.Empty<CultureInfo>())
                .Distinct()
                .ToList();
            if (cultures.Count == 0)
            {
                return string.IsNullOrEmpty(symbol) && string.IsNullOrEmpty(comment);
            }

            return cultures.Any(culture => string.Equals(ValueOf(_symbol, culture), symbol ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                                           && string.Equals(ValueOf(_comment, culture), comment ?? string.Empty, StringComparison.Ordinal));
        }

        private static string ValueOf(GlobalObject<string> value, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return (value.AvailableCultures.Contains(culture) ? value[culture] : value.Default) ?? string.Empty;
        }
    }
}
