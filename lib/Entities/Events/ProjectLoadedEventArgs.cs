using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Events
{
    /// <summary>
    /// Data of a project (re)load: where the project came from.
    /// </summary>
    public class ProjectLoadedEventArgs : EventArgs
    {
        /// <summary>A load from a project file.</summary>
        public ProjectLoadedEventArgs()
        {
        }

        /// <summary>A load that came from an upload of the controller and/or from a Twido file.</summary>
        public ProjectLoadedEventArgs(bool fromUpload, bool fromTwidoFile)
        {
            FromUpload = fromUpload;
            FromTwidoFile = fromTwidoFile;
        }

        /// <summary>True when the project was uploaded from the controller.</summary>
        public bool FromUpload { get; set; }

        /// <summary>True when the project was converted from a Twido file.</summary>
        public bool FromTwidoFile { get; set; }
    }
}
