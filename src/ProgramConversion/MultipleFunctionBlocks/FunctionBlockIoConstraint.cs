/*
 * Records, for one decomposition number, the temporary addresses it reads and writes and the
 * decompositions it depends on (input constraints, parent numbers). It also records the
 * decompositions that depend on it (output constraints, child numbers) and a grid position. The
 * Add methods append only unseen values, so each list keeps first-insertion order without
 * duplicates. The internal Apply methods replace a constraint list wholesale. Both levels start at
 * -1, and the constraint counts as placed once both have been set.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    using System.Collections.Generic;
    using System.Linq;

    public class FunctionBlockIoConstraint
    {
        public int DecompositionNumber { get; private set; }

        public int HorizontalLevel { get; set; }
        public int VerticalLevel { get; set; }

        private readonly List<string> _inputTempAddressList;
        /// <summary>
        /// Returns the backing list itself, not a copy.
        /// </summary>
        public List<string> InputTempAddressList
        {
            get { return _inputTempAddressList; }
        }
        private readonly List<string> _outputTempAddressList;
        public List<string> OutputTempAddressList
        {
            get { return _outputTempAddressList; }
        }

        private readonly List<int> _inputConstraintsList;
        public List<int> InputConstraintsList
        {
            get { return _inputConstraintsList; }
        }
        private readonly List<int> _outputConstraintsList;
        public List<int> OutputConstraintsList
        {
            get { return _outputConstraintsList; }
        }

        /// <summary>
        /// True only when both levels differ from -1; setting just one of them leaves it false.
        /// </summary>
        public bool AlreadyManaged
        {
            get { return (HorizontalLevel != -1 && VerticalLevel != -1); }
        }

        public FunctionBlockIoConstraint(int decompositionNumber)
        {
            DecompositionNumber = decompositionNumber;

            _inputTempAddressList = new List<string>();
            _outputTempAddressList = new List<string>();
            _inputConstraintsList = new List<int>();
            _outputConstraintsList = new List<int>();

            // -1 marks a level that is not yet placed; see AlreadyManaged.
            HorizontalLevel = -1;
            VerticalLevel = -1;
        }

        /// <summary>
        /// Linear Contains check: adding the same address twice leaves one entry.
        /// </summary>
        public void AddInputTempMemory(string tempAddress)
        {
            if (!_inputTempAddressList.Contains(tempAddress))
            {
                _inputTempAddressList.Add(tempAddress);
            }
        }

        public void AddOutputTempMemory(string tempAddress)
        {
            if (!_outputTempAddressList.Contains(tempAddress))
            {
                _outputTempAddressList.Add(tempAddress);
            }
        }

        public void AddInputConstraint(int parentDecomposition)
        {
            if (!_inputConstraintsList.Contains(parentDecomposition))
            {
                _inputConstraintsList.Add(parentDecomposition);
            }
        }

        public void AddOutputConstraint(int childDecomposition)
        {
            if (!_outputConstraintsList.Contains(childDecomposition))
            {
                _outputConstraintsList.Add(childDecomposition);
            }
        }

        /// <summary>
        /// Clears the list first, so the previous contents are fully replaced and any duplicates in
        /// the argument are kept as given.
        /// </summary>
        internal void ApplyInputConstraints(IEnumerable<int> inputConstraints)
        {
            _inputConstraintsList.Clear();
            _inputConstraintsList.AddRange(inputConstraints);
        }

        internal void ApplyOutputConstraints(IEnumerable<int> outputConstraints)
        {
            _outputConstraintsList.Clear();
            _outputConstraintsList.AddRange(outputConstraints);
        }
    }
}
