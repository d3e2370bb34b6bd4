namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// Outcome of opening a project file.
    /// </summary>
    public enum OpenFileResult
    {
        /// <summary>The file was opened.</summary>
        Ok = 0,
        /// <summary>The file was opened.</summary>
        Success = Ok,
        /// <summary>The file could not be read.</summary>
        ErrorOpenFile = 1,
        /// <summary>The file is not a project file.</summary>
        ErrorOpenFileInvalidFormat = 2,
        /// <summary>Another application holds the file.</summary>
        ErrorFileInUse = 3,
        /// <summary>The path is not valid.</summary>
        ErrorInvalidPath = 4,
        /// <summary>The user cancelled the opening.</summary>
        OpenFileCanceled = 5,
        /// <summary>The user cancelled the opening.</summary>
        OpenFileAborted = OpenFileCanceled
    }
}
