/*
 * Sorts address strings in natural order. Letters compare one at a time, ignoring case. A run of
 * digits compares as one whole number. A descending comparer just negates the ascending result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools
{
    /// <summary>
    /// Orders addresses by their letters, then by their numbers as numbers ("%MW2" before
    /// "%MW10"), ascending or descending.
    /// </summary>
    public class MemoryComparator : IComparer<string>
    {
        private readonly bool _ascending;

        /// <summary>
        /// Creates the comparer; <paramref name="ascending"/> gives the order.
        /// </summary>
        public MemoryComparator(bool ascending)
        {
            _ascending = ascending;
        }

        /// <summary>
        /// Compares two addresses.
        /// </summary>
        public int Compare(string x, string y)
        {
            // A null address becomes empty, so it sorts with "" and before any non-empty address.
            int result = CompareAscending(x ?? string.Empty, y ?? string.Empty);
            return _ascending ? result : -result;
        }

        private static int CompareAscending(string x, string y)
        {
            int i = 0;
            int j = 0;
            while (i < x.Length && j < y.Length)
            {
                // When both sides reach digits, each index skips its whole run of digits; for
                // example, "%MW2" against "%MW10" compares 2 with 10.
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int startX = i;
                    int startY = j;
                    while (i < x.Length && char.IsDigit(x[i]))
                    {
                        i++;
                    }

                    while (j < y.Length && char.IsDigit(y[j]))
                    {
                        j++;
                    }

                    int byNumber = decimal.Parse(x.Substring(startX, i - startX), CultureInfo.InvariantCulture)
                                          .CompareTo(decimal.Parse(y.Substring(startY, j - startY), CultureInfo.InvariantCulture));
                    // Equal numbers, such as 010 and 10, let the walk go on to the next
                    // characters.
                    if (byNumber != 0)
                    {
                        return byNumber;
                    }
                }
                else
                {
                    int byChar = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (byChar != 0)
                    {
                        return byChar;
                    }

                    i++;
                    j++;
                }
            }

            // One string ran out: the shorter remainder sorts first, so "%M" comes before "%MW",
            // and two empty remainders give 0.
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
