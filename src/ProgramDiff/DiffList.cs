namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Diff List, type IList
    /// </summary>
    public class DiffList : IDiffList
    {
        /// <summary>
        /// String Lines array
        /// </summary>
        private readonly List<TextLine> _lines;

        /// <summary>
        /// DiffList Public Constructor, Accept String type param
        /// </summary>
        /// <param name="lines">String Lines</param>
        public DiffList(IEnumerable<string> lines)
        {
            this._lines = new List<TextLine>();
            string newString;
            foreach (var line in lines)
            {
                newString = line;
                // Null or empty lines are kept as they are; a null line then fails in TextLine,
                // which calls Replace on it.
                if (!string.IsNullOrEmpty(line))
                {
                    // Remove spaces in text
                    var stringSep = line.Split(new[] { '\"' });
                    // Exactly two quotes mean one quoted literal: spaces are removed only outside
                    // it, e.g. LD "a b" c becomes LD"a b"c.
                    if (stringSep.Length == 3)
                    {
                        var part1 = stringSep[0].Replace(" ", string.Empty);
                        var part2 = stringSep[2].Replace(" ", string.Empty);
                        newString = (part1 + "\"" + stringSep[1] + "\"" + part2).Trim();
                    }
                    else 
                    {
                        // With no quotes or more than one pair, every space is removed, including
                        // those inside quotes.
                        newString = line.Trim().Replace(" ", string.Empty);
                    }
                }

                this._lines.Add(new TextLine(newString));
            }
        }

        /// <summary>
        /// Return the IList Count
        /// </summary>
        public int Count()
        {
            return this._lines.Count;
        }

        /// <summary>
        /// Return the IList's input index value
        /// </summary>
        public IComparable GetByIndex(int index)
        {
            return this._lines[index];
        }
    }
}
