namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram
{
    /// <summary>
    /// A kind of ladder element as the editor places it: its type, name and size in cells.
    /// </summary>
    public interface ILadderProgramElement
    {
        /// <summary>Kind of the element.</summary>
        ProgramElementTypes ElementType { get; }

        /// <summary>Name of the element.</summary>
        string ElementName { get; }

        /// <summary>Columns the element takes.</summary>
        int Width { get; }

        /// <summary>Rows the element takes.</summary>
        int Height { get; }
    }
}
