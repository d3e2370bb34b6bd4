/*
 * Holds copied free POUs and passes them up through OwnPous, where the base payload collects their
 * rungs for listing, cleanup before pasting and renames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Copied free POUs (subroutines).
    /// </summary>
    [Serializable]
    public class FreePouCopyPaste : ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        public FreePouCopyPaste()
        {
            // Starting empty lets a new payload be walked with no POUs to visit.
            FreePous = new List<FreePou>();
        }

        /// <summary>The copied POUs.</summary>
        public List<FreePou> FreePous { get; set; }

        /// <inheritdoc/>
        protected override IEnumerable<IlLadderPou> OwnPous()
        {
            return FreePous.Cast<IlLadderPou>();
        }
    }
}
