using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// Configuration of the master task: cyclic (as fast as possible) or periodic with a period in ms.
    /// </summary>
    [Serializable]
    public class MastTaskConfiguration : EntityId
    {
        private int _periodScan;
        private bool _usePeriodScanMode;

        /// <summary>Period of the task in milliseconds (periodic mode).</summary>
        public int PeriodScan
        {
            get { return _periodScan; }
            set { SetProperty(ref _periodScan, value, "PeriodScan"); }
        }

        /// <summary>True when the task runs periodically, false when it runs cyclically.</summary>
        public bool UsePeriodScanMode
        {
            get { return _usePeriodScanMode; }
            set { SetProperty(ref _usePeriodScanMode, value, "UsePeriodScanMode"); }
        }
    }
}
