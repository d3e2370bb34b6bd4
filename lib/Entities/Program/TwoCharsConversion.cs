using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// An instruction in which two-character operators were replaced by keys, with the map from
    /// each key back to the text it replaced.
    /// </summary>
    /// <typeparam name="T">The converted instruction (a text or a list of texts).</typeparam>
    public class TwoCharsConversion<T>
    {
        /// <summary>A conversion result.</summary>
        public TwoCharsConversion(Dictionary<string, string> convertedExpression, T instruction)
        {
            ConvertedExpression = convertedExpression;
            Instruction = instruction;
        }

        /// <summary>Map from each key to the text it replaced.</summary>
        public Dictionary<string, string> ConvertedExpression { get; private set; }

        /// <summary>The converted instruction.</summary>
        public T Instruction { get; private set; }
    }
}
