using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;

namespace JaldeMex.Automation.SoMachineBasic.Business.Commissioning.OnlineProject
{
    /// <summary>
    /// Online deletion of the call of a user function block instance: the controller can free
    /// the instance, so the online metadata is sent with it.
    /// </summary>
    public class UserFunctionDeleteOnlineChange : InstructionModification, IEntityOnlineChange
    {
        /// <summary>
        /// Creates the change from the deletion computed by the program comparator.
        /// </summary>
        public UserFunctionDeleteOnlineChange(IInstructionModification deletion)
            : base(deletion.Instruction, deletion.Line, deletion.Type, deletion.Progress)
        {
            BackupInstruction = deletion.BackupInstruction;
        }
    }
}
