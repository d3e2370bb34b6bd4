namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// Parameter of a pulse output axis read or written by program.
    /// </summary>
    public enum PtoParameter
    {
        /// <summary>Commanded position.</summary>
        CommandedPosition,

        /// <summary>Sw limit pos.</summary>
        SwLimitPos,

        /// <summary>Sw limit neg.</summary>
        SwLimitNeg,

        /// <summary>Enable limit pos.</summary>
        EnableLimitPos,

        /// <summary>Enable limit neg.</summary>
        EnableLimitNeg,

        /// <summary>Max velocity appl.</summary>
        MaxVelocityAppl,

        /// <summary>Actual velocity.</summary>
        ActualVelocity,

        /// <summary>Commanded velocity.</summary>
        CommandedVelocity,

        /// <summary>Max acceleration appl.</summary>
        MaxAccelerationAppl,

        /// <summary>Max deceleration appl.</summary>
        MaxDecelerationAppl
    }
}
