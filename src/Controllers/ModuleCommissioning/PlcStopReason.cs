namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning
{
    /// <summary>
    /// Stop reason
    /// </summary>
    public enum PlcStopReason
    {
        /// <summary>
        /// Unknown stop reason
        /// </summary>
        StopUnknownReason,

        /// <summary>
        /// Stop caused by an input 
        /// </summary>
        StopInput,

        /// <summary>
        /// Stop caused by a software fault
        /// </summary>
        StopSwFault,

        /// <summary>
        /// Stop caused by Command 
        /// </summary>
        StopCmd,

        /// <summary>
        /// Stop caused by a power down 
        /// </summary>
        StopPower,

        /// <summary>
        /// Stop caused by a hardware fault 
        /// </summary>
        StopHwFault,

        /// <summary>
        /// Stop caused by a cold start 
        /// </summary>
        StopColdStart,

        /// <summary>
        /// Stop caused by a Stop and Start in post mortem analysis mode
        /// </summary>
        StopStartStop,

        /// <summary>
        /// Stop caused by a low battery in post mortem analysis mode
        /// </summary>
        StopBatteryLow,

        /// <summary>
        /// Stop caused by a PLC waiting in ready to run in post mortem analysis mode
        /// </summary>
        StopReadyToRun,
    }
}
