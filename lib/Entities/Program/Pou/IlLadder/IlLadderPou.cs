using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder
{
    /// <summary>
    /// A POU written in IL or ladder: a list of rungs.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Subroutine))]
    [XmlInclude(typeof(UserFunctionPou))]
    [XmlInclude(typeof(UserFunctionBlockPou))]
    public class IlLadderPou : ProgramOrganizationUnits
    {
        /// <summary>Number of columns of the ladder grid when none is set.</summary>
        public const int DefaultColumnCount = 11;

        private ObservableCollectionExtended<RungEntity> _rungEntities;
        private List<string> _bodyCompiledInstructions;
        private int _columnCount;
        private int _depth;

        /// <summary>
        /// Creates an empty POU.
        /// </summary>
        public IlLadderPou()
        {
            Initialize();
        }

        /// <summary>
        /// Creates an empty POU with a name.
        /// </summary>
        public IlLadderPou(string name)
            : this()
        {
            Name = name;
        }

        /// <summary>
        /// Creates a deep copy of <paramref name="source"/> with a new identity.
        /// </summary>
        public IlLadderPou(IlLadderPou source)
            : this()
        {
            CopyFrom(source);
        }

        /// <summary>
        /// Creates a deep copy of <paramref name="source"/> that carries the identity <paramref name="id"/>.
        /// </summary>
        public IlLadderPou(IlLadderPou source, Guid id)
            : base(id)
        {
            Initialize();
            CopyFrom(source);
        }

        /// <summary>
        /// Creates an empty POU with the identity <paramref name="id"/>.
        /// </summary>
        protected IlLadderPou(Guid id)
            : base(id)
        {
            Initialize();
        }

        /// <summary>
        /// Creates a deep copy of <paramref name="source"/> with the identity <paramref name="id"/> at <paramref name="pouIndex"/>.
        /// </summary>
        public IlLadderPou(IlLadderPou source, Guid id, int pouIndex)
            : this(source, id)
        {
            PouIndex = pouIndex;
        }

        #region Properties
        /// <summary>Rungs of the POU; their indexes follow their order.</summary>
        public ObservableCollectionExtended<RungEntity> RungEntities
        {
            get { return _rungEntities; }
            set
            {
                if (_rungEntities != null)
                {
                    _rungEntities.CollectionChanged -= OnRungEntitiesChanged;
                }
                _rungEntities = value ?? new ObservableCollectionExtended<RungEntity>();
                _rungEntities.CollectionChanged += OnRungEntitiesChanged;
                UpdateRungIndexes();
                RaisePropertyChanged("RungEntities");
            }
        }

        /// <summary>Number of columns of the ladder grid.</summary>
        public int ColumnCount
        {
            get { return _columnCount; }
            set { SetProperty(ref _columnCount, value, "ColumnCount"); }
        }

        /// <summary>Instructions the body of the POU was last compiled into.</summary>
        public List<string> BodyCompiledInstructions
        {
            get { return _bodyCompiledInstructions; }
            set { _bodyCompiledInstructions = value ?? new List<string>(); }
        }

        /// <summary>Call depth of the POU (1 when called from no other user function).</summary>
        public int Depth
        {
            get { return _depth; }
            set { SetProperty(ref _depth, value, "Depth"); }
        }
        #endregion

        /// <summary>
        /// Sets the call depth.
        /// </summary>
        /// <returns>True when the depth changed.</returns>
        public bool SetDepth(int depth)
        {
            if (Depth == depth)
            {
                return false;
            }
            Depth = depth;
            return true;
        }

        /// <summary>
        /// Gives every rung its position in <see cref="RungEntities"/> as index.
        /// </summary>
        public void UpdateRungIndexes()
        {
            for (int i = 0; i < _rungEntities.Count; i++)
            {
                _rungEntities[i].RungIndex = i;
            }
        }

        /// <summary>
        /// Deep copy with a new identity.
        /// </summary>
        public new virtual IlLadderPou Clone()
        {
            return new IlLadderPou(this);
        }

        /// <inheritdoc/>
        protected override ProgramOrganizationUnits CloneUnit()
        {
            return Clone();
        }

        /// <summary>
        /// Copies the values and deep copies the rungs of <paramref name="source"/>.
        /// </summary>
        protected void CopyFrom(IlLadderPou source)
        {
            CopyValues(source);
            foreach (var rung in source.RungEntities)
            {
                _rungEntities.Add(rung.Clone());
            }
        }

        /// <summary>
        /// Copies the values of <paramref name="source"/> (not its rungs).
        /// </summary>
        protected void CopyValues(IlLadderPou source)
        {
            Name = source.Name;
            Comment = source.Comment;
            PouIndex = source.PouIndex;
            SectionNumber = source.SectionNumber;
            LanguageType = source.LanguageType;
            ColumnCount = source.ColumnCount;
            Depth = source.Depth;
            _bodyCompiledInstructions = new List<string>(source.BodyCompiledInstructions);
        }

        private void Initialize()
        {
            _columnCount = DefaultColumnCount;
            _depth = 1;
            _bodyCompiledInstructions = new List<string>();
            _rungEntities = new ObservableCollectionExtended<RungEntity>();
            _rungEntities.CollectionChanged += OnRungEntitiesChanged;
        }

        private void OnRungEntitiesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateRungIndexes();
        }
    }
}
