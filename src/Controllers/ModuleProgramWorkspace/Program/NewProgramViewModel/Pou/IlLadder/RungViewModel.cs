/*
 * Wraps a rung entity for the editor: it mirrors the rung's name, index and main comment in both
 * directions, and reshapes the rung's ladder grid by adding empty cells or removing unused
 * columns. The constructor copies the entity's values and subscribes to the entity's and its own
 * PropertyChanged events. Entity changes are pushed into the matching properties and followed by
 * SetClean, while the view model's own notifications write values back into the entity. Call
 * UnsubscribeEvent to detach both handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder
{
    public class RungViewModel : DirtyViewModelBase, IReleaseEvent
    {
        /// <summary>
        /// The wrapped entity; display name, prefix and displayed index are always computed from
        /// it, not from the mirrored fields below.
        /// </summary>
        readonly RungEntity _rungEntity;
        /// <summary>
        /// Fixed at construction; selects transition or IL/ladder formatting for Prefix and
        /// DisplayedRungIndex.
        /// </summary>
        readonly PouType _parentPouType;
        int _rungIndex;
        /// <summary>
        /// Local copies of entity values, filled in the constructor and kept in step by the two
        /// change handlers.
        /// </summary>
        string _mainComment = string.Empty;
        string _name = string.Empty;

        /// <summary>
        /// Only stored and notified here; nothing in this class sets these flags.
        /// </summary>
        bool _hasInvalidChanges;
        bool _hasPendingChanges;

        #region [events]

        #region [renaming event]

        /// <summary>
        /// Raised before a new name is stored; a handler that sets Cancel leaves the name unchanged
        /// and suppresses all three notifications.
        /// </summary>
        public event EventHandler<PropertyChangingCancelEventArgs> Renaming;

        #endregion

        #endregion

        #region [properties]

        public RungEntity RungEntity
        {
            get { return _rungEntity; }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    // The proposed value travels in the args so handlers can inspect it before
                    // deciding to cancel.
                    var actionArgs = new PropertyChangingCancelEventArgs(value);
                    var onPropertyChanging = Renaming;
                    if (onPropertyChanging != null)
                        onPropertyChanging(this, actionArgs);

                    if (!actionArgs.Cancel)
                    {
                        _name = value;
                        // Name is raised first: the handler subscribed in the constructor copies
                        // it into the entity, so the Prefix and DisplayedName notifications that
                        // follow read the updated entity.
                        OnPropertyChanged("Name");
                        OnPropertyChanged("Prefix");
                        OnPropertyChanged("DisplayedName");
                    }
                }
            }
        }

        public int RungIndex
        {
            get { return _rungIndex; }
            set
            {
                if (_rungIndex != value)
                {
                    _rungIndex = value;
                    OnPropertyChanged("RungIndex");
                    OnPropertyChanged("Prefix");
                    OnPropertyChanged("DisplayedName");
                    OnPropertyChanged("DisplayedRungIndex");
                }
            }
        }

        public string DisplayedName
        {
            get
            {
                // Reads the entity rather than _name, so it reflects the entity's current values.
                return PouRungNameHelper.RungDisplayedName(_rungEntity, _parentPouType);
            }
        }
        
        public string Prefix
        {
            get
            {
                // Transition POUs use their own prefix format; every other POU type shares the
                // IL/ladder format.
                if (_parentPouType == PouType.Transition)
                    return PouRungNameHelper.TransitionParentPouRungPrefix(_rungEntity);
                else
                    return PouRungNameHelper.IlLadderParentPouRungPrefix(_rungEntity);
            }
        }

        public string DisplayedRungIndex
        {
            get
            {
                if (_parentPouType == PouType.Transition)
                    return PouRungNameHelper.TransitionParentPouRungDisplayedIndex(_rungEntity);
                else
                    return PouRungNameHelper.IlLadderParentPouRungDisplayedIndex(_rungEntity);
            }
        }

        public string MainComment
        {
            get { return _mainComment; }
            set
            {
                if (_mainComment != value)
                {
                    _mainComment = value;
                    OnPropertyChanged("MainComment");
                }
            }
        }

        public bool HasInvalidChanges
        {
            get { return _hasInvalidChanges; }
            set
            {
                if (_hasInvalidChanges != value)
                {
                    _hasInvalidChanges = value;
                    OnPropertyChanged("HasInvalidChanges");
                }
            }
        }

        public bool HasPendingChanges
        {
            get { return _hasPendingChanges; }
            set
            {
                if (_hasPendingChanges != value)
                {
                    _hasPendingChanges = value;
                    OnPropertyChanged("HasPendingChanges");
                }
            }
        }

        #endregion

        public RungViewModel(RungEntity rungEntity, PouType parentPouType)
        {
            _rungEntity = rungEntity;
            _parentPouType = parentPouType;
            // Subscribed before any outside listener can attach, so the write-back handler runs
            // first for each notification.
            _rungEntity.PropertyChanged += OnRungEntityPropertyChanged;
            PropertyChanged += OnPropertyChanged;
            //set default properties
            _name = rungEntity.Name;
            _rungIndex = rungEntity.RungIndex;
            _mainComment = rungEntity.MainComment;
        }

        void OnRungEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications from anything other than a RungEntity, and properties other than the
            // three mirrored ones, are ignored. Each branch calls SetClean after copying the
            // value.
            var senderEntity = sender as RungEntity;
            if (senderEntity != null)
                if (e.PropertyName.Equals("Name"))
                {
                    Name = senderEntity.Name;
                    SetClean();
                }
                else if (e.PropertyName.Equals("RungIndex"))
                {
                    RungIndex = senderEntity.RungIndex;
                    SetClean();
                }
                else if (e.PropertyName.Equals("MainComment"))
                {
                    MainComment = senderEntity.MainComment;
                    SetClean();
                }
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Writes the three mirrored properties back into the entity whenever this view model
            // raises their notifications.
            var senderViewModel = sender as RungViewModel;
            if (senderViewModel != null)
                if (e.PropertyName.Equals("Name"))
                    _rungEntity.Name = senderViewModel.Name;
                else if (e.PropertyName.Equals("RungIndex"))
                    _rungEntity.RungIndex = senderViewModel.RungIndex;
                else if (e.PropertyName.Equals("MainComment"))
                    _rungEntity.MainComment = senderViewModel.MainComment;
        }

        /// <summary>
        /// Returns the zero-based index of the last column any element occupies, or 0 for a
        /// non-ladder or empty rung. Example: an element at column 3 with width 2 gives 3 + 2 - 1 =
        /// 4.
        /// </summary>
        public int MinColumnNeeded()
        {

            if (!_rungEntity.IsLadderSelected || !_rungEntity.LadderElements.Any())
                return 0;
            return _rungEntity.LadderElements.Max(ld => (ld.Column + ProgramElementTypeHelper.GetWidth(ld.ElementType))) - 1;
        }
        /// <summary>
        /// Add a number of columns at the end of the rung.
        /// This is done by adding new LD elements in the rung without any links.
        /// </summary>
        public void ExtendColumnCount(int ucc)
        {
            // Non-ladder rungs are left untouched. ucc acts as the target column count: each final
            // element is set to column ucc - 1, and a BlockEnd to ucc - 2.
            if (_rungEntity.IsLadderSelected)
            {
                // New cells are gathered here and added after the loop, because adding them while
                // the Where query enumerates LadderElements would change the collection being
                // enumerated.
                List<LadderEntity> ladderElements = new List<LadderEntity>();
                foreach (var finalElement in _rungEntity.LadderElements.Where(ld => ld.IsFinalElement))
                {
                    var oldFinalColumn = finalElement.Column;
                    // Simplifies to ucc - 1. Example: ucc = 10 and a final element at column 6
                    // moves it to 9, and cells are created for columns 6, 7 and 8 in its row.
                    var newFinalColumn = finalElement.Column + (ucc - 1 - oldFinalColumn);
                    if (finalElement.ElementType == ProgramElementTypes.BlockEnd)
                    {
                        newFinalColumn--;
                    }
                    finalElement.Column = newFinalColumn;
                    // Filling starts at the old final column, so its vacated position becomes an
                    // empty cell. If the new column is not greater than the old one, nothing is
                    // added.
                    for (int column = oldFinalColumn; column < newFinalColumn; column++)
                    {
                        ladderElements.Add(new LadderEntity
                                               {
                                                   ChosenConnection = Connections.None,
                                                   Row = finalElement.Row,
                                                   Column = column,
                                                   ElementType = ProgramElementTypes.Cell
                                               });
                    }
                }
                foreach (var newRungElement in ladderElements)
                {
                    _rungEntity.LadderElements.Add(newRungElement);
                }

            }
        }

        /// <summary>
        /// Sombs the given number of columns.
        /// WARNING: this function does not check wether it is possible to somb the columns.
        /// </summary>
        /// <param name="columnsToSomb"></param>
        /// <param name="totalColumn">The max column the pou designer has </param>
        public void SombColumns(int columnsToSomb, int totalColumn)
        {
            if (_rungEntity.IsLadderSelected)
            {
                // Only columns reported as removable are deleted, and nothing checks whether
                // enough of them exist.
                var availableColumns = ColumnAvailableToRemove(totalColumn);
                // Columns are processed from right to left: deleting a column shifts every later
                // column down by one, and going rightmost first keeps the indices still in the
                // list valid.
                availableColumns.Reverse();
                
                var deleted = 0;
                foreach (var actualColumn in availableColumns)
                {
                    // ToList takes a snapshot so elements can be removed without changing the
                    // sequence being enumerated.
                    foreach (var ladderToRemove in _rungEntity.LadderElements.Where(ld => ld.Column == actualColumn).ToList())
                    {
                        _rungEntity.LadderElements.Remove(ladderToRemove);
                    }
                    // Closes the gap by moving every element to the right of the deleted column
                    // one column left.
                    foreach (var ladderToUpdate in _rungEntity.LadderElements.Where(ld => ld.Column > actualColumn))
                    {
                        ladderToUpdate.Column--;
                    }

                    deleted++;
                    // deleted is at least 1 when checked, so a columnsToSomb of zero or less never
                    // matches and every available column is removed.
                    if (deleted == columnsToSomb)
                        break;
                }
            }
        }
        /// <summary>
        /// Lists the columns that can be removed from the rung
        /// </summary>
        /// <param name="totalColumn">the global nb of column</param>
        public List<int> ColumnAvailableToRemove(int totalColumn)
        {
            List<int> listOfColumnToRemove = new List<int>();
            
            // Scans columns 0 to totalColumn - 1 and returns the removable ones in ascending
            // order.
            for (int column = 0; column < totalColumn; column++)
            {
                // A column is in use if any element spanning it (from Column to Column + width -
                // 1) is not a plain Cell, or is a Cell with a DownUp or LeftRight connection bit
                // set. Unconnected empty cells do not count.
                var isUsed = _rungEntity.LadderElements.Where(ld => ld.Column <= column && column < ld.Column + ProgramElementTypeHelper.GetWidth(ld.ElementType)).Any(ld => ld.ElementType != ProgramElementTypes.Cell || (ld.ChosenConnection & Connections.DownUp) != 0 || (ld.ChosenConnection & Connections.LeftRight) != 0);

                if (!isUsed)//si elle est pas utilisée
                {
                    if (column > 0) //its not the first column
                    {
                        //if there are no end bloc on the left  and no F Block  we can delete the column
                        var hasContentOnTheLeft = _rungEntity.LadderElements.Where(ld => ld.Column == column - 1)
                                                            .Any(ld => ProgramElementTypeHelper.IsFunctionBlock(ld.ElementType) 
                                                                    || ld.ElementType == ProgramElementTypes.BlockEnd 
                                                                    || ld.ElementType == ProgramElementTypes.JumpLabel);

                        if(!hasContentOnTheLeft)
                            listOfColumnToRemove.Add(column);
                    }
                    else // first column
                    {
                        // Column 0 has nothing to its left; it is kept instead when a function
                        // block starts at column 1.
                        if (!_rungEntity.LadderElements.Any(e => e.Column == column + 1 && ProgramElementTypeHelper.IsFunctionBlock(e.ElementType)))
                            listOfColumnToRemove.Add(column);
                    }
                }
            }
            return listOfColumnToRemove;
        }

        public int AvailableColumnsForSomb(int actualPouColumns)
        {
            // Returns -1 for non-ladder rungs, which keeps that case separate from a ladder rung
            // with zero removable columns.
            if(_rungEntity.IsLadderSelected)
            {
                var availableColumnsForSomb = ColumnAvailableToRemove(actualPouColumns);
                return availableColumnsForSomb.Count;
            }
            return -1;
        }

        /// <summary>
        /// Detaches both handlers attached in the constructor; until this runs, the entity's event
        /// keeps a reference to this view model.
        /// </summary>
        public void UnsubscribeEvent()
        {
            PropertyChanged -= OnPropertyChanged;
            if (_rungEntity != null)
                _rungEntity.PropertyChanged -= OnRungEntityPropertyChanged;
        }

    }
}
