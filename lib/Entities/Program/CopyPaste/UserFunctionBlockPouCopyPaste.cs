/*
 * Holds copied user function block POUs as a payload of the shared copy-paste base. The typed list
 * is kept as its own property, and OwnPous hands it to the base as a sequence of the more general
 * IlLadderPou type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Copied user function blocks.
    /// </summary>
    [Serializable]
    public class UserFunctionBlockPouCopyPaste : ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        public UserFunctionBlockPouCopyPaste()
        {
            // Starts empty so OwnPous yields an empty sequence for a fresh payload instead of
            // failing on null.
            UserFunctionBlockPous = new List<UserFunctionBlockPou>();
        }

        /// <summary>The copied POUs.</summary>
        public List<UserFunctionBlockPou> UserFunctionBlockPous { get; set; }

        /// <inheritdoc/>
        protected override IEnumerable<IlLadderPou> OwnPous()
        {
            // Cast is deferred: elements are read from the live list only as the result is
            // enumerated.
            return UserFunctionBlockPous.Cast<IlLadderPou>();
        }
    }
}
