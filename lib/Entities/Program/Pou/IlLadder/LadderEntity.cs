using System;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder
{
    /// <summary>
    /// One cell of a ladder rung: its element, position, wiring and operand.
    /// </summary>
    [Serializable]
    public class LadderEntity : EntityId
    {
        #region Fields
        private ProgramElementTypes _elementType;
        private int _row;
        private int _column;
        private string _descriptor;
        private string _elementName;
        private string _comment;
        private string _symbol;
        private string _comparisonExpression;
        private string _operationExpression;
        private string _forExpression;
        private Connections _chosenConnection;
        private ConversionFlag _conversionFlag;
        #endregion

        /// <summary>
        /// Creates an empty cell.
        /// </summary>
        public LadderEntity()
        {
        }

        /// <summary>
        /// Creates a copy of <paramref name="entity"/> that carries the identity <paramref name="id"/>.
        /// </summary>
        public LadderEntity(LadderEntity entity, Guid id)
            : base(id)
        {
            CopyFrom(entity);
        }

        #region Properties
        /// <summary>Kind of the element in the cell.</summary>
        public ProgramElementTypes ElementType
        {
            get { return _elementType; }
            set { SetProperty(ref _elementType, value, "ElementType"); }
        }

        /// <summary>Row of the cell in the rung.</summary>
        public int Row
        {
            get { return _row; }
            set { SetProperty(ref _row, value, "Row"); }
        }

        /// <summary>Column of the cell in the rung.</summary>
        public int Column
        {
            get { return _column; }
            set { SetProperty(ref _column, value, "Column"); }
        }

        /// <summary>Operand (address or instance) of the element.</summary>
        public string Descriptor
        {
            get { return _descriptor; }
            set { SetProperty(ref _descriptor, value, "Descriptor"); }
        }

        /// <summary>Name of the element (function block type, …).</summary>
        public string ElementName
        {
            get { return _elementName; }
            set { SetProperty(ref _elementName, value, "ElementName"); }
        }

        /// <summary>Comment of the element.</summary>
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, "Comment"); }
        }

        /// <summary>Symbol of the operand.</summary>
        public string Symbol
        {
            get { return _symbol; }
            set { SetProperty(ref _symbol, value, "Symbol"); }
        }

        /// <summary>Expression of a comparison block.</summary>
        public string ComparisonExpression
        {
            get { return _comparisonExpression; }
            set { SetProperty(ref _comparisonExpression, value, "ComparisonExpression"); }
        }

        /// <summary>Expression of an operation block.</summary>
        public string OperationExpression
        {
            get { return _operationExpression; }
            set { SetProperty(ref _operationExpression, value, "OperationExpression"); }
        }

        /// <summary>Expression of a FOR element.</summary>
        public string ForExpression
        {
            get { return _forExpression; }
            set { SetProperty(ref _forExpression, value, "ForExpression"); }
        }

        /// <summary>Sides of the cell that are wired.</summary>
        public Connections ChosenConnection
        {
            get { return _chosenConnection; }
            set { SetProperty(ref _chosenConnection, value, "ChosenConnection"); }
        }

        /// <summary>True when the element ends the rung on its right side (coil, operation block, jump …).</summary>
        [XmlIgnore]
        public bool IsFinalElement
        {
            get { return ProgramElementTypeHelper.IsAction(ElementType); }
        }

        /// <summary>Mark left by the IL to ladder conversion.</summary>
        public ConversionFlag ConversionFlag
        {
            get { return _conversionFlag; }
            set { SetProperty(ref _conversionFlag, value, "ConversionFlag"); }
        }
        #endregion

        /// <summary>
        /// Copies the cell with a new identity.
        /// </summary>
        public LadderEntity Clone()
        {
            var clone = new LadderEntity();
            clone.CopyFrom(this);
            return clone;
        }

        /// <summary>
        /// True when <paramref name="obj"/> is a cell with the same element, position, wiring and texts.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as LadderEntity;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return ElementType == other.ElementType
                   && Row == other.Row
                   && Column == other.Column
                   && ChosenConnection == other.ChosenConnection
                   && string.Equals(Descriptor, other.Descriptor)
                   && string.Equals(ElementName, other.ElementName)
                   && string.Equals(ComparisonExpression, other.ComparisonExpression)
                   && string.Equals(OperationExpression, other.OperationExpression)
                   && string.Equals(ForExpression, other.ForExpression);
        }

        /// <summary>
        /// True when <paramref name="other"/> is a cell with the same element, position, wiring and
        /// texts and, when <paramref name="checkId"/> is true, the same identity too.
        /// </summary>
        /// <param name="other">The cell to compare with.</param>
        /// <param name="checkId">True to require the same <see cref="EntityId.Id"/>.</param>
        public bool Equals(LadderEntity other, bool checkId)
        {
            return Equals(other) && (!checkId || Id == other.Id);
        }

        /// <summary>
        /// Hash of the compared values.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = (int)ElementType;
                hash = hash * 397 ^ Row;
                hash = hash * 397 ^ Column;
                hash = hash * 397 ^ (int)ChosenConnection;
                hash = hash * 397 ^ (Descriptor ?? string.Empty).GetHashCode();
                return hash;
            }
        }

        private void CopyFrom(LadderEntity entity)
        {
            _elementType = entity.ElementType;
            _row = entity.Row;
            _column = entity.Column;
            _descriptor = entity.Descriptor;
            _elementName = entity.ElementName;
            _comment = entity.Comment;
            _symbol = entity.Symbol;
            _comparisonExpression = entity.ComparisonExpression;
            _operationExpression = entity.OperationExpression;
            _forExpression = entity.ForExpression;
            _chosenConnection = entity.ChosenConnection;
            _conversionFlag = entity.ConversionFlag;
        }
    }
}
