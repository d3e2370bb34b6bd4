// Stand-in for the maker's foundations library (JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization):
// a value given per culture, with a default. Called members only.
using System.Collections.Generic;
using System.Globalization;

namespace JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization
{
    /// <summary>A value held per culture; the first culture given is the default.</summary>
    public class GlobalObject<T>
    {
        private readonly Dictionary<CultureInfo, T> _values = new Dictionary<CultureInfo, T>();
        private readonly CultureInfo _defaultCulture;

        /// <summary>Creates the object with <paramref name="value"/> for the default culture <paramref name="culture"/>.</summary>
        public GlobalObject(CultureInfo culture, T value)
        {
            _defaultCulture = culture;
            _values[culture] = value;
        }

        /// <summary>The cultures a value is given for.</summary>
        public ICollection<CultureInfo> AvailableCultures
        {
            get { return _values.Keys; }
        }

        /// <summary>The value of the default culture.</summary>
        public T Default
        {
            get { return _values[_defaultCulture]; }
        }

        /// <summary>The value for <paramref name="culture"/>.</summary>
        public T this[CultureInfo culture]
        {
            get { return _values[culture]; }
            set { _values[culture] = value; }
        }

        /// <summary>
        /// The value of the current UI culture, else the default value, as text.
        /// </summary>
        public override string ToString()
        {
            T value;
            if (!_values.TryGetValue(CultureInfo.CurrentUICulture, out value))
            {
                value = Default;
            }

            return value == null ? string.Empty : value.ToString();
        }
    }
}
