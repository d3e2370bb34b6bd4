/*
 * Rewrites single IL lines between PLC addresses and their symbols, using the lookup tables on
 * SoMachineBasicContext.Instance.PlcObjects, and tests whether an instruction needs label
 * validation. ConvertToSymbols replaces each word that starts with '%' by its symbol and folds a
 * 'PID name' pair into one symbol. ConvertToDescriptors goes the other way and replaces each
 * non-'%' word that has an address. Both run their work through Utils.ApplyActionOnString and
 * split the unedited text into words. They then edit a trimmed copy in place, finding each word by
 * text search and replacing its first match. Both end by removing every '!' unless keepFormat is
 * true.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Entities;
    using ProgramValidation;

    public static class IlHelper
    {
        /// <summary>
        /// Replaces addresses with symbols. A word is replaced only when GetSymbol returns a
        /// non-empty symbol; otherwise it is left as written.
        /// </summary>
        public static string ConvertToSymbols(string line, bool keepFormat = false)
        {
            return Utils.ApplyActionOnString(line, (ss) =>
            {
                string args = ss;
                if (!string.IsNullOrEmpty(ss))
                {
                    ss = Utils.ApplyActionOnString(ss, (s) =>
                    {
                        string text = s.Trim();
                        List<string> getRidOfSpecialCharacter = new List<string> { "!" };
                        return getRidOfSpecialCharacter.Aggregate(text, (current, specialCharacter) => current.Replace(specialCharacter, "!"));
                    });
                }

                // Words are split from args, the text before trimming, while every edit goes to
                // ss. Because empty entries are dropped, leading, trailing or repeated spaces
                // produce no words.
                var words = args.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                // lookAhead indexes the word that follows a PID keyword. It is advanced once per
                // loop pass and once more when a PID pair is handled.
                int lookAhead = 0;

                for (var i = 0; i < words.Length; i++)
                {
                    var word = words[i];
                    if (word.StartsWith("%"))
                    {
                        string symbol = SoMachineBasicContext.Instance.PlcObjects.GetSymbol(word);
                        if (!string.IsNullOrEmpty(symbol))
                        {
                            int j = 0;
                            // For any word but the last, the search includes the trailing space,
                            // so '%M1 ' cannot match the start of '%M10 '.
                            if (i != words.Length - 1)
                            {
                                j = ss.IndexOf(string.Format("{0} ", word), StringComparison.OrdinalIgnoreCase);
                            }
                            else
                            {
                                j = ss.IndexOf(string.Format("{0}", word), StringComparison.OrdinalIgnoreCase);
                            }

                            // Positions always come from a fresh search of ss rather than from the
                            // word index, because earlier replacements have already changed its
                            // length.
                            if ((j >= 0) && (j + word.Length <= ss.Length))
                            {
                                ss = ss.Remove(j, word.Length);
                                ss = ss.Insert(j, symbol);
                            }
                        }
                    }
                    else if (word.Equals("PID", StringComparison.OrdinalIgnoreCase) && (lookAhead + 1 < words.Length))
                    {
                        // This means that there is certainly a word right after this word and we will use it to be our symbol.
                        lookAhead += 1;
                        // words[lookAhead] is in range because the branch is entered only when
                        // lookAhead + 1 < words.Length. PID and that next word are looked up
                        // together as one two-word key.
                        var nextWord = words[lookAhead];
                        var searchWord = string.Format(CultureInfo.CurrentCulture, "{0} {1}", word, nextWord);
                        string symbol = SoMachineBasicContext.Instance.PlcObjects.GetSymbol(searchWord);
                        if (!string.IsNullOrEmpty(symbol))
                        {
                            // When the symbol exists, the span from the end of 'PID' to the end of
                            // the next word is cut, and then 'PID' itself is swapped for the
                            // symbol. Example: in 'CAL PID ABC', firstIndex is 4,
                            // firstIndexPlusLength is 7 and secondIndex is 8 + 3 = 11. So ' ABC'
                            // is removed, then 'PID', leaving 'CAL ', and the symbol is inserted
                            // at 4.
                            var firstIndex = ss.IndexOf(word, StringComparison.OrdinalIgnoreCase);

                            // We calculate the position of the end of PIDvalue
                            var firstIndexPlusLength = firstIndex + word.Length;

                            // We calculate the position of the end of the parameters
                            var secondIndex = ss.IndexOf(nextWord, StringComparison.OrdinalIgnoreCase) + nextWord.Length;

                            // secondIndex must lie past the end of 'PID', so the name has to be
                            // found after the keyword before anything is removed.
                            if ((firstIndex >= 0) && (firstIndex + word.Length <= ss.Length) && (secondIndex > firstIndexPlusLength))
                            {
                                // The parameters are removed.
                                ss = ss.Remove(firstIndexPlusLength, secondIndex - firstIndexPlusLength);

                                // Removing the name
                                ss = ss.Remove(firstIndex, word.Length);

                                // Replace the name with the value
                                ss = ss.Insert(firstIndex, symbol);
                            }
                        }
                    }

                    lookAhead += 1;
                }

                // Closing pass: the result is trimmed again, and unless keepFormat is true every
                // '!' is removed.
                if (!string.IsNullOrEmpty(ss))
                {
                    string text = ss;
                    ss = Utils.ApplyActionOnString(text, (s) =>
                    {
                        string text2 = s.Trim();
                        List<string> getRidOfSpecialCharacter = new List<string> { "!" };
                        return getRidOfSpecialCharacter.Aggregate(text2, (current, specialCharacter) => current.Replace(specialCharacter, keepFormat ? "!" : string.Empty));
                    });
                }

                return ss;
            });
        }

        /// <summary>
        /// Replaces symbols with addresses. Each word not starting with '%' is looked up with
        /// GetAddress, and when an address comes back it is swapped in at the word's first matching
        /// position; words without an address stay as they are.
        /// </summary>
        public static string ConvertToDescriptors(string line, bool keepFormat = false)
        {
            return Utils.ApplyActionOnString(line, (ss) =>
            {
                var args = ss;
                if (!string.IsNullOrEmpty(ss))
                {
                    ss = Utils.ApplyActionOnString(ss, (s) =>
                    {
                        string text = s.Trim();
                        List<string> getRidOfSpecialCharacter = new List<string> { "!" };
                        return getRidOfSpecialCharacter.Aggregate(text, (current, specialCharacter) => current.Replace(specialCharacter, "!"));
                    });
                }

                var words = args.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                // Is there something on the line?
                if (words.Any())
                {
                    // Do not test the instruction format if it belongs to the list of operators accepting no operands.
                    if (words.Count() == 1 &&
                        InstructionConstants.SingleOperators.Any(op => op.Equals(words.First())))
                    {
                        // A line made of exactly one word that equals an entry of
                        // InstructionConstants.SingleOperators (exact, case-sensitive match) is
                        // returned as the trimmed text. No lookups are made and the closing '!'
                        // pass is skipped.
                        return ss;
                    }

                    // Let's go.
                    for (var i = 0; i < words.Length; i++)
                    {
                        var word = words[i];
                        if (!word.StartsWith("%"))
                        {
                            string address = SoMachineBasicContext.Instance.PlcObjects.GetAddress(word);
                            if (!string.IsNullOrEmpty(address))
                            {
                                int j = 0;
                                // The first word is searched with a trailing space, or alone when
                                // it is also the last word. Later words are also preceded by a
                                // space, so a symbol cannot match the tail of a longer word.
                                if (i == 0)
                                {
                                    // The first
                                    if (i != words.Length - 1)
                                    {
                                        j = ss.IndexOf(string.Format("{0} ", word), StringComparison.OrdinalIgnoreCase);
                                    }
                                    else
                                    {
                                        j = ss.IndexOf(string.Format("{0}", word), StringComparison.OrdinalIgnoreCase);
                                    }
                                }
                                else
                                {
                                    // Not the first
                                    if (i != words.Length - 1)
                                    {
                                        // Because there is a space before the word and after the word, we add 1 at the position found to position itself on the first letter of the word!
                                        j = ss.IndexOf(string.Format(" {0} ", word), StringComparison.OrdinalIgnoreCase) + 1;
                                    }
                                    else
                                    {
                                        // Because there is a space before the word, we add 1 at the position found to position itself on the first letter of the word!
                                        j = ss.IndexOf(string.Format(" {0}", word), StringComparison.OrdinalIgnoreCase) + 1;
                                    }
                                }

                                // Example: in 'LD Start', 'Start' is the last word at i = 1. '
                                // Start' is found at 2, j becomes 3, and the five characters from
                                // index 3 are replaced by the address.
                                if ((j >= 0) && (j + word.Length <= ss.Length))
                                {
                                    ss = ss.Remove(j, word.Length);
                                    ss = ss.Insert(j, address);
                                }
                            }
                        }
                    }
                }

                // Same closing pass as in ConvertToSymbols: trim, then drop every '!' unless
                // keepFormat is true.
                if (!string.IsNullOrEmpty(ss))
                {
                    string text = ss;
                    ss = Utils.ApplyActionOnString(text, (s) =>
                    {
                        string text2 = s.Trim();
                        List<string> getRidOfSpecialCharacter = new List<string> { "!" };
                        return getRidOfSpecialCharacter.Aggregate(text2, (current, specialCharacter) => current.Replace(specialCharacter, keepFormat ? "!" : string.Empty));
                    });
                }

                return ss;
            });
        }

        /// <summary>
        /// Null or empty input gives an empty string; other input is trimmed before the bracket and
        /// delimiter edits.
        /// </summary>
        private static string UnformatInstruction(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return Utils.ApplyActionOnString(value, (s) =>
            {
                var line = s.Trim();

                // Removing the first "[" because the syntax is [xyz(...
                if (line.Contains("["))
                {
                    line = Utils.ReplaceFirstOccurrence(line, "[", string.Empty);
                }

                // Removing the last "]" because the syntax is ...)]
                if (line.Contains("]"))
                {
                    line = Utils.ReplaceLastOccurrence(line, "]", string.Empty);
                }

                // Delimiters become spaces rather than being deleted, so operands stay separate
                // words; for example 'ABS(Y)' turns into 'ABS Y '.
                var listDelimiters = new List<string> { "(", ")", "!" };
                foreach (var delimiter in listDelimiters)
                {
                    line = line.Replace(delimiter, " ");
                }

                return line;
            });
        }

        /// <summary>
        /// True only for a non-empty instruction that begins with 'SR', '-*-', '=*=' or '%L'.
        /// StartsWith here is culture-sensitive and case-sensitive, so 'sr' does not count. Null
        /// and empty give false.
        /// </summary>
        public static bool NeedToValidateLabel(string instruction)
        {
            return !string.IsNullOrEmpty(instruction) &&
                   (instruction.StartsWith("SR") || instruction.StartsWith("-*-") ||
                   instruction.StartsWith("=*=") || instruction.StartsWith("%L"));
        }
    }
}
