/*
 * Plain serializable holder for one IO scanner channel's settings, with identity, access type,
 * trigger, error handling, an edit flag and text fields; no logic runs here, and values are set
 * and read directly.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    [Serializable]
    public class IoScannerChannelLightViewModel
    {
        public int ChannelId { get; set; }

        public string Name { get; set; }

        public IoScannerChannelAccessType AccessType { get; set; }

        public IoScannerChannelTrigger Trigger { get; set; }

        /// <summary>
        /// Cycling time, memory bit, offsets and lengths are kept as raw strings; this class does
        /// no parsing and no range check on them.
        /// </summary>
        public string CyclingTime { get; set; }

        public string MemoryBit { get; set; }

        public string Comment { get; set; }

        public string ReadOffset { get; set; }

        public string ReadLength { get; set; }

        public string WriteOffset { get; set; }

        public string WriteLength { get; set; }

        public bool CanEditChannel { get; set; }

        public IoScannerChannelErrorHandling ErrorHandling { get; set; }
    }
}
