namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    using System;
    using System.Collections.Generic;

    using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input; // TMU-1702
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output; // TMU-1702
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

    /// <summary>
    /// One function block together with its input and output branches. Two decompositions are
    /// compared through IEquatable, so they can be used as list and dictionary keys.
    /// </summary>
    public interface IFunctionBlockDecomposition : IEquatable<IFunctionBlockDecomposition>
    {
        /// <summary>
        /// Number that identifies this decomposition in the rung. Decompositions are compared on
        /// it.
        /// </summary>
        int DecompositionNumber { get; }

        /// <summary>
        /// Branches that feed the block's inputs.
        /// </summary>
        IList<IFunctionBlockInputBranch> InputBranches { get; }

        /// <summary>
        /// Branches that leave the block's outputs.
        /// </summary>
        IList<IFunctionBlockOutputBranch> OutputBranches { get; }

        /// <summary>
        /// Every ladder element of the block and of all of its branches, as one sequence.
        /// </summary>
        IEnumerable<LadderElementViewModel> AllLadderViewModel { get; }

        /// <summary>
        /// Relative shift that applies to the block and to every branch.
        /// </summary>
        void MoveTo(int xDelta, int yDelta);

        /// <summary>
        /// Swaps the placeholder function block for the real one.
        /// </summary>
        void ReplaceFacticeFunctionBlock();

        /// <summary>
        /// Each of these four moves shifts a sub branch vertically by the offset. The returned
        /// DecompositionOffset reports how far the rest of the decomposition then has to move.
        /// </summary>
        DecompositionOffset MoveMajorInputBranch(IFunctionBlockBranch functionBlockBranch, IFunctionBlockInputMajorSubBranch inputMajorSubBranch, int verticalOffset);
        DecompositionOffset MoveMinorInputBranch(IFunctionBlockBranch functionBlockBranch, IFunctionBlockInputMinorSubBranch inputMinorSubBranch, int verticalOffset);
        DecompositionOffset MoveMajorOutputBranch(IFunctionBlockBranch functionBlockBranch, IFunctionBlockOutputMajorSubBranch outputMajorSubBranch, int verticalOffset);
        DecompositionOffset MoveMinorOutputBranch(IFunctionBlockBranch functionBlockBranch, IFunctionBlockOutputMinorSubBranch outputMinorSubBranch, int verticalOffset);

        /// <summary>
        /// Adds columns on the output side so that outputs can line up with other blocks.
        /// </summary>
        void AddOutputColumns(int columnAdded);
        /// <summary>
        /// Lengthens the fixed output branch by the given number of columns.
        /// </summary>
        void ExtendOutputFixedBranch(int columnAdded);

        // NPI TMU-3146
        /// <summary>
        /// Return if the column can be removed from the decomposition
        /// </summary>
        /// <param name="columnNumber"></param>
        /// <returns></returns>
        bool CanRemoveColumn(int columnNumber);

        /// <summary>
        /// Removed the column in parameter. Change decomposition accordingly
        /// </summary>
        /// <param name="columnNumber"></param>
        void RemoveColumn(int columnNumber);

        /// <summary>
        /// Return if the row can be removed from the decomposition
        /// </summary>
        /// <param name="rowNumber"></param>
        /// <returns></returns>
        bool CanRemoveRow(int rowNumber);

        /// <summary>
        /// Removed the row in parameter. Change decomposition accordingly
        /// </summary>
        /// <param name="rowNumber"></param>
        void RemoveRow(int rowNumber);

        /// <summary>
        /// The parameter is the new input width, not a count of columns to add.
        /// </summary>
        void AddInputColumns(int newWidth);
    }
}
