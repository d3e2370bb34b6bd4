/*
 * Ordering test: Evaluate returns true when Top's index in the list comes before Bottom's.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    using System;
    using System.Collections.Generic;

    public class Predicate
    {
        public int Top;
        public int Bottom;

        public Predicate(int top, int bottom)
        {
            Top = top;
            Bottom = bottom;
        }

        public bool Evaluate(List<int> values)
        {
            var indTop = values.IndexOf(Top);
            var indBottom = values.IndexOf(Bottom);

            // IndexOf gives -1 for a missing value, so a missing Top with Bottom present is true,
            // and a missing Bottom is false.
            return indTop < indBottom;
        }
    }
}
