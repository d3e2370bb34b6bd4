using System;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou
{
    /// <summary>
    /// The program label given to a loop or condition element (IF, ELSE, ENDIF, FOR, ENDFOR …) of index <see cref="Index"/>.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ForLabelRelation))]
    public class LoopCondLabelRelation
    {
        /// <summary>For the serializer.</summary>
        public LoopCondLabelRelation()
        {
        }

        /// <summary>The relation of element <paramref name="type"/> of index <paramref name="index"/>.</summary>
        public LoopCondLabelRelation(ProgramElementTypes type, int index)
        {
            Type = type;
            Index = index;
        }

        /// <summary>Kind of the loop or condition element.</summary>
        public ProgramElementTypes Type { get; set; }

        /// <summary>Index of the loop or condition.</summary>
        public int Index { get; set; }

        /// <summary>Label the element is compiled to.</summary>
        public int Label { get; set; }
    }
}
