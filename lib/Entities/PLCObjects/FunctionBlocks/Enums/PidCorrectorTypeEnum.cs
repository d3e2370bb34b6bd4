namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Corrector of a PID controller.
    /// </summary>
    public enum PidCorrectorTypeEnum
    {
        /// <summary>Pid.</summary>
        Pid,

        /// <summary>P i.</summary>
        PI,

        /// <summary>Pi; same as PI.</summary>
        Pi = PI,

        /// <summary>P d.</summary>
        PD,

        /// <summary>Derivative action.</summary>
        DerivativeAction
    }
}
