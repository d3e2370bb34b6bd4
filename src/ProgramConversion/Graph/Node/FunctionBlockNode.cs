using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node
{
    /// <summary>
    /// Node which represent a function block
    /// </summary>
    public class FunctionBlockNode : ProgramNode
    {
        private readonly string _name;
        private readonly List<string> _inputNames;
        private readonly List<string> _outputNames;
        /// <summary>
        /// Each declared pin name gets its own list of connected nodes. A name listed twice in the
        /// constructor shares one list.
        /// </summary>
        private readonly Dictionary<string, IList<ProgramNode>> _namedInputs;
        private readonly Dictionary<string, IList<ProgramNode>> _namedOutputs;

        internal IDictionary<string, IList<ProgramNode>> NamedInputs
        {
            get { return _namedInputs; }
        }

        internal IDictionary<string, IList<ProgramNode>> NamedOutputs
        {
            get { return _namedOutputs; }
        }

        /// <summary>
        /// Gets function block's descriptor
        /// </summary>
        public string Descriptor { get; private set; }
        
        /// <summary>
        /// Gets function block's input names
        /// </summary>
        public IList<string> InputNames
        {
            get { return _inputNames; }
        }
        
        /// <summary>
        /// Gets function block's output names
        /// </summary>
        public IList<string> OutputNames
        {
            get { return _outputNames; }
        }
        
        /// <summary>
        /// Gets function block name
        /// </summary>
        public override string Name
        {
            get { return _name; }
        }

        public override bool IsEquivalentTo(ProgramNode anotherNode)
        {
            var node = anotherNode as FunctionBlockNode;
            if (node == null)
            {
                return false;
            }

            // Same descriptor
            bool isEquals = string.Equals(Descriptor, node.Descriptor, StringComparison.OrdinalIgnoreCase);

            // Same type
            isEquals = isEquals && Type == node.Type;

            return isEquals;
        }

        public FunctionBlockNode(string id, string descriptor, ProgramElementTypes type, IList<string> inputNames, IList<string> outputNames)
            : base(id)
        {
            _type = type;
            Descriptor = descriptor ?? string.Empty;
            // The name uses the descriptor argument as passed, before null becomes empty.
            _name = type + " : " + descriptor;
            // The name lists are copied, so pin order is fixed at construction. A pin's index is
            // its row offset on the grid.
            _inputNames = new List<string>(inputNames);
            _outputNames = new List<string>(outputNames);

            _namedInputs = new Dictionary<string, IList<ProgramNode>>();
            _namedOutputs = new Dictionary<string, IList<ProgramNode>>();

            foreach (string inputName in _inputNames)
            {
                _namedInputs[inputName] = new List<ProgramNode>();
            }

            foreach (string outputName in _outputNames)
            {
                _namedOutputs[outputName] = new List<ProgramNode>();
            }
        }

        /// <summary>
        /// Gets a function block's input name
        /// </summary>
        /// <param name="index">Name index</param>
        public string GetInputName(int index)
        {
            // A negative index throws here. An index past the end fails at the list access that
            // follows.
            if (index > _inputNames.Count || index < 0)
                throw new ArgumentOutOfRangeException("index");

            return _inputNames[index];
        }

        /// <summary>
        /// Gets a function block's output name
        /// </summary>
        /// <param name="index">Name index</param>
        public string GetOutputName(int index)
        {
            if (index > _outputNames.Count || index < 0)
                throw new ArgumentOutOfRangeException("index");
            
             return _outputNames[index];
        }

        /// <summary>
        /// Gets node connected to the specified input
        /// </summary>
        /// <param name="namedInput">Input name</param>
        public IList<ProgramNode> GetInputs(string namedInput)
        {
            // An unknown name returns null rather than throwing, unlike AddInput and RemoveInput.
            if (!_namedInputs.ContainsKey(namedInput))
            {
                return null;
            }

            return _namedInputs[namedInput];
        }

        /// <summary>
        /// Gets node connected to the specified output
        /// </summary>
        /// <param name="namedOutput">Output name</param>
        public IList<ProgramNode> GetOutputs(string namedOutput)
        {
            if (!_namedOutputs.ContainsKey(namedOutput))
            {
                return null;
            }

            return _namedOutputs[namedOutput];
        }

        /// <summary>
        /// Connects a given node to the specified input
        /// </summary>
        /// <param name="namedInput">Input name</param>
        /// <param name="node">Node to be connected</param>
        public void AddInput(string namedInput, ProgramNode node)
        {
            if (!_inputNames.Contains(namedInput))
                throw new ArgumentException("namedInput");

            // The same node can be added more than once to the same pin. Nothing prevents
            // duplicates.
            _namedInputs[namedInput].Add(node);
        }
        
        /// <summary>
        /// Disconnects a given node to the specified input
        /// </summary>
        /// <param name="namedInput">Input name</param>
        /// <param name="node">Node to be disconnected</param>
        public void RemoveInput(string namedInput, ProgramNode node)
        {
            if (!_inputNames.Contains(namedInput))
                throw new ArgumentException("namedInput");

            // Only the first occurrence is removed. Removing a node that is not there does
            // nothing.
            _namedInputs[namedInput].Remove(node);
        }

        /// <summary>
        /// Connects a given node to the specified output
        /// </summary>
        /// <param name="namedOutput">Output name</param>
        /// <param name="node">Node to be connected</param>
        public void AddOutput(string namedOutput, ProgramNode node)
        {
            if (!_outputNames.Contains(namedOutput))
                throw new ArgumentException("namedOutput");

            // The same node can be added more than once to the same output.
            _namedOutputs[namedOutput].Add(node);
        }

        /// <summary>
        /// Disconnects a given node to the specified output
        /// </summary>
        /// <param name="namedOutput">Output name</param>
        /// <param name="node">Node to be disconnected</param>
        public void RemoveOutput(string namedOutput, ProgramNode node)
        {
            if (!_outputNames.Contains(namedOutput))
                throw new ArgumentException("namedOutput");

            _namedOutputs[namedOutput].Remove(node);
        }

        /// <summary>
        /// Gets names of function block's input connected to the specified node
        /// </summary>
        /// <param name="node">Node to resolve connexions</param>
        public IList<string> GetInputNames(ProgramNode node)
        {
            var results = new List<string>();
            // The results follow the dictionary's enumeration order, not the declared pin order.
            foreach (KeyValuePair<string, IList<ProgramNode>> keyValuePair in _namedInputs)
            {
                if (keyValuePair.Value.Contains(node))
                {
                    results.Add(keyValuePair.Key);
                }
            }
            return results;
        }

        /// <summary>
        /// Gets names of function block's output connected to the specified node
        /// </summary>
        /// <param name="node">Node to resolve connexions</param>
        public IList<string> GetOutputNames(ProgramNode node)
        {
            var results = new List<string>();
            foreach (KeyValuePair<string, IList<ProgramNode>> keyValuePair in _namedOutputs)
            {
                if (keyValuePair.Value.Contains(node))
                {
                    results.Add(keyValuePair.Key);
                }
            }
            return results;
        }
    }
}
