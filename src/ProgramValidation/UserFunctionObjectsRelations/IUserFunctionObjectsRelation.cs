using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations
{
    /// <summary>
    /// Describes functionality of user function objects relation service.
    /// </summary>
    public interface IUserFunctionObjectsRelation : IDisposable
    {
        /// <summary>
        /// Re/Initializes the service.
        /// </summary>
        void InitializeService();

        /// <summary>
        /// Cleans the service.
        /// </summary>
        void CleanService();

        /// <summary>
        /// Gets the current pou relations.
        /// </summary>
        /// <param name="currentPouId">The current pou identifier.</param>
        /// <param name="forCompilation">if set to <c>true</c> [for compilation].</param>
        /// <returns></returns>
        UserFunctionPouRelation GetCurrentPouRelations(Guid currentPouId, bool forCompilation);

        /// <summary>
        /// Gets all user function block pou relations.
        /// </summary>
        /// <returns></returns>
        UserFunctionPouRelation GetAllUserFunctionBlockPouRelations();
    }
}
