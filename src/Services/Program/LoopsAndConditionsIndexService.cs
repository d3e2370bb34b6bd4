using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    /// <summary>
    /// This class allows to index loops (For) and conditions (If...Else) in an IL+Ladder Pou
    /// </summary>
    public class LoopsAndConditionsIndexService : ILoopsAndConditionsIndexService
    {
        /// <summary>
        /// Holds at most one entry per POU. Entries are created on the first registration in a POU
        /// and dropped when that POU has no relations left.
        /// </summary>
        private readonly IList<IlLadderPouControllerIndexRelations> _ilLadderPouControllerIndexRelations;

        #region constructor
        public LoopsAndConditionsIndexService()
        {
            _ilLadderPouControllerIndexRelations = new List<IlLadderPouControllerIndexRelations>();
        }
        #endregion

        #region events
        public event EventHandler<EntityIdEventArgs> RungPrefixEditNeeded;
        #endregion

        public IEnumerable<IlLadderPouControllerIndexRelations> GetRelations()
        {
            return _ilLadderPouControllerIndexRelations;
        }

        /// <summary>
        /// Get relations attached to a rung
        /// </summary>
        /// <param name="rungEntity">Rung entity</param>
        /// <returns>List of relations</returns>
        public IEnumerable<IlLadderIndexRelations> GetRelations(RungEntity rungEntity)
        {
            // Searches every POU. SingleOrDefault relies on a rung having at most one relation
            // entry; a second entry for the same rung id would throw.
            RungControllerIndexRelations rungControllerIndexRelations =
               _ilLadderPouControllerIndexRelations.SelectMany(relation => relation.GetRelations())
                   .SingleOrDefault(relation => relation.RungController.Entity.Id == rungEntity.Id);

            // A rung with no loop or condition element gets an empty list rather than null.
            return rungControllerIndexRelations == null ? new List<IlLadderIndexRelations>() : rungControllerIndexRelations.GetRelations();
        }

        /// <summary>
        /// Return the next index to use while creating new IF or FOR or ELSE or EndIf or EndFor elements
        /// </summary>
        /// <param name="programElementType">Program element type</param>
        /// <param name="pouController">PouController where we want to find the index</param>
        /// <returns>Index</returns>
        /// <remarks>
        /// Two cases here :
        /// - the element to create is a start iteration IF FOR
        /// In this case we return the first number from 0 not used by this kind of element
        /// - the element to create is a transition ELSE or an END iteration EndIf EndFor
        /// In this case we return the number of the block still open or 0 if there is none
        /// </remarks>
        public int GetIndexUsedFollowingProgramElementType(ProgramElementTypes programElementType, PouController pouController)
        {
            switch (programElementType)
            {
                case ProgramElementTypes.IfCondition:
                case ProgramElementTypes.ForIteration:
                    IEnumerable<IlLadderIndexRelations> allRelations =
                        _ilLadderPouControllerIndexRelations.SelectMany(relation => relation.GetRelations())
                            .SelectMany(r => r.GetRelations());
                    // Picks the lowest number from 0 up to the label limit that no registered
                    // element of the same kind uses, across every POU. If and For are numbered
                    // independently. For example, with If blocks 0, 1 and 3 this returns 2. If
                    // every number is taken, FirstOrDefault yields null and 0 is returned.
                    int? firstAvailableIndex =
                        Enumerable.Range(0, PlcObjectLimitationConstants.AllLabelsLimitation).Cast<int?>().FirstOrDefault(
                            index => allRelations.Where(
                                rel => rel.InstructionType == (programElementType == ProgramElementTypes.ForIteration ? InstructionType.For : InstructionType.If))
                                .All(rel => rel.Index != index || index == null));
                    return firstAvailableIndex == null ? 0 : firstAvailableIndex.Value;
                case ProgramElementTypes.IfElseCondition:
                    // we keep only the relations that correspond to the current pou
                    // the relations of the rungs before the selected one are read from the last to the first
                    // and we check if it is possible to see a relation where there is no relative end if
                    // In this case we return the relation index because a new else will be created
                    IlLadderController ilLadderController = pouController as IlLadderController;
                    // Without a selected rung there is no position to search back from, so the
                    // result is 0.
                    if (ilLadderController.SelectedRung != null)
                    {
                        List<IlLadderIndexRelations> rungRelations = new List<IlLadderIndexRelations>();
                        IlLadderPouControllerIndexRelations pouRelations =
                            _ilLadderPouControllerIndexRelations.Where(
                                pouRelation =>
                                pouRelation.IlLadderController.Pou.Id == pouController.Pou.Id).SingleOrDefault();

                        if (pouRelations != null)
                        {
                            foreach (RungController rungController in ilLadderController.Rungs)
                            {
                                if (rungController.Entity.Id == ilLadderController.SelectedRung.Entity.Id)
                                {
                                    // The reversed copy scans the rungs nearest the selected one
                                    // first, while the EndIf check still looks through every
                                    // earlier rung. For example, with If 0 and If 1 before the
                                    // selection and only EndIf 1 among them, the new Else gets 0.
                                    // Relations on the selected rung itself are never included.
                                    List<IlLadderIndexRelations> remainingRungRels = rungRelations.ToList();
                                    remainingRungRels.Reverse();
                                    foreach (IlLadderIndexRelations rel in remainingRungRels)
                                    {
                                        // if we have an endif before if means that the if has been closed before
                                        if (rel.InstructionType == InstructionType.If &&
                                            !rungRelations.Any(r => r.InstructionType == InstructionType.EndIf && r.Index == rel.Index))
                                        {
                                            // In case where there are no if relation before else the new index to take is that on the rel found
                                            return rel.Index;
                                        }
                                    }
                                    // Rungs after the selected one are never read; if no open If
                                    // was found, execution reaches the final return 0.
                                    break;
                                }
                                else
                                {
                                    RungControllerIndexRelations rungControllerIndexRelations =
                                        pouRelations.GetRelations().SingleOrDefault(rel => rel.RungController.Entity.Id == rungController.Entity.Id);
                                    if (rungControllerIndexRelations != null)
                                    {
                                        rungRelations.AddRange(rungControllerIndexRelations.GetRelations());
                                    }
                                }
                            }
                        }
                    }
                    // Reached when there is no selected rung, no relations for this POU, or no
                    // open If before the selection. The method then returns 0.
                    break;
                case ProgramElementTypes.EndIfCondition:
                case ProgramElementTypes.ForEndIteration:
                    // Unlike the If/For case, only relations of the POU being edited count here,
                    // so an open block in another POU is never closed.
                    IEnumerable<IlLadderIndexRelations> currentPouRelations = _ilLadderPouControllerIndexRelations.Where(pouRelation =>
                        pouRelation.IlLadderController.Pou.Id == pouController.Pou.Id)
                            .SelectMany(relation => relation.GetRelations())
                            .SelectMany(r => r.GetRelations());

                    // Get all relations which are related to this controller (check on rungController Ids)
                    List<IlLadderIndexRelations> ifOrForRelations =
                        currentPouRelations.Where(relation => relation.InstructionType ==
                        (programElementType == ProgramElementTypes.ForEndIteration ? InstructionType.For : InstructionType.If))
                        .Reverse().ToList();

                    // If if or for not found, return 0
                    if (!ifOrForRelations.Any())
                    {
                        return 0;
                    }

                    // Otherwise take the first if or for that doesn't have an end if (or end for)
                    IlLadderIndexRelations ifOrFor = ifOrForRelations.FirstOrDefault(ofr =>
                        !currentPouRelations.Any(pouRel =>
                            pouRel.InstructionType == (ofr.InstructionType == InstructionType.If ? InstructionType.EndIf : InstructionType.EndFor) && pouRel.Index == ofr.Index));
                    return ifOrFor == null ? 0 : ifOrFor.Index;
                default:
                    // Then clauses and any other element type get -1, which no block uses.
                    return -1;
            }

            // Only the Else case arrives here, when no open If was found.
            return 0;
        }

        /// <summary>
        /// Register an IL line
        /// </summary>
        /// <param name="instructionLineViewModel">Instruction that must be registered</param>
        /// <param name="instructionType">Instruction type</param>
        /// <param name="index">Index of the instruction</param>
        public void RegisterIlLineViewModel(InstructionLineViewModel instructionLineViewModel, InstructionType instructionType, int index)
        {
            // Lookup by POU id; SingleOrDefault depends on the one-entry-per-POU rule kept by the
            // register and unregister methods.
            IlLadderPouControllerIndexRelations pouRelations =
               _ilLadderPouControllerIndexRelations.SingleOrDefault(
                   i => i.IlLadderController.Pou.Id == instructionLineViewModel.ParentRung.PouController.Pou.Id);
            if (pouRelations == null)
            {
                pouRelations = new IlLadderPouControllerIndexRelations(instructionLineViewModel.ParentRung.PouController);
                // Subscribed only when the entry is created, so each POU entry forwards its events
                // once. The handler is detached when the entry is removed.
                pouRelations.RungPrefixEditNeeded += OnRungPrefixEditNeeded;
                _ilLadderPouControllerIndexRelations.Add(pouRelations);
            }
            pouRelations.Add(instructionLineViewModel, instructionType, index);
        }

        /// <summary>
        /// Remove a register for a given Il line view model
        /// </summary>
        /// <param name="instructionLineViewModel">Instruction that must be registered</param>
        public void UnRegisterIlLineViewModel(InstructionLineViewModel instructionLineViewModel)
        {
            IlLadderPouControllerIndexRelations pouRelations =
               _ilLadderPouControllerIndexRelations.SingleOrDefault(
                   p => p.IlLadderController.Pou.Id == instructionLineViewModel.ParentRung.PouController.Pou.Id);
            if (pouRelations == null)
            {
                return;
            }

            // Returns true only when the POU has no relations left. Only then are the entry and
            // its subscription discarded.
            if (pouRelations.Remove(instructionLineViewModel))
            {
                pouRelations.RungPrefixEditNeeded -= OnRungPrefixEditNeeded;
                _ilLadderPouControllerIndexRelations.Remove(pouRelations);
            }
        }

        /// <summary>
        /// Register a Ladder loop or conditions element
        /// </summary>
        /// <param name="ladderLoopOrConditionsViewModel">Ladder loop or conditions view model to register</param>
        /// <param name="index">Index of the instruction</param>
        public void RegisterLadderLoopOrConditionsViewModel(LadderLoopOrConditionsViewModel ladderLoopOrConditionsViewModel, int index)
        {
            IlLadderPouControllerIndexRelations pouRelations =
                _ilLadderPouControllerIndexRelations.SingleOrDefault(
                    i => i.IlLadderController.Pou.Id == ladderLoopOrConditionsViewModel.ParentRung.PouController.Pou.Id);
            if (pouRelations == null)
            {
                pouRelations = new IlLadderPouControllerIndexRelations(ladderLoopOrConditionsViewModel.ParentRung.PouController);
                pouRelations.RungPrefixEditNeeded += OnRungPrefixEditNeeded;
                _ilLadderPouControllerIndexRelations.Add(pouRelations);
            }

            // Maps the ladder element kind to the instruction kind stored for IL lines, so both
            // editors share one numbering.
            InstructionType instruction;
            if (ladderLoopOrConditionsViewModel.ElementType == ProgramElementTypes.IfCondition)
            {
                instruction = InstructionType.If;
            }
            else if (ladderLoopOrConditionsViewModel.ElementType == ProgramElementTypes.ThenClause)
            {
                instruction = InstructionType.Then;
            }
            else if (ladderLoopOrConditionsViewModel.ElementType == ProgramElementTypes.IfElseCondition)
            {
                instruction = InstructionType.Else;
            }
            else if (ladderLoopOrConditionsViewModel.ElementType == ProgramElementTypes.EndIfCondition)
            {
                instruction = InstructionType.EndIf;
            }
            else if (ladderLoopOrConditionsViewModel.ElementType == ProgramElementTypes.ForIteration)
            {
                instruction = InstructionType.For;
            }
            else if (ladderLoopOrConditionsViewModel.ElementType == ProgramElementTypes.ForEndIteration)
            {
                instruction = InstructionType.EndFor;
            }
            else
            {
                // Only the six loop and condition kinds may be registered; any other element type
                // throws.
                throw new InvalidOperationException();
            }

            pouRelations.Add(ladderLoopOrConditionsViewModel, instruction, index);
        }

        /// <summary>
        /// Unregister a Ladder loop or conditions element
        /// </summary>
        /// <param name="ladderLoopOrConditionsViewModel">Ladder loop or conditions view model to register</param>
        public void UnRegisterLadderLoopOrConditionsViewModel(LadderLoopOrConditionsViewModel ladderLoopOrConditionsViewModel)
        {
            IlLadderPouControllerIndexRelations pouRelations =
                _ilLadderPouControllerIndexRelations.SingleOrDefault(
                    p => p.IlLadderController.Pou.Id == ladderLoopOrConditionsViewModel.ParentRung.PouController.Pou.Id);
            if (pouRelations == null)
            {
                return;
            }

            // Same rule as for IL lines: the POU entry goes away only once it is empty.
            if (pouRelations.Remove(ladderLoopOrConditionsViewModel))
            {
                pouRelations.RungPrefixEditNeeded -= OnRungPrefixEditNeeded;
                _ilLadderPouControllerIndexRelations.Remove(pouRelations);
            }
        }

        #region rung prefix edit needed event
        private void OnRungPrefixEditNeeded(object sender, EntityIdEventArgs e)
        {
            // Copying the delegate first keeps a handler removed on another thread between the
            // check and the call from causing a null call.
            var handler = RungPrefixEditNeeded;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion
    }

    /// <summary>
    /// Represents a relation although a il+ladder pou controller and its rung controllers
    /// </summary>
    public class IlLadderPouControllerIndexRelations
    {
        /// <summary>
        /// The POU controller whose rungs these relations describe; its Pou id is the key used by
        /// the service.
        /// </summary>
        private readonly IlLadderController _ilLadderController;
        private readonly List<RungControllerIndexRelations> _rungControllerIndexRelations;

        #region events

        internal event EventHandler<EntityIdEventArgs> RungPrefixEditNeeded;
        #endregion

        #region public members
        /// <summary>
        /// Exposed so the service can match entries by POU id.
        /// </summary>
        public IlLadderController IlLadderController
        {
            get
            {
                return _ilLadderController;
            }
        }
        #endregion

        #region constructor
        public IlLadderPouControllerIndexRelations(IlLadderController ilLadderController)
        {
            _ilLadderController = ilLadderController;
            _rungControllerIndexRelations = new List<RungControllerIndexRelations>();
        }
        #endregion

        /// <summary>
        /// The sorted sequence is rebuilt on each call, so later additions or removals change what
        /// a new enumeration returns.
        /// </summary>
        public IEnumerable<RungControllerIndexRelations> GetRelations()
        {
            // Ordered by rung position in the POU rather than by insertion, so callers see
            // relations in program order.
            return _rungControllerIndexRelations.OrderBy(r => r.RungController.Entity.RungIndex);
        }

        public void Add(ILadderIlViewModelBase ladderIlViewModelBase, InstructionType instructionType, int index)
        {
            // Keeps one entry per rung; later elements on the same rung are added to the existing
            // entry.
            RungControllerIndexRelations rungControllerIndexRelations =
                _rungControllerIndexRelations.SingleOrDefault(r => r.RungController.Entity.Id == ladderIlViewModelBase.ParentRung.Entity.Id);
            if (rungControllerIndexRelations == null)
            {
                // Create a new RungControllerIndexRelations object and register it
                rungControllerIndexRelations = new RungControllerIndexRelations(ladderIlViewModelBase.ParentRung);
                _rungControllerIndexRelations.Add(rungControllerIndexRelations);
            }

            // Add the il or ladder view model base instructionRegistry with the instruction type and its index
            rungControllerIndexRelations.Add(ladderIlViewModelBase, instructionType, index);

            // Notifies the parent (LoopsAndConditionsIndexService) that the prefix must be edited
            if (RungPrefixEditNeeded != null)
            {
                // Raised after every addition, carrying the rung id, so that rung's label prefix
                // can show the new block number.
                EntityIdEventArgs entityIdEventArgs = new EntityIdEventArgs(ladderIlViewModelBase.ParentRung.Entity.Id);
                RungPrefixEditNeeded(this, entityIdEventArgs);
            }
        }

        /// <summary>
        /// Returns false when the element's rung was never registered; no event is raised in that
        /// case.
        /// </summary>
        public bool Remove(ILadderIlViewModelBase ladderIlViewModelBase)
        {
            RungControllerIndexRelations rungControllerIndexRelations =
                _rungControllerIndexRelations.SingleOrDefault(r => r.RungController.Entity.Id == ladderIlViewModelBase.ParentRung.Entity.Id);
            if (rungControllerIndexRelations == null)
            {
                return false;
            }

            // True means the rung has no element left, so its entry is dropped before checking
            // whether the whole POU is now empty.
            if (rungControllerIndexRelations.Remove(ladderIlViewModelBase))
            {
                // rung controller has no relation anymore...
                _rungControllerIndexRelations.Remove(rungControllerIndexRelations);

                // Notifies the parent (LoopsAndConditionsIndexService) that the prefix must be edited
                if (RungPrefixEditNeeded != null)
                {
                    EntityIdEventArgs entityIdEventArgs = new EntityIdEventArgs(ladderIlViewModelBase.ParentRung.Entity.Id);
                    RungPrefixEditNeeded(this, entityIdEventArgs);
                }

                // The caller uses this result to discard the POU entry and unhook its event.
                return !GetRelations().Any();
            }

            // Notifies the parent (LoopsAndConditionsIndexService) that the prefix must be edited
            if (RungPrefixEditNeeded != null)
            {
                // Raised also when the rung keeps other elements, so its label still refreshes
                // after losing one.
                EntityIdEventArgs entityIdEventArgs = new EntityIdEventArgs(ladderIlViewModelBase.ParentRung.Entity.Id);
                RungPrefixEditNeeded(this, entityIdEventArgs);
            }
            return false;
        }
    }
}
