/*
 * Wraps one rung entity of a program unit for display and editing, keeping its name, index and
 * main comment in step in both directions: entity changes flow into the view-model setters, and
 * the view model's own PropertyChanged handler writes them back to the entity. Display strings
 * such as the prefix, displayed name and displayed index are not stored but recomputed from the
 * entity and the parent unit type on each read. For ladder rungs it also reshapes the grid: it
 * reports the last occupied column, pushes final elements right with filler wires, and finds and
 * deletes removable columns. UnsubscribeEvent detaches both event subscriptions made in the
 * constructor when the view model is discarded.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder
{
    public class RungViewModel : DirtyViewModelBase, IReleaseEvent
    {
        #region Properties

        /// <summary>
        /// The wrapped entity; the constructor subscribes to its PropertyChanged and the field is
        /// held for the view model's lifetime.
        /// </summary>
        private readonly RungEntity _rungEntity;
        /// <summary>
        /// Passed to the name helper together with the entity to build the prefix, displayed name
        /// and displayed index.
        /// </summary>
        private readonly PouType _parentPouType;
        /// <summary>
        /// Mirrors of the entity's values, seeded in the constructor; the setters compare against
        /// these, so assigning an unchanged value raises nothing.
        /// </summary>
        private string _mainComment = string.Empty;
        private string _name = string.Empty;
        private int _rungIndex;
        private bool _hasInvalidChanges;
        private bool _hasPendingChanges;
        private bool _hasInvalidPlcChanges;

        /// <summary>
        /// Raised only by UpdateRungPrefix.
        /// </summary>
        public event EventHandler<EventArgs> RungPrefixChanged;
        /// <summary>
        /// Raised before a name change is accepted; a handler that sets Cancel keeps the old name
        /// and suppresses all three notifications.
        /// </summary>
        public event EventHandler<PropertyChangingCancelEventArgs> Renaming;

        public RungEntity RungEntity
        {
            get { return _rungEntity; }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                //Renaming event is invoked to validate if rung name may change
                if (_name != value)
                {
                    bool cancel = false;
                    if (Renaming != null)
                    {
                        // The args carry the proposed value and the current name, in that order.
                        PropertyChangingCancelEventArgs args = new PropertyChangingCancelEventArgs(value, _name);
                        Renaming(this, args);
                        cancel = args.Cancel;
                    }

                    if (!cancel)
                    {
                        _name = value;
                        // Name is raised first: the handler subscribed in the constructor copies
                        // it into the entity, so when Prefix and DisplayedName are raised
                        // afterwards the helper, which reads the entity rather than _name, already
                        // sees the new value.
                        OnPropertyChanged("Name");
                        OnPropertyChanged("Prefix");
                        OnPropertyChanged("DisplayedName");
                    }
                }
            }
        }

        public int RungIndex
        {
            get
            {
                return _rungIndex;
            }

            set
            {
                if (_rungIndex != value)
                {
                    // Same ordering as for Name: the index reaches the entity through the
                    // self-subscribed handler before the three derived properties are announced.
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
            // Computed on every read from the entity and never cached, so it is only as current as
            // the entity itself.
            get { return PouRungNameHelper.RungDisplayedName(_rungEntity, _parentPouType); }
        }

        public string Prefix
        {
            get { return PouRungNameHelper.RungTextBefore(_rungEntity, _parentPouType); }

        }

        public string DisplayedRungIndex
        {
            get { return PouRungNameHelper.RungDisplayedIndex(_rungEntity, _parentPouType); }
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
            get
            {
                return _hasInvalidChanges;
            }
            set
            {
                if (_hasInvalidChanges != value)
                {
                    _hasInvalidChanges = value;
                    OnPropertyChanged("HasInvalidChanges");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the controller refused the changes of the rung.
        /// </summary>
        public bool HasInvalidPlcChanges
        {
            get
            {
                return _hasInvalidPlcChanges;
            }
            set
            {
                if (_hasInvalidPlcChanges != value)
                {
                    _hasInvalidPlcChanges = value;
                    OnPropertyChanged("HasInvalidPlcChanges");
                }
            }
        }

        public bool HasPendingChanges
        {
            get
            {
                return _hasPendingChanges;
            }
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

        /// <summary>
        /// Fields are assigned directly rather than through the setters, so construction raises
        /// neither Renaming nor any notification and writes nothing back to the entity. Subscribing
        /// to the view model's own PropertyChanged here puts this handler ahead of any listener
        /// added later.
        /// </summary>
        public RungViewModel(RungEntity rungEntity, PouType parentPouType)
        {
            _rungEntity = rungEntity;
            _parentPouType = parentPouType;
            _rungEntity.PropertyChanged += OnRungEntityPropertyChanged;
            PropertyChanged += OnPropertyChanged;
            _name = rungEntity.Name;
            _rungIndex = rungEntity.RungIndex;
            _mainComment = rungEntity.MainComment;
        }

        /// <summary>
        /// Raises DisplayedRungIndex and RungPrefixChanged without changing any stored value;
        /// Prefix itself is not re-announced here.
        /// </summary>
        public void UpdateRungPrefix()
        {
            OnPropertyChanged("DisplayedRungIndex");

            if (RungPrefixChanged != null)
            {
                RungPrefixChanged(this, new EventArgs());
            }

        }

        /// <summary>
        /// Copies one of the three mirrored entity properties into the matching setter. Any echo
        /// back from the write-back handler ends at the setter's equality check, so the two
        /// directions do not loop.
        /// </summary>
        private void OnRungEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RungEntity rung = sender as RungEntity;
            if (rung != null)
            {
                if (e.PropertyName.Equals("Name"))
                {
                    Name = rung.Name;
                }
                else if (e.PropertyName.Equals("RungIndex"))
                {
                    RungIndex = rung.RungIndex;
                }
                else if (e.PropertyName.Equals("MainComment"))
                {
                    MainComment = rung.MainComment;
                }
                else
                {
                    // Any other entity property returns here and never reaches SetClean.
                    return;
                }
                // Reached only after one of the three mirrored properties was copied in from the
                // entity.
                SetClean();
            }
        }

        /// <summary>
        /// Writes the view model's mirrored properties back into the entity; the sender check
        /// limits it to events raised by a RungViewModel, which here is this instance, since it
        /// subscribes only to its own event.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RungViewModel rung = sender as RungViewModel;
            if (rung != null)
            {
                if (e.PropertyName.Equals("Name"))
                {
                    _rungEntity.Name = rung.Name;
                }
                else if (e.PropertyName.Equals("RungIndex"))
                {
                    _rungEntity.RungIndex = rung.RungIndex;
                }
                else if (e.PropertyName.Equals("MainComment"))
                {
                    _rungEntity.MainComment = rung.MainComment;
                }
            }
        }

        /// <summary>
        /// Returns the zero-based index of the rightmost column any ladder element covers, or 0
        /// when the rung is not in ladder form or has no elements. Example: an element at column 3
        /// of width 2 ends at 3 + 2 = 5, giving 4; a single-width coil at column 9 gives 9.
        /// </summary>
        public int MinColumnNeeded()
        {
            if (!_rungEntity.IsLadderSelected || !_rungEntity.LadderElements.Any())
            {
                return 0;
            }

            return (_rungEntity.LadderElements.Max(ld => ld.Column + ProgramElementTypeHelper.GetWidth(ld.ElementType))) - 1;
        }

        /// <summary>
        /// Stretches a ladder rung to ucc columns by moving each final element so it sits at column
        /// ucc - 1 (ucc - 2 for a falling-edge coil) and filling the gap it leaves with Empty
        /// elements wired left and right. Example: a coil at column 5 with ucc 10 moves to 9 and
        /// fillers go in columns 5 to 8.
        /// </summary>
        public void ExtendColumnCount(int ucc)
        {
            if (_rungEntity.IsLadderSelected)
            {
                List<LadderEntity> entitiesToAdd = new List<LadderEntity>();
                foreach (LadderEntity entity in _rungEntity.LadderElements.Where(ld => ld.IsFinalElement))
                {
                    int coilStartingColumn = entity.Column;
                    // Reduces to ucc - 1 whatever the starting column is.
                    int coilEndingColumn = entity.Column + ((ucc - 1) - coilStartingColumn);
                    //Handling correctly the arrow instance
                    if (entity.ElementType == ProgramElementTypes.Coil_FallingEdgeDetection)
                    {
                        coilEndingColumn--;
                    }

                    entity.Column = coilEndingColumn;
                    for (int i = coilStartingColumn; i < coilEndingColumn; i++)
                    {
                        entitiesToAdd.Add(new LadderEntity
                        {
                            ChosenConnection = (Connections.Left | Connections.Right),
                            Row = entity.Row,
                            Column = i,
                            ElementType = ProgramElementTypes.Empty,
                            ElementName = ProgramElementTypes.Empty.ToString().ToUpperInvariant()
                        });
                    }
                }
                // New elements are gathered first and added here, because adding to LadderElements
                // inside the loop above would change the collection while its Where query is still
                // being enumerated.
                foreach (LadderEntity entity in entitiesToAdd)
                {
                    _rungEntity.LadderElements.Add(entity);
                }
            }
        }

        /// <summary>
        /// Deletes up to columnsToSomb removable columns from a ladder rung, working from the
        /// rightmost candidate leftwards, and shifts every later element one column left per
        /// removal.
        /// </summary>
        public void SombColumns(int columnsToSomb, int totalColumn)
        {
            if (_rungEntity.IsLadderSelected)
            {
                //we search wich column is available
                List<int> availableColumnsToDelete = ColumnAvailableToRemove(totalColumn);
                // Highest first, so shifting later columns left after a removal never changes the
                // index of a candidate still waiting. Example: with candidates 2 and 5, removing 5
                // first leaves 2 in place, while removing 2 first would turn 5 into 4.
                availableColumnsToDelete.Reverse();
                //we'll remove all columns we can in the rung
                int i = 0;
                foreach (int actualColumn in availableColumnsToDelete)
                {
                    // ToList materializes the matches so removing them does not alter the sequence
                    // being enumerated.
                    foreach (LadderEntity ent in _rungEntity.LadderElements.Where(ld => ld.Column == actualColumn).ToList())
                    {
                        _rungEntity.LadderElements.Remove(ent);
                    }
                    // Only Column values change here, not the collection, so the lazy query can
                    // still be enumerated while they are updated.
                    foreach (LadderEntity ent in _rungEntity.LadderElements.Where(ld => ld.Column > actualColumn))
                    {
                        ent.Column = ent.Column - 1;
                    }
                    i++;

                    if (i == columnsToSomb)
                    {
                        //We removed all columns we wanted
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Lists, in ascending order, the columns from 0 to totalColumn - 1 that can be deleted. A
        /// column is blocked when any element covering it, widths included, is neither Empty nor
        /// None or carries an up or down link; plain horizontal Empty or None wires do not block
        /// it.
        /// </summary>
        public List<int> ColumnAvailableToRemove(int totalColumn)
        {
            List<int> availablesColumns = new List<int>();
            //we get all columns that can be deleted

            for (int column = 0; column < totalColumn; column++)
            {
                // There are elements on the column of the rung 
                bool hasElementsOnColumn = _rungEntity.LadderElements.Where(ld =>
                        ld.Column <= column && column < ld.Column + ProgramElementTypeHelper.GetWidth(ld.ElementType))
                        .Any(ld => (ld.ElementType != ProgramElementTypes.Empty && ld.ElementType != ProgramElementTypes.None) ||
                            (ld.ChosenConnection & Connections.Up) != 0 ||
                            (ld.ChosenConnection & Connections.Down) != 0);

                // Checks if the column is just the coil line
                bool isCoilLineColumn = _rungEntity.LadderElements.Any(ent => ProgramElementTypeHelper.IsFunctionBlock(ent.ElementType) && ent.Column == column + 1); 
                // Besides being free of blocking elements, the column must not be directly
                // followed by a function block starting in the next column.
                if (!hasElementsOnColumn && !isCoilLineColumn)
                {
                    if (column > 0)
                    {
                        // In the middle of a rung, it is allowed to have an empty column
                        // if there is no function block after this column
                        bool hasBlockAfterColumn = _rungEntity.LadderElements.Where(ld => ld.Column == column - 1)
                            .Any(ld => ProgramElementTypeHelper.IsFunctionBlock(ld.ElementType) || 
                                ld.ElementType == ProgramElementTypes.Coil || 
                                ld.ElementType == ProgramElementTypes.Coil_FallingEdgeDetection);

                        // From column 1 on, the column is also refused when an element starting in
                        // the previous column is a function block, a Coil or a falling-edge coil.
                        if (!hasBlockAfterColumn)
                        {
                            availablesColumns.Add(column);

                        }
                        
                    }
                    else
                    {
                        // In first column, It's allowed also if it contains just a function block
                        bool hasBlockAfterColumn = _rungEntity.LadderElements.Where(e=>e.Column == column+1).Any(e => ProgramElementTypeHelper.IsFunctionBlock(e.ElementType));
                        if (!hasBlockAfterColumn)
                        {
                            availablesColumns.Add(column);

                        }
                    }
                }
            }
            return availablesColumns;
        }

        /// <summary>
        /// Counts removable columns for a ladder rung; -1 marks a rung not in ladder form, distinct
        /// from 0, which means a ladder rung with nothing to remove.
        /// </summary>
        public int AvailableColumnsForSomb(int actualPouColumns)
        {
            if (_rungEntity.IsLadderSelected)
            {
                //we search wich column is available
                List<int> columnAvailableToRemove = ColumnAvailableToRemove(actualPouColumns);

                return columnAvailableToRemove.Count;
            }
            return -1;
            
        }

        /// <summary>
        /// Detaches both handlers added in the constructor; without it the entity's event keeps a
        /// reference to this view model and keeps pushing changes into it.
        /// </summary>
        public void UnsubscribeEvent()
        {
            PropertyChanged -= OnPropertyChanged;
            if (_rungEntity != null)
            {
                _rungEntity.PropertyChanged -= OnRungEntityPropertyChanged;
            }
        }
    }
}
