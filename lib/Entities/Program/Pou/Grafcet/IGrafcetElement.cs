using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// An element of a grafcet chart. <see cref="From"/> and <see cref="To"/> hold the element
    /// linked above and below (an <see cref="IGrafcetElement"/>) or, for forks and junctions, the
    /// list of linked elements.
    /// </summary>
    public interface IGrafcetElement
    {
        /// <summary>Identity of the element.</summary>
        Guid Id { get; }

        /// <summary>Kind of the element.</summary>
        GrafcetElementType ElementType { get; }

        /// <summary>Element or elements linked above.</summary>
        object From { get; }

        /// <summary>Element or elements linked below.</summary>
        object To { get; }
    }
}
