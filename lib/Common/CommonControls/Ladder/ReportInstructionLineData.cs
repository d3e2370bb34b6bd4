using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonControls.Ladder
{
    /// <summary>
    /// A printed instruction list line: its number, instruction and comment.
    /// </summary>
    public class ReportInstructionLineData
    {
        /// <summary>
        /// Creates the line numbered <paramref name="number"/> (written with <paramref name="format"/>) showing
        /// <paramref name="instructionLine"/>.
        /// </summary>
        public ReportInstructionLineData(int number, string format, InstructionLineEntity instructionLine)
        {
            Number = number.ToString(format, CultureInfo.InvariantCulture);
            Instruction = instructionLine.InstructionLine;
            Comment = instructionLine.Comment;
        }

        /// <summary>Gets the line's number.</summary>
        public string Number { get; private set; }

        /// <summary>Gets the instruction.</summary>
        public string Instruction { get; private set; }

        /// <summary>Gets the line's comment.</summary>
        public string Comment { get; private set; }
    }
}
