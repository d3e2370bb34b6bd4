namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Usages
{
    using System;

    /// <summary>
    /// Raised before (IsChanged false) and after (IsChanged true) the usages of an entity are
    /// applied to the PLC objects.
    /// </summary>
    public class ApplyUsageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplyUsageEventArgs"/> class.
        /// </summary>
        public ApplyUsageEventArgs(bool isChanged)
        {
            IsChanged = isChanged;
        }

        /// <summary>
        /// Gets a value indicating whether the usages have been applied.
        /// </summary>
        public bool IsChanged { get; private set; }
    }
}
