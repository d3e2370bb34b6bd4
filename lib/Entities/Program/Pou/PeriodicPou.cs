using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou
{
    /// <summary>
    /// The POU of the periodic (fast) task.
    /// </summary>
    [Serializable]
    public class PeriodicPou : Subroutine
    {
        /// <summary>Creates an empty POU.</summary>
        public PeriodicPou()
        {
        }

        /// <summary>Creates an empty POU with a name.</summary>
        public PeriodicPou(string name)
            : base(name)
        {
        }

        /// <summary>Creates an empty POU for subroutine number <paramref name="number"/>.</summary>
        public PeriodicPou(int number)
            : base(number)
        {
        }

        /// <summary>Another POU (of any kind) turned into this kind: same identity, values and rungs.</summary>
        public PeriodicPou(IlLadderPou source)
            : base(source)
        {
        }

        /// <summary>Deep copy of <paramref name="source"/> that carries the identity <paramref name="id"/>.</summary>
        public PeriodicPou(PeriodicPou source, Guid id)
            : base(source, id)
        {
        }

        /// <summary>Deep copy with a new identity.</summary>
        public override IlLadderPou Clone()
        {
            return new PeriodicPou(this, Guid.NewGuid());
        }
    }
}
