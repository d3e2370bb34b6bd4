using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder
{
    /// <summary>
    /// One rung of an IL/ladder POU: its IL lines, its ladder cells and its comments.
    /// </summary>
    [Serializable]
    public class RungEntity : EntityId
    {
        #region Fields
        private ObservableCollectionExtended<InstructionLineEntity> _instructionLines;
        private ObservableCollectionExtended<LadderEntity> _ladderElements;
        private List<string> _compiledInstructionList;
        private List<string> _bodyCompiledInstructions;
        private int _rungIndex;
        private string _name;
        private string _label;
        private string _mainComment;
        private bool _isLadderSelected;
        private bool _hasOnlineChanges;
        private int _lastOnlineChangeIndex;
        #endregion

        /// <summary>
        /// Creates an empty rung shown in ladder.
        /// </summary>
        public RungEntity()
        {
            _instructionLines = new ObservableCollectionExtended<InstructionLineEntity>();
            _ladderElements = new ObservableCollectionExtended<LadderEntity>();
            _compiledInstructionList = new List<string>();
            _bodyCompiledInstructions = new List<string>();
            _name = string.Empty;
            _label = string.Empty;
            _mainComment = string.Empty;
            _isLadderSelected = true;
            _lastOnlineChangeIndex = -1;
        }

        #region Properties
        /// <summary>IL lines of the rung.</summary>
        public ObservableCollectionExtended<InstructionLineEntity> InstructionLines
        {
            get { return _instructionLines; }
            set { SetProperty(ref _instructionLines, value, "InstructionLines"); }
        }

        /// <summary>Ladder cells of the rung.</summary>
        public ObservableCollectionExtended<LadderEntity> LadderElements
        {
            get { return _ladderElements; }
            set { SetProperty(ref _ladderElements, value, "LadderElements"); }
        }

        /// <summary>Instructions the rung was last compiled into.</summary>
        public List<string> CompiledInstructionList
        {
            get { return _compiledInstructionList; }
            set { _compiledInstructionList = value; }
        }

        /// <summary>Instructions the body of the rung was last compiled into.</summary>
        public List<string> BodyCompiledInstructions
        {
            get { return _bodyCompiledInstructions; }
            set { _bodyCompiledInstructions = value ?? new List<string>(); }
        }

        /// <summary>Position of the rung in its POU.</summary>
        public int RungIndex
        {
            get { return _rungIndex; }
            set { SetProperty(ref _rungIndex, value, "RungIndex"); }
        }

        /// <summary>Name (title) of the rung.</summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, "Name"); }
        }

        /// <summary>Label (%Li) of the rung.</summary>
        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value, "Label"); }
        }

        /// <summary>Main comment of the rung.</summary>
        public string MainComment
        {
            get { return _mainComment; }
            set { SetProperty(ref _mainComment, value, "MainComment"); }
        }

        /// <summary>True when the rung is shown in ladder, false in IL.</summary>
        public bool IsLadderSelected
        {
            get { return _isLadderSelected; }
            set { SetProperty(ref _isLadderSelected, value, "IsLadderSelected"); }
        }

        /// <summary>True when the rung was changed online on the controller.</summary>
        [XmlIgnore]
        public bool HasOnlineChanges
        {
            get { return _hasOnlineChanges; }
            set { SetProperty(ref _hasOnlineChanges, value, "HasOnlineChanges"); }
        }

        /// <summary>Change index the controller gave to the last accepted online change (-1: none).</summary>
        [XmlIgnore]
        public int LastOnlineChangeIndex
        {
            get { return _lastOnlineChangeIndex; }
        }
        #endregion

        /// <summary>
        /// Records that the controller accepted the online changes of the rung up to <paramref name="lastChangeIndex"/>.
        /// </summary>
        public void AcceptOnlineChanges(int lastChangeIndex)
        {
            _lastOnlineChangeIndex = lastChangeIndex;
            RaisePropertyChanged("LastOnlineChangeIndex");
        }

        /// <summary>
        /// Deep copy of the rung (new identities for the rung and its lines and cells).
        /// </summary>
        public RungEntity Clone()
        {
            var clone = new RungEntity
            {
                RungIndex = RungIndex,
                Name = Name,
                Label = Label,
                MainComment = MainComment,
                IsLadderSelected = IsLadderSelected
            };
            foreach (var line in InstructionLines)
            {
                clone.InstructionLines.Add(line.Clone());
            }
            foreach (var cell in LadderElements)
            {
                clone.LadderElements.Add(cell.Clone());
            }
            clone.CompiledInstructionList.AddRange(CompiledInstructionList);
            clone.BodyCompiledInstructions.AddRange(BodyCompiledInstructions);
            return clone;
        }
    }
}
