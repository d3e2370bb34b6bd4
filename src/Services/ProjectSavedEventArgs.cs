using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Data of the event raised when a project save is done.
    /// </summary>
    public class ProjectSavedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the result of the save.
        /// </summary>
        public SaveProjectResult SaveProjectResult { get; set; }

        /// <summary>
        /// Gets or sets the path of the saved project file.
        /// </summary>
        public string ProjectFilePath { get; set; }
    }
}
