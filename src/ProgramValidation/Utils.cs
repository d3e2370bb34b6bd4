/*
 * Provides the string helpers used to normalise ladder rung text. Double-quoted literals are
 * swapped for numeric keys by ConvertTwoCharsIntoGuid, an action runs on the protected text, and
 * ConvertBackTwoCharsIntoGuid restores them, so splitting, upper-casing or removing '!' leaves
 * closed literal content untouched; ApplyActionOnString packages that round trip.
 * OptimizeInstruction chains these steps with TreatIEEE, which rounds decimal constants to single
 * precision, and a BinaryInstruction parse to rewrite a rung's bracketed instruction.
 * FindQuotesInExpression marks quotes inside two-character literals so the scanners do not take
 * them as delimiters. The other members are standalone checks for numbers, booleans, hex and
 * string literals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{
    public static class Utils
    {
        /// <summary>
        /// Needs at least one whitespace character before an optional minus sign and a comma or dot
        /// separator, e.g. " -2,5"; the whitespace is part of the match and TreatIEEE puts it back.
        /// </summary>
        private static readonly Regex RegexStandard = new Regex(@"\s+[\-]?\d+(\,|\.)\d+", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// Exactly two ASCII characters between quotes, with optional surrounding whitespace and
        /// one or more closing quotes.
        /// </summary>
        private static readonly Regex TwoCharStringsRegex = new Regex(@"\s*\""[\x00-\x7F]{2}\""+\s*",
                                                                        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// 3 to 510 ASCII characters other than the double quote; empty and one-character literals
        /// fit neither this nor the two-character pattern.
        /// </summary>
        private static readonly Regex StringsRegex = new Regex(@"\s*\""([\x00-\x21]|[\x23-\x7F]){3,510}\""+\s*",
                                                        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private static readonly Regex HexadecimalRegex = new Regex(@"\s*(16)?#[0-9a-fA-F]+\s*",
                                                        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public static bool IsNumeric(string val, NumberStyles numberStyle)
        {
            double result;
            // The invariant culture makes '.' the decimal separator whatever the machine culture;
            // numberStyle decides which signs, exponents and group separators are accepted.
            return Double.TryParse(val, numberStyle, CultureInfo.InvariantCulture, out result);
        }

        // Determine whether a string represent a boolean.
        public static bool IsBool(string val)
        {
            bool result;
            // Accepts "true" or "false" in any letter case with surrounding whitespace; "1" and
            // "0" give false.
            return Boolean.TryParse(val, out result);
        }

        // Determine whether a string represent a Hexadecimal Number.
        public static bool IsHexadecimal(string val)
        {
            // The pattern is not anchored, so a '#' followed by a hex digit anywhere in val, as in
            // "X 16#1F", gives true.
            return HexadecimalRegex.IsMatch(val);
        }

        // Determine whether a string represent a String object.
        public static bool IsStrings(string val)
        {
            // Also unanchored: a matching quoted literal anywhere in val is enough.
            return TwoCharStringsRegex.IsMatch(val) || StringsRegex.IsMatch(val);
        }

        public static string ReplaceFirstOccurrence(this string source, string find, string replace)
        {
            // Ordinal search, no culture rules; an empty find matches at index 0, so replace is
            // put at the start.
            var index = source.IndexOf(find, StringComparison.Ordinal);
            return index < 0 ? source : source.Remove(index, find.Length).Insert(index, replace);
        }

        public static string ReplaceLastOccurrence(this string source, string find, string replace)
        {
            // Ordinal search for the last match; source comes back unchanged when find is absent.
            var index = source.LastIndexOf(find, StringComparison.Ordinal);
            return index < 0 ? source : source.Remove(index, find.Length).Insert(index, replace);
        }

        public static string FormatInstruction(string value)
        {
            return ApplyActionOnString(value, s =>
                                              {
                                                  // Quoted literals are keys at this point, so spaces
                                                  // inside them do not split tokens.
                                                  var valueSplit = s.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                                                  var formattedInstruction = " " + '!'.ToString(CultureInfo.InvariantCulture);
                                                  var returnValue = String.Empty;

                                                  foreach (var elt in valueSplit)
                                                  {
                                                      // No separator goes before the first token; e.g. "[
                                                      // LD %I0.0 ]" becomes "[ !LD !%I0.0 !]".
                                                      returnValue += String.IsNullOrEmpty(returnValue) ? returnValue : formattedInstruction;
                                                      returnValue += elt;
                                                  }

                                                  return returnValue;
                                              });
        }

        /// <summary>
        /// Reformats the instruction found between the outermost square brackets
        /// when it is a valid instruction.
        /// Returns the rung string with the formatted instruction.
        /// </summary>
        public static string OptimizeInstruction(string value)
        {
            // Literals are protected first so brackets, '!', commas and parentheses inside them
            // are left alone by the steps below.
            var twoCharsRet = ConvertTwoCharsIntoGuid(value);
            var rungString = twoCharsRet.Instruction;

            // A rung lacking either bracket skips formatting and only goes through the final
            // restore.
            if (rungString.Contains("[") && rungString.Contains("]"))
            {
                // Decimal constants are normalised before bracketedSpan is cut out, so the later Replace on
                // rungString looks for the same text.
                rungString = TreatIEEE(rungString);
                var bracketedSpan = rungString;

                // bracketedSpan is narrowed to the span from the first '[' to the last ']', including any
                // nested brackets.
                var openSquareBracketsIndex = bracketedSpan.IndexOf("[", StringComparison.Ordinal);
                if (openSquareBracketsIndex >= 0)
                {
                    bracketedSpan = bracketedSpan.Remove(0, openSquareBracketsIndex);
                }

                var closeSquareBracketsIndex = bracketedSpan.LastIndexOf("]", StringComparison.Ordinal);
                if (closeSquareBracketsIndex >= 0 && closeSquareBracketsIndex + 1 < bracketedSpan.Length)
                {
                    bracketedSpan = bracketedSpan.Remove(closeSquareBracketsIndex + 1, bracketedSpan.Length - (closeSquareBracketsIndex + 1));
                }

                // Only the outermost brackets are stripped; '!' markers such as those
                // FormatInstruction inserts are then removed so the parse sees plain tokens.
                var instruction = ReplaceFirstOccurrence(bracketedSpan, "[", "");
                instruction = ReplaceLastOccurrence(instruction, "]", "");
                instruction = instruction.Replace('!'.ToString(CultureInfo.InvariantCulture), String.Empty);
                instruction = instruction.Trim();

                // Parentheses and commas become spaces only for the symbol scan and the parse. bracketedSpan
                // keeps the original span for the later Replace.
                instruction = instruction.Replace('(', ' ').Replace(')', ' ').Replace(',', ' ');
                instruction = Regex.Replace(instruction, @"\s+", " ");
                instruction.Trim();

                var elts = instruction.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);
                // isVariables is true when at least one token is both a valid symbol for the
                // validator and a symbol defined among the PLC objects; it drives both the parse
                // and ToString.
                var isVariables = elts.Any(elt => ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsValidSymbol(elt)
                    && SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(elt));

                // Literals are restored in all three strings before parsing, so BinaryInstruction
                // sees real literal text and bracketedSpan still matches the restored rungString
                // in the Replace below.
                instruction = ConvertBackTwoCharsIntoGuid(twoCharsRet.ConvertedExpression, instruction);
                bracketedSpan = ConvertBackTwoCharsIntoGuid(twoCharsRet.ConvertedExpression, bracketedSpan);
                rungString = ConvertBackTwoCharsIntoGuid(twoCharsRet.ConvertedExpression, rungString);

                var instructionTest = new BinaryInstruction(instruction, isVariables);

                if (instructionTest.IsValidBinaryInstruction || instructionTest.IsValidComparison || instructionTest.IsValidUnaryInstruction)
                {
                    // Every occurrence of the span text is replaced; FormatInstruction protects
                    // literals again while inserting its " !" separators.
                    rungString = rungString.Replace(bracketedSpan, FormatInstruction("[ " + instructionTest.ToString(isVariables) + " ]"));
                }
            }

            // This restore covers the path that skipped the bracket branch.
            return ConvertBackTwoCharsIntoGuid(twoCharsRet.ConvertedExpression, rungString);
        }

        /// <summary>
        /// E.g. " 3,0" becomes " 3.0": the comma turns into a dot, 3.0 is rounded through float to
        /// 3 and printed "3", then ".0" is appended.
        /// </summary>
        public static string TreatIEEE(string value)
        {
            var finalValue = value;
            var mResult = RegexStandard.Matches(value);

            foreach (Match match in mResult)
            {
                string newValue;

                if (match.Value.Contains(","))
                {
                    newValue = match.Value.Replace(",", ".");
                }
                else
                {
                    newValue = match.Value;
                }

                var tmpStr = ConvertToIEEE(Decimal.Parse(newValue, CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
                // Keeps a whole-number result recognisable as a real constant.
                if (!tmpStr.Contains('.')) tmpStr += ".0";
                // Puts back the leading whitespace that the pattern captured.
                tmpStr = match.Value.Substring(0, match.Value.Length - match.Value.TrimStart().Length) + tmpStr;
                // Replace swaps every occurrence of the matched text, not only this match.
                finalValue = finalValue.Replace(match.Value, tmpStr);
            }

            return finalValue;
        }

        /// <summary>
        /// Splits the float's four bytes into two 16-bit words, rejoins them into one int and reads
        /// it back as a float; on a little-endian machine the bit pattern is unchanged, so the
        /// result is value rounded to single precision.
        /// </summary>
        public static decimal ConvertToIEEE(decimal value)
        {
            var floatBytes = GetByteFromFloat(value);

            var wLowWord = BitConverter.ToInt16(floatBytes, 0);
            var wHighWord = BitConverter.ToInt16(floatBytes, 2);

            // The UInt16 cast keeps a negative low word from sign-extending into the high half.
            var floatBits = ((UInt16)wLowWord) + (wHighWord << 16);
            var floatBitsBytes = BitConverter.GetBytes(floatBits);


            // Bytes are passed highest first and GetFloatFromByte reverses them again, so the
            // buffer holds them in GetBytes order.
            return GetFloatFromByte(floatBitsBytes[3], floatBitsBytes[2], floatBitsBytes[1], floatBitsBytes[0]);
        }

        private static decimal GetFloatFromByte(byte data0, byte data1, byte data2, byte data3)
        {
            byte[] buff = { data3, data2, data1, data0 };
            return (decimal)BitConverter.ToSingle(buff, 0);
        }

        private static byte[] GetByteFromFloat(decimal fdata)
        {
            return BitConverter.GetBytes((float)fdata);
        }

        /// <summary>
        /// Same scan as the string overload, but the output is a list with one entry per character
        /// outside literals, one quote entry per delimiter and one key entry per closed literal.
        /// </summary>
        public static TwoCharsConversion<IEnumerable<string>> ConvertTwoCharsIntoGuid(IEnumerable<char> instructionChar)
        {
            if (instructionChar.Any() == false)
            {
                return new TwoCharsConversion<IEnumerable<string>>(new Dictionary<string, string>(), new List<string>());
            }

            var dictionary = new Dictionary<string, string>();
            var returnValue = new List<string>();

            var betweenQuotes = false;
            var quotesExpressionStarts = FindQuotesInExpression(instructionChar.ToString());
            var p = 0; // character position within the expression string
            var tempChars = String.Empty;

            foreach (var chr in instructionChar)
            {
                // A quote at a position from FindQuotesInExpression is content of a two-character
                // literal, so it is kept as text instead of toggling betweenQuotes.
                if (chr == '"' && !quotesExpressionStarts.Contains(p))
                {
                    if (betweenQuotes)
                    {
                        var guid = BuildGuid();
                        dictionary.Add(guid, tempChars);
                        returnValue.Add(guid);
                        tempChars = String.Empty;
                    }

                    betweenQuotes = !betweenQuotes;
                    returnValue.Add("\"");
                }
                else if (betweenQuotes)
                {
                    tempChars += chr;
                }
                else
                {
                    returnValue.Add(chr.ToString());
                }

                ++p;
            }

            return new TwoCharsConversion<IEnumerable<string>>(dictionary, returnValue);
        }

        /// <summary>
        /// E.g. LD "AB CD" becomes LD "k", where k is a BuildGuid key mapped to AB CD in the
        /// dictionary; an empty literal "" maps its key to the empty string.
        /// </summary>
        public static TwoCharsConversion<string> ConvertTwoCharsIntoGuid(this string instructionString, bool convertHtmlChar = false)
        {
            if (String.IsNullOrEmpty(instructionString))
            {
                return new TwoCharsConversion<string>(new Dictionary<string, string>(), String.Empty);
            }

            var dictionary = new Dictionary<string, string>();
            var returnValue = String.Empty;

            var betweenQuotes = false;

            // Entities are decoded before the scan and re-encoded at the end, both steps trimming;
            // literal text stored in the dictionary stays decoded.
            if (convertHtmlChar)
            {
                instructionString = ConvertHtmlChar(instructionString);
            }

            var quotesExpressionStarts = FindQuotesInExpression(instructionString);
            var p = 0;
            var tempChars = String.Empty;

            foreach (var chr in instructionString)
            {
                if (chr == '"' && !quotesExpressionStarts.Contains(p))
                {
                    if (betweenQuotes)
                    {
                        var guid = BuildGuid();
                        dictionary.Add(guid, tempChars);
                        returnValue += guid;

                        tempChars = String.Empty;
                    }

                    betweenQuotes = !betweenQuotes;
                    returnValue += "\"";
                }
                else if (betweenQuotes)
                {
                    tempChars += chr;
                }
                else
                {
                    returnValue += chr;
                }

                ++p;
            }

            // Text of an unclosed literal is appended raw after its opening quote and gets no key.
            if (!String.IsNullOrEmpty(tempChars))
            {
                returnValue += tempChars;
            }

            if (convertHtmlChar)
            {
                returnValue = ConvertBackHtmlChar(returnValue);
            }

            return new TwoCharsConversion<string>(dictionary, returnValue);
        }

        public static TwoCharsConversion<string[]> ConvertTwoCharsIntoGuid(string[] instructionsString)
        {
            var dictionary = new Dictionary<string, string>();
            var returnValue = new List<string>();

            // betweenQuotes is shared across elements, so a literal left open in one element is
            // still open at the start of the next, while tempChars is reset per element.
            var betweenQuotes = false;

            foreach (var instructionString in instructionsString)
            {
                if (String.IsNullOrEmpty(instructionString))
                {
                    // Null or empty elements become empty strings and leave betweenQuotes as it
                    // was.
                    returnValue.Add(String.Empty);
                    continue;
                }

                // Quote positions are computed per element, since p restarts at 0 for each string.
                var quotesExpressionStarts = FindQuotesInExpression(instructionString);
                var instructionStringBuilder = String.Empty;
                var p = 0;
                var tempChars = String.Empty;

                foreach (var chr in instructionString)
                {
                    if (chr == '"' && !quotesExpressionStarts.Contains(p))
                    {
                        if (betweenQuotes)
                        {
                            var guid = BuildGuid();
                            dictionary.Add(guid, tempChars);
                            instructionStringBuilder += guid;
                            tempChars = String.Empty;
                        }

                        betweenQuotes = !betweenQuotes;
                        instructionStringBuilder += "\"";
                    }
                    else if (betweenQuotes)
                    {
                        tempChars += chr;
                    }
                    else
                    {
                        instructionStringBuilder += chr;
                    }

                    ++p;
                }

                returnValue.Add(instructionStringBuilder);
            }

            return new TwoCharsConversion<string[]>(dictionary, returnValue.ToArray());
        }

        private static string BuildGuid()
        {
            var guid = Guid.NewGuid();
            var resultBytes = guid.ToByteArray();
            // The key is the decimal text of the GUID's first eight bytes, so it holds only digits
            // and has up to 20 characters.
            return BitConverter.ToUInt64(resultBytes, 0).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the positions of the double quotes that are part of the content
        /// of two-character strings, so that they are not taken as string delimiters.
        /// Positions are character indexes, starting at 0.
        /// </summary>
        public static List<int> FindQuotesInExpression(string expression)
        {
            var result = new List<int>();

            // Same pattern as TwoCharStringsRegex, wrapped in a group.
            var instructionRegex = new Regex(@"(\s*\""[\x00-\x7F]{2}\""+\s*)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

            var sets = new Dictionary<int, string>();
            var match = Regex.Match(expression, instructionRegex.ToString());

            if (match.Success)
            {
                while (match.Success)
                {
                    // Keyed by match start, so the positions gathered below are absolute indexes
                    // in expression.
                    sets.Add(match.Index, match.Value);
                    match = match.NextMatch();
                }
            }

            var quotes = new List<int>();

            foreach (var set in sets)
            {
                var i = set.Key;

                foreach (var t in set.Value)
                {
                    if (t == '"')
                    {
                        quotes.Add(i);
                    }

                    ++i;
                }
            }

            var pos = 0;
            var isFirst = false;

            // Quotes are grouped per literal: the first sets pos, later ones before pos + 3 are
            // content and go to result, and the next one ends the group. E.g. "a"" at index 0 has
            // quotes 0, 2 and 3, giving result [2]; "ab" has quotes 0 and 3, giving an empty
            // result.
            foreach (var i in quotes)
            {
                if (isFirst == false)
                {
                    isFirst = true;
                    pos = i;
                }
                else if (i < (pos + 3) && isFirst != false)
                {
                    result.Add(i);
                }
                else if (isFirst != false)
                {
                    isFirst = false;
                }
            }

            return result;
        }

        public static string[] ConvertBackTwoCharsIntoGuid(this Dictionary<string, string> convertedTwoChars, string[] oldString)
        {
            var returnValue = new List<string>();

            foreach (var elt in oldString)
            {
                returnValue.Add(ConvertBackTwoCharsIntoGuid(convertedTwoChars, elt));
            }

            return returnValue.ToArray();
        }

        public static string ConvertBackTwoCharsIntoGuid(this Dictionary<string, string> convertedTwoChars, string oldString)
        {
            var newString = oldString;

            // Each key found is replaced at every occurrence, in dictionary order.
            foreach (var chars in convertedTwoChars)
            {
                if (newString.Contains(chars.Key))
                {
                    newString = newString.Replace(chars.Key, chars.Value);
                }
            }

            return newString;
        }

        public static string ApplyUpperCaseOnString(this string instruction, bool trim = false)
        {
            return ApplyActionOnString(instruction, s =>
                                                    {
                                                        // An odd quote count cannot be split into inside and
                                                        // outside parts, so the text is returned unchanged.
                                                        if (s.Count(ch => ch == '"') % 2 != 0)
                                                        {
                                                            return s;
                                                        }

                                                        var elts = s.Split(new[] {"\""}, StringSplitOptions.None);
                                                        var stringBuilder = String.Empty;

                                                        for (var i = 0; i < elts.Length; i++)
                                                        {
                                                            var elt = elts[i];

                                                            // Split on '"' puts outside text at even indexes and
                                                            // literal keys at odd ones; e.g. ld "k" st becomes
                                                            // LD "k" ST, or LD"k"ST with trim.
                                                            if (i % 2 == 0)
                                                            {
                                                                elt = trim ? elt.ToUpperInvariant().Trim() : elt.ToUpperInvariant();
                                                            }
                                                            else
                                                            {
                                                                elt = "\"" + elt + "\"";
                                                            }

                                                            stringBuilder += elt;
                                                        }

                                                        return stringBuilder;
                                                    });
        }

        public static string CleanInstruction(this string value)
        {
            return ApplyActionOnString(value, s =>
                                              {
                                                  // Removes trailing CR and LF and every '!' outside
                                                  // literals, undoing FormatInstruction's markers
                                                  // while '!' inside a literal stays.
                                                  var regexDelete = s.TrimEnd('\r', '\n');
                                                  regexDelete = regexDelete.Replace('!'.ToString(CultureInfo.InvariantCulture), String.Empty);
                                                  return regexDelete;
                                              });
        }

        private static string ConvertHtmlChar(string instruction)
        {
            return instruction.Replace("&amp;", "&")
                              .Replace("&lt;", "<")
                              .Replace("&gt;", ">")
                              .Trim();
        }

        private static string ConvertBackHtmlChar(string instruction)
        {
            // '&' is encoded first so the "&lt;" and "&gt;" produced next are not encoded again.
            return instruction.Replace("&", "&amp;")
                              .Replace("<", "&lt;")
                              .Replace(">", "&gt;")
                              .Trim();
        }

        public static string ApplyActionOnString(this string instruction, Func<string, string> action)
        {
            // action must keep each key intact, or its literal cannot be restored.
            var twoCharsReturn = ConvertTwoCharsIntoGuid(instruction);
            return ConvertBackTwoCharsIntoGuid(twoCharsReturn.ConvertedExpression, action(twoCharsReturn.Instruction));
        }

        public static string[] ApplyActionOnString(this string instruction, Func<string, string[]> action)
        {
            var twoCharsReturn = ConvertTwoCharsIntoGuid(instruction);
            // Each element of the returned array is restored on its own with the same dictionary.
            return ConvertBackTwoCharsIntoGuid(twoCharsReturn.ConvertedExpression, action(twoCharsReturn.Instruction));
        }
    }
}
