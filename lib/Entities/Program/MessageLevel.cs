namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// Severity of a validation or conversion message, lowest first.
    /// </summary>
    public enum MessageLevel
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>Success.</summary>
        Success = 1,
        /// <summary>Same as Success.</summary>
        SUCCESS = Success,
        /// <summary>Same as Success.</summary>
        Succes = Success,
        /// <summary>Same as Success.</summary>
        OK = Success,
        /// <summary>Same as Success.</summary>
        Valid = Success,
        /// <summary>Information.</summary>
        Information = 2,
        /// <summary>Same as Information.</summary>
        Info = Information,
        /// <summary>Same as Information.</summary>
        Informational = Information,
        /// <summary>Same as Information.</summary>
        Verbose = Information,
        /// <summary>Same as Information.</summary>
        Log = Information,
        /// <summary>Warning.</summary>
        Warning = 3,
        /// <summary>Same as Warning.</summary>
        WARNING = Warning,
        /// <summary>Same as Warning.</summary>
        WarningMinor = Warning,
        /// <summary>Same as Warning.</summary>
        WarningUncritical = Warning,
        /// <summary>WarningCritical.</summary>
        WarningCritical = 4,
        /// <summary>Same as WarningCritical.</summary>
        CrossReferenceWarning = WarningCritical,
        /// <summary>Error.</summary>
        Error = 5,
        /// <summary>Same as Error.</summary>
        ERROR = Error,
        /// <summary>Same as Error.</summary>
        ErrorUncritical = Error,
        /// <summary>ErrorMajor.</summary>
        ErrorMajor = 6,
        /// <summary>ErrorCritical.</summary>
        ErrorCritical = 7,
        /// <summary>Same as ErrorCritical.</summary>
        Critical = ErrorCritical,
        /// <summary>Same as ErrorCritical.</summary>
        CriticalError = ErrorCritical,
        /// <summary>Same as ErrorCritical.</summary>
        Fatal = ErrorCritical,
        /// <summary>Same as ErrorCritical.</summary>
        FATAL = ErrorCritical,
        /// <summary>Same as ErrorCritical.</summary>
        Failure = ErrorCritical,
        /// <summary>CheckRequired.</summary>
        CheckRequired = 8,
        /// <summary>Compilation.</summary>
        Compilation = 9,
        /// <summary>Deprecated.</summary>
        Deprecated = 10,
        /// <summary>DisabledCodegen.</summary>
        DisabledCodegen = 11,
        /// <summary>Input.</summary>
        Input = 12,
        /// <summary>NoInput.</summary>
        NoInput = 13,
        /// <summary>Output.</summary>
        Output = 14,
        /// <summary>Symbol.</summary>
        Symbol = 15
    }
}
