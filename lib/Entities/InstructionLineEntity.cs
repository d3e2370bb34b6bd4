using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// One IL line of a rung, with the instructions the parser decomposed it into (multi-operand
    /// instructions, loops and conditions, initialisation of indexed function block instances).
    /// </summary>
    [Serializable]
    public class InstructionLineEntity : EntityId
    {
        private string _instructionLine;
        private string _comment;
        private List<string> _multiOperandDecomposition;
        private List<string> _loopOrCondDecomposition;
        private List<string> _initUdfbInstancesDecomposition;

        /// <summary>
        /// Creates an empty line.
        /// </summary>
        public InstructionLineEntity()
        {
            _instructionLine = string.Empty;
        }

        /// <summary>
        /// Text of the line.
        /// </summary>
        public string InstructionLine
        {
            get { return _instructionLine; }
            set { SetProperty(ref _instructionLine, value, "InstructionLine"); }
        }

        /// <summary>
        /// Comment of the line.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, "Comment"); }
        }

        #region Decompositions

        /// <summary>
        /// True when the line holds a multi-operand instruction decomposed into several.
        /// </summary>
        [XmlIgnore]
        public bool HasMultiOperandDecompositionInstructions
        {
            get { return _multiOperandDecomposition != null && _multiOperandDecomposition.Count > 0; }
        }

        /// <summary>
        /// Instructions of the multi-operand decomposition.
        /// </summary>
        [XmlIgnore]
        public List<string> GetMultiOperandDecompositionInstructions
        {
            get { return _multiOperandDecomposition ?? new List<string>(); }
        }

        /// <summary>
        /// True when the line holds a loop or condition decomposed into instructions.
        /// </summary>
        [XmlIgnore]
        public bool HasLoopOrConditionDecompositionInstructions
        {
            get { return _loopOrCondDecomposition != null && _loopOrCondDecomposition.Count > 0; }
        }

        /// <summary>
        /// Instructions of the loop or condition decomposition.
        /// </summary>
        [XmlIgnore]
        public List<string> GetLoopOrCondDecompositionInstructions
        {
            get { return _loopOrCondDecomposition ?? new List<string>(); }
        }

        /// <summary>
        /// True when the line initialises indexed user function block instances.
        /// </summary>
        [XmlIgnore]
        public bool HasInitUdfbInstancesDecompositionInstructions
        {
            get { return _initUdfbInstancesDecomposition != null && _initUdfbInstancesDecomposition.Count > 0; }
        }

        /// <summary>
        /// Instructions of the instance initialisation.
        /// </summary>
        [XmlIgnore]
        public List<string> GetInitUdfbInstancesDecompositionInstructions
        {
            get { return _initUdfbInstancesDecomposition ?? new List<string>(); }
        }

        /// <summary>
        /// Stores the multi-operand decomposition of the line (replaces the previous one).
        /// </summary>
        public void AddMultiOperandDecompositionInstructions(IEnumerable<string> instructions)
        {
            _multiOperandDecomposition = instructions == null ? null : instructions.ToList();
        }

        /// <summary>
        /// Forgets the multi-operand decomposition.
        /// </summary>
        public void RemoveMultiOperandDecomposition()
        {
            _multiOperandDecomposition = null;
        }

        /// <summary>
        /// Stores the loop or condition decomposition of the line (replaces the previous one).
        /// </summary>
        public void AddLoopOrCondDecompositionInstructions(IEnumerable<string> instructions)
        {
            _loopOrCondDecomposition = instructions == null ? null : instructions.ToList();
        }

        /// <summary>
        /// Forgets the loop or condition decomposition.
        /// </summary>
        public void RemoveLoopOrCondDecomposition()
        {
            _loopOrCondDecomposition = null;
        }

        /// <summary>
        /// Stores the instance initialisation of the line (replaces the previous one).
        /// </summary>
        public void AddInitUdfbInstancesDecompositionInstructions(IEnumerable<string> instructions)
        {
            _initUdfbInstancesDecomposition = instructions == null ? null : instructions.ToList();
        }

        /// <summary>
        /// Forgets the instance initialisation.
        /// </summary>
        public void RemoveInitUdfbInstancesDecomposition()
        {
            _initUdfbInstancesDecomposition = null;
        }

        #endregion

        /// <summary>
        /// Copies the line with a new identity.
        /// </summary>
        public InstructionLineEntity Clone()
        {
            var clone = new InstructionLineEntity { InstructionLine = InstructionLine, Comment = Comment };
            if (_multiOperandDecomposition != null) clone._multiOperandDecomposition = new List<string>(_multiOperandDecomposition);
            if (_loopOrCondDecomposition != null) clone._loopOrCondDecomposition = new List<string>(_loopOrCondDecomposition);
            if (_initUdfbInstancesDecomposition != null) clone._initUdfbInstancesDecomposition = new List<string>(_initUdfbInstancesDecomposition);
            return clone;
        }
    }
}
