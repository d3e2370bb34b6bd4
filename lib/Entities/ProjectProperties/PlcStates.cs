namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// State of the connected controller.
    /// </summary>
    public enum PlcStates
    {
        /// <summary>No state known.</summary>
        None = 0,
        /// <summary>No controller connected.</summary>
        Disconnected = None,
        /// <summary>No controller connected.</summary>
        Absent = None,
        /// <summary>The controller starts.</summary>
        Initializing = 1,
        /// <summary>The controller has no application (empty configuration).</summary>
        CONFIGURATION = 2,
        /// <summary>The controller's firmware is not valid.</summary>
        InvalidFAWS = 3,
        /// <summary>The application is stopped.</summary>
        Stopped = 4,
        /// <summary>The application runs.</summary>
        RUN = 5,
        /// <summary>The application runs.</summary>
        Run = RUN,
        /// <summary>The application runs.</summary>
        RUNNING = RUN,
        /// <summary>The application runs.</summary>
        Running = RUN,
        /// <summary>The controller is halted on an error.</summary>
        HALT = 6,
        /// <summary>The controller is halted on an error.</summary>
        HALTED = HALT,
        /// <summary>The controller runs without power on its outputs.</summary>
        POWERLESS = 7,
        /// <summary>An application is being transferred.</summary>
        Transferring = 8
    }
}
