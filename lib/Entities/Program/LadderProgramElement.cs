using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// A kind of fixed-size ladder element (contact, coil, connector, comparison, operation …).
    /// </summary>
    public class LadderProgramElement : ILadderProgramElement
    {
        /// <summary>The element of the given kind.</summary>
        public LadderProgramElement(ProgramElementTypes elementType)
        {
            ElementType = elementType;
        }

        /// <summary>Kind of the element.</summary>
        public ProgramElementTypes ElementType { get; private set; }

        /// <summary>Name of the element: its kind in capitals.</summary>
        public virtual string ElementName
        {
            get { return ElementType.ToString().ToUpperInvariant(); }
        }

        /// <summary>Columns the element takes.</summary>
        public int Width
        {
            get { return ProgramElementTypeHelper.GetWidth(ElementType); }
        }

        /// <summary>Rows the element takes.</summary>
        public virtual int Height
        {
            get { return 1; }
        }
    }
}
