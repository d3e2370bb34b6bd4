using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Copied grafcet POUs of the master task.
    /// </summary>
    [Serializable]
    public class MastGrafcetPouCopyPaste : ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        public MastGrafcetPouCopyPaste()
        {
            GrafcetPous = new List<GrafcetPou>();
        }

        /// <summary>The copied grafcet POUs.</summary>
        public List<GrafcetPou> GrafcetPous { get; set; }

        /// <inheritdoc/>
        protected override IEnumerable<IlLadderPou> OwnPous()
        {
            return GrafcetPous.Where(g => g != null).SelectMany(g => g.GetAllIlLadderPous);
        }
    }
}
