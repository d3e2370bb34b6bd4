using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Copied IL/ladder POUs of the master task.
    /// </summary>
    [Serializable]
    public class MastIlLadderPouCopyPaste : ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        public MastIlLadderPouCopyPaste()
        {
            Pous = new List<IlLadderPou>();
        }

        /// <summary>The copied POUs.</summary>
        public List<IlLadderPou> Pous { get; set; }

        /// <inheritdoc/>
        protected override IEnumerable<IlLadderPou> OwnPous()
        {
            return Pous.Cast<IlLadderPou>();
        }
    }
}
