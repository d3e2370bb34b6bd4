/*
 * Carries copied periodic POUs; OwnPous exposes them as IL/ladder POUs so the base payload's rung
 * listing, cleanup and rename passes include them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Copied periodic (fast task) POUs.
    /// </summary>
    [Serializable]
    public class PeriodicPouCopyPaste : ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        public PeriodicPouCopyPaste()
        {
            // Starts empty, so a fresh payload yields no rungs.
            PeriodicPous = new List<PeriodicPou>();
        }

        /// <summary>The copied POUs.</summary>
        public List<PeriodicPou> PeriodicPous { get; set; }

        /// <inheritdoc/>
        protected override IEnumerable<IlLadderPou> OwnPous()
        {
            // The cast is lazy, so POUs added to the list later are still seen by each walk.
            return PeriodicPous.Cast<IlLadderPou>();
        }
    }
}
