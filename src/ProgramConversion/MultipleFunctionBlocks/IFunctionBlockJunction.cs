/*
 * Exposes the single LadderEntity that an implementing junction carries; callers can only read it.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

    public interface IFunctionBlockJunction
    {
        LadderEntity Entity { get; }
    }
}
