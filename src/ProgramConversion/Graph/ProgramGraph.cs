/*
 * Holds the node list and the entry-point list of a program graph, which callers fill through the
 * list properties. Whole-graph comparison is handed to ProgramGraphEquivalence, and the static
 * helper compares two node collections using each node's own IsEquivalentTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph
{
    public class ProgramGraph
    {
        private readonly List<ProgramNode> _entryPoints;

        private readonly List<ProgramNode> _nodes;

        public IList<ProgramNode> EntryPoints
        {
            get { return _entryPoints; }
        }

        public IList<ProgramNode> Nodes
        {
            get { return _nodes; }
        }

        public ProgramGraph()
        {
            _entryPoints = new List<ProgramNode>();
            _nodes = new List<ProgramNode>();
        }

        // two-way, recursive equivalence
        public bool IsEquivalentTo(ProgramGraph graph, bool twoway = true, bool recursive = true)
        {
            // A fresh comparer is built per call, so its cached pair results never carry over
            // between comparisons.
            var equivalence = new ProgramGraphEquivalence(this, graph);

            return equivalence.AreEquivalent(twoway, recursive);
        }

        public static bool AreEquivalent(IEnumerable<ProgramNode> graph1Nodes, IEnumerable<ProgramNode> graph2Nodes)
        {
            if (graph1Nodes == null && graph2Nodes == null)
            {
                return true;
            }

            if (graph1Nodes == null || graph2Nodes == null)
            {
                return false;
            }

            // Count() walks each sequence, so lazy inputs are enumerated more than once in this
            // method.
            if (graph1Nodes.Count() != graph2Nodes.Count())
            {
                return false;
            }

            // With equal counts, every node must find a locally equivalent node on the other side
            // and vice versa; for example, [A, B] against [B', A'] passes.
            return graph1Nodes.All(node => graph2Nodes.Any(n => node.IsEquivalentTo(n)))
                   && graph2Nodes.All(node => graph1Nodes.Any(n => node.IsEquivalentTo(n)));
        }
    }
}
