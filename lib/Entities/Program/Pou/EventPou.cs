using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou
{
    /// <summary>
    /// A subroutine run when its linked event occurs.
    /// </summary>
    [Serializable]
    public class EventPou : Subroutine
    {
        /// <summary>Creates an empty POU.</summary>
        public EventPou()
        {
        }

        /// <summary>Creates an empty POU with a name.</summary>
        public EventPou(string name)
            : base(name)
        {
        }

        /// <summary>Creates an empty POU for subroutine number <paramref name="number"/>.</summary>
        public EventPou(int number)
            : base(number)
        {
        }

        /// <summary>Another POU (of any kind) turned into this kind: same identity, values and rungs.</summary>
        public EventPou(IlLadderPou source)
            : base(source)
        {
        }

        /// <summary>Deep copy of <paramref name="source"/> that carries the identity <paramref name="id"/>.</summary>
        public EventPou(EventPou source, Guid id)
            : base(source, id)
        {
        }

        /// <summary>Deep copy with a new identity.</summary>
        public override IlLadderPou Clone()
        {
            return new EventPou(this, Guid.NewGuid());
        }
    }
}
