/*
 * Records edits to ladder rungs and their instruction lines as undoable changes in the shared
 * transaction manager, and replays them on undo and redo. Each public entry point packs the rung
 * id, entities and before/after values it needs into a context dictionary and registers two
 * delegates: the first restores the earlier state (it reads the "old" or "previous" keys) and the
 * second applies the later one. Both look the rung up again by id through SetCurrentRungFromId, so
 * they work on whatever view models exist at replay time and do nothing when the rung is gone.
 * Multi-step gestures use Begin/End pairs that share a static transaction field: Begin creates it,
 * End fills it, commits or aborts it and clears the field, so End must follow its Begin.
 * Whole-rung edits replay by rebuilding the rung from entity snapshots; finer edits patch single
 * elements, connection bits or instruction lines.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramTree;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;

    /// <summary>
    /// Holds only static members, so every pending gesture lives in the static fields below; a
    /// second Begin of a kind before its End replaces the transaction already held in that field.
    /// </summary>
    public class RungControllerChanges : ControllerChanges
    {
        /// <summary>
        /// Both fields are initialised when the class is first used, so the service locator must
        /// already resolve IProgramWorkspaceController at that moment.
        /// </summary>
        private static ILogger _logger = LoggerManager.Get<RungControllerChanges>();
        private static readonly IProgramWorkspaceController _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();

        /// <summary>
        /// Each transaction field from here on is set by its Begin method and then committed or
        /// aborted and reset to null by the matching End method, which dereferences it and so needs
        /// Begin to have run first.
        /// </summary>
        private static UndoRedoTransaction _addLadderTransaction;
        private static UndoRedoTransaction _pasteLadderElementsTransaction;
        private static UndoRedoTransaction _moveLadderElementsTransaction;
        private static UndoRedoTransaction _addLadderRowTransaction;
        private static UndoRedoTransaction _removeLadderRowTransaction;
        private static UndoRedoTransaction _insertLadderColumnTransaction;
        private static UndoRedoTransaction _removeLadderColumnTransaction;
        private static UndoRedoTransaction _moveLadderBetweenRungTransaction;
        /// <summary>
        /// Source rung id and the moved element's entity as it was before a move between rungs;
        /// captured by BeginMoveLadderElementBetweenRung and copied into the change context by
        /// EndMoveLadderElementBetweenRung.
        /// </summary>
        private static Guid _previousRungId;
        private static LadderEntity _previousEntity;
        
        /// <summary>
        /// The instruction-line removal, cut and rung-label fields follow the same Begin/End
        /// pattern.
        /// </summary>
        private static UndoRedoTransaction _removeInstructionLine;
        private static UndoRedoTransaction _cutIlTransaction;
        private static UndoRedoTransaction _changeRungLabel;

        #region Exposed TransactionChanges

        /// <summary>
        /// Opens the add transaction; EndAddingLadderElements (directly, or through
        /// EndPasteLadderElements) must follow, and AddBranch records branches only while this
        /// field is non-null.
        /// </summary>
        public static void BeginAddingLadderElements()
        {
            _addLadderTransaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesAddLadderElements);
            // Called right after the transaction is created, as in the other Begin methods that
            // add or remove rows and columns.
            EncapsulateMainValidation();
        }

        /// <summary>
        /// Finishes the add gesture in one of three ways: hands over to a pending move between
        /// rungs, aborts when nothing changed, or registers one add change per element and commits.
        /// elementsToRemove must not be null, since its Count is read on every path.
        /// </summary>
        public static void EndAddingLadderElements(Guid currentRungId, IList<LadderElementViewModel> elementsToAdd, IList<LadderElementViewModel> elementsToRemove)
        {
            MethodsHelper.CheckArgument(() => elementsToAdd);

            // Case where user moved an element between rung, but entire transaction was aborted
            if (_moveLadderBetweenRungTransaction != null && (elementsToAdd.Count == 1 && elementsToRemove.Count == 0))
            {
                // A single dropped element with nothing displaced, while a between-rung move is
                // pending, is that move landing in this rung: the add transaction is dropped and
                // the move records the change instead, so undo returns the element to its source
                // rung rather than only deleting it.
                _addLadderTransaction.Abort();
                _addLadderTransaction = null;

                EndMoveLadderElementBetweenRung(currentRungId, elementsToAdd.First().Entity);
                return;
            }

            // Elements that the new ones displace are recorded through RemoveLadderElements, which
            // opens its own transaction while this one is still open. With removals but no
            // additions the method still goes on to rename and commit this transaction, which then
            // holds no changes of its own.
            if (elementsToRemove.Count > 0)
            {
                RemoveLadderElements(currentRungId, elementsToRemove, new List<LadderElementViewModel>());
            }
            else if (elementsToAdd.Count == 0)
            {
                // Nothing added and nothing removed means the rung is unchanged, so no history
                // entry is kept and the field is cleared.
                _addLadderTransaction.Abort();
                _addLadderTransaction = null;
                return;
            }

            // Description shown for the entry: one element gives the singular text formatted with
            // that element's name; zero or several give the plural text.
            _addLadderTransaction.RenameTransaction(elementsToAdd.Count == 1 ? string.Format(LocalizationResources.RungControllerChangesAddLadderElement, GetLadderElementName(elementsToAdd.First())) : LocalizationResources.RungControllerChangesAddLadderElements);

            // Generate Changes
            foreach (LadderElementViewModel ladderElementViewModel in elementsToAdd.OrderBy(e => e.IsFinal ? 0 : 1))
            {
                // OrderBy is stable and sorts IsFinal elements (key 0) ahead of the others (key
                // 1), keeping caller order within each group; e.g. [A, F final, B] becomes [F, A,
                // B]. Each change stores only the entity and rung id, and the view model is
                // rebuilt when the change is replayed.
                _addLadderTransaction.AddChange(UndoAddLadderElements, RedoAddLadderElements, new Dictionary<string, object> { { "ladderEntity", ladderElementViewModel.Entity }, { "rungId", currentRungId } });
            }

            _addLadderTransaction.Commit();
            _addLadderTransaction = null;
        }

        /// <summary>
        /// Deletes the element whose entity id matches the stored entity from the stored rung, then
        /// re-snapshots every remaining element's connections with StoreInitialConnection so later
        /// edits compare against the state after removal. Serves as the first delegate for
        /// additions and as the second for removals in RemoveLadderElements.
        /// </summary>
        private static void UndoAddLadderElements(ReversibleChange action)
        {
            var entityToRemove = action.GetFromContext<LadderEntity>("ladderEntity");
            var currentRungId = action.GetFromContext<Guid>("rungId");

            var rungController = SetCurrentRungFromId(currentRungId);

            // Lookup is by entity id, not by reference, because the view model that was added may
            // have been replaced by one rebuilt during an earlier redo.
            var ladderElementViewModel = rungController != null ? rungController.LadderElements.FirstOrDefault(e => e.Entity.Id.Equals(entityToRemove.Id)) : null;
            if (ladderElementViewModel != null)
            {
                rungController.DoRemove(ladderElementViewModel);

                // After removing, we need to maintain the connections
                foreach (LadderElementViewModel elementViewModel in rungController.LadderElements)
                {
                    elementViewModel.StoreInitialConnection();
                }
                // End
            }
            else
            {
                // A missing element is only logged; the trailing cells are still trimmed and the
                // height updated below.
                _logger.LogError("Couldn't remove ladder element {0}", entityToRemove);
            }

            // Remove empty row on bottom if exists
            if (rungController != null)
            {
                // Runs whether or not the element was found, as long as the rung exists, so the
                // rung height follows the cells that are left.
                rungController.RemoveEmptyCells();
                ControllerChanges.UpdateRungHeight(rungController);
            }
        }

        /// <summary>
        /// Recreates a view model from the stored entity and inserts it into the stored rung,
        /// validates its position and connections, refreshes every element's stored initial
        /// connection, selects only the new element and scrolls its row into view. A missing rung
        /// makes the call do nothing.
        /// </summary>
        private static void RedoAddLadderElements(ReversibleChange action)
        {
            var entityToAdd = action.GetFromContext<LadderEntity>("ladderEntity");
            var currentRungId = action.GetFromContext<Guid>("rungId");

            var rungController = SetCurrentRungFromId(currentRungId);
            if (rungController != null)
            {
                var element = rungController.CreateLadderElementViewModel(entityToAdd, true, true, false);
                // A connector may be dropped onto another connector: the one already at that row
                // and column is removed first so the cell ends up with a single connector. An
                // occupant that is not a connector is not removed here.
                if (element.IsConnector)
                {
                    // If there is an element in that place then remove it
                    LadderElementViewModel elementToRemove = rungController.LadderElements.GetItemFromCell(element.Row, element.Column);
                    if (elementToRemove != null && elementToRemove.IsConnector)
                    {
                        rungController.DoRemove(elementToRemove);
                    }
                }

                rungController.AddLadderElement(element);
                // Position is validated before connections, so the connection check runs on the
                // element's final cell.
                rungController.ValidateItemsPosition(new List<LadderElementViewModel> { element });
                rungController.LadderElements.ValidateConnections(element);

                // All elements are re-snapshotted, not just the new one, because connection
                // validation may have changed neighbouring cells too.
                foreach (LadderElementViewModel elementViewModel in rungController.LadderElements)
                {
                    elementViewModel.StoreInitialConnection();
                }

                // Contains is checked after validation, so the log also covers an element that is
                // absent from the collection at that point for any reason.
                if (!rungController.LadderElements.Contains(element))
                {
                    _logger.LogError("Couldn't add ladder element {0}", entityToAdd);
                }

                // Selection is cleared across the program unit first, so only this element is left
                // selected.
                rungController.PouController.UnselectAllLadderItems();
                element.IsSelected = true;
                ControllerChanges.UpdateRungHeight(rungController);
                ControllerChanges.BringLadderItemIntoView(rungController, element.Row);
            }
        }

        /// <summary>
        /// Records a branch drawn during the add gesture as one more change in
        /// _addLadderTransaction; outside that gesture the call does nothing. The context keeps
        /// whether the branch cell was newly created, its connections before (InitialConnection)
        /// and after (LadderItem.Connections), so undo can either delete the cell or roll back only
        /// the bits the branch added.
        /// </summary>
        public static void AddBranch(Guid currentRungId, BranchingElement branchingElement)
        {
            MethodsHelper.CheckArgument(() => branchingElement);

            if (_addLadderTransaction == null)
            {
                return;
            }

            _addLadderTransaction.AddChange(
                action =>
                {
                    // First delegate: a branch cell the gesture created is deleted; a cell that
                    // already existed keeps only its earlier connection bits. A branch not found
                    // by id is logged.
                    var branchEntity = action.GetFromContext<LadderEntity>("branchEntity");
                    var rungId = action.GetFromContext<Guid>("rungId");
                    var oldConnections = action.GetFromContext<Connections>("oldConnections");
                    var isCreated = action.GetFromContext<bool>("isCreated");

                    var rungController = SetCurrentRungFromId(rungId);
                    if (rungController != null)
                    {
                        var branchToRemove = rungController.LadderElements.FirstOrDefault(e => e.Entity.Id.Equals(branchEntity.Id));
                        if (branchToRemove != null)
                        {
                            if (isCreated)
                            {
                                rungController.DoRemove(branchToRemove);

                                // After removing, we need to maintain the connections
                                foreach (LadderElementViewModel elementViewModel in rungController.LadderElements)
                                {
                                    elementViewModel.StoreInitialConnection();
                                }
                                // End
                            }
                            else
                            {
                                // ANDing with the old value clears every bit the gesture added and
                                // keeps the original ones; e.g. old A|B and current A|B|Bottom
                                // give A|B. A bit that was in the old value but not in the current
                                // one is not turned back on.
                                branchToRemove.Connections &= oldConnections;
                            }

                            // The cell directly above shares the vertical link: when the branch no
                            // longer reaches up, that cell's Bottom bit is cleared and its virtual
                            // connections reset to 0 so both cells agree.
                            var upElement = rungController.LadderElements.FirstOrDefault(e => e.Row == branchToRemove.Row - 1 && e.Column == branchToRemove.Column);
                            if (upElement != null && !branchToRemove.IsUpConnected)
                            {
                                upElement.Connections &= ~Connections.Bottom;
                                upElement.VirtualConnections = 0;
                            }
                        }
                        else
                        {
                            _logger.LogError(string.Format("Branch {0} not found!", branchEntity.Id));
                        }
                    }
                }, 
                action =>
                {
                    // Second delegate: rebuilds the branch view model from the stored entity and
                    // finds the cell directly above it, then either merges into an element already
                    // occupying the cell or inserts the branch as a new element.
                    var branchEntity = action.GetFromContext<LadderEntity>("branchEntity");
                    var rungId = action.GetFromContext<Guid>("rungId");
                    var newConnections = action.GetFromContext<Connections>("newConnections");

                    var rungController = SetCurrentRungFromId(rungId);
                    if (rungController != null)
                    {
                        var newElement = rungController.CreateLadderElementViewModel(branchEntity, true, false, false);

                        var upElement = rungController.LadderElements.FirstOrDefault(e => e.Row == newElement.Row - 1 && e.Column == newElement.Column);

                        // If something already sits in the branch's cell, the branch bits are ORed
                        // into the first intersecting element rather than adding a second one, and
                        // the cell above gets its Bottom bit so both ends of the vertical link
                        // match. The early return skips the insertion path.
                        var intersectingCells = rungController.LadderElements.GetIntersectingItems(newElement);
                        if (intersectingCells.Any())
                        {
                            var cell = intersectingCells.First();
                            cell.Connections |= newConnections;

                            if (upElement != null)
                            {
                                upElement.Connections |= Connections.Bottom;
                            }

                            rungController.LadderElements.ValidateConnections(cell);
                            return;
                        }

                        // The new cell gets its upper neighbour attached before ApplyConnection
                        // and ValidateConnection run, and is added to the rung only afterwards.
                        var branchingElem = new BranchingElement(newElement, true)
                                                {
                                                    UpNeighbour = upElement
                                                };

                        branchingElem.ApplyConnection(newConnections);
                        branchingElem.ValidateConnection();

                        rungController.AddLadderElement(newElement);
                        rungController.LadderElements.ValidateConnections(newElement);
                    }
                },
                new Dictionary<string, object>
                    {
                        {"rungId", currentRungId},
                        {"isCreated",branchingElement.IsCreated},
                        {"branchEntity",branchingElement.LadderItem.Entity},
                        {"oldConnections",branchingElement.InitialConnection},
                        {"newConnections",branchingElement.LadderItem.Connections}
                });
        }

        /// <summary>
        /// Records deletion of elementsToRemove and, in the same transaction, addition of
        /// elementsToAdd. The add delegates are passed in swapped order, so the first delegate
        /// re-adds a deleted element and the second deletes it again. An empty removal list records
        /// nothing even if elementsToAdd has items, and elementsToAdd must not be null.
        /// </summary>
        public static void RemoveLadderElements(Guid currentRungId, IList<LadderElementViewModel> elementsToRemove, IList<LadderElementViewModel> elementsToAdd)
        {
            MethodsHelper.CheckArgument(() => elementsToRemove);
            
            if (elementsToRemove.Count == 0)
            {
                return;
            }

            // Same singular/plural description rule as for additions, using the remove texts.
            var transaction = ControllerChanges.TransactionManager.CreateTransaction(
                elementsToRemove.Count == 1 ? string.Format(LocalizationResources.RungControllerChangesRemoveLadderElement, GetLadderElementName(elementsToRemove.First())) : LocalizationResources.RungControllerChangesRemoveLadderElements);

            // The transaction is disposed in finally whether or not registering a change throws.
            try
            {
                ControllerChanges.EncapsulateMainValidation();

                // Remove first the simple elements, and after that the branches
                foreach (var element in elementsToRemove.OrderBy(e => e.IsFinal ? 0 : 1))
                {
                    // Uses the same IsFinal-first ordering as EndAddingLadderElements, so final
                    // elements are registered before the rest.
                    transaction.AddChange(RedoAddLadderElements, UndoAddLadderElements, new Dictionary<string, object> { { "ladderEntity", element.Entity }, { "rungId", currentRungId } });
                }

                foreach (var element in elementsToAdd.OrderBy(e => e.IsFinal ? 0 : 1))
                {
                    // Replacement elements are registered after every removal, with the delegates
                    // in the normal add order.
                    transaction.AddChange(UndoAddLadderElements, RedoAddLadderElements, new Dictionary<string, object> { { "ladderEntity", element.Entity }, { "rungId", currentRungId } });
                }
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }
        
        #region Copy Paste

        public static void BeginPasteLadderElements()
        {
            // Opens the outer paste transaction with an empty description; EndPasteLadderElements
            // names it once the count is known.
            _pasteLadderElementsTransaction = ControllerChanges.TransactionManager.CreateTransaction(string.Empty);
            EncapsulateMainValidation();
        }

        /// <summary>
        /// Wraps an ordinary add gesture inside the paste transaction: the nested add transaction
        /// records the per-element changes and then the outer transaction, renamed for the paste,
        /// is committed around it. With nothing to paste the outer transaction is aborted and
        /// elementsToRemove is ignored; the field is cleared on both paths.
        /// </summary>
        public static void EndPasteLadderElements(Guid currentRungId, IList<LadderElementViewModel> elementsToPaste, IList<LadderElementViewModel> elementsToRemove)
        {
            MethodsHelper.CheckArgument(() => elementsToPaste, () => elementsToRemove);

            if (elementsToPaste.Count == 0)
            {
                _pasteLadderElementsTransaction.Abort();
            }
            else
            {
                _pasteLadderElementsTransaction.RenameTransaction(elementsToPaste.Count == 1 ? string.Format(LocalizationResources.RungControllerChangesPasteLadderElement, GetLadderElementName(elementsToPaste.First())) : LocalizationResources.RungControllerChangesPasteLadderElements);

                // Both calls run while the paste transaction is open; with one pasted element, no
                // removals and a pending between-rung move, EndAddingLadderElements hands over to
                // that move.
                BeginAddingLadderElements();
                EndAddingLadderElements(currentRungId, elementsToPaste, elementsToRemove);

                _pasteLadderElementsTransaction.Commit();
            }

            _pasteLadderElementsTransaction = null;
        }

        #endregion

        #region Moving Ladder Elements

        public static void BeginMovingLadderElements()
        {
            // Opens the move transaction; unlike the add, row and column Begin methods, no
            // validation call follows.
            _moveLadderElementsTransaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesMoveLadderElements);
        }

        /// <summary>
        /// Records a move as two whole-rung snapshots: the first delegate rebuilds the rung from
        /// oldLadderElements, the second from newLadderElements, each followed by a height update.
        /// elementsToMove only decides between abort and commit and picks the description, and it
        /// must not be null.
        /// </summary>
        public static void EndMovingLadderElements(Guid currentRungId, IList<LadderElementViewModel> elementsToMove, IList<LadderEntity> oldLadderElements, IList<LadderEntity> newLadderElements)
        {
            MethodsHelper.CheckArgument(() => newLadderElements);

            // Any changes registered in this transaction while dragging are discarded, so the
            // snapshot pair below is the only change it holds.
            _moveLadderElementsTransaction.Changes.Clear();

            if (elementsToMove.Count == 0)
            {
                _moveLadderElementsTransaction.Abort();
            }
            else
            {
                _moveLadderElementsTransaction.RenameTransaction(elementsToMove.Count == 1 ? string.Format(LocalizationResources.RungControllerChangesMoveLadderElement, GetLadderElementName(elementsToMove.First())) : LocalizationResources.RungControllerChangesMoveLadderElements);
                _moveLadderElementsTransaction.AddChange(action =>
                {
                    var rungId = action.GetFromContext<Guid>("rungId");
                    var ladderEntities = action.GetFromContext<List<LadderEntity>>("oldLadderEntities");

                    // Both delegates rebuild through ReplaceLadderElements, which treats the last
                    // entity of the list as the rung's final element.
                    var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                    if (rungController != null)
                    {
                        ReplaceLadderElements(rungController, ladderEntities);
                        ControllerChanges.UpdateRungHeight(rungController);
                    }
                },

                action =>
                {
                    var rungId = action.GetFromContext<Guid>("rungId");
                    var ladderEntities = action.GetFromContext<List<LadderEntity>>("newLadderEntities");

                    var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                    if (rungController != null)
                    {
                        ReplaceLadderElements(rungController, ladderEntities);
                        ControllerChanges.UpdateRungHeight(rungController);
                    }
                },
                new Dictionary<string, object>
                {
                    {"rungId",currentRungId},
                    {"oldLadderEntities",oldLadderElements},
                    {"newLadderEntities",newLadderElements}
                });

                _moveLadderElementsTransaction.Commit();
            }

            _moveLadderElementsTransaction = null;
        }

        #endregion


        /// <summary>
        /// Records a connection change on one element as its old and new values keyed by entity id;
        /// equal values record nothing. Both delegates find the element by id, set the stored value
        /// outright, re-validate its connections and log when the element is gone.
        /// </summary>
        public static void ModifyConnection(Guid currentRungId, LadderEntity ladderEntity, Connections oldConnections, Connections newConnections)
        {
            MethodsHelper.CheckArgument(() => ladderEntity, () => oldConnections, () => newConnections);

            if (oldConnections.Equals(newConnections))
            {
                return;
            }

            using (var transaction = ControllerChanges.TransactionManager.CreateTransaction(String.Empty))
            {
                transaction.AddChange(
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var entityId = action.GetFromContext<Guid>("entityId");
                        var connections = action.GetFromContext<Connections>("oldConnections");

                        var rungController = SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            var ladderItem = rungController.LadderElements.FirstOrDefault(e => e.Entity.Id.Equals(entityId));
                            if (ladderItem != null)
                            {
                                // The stored value replaces the connections as a whole rather than
                                // being merged with the current bits.
                                ladderItem.Connections = connections;
                                rungController.LadderElements.ValidateConnections(ladderItem);
                            }
                            else
                            {
                                _logger.LogError("Unable to modify connections of element {0}", entityId);
                            }
                        }
                    },
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var entityId = action.GetFromContext<Guid>("entityId");
                        var connections = action.GetFromContext<Connections>("newConnections");

                        var rungController = SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            var ladderItem = rungController.LadderElements.FirstOrDefault(e => e.Entity.Id.Equals(entityId));
                            if (ladderItem != null)
                            {
                                ladderItem.Connections = connections;
                                rungController.LadderElements.ValidateConnections(ladderItem);
                            }
                            else
                            {
                                _logger.LogError("Unable to modify connections of element {0}", entityId);
                            }
                        }
                    },
                    new Dictionary<string, object> { { "rungId", currentRungId }, { "entityId", ladderEntity.Id }, { "oldConnections", oldConnections }, { "newConnections", newConnections } });
            }
        }

        /// <summary>
        /// Registers an add change for each element that completes the ladder, in caller order
        /// without the IsFinal sort, inside a transaction with an empty description that is
        /// disposed at the end of the using block. Nothing is checked for an empty list.
        /// </summary>
        public static void CompleteLadder(Guid currentRungId, IList<LadderElementViewModel> elementsToAdd)
        {
            MethodsHelper.CheckArgument(() => elementsToAdd);

            using (var transaction = ControllerChanges.TransactionManager.CreateTransaction(string.Empty))
            {
                // Generate Changes
                foreach (LadderElementViewModel ladderElementViewModel in elementsToAdd)
                {
                    transaction.AddChange(UndoAddLadderElements, RedoAddLadderElements, new Dictionary<string, object> { { "ladderEntity", ladderElementViewModel.Entity }, { "rungId", currentRungId } });
                }
            }
        }

        #endregion

        #region IL Changes

        /// <summary>
        /// Records a drawn line as the connection state of each touched element before and after.
        /// The first delegate resets the old bits on elements still present and deselects them; the
        /// second recreates any element missing from the rung, then applies the new bits and
        /// selects the touched elements. Both re-snapshot all connections, trim empty trailing
        /// cells, update the height and scroll to the topmost touched row.
        /// </summary>
        public static void DrawLine(Guid currentRungId, Dictionary<LadderEntity, Connections> oldConnections, Dictionary<LadderEntity, Connections> newConnections)
        {
            MethodsHelper.CheckArgument(() => oldConnections, () => newConnections);

            // Nothing touched in either direction means no history entry.
            if (oldConnections.Count == 0 && newConnections.Count == 0)
            {
                return;
            }

            // Clone old connections for later use(undo operation)
            var oldConnectionsClone = oldConnections.ToDictionary(oldConnection => oldConnection.Key.Id, oldConnection => oldConnection.Value);

            // Create and start transaction
            var transaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesDrawLine);
            // The old side is keyed by entity id, so the first delegate matches whatever view
            // models carry those ids at replay time; the new side keeps the caller's entity keys
            // because the second delegate may need the entity to rebuild a missing element.
            try
            {
                transaction.AddChange(
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var dictionaryConnections = action.GetFromContext<Dictionary<Guid, Connections>>("oldConnections");

                        // Get Rung from id
                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            // minRow starts at -1 for none found; the first match replaces it and
                            // later ones only lower it, e.g. touched rows 3, 1, 2 give 1. When no
                            // stored id matches, -1 is what reaches BringLadderItemIntoView.
                            var minRow = -1;

                            // Undo drawing action should be equals to erase
                            foreach (var ladderElementViewModel in rungController.LadderElements)
                            {
                                // Only elements whose id is in the old snapshot are touched; this
                                // loop neither adds nor removes elements, and leftover empty cells
                                // are trimmed afterwards.
                                if (dictionaryConnections.ContainsKey(ladderElementViewModel.Entity.Id))
                                {
                                    ladderElementViewModel.IsSelected = false;
                                    ladderElementViewModel.Connections = dictionaryConnections[ladderElementViewModel.Entity.Id];

                                    // On undo operations we have to only validate connections of element
                                    rungController.LadderElements.ValidateConnections(ladderElementViewModel);

                                    if (ladderElementViewModel.Row < minRow || minRow == -1)
                                    {
                                        minRow = ladderElementViewModel.Row;
                                    }
                                }
                            }

                            // On undo operations we have to only validate connections of element
                            foreach (LadderElementViewModel elementViewModel in rungController.LadderElements)
                            {
                                elementViewModel.StoreInitialConnection();
                            }

                            // Remove last cells if they're empty
                            rungController.RemoveEmptyCells();

                            // Validate rung height and ensure that row with index minRow is show on UI
                            ControllerChanges.UpdateRungHeight(rungController);
                            ControllerChanges.BringLadderItemIntoView(rungController, minRow);
                        }
                    },
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var oldConnectionsGet = action.GetFromContext<Dictionary<LadderEntity, Connections>>("newConnections");

                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            // Two passes: every missing element is first created with its new bits
                            // and added, then selection is cleared and all entries are applied and
                            // validated, so each validation already has every recreated element in
                            // the rung.
                            foreach (var connection in oldConnectionsGet)
                            {
                                var ladderElement = rungController.LadderElements.FirstOrDefault(e => e.Entity.Id.Equals(connection.Key.Id));
                                if (ladderElement == null)
                                {
                                    ladderElement = rungController.CreateLadderElementViewModel(connection.Key, true, false, false);
                                    ladderElement.Connections = connection.Value;
                                    rungController.AddLadderElement(ladderElement);
                                }
                            }

                            rungController.PouController.UnselectAllLadderItems();

                            int minRow = -1;

                            foreach (var connection in oldConnectionsGet)
                            {
                                var ladderElement = rungController.LadderElements.FirstOrDefault(e => e.Entity.Id.Equals(connection.Key.Id));
                                if (ladderElement != null)
                                {
                                    ladderElement.Connections = connection.Value;
                                    // Touched elements end up selected after this delegate, while
                                    // the first delegate deselects them.
                                    ladderElement.IsSelected = true;

                                    // On undo operations we have to only validate connections of element
                                    rungController.LadderElements.ValidateConnections(ladderElement);

                                    if (ladderElement.Row < minRow || minRow == -1)
                                    {
                                        minRow = ladderElement.Row;
                                    }
                                }
                            }

                            // On undo operations we have to only validate connections of element
                            foreach (LadderElementViewModel elementViewModel in rungController.LadderElements)
                            {
                                elementViewModel.StoreInitialConnection();
                            }

                            // Remove last cells if they're empty
                            rungController.RemoveEmptyCells();

                            // Validate rung height and ensure that row with index minRow is show on UI
                            ControllerChanges.UpdateRungHeight(rungController);
                            ControllerChanges.BringLadderItemIntoView(rungController, minRow);
                        }
                    },
                        new Dictionary<string, object> { { "rungId", currentRungId }, { "oldConnections", oldConnectionsClone }, { "newConnections", newConnections } });
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Mirror of DrawLine: the first delegate recreates any erased element and restores its old
        /// bits, the second applies the state after erasing. Here the new side is cloned by id and
        /// the old side keeps entity keys, since the first delegate is the one that may rebuild
        /// elements. Unlike DrawLine, an erase with both dictionaries empty is still recorded.
        /// </summary>
        public static void EraseLine(Guid currentRungId, Dictionary<LadderEntity, Connections> oldConnections, Dictionary<LadderEntity, Connections> newConnections)
        {
            MethodsHelper.CheckArgument(() => oldConnections, () => newConnections);

            // Clone old connections for later use(undo operation)
            var newConnectionsClone = newConnections.ToDictionary(newConnection => newConnection.Key.Id, newConnection => newConnection.Value);

            // Create and start transaction
            var transaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesEraseLine);
            try
            {
                transaction.AddChange(
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var dictionaryConnections = action.GetFromContext<Dictionary<LadderEntity, Connections>>("oldConnections");

                        // Get Rung from id
                        var rungController = SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            // Erased elements missing from the rung are rebuilt from their
                            // entities before any bits are applied, so validation below sees them
                            // as neighbours.
                            foreach (var connection in dictionaryConnections)
                            {
                                var ladderElement = rungController.LadderElements.FirstOrDefault(e => e.Entity.Id.Equals(connection.Key.Id));
                                if (ladderElement == null)
                                {
                                    ladderElement = rungController.CreateLadderElementViewModel(connection.Key, true, false, false);
                                    ladderElement.Connections = connection.Value;
                                    rungController.AddLadderElement(ladderElement);
                                }
                            }

                            rungController.PouController.UnselectAllLadderItems();

                            var minRow = -1;

                            // Entries are applied in the reverse of the dictionary's enumeration
                            // order, whereas the matching pass in DrawLine walks them forwards.
                            foreach (var connection in dictionaryConnections.Reverse())
                            {
                                var ladderElement = rungController.LadderElements.FirstOrDefault(e => e.Entity.Id.Equals(connection.Key.Id));
                                if (ladderElement != null)
                                {
                                    ladderElement.Connections = connection.Value;
                                    ladderElement.IsSelected = true;

                                    // On undo operations we have to only validate connections of element
                                    rungController.LadderElements.ValidateConnections(ladderElement);

                                    if (ladderElement.Row < minRow || minRow == -1)
                                    {
                                        minRow = ladderElement.Row;
                                    }
                                }
                            }

                            // On undo operations we have to only validate connections of element
                            foreach (LadderElementViewModel elementViewModel in rungController.LadderElements)
                            {
                                elementViewModel.StoreInitialConnection();
                            }

                            // Remove last cells if they're empty
                            rungController.RemoveEmptyCells();

                            // Validate rung height and ensure that row with index minRow is show on UI
                            ControllerChanges.UpdateRungHeight(rungController);
                            ControllerChanges.BringLadderItemIntoView(rungController, minRow);
                        }
                    },
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var oldConnectionsGet = action.GetFromContext<Dictionary<Guid, Connections>>("newConnections");

                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            var minRow = -1;

                            // Redo erase action should be equals to undo operation on drawing action
                            foreach (var ladderElementViewModel in rungController.LadderElements)
                            {
                                // Only elements whose id is in the post-erase snapshot get their
                                // bits set and are deselected; elements no longer present are not
                                // looked up.
                                if (oldConnectionsGet.ContainsKey(ladderElementViewModel.Entity.Id))
                                {
                                    ladderElementViewModel.IsSelected = false;
                                    ladderElementViewModel.Connections = oldConnectionsGet[ladderElementViewModel.Entity.Id];

                                    // On undo operations we have to only validate connections of element
                                    rungController.LadderElements.ValidateConnections(ladderElementViewModel);

                                    if (ladderElementViewModel.Row < minRow || minRow == -1)
                                    {
                                        minRow = ladderElementViewModel.Row;
                                    }
                                }
                            }

                            // On undo operations we have to only validate connections of element
                            foreach (LadderElementViewModel elementViewModel in rungController.LadderElements)
                            {
                                elementViewModel.StoreInitialConnection();
                            }

                            // Remove last cells if they're empty
                            rungController.RemoveEmptyCells();

                            // Validate rung height and ensure that row with index minRow is show on UI
                            ControllerChanges.UpdateRungHeight(rungController);
                            ControllerChanges.BringLadderItemIntoView(rungController, minRow);
                        }
                    },
                        new Dictionary<string, object> { { "rungId", currentRungId }, { "oldConnections", oldConnections }, { "newConnections", newConnectionsClone } });
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }
        #endregion

        #region Ladder Add/Remove Row

        public static void BeginAddLadderRow()
        {
            _addLadderRowTransaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesAddRow);
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Records row insertion as whole-rung entity snapshots before and after; both delegates
        /// rebuild the rung through ReplaceLadderElements and update the height. When both
        /// snapshots are empty the transaction is aborted instead; either way the field is cleared.
        /// </summary>
        public static void EndAddLadderRow(Guid currentRungId, IList<LadderEntity> oldLadderEntities, IList<LadderEntity> newLadderEntities)
        {
            MethodsHelper.CheckArgument(() => oldLadderEntities, () => newLadderEntities);

            if (oldLadderEntities.Count > 0 || newLadderEntities.Count > 0)
            {
                _addLadderRowTransaction.AddChange(
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var ladderEntities = action.GetFromContext<List<LadderEntity>>("oldEntities");

                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            ReplaceLadderElements(rungController, ladderEntities);
                            ControllerChanges.UpdateRungHeight(rungController);
                        }
                    },
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var ladderEntities = action.GetFromContext<List<LadderEntity>>("newEntities");

                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            ReplaceLadderElements(rungController, ladderEntities);
                            ControllerChanges.UpdateRungHeight(rungController);
                        }
                    },
                    new Dictionary<string, object> { { "rungId", currentRungId }, { "oldEntities", oldLadderEntities }, { "newEntities", newLadderEntities } });

                _addLadderRowTransaction.Commit();
            }
            else
            {
                _addLadderRowTransaction.Abort();
            }

            _addLadderRowTransaction = null;
        }

        public static void BeginRemoveLadderRow()
        {
            _removeLadderRowTransaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesRemoveRow);
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Same snapshot scheme as EndAddLadderRow, for row removal.
        /// </summary>
        public static void EndRemoveLadderRow(Guid currentRungId, IList<LadderEntity> oldLadderEntities, IList<LadderEntity> newLadderEntities)
        {
            MethodsHelper.CheckArgument(() => oldLadderEntities, () => newLadderEntities);

            if (oldLadderEntities.Count > 0 || newLadderEntities.Count > 0)
            {
                _removeLadderRowTransaction.AddChange(
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var ladderEntities = action.GetFromContext<List<LadderEntity>>("oldEntities");

                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            ReplaceLadderElements(rungController, ladderEntities);
                            ControllerChanges.UpdateRungHeight(rungController);
                        }
                    },
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var ladderEntities = action.GetFromContext<List<LadderEntity>>("newEntities");

                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            ReplaceLadderElements(rungController, ladderEntities);
                            ControllerChanges.UpdateRungHeight(rungController);
                        }
                    },
                    new Dictionary<string, object> { { "rungId", currentRungId }, { "oldEntities", oldLadderEntities }, { "newEntities", newLadderEntities } });

                _removeLadderRowTransaction.Commit();
            }
            else
            {
                _removeLadderRowTransaction.Abort();
            }

            _removeLadderRowTransaction = null;
        }

        #endregion

        #region Add/Remove Ladder Column

        public static void BeginInsertLadderColumn()
        {
            _insertLadderColumnTransaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesInsertColumn);
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Records a column insertion at rung level as the whole RungEntity before and after. The
        /// first delegate removes the modified rung from the program tree and adds the earlier one
        /// back at its RungIndex; the second swaps them the other way. Neither argument is
        /// null-checked, and the earlier rung's Id is read on replay.
        /// </summary>
        public static void EndInsertLadderColumn(RungEntity rungBeforeToInsertColumn, RungEntity currentRung)
        {
            _insertLadderColumnTransaction.AddChange(
                action =>
                {
                    var rungBefore = action.GetFromContext<RungEntity>("rungBeforeToInsertColumn");
                    var rungModified = action.GetFromContext<RungEntity>("currentRung");

                    ControllerChanges.SetCurrentRungFromId(rungBefore.Id);

                    // The program id comes from the program unit selected at replay time rather
                    // than being stored with the change, so that unit must be the one holding this
                    // rung.
                    var programId = _programController.SelectedPouController.Pou.Id;
                    ProgramTreeControllerChanges.RemoveRungAction(programId, rungModified);
                    ProgramTreeControllerChanges.AddRungAction(programId, rungBefore, rungBefore.RungIndex);
                },
                action =>
                {
                    var rungBefore = action.GetFromContext<RungEntity>("rungBeforeToInsertColumn");
                    var rungModified = action.GetFromContext<RungEntity>("currentRung");

                    ControllerChanges.SetCurrentRungFromId(rungBefore.Id);

                    var programId = _programController.SelectedPouController.Pou.Id;
                    ProgramTreeControllerChanges.RemoveRungAction(programId, rungBefore);
                    ProgramTreeControllerChanges.AddRungAction(programId, rungModified, rungModified.RungIndex);
                },
                new Dictionary<string, object> { { "rungBeforeToInsertColumn", rungBeforeToInsertColumn }, { "currentRung", currentRung } });

            _insertLadderColumnTransaction.Commit();
            _insertLadderColumnTransaction = null;
        }

        public static void BeginRemoveLadderColumn()
        {
            _removeLadderColumnTransaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesRemoveColumn);
            ControllerChanges.EncapsulateMainValidation();
        }

        /// <summary>
        /// Same rung swap as column insertion, except that the rung is not made current through
        /// SetCurrentRungFromId before the swap.
        /// </summary>
        public static void EndRemoveLadderColumn(RungEntity rungBeforeToRemoveColumn, RungEntity currentRung)
        {
            _removeLadderColumnTransaction.AddChange(
                action =>
                {
                    var rungBefore = action.GetFromContext<RungEntity>("rungBeforeToRemoveColumn");
                    var rungModified = action.GetFromContext<RungEntity>("currentRung");

                    var programId = _programController.SelectedPouController.Pou.Id;
                    ProgramTreeControllerChanges.RemoveRungAction(programId, rungModified);
                    ProgramTreeControllerChanges.AddRungAction(programId, rungBefore, rungBefore.RungIndex);
                },
                action =>
                {
                    var rungBefore = action.GetFromContext<RungEntity>("rungBeforeToRemoveColumn");
                    var rungModified = action.GetFromContext<RungEntity>("currentRung");

                    var programId = _programController.SelectedPouController.Pou.Id;
                    ProgramTreeControllerChanges.RemoveRungAction(programId, rungBefore);
                    ProgramTreeControllerChanges.AddRungAction(programId, rungModified, rungModified.RungIndex);
                },
                new Dictionary<string, object> { { "rungBeforeToRemoveColumn", rungBeforeToRemoveColumn }, { "currentRung", currentRung } });

            _removeLadderColumnTransaction.Commit();
            _removeLadderColumnTransaction = null;
        }
        #endregion

        #region Change Ladder Descriptor

        /// <summary>
        /// Records a descriptor text change on one ladder element with its old and new text; both
        /// delegates go through ChangeLadderDescriptorAction, and the entry's description is
        /// formatted with the element's name.
        /// </summary>
        public static void ChangeLadderDescriptor(Guid rungId, LadderElementViewModel ladderElement, string oldDescriptor, string newDescriptor)
        {
            MethodsHelper.CheckArgument(() => ladderElement);

            using (var transaction = ControllerChanges.TransactionManager.CreateTransaction(string.Format(LocalizationResources.RungControllerChangesChangeDescriptor, GetLadderElementName(ladderElement))))
            {
                transaction.AddChange(
                    UndoLadderDescriptor,
                    RedoLadderDescriptor,
                    new Dictionary<string, object> { { "rungId", rungId }, { "ladderEntity", ladderElement.Entity }, { "oldDescriptor", oldDescriptor }, { "newDescriptor", newDescriptor } });
            }
        }

        private static void UndoLadderDescriptor(ReversibleChange action)
        {
            var rungId = action.GetFromContext<Guid>("rungId");
            var ladderEntity = action.GetFromContext<LadderEntity>("ladderEntity");
            var oldDescriptor = action.GetFromContext<string>("oldDescriptor");

            ChangeLadderDescriptorAction(rungId, ladderEntity, oldDescriptor);
        }

        private static void RedoLadderDescriptor(ReversibleChange action)
        {
            var rungId = action.GetFromContext<Guid>("rungId");
            var ladderEntity = action.GetFromContext<LadderEntity>("ladderEntity");
            var newDescriptor = action.GetFromContext<string>("newDescriptor");

            ChangeLadderDescriptorAction(rungId, ladderEntity, newDescriptor);
        }

        /// <summary>
        /// Finds the element by entity id, selects it and writes the text to the property matching
        /// its kind: comparison expression for comparators, operation expression for operators,
        /// descriptor for jumps and calls, otherwise the device-based descriptor. An element that
        /// is none of the first three must be a DeviceBasedLadderElementViewModel, or the cast
        /// throws InvalidCastException. An unknown rung or element leaves everything unchanged.
        /// </summary>
        private static void ChangeLadderDescriptorAction(Guid rungId, LadderEntity ladderEntity, string newDescriptor)
        {
            RungController rungController = SetCurrentRungFromId(rungId);
            if (rungController != null)
            {
                var ladderItemViewModel = rungController.LadderElements.FirstOrDefault(ladder => ladder.Entity.Id == ladderEntity.Id);

                if (ladderItemViewModel != null)
                {
                    ladderItemViewModel.IsSelected = true;
                    if (ladderItemViewModel.IsComparator)
                    {
                        ((LadderComparatorViewModel)ladderItemViewModel).ComparisonExpression = newDescriptor;
                    }
                    else if (ladderItemViewModel.IsOperator)
                    {
                        ((LadderOperatorViewModel)ladderItemViewModel).OperationExpression = newDescriptor;
                    }
                    else if (ladderItemViewModel.IsJumpOrCall)
                    {
                        ((LadderJumpOrCallViewModel)ladderItemViewModel).Descriptor = newDescriptor;
                    }
                    else
                    {
                        ((DeviceBasedLadderElementViewModel)ladderItemViewModel).Descriptor = newDescriptor;
                    }
                }
            }
        }

        #endregion

        #region Change ForExpression

        /// <summary>
        /// Same pattern as the descriptor change, for the expression of a For element; the entry
        /// reuses the descriptor description text.
        /// </summary>
        public static void ChangeLadderForExpression(Guid rungId, LadderForViewModel ladderForElement, string oldExpression, string newExpression)
        {
            MethodsHelper.CheckArgument(() => ladderForElement);

            using (var transaction = ControllerChanges.TransactionManager.CreateTransaction(string.Format(LocalizationResources.RungControllerChangesChangeDescriptor, GetLadderElementName(ladderForElement))))
            {
                transaction.AddChange(
                    UndoLadderForExpression,
                    RedoLadderForExpression,
                    new Dictionary<string, object> { { "rungId", rungId }, { "ladderEntity", ladderForElement.Entity }, { "oldExpression", oldExpression }, { "newExpression", newExpression } });
            }
        }

        private static void UndoLadderForExpression(ReversibleChange action)
        {
            var rungId = action.GetFromContext<Guid>("rungId");
            var ladderEntity = action.GetFromContext<LadderEntity>("ladderEntity");
            var oldDescriptor = action.GetFromContext<string>("oldExpression");

            ChangeLadderForExpressionAction(rungId, ladderEntity, oldDescriptor);
        }

        private static void RedoLadderForExpression(ReversibleChange action)
        {
            var rungId = action.GetFromContext<Guid>("rungId");
            var ladderEntity = action.GetFromContext<LadderEntity>("ladderEntity");
            var newDescriptor = action.GetFromContext<string>("newExpression");

            ChangeLadderForExpressionAction(rungId, ladderEntity, newDescriptor);
        }

        /// <summary>
        /// Only a LadderForViewModel is updated: the expression is written to its entity and
        /// CleanCurrentViewModel runs afterwards. An element of any other type found under that id
        /// is left alone without a log entry.
        /// </summary>
        private static void ChangeLadderForExpressionAction(Guid rungId, LadderEntity ladderEntity, string newExpression)
        {
            RungController rungController = SetCurrentRungFromId(rungId);
            if (rungController != null)
            {
                var ladderItemViewModel = rungController.LadderElements.FirstOrDefault(ladder => ladder.Entity.Id == ladderEntity.Id);

                if (ladderItemViewModel != null)
                {
                    var ladderFor = ladderItemViewModel as LadderForViewModel;
                    if (ladderFor != null)
                    {
                        ladderFor.IsSelected = true;
                        ladderFor.Entity.ForExpression = newExpression;
                        ladderFor.CleanCurrentViewModel();
                    }
                }
            }
        }
        #endregion

        #region Move Ladder Element between Rung

        /// <summary>
        /// Captures the source rung and the element's prior entity once per move: while a
        /// between-rung move is pending, further calls keep the first capture.
        /// EndAddingLadderElements detects the pending move through the field set here.
        /// </summary>
        internal static void BeginMoveLadderElementBetweenRung(Guid previousRung, LadderEntity previousEntity)
        {
            if (_moveLadderBetweenRungTransaction == null)
            {
                _moveLadderBetweenRungTransaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesMoveLadderElementFromRung);
                _previousRungId = previousRung;
                _previousEntity = previousEntity;
            }
        }

        /// <summary>
        /// Commits the between-rung move as one change that takes the element out of one rung and
        /// puts it into the other. The context gets the destination rung id, the source id and
        /// entity captured by Begin, and the moved entity. Afterwards the transaction field and
        /// _previousEntity are cleared, while _previousRungId keeps its value until the next Begin
        /// overwrites it.
        /// </summary>
        internal static void EndMoveLadderElementBetweenRung(Guid currentRung, LadderEntity movedEntity)
        {
            _moveLadderBetweenRungTransaction.AddChange(action =>
                                                            {
                                                                var currentRungId = action.GetFromContext<Guid>("currentRung");
                                                                var previousRungId = action.GetFromContext<Guid>("previousRung");
                                                                var previousEntity = action.GetFromContext<LadderEntity>("previousEntity");
                                                                var movedLadderElement = action.GetFromContext<LadderEntity>("movedEntity");

                                                                // First delegate: previousRungController resolves to
                                                                // the destination rung (the currentRung key) and
                                                                // rungController to the source rung; the element is
                                                                // taken from the destination and re-inserted into
                                                                // the source at the captured prior row and column,
                                                                // then selected and scrolled into view.
                                                                var previousRungController = ((IlLadderController)ControllerChanges.ProgramController.SelectedPouController).GetRungController(currentRungId);
                                                                var rungController = ControllerChanges.SetCurrentRungFromId(previousRungId);

                                                                var removedElement = rungController != null ? previousRungController.LadderElements.FirstOrDefault(e => e.Entity.Id == movedLadderElement.Id) : null;
                                                                if (removedElement != null)
                                                                {
                                                                    // Remove element from rung. Do not use removedElement.Delete() because we don't want 
                                                                    // to let this change be registered by transactions manager
                                                                    previousRungController.RemoveElement(removedElement);

                                                                    // Change element position
                                                                    removedElement.Entity.Row = previousEntity.Row;
                                                                    // The same entity object is repositioned and wrapped
                                                                    // in a fresh view model, so its id and other data
                                                                    // move with it.
                                                                    removedElement.Entity.Column = previousEntity.Column;

                                                                    var addedElement = rungController.CreateLadderElementViewModel(removedElement.Entity, true, true, true);
                                                                    rungController.AddLadderElement(addedElement);
                                                                    addedElement.IsFloating = false;

                                                                    rungController.PouController.UnselectAllLadderItems();
                                                                    addedElement.IsSelected = true;
                                                                    ControllerChanges.UpdateRungHeight(rungController);
                                                                    ControllerChanges.BringLadderItemIntoView(rungController, addedElement.Row);
                                                                }
                                                            },
                                                        action =>
                                                            {
                                                                var currentRungId = action.GetFromContext<Guid>("currentRung");
                                                                var previousRungId = action.GetFromContext<Guid>("previousRung");
                                                                var movedLadderElement = action.GetFromContext<LadderEntity>("movedEntity");

                                                                // Second delegate: here previousRungController is
                                                                // the source rung and rungController the
                                                                // destination, matching the direction of the
                                                                // original move.
                                                                var previousRungController = ((IlLadderController)ControllerChanges.ProgramController.SelectedPouController).GetRungController(previousRungId);
                                                                var rungController = ControllerChanges.SetCurrentRungFromId(currentRungId);

                                                                var removedElement = rungController != null ? previousRungController.LadderElements.FirstOrDefault(e => e.Entity.Id == movedLadderElement.Id) : null;
                                                                if (removedElement != null)
                                                                {
                                                                    // Remove element from rung. Do not use removedElement.Delete() because we don't want 
                                                                    // to let this change be registered by transactions manager
                                                                    previousRungController.RemoveElement(removedElement);

                                                                    // A placeholder cell of type NoRepresentation keeps
                                                                    // the removed element's row, column and connections,
                                                                    // so the connections that passed through that cell
                                                                    // remain in the source rung.
                                                                    var previousCell = new LadderCell
                                                                                           {
                                                                                               Row = removedElement.Row,
                                                                                               Column = removedElement.Column,
                                                                                               Connection = removedElement.Connections,
                                                                                               LadderProgramElement = new LadderProgramElement(ProgramElementTypes.NoRepresentation)
                                                                                           };

                                                                    var addedPreviousElement = previousRungController.AddNewElement(previousCell, false);
                                                                    addedPreviousElement.IsFloating = false;

                                                                    // Change position to the previous entity
                                                                    removedElement.Entity.Row = movedLadderElement.Row;
                                                                    removedElement.Entity.Column = movedLadderElement.Column;

                                                                    var addedElement = rungController.CreateLadderElementViewModel(removedElement.Entity, true, true, true);
                                                                    rungController.AddLadderElement(addedElement);
                                                                    addedElement.IsFloating = false;

                                                                    rungController.PouController.UnselectAllLadderItems();
                                                                    addedElement.IsSelected = true;
                                                                    ControllerChanges.UpdateRungHeight(rungController);
                                                                    ControllerChanges.BringLadderItemIntoView(rungController, addedElement.Row);
                                                                }
                                                            }, new Dictionary<string, object>
                                                                                                      {
                                                                                                          { "movedEntity", movedEntity },
                                                                                                          { "currentRung", currentRung },
                                                                                                          { "previousRung", _previousRungId }, 
                                                                                                          { "previousEntity", _previousEntity },
                                                                                                      });

            _moveLadderBetweenRungTransaction.Commit();

            _moveLadderBetweenRungTransaction = null;
            _previousEntity = null;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Replaces ladderentites within rung
        /// </summary>
        /// <param name="rungController">Rung</param>
        /// <param name="ladderEntities">New ladder entities</param>
        private static void ReplaceLadderElements(RungController rungController, IEnumerable<LadderEntity> ladderEntities)
        {
            // Rebuilds a rung from an entity list: clears it, creates view models, bulk-adds all
            // but the last and appends their entities to the rung entity, then adds the last one
            // on its own through AddLadderElement. The last entity is therefore treated as the
            // final element, and the list must be non-empty because Last throws
            // InvalidOperationException on an empty sequence.
            rungController.ClearLadder();

            List<LadderElementViewModel> ladderElements = ladderEntities.Select(entity => rungController.CreateLadderElementViewModel(entity, true, true, false)).ToList();

            LadderElementViewModel finalElement = ladderElements.Last();
            ladderElements.Remove(finalElement);

            // Bulk-added elements are position-checked together, and their entities are pushed to
            // rungController.Entity.LadderElements here; the final element's entity is not
            // appended in this method.
            rungController.LadderElements.Add(ladderElements);
            rungController.ValidateItemsPosition(ladderElements);
            foreach (LadderElementViewModel ladderElement in ladderElements)
            {
                rungController.Entity.LadderElements.Add(ladderElement.Entity);
            }

            rungController.AddLadderElement(finalElement);
            rungController.ValidateItemsPosition(new List<LadderElementViewModel> { finalElement });
            // With every element in place, all connections are re-snapshotted, the rung's debug
            // messages are cleared and the main program validation runs.
            foreach (LadderElementViewModel elementViewModel in rungController.LadderElements)
            {
                elementViewModel.StoreInitialConnection();
            }

            // Clear message for removed elements
            ServiceLocator.Current.GetInstance<IDebugMessageService>().ClearRungMessages(rungController);
            ControllerChanges.ProgramValidationService.RunMainValidation();
        }

        /// <summary>
        /// Applies one instruction-line edit at serial number line. It inserts newText there when
        /// insertNewLine is set or no line has that number; otherwise it ends editing on the
        /// existing line and either deletes it (newText empty) or overwrites its text. E.g. undoing
        /// an added line (oldText empty) passes text "" with insertNewLine false, so the line is
        /// deleted; undoing a deleted line (newText empty) passes insertNewLine true and the old
        /// text is inserted back.
        /// </summary>
        private static void CreateOrModifyInstruction(RungController rungController, int line, string newText, bool insertNewLine)
        {
            var textOfIlToDelete = rungController.InstructionLines.FirstOrDefault(e => e.SerialNumber == line);
            
            if (insertNewLine || textOfIlToDelete == null)
            {
                rungController.InsertInstructions(line, new[] { newText });
            }
            else
            {
                if (textOfIlToDelete.IsEditing)
                {
                    textOfIlToDelete.IsEditing = false;
                }

                if (string.IsNullOrEmpty(newText))
                {
                    rungController.RemoveInstructions(new List<InstructionLineViewModel> { textOfIlToDelete });
                }
                else
                {
                    textOfIlToDelete.InstText = newText;
                }
            }
        }

        #endregion

        /// <summary>
        /// Records an edit of one instruction line as its serial number with old and new text. The
        /// description is "remove" when newText is empty, else "add" when oldText is empty, else
        /// "modify"; with both empty the remove check, which runs last, wins.
        /// </summary>
        public static void ModifyInstructionLine(Guid currentRungId, int line, string oldText, string newText)
        {
            var description = LocalizationResources.RungControllerChangesModifyIL;
            if (string.IsNullOrEmpty(oldText))
            {
                description = LocalizationResources.RungControllerChangesAddIL;
            }
            if (string.IsNullOrEmpty(newText))
            {
                description = LocalizationResources.RungControllerChangesRemoveIL;
            }

            using (var transaction = ControllerChanges.TransactionManager.CreateTransaction(description))
            {
                transaction.AddChange(
                    action =>
                    {
                        // First delegate: writes the old text back at the same line, with
                        // insertNewLine true exactly when the new text is blank, meaning the edit
                        // had deleted the line. Empty lines are dropped both before the edit and
                        // after it.
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var ilLine = action.GetFromContext<int>("line");
                        var text = action.GetFromContext<string>("oldText");
                        var newTxt = action.GetFromContext<string>("newText");

                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            rungController.RemoveEmptyLines();
                            CreateOrModifyInstruction(rungController, ilLine, text, string.IsNullOrWhiteSpace(newTxt));

                            // RaiseLabelChanged fires when IlHelper.NeedToValidateLabel accepts
                            // either the old or the new text, so edits in either direction are
                            // covered.
                            if (IlHelper.NeedToValidateLabel(newTxt) || IlHelper.NeedToValidateLabel(oldText))
                            {
                                rungController.RaiseLabelChanged();
                            }

                            // Set fake selection on previous instruction element to keep item selected to make it editable
                            ControllerChanges.BringInstructionLineIntoView(rungController, ilLine);

                            rungController.RemoveEmptyLines();
                            // After this step the rung has at least one instruction line: an empty
                            // rung gets one inserted at 0, otherwise ReArrange(0) runs over the
                            // remaining lines.
                            if (rungController.InstructionLines.Count == 0)
                            {
                                rungController.InsertInstruction(0);
                            }
                            else
                            {
                                rungController.ReArrange(0);
                            }

                            ControllerChanges.UpdateRungHeight(rungController);
                        }
                    },
                    action =>
                    {
                        // Second delegate: same steps with the texts swapped, writing the new text
                        // and inserting a line when the old text was blank, meaning the edit had
                        // added it.
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var ilLine = action.GetFromContext<int>("line");
                        var text = action.GetFromContext<string>("newText");
                        var oldTxt = action.GetFromContext<string>("oldText");

                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            rungController.RemoveEmptyLines();
                            CreateOrModifyInstruction(rungController, ilLine, text, string.IsNullOrWhiteSpace(oldTxt));

                            if (IlHelper.NeedToValidateLabel(text) || IlHelper.NeedToValidateLabel(oldText))
                            {
                                rungController.RaiseLabelChanged();
                            }

                            // Set fake selection on previous instruction element to keep item selected to make it editable
                            ControllerChanges.BringInstructionLineIntoView(rungController, ilLine);

                            rungController.RemoveEmptyLines();
                            if (rungController.InstructionLines.Count == 0)
                            {
                                rungController.InsertInstruction(0);
                            }
                            else
                            {
                                rungController.ReArrange(0);
                            }

                            ControllerChanges.UpdateRungHeight(rungController);
                        }
                    },
                    new Dictionary<string, object> { { "rungId", currentRungId }, { "line", line }, { "oldText", oldText }, { "newText", newText } });
            }
        }

        /// <summary>
        /// Records a comment change on one instruction line; both delegates drop empty lines, find
        /// the line by serial number, set the stored comment when found and scroll to that line. A
        /// missing line only skips the assignment.
        /// </summary>
        public static void ModifyInstructionComment(Guid currentRungId, int line, string oldComment, string newComment)
        {
            using (var transaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesModifyInstructionComment))
            {
                transaction.AddChange(action =>
                {
                    var rungId = action.GetFromContext<Guid>("rungId");
                    var ilLine = action.GetFromContext<int>("line");
                    var comment = action.GetFromContext<string>("oldComment");

                    var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                    if (rungController != null)
                    {
                        rungController.RemoveEmptyLines();
                        var il = rungController.InstructionLines.FirstOrDefault(e => e.SerialNumber == ilLine);
                        if (il != null)
                        {
                            il.Comment = comment;
                        }

                        // Set fake selection on previous instruction element to keep item selected to make it editable
                        ControllerChanges.BringInstructionLineIntoView(rungController, ilLine);
                    }
                },
                action =>
                {
                    var rungId = action.GetFromContext<Guid>("rungId");
                    var ilLine = action.GetFromContext<int>("line");
                    var comment = action.GetFromContext<string>("newComment");

                    var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                    if (rungController != null)
                    {
                        rungController.RemoveEmptyLines();
                        var il = rungController.InstructionLines.FirstOrDefault(e => e.SerialNumber == ilLine);
                        if (il != null)
                        {
                            il.Comment = comment;
                        }

                        // Set fake selection on previous instruction element to keep item selected to make it editable
                        ControllerChanges.BringInstructionLineIntoView(rungController, ilLine);
                    }
                },
                new Dictionary<string, object> { { "rungId", currentRungId }, { "line", line }, { "oldComment", oldComment }, { "newComment", newComment } });
            }
        }

        /// <summary>
        /// Used before re-inserting removed lines: deletes the line at serial number 0 whose text
        /// is exactly "LD" under an invariant-culture comparison, if there is one, then drops empty
        /// lines.
        /// </summary>
        private static void RemoveFirstAndEmptyLines(RungController rungController)
        {
            var tagInstruction = rungController.InstructionLines.FirstOrDefault(
                i => i.SerialNumber == 0 && i.InstText.Equals("LD", StringComparison.InvariantCulture));

            // Remove LD instruction from list if it exists
            if (tagInstruction != null)
            {
                rungController.RemoveInstructions(new List<InstructionLineViewModel> { tagInstruction });
            }

            // Remove last linebreak
            rungController.RemoveEmptyLines();
        }

        /// <summary>
        /// Opens the instruction-line removal transaction; the list is only null-checked here, and
        /// EndRemoveInstructionLine receives it again.
        /// </summary>
        public static void BeginRemoveInstructionLine(Guid currentRungId, IList<Tuple<int, string, string>> instructions)
        {
            MethodsHelper.CheckArgument(() => instructions);
            _removeInstructionLine = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesRemoveIL);
        }

        public static void EndRemoveInstructionLine(Guid currentRungId, IList<Tuple<int, string, string>> instructions)
        {
            // Each tuple is (serial number, text, comment); entries with blank text are dropped
            // and the rest sorted by ascending serial number, e.g. (5,"A",""), (2,"",""),
            // (3,"B","c") give (3,"B","c"), (5,"A",""). If nothing is left the transaction is
            // aborted and cleared.
            var lines = instructions.Where(e => !string.IsNullOrWhiteSpace(e.Item2)).Select(instructionLine => instructionLine).OrderBy(e => e.Item1).ToList();

            if (lines.Count == 0)
            {
                _removeInstructionLine.Abort();
                _removeInstructionLine = null;
                return;
            }

            _removeInstructionLine.AddChange(
                action =>
                {
                    var rungId = action.GetFromContext<Guid>("rungId");
                    var ils = action.GetFromContext<List<Tuple<int, string, string>>>("lines");

                    var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                    if (rungController != null)
                    {
                        // First delegate: lines are re-inserted in ascending order so each returns
                        // to its original serial number; a non-empty comment is appended after a
                        // tab, e.g. (3,"B","c") inserts "B\tc" at 3. It then scrolls to the first
                        // restored line.
                        RemoveFirstAndEmptyLines(rungController);

                        foreach (var instructionLine in ils)
                        {
                            var text = instructionLine.Item2;

                            if (!string.IsNullOrEmpty(instructionLine.Item3))
                            {
                                text += '\t' + instructionLine.Item3;
                            }

                            rungController.InsertInstructions(instructionLine.Item1, new[] { text });
                            if (IlHelper.NeedToValidateLabel(text))
                            {
                                rungController.RaiseLabelChanged();
                            }
                        }

                        rungController.RemoveEmptyLines();
                        rungController.ReArrange(0);

                        ControllerChanges.BringInstructionLineIntoView(rungController, ils.First().Item1);
                        ControllerChanges.UpdateRungHeight(rungController);
                    }
                },
                action =>
                {
                    var rungId = action.GetFromContext<Guid>("rungId");
                    var ils = action.GetFromContext<List<Tuple<int, string, string>>>("lines");

                    var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                    if (rungController != null)
                    {
                        // Second delegate: the current lines at the stored serial numbers are
                        // collected, ordered from the highest number down and removed in one call;
                        // the label check is taken before removal while their texts are still
                        // readable.
                        var options = ils.Select(tuple => rungController.InstructionLines.FirstOrDefault(i => i.SerialNumber == tuple.Item1)).OrderByDescending(e => e.SerialNumber).ToList();

                        var needToValidateLabel = options.Any(i => IlHelper.NeedToValidateLabel(i.InstText));

                        rungController.RemoveEmptyLines();
                        rungController.RemoveInstructions(options);
                        rungController.RemoveEmptyLines();

                        ControllerChanges.UpdateRungHeight(rungController);
                        if (needToValidateLabel)
                        {
                            rungController.RaiseLabelChanged();
                        }
                    }
                },
                new Dictionary<string, object> { { "rungId", currentRungId }, { "lines", lines } });

            _removeInstructionLine.Commit();
            _removeInstructionLine = null;
        }

        /// <summary>
        /// Records pasted instruction lines as a start serial number and the pasted texts. The
        /// first delegate removes the lines numbered startIndex through startIndex + count - 1,
        /// e.g. start 2 with 3 lines removes 2, 3 and 4, skipping numbers with no line. The second
        /// inserts the texts at startIndex again, rearranges and scrolls there.
        /// </summary>
        public static void PasteInstructionLine(Guid currentRungId, int startIndex, string[] instructions)
        {
            MethodsHelper.CheckArgument(() => instructions);

            using (var transaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesPasteIL))
            {
                transaction.AddChange(
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var index = action.GetFromContext<int>("startIndex");
                        var lines = action.GetFromContext<string[]>("lines");

                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            rungController.RemoveEmptyLines();

                            var options = new List<InstructionLineViewModel>();
                            for (int i = index; i < index + lines.Length; i++)
                            {
                                var instructionLine = rungController.InstructionLines.FirstOrDefault(l => l.SerialNumber == i);
                                if (instructionLine != null)
                                {
                                    options.Add(instructionLine);
                                }
                            }

                            // The label check runs before removal, so it reads the texts of the
                            // lines being deleted.
                            var needToValidateLabel = options.Any(i => IlHelper.NeedToValidateLabel(i.InstText));

                            rungController.RemoveInstructions(options);
                            rungController.RemoveEmptyLines();

                            ControllerChanges.UpdateRungHeight(rungController);
                            if (needToValidateLabel)
                            {
                                rungController.RaiseLabelChanged();
                            }
                        }
                    },
                    action =>
                    {
                        var rungId = action.GetFromContext<Guid>("rungId");
                        var index = action.GetFromContext<int>("startIndex");
                        var lines = action.GetFromContext<string[]>("lines");

                        var rungController = ControllerChanges.SetCurrentRungFromId(rungId);
                        if (rungController != null)
                        {
                            var needToValidateLabel = lines.Any(IlHelper.NeedToValidateLabel);
                            
                            rungController.RemoveEmptyLines();
                            rungController.InsertInstructions(index, lines);
                            rungController.ReArrange(0);
                            if (needToValidateLabel)
                            {
                                rungController.RaiseLabelChanged();
                            }

                            ControllerChanges.BringInstructionLineIntoView(rungController, index);
                            ControllerChanges.UpdateRungHeight(rungController);
                        }
                    },
                    new Dictionary<string, object> { { "rungId", currentRungId }, { "startIndex", startIndex }, { "lines", instructions } });
            }
        }

        public static void BeginCutIl()
        {
            // Opens the cut transaction; EndCutIl commits it, and the two calls bracket one cut
            // gesture.
            _cutIlTransaction = TransactionManager.CreateTransaction(LocalizationResources.RungControllerChangesCutIL);
        }

        public static void EndCutIl()
        {
            // Commits only; the field is not reset here, so the next BeginCutIl replaces it.
            _cutIlTransaction.Commit();
        }

        public static void BeginChangeRungLabel(bool isLabelindex)
        {
            // The flag picks between the index and type descriptions for the pending label change.
            string description = isLabelindex
                                     ? LocalizationResources.ProgramControllerChangesChangeRungLabelIndex
                                     : LocalizationResources.ProgramControllerChangesChangeRungLabelType;

            _changeRungLabel = ControllerChanges.TransactionManager.CreateTransaction(description);
        }

        /// <summary>
        /// Finishes a label change opened by BeginChangeRungLabel: the change is recorded and
        /// committed only when the caller marks it valid and at least one label is non-empty,
        /// otherwise the transaction is aborted. E.g. "" to "" aborts, "" to "X" commits; the field
        /// is cleared either way.
        /// </summary>
        public static void ChangeRungLabel(RungEntity rungEntity, string previousLabel, string futureLabel, bool isValidTransaction)
        {
            MethodsHelper.CheckArgument(() => rungEntity);

            // Always occurs, means transaction was being created when previous text different than futureText
            if (isValidTransaction && (!String.IsNullOrEmpty(previousLabel) || !String.IsNullOrEmpty(futureLabel)))
            {
                _changeRungLabel.AddChange(UndoChangeRungLabel,
                                           RedoChangeRungLabel,
                                           new Dictionary<string, object>
                                               {
                                                   { "rungEntity", rungEntity },
                                                   { "previousLabel", previousLabel },
                                                   { "futureLabel", futureLabel }
                                               });
                _changeRungLabel.Commit();
            }
            else
            {
                // No need occur
                _changeRungLabel.Abort();
            }

            _changeRungLabel = null;
        }

        private static void UndoChangeRungLabel(ReversibleChange action)
        {
            var rungEntity = action.GetFromContext<RungEntity>("rungEntity");
            var previousLabel = action.GetFromContext<string>("previousLabel");

            ChangeRungLabelAction(rungEntity, previousLabel);
        }

        private static void RedoChangeRungLabel(ReversibleChange action)
        {
            var rungEntity = action.GetFromContext<RungEntity>("rungEntity");
            var futureLabel = action.GetFromContext<string>("futureLabel");

            ChangeRungLabelAction(rungEntity, futureLabel);
        }

        private static void ChangeRungLabelAction(RungEntity rungEntity, string newLabel)
        {
            // The label goes to the controller returned by GetSelectedRungController right after
            // SetCurrentRungFromId for this rung; IsEnable is false during that call and set back
            // to true afterwards, while the name and comment actions below write the rung entity
            // directly instead.
            ControllerChanges.SetCurrentRungFromId(rungEntity.Id);
            ControllerChanges.TransactionManager.IsEnable = false;
            _programController.GetSelectedRungController().UndoRedoChangeLabel(newLabel);
            ControllerChanges.TransactionManager.IsEnable = true;
        }

        /// <summary>
        /// Records a rung rename with both names; the transition flag only picks the description.
        /// Replay writes the stored name straight to the rung entity when the rung is found.
        /// </summary>
        public static void RenameRung(RungEntity rungEntity, string previousName, string futureName, bool isTransitionRung)
        {
            MethodsHelper.CheckArgument(() => rungEntity);

            var description = isTransitionRung ? LocalizationResources.ProgramControllerChangesRenameTransition : LocalizationResources.ProgramControllerChangesRenameRung;

            using (UndoRedoTransaction commandTransaction = ControllerChanges.TransactionManager.CreateTransaction(description))
            {
                commandTransaction.AddChange(UndoRenameRung,
                                             RedoRenameRung,
                                             new Dictionary<string, object> { { "rungEntity", rungEntity }, { "previousName", previousName }, { "futureName", futureName } });
            }
        }

        private static void UndoRenameRung(ReversibleChange action)
        {
            var rungEntity = action.GetFromContext<RungEntity>("rungEntity");
            var previousName = action.GetFromContext<string>("previousName");

            RenameRungAction(rungEntity, previousName);
        }

        private static void RedoRenameRung(ReversibleChange action)
        {
            var rungEntity = action.GetFromContext<RungEntity>("rungEntity");
            var futureName = action.GetFromContext<string>("futureName");

            RenameRungAction(rungEntity, futureName);
        }

        private static void RenameRungAction(RungEntity rungEntity, string name)
        {
            RungController rungController = SetCurrentRungFromId(rungEntity.Id);
            if (rungController != null)
            {
                rungController.Entity.Name = name;
            }
        }

        /// <summary>
        /// Same pattern as the rename, applied to the rung's main comment.
        /// </summary>
        public static void ChangeRungComment(RungEntity rungEntity, string previousComment, string futureComment)
        {
            MethodsHelper.CheckArgument(() => rungEntity);

            using (UndoRedoTransaction commandTransaction = ControllerChanges.TransactionManager.CreateTransaction(LocalizationResources.ProgramControllerChangesChangeRungComment))
            {
                commandTransaction.AddChange(UndoChangeRungComment,
                                             RedoChangeRungComment,
                                             new Dictionary<string, object> { { "rungEntity", rungEntity }, { "previousComment", previousComment }, { "futureComment", futureComment } });
            }
        }

        private static void UndoChangeRungComment(ReversibleChange action)
        {
            var rungEntity = action.GetFromContext<RungEntity>("rungEntity");
            var previousComment = action.GetFromContext<string>("previousComment");

            ChangeRungCommentAction(rungEntity, previousComment);
        }
        
        private static void RedoChangeRungComment(ReversibleChange action)
        {
            var rungEntity = action.GetFromContext<RungEntity>("rungEntity");
            var futureComment = action.GetFromContext<string>("futureComment");

            ChangeRungCommentAction(rungEntity, futureComment);
        }

        private static void ChangeRungCommentAction(RungEntity rungEntity, string comment)
        {
            RungController rungController = SetCurrentRungFromId(rungEntity.Id);
            if (rungController != null)
            {
                rungController.Entity.MainComment = comment;
            }
        }
    }
}
