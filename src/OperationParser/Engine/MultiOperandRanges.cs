/*
 * Holds the online permission flags for multi-operand use, as they were read from an upload.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine
{
    public class MultiOperandRanges
    {
        public bool MultiFbAllowedOnline { get; internal set; }
        public bool MultiOperandInMastAndFreePouRangeAllowedOnline { get; internal set; }
        public bool MultiOperandInFastPouRangeAllowedOnline { get; internal set; }
        public bool MultiOperandInUdfPouRangeAllowedOnline { get; internal set; }
        public bool MultiOperandInUdfbPouRangeAllowedOnline { get; internal set; }

        /// <summary>
        /// Needs at least five values, with index 0 the narrowest range. Each broader flag is true
        /// if its own value or any narrower flag is true. For example,
        /// {false,true,false,false,false} leaves the UDFB flag false and sets every other flag
        /// true.
        /// </summary>
        public void EvaluateRangesFromUpload(bool[] values)
        {
            MultiOperandInUdfbPouRangeAllowedOnline = values[0];
            MultiOperandInUdfPouRangeAllowedOnline = values[1] || MultiOperandInUdfbPouRangeAllowedOnline;
            MultiOperandInFastPouRangeAllowedOnline = values[2] || MultiOperandInUdfPouRangeAllowedOnline;
            MultiOperandInMastAndFreePouRangeAllowedOnline = values[3] || MultiOperandInFastPouRangeAllowedOnline;
            MultiFbAllowedOnline = values[4] || MultiOperandInMastAndFreePouRangeAllowedOnline;
        }
    }
}
