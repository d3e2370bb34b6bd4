using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// Progress of a long operation: percentage, how to apply it, and the text to show.
    /// </summary>
    public class ProgressChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a progress that replaces the current one.
        /// </summary>
        public ProgressChangeEventArgs(int progressPercentage)
            : this(progressPercentage, ProgressMode.Normal)
        {
        }

        /// <summary>
        /// Creates a progress applied in the given mode.
        /// </summary>
        public ProgressChangeEventArgs(int progressPercentage, ProgressMode progressMode)
        {
            ProgressPercentage = progressPercentage;
            ProgressMode = progressMode;
        }

        /// <summary>
        /// Gets the percentage.
        /// </summary>
        public int ProgressPercentage { get; private set; }

        /// <summary>
        /// Gets how the percentage is applied.
        /// </summary>
        public ProgressMode ProgressMode { get; private set; }

        /// <summary>
        /// Gets or sets the text shown with the progress.
        /// </summary>
        public string Libelle { get; set; }
    }
}
