/*
 * Turns a grid of ladder diagram entities, each placed by row and column, into a program graph.
 * BuildGraph registers every entity that IsNode accepts. It then traces wires from each node cell
 * by cell through FindConnectedNodes and GetEntityAtPosition until another node is entered from
 * its left, recording a link and, for function blocks, the named input or output involved. Header
 * nodes left without inputs are then stripped before entry points are set. The node list and graph
 * builder are reset on each BuildGraph call, while the node factory persists across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph.Node;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph
{
    public class LadderGraphBuilder
    {
        private readonly ILogger _logger = LoggerManager.Get("LadderGraphBuilder");
        /// <summary>
        /// Private copy of the entities passed in, so later changes to the caller's sequence do not
        /// change the grid searched here.
        /// </summary>
        private readonly List<LadderEntity> _entities;
        private readonly ProgramNodeFactory _nodeFactory;
        /// <summary>
        /// Entities accepted as nodes, in input order; filled by CreateNodes and cleared at the
        /// start of each build.
        /// </summary>
        private readonly IList<LadderEntity> _nodes;
        /// <summary>
        /// Replaced on each BuildGraph call, so it stays null until the first build.
        /// </summary>
        private ProgramGraphBuilder _builder;

        public LadderGraphBuilder(IEnumerable<LadderEntity> entities)
        {
            _entities = new List<LadderEntity>(entities);
            _nodeFactory = new ProgramNodeFactory();
            _nodes = new List<LadderEntity>();
        }

        /// <summary>
        /// Builds the graph for the LD program
        /// </summary>
        /// <returns><see cref="ProgramGraph"/></returns>
        public ProgramGraph BuildGraph()
        {
            // Clearing first lets BuildGraph run more than once without nodes from an earlier
            // build being traced again.
            _nodes.Clear();
            // The steps below depend on their order: relations are traced only from entities
            // collected by CreateNodes, header removal checks the inputs and outputs those
            // relations produce, and entry points are set once the node set is final.
            _builder = new ProgramGraphBuilder(_nodeFactory);

            // With no entities, the result is the fresh builder's graph with nothing added.
            if (!_entities.Any())
            {
                // Empty LD program
                return _builder.ToGraph();
            }

            // Create nodes
            CreateNodes();

            // Create links between nodes
            CreateRelationsBetweenNodes();

            //Remove Header short node if exist
            RemoveHeaderShortNodeIfExist();

            // Define entry points
            _builder.SetEntryPoints();

            // Generated graph
            return _builder.ToGraph();
        }

        #region Relations methods

        /// <summary>
        /// Creates relations between nodes
        /// </summary>
        private void CreateRelationsBetweenNodes()
        {
            // Browse all nodes
            foreach (LadderEntity currentNodeEntity in _nodes)
            {
                // Function blocks are traced from their output side, one output per row; every
                // other node is traced from its own cell further down.
                var node = _nodeFactory.GetProgramNode(currentNodeEntity) as FunctionBlockNode;

                if (node != null)
                {
                    // Function block

                    // Find outputs of the current function block
                    int outputIndex = 0;
                    foreach (string outputName in node.OutputNames)
                    {
                        // Output k sits on row Row + k, in the column just right of the block.
                        // Example: a block at row 3, column 2 with width 3 searches its second
                        // output from row 4, column 5, arriving from the left.
                        IList<ConnectedEntity> outputConnectedNodes = FindConnectedNodes(
                            currentNodeEntity.Row + outputIndex,
                            currentNodeEntity.Column + GetEntityWidth(currentNodeEntity),
                            Connections.LEFT,
                            false);
                        foreach (ConnectedEntity outputConnectedNode in outputConnectedNodes)
                        {
                            // Function block
                            var outputNode = _nodeFactory.GetProgramNode(outputConnectedNode.Entity) as FunctionBlockNode;

                            if (outputNode != null)
                            {
                                // Find related input
                                int inputIndex = outputConnectedNode.PosY - outputConnectedNode.Entity.Row;

                                // Skip an input index out of bounds
                                if (inputIndex >= outputNode.InputNames.Count)
                                {
                                    // A wire reaching a row below the target's last input records
                                    // nothing: this continue skips both AddOutput and AddLink for
                                    // that target.
                                    continue;
                                }

                                string inputName = outputNode.GetInputName(inputIndex);
                                // Both sides of a block-to-block connection are recorded: the
                                // target's named input here and the source's named output below.
                                outputNode.AddInput(inputName, _nodeFactory.GetProgramNode(currentNodeEntity));
                            }

                            // Add output
                            node.AddOutput(outputName, _nodeFactory.GetProgramNode(outputConnectedNode.Entity));
                            // A non-block target reached from a block output gets only the named
                            // output and the link.
                            _builder.AddLink(currentNodeEntity, outputConnectedNode.Entity);
                        }

                        // outputIndex follows the order of OutputNames, which fixes the row each
                        // output is read from.
                        outputIndex++;
                    }
                    // Blocks skip the generic trace below, so their left side is never searched
                    // from here; their inputs are set when other nodes reach them.
                    continue;
                }

                // Find inputs of the current node
                IList<ConnectedEntity> inputConnectedNodes = FindConnectedNodes(
                    currentNodeEntity.Row, currentNodeEntity.Column, Connections.NONE, false);
                // The search starts on the node's own cell with NONE, which skips the first branch
                // of FindConnectedNodes (that branch needs LEFT), so the node is not reported as
                // reaching itself and tracing follows its chosen connections.
                foreach (ConnectedEntity inputConnectedNode in inputConnectedNodes)
                {
                    var inputNode = _nodeFactory.GetProgramNode(inputConnectedNode.Entity) as FunctionBlockNode;

                    if (inputNode != null)
                    {
                        // Function block

                        // Find related input
                        int inputIndex = inputConnectedNode.PosY - inputConnectedNode.Entity.Row;

                        // Skip an input index out of bounds
                        if (inputIndex >= inputNode.InputNames.Count)
                        {
                            continue;
                        }

                        // Same index rule as for block outputs: the entered row minus the block's
                        // top row.
                        string inputName = inputNode.GetInputName(inputIndex);

                        // Add input
                        inputNode.AddInput(inputName, _nodeFactory.GetProgramNode(currentNodeEntity));
                    }

                    // Each node reached by a wire gets a link from the current node, unless the
                    // wire reaches a row below a block's last input.
                    _builder.AddLink(currentNodeEntity, inputConnectedNode.Entity);
                }
            }
        }

        /// <summary>
        /// Creates the nodes
        /// </summary>
        private void CreateNodes()
        {
            // Browse all entities
            foreach (LadderEntity entity in _entities)
            {
                // Entities rejected by IsNode are kept only in _entities and are walked over as
                // wiring during tracing.
                if (IsNode(entity))
                {
                    _nodes.Add(entity);
                    _builder.AddNode(entity);
                }
            }
        }

        /// <summary>
        /// Removes the not connected EnEnd Node from the graph (a subsequent node must not be connected to the SHORT output)
        /// </summary>
        private void RemoveHeaderShortNodeIfExist()
        {
            // Headers are taken from all entities; EnEndHeader is also accepted by IsNode, so
            // these were already added as nodes.
            IEnumerable<LadderEntity> entitiesWhichAreHeader =
                _entities.Where(e => e.ElementType == ProgramElementTypes.EnEndHeader);

            foreach (LadderEntity entity in entitiesWhichAreHeader)
            {
                ProgramNode node = _nodeFactory.GetProgramNode(entity);
                // A header with any input stays in the graph.
                if (node.Inputs.Any())
                {
                    continue;
                }

                // Remove references to this node (it's an input of another FB)
                foreach (FunctionBlockNode fb in node.Outputs.Where(n => n is FunctionBlockNode))
                {
                    // Every input name is cleared rather than looked up, since the header may be
                    // attached to any of them; RemoveInput leaves inputs that do not hold it
                    // unchanged.
                    foreach (string input in fb.InputNames)
                    {
                        fb.RemoveInput(input, node);
                    }
                }

                _builder.RemoveNode(node);
            }
        }

        #endregion

        /// <summary>
        /// Depth-first walk over Outputs from node. The start node is left out of the result, and a
        /// node reached along several paths is added once per path because nothing marks visited
        /// nodes.
        /// </summary>
        private IList<ProgramNode> GetAllConnectedNodes(ProgramNode node)
        {
            var stackOfNodes = new Stack<ProgramNode>();
            var resultList = new List<ProgramNode>();

            stackOfNodes.Push(node);

            while (stackOfNodes.Any())
            {
                ProgramNode currentNode = stackOfNodes.Pop();
                if (currentNode != node)
                {
                    resultList.Add(currentNode);
                }

                foreach (ProgramNode outputNode in currentNode.Outputs)
                {
                    stackOfNodes.Push(outputNode);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Builds a header entity at column 0 on the given row with the given connections; its
        /// ElementName is the upper-cased name of EnEndHeader.
        /// </summary>
        private LadderEntity CreateShortEntity(int row, Connections chosenConnections)
        {
            return new LadderEntity
                       {
                           Row = row,
                           Column = 0,
                           ChosenConnection = chosenConnections,
                           ElementType = ProgramElementTypes.EnEndHeader,
                           ElementName = ProgramElementTypes.EnEndHeader.ToString().ToUpperInvariant()
                       };
        }

        #region Connected nodes

        /// <summary>
        /// Find the connected nodes of a given node
        /// </summary>
        /// <param name="entityRow">Current entity row position</param>
        /// <param name="entityColumn">Current entity column position</param>
        /// <param name="comeFrom">Direction of the node from which we found this node</param>
        /// <param name="stopOnCrossConnection">Flag that indicates if it is necessary to stop the search on cross connection</param>
        /// <returns></returns>
        private IList<ConnectedEntity> FindConnectedNodes(int entityRow, int entityColumn, Connections comeFrom, bool stopOnCrossConnection)
        {
            // The cell may fall anywhere inside a multi-cell entity; GetEntityAtPosition maps it
            // back to the entity covering it.
            LadderEntity entity = GetEntityAtPosition(entityRow, entityColumn);
            var result = new List<ConnectedEntity>();

            // An empty cell ends this branch of the trace.
            if (entity == null)
            {
                return result;
            }

            // A node entered from its left is where a wire arrives, so it ends the branch and is
            // reported with the cell it was entered at; nodes are never traced through.
            if (IsNode(entity) && comeFrom == Connections.LEFT)
            {
                // Add input
                result.Add(new ConnectedEntity { PosX = entityColumn, PosY = entityRow, Entity = entity });
            }
            else if ((entity.ChosenConnection & comeFrom) == comeFrom)
            {
                // The entity must have a connection on the side the wire came in from, or nothing
                // is reached. When stopOnCrossConnection is true, a cross connection also ends the
                // branch; every call in this class passes false.
                if (!stopOnCrossConnection || !IsCrossConnection(entity))
                {
                    int entityRightRow = entity.Row;
                    // Leaving always starts from the entity's last column: one cell to the right,
                    // or up or down from that same column.
                    int entityRightColumn = entity.Column + GetEntityWidth(entity) - 1;

                    // The node is connected to its right output
                    if ((entity.ChosenConnection & Connections.RIGHT) == Connections.RIGHT)
                    {
                        // Moving right, the next cell is entered from its left.
                        result.AddRange(FindConnectedNodes(entityRightRow, entityRightColumn + 1, Connections.LEFT, stopOnCrossConnection));
                    }

                    // Else branch node is connected to the top output
                    if (comeFrom != Connections.TOP && (entity.ChosenConnection & Connections.TOP) == Connections.TOP)
                    {
                        // Going up, the cell above is entered from its bottom; the top side is not
                        // taken when the wire arrived from the top, so a vertical run is not
                        // walked back.
                        result.AddRange(FindConnectedNodes(entityRightRow - 1, entityRightColumn, Connections.BOTTOM, stopOnCrossConnection));
                    }

                    // Else branch node is connected to the bottom output
                    if (comeFrom != Connections.BOTTOM && (entity.ChosenConnection & Connections.BOTTOM) == Connections.BOTTOM)
                    {
                        // Going down mirrors going up: the cell below is entered from its top, and
                        // the bottom side is not taken when the wire arrived from below.
                        result.AddRange(FindConnectedNodes(entityRightRow + 1, entityRightColumn, Connections.TOP, stopOnCrossConnection));
                    }
                }
            }

            // Results from all branches are concatenated, so a node reached along two paths
            // appears twice.
            return result;
        }

        #endregion

        #region Static methods

        private static int GetEntityWidth(LadderEntity entity)
        {
            return ProgramElementTypeHelper.GetWidth(entity.ElementType);
        }

        /// <summary>
        /// Height is asked of the whole entity, while width depends on the element type alone.
        /// </summary>
        private static int GetEntityHeight(LadderEntity entity)
        {
            return ProgramElementTypeHelper.GetHeight(entity);
        }

        private LadderEntity GetEntityAtPosition(int row, int column)
        {
            // Returns the entity whose rectangle (rows Row to Row+height-1, columns Column to
            // Column+width-1) covers the cell, or null. SingleOrDefault throws
            // InvalidOperationException if two entities cover that cell. Example: an entity at row
            // 2, column 4 with width 3 and height 1 covers columns 4 to 6 of row 2.
            return _entities.SingleOrDefault(item => (row - item.Row >= 0) && (row - item.Row < GetEntityHeight(item))
                                                && ((column - item.Column >= 0) && (column - item.Column < GetEntityWidth(item))));
        }

        /// <summary>
        /// Decided by the element type alone, through ProgramElementTypeHelper.IsAction.
        /// </summary>
        public static bool IsOutput(LadderEntity entity)
        {
            return ProgramElementTypeHelper.IsAction(entity.ElementType);
        }

        /// <summary>
        /// Determines whether the entity is a cross connection
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static bool IsCrossConnection(LadderEntity entity)
        {
            // Without any connection, an entity cannot be a crossing.
            if (entity.ChosenConnection == Connections.NONE)
            {
                return false;
            }

            // A crossing needs a full horizontal pass plus one vertical side, or a full vertical
            // pass plus one horizontal side. Example: LEFT|RIGHT|BOTTOM gives true, while
            // LEFT|BOTTOM gives false.
            bool hasInputsFromLeftAndRight = (entity.ChosenConnection & Connections.LEFT) == Connections.LEFT
                && (entity.ChosenConnection & Connections.RIGHT) == Connections.RIGHT
                && ((entity.ChosenConnection & Connections.TOP) == Connections.TOP ||
                    (entity.ChosenConnection & Connections.BOTTOM) == Connections.BOTTOM);

            bool hasInputsFromTopAndBottom = (entity.ChosenConnection & Connections.TOP) == Connections.TOP
                && (entity.ChosenConnection & Connections.BOTTOM) == Connections.BOTTOM
                && ((entity.ChosenConnection & Connections.LEFT) == Connections.LEFT ||
                    (entity.ChosenConnection & Connections.RIGHT) == Connections.RIGHT);

            return hasInputsFromLeftAndRight || hasInputsFromTopAndBottom;
        }


        /// <summary>
        /// Determines whether the entity is a node in the LD graph
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static bool IsNode(LadderEntity entity)
        {
            // Function blocks are checked first, so any type the helper treats as a block counts
            // as a node even if it is absent from the list below.
            if (IsFunctionBlock(entity))
            {
                return true;
            }

            switch (entity.ElementType)
            {
                case ProgramElementTypes.CONTACT:
                case ProgramElementTypes.CONTACT_R_TRIG:
                case ProgramElementTypes.CONTACT_F_TRIG:
                case ProgramElementTypes.CONTACT_NEGATED:
                case ProgramElementTypes.COIL:
                case ProgramElementTypes.COIL_NEGATED:
                case ProgramElementTypes.COIL_R_TRIG:
                case ProgramElementTypes.COIL_F_TRIG:
                case ProgramElementTypes.COIL_S:
                case ProgramElementTypes.COIL_R:

                case ProgramElementTypes.COMPARISON:
                case ProgramElementTypes.OPERATION:
                case ProgramElementTypes.EnEndHeader:
                case ProgramElementTypes.ET_VAR_OUT:
                case ProgramElementTypes.ET_CONV:

                case ProgramElementTypes.ADD:
                case ProgramElementTypes.SUB:
                case ProgramElementTypes.MUL:
                case ProgramElementTypes.DIV:
                case ProgramElementTypes.MOVE:
                case ProgramElementTypes.SQRT:
                case ProgramElementTypes.LOG:
                case ProgramElementTypes.LN:
                case ProgramElementTypes.EXP:
                case ProgramElementTypes.SIN:
                case ProgramElementTypes.COS:
                case ProgramElementTypes.TAN:
                case ProgramElementTypes.ASIN:
                case ProgramElementTypes.ACOS:
                case ProgramElementTypes.ATAN:
                case ProgramElementTypes.LEFT:
                case ProgramElementTypes.RIGHT:
                case ProgramElementTypes.MID:
                case ProgramElementTypes.CONCAT:
                case ProgramElementTypes.INSERT:
                case ProgramElementTypes.DELETE:
                case ProgramElementTypes.REPLACE:
                case ProgramElementTypes.Source_JUMP:
                case ProgramElementTypes.Receiver_LABEL:
                case ProgramElementTypes.LD_RETURN:
                    return true;
                default:
                    // Any other type is not a node and can only be passed through as part of a
                    // wire.
                    return false;
            }
        }


        public static bool IsFunctionBlock(LadderEntity entity)
        {
            return ProgramElementTypeHelper.IsFunctionBlock(entity.ElementType);
        }

        #endregion

        /// <summary>
        /// Records where a trace ended. Entity is the node reached, and PosX/PosY are the column
        /// and row of the cell it was entered at, which can differ from Entity.Column/Row for
        /// multi-row blocks.
        /// </summary>
        private class ConnectedEntity
        {
            public LadderEntity Entity;

            public int PosX { get; set; }

            public int PosY { get; set; }
        }
    }
}
