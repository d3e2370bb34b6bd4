namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;

    using System.Text.RegularExpressions;

    /// <summary>
    /// The topological addressing helper methods to check address types.
    /// </summary>
    public static class TopologicalAdressingHelper
    {
        /// <summary>
        /// Remove the rack index if existing.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <returns>The topological address without rack index.</returns>
        public static string RemoveRackIndex(string descriptor)
        {
            if (string.IsNullOrEmpty(descriptor))
            {
                return string.Empty;
            }

           string[] split;
            string topologicalAdressElement = null;
            // Longer prefixes are tested before their shorter forms, since "%IWS" also starts with
            // "%IW" and "%I"; checking "%I" first would leave "WS" in front of the numbers.
            if (descriptor.StartsWith("%IWS"))
            {
                topologicalAdressElement = "%IWS";
            }
            else if (descriptor.StartsWith("%QWS"))
            {
                topologicalAdressElement = "%QWS";
            }
            else if (descriptor.StartsWith("%IW"))
            {
                topologicalAdressElement = "%IW";
            }
            else if (descriptor.StartsWith("%QW"))
            {
                topologicalAdressElement = "%QW";
            }
            else if (descriptor.StartsWith("%I"))
            {
                topologicalAdressElement = "%I";
            }
            else if (descriptor.StartsWith("%Q"))
            {
                topologicalAdressElement = "%Q";
            }

            if (!string.IsNullOrEmpty(topologicalAdressElement))
            {
                // Replace removes every occurrence of the prefix, not only the leading one.
                // Example: "%I0.2.3" splits into "0", "2", "3".
                split = descriptor.Replace(topologicalAdressElement, string.Empty).Split('.');

                // Only addresses with three or more dot parts are rebuilt, and parts after the
                // third are dropped; shorter ones are returned unchanged.
                if (split.Length > 2)
                {
                    // in this case, we are potentially removing the rack id so we build the address without rack id
                    if (split[0] == "0")  // the topological address doesn't have a rack id
                    {
                        // Example: "%QW0.1.4" becomes "%QW1.4", while "%QW2.1.4" keeps its rack.
                        return topologicalAdressElement + split[1] + "." + split[2];
                    }

                    return topologicalAdressElement + split[0] + "." + split[1] + "." + split[2];
                }
            }

            return descriptor;
        }

        /// <summary>
        /// The compare adress.
        /// </summary>
        /// <param name="adress1">The address 1.</param>
        /// <param name="adress2">The address 2.</param>
        /// <returns>
        /// if adress1 greater than adress2 return a positive value,
        /// if adress1 lesser than adress2 return a negative value,
        /// if adress1 and adress 2 are same or both not valid address return 0.
        /// </returns>
        public static int CompareAdress(string adress1, string adress2)
        {
            string letterA1 = GetLetterFromSymbol(adress1);
            string letterA2 = GetLetterFromSymbol(adress2);
            // The letter prefix is compared without regard to case, so "%i1.2" and "%I1.2" order
            // the same way.
            int compareValue = string.Compare(letterA1, letterA2, StringComparison.OrdinalIgnoreCase);
            if (compareValue == 0)
            {
                int numberA2 = 0;
                int numberA1 = 0;
                // Splitting on runs of non-digits leaves an empty first element when the address
                // starts with "%", so index 1 is the module and index 2 the channel. Example:
                // "%I1.5" gives "", "1", "5".
                string[] slipAddress1 = Regex.Split(adress1, @"\D+");
                string[] slipAddress2 = Regex.Split(adress2, @"\D+");
                if (slipAddress1.Length > 1)
                {
                    // A part that fails to parse, or is missing, counts as 0.
                    int.TryParse(slipAddress1[1], out numberA1);
                }

                if (slipAddress2.Length > 1)
                {
                    int.TryParse(slipAddress2[1], out numberA2);
                }

                if (numberA1 == numberA2)
                {
                    int channelA1 = 0;
                    int channelA2 = 0;

                    if (slipAddress1.Length > 2)
                    {
                        int.TryParse(slipAddress1[2], out channelA1);
                    }

                    if (slipAddress2.Length > 2)
                    {
                        int.TryParse(slipAddress2[2], out channelA2);
                    }

                    // Subtraction gives the sign only; it is not a normalized -1, 0 or 1.
                    return channelA1 - channelA2;
                }

                return numberA1 - numberA2;
            }

            return compareValue;
        }

        /// <summary>
        /// The get letter from symbol.
        /// </summary>
        /// <param name="symb">The symbol.</param>
        /// <returns>The corresponding letter.</returns>
        private static string GetLetterFromSymbol(string symb)
        {
            symb = symb.Replace("%", string.Empty);
            symb = symb.Replace(".", string.Empty);
            // Everything before the first digit is the letter prefix. Example: "%IW3.1" gives
            // "IW".
            string[] returnString = Regex.Split(symb, @"[0-9]");
            if (returnString.Length > 0)
            {
                return returnString[0];
            }

            return string.Empty;
        }
    }
}
