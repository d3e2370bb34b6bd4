using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    /// <summary>
    /// Optimization engine interface.
    /// </summary>
    public interface IOptimizationEngine
    {
        /// <summary>
        /// Optimizes instruction.
        /// </summary>
        /// <param name="instruction">Instruction to optimize.</param>
        void OptimizeInstruction(BinaryInstruction instruction);

        /// <summary>
        /// Add user function call optimization.
        /// </summary>
        /// <param name="userFunctionPou">Pou added (user function).</param>
        void AddUserFunctionCallOptimization(UserFunctionPou userFunctionPou);

        /// <summary>
        /// Remove user function call optimization.
        /// </summary>
        /// <param name="userFunctionPou">Pou removed (user function).</param>
        void RemoveUserFunctionCallOptimization(UserFunctionPou userFunctionPou);
    }
}
