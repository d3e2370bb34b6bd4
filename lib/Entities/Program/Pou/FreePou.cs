using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou
{
    /// <summary>
    /// A subroutine that no task runs: called from other POUs.
    /// </summary>
    [Serializable]
    public class FreePou : Subroutine
    {
        /// <summary>Creates an empty POU.</summary>
        public FreePou()
        {
        }

        /// <summary>Creates an empty POU with a name.</summary>
        public FreePou(string name)
            : base(name)
        {
        }

        /// <summary>Creates an empty POU for subroutine number <paramref name="number"/>.</summary>
        public FreePou(int number)
            : base(number)
        {
        }

        /// <summary>Another POU (of any kind) turned into this kind: same identity, values and rungs.</summary>
        public FreePou(IlLadderPou source)
            : base(source)
        {
        }

        /// <summary>Deep copy of <paramref name="source"/> that carries the identity <paramref name="id"/>.</summary>
        public FreePou(FreePou source, Guid id)
            : base(source, id)
        {
        }

        /// <summary>Deep copy with a new identity.</summary>
        public override IlLadderPou Clone()
        {
            return new FreePou(this, Guid.NewGuid());
        }
    }
}
