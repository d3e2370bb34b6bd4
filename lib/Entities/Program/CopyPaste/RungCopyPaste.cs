/*
 * Holds copied rungs as a payload of the shared copy-paste base and gives that list to the base
 * through the OwnRungs override.
 */
using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Copied rungs.
    /// </summary>
    [Serializable]
    public class RungCopyPaste : ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        public RungCopyPaste()
        {
            // Starts the list empty so a new payload yields an empty sequence, not null.
            Rungs = new List<RungEntity>();
        }

        /// <summary>The rungs.</summary>
        public List<RungEntity> Rungs { get; set; }

        /// <inheritdoc/>
        protected override IEnumerable<RungEntity> OwnRungs()
        {
            // Returns the Rungs list itself, not a copy, so it shows any later change to that
            // list.
            return Rungs;
        }
    }
}
