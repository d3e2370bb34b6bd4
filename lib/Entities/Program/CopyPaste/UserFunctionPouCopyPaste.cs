/*
 * Holds copied user function POUs as a payload of the shared copy-paste base. The typed list is
 * kept as its own property, and OwnPous hands it to the base as a sequence of the more general
 * IlLadderPou type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Copied user functions.
    /// </summary>
    [Serializable]
    public class UserFunctionPouCopyPaste : ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        public UserFunctionPouCopyPaste()
        {
            // Starts empty so OwnPous yields an empty sequence for a fresh payload.
            UserFunctionPous = new List<UserFunctionPou>();
        }

        /// <summary>The copied POUs.</summary>
        public List<UserFunctionPou> UserFunctionPous { get; set; }

        /// <inheritdoc/>
        protected override IEnumerable<IlLadderPou> OwnPous()
        {
            // Cast is deferred, so the live list is read only when the result is enumerated.
            return UserFunctionPous.Cast<IlLadderPou>();
        }
    }
}
