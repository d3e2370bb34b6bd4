namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    /// <summary>
    /// Longest run found so far that starts at one destination index: where it starts in the
    /// source list and how long it is, or that no run starts there.
    /// </summary>
    internal class DiffState
    {
        /// <summary>
        /// Gets the source index where the run starts.
        /// </summary>
        public int StartIndex { get; private set; }

        /// <summary>
        /// Gets the run length.
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// Gets whether a run was found, none was found, or nothing was searched yet.
        /// </summary>
        public DiffStatus Status { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiffState"/> class, not searched yet.
        /// </summary>
        public DiffState()
        {
            Status = DiffStatus.Unknown;
        }

        /// <summary>
        /// Records a run of <paramref name="length"/> items starting at source <paramref name="startIndex"/>.
        /// </summary>
        public void SetMatch(int startIndex, int length)
        {
            StartIndex = startIndex;
            Length = length;
            Status = length > 0 ? DiffStatus.Matched : DiffStatus.NoMatch;
        }

        /// <summary>
        /// Tells whether the recorded search still holds inside the source range
        /// [<paramref name="sourceStart"/>, <paramref name="sourceEnd"/>] for a run no longer than
        /// <paramref name="maxLength"/>: a run found in a wider range that fits the narrower one is
        /// still the longest there, and no run in a wider range means none in a narrower one.
        /// </summary>
        public bool IsValidFor(int sourceStart, int sourceEnd, int maxLength)
        {
            switch (Status)
            {
                case DiffStatus.NoMatch:
                    return true;
                case DiffStatus.Matched:
                    return StartIndex >= sourceStart && StartIndex + Length - 1 <= sourceEnd && Length <= maxLength;
                default:
                    return false;
            }
        }
    }
}
