/*
 * Splits a set of ladder grid entities into an equivalent part on the left and a no-equivalent
 * part on the right, then rewires the grid with generated connectors and placeholder blocks so
 * that parts from several decompositions can be joined. Each instance wraps a mutable entity list.
 * The constructor builds view models once, and the link searches run over them. The calls must
 * come in this order: InitializeDecompositionItems on every decomposition, then
 * BuildEquivalentLadderEntity, then MergeDecompositions, then ShiftPassiveDecompositions, because
 * each step reads what the one before it wrote: the linked items, the two split lists, and
 * _connectionEntity. PopFacticeFunctionBlock splits and pads a single decomposition that has no
 * function block. The factice descriptor list and the internal connection dictionary are appended
 * to, so instances built with the same objects continue one shared numbering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Decomposition
{
    /// <summary>
    /// This class is for LD/FBD decompositions.
    /// </summary>
    public class SimpleLadderDecomposition
    {
        /// <summary>
        /// View models are created once in the constructor from the initial entities; entities
        /// added later (connectors, connections, placeholder blocks) never get one, so
        /// GetLinkedElement only ever searches the original grid.
        /// </summary>
        private readonly IList<LadderElementViewModel> _ladderElementsViewModel;
        /// <summary>
        /// All the LadderEntities.
        /// </summary>
        private readonly List<LadderEntity> _ladderEntities;
        /// <summary>
        /// The ladder entities equivalent in structured text.
        /// </summary>
        private readonly List<LadderEntity> _equivalentEntities;
        /// <summary>
        /// The ladder entities without equivalent in structured text.
        /// </summary>
        private readonly List<LadderEntity> _noEquivalentEntities;
        /// <summary>
        /// Connection entity.
        /// </summary>
        private LadderEntity _connectionEntity;
        /// <summary>
        /// The internal connection addresses.
        /// </summary>
        private Dictionary<string, List<string>> _internalConnectionAddresses;
        /// <summary>
        /// List of factice function blocks inserted by this class.
        /// </summary>
        private List<string> _facticeFunctionBlocks;
        /// <summary>
        /// The current decomposition linked items.
        /// </summary>
        private KeyValuePair<int, IEnumerable<LadderElementViewModel>> _currentDecompositionLinkedItems;

        /// <summary>
        /// Gets the order.
        /// </summary>
        public int Order { get; private set; }

        /// <summary>
        /// Gets the ladder entities.
        /// </summary>
        public List<LadderEntity> LadderEntities
        {
            get
            {
                // Returns the live list, not a copy; other decompositions add entities to it
                // through this property in ShiftPassiveDecompositions.
                return _ladderEntities;
            }
        }

        /// <summary>
        /// Gets the equivalent entities.
        /// </summary>
        public List<LadderEntity> EquivalentEntities
        {
            get
            {
                // Live list: CompleteVerticalConnection removes entities through this property, so
                // removals change the decomposition itself.
                return _equivalentEntities;
            }
        }

        /// <summary>
        /// Gets the no equivalent entities.
        /// </summary>
        public List<LadderEntity> NoEquivalentEntities
        {
            get
            {
                // Live list that AddConnectorForMerge shifts one column right on every call.
                return _noEquivalentEntities;
            }
        }

        /// <summary>
        /// Gets the other entities.
        /// </summary>
        public List<LadderEntity> OtherEntities
        {
            get
            {
                // Entities that are in neither the equivalent nor the no-equivalent list, such as
                // linked-search leftovers, placeholder blocks, and connections added next to an
                // existing function block; a new list is built on every read.
                return ResultingEntities.Except(_noEquivalentEntities).ToList();
            }
        }

        /// <summary>
        /// Gets the resulting entities.
        /// </summary>
        public IEnumerable<LadderEntity> ResultingEntities
        {
            get
            {
                // Builds a new list on every read, and Except also drops duplicates; queries over
                // it therefore work on a snapshot, so entities added to LadderEntities during such
                // a loop are not visited, while column changes made to the listed objects still
                // show through.
                return _ladderEntities.Except(_equivalentEntities).ToList();
            }
        }

        /// <summary>
        /// Gets a value indicating whether has function block.
        /// </summary>
        public bool HasFunctionBlock
        {
            get
            {
                // Evaluated on every read, so it turns true as soon as an entity whose type passes
                // IsFunctionBlock is added to the list.
                return _ladderEntities.Any(l => l.ElementType.IsFunctionBlock());
            }
        }

        /// <summary>
        /// Gets the current decomposition linked items.
        /// </summary>
        public KeyValuePair<int, IEnumerable<LadderElementViewModel>> CurrentDecompositionLinkedItems
        {
            get
            {
                // The key is the row of the root element and the value is the linked view models;
                // this stays default(0, null) until InitializeDecompositionItems runs, and
                // BuildEquivalentLadderEntity calls Min on the value, so initialization must come
                // first for every decomposition involved.
                return _currentDecompositionLinkedItems;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleLadderDecomposition"/> class.
        /// </summary>
        /// <param name="ladderEntities">The ladder entities.</param>
        /// <param name="order">The order.</param>
        public SimpleLadderDecomposition(List<LadderEntity> ladderEntities, int order)
            : this(ladderEntities, order, new List<string>(), new Dictionary<string, List<string>>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleLadderDecomposition"/> class.
        /// </summary>
        /// <param name="ladderEntities">The ladder entities.</param>
        /// <param name="order">The order.</param>
        /// <param name="facticeFunctionBlocks">The factice function blocks.</param>
        public SimpleLadderDecomposition(List<LadderEntity> ladderEntities, int order, List<string> facticeFunctionBlocks)
            : this(ladderEntities, order, facticeFunctionBlocks, new Dictionary<string, List<string>>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleLadderDecomposition"/> class.
        /// </summary>
        /// <param name="ladderEntities">The ladder entities.</param>
        /// <param name="order">The order.</param>
        /// <param name="internalConnectionAddresses">The internal connection.</param>
        public SimpleLadderDecomposition(List<LadderEntity> ladderEntities, int order, Dictionary<string, List<string>> internalConnectionAddresses)
            : this(ladderEntities, order, new List<string>(), internalConnectionAddresses)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleLadderDecomposition"/> class.
        /// </summary>
        /// <param name="ladderEntities">The ladder entities.</param>
        /// <param name="order">The order.</param>
        /// <param name="facticeFunctionBlocks">The factice function blocks.</param>
        /// <param name="internalConnectionAddresses">The internal connection.</param>
        public SimpleLadderDecomposition(List<LadderEntity> ladderEntities, int order, List<string> facticeFunctionBlocks, Dictionary<string, List<string>> internalConnectionAddresses)
        {
            // The list, the factice descriptor list and the dictionary are kept by reference, so
            // every change made here is visible to the caller and to other decompositions built
            // with the same objects.
            _ladderEntities = ladderEntities;
            _internalConnectionAddresses = internalConnectionAddresses;
            Order = order;
            _facticeFunctionBlocks = facticeFunctionBlocks;

            // Both split lists start empty; BuildEquivalentLadderEntity or
            // InsertConnectorForFacticeFunctionBlock fills them.
            _equivalentEntities = new List<LadderEntity>();
            _noEquivalentEntities = new List<LadderEntity>();

            _ladderElementsViewModel = new List<LadderElementViewModel>();
            foreach (var ladderEntity in _ladderEntities)
            {
                _ladderElementsViewModel.Add(new LadderElementViewModel(ladderEntity, null, false));
            }
        }

        /// <summary>
        /// Pops the factice function block.
        /// </summary>
        public void PopFacticeFunctionBlock()
        {
            // Only a decomposition without a function block gets padded: the grid is cut at the
            // first qualifying column, a connector goes right after the cut, and a placeholder
            // block is placed just right of that connector.
            if (!HasFunctionBlock)
            {
                var connectionEntity = InsertConnectorForFacticeFunctionBlock();
                // AddFacticeFunctionBlock takes the row first and then the column, so the
                // connector's cell is passed in that order.
                var facticeFunctionBlock = AddFacticeFunctionBlock(connectionEntity.Row, connectionEntity.Column);
                if (facticeFunctionBlock != null)
                {
                    // The number comes from the shared list's count; with two descriptors already
                    // recorded, this one becomes "%TM-3" and is then appended, so the next one
                    // becomes "%TM-4".
                    facticeFunctionBlock.Descriptor = string.Format("%TM-{0}", _facticeFunctionBlocks.Count + 1);
                    _facticeFunctionBlocks.Add(facticeFunctionBlock.Descriptor);
                }
            }
        }

        /// <summary>
        /// Initializes the decomposition items.
        /// </summary>
        /// <param name="tempAddress">Ths temporary address.</param>
        public void InitializeDecompositionItems(string tempAddress)
        {
            // GetLinkedElement uses First, so an InvalidOperationException is thrown when no
            // original entity has a descriptor equal to tempAddress.
            _currentDecompositionLinkedItems = GetLinkedElement(tempAddress);
        }
        
        /// <summary>
        /// Builds the equivalent ladder entity.
        /// </summary>
        /// <param name="decompositions">The decompositions.</param>
        /// <param name="tempAddress">The temp address.</param>
        public void BuildEquivalentLadderEntity(IEnumerable<SimpleLadderDecomposition> decompositions, string tempAddress)
        {
            // Snapshot of each other decomposition's linked items; Dictionary.Add throws
            // ArgumentException if the same decomposition appears twice in the sequence.
            var allLinkedItems = new Dictionary<SimpleLadderDecomposition, KeyValuePair<int, IEnumerable<LadderElementViewModel>>>();
            foreach (var d in decompositions)
            {
                allLinkedItems.Add(d, d.CurrentDecompositionLinkedItems);
            }
            
            // Column span of this decomposition's linked items; the right edge counts the width,
            // so a two-cell block at column 3 ends at column 4. Min and Max throw on an empty set.
            var minColumn = _currentDecompositionLinkedItems.Value.Min(l => l.Column);
            var maxColumn = _currentDecompositionLinkedItems.Value.Max(l => l.Column + l.ElementType.GetWidth() - 1);

            // Finds the first column where every item starting there is one cell wide and where
            // either every item ending there links up or down, or exactly one item ends there and
            // links both left and right. If no column qualifies, the cut stays at 0.
            var columnEquivalentStart = 0;
            for (int i = minColumn; i <= maxColumn; i++)
            {
                var currentColumnItems = from l in _currentDecompositionLinkedItems.Value where l.Column == i select l;
                var currentColumnItemsEnd = from l in _currentDecompositionLinkedItems.Value where l.Column + l.Width - 1 == i select l;

                if (currentColumnItems.All(c => c.Width == 1))
                {
                    // All returns true on an empty sequence, so a column where nothing ends still
                    // qualifies when its starting items are narrow. For example, a lone contact
                    // with left and right links in the first column makes that column the cut.
                    if (currentColumnItemsEnd.All(c => (c.Connections & Connections.ConnectionBottom) == Connections.ConnectionBottom || (c.Connections & Connections.ConnectionTop) == Connections.ConnectionTop) || (currentColumnItemsEnd.Count() == 1 && (currentColumnItemsEnd.First().Connections & Connections.ConnectionLeft) == Connections.ConnectionLeft && (currentColumnItemsEnd.First().Connections & Connections.ConnectionRight) == Connections.ConnectionRight))
                    {
                        columnEquivalentStart = i;
                        break;
                    }
                }
            }
            
            // Everything starting at or before the cut becomes equivalent, both here and in each
            // other decomposition at the same column numbers, so all parts are cut at one column;
            // if the cut is 0 and the span starts further right, nothing is added.
            for (int i = minColumn; i <= columnEquivalentStart; i++)
            {
                foreach (var currentColumnItem in (from l in _currentDecompositionLinkedItems.Value where l.Column == i select l).ToList())
                {
                    // FindLadderEntity maps the view model's entity back to the list entity and
                    // returns null when nothing matches.
                    _equivalentEntities.Add(FindLadderEntity(LadderEntities, currentColumnItem.Entity));
                }
                
                foreach (var id in allLinkedItems)
                {
                    var currentId = id.Value;
                    var currentIdItems = currentId.Value;

                    foreach (var currentColumnItem in (from l in currentIdItems where l.Column == i select l).ToList())
                    {
                        id.Key._equivalentEntities.Add(FindLadderEntity(id.Key.LadderEntities, currentColumnItem.Entity));
                    }
                }
            }

            // Linked items left of the cut were already taken, so the rest of the linked set
            // becomes no-equivalent; entities outside the linked set go to neither list and so
            // appear in OtherEntities.
            foreach (var currentColumnItem in _currentDecompositionLinkedItems.Value.ToList())
            {
                var ladderEntity = FindLadderEntity(LadderEntities, currentColumnItem.Entity);
                if (!_equivalentEntities.Contains(ladderEntity))
                {
                    _noEquivalentEntities.Add(ladderEntity);
                }
            }

            // The same split is applied to each other decomposition, using that decomposition's
            // own entity list and lists.
            foreach (var id in allLinkedItems)
            {
                var currentId = id.Value;
                var currentIdItems = currentId.Value;

                foreach (var currentColumnItem in currentIdItems.ToList())
                {
                    var ladderEntity = FindLadderEntity(id.Key.LadderEntities, currentColumnItem.Entity);
                    if (!id.Key._equivalentEntities.Contains(ladderEntity))
                    {
                        id.Key._noEquivalentEntities.Add(ladderEntity);
                    }
                }
            }
        }
        
        /// <summary>
        /// Merges all decompositions.
        /// </summary>
        /// <param name="decompositions">The decompositions.</param>
        public void MergeDecompositions(IEnumerable<SimpleLadderDecomposition> decompositions)
        {
            // Collects the descriptors of the other decompositions' connectors, which are
            // registered under this decomposition's connector at the end.
            List<string> facticeConnectionAddresses = new List<string>();

            // InsertConnectorForMerge takes Max over the equivalent list and throws when it is
            // empty, so BuildEquivalentLadderEntity must already have filled it.
            _connectionEntity = InsertConnectorForMerge();
            // The group number is the dictionary count plus one. With two groups already
            // registered and two other decompositions, the connectors become "%MW-3:X0" here, then
            // "%MW-3:X1" and "%MW-3:X2".
            _connectionEntity.Descriptor = string.Format("%MW-{0}:X{1}", _internalConnectionAddresses.Count() + 1, 0);

            // Returns null when this decomposition already has a function block, in which case no
            // placeholder is numbered.
            var facticeFunctionBlock = AddFacticeFunctionBlock(_connectionEntity.Row, _connectionEntity.Column);
            if (facticeFunctionBlock != null)
            {
                facticeFunctionBlock.Descriptor = string.Format("%TM-{0}", _facticeFunctionBlocks.Count + 1);
                _facticeFunctionBlocks.Add(facticeFunctionBlock.Descriptor);
            }

            foreach (var dc in decompositions)
            {
                // Calls the private method on the other instance, so its entity list and split
                // lists change.
                var connectionEntity = dc.InsertConnectorForMerge();

                connectionEntity.Descriptor = string.Format("%MW-{0}:X{1}", _internalConnectionAddresses.Count() + 1, facticeConnectionAddresses.Count + 1);
                facticeConnectionAddresses.Add(connectionEntity.Descriptor);

                facticeFunctionBlock = dc.AddFacticeFunctionBlock(connectionEntity.Row, connectionEntity.Column);
                if (facticeFunctionBlock != null)
                {
                    // Numbered from this instance's list rather than the other decomposition's, so
                    // one sequence continues across the whole merge.
                    facticeFunctionBlock.Descriptor = string.Format("%TM-{0}", _facticeFunctionBlocks.Count + 1);
                    _facticeFunctionBlocks.Add(facticeFunctionBlock.Descriptor);
                }
            }

            // Registers the group under this connector's descriptor; Dictionary.Add throws if that
            // key already exists.
            _internalConnectionAddresses.Add(_connectionEntity.Descriptor, facticeConnectionAddresses);
        }

        /// <summary>
        /// Shifts the passive decompositions.
        /// </summary>
        /// <param name="decompositions">The decompositions.</param>
        public void ShiftPassiveDecompositions(IEnumerable<SimpleLadderDecomposition> decompositions)
        {
            // _connectionEntity is set only by MergeDecompositions; calling this method earlier
            // throws NullReferenceException.
            var maxColumn = _connectionEntity.Column;

            foreach (var decomposition in decompositions)
            {
                // Only resulting entities that reach past the merge column are moved; the query
                // source is a snapshot, so connections added in the loop are not revisited.
                var minLadderEntityAux = from l in decomposition.ResultingEntities where l.Column + l.ElementType.GetWidth() - 1 > maxColumn select l;
                foreach (var l in minLadderEntityAux)
                {
                    // Entities fed from the left need their incoming link kept across the new gap.
                    if ((l.ChosenConnection & Connections.ConnectionLeft) == Connections.ConnectionLeft)
                    {
                        // An entity that starts right after the merge column leaves a left-right
                        // Connection in its old cell and moves one cell right. For example, with
                        // the merge connector at column 4, a contact at column 5 gets a connection
                        // at column 5 and moves to column 6.
                        if (l.Column == maxColumn + 1)
                        {
                            var connectionEntity = new LadderEntity
                            {
                                ChosenConnection = Connections.ConnectionLeft | Connections.ConnectionRight,
                                Row = l.Row,
                                Column = l.Column,
                                ElementType = ProgramElementTypes.Connection,
                                ElementName = ProgramElementTypes.Connection.ToString().ToUpperInvariant()
                            };

                            decomposition.LadderEntities.Add(connectionEntity);
                            l.Column += 1;
                            continue;
                        }

                        // A wide element that starts at or before the merge column but ends just
                        // after it is not moved; instead a Connection carrying its links is placed
                        // right after it, and the element itself is reduced to left-right links.
                        if (l.Column + l.ElementType.GetWidth() - 1 == maxColumn + 1)
                        {
                            var connectionEntity = new LadderEntity
                            {
                                ChosenConnection = l.ChosenConnection,
                                Row = l.Row,
                                Column = l.Column + l.ElementType.GetWidth() - 1 + 1,
                                ElementType = ProgramElementTypes.Connection,
                                ElementName = ProgramElementTypes.Connection.ToString().ToUpperInvariant()
                            };

                            decomposition.LadderEntities.Add(connectionEntity);
                            l.ChosenConnection = Connections.ConnectionLeft | Connections.ConnectionRight;
                            continue;
                        }

                        // Every other left-linked entity simply shifts one column.
                        l.Column += 1;
                        continue;
                    }

                    // Entities without a left link also shift one column, with nothing filled in
                    // behind them.
                    l.Column += 1;
                }
            }
        }

        /// <summary>
        /// Gets the linked element.
        /// </summary>
        /// <param name="tempAddress">The temp address.</param>
        /// <returns>A KeyValuePair of linked items.</returns>
        private KeyValuePair<int, IEnumerable<LadderElementViewModel>> GetLinkedElement(string tempAddress)
        {
            // The searches below are given this copied list, so the field's view model list is not
            // what they receive.
            var allLadderElementViewModels = _ladderElementsViewModel.ToList();
            var linkedItems = new List<LadderElementViewModel>();

            // The root is the first view model whose entity descriptor equals tempAddress; First
            // throws when there is none.
            var rootItem = allLadderElementViewModels.First(l => l.Entity.Descriptor == tempAddress);
            linkedItems.Add(rootItem);

            // linkedItems is passed to the right search together with the root, and what it holds
            // afterwards decides the cut column below.
            ProgramConverter.IncrementalRightSearch(allLadderElementViewModels, linkedItems, rootItem, Connections.ConnectionRight, false, false);

            var matchingModules = new List<LadderElementViewModel>();
            int maxColumn;
            // If any linked item is a function block, the cut is the column just before the first
            // such item in list order, not necessarily the leftmost one; a block at column 5 gives
            // 4. Otherwise the cut is the rightmost end column.
            if (linkedItems.Any(e => e.ElementType.IsFunctionBlock()))
            {
                maxColumn = linkedItems.First(e => e.ElementType.IsFunctionBlock()).Column - 1;
            }
            else
            {
                maxColumn = linkedItems.Max(i => i.Column + i.ElementType.GetWidth() - 1);
            }

            // Items ending exactly at the cut seed the left searches; each seed is added to
            // matchingModules once, before its search runs.
            var currentColumnItems = from e in linkedItems where e.Column + e.ElementType.GetWidth() - 1 == maxColumn select e;
            foreach (var element in currentColumnItems)
            {
                if (!matchingModules.Contains(element))
                {
                    matchingModules.Add(element);
                }

                ProgramConverter.IncrementalLeftSearch(allLadderElementViewModels, matchingModules, element, Connections.ConnectionLeft, false, false);
            }

            // Distinct removes repeats that several overlapping left searches may add; the key is
            // the root's row.
            return new KeyValuePair<int, IEnumerable<LadderElementViewModel>>(rootItem.Row, matchingModules.Distinct());
        }

        /// <summary>
        /// Finds the ladder entity
        /// </summary>
        /// <param name="ladderEntities">The ladder entities.</param>
        /// <param name="ladderEntity">The ladder entity.</param>
        /// <returns>The ladder entity.</returns>
        private LadderEntity FindLadderEntity(IEnumerable<LadderEntity> ladderEntities, LadderEntity ladderEntity)
        {
            // Matches with the two-argument Equals overload of LadderEntity; returns null when no
            // entity matches.
            return ladderEntities.FirstOrDefault(l => l.Equals(ladderEntity, false));
        }

        /// <summary>
        /// Inserts the connector for merge.
        /// </summary>
        /// <returns>The inserted connecter.</returns>
        private LadderEntity InsertConnectorForMerge()
        {
            // Max throws when there are no equivalent entities.
            var maxColumnEquivalentItems = _equivalentEntities.Max(l => l.Column + l.ElementType.GetWidth() - 1); //Coluna mais à direito da parte equivalente
            var equivalentEntities = from l in _equivalentEntities where l.Column + l.ElementType.GetWidth() - 1 == maxColumnEquivalentItems && (l.ChosenConnection & Connections.ConnectionRight) == Connections.ConnectionRight select l; //Blocos com final na direita na parte equivalente
            // The topmost right-linked equivalent entity at the right edge fixes the insertion
            // row; First throws when none of the edge entities has a right link.
            var insertionRow = equivalentEntities.OrderBy(l => l.Row).First().Row;
            var insertionColumn = maxColumnEquivalentItems + 1;

            // With one edge entity, a single call shifts the no-equivalent part one column right
            // and places a Connector at the insertion cell.
            if (equivalentEntities.Count() == 1)
            {
                AddConnectorForMerge(insertionColumn, insertionRow, true, false);
            }
            else
            {
                // These lists are captured before the two calls below; they hold the same objects,
                // so the right-side members end up two columns further right once both calls have
                // shifted them.
                var equivalentEntitiesAtInsertionColumns = EquivalentEntities.Where(e => e.Column + e.ElementType.GetWidth() - 1 == insertionColumn - 1).ToList(); //Blocos no insertionColumn na parte equivalente
                var noEquivalentEntitiesAtInsertionColumns = NoEquivalentEntities.Where(e => e.Column == insertionColumn).ToList(); //Blocos no insertionColumn na parte não-equivalente

                // The first call adds a Connection after each right-linked edge entity on every
                // row and puts it into the no-equivalent list. The second call shifts those
                // connections to insertionColumn+1 and adds the Connector on the insertion row,
                // where CompleteVerticalConnection then looks for them.
                AddConnectorForMerge(insertionColumn, insertionRow, false, false);
                AddConnectorForMerge(insertionColumn, insertionRow, true, false);

                CompleteVerticalConnection(insertionColumn, equivalentEntitiesAtInsertionColumns, noEquivalentEntitiesAtInsertionColumns);
            }

            // Returns the Connector in the insertion cell; First throws when no entity sits there.
            return LadderEntities.First(l => l.Column == insertionColumn && l.Row == insertionRow);
        }
        
        /// <summary>
        /// Inserts connector for factice function block.
        /// </summary>
        /// <returns>The connection entity.</returns>
        private LadderEntity InsertConnectorForFacticeFunctionBlock()
        {
            // Runs the same column scan as BuildEquivalentLadderEntity, but over ResultingEntities
            // with ChosenConnection and GetWidth instead of view-model values; Min throws when
            // there are no resulting entities.
            var minColumn = ResultingEntities.Min(l => l.Column);
            var maxColumn = ResultingEntities.Max(l => l.Column + l.ElementType.GetWidth() - 1);

            var column = 0;
            for (int i = minColumn; i <= maxColumn; i++)
            {
                var currentColumnItems = from l in ResultingEntities where l.Column == i select l;
                var currentColumnItemsEnd = from l in ResultingEntities where l.Column + l.ElementType.GetWidth() - 1 == i select l;
                if (currentColumnItems.All(c => c.ElementType.GetWidth() == 1))
                {
                    if (currentColumnItemsEnd.All(c => (c.ChosenConnection & Connections.ConnectionBottom) == Connections.ConnectionBottom || (c.ChosenConnection & Connections.ConnectionTop) == Connections.ConnectionTop) || (currentColumnItemsEnd.Count() == 1 && (currentColumnItemsEnd.First().ChosenConnection & Connections.ConnectionLeft) == Connections.ConnectionLeft && (currentColumnItemsEnd.First().ChosenConnection & Connections.ConnectionRight) == Connections.ConnectionRight))
                    {
                        column = i;
                        break;
                    }
                }
            }

            // Right-linked entities ending at the cut; First throws when there are none, for
            // example when no column qualified and nothing ends at column 0.
            var connectorsAtColumn = from l in ResultingEntities where l.Column + l.ElementType.GetWidth() - 1 == column && (l.ChosenConnection & Connections.ConnectionRight) == Connections.ConnectionRight select l;
            var insertionRow = connectorsAtColumn.OrderBy(l => l.Row).First().Row;
            var insertionColumn = column + 1;

            // Here the split is purely positional: everything at or right of the insertion column
            // becomes no-equivalent and everything else becomes equivalent, appended to whatever
            // the lists already hold.
            _noEquivalentEntities.AddRange(LadderEntities.Where(l => l.Column >= insertionColumn));
            _equivalentEntities.AddRange(LadderEntities.Except(_noEquivalentEntities));

            // One edge entity gets a single Connection on the insertion row. Several get the same
            // two-call sequence as InsertConnectorForMerge, except that the second call puts a
            // Connection rather than a Connector in the insertion cell.
            if (connectorsAtColumn.Count() == 1)
            {
                AddConnectorForMerge(insertionColumn, insertionRow, false, true);
            }
            else
            {
                var equivalentEntitiesAtInsertionColumns = EquivalentEntities.Where(e => e.Column + e.ElementType.GetWidth() - 1 == insertionColumn - 1).ToList(); //Blocos no insertionColumn na parte equivalente
                var noEquivalentEntitiesAtInsertionColumns = NoEquivalentEntities.Where(e => e.Column == insertionColumn).ToList(); //Blocos no insertionColumn na parte não-equivalente

                AddConnectorForMerge(insertionColumn, insertionRow, false, false);
                AddConnectorForMerge(insertionColumn, insertionRow, false, true);

                CompleteVerticalConnection(insertionColumn, equivalentEntitiesAtInsertionColumns, noEquivalentEntitiesAtInsertionColumns);
            }

            // The returned cell is the one PopFacticeFunctionBlock places the placeholder beside;
            // First throws when the cell is empty.
            return LadderEntities.First(l => l.Column == insertionColumn && l.Row == insertionRow);
        }
        
        /// <summary>
        /// Adds the fictice function block.
        /// </summary>
        /// <param name="insertionRow">The insertion row.</param>
        /// <param name="insertionColumn">The insertion column.</param>
        /// <returns>The ladder entity inserted.</returns>
        private LadderEntity AddFacticeFunctionBlock(int insertionRow, int insertionColumn)
        {
            // Returning null makes callers skip numbering, so a decomposition holds at most the
            // block it already has.
            if (HasFunctionBlock)
            {
                return null;
            }

            // Makes room by shifting resulting entities at or right of the insertion column by the
            // FunctionBlock width, except the connector in the insertion cell. For example, with
            // the connector at row 1, column 3, other entities from column 3 onward move right and
            // the block goes to column 4.
            foreach (var l in ResultingEntities.Where(r => r.Column >= insertionColumn))
            {
                if (l.Row != insertionRow || l.Column != insertionColumn)
                {
                    l.Column += ProgramElementTypes.FunctionBlock.GetWidth();
                }
            }

            // The placeholder stands as a timer (named %TM-n below), so the element factory gives it
            // the one input and one output its branches are found from.
            var ladderEntity = new LadderEntity
            {
                ChosenConnection = Connections.ConnectionLeft | Connections.ConnectionRight,
                Row = insertionRow,
                Column = insertionColumn + 1,
                ElementType = ProgramElementTypes.TimerBlock,
                ElementName = ProgramElementTypes.FunctionBlock.ToString().ToUpperInvariant()
            };

            // Added only to the entity list, not to either split list, so it is counted among
            // OtherEntities.
            LadderEntities.Add(ladderEntity);
            return ladderEntity;
        }

        /// <summary>
        /// Each call first shifts every no-equivalent entity one column right and then fills the
        /// cell after each right-linked equivalent entity ending at insertionColumn-1. With
        /// forMerge it places a Connector only on the insertion row, with forFacticeFunctionBlock a
        /// Connection only on that row, and with neither a Connection on every such row. forMerge
        /// takes precedence, and new cells join the no-equivalent list, so a later call shifts them
        /// too.
        /// </summary>
        private void AddConnectorForMerge(int insertionColumn, int insertionRow, bool forMerge, bool forFacticeFunctionBlock)
        {
            foreach (var l in _noEquivalentEntities)
            {
                l.Column += 1;
            }

            // ToList takes a snapshot, so the entities added in the loop are not iterated.
            var equivalentEntitiesAtInsertionColumns = _equivalentEntities.Where(e => e.Column + e.ElementType.GetWidth() - 1 == insertionColumn - 1).ToList(); //Blocos no insertionColumn na parte equivalente
            foreach (var l in equivalentEntitiesAtInsertionColumns.ToList())
            {
                if ((l.ChosenConnection & Connections.ConnectionRight) == Connections.ConnectionRight)
                {
                    if (forMerge)
                    {
                        if (l.Row == insertionRow)
                        {
                            var connectionEntity = new LadderEntity
                            {
                                ChosenConnection = Connections.ConnectionLeft | Connections.ConnectionRight,
                                Row = l.Row,
                                Column = l.Column + l.ElementType.GetWidth() - 1 + 1,
                                ElementType = ProgramElementTypes.Connector,
                                ElementName = ProgramElementTypes.Connector.ToString().ToUpperInvariant()
                            };

                            _noEquivalentEntities.Add(connectionEntity);
                            LadderEntities.Add(connectionEntity);
                        }
                    }
                    else if (forFacticeFunctionBlock)
                    {
                        if (l.Row == insertionRow)
                        {
                            var connectionEntity = new LadderEntity
                            {
                                ChosenConnection = Connections.ConnectionLeft | Connections.ConnectionRight,
                                Row = l.Row,
                                Column = l.Column + l.ElementType.GetWidth() - 1 + 1,
                                ElementType = ProgramElementTypes.Connection,
                                ElementName = ProgramElementTypes.Connection.ToString().ToUpperInvariant()
                            };

                            _noEquivalentEntities.Add(connectionEntity);
                            LadderEntities.Add(connectionEntity);
                        }
                    }
                    else
                    {
                        var connectionEntity = new LadderEntity
                        {
                            ChosenConnection = Connections.ConnectionLeft | Connections.ConnectionRight,
                            Row = l.Row,
                            Column = l.Column + l.ElementType.GetWidth() - 1 + 1,
                            ElementType = ProgramElementTypes.Connection,
                            ElementName = ProgramElementTypes.Connection.ToString().ToUpperInvariant()
                        };

                        _noEquivalentEntities.Add(connectionEntity);
                        LadderEntities.Add(connectionEntity);
                    }
                }
            }

            // When a function block exists, each row it spans whose right-linked OtherEntities
            // neighbour ends just left of it gets a Connection in the block's column; then the
            // entities right of the block and the block itself move one column. For example, a
            // block at column 4 over rows 0 and 1 leaves connections at column 4 and moves to
            // column 5.
            if (HasFunctionBlock)
            {
                var functionBlock = LadderEntities.First(l => l.ElementType.IsFunctionBlock());
                var functionBlockStart = functionBlock.Row;
                var functionBlockEnd = functionBlock.Row + ProgramElementTypeHelper.GetHeight(functionBlock) - 1;

                for (int i = functionBlockStart; i <= functionBlockEnd; i++)
                {
                    var module = OtherEntities.FirstOrDefault(e => e.Row == i && e.Column + e.ElementType.GetWidth() - 1 == functionBlock.Column - 1);
                    if (module != null && (module.ChosenConnection & Connections.ConnectionRight) == Connections.ConnectionRight)
                    {
                        var connectionEntity = new LadderEntity
                        {
                            ChosenConnection = Connections.ConnectionLeft | Connections.ConnectionRight,
                            Row = i,
                            Column = functionBlock.Column,
                            ElementType = ProgramElementTypes.Connection,
                            ElementName = ProgramElementTypes.Connection.ToString().ToUpperInvariant()
                        };

                        LadderEntities.Add(connectionEntity);
                    }
                }

                // The new connections sit exactly at the block's column, not beyond it, so this
                // shift leaves them in place.
                foreach (var ladderEntity in OtherEntities.Where(l => l.Column > functionBlock.Column))
                {
                    ladderEntity.Column += 1;
                }

                functionBlock.Column += 1;
            }
        }

        /// <summary>
        /// Adds the connector for factice function block.
        /// </summary>
        /// <param name="insertionColumn">The column.</param>
        /// <param name="insertionRow">The row.</param>
        /// <returns>a connection entity.</returns>
        private LadderEntity AddConnectorForFacticeFunctionBlock(int insertionColumn, int insertionRow)
        {
            // Resulting entities that reach past insertionColumn all move one column right; one
            // starting at insertionColumn+1 on the insertion row first leaves a Connection in its
            // old cell. Returns that connection, or null when no entity on that row qualifies.
            LadderEntity connectionEntity = null;

            // ResultingEntities is a snapshot, so the connection added inside the loop is not
            // shifted with the others.
            foreach (var ladderEntity in ResultingEntities.Where(e => e.Column + e.ElementType.GetWidth() - 1 > insertionColumn))
            {
                if (ladderEntity.Column == insertionColumn + 1)
                {
                    if (ladderEntity.Row == insertionRow)
                    {
                        connectionEntity = new LadderEntity
                        {
                            ChosenConnection = Connections.ConnectionLeft | Connections.ConnectionRight,
                            Row = ladderEntity.Row,
                            Column = ladderEntity.Column,
                            ElementType = ProgramElementTypes.Connection,
                            ElementName = ProgramElementTypes.Connection.ToString().ToUpperInvariant()
                        };

                        LadderEntities.Add(connectionEntity);
                    }

                    ladderEntity.Column += 1;
                }
                else
                {
                    // Decomposition passive : recaler par la droit
                    ladderEntity.Column += 1;
                }
            }

            return connectionEntity;
        }

        /// <summary>
        /// Completes the vertical connection.
        /// </summary>
        /// <param name="insertionColumn">The insertion column.</param>
        /// <param name="leftItems">The left items.</param>
        /// <param name="rightItems">The right items.</param>
        private void CompleteVerticalConnection(int insertionColumn, IEnumerable<LadderEntity> leftItems, IEnumerable<LadderEntity> rightItems)
        {
            // rightItems must be non-empty, or Min throws. This first pass walks the rows spanned
            // by the right items and turns cells at insertionColumn+1 into a vertical run that
            // copies the links of each left item.
            var minRowNoEquivalent = rightItems.Min(i => i.Row);
            var maxRowNoEquivalent = rightItems.Max(i => i.Row + ProgramElementTypeHelper.GetHeight(i) - 1);

            for (int i = minRowNoEquivalent; i <= maxRowNoEquivalent; i++)
            {
                // Only rows where some left item ends are rewritten; other rows in the span are
                // left untouched.
                var moduleLeft = leftItems.FirstOrDefault(l => l.Row + ProgramElementTypeHelper.GetHeight(l) - 1 == i);
                if (moduleLeft != null)
                {
                    var elementTypeAux = ProgramElementTypes.VerticalConnection;
                    if (i == minRowNoEquivalent)
                    {
                        elementTypeAux = ProgramElementTypes.Connection;
                    }

                    var chosenConnection = moduleLeft.ChosenConnection;

                    // The top cell loses its top link, the other cells lose their left link, and
                    // the bottom cell loses its bottom link. For example, with right items over
                    // rows 0 to 2 and left items ending at rows 0 and 1 with L|R|B and L|R|T, row
                    // 0 becomes a Connection with L|R|B and row 1 a VerticalConnection with R|T.
                    if (i == minRowNoEquivalent)
                    {
                        chosenConnection &= ~Connections.ConnectionTop;
                    }
                    else
                    {
                        chosenConnection &= ~Connections.ConnectionLeft;
                    }

                    if (i == maxRowNoEquivalent)
                    {
                        chosenConnection &= ~Connections.ConnectionBottom;
                    }

                    var lba = _noEquivalentEntities.FirstOrDefault(l => l.Row == i && l.Column == insertionColumn + 1);
                    if (lba != null)
                    {
                        lba.ElementName = elementTypeAux.ToString().ToUpperInvariant();
                        lba.ElementType = elementTypeAux;
                        lba.ChosenConnection = chosenConnection;
                    }
                    else
                    {
                        // When no no-equivalent cell exists there, a Clone of the left item is
                        // placed two columns to its right and added only to the entity list.
                        var ladderEntityClone = moduleLeft.Clone();
                        ladderEntityClone.Column = ladderEntityClone.Column + 2;
                        LadderEntities.Add(ladderEntityClone);
                    }
                }
            }

            // This second pass trims the left items themselves. It runs after the first pass has
            // copied their links, so those copies keep the untrimmed values.
            var minRowEquivalent = leftItems.Min(i => i.Row);
            var maxRowEquivalent = leftItems.Max(i => i.Row + ProgramElementTypeHelper.GetHeight(i) - 1);
            // The outermost rows among left items that have a left link; Min and Max throw when
            // none of them has one.
            var extremeBeginConnectionRow = leftItems.Where(l => (l.ChosenConnection & Connections.ConnectionLeft) == Connections.ConnectionLeft).Min(i => i.Row);
            var extremeEndConnectionRow = leftItems.Where(l => (l.ChosenConnection & Connections.ConnectionLeft) == Connections.ConnectionLeft).Max(i => i.Row + ProgramElementTypeHelper.GetHeight(i) - 1);

            for (int i = minRowEquivalent; i <= maxRowEquivalent; i++)
            {
                var entity = leftItems.FirstOrDefault(l => l.Row + ProgramElementTypeHelper.GetHeight(l) - 1 == i);
                if (entity != null)
                {
                    // Only the top row keeps its right link, so a single horizontal link leaves
                    // this column.
                    if (i != minRowEquivalent)
                    {
                        entity.ChosenConnection &= ~Connections.ConnectionRight;
                    }

                    // Left items outside the left-linked range are removed from both lists;
                    // leftItems is a separate list, so the loop is unaffected. For example, with
                    // items on rows 0 to 3 and left links only on rows 1 and 2, rows 0 and 3 are
                    // removed, row 1 loses Top and row 2 loses Bottom.
                    if (i < extremeBeginConnectionRow)
                    {
                        EquivalentEntities.Remove(entity);
                        LadderEntities.Remove(entity);
                    }
                    else if (i == extremeBeginConnectionRow)
                    {
                        entity.ChosenConnection &= ~Connections.ConnectionTop;
                    }

                    if (i == extremeEndConnectionRow)
                    {
                        entity.ChosenConnection &= ~Connections.ConnectionBottom;
                    }
                    else if (i > extremeEndConnectionRow)
                    {
                        EquivalentEntities.Remove(entity);
                        LadderEntities.Remove(entity);
                    }
                }
            }
        }
    }
}
