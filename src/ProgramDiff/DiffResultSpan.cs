namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    /// <summary>
    /// One step of an edit script: <see cref="Length"/> items from <see cref="SourceIndex"/> in the
    /// source list and/or from <see cref="DestIndex"/> in the destination list, kept, replaced,
    /// deleted or added as <see cref="Status"/> says. An index that the step does not use is -1.
    /// </summary>
    public class DiffResultSpan
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiffResultSpan"/> class.
        /// </summary>
        public DiffResultSpan(DiffResultSpanStatus status, int sourceIndex, int destIndex, int length)
        {
            Status = status;
            SourceIndex = sourceIndex;
            DestIndex = destIndex;
            Length = length;
        }

        /// <summary>
        /// Gets the kind of step.
        /// </summary>
        public DiffResultSpanStatus Status { get; private set; }

        /// <summary>
        /// Gets the first source index of the step, -1 for an addition.
        /// </summary>
        public int SourceIndex { get; private set; }

        /// <summary>
        /// Gets the first destination index of the step, -1 for a deletion.
        /// </summary>
        public int DestIndex { get; private set; }

        /// <summary>
        /// Gets the number of items of the step.
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// Returns a readable form of the step.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} (Source:{1}, Dest:{2}, Length:{3})", Status, SourceIndex, DestIndex, Length);
        }
    }
}
