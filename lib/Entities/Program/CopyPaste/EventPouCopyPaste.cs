/*
 * Holds copied event POUs and hands them to the base payload through OwnPous, so its rung listing,
 * cleanup before pasting and renames reach their rungs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Copied event POUs.
    /// </summary>
    [Serializable]
    public class EventPouCopyPaste : ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        public EventPouCopyPaste()
        {
            // A new payload starts with an empty list, so the base class walks over no POUs.
            EventPous = new List<EventPou>();
        }

        /// <summary>The copied POUs.</summary>
        public List<EventPou> EventPous { get; set; }

        /// <inheritdoc/>
        protected override IEnumerable<IlLadderPou> OwnPous()
        {
            return EventPous.Cast<IlLadderPou>();
        }
    }
}
