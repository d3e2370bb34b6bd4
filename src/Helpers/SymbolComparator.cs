/*
 * Orders symbol strings by their part before the first ':' using an ordinal comparison, optionally
 * uppercasing both sides with the invariant culture first.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public class SymbolComparator : IComparer<string>
    {
        private readonly bool _ignoreCase;

        public SymbolComparator(bool ignoreCase = false)
        {
            _ignoreCase = ignoreCase;
        }

        public int Compare(string x, string y)
        {
            if (_ignoreCase)
            {
                x = x.ToUpper(CultureInfo.InvariantCulture);
                y = y.ToUpper(CultureInfo.InvariantCulture);
            }

            // split with ':' separator ... e.g. %MB100:SOCVS2016 -> %MB100
            var xPart = (x.Contains(":")) ? x.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)[0] : x;
            // Ordinal comparison goes character by character, so "%MW10" sorts before "%MW9"
            // because '1' is less than '9'.
            var yPart = (y.Contains(":")) ? y.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)[0] : y;
            // Alphabetic compare fot special char
            return string.CompareOrdinal(xPart, yPart);
        }
    }
}
