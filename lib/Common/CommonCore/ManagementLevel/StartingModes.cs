namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel
{
    /// <summary>
    /// How the controller starts after a power cycle.
    /// </summary>
    public enum StartingModes
    {
        /// <summary>Starts in the state it had before.</summary>
        Default = 0,
        /// <summary>Starts in the state it had before.</summary>
        Identical = Default,
        /// <summary>Starts in the state it had before.</summary>
        Active = Default,
        /// <summary>Starts in stop.</summary>
        StartInStop = 1,
        /// <summary>Starts in stop.</summary>
        Empty = StartInStop,
        /// <summary>Starts in run.</summary>
        StartInRun = 2,
        /// <summary>Starts in run.</summary>
        Auto = StartInRun,
        /// <summary>Starts in run.</summary>
        Alw = StartInRun,
        /// <summary>Starts in run even after an error.</summary>
        AutoRunForced = 3,
        /// <summary>Starts in run even after an error.</summary>
        Forced = AutoRunForced,
        /// <summary>Starts in run with the application of the non-volatile memory.</summary>
        Nvm = 4,
        /// <summary>Starts in run, or as set by the run/stop input (enhanced automatic/manual start).</summary>
        Auto_Manual_Ehhanced = 5
    }
}
