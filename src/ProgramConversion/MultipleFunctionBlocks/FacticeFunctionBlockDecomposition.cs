/*
 * Stands in for a function block with a row of connectors that bridge the columns the block
 * occupied, so the block's input and output branches stay joined. ReplaceFacticeFunctionBlock
 * fills the private connector list, and later calls to MoveTo and the row and column removal
 * methods keep those connectors in step with the branch elements from the base class.
 * AllLadderViewModel gathers connectors and branch elements into one sequence.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decompositions;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    public class FacticeFunctionBlockDecomposition : FunctionBlockDecomposition
    {
        private readonly List<LadderConnectorViewModel> _internalConnectors;


        /// <summary>
        /// The connector list starts empty and is only filled by ReplaceFacticeFunctionBlock, so
        /// before that call AllLadderViewModel yields branch elements alone.
        /// </summary>
        public FacticeFunctionBlockDecomposition(LadderConversionResult conversionResult, MultiFbInternalObjects multiFbInternalObjects, int decompositionNumber) 
            : base(conversionResult, multiFbInternalObjects, decompositionNumber)
        {
            _internalConnectors = new List<LadderConnectorViewModel>();
        }

        public override IEnumerable<LadderElementViewModel> AllLadderViewModel
        {
            get
            {
                // A new list is built on each read, ordered as connectors, then input branch
                // elements, then output branch elements.
                var result = new List<LadderElementViewModel>();
                result.AddRange(_internalConnectors);
                result.AddRange(_inputBranches.SelectMany(branch => branch.LadderElementsViewModel));
                result.AddRange(_outputBranches.SelectMany(branch => branch.LadderElementsViewModel));
                return result;
            }
        }
        

        public override void ReplaceFacticeFunctionBlock()
        {
            // Covers every column of the block from its first to its last. For example, a block at
            // column 3 with width 4 gives i = 3, 4, 5, 6, which is four connectors on the block's
            // row.
            for (int i = _functionBlock.Column; i <= _functionBlock.Column + ProgramElementTypeHelper.GetWidth(_functionBlock.ElementType) - 1; i++)
            {
                // Each connector links left and right, so adjacent cells chain into one continuous
                // line across the block.
                LadderEntity connector= new LadderEntity
                {
                    Row = _functionBlock.Row,
                    Column = i,
                    ElementType = ProgramElementTypes.V_LINE_CONNECTION,
                    ElementName = ProgramElementTypes.V_LINE_CONNECTION.ToString().ToUpperInvariant(),
                    ChosenConnection = Connections.RIGHT | Connections.LEFT,
                };
                _internalConnectors.Add(new LadderConnectorViewModel(connector, null, false));
            }
        }

        public override void MoveTo(int xDelta, int yDelta)
        {
            // The connectors are shifted by the same deltas passed to the base, so they keep their
            // position relative to the branches.
            base.MoveTo(xDelta, yDelta);
            foreach (var connectorViewModel in _internalConnectors)
            {
                connectorViewModel.Row += yDelta;
                connectorViewModel.Column += xDelta;
            }
        }

        public override bool CanRemoveColumn(int columnNumber)
        {
            // A connector in this column makes the column removable at once, without checking the
            // branches.
            if (_internalConnectors.Any(c => c.Column == columnNumber))
                return true;

            return _inputBranches.All(i => i.CanRemoveColumn(columnNumber)) && _outputBranches.All(i => i.CanRemoveColumn(columnNumber));
        }

        public override void RemoveColumn(int columnNumber)
        {
            // The loop runs over a copy because removing from the list while enumerating it
            // directly would throw. Connectors to the right close the gap: removing column 4 from
            // connectors at 3 to 6 drops 4 and turns 5 and 6 into 4 and 5.
            foreach (var connector in _internalConnectors.ToList())
            {
                if (connector.Column == columnNumber)
                {
                    _internalConnectors.Remove(connector);
                }
                else if (connector.Column > columnNumber)
                {
                    connector.Column--;
                }
            }

            foreach (var inputBranch in _inputBranches)
            {
                inputBranch.RemoveColumn(columnNumber);
            }

            foreach (var outputBranch in _outputBranches)
            {
                outputBranch.RemoveColumn(columnNumber);
            }
        }

        public override bool CanRemoveRow(int rowNumber)
        {
            // Unlike columns, a row holding a connector blocks removal, because the connectors
            // form the block's only row.
            if (_internalConnectors.Any(c => c.Row == rowNumber))
                return false;

            return _inputBranches.All(i => i.CanRemoveRow(rowNumber)) && _outputBranches.All(i => i.CanRemoveRow(rowNumber));
        }

        public override void RemoveRow(int rowNumber)
        {
            // Works like RemoveColumn on rows: the matching row's connectors are dropped and those
            // below move up by one.
            foreach (var connector in _internalConnectors.ToList())
            {
                if (connector.Row == rowNumber)
                {
                    _internalConnectors.Remove(connector);
                }
                else if (connector.Row > rowNumber)
                {
                    connector.Row--;
                }
            }

            foreach (var inputBranch in _inputBranches)
            {
                inputBranch.RemoveRow(rowNumber);
            }

            foreach (var outputBranch in _outputBranches)
            {
                outputBranch.RemoveRow(rowNumber);
            }
        }
    }
}
