/*
 * Decides whether two program graphs are equivalent by starting at their entry points and
 * following output links. Node pairs are compared first with the nodes' own IsEquivalentTo and
 * then through their outputs; function-block nodes are compared instead by their named inputs and
 * outputs. Results for each pair are stored in two caches, so a pair that comes up again on
 * another path is answered without comparing it again. One instance is meant for one comparison of
 * the two graphs given to its constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph
{
    public class ProgramGraphEquivalence
    {
        private readonly ProgramGraph _graph1;
        private readonly ProgramGraph _graph2;

        /// <summary>
        /// The pair caches are keyed by the first node of each compared pair only, which is why
        /// lookups test both key orders.
        /// </summary>
        private readonly IDictionary<ProgramNode, ISet<ProgramNode>> _equivalentNodes;
        private readonly IDictionary<ProgramNode, ISet<ProgramNode>> _nonEquivalentNodes;

        public ProgramGraphEquivalence(ProgramGraph graph1, ProgramGraph graph2)
        {
            _graph1 = graph1;
            _graph2 = graph2;

            _equivalentNodes = new Dictionary<ProgramNode, ISet<ProgramNode>>();
            _nonEquivalentNodes = new Dictionary<ProgramNode, ISet<ProgramNode>>();
        }

        public bool AreEquivalent(bool twoway, bool recursive)
        {
            if (_graph1 == null && _graph2 == null)
            {
                return true;
            }

            if (_graph1 == null || _graph2 == null)
            {
                // One null graph is not equivalent, matching the null handling in
                // ProgramGraph.AreEquivalent.
                return false;
            }

            // Ouput Nodes are those can either have outputs or not (e.g. connector, energize) : not use to decide.
            if (_graph1.EntryPoints.Count != _graph2.EntryPoints.Count)
            {
                return false;
            }

            // The twoway flag only matters when recursive is false; the recursive branch always
            // checks both directions.
            return AreEquivalent(_graph1.EntryPoints, _graph2.EntryPoints, twoway, recursive);
        }

        public bool AreNodesEquivalent(ProgramNode node1, ProgramNode node2)
        {
            // A cached result in either order is returned before any comparison work.
            if (_equivalentNodes.ContainsKey(node1) && _equivalentNodes[node1].Contains(node2))
            {
                return true;
            }

            if (_equivalentNodes.ContainsKey(node2) && _equivalentNodes[node2].Contains(node1))
            {
                return true;
            }

            if (_nonEquivalentNodes.ContainsKey(node1) && _nonEquivalentNodes[node1].Contains(node2))
            {
                return false;
            }

            if (_nonEquivalentNodes.ContainsKey(node2) && _nonEquivalentNodes[node2].Contains(node1))
            {
                return false;
            }

            // A pair that fails locally returns false without being cached; only pairs that reach
            // the deeper comparison are recorded.
            var areLocallyEquivalent = AreLocallyEquivalent(node1, node2);

            if (!areLocallyEquivalent)
            {
                return false;
            }

            bool equivalent;

            // Only when both nodes are function blocks are their named ports compared; otherwise
            // the comparison recurses into the plain Outputs lists.
            if (node1.Type.IsFunctionBlock() && node2.Type.IsFunctionBlock())
            {
                equivalent = AreFBNodesEquivalent(node1 as FunctionBlockNode, node2 as FunctionBlockNode);
            }
            else
            {
                // Called with default arguments, so outputs are compared recursively and in both
                // directions.
                equivalent = AreEquivalent(node1.Outputs, node2.Outputs);
            }

            if (equivalent)
            {
                AddEquivalenceNodes(node1, node2);
            }
            else
            {
                AddNonEquivalenceNodes(node1, node2);
            }

            return equivalent;
        }

        private bool AreEquivalent(IList<ProgramNode> nodes1, IList<ProgramNode> nodes2, bool twoways = true, bool recursive = true)
        {
            if (recursive)
            {
                // Each node on either side must have some equivalent partner on the other side;
                // partners are not paired off one to one, and the list lengths are not compared.
                return nodes1.All(node => nodes2.Any(n => AreNodesEquivalent(node, n)))
                       && nodes2.All(node => nodes1.Any(n => AreNodesEquivalent(node, n)));
            }
            
            // The non-recursive path checks only the nodes themselves, not what they link to; if
            // twoways is false, only nodes1 is required to find matches in nodes2.
            if (nodes1.All(node => nodes2.Any(n => AreLocallyEquivalent(node, n))))
            {
                return twoways ? nodes2.All(node => nodes1.Any(n => AreLocallyEquivalent(node, n))) : true;
            }
            return false;
        }

        private bool AreLocallyEquivalent(ProgramNode node1, ProgramNode node2)
        {
            return node1.IsEquivalentTo(node2);
        }

        private void AddEquivalenceNodes(ProgramNode node1, ProgramNode node2)
        {
            if (!_equivalentNodes.ContainsKey(node1))
            {
                _equivalentNodes.Add(node1, new HashSet<ProgramNode>());
            }

            if (_equivalentNodes.ContainsKey(node1))
            {
                _equivalentNodes[node1].Add(node2);
            }
        }

        private void AddNonEquivalenceNodes(ProgramNode node1, ProgramNode node2)
        {
            if (!_nonEquivalentNodes.ContainsKey(node1))
            {
                _nonEquivalentNodes.Add(node1, new HashSet<ProgramNode>());
            }

            if (_nonEquivalentNodes.ContainsKey(node1))
            {
                _nonEquivalentNodes[node1].Add(node2);
            }
        }

        /// <summary>
        /// Inputs are checked first, so a function block with mismatched inputs never starts the
        /// recursive walk of its outputs.
        /// </summary>
        private bool AreFBNodesEquivalent(FunctionBlockNode node1, FunctionBlockNode node2)
        {
            return AreInputsEquivalentTo(node1, node2) && AreOutputsEquivalentTo(node1, node2);
        }

        private bool AreOutputsEquivalentTo(FunctionBlockNode node1, FunctionBlockNode node2)
        {
            // Equal counts together with every key of node1 being found in node2 mean both blocks
            // have the same set of output names.
            if (node1.NamedOutputs.Count != node2.NamedOutputs.Count)
            {
                return false;
            }

            foreach (var name in node1.NamedOutputs.Keys)
            {
                if (!node2.NamedOutputs.ContainsKey(name))
                {
                    return false;
                }

                // Each named output list is compared recursively, so the walk goes on down every
                // output port.
                if (!AreEquivalent(node1.NamedOutputs[name], node2.NamedOutputs[name]))
                {
                    return false;
                }
            }

            return true;
        }

        private bool AreInputsEquivalentTo(FunctionBlockNode node1, FunctionBlockNode node2)
        {
            if (node1.NamedInputs.Count != node2.NamedInputs.Count)
            {
                return false;
            }

            foreach (var name in node1.NamedInputs.Keys)
            {
                if (!node2.NamedInputs.ContainsKey(name))
                {
                    return false;
                }

                // Input lists are compared only locally, in both directions, so the comparison
                // never walks back up the graph through a block's inputs.
                if (!AreEquivalent(node1.NamedInputs[name], node2.NamedInputs[name], true, false))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
