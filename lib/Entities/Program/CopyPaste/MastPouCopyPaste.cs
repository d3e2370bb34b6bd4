using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Copied POUs of the master task, IL/ladder and grafcet, in their order: the IL/ladder
    /// POUs before the grafcet ones, the grafcet ones, the IL/ladder POUs after them.
    /// </summary>
    [Serializable]
    public class MastPouCopyPaste : ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        public MastPouCopyPaste()
        {
            FirstPous = new List<IlLadderPou>();
            GrafcetPous = new List<GrafcetPou>();
            LastPous = new List<IlLadderPou>();
        }

        /// <summary>IL/ladder POUs before the grafcet POUs.</summary>
        public List<IlLadderPou> FirstPous { get; set; }

        /// <summary>Grafcet POUs.</summary>
        public List<GrafcetPou> GrafcetPous { get; set; }

        /// <summary>IL/ladder POUs after the grafcet POUs.</summary>
        public List<IlLadderPou> LastPous { get; set; }

        /// <inheritdoc/>
        protected override IEnumerable<IlLadderPou> OwnPous()
        {
            return FirstPous.Concat(GrafcetPous.Where(g => g != null).SelectMany(g => g.GetAllIlLadderPous)).Concat(LastPous);
        }
    }
}
