/*
 * Splits out words from a string for instruction validation: each word starts at a
 * case-insensitive occurrence of a given token and runs to the next separator or the end of the
 * string. Words come back grouped by token, in the order the tokens are given, then by position,
 * and the same text may appear more than once.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation
{


    /// <summary>
    /// Specifies the validator methods for specific instructions.
    /// </summary>
    public static partial class InstructionValidator
    {
        #region Utilities method
        private static IEnumerable<string> UtilParseString(string value, IEnumerable<string> parse, string splitstring, IEnumerable<string> excluded)
        {
            List<string> words = new List<string>();
            // If any excluded substring appears in the value (case-sensitive), nothing is parsed
            // and an empty list is returned.
            if (excluded == null || !excluded.Any(value.Contains)) // NOSONAR
            {
                int lastindex;
                foreach (string i in parse)
                {
                    // Each pass resumes searching where the previous word ended, so words found
                    // for one token never overlap.
                    for (int state = 0; state >= 0; state = lastindex)
                    {
                        state = value.IndexOf(i, state, StringComparison.OrdinalIgnoreCase);
                        if (state < 0)
                        {
                            break;
                        }
                        // The separator search starts after the token itself, so the token cannot
                        // end its own word. For value "A1,B2,A3", token "a" and separator ",",
                        // this gives "A1" and then "A3".
                        lastindex = value.IndexOf(splitstring, state + i.Length, StringComparison.Ordinal);
                        lastindex = lastindex < 0 ? value.Length : lastindex;
                        string res = value.Substring(state, lastindex - state);
                        words.Add(res);
                    }
                }
            }
            return words;
        }
        #endregion
    }
}
