using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste
{
    /// <summary>
    /// Copied watch lists.
    /// </summary>
    [Serializable]
    public class WatchListCopyPaste : ProgramCopyPaste
    {
        /// <summary>Creates an empty payload.</summary>
        public WatchListCopyPaste()
        {
            WatchListEntities = new List<WatchListEntity>();
        }

        /// <summary>The watch lists.</summary>
        public List<WatchListEntity> WatchListEntities { get; set; }

        /// <summary>Drops empty entries.</summary>
        public override void SanitizeBeforePasting()
        {
            base.SanitizeBeforePasting();
            WatchListEntities.RemoveAll(w => w == null);
        }
    }
}
