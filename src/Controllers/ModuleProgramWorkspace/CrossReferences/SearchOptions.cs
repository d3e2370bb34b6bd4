using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences
{
    /// <summary>
    /// Contains cross reference search options
    /// </summary>
    [Flags]
    public enum SearchOptions
    {
        /// <summary>
        /// Search in Program
        /// </summary>
        /// <summary>
        /// Nowhere.
        /// </summary>
        None = 0,
        Program = 1,
        /// <summary>
        /// Search in comments
        /// </summary>
        Comments = 2,
        /// <summary>
        /// Search for ranges
        /// </summary>
        IncludeRanges = 4,
    }
}
