namespace JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties
{
    /// <summary>
    /// Kind of password asked for.
    /// </summary>
    public enum PasswordType
    {
        /// <summary>Password of the project file.</summary>
        Project = 0,
        /// <summary>Password of the project file.</summary>
        ProjectPassword = Project,
        /// <summary>Password of a protected user function.</summary>
        UserFunction = 1,
        /// <summary>Password of the application in the controller.</summary>
        CodeGeneration = 2,
        /// <summary>Password to write the controller.</summary>
        DEVICE_DOWNLOAD = 3,
        /// <summary>Password to read the controller.</summary>
        DEVICE_UPLOAD = 4
    }
}
