/*
 * Wraps a function block input branch, which the base constructor splits into major and minor
 * sub-branches, and finds the element whose descriptor is an internal connection address.
 * UpdateNodeType swaps that element in the major sub-branch for a plain node in the same cell with
 * widened connections, and AddConnections appends more entities to the major sub-branch.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decompositions;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    public class FunctionBlockInputHybridMainBranch : FunctionBlockInputBranch, IFunctionBlockInputHybridMainBranch
    {
        #region Public Properties

        public LadderElementViewModel MainNode { get; private set; }

        #endregion

        #region Constructors

        public FunctionBlockInputHybridMainBranch(int indexInParent, IList<LadderEntity> ladderEntities, MultiFbInternalObjects multiFbInternalObjects) :
            base(indexInParent, ladderEntities, multiFbInternalObjects)
        {
            // Major sub-branch elements are searched before minor ones, because the base property
            // lists them in that order; MainNode stays null when no descriptor matches.
            MainNode = LadderElementsViewModel.FirstOrDefault(l => !string.IsNullOrEmpty(l.Entity.Descriptor) &&
                multiFbInternalObjects.InternalConnectionAddresses.Keys.Contains(l.Entity.Descriptor));
        }

        #endregion

        #region Public Methods

        public LadderEntity UpdateNodeType(Connections connections)
        {
            MajorSubBranch.LadderElementsViewModel.Remove(MainNode);

            // Combines the old and new connections, so Left combined with Right gives Left|Right
            // and the earlier wiring is kept.
            var ladderEntity = new LadderEntity
            {
                ChosenConnection = MainNode.Connections | connections,
                ElementType = ProgramElementTypes.Node,
                ElementName = ProgramElementTypes.Node.ToString(),
                Row = MainNode.Row,
                Column = MainNode.Column
            };

            LadderElementViewModel elementViewModel = new LadderElementViewModel(ladderEntity, null, false);
            MajorSubBranch.LadderElementsViewModel.Add(elementViewModel);
            return ladderEntity;
        }

        public void AddConnections(LadderEntity ladderEntity)
        {
            MajorSubBranch.LadderElementsViewModel.Add(new LadderElementViewModel(ladderEntity, null, false));
        }

        #endregion
    }
}
