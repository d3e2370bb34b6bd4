/*
 * Builds a ProgramGraph from ladder entities. Nodes come from a shared ProgramNodeFactory, so
 * AddLink can find a node only for an entity already passed to AddNode or otherwise created by
 * that factory. The expected order is to add nodes, add links, then call SetEntryPoints, because
 * entry points are worked out from the input links. ToGraph returns the same live graph that later
 * builder calls keep changing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph
{
    public class ProgramGraphBuilder
    {
        private readonly ProgramGraph _graph;

        private readonly ProgramNodeFactory _nodeFactory;

        public ProgramGraphBuilder(ProgramNodeFactory nodeFactory)
        {
            _nodeFactory = nodeFactory;
            _graph = new ProgramGraph();
        }

        public ProgramGraph ToGraph()
        {
            return _graph;
        }

        public void AddNode(LadderEntity entity)
        {
            // GetOrCreateNode lets this node be the same instance that AddLink later finds through
            // GetProgramNode.
            _graph.Nodes.Add(_nodeFactory.GetOrCreateNode(entity));
        }

        public void RemoveNode(ProgramNode node)
        {
            if (!_graph.Nodes.Contains(node))
            {
                return;
            }

            // The lists are copied with ToList because RemoveLink removes items from them, and
            // changing a List while a foreach walks it throws.
            foreach (var outputNode in node.Outputs.ToList())
            {
                RemoveLink(node, outputNode);
            }

            foreach (var inputNode in node.Inputs.ToList())
            {
                RemoveLink(inputNode, node);
            }

            _graph.Nodes.Remove(node);
        }

        public void SetEntryPoints()
        {
            _graph.EntryPoints.Clear();

            // Any node with no input links becomes an entry point, so this must run after all
            // links are added.
            foreach (var node in _graph.Nodes.Where(n => !n.Inputs.Any()))
            {
                _graph.EntryPoints.Add(node);
            }
        }

        public void RemoveLink(ProgramNode fromNode, ProgramNode toNode)
        {
            fromNode.Outputs.Remove(toNode);
            toNode.Inputs.Remove(fromNode);
        }

        public void AddLink(LadderEntity fromEntity, LadderEntity toEntity)
        {
            // GetProgramNode returns null for an entity the factory has not made a node for, and
            // that case throws.
            var fromNode = _nodeFactory.GetProgramNode(fromEntity);

            if (fromNode == null)
            {
                throw new InvalidOperationException("Node has not been created before");
            }

            var toNode = _nodeFactory.GetProgramNode(toEntity);

            if (toNode == null)
            {
                throw new InvalidOperationException("Node has not been created before");
            }

            // Outputs and Inputs are always updated together, and the Contains check stops the
            // same edge from being added twice.
            if (!fromNode.Outputs.Contains(toNode))
            {
                fromNode.Outputs.Add(toNode);
                toNode.Inputs.Add(fromNode);
            }
        }

        /// <summary>
        /// Here toNode is used as given; it is not checked against the factory or against the
        /// graph's Nodes list.
        /// </summary>
        public void AddLink(LadderEntity fromEntity, ProgramNode toNode)
        {
            var fromNode = _nodeFactory.GetProgramNode(fromEntity);

            if (fromNode == null)
            {
                throw new InvalidOperationException("Node has not been created before");
            }

            if (!fromNode.Outputs.Contains(toNode))
            {
                fromNode.Outputs.Add(toNode);
                toNode.Inputs.Add(fromNode);
            }
        }
    }
}
