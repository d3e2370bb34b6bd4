using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// The label relation of a FOR loop, with the parts of its expression.
    /// </summary>
    [Serializable]
    public class ForLabelRelation : LoopCondLabelRelation
    {
        /// <summary>For the serializer.</summary>
        public ForLabelRelation()
        {
            Type = ProgramElementTypes.forLblelment;
        }

        /// <summary>The relation of FOR loop <paramref name="index"/> with the parts of its expression.</summary>
        public ForLabelRelation(int index, string loopCounter, string startValue, string sign, string endValue, string incrementationStep)
            : base(ProgramElementTypes.forLblelment, index)
        {
            LoopCounter = loopCounter;
            StartValue = startValue;
            Sign = sign;
            EndValue = endValue;
            IncrementationStep = incrementationStep;
        }

        /// <summary>Object counting the iterations.</summary>
        public string LoopCounter { get; set; }

        /// <summary>First value of the counter.</summary>
        public string StartValue { get; set; }

        /// <summary>Comparison ending the loop.</summary>
        public string Sign { get; set; }

        /// <summary>Last value of the counter.</summary>
        public string EndValue { get; set; }

        /// <summary>Step added to the counter at each iteration.</summary>
        public string IncrementationStep { get; set; }
    }
}
