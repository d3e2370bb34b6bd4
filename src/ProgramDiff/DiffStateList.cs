namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    /// <summary>
    /// Diff State List for DiffEngine
    /// </summary>
    internal class DiffStateList
    {
        /// <summary>
        /// DiffState Object Array,Source=Destination Count
        /// </summary>
        private readonly DiffState[] _array;

        /// <summary>
        /// Diff State List for DiffEngine Public Constructor
        /// </summary>
        /// <param name="destCount">Number Of Destination</param>
        public DiffStateList(int destCount)
        {
            // Entries start null and are created on first access in GetByIndex.
            _array = new DiffState[destCount];
        }

        /// <summary>
        ///Get DiffState Object By Index
        /// </summary>
        public DiffState GetByIndex(int index)
        {
            // Creating states only when first used keeps unvisited slots as null.
            var state = _array[index];

            if (state == null)
            {
                state = new DiffState();
                _array[index] = state;
            }
            return state;
        }
    }
}
