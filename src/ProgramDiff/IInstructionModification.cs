namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff
{
    /// <summary>
    /// Interface allow to track the different modification doing in the ladder program
    /// </summary>
    public interface IInstructionModification
    {
        /// <summary>
        /// Gets the modification type
        /// </summary>
        ModificationType Type { get; } 
        
        /// <summary>
        /// Gets the line number that needs to be modified in the il program
        /// </summary>
        int Line { get; }

        /// <summary>
        /// Gets the line number on the device.
        /// </summary>
        int LineOnPlc { get; }

        /// <summary>
        /// Gets the instruction that needs to be processed in case of an inzertion or a modification
        /// </summary>
        /// <remarks>The instruction can be a comma separeted instructions in the case of "Op Everywhere"</remarks>
        string Instruction { get; }

        /// <summary>
        /// Gets the original instruction on the device in case of a modification or deletion
        /// </summary>
        /// <remarks>The instruction can be a comma separeted instructions in the case of "Op Everywhere"</remarks>
        string BackupInstruction { get; }

        /// <summary>
        /// Gets the progress information
        /// </summary>
        ModificationProgress Progress { get; }

        /// <summary>
        /// Gets a value indicating whether his modification is valid or not
        /// </summary>
        bool IsProgramValid { get; }
    }
}
