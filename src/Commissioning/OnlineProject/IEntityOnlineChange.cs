using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;

namespace JaldeMex.Automation.SoMachineBasic.Business.Commissioning.OnlineProject
{
    /// <summary>
    /// A change of one line of a rung as the controller applies it online: the instruction
    /// modification computed by the program comparator, handed to the code generator.
    /// </summary>
    public interface IEntityOnlineChange : IInstructionModification
    {
    }
}
