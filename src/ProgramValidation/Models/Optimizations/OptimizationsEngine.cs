/*
 * Runs a fixed set of instruction optimizations, plus one for each registered user function, over
 * every binary instruction. The list is filled in constructor order, and OptimizeInstruction
 * applies every entry in that order. A change one optimization makes to the instruction is
 * therefore seen by the ones after it. User function optimizations are tracked by the function's
 * Id in a dictionary kept alongside the list, and they are appended after the built-in ones.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    using System;
    using System.Collections.Generic;
    using Entities.Program.Pou.UserFunction;

    /// <summary>
    /// Optimization Engine to apply on binary instruction.
    /// </summary>
    public class OptimizationsEngine : IOptimizationEngine
    {
        private readonly List<Optimization> _optimizations;
        /// <summary>
        /// Maps a user function Id to its entry in _optimizations so the entry can be found again
        /// for removal; the two collections are updated together.
        /// </summary>
        private readonly Dictionary<Guid, Optimization> _udfCallOptimization;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public OptimizationsEngine()
        {
            _optimizations = new List<Optimization>();
            _udfCallOptimization = new Dictionary<Guid, Optimization>();
            InitializeOptimization();
        }

        #region Optimizations Implementation

        /// <summary>
        /// Optimize the given instruction.
        /// </summary>
        /// <param name="instruction">The binary instruction to optimize.</param>
        public void OptimizeInstruction(BinaryInstruction instruction)
        {
            foreach (var optimization in _optimizations)
            {
                optimization.Apply(instruction);
            }
        }

        public void AddUserFunctionCallOptimization(UserFunctionPou userFunctionPou)
        {
            // Registering the same function Id twice throws InvalidOperationException. The new
            // UdfCallOptimization is appended, so it runs after the built-in optimizations.
            if (_udfCallOptimization.ContainsKey(userFunctionPou.Id))
            {
                throw new InvalidOperationException();
            }

            var newOptimization = new UdfCallOptimization(userFunctionPou);
            _udfCallOptimization.Add(userFunctionPou.Id, newOptimization);
            AddOptimization(newOptimization);
        }

        public void RemoveUserFunctionCallOptimization(UserFunctionPou userFunctionPou)
        {
            // Removing an Id that was never added throws InvalidOperationException; otherwise the
            // entry is taken out of both the list and the dictionary.
            if (!_udfCallOptimization.ContainsKey(userFunctionPou.Id))
            {
                throw new InvalidOperationException();
            }

            var userFunctionCallOptimizationToRemove = _udfCallOptimization[userFunctionPou.Id];
            _optimizations.Remove(userFunctionCallOptimizationToRemove);
            _udfCallOptimization.Remove(userFunctionPou.Id);
        }
        #endregion

        #region private methods

        /// <summary>
        /// This order is the order of application, so reordering these calls changes which
        /// optimization sees the instruction first.
        /// </summary>
        private void InitializeOptimization()
        {
            AddOptimization(new AssignementOptimization());
            AddOptimization(new AsmdOptimization());
            AddOptimization(new AbsOptimization());
            AddOptimization(new ArrOptimization());
            AddOptimization(new ComparisonOptimization());
            AddOptimization(new ConcatwOptimization());
            AddOptimization(new ExptOptimization());
            AddOptimization(new LogExpLnOptimization());
            AddOptimization(new SqrtOptimization());
            AddOptimization(new HexaValueOptimization());
        }

        /// <summary>
        /// Uses List.Contains, so an optimization already present under Optimization's equality is
        /// not added a second time.
        /// </summary>
        private void AddOptimization(Optimization optimization)
        {
            if (!_optimizations.Contains(optimization))
            {
                _optimizations.Add(optimization);
            }
        }
        #endregion
    }
}
