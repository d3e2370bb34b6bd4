namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

    /// <summary>
    /// Describes a validation error found in the configuration of a function block.
    /// </summary>
    public class FbConfigurationValidationError
    {
        #region Fields
        
        /// <summary>
        /// Field store the function block associated to the current error.
        /// </summary>
        private readonly IFunctionBlock functionBlock;

        /// <summary>
        /// Field store the parameter associated to the current error.
        /// </summary>
        private readonly IFunctionBlockParameterElement fbParameter;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FbConfigurationValidationError" /> class.
        /// </summary>
        /// <param name="functionBlock">The function block.</param>
        /// <param name="fbParameter">The fb parameter.</param>
        /// <param name="description">The description.</param>
        public FbConfigurationValidationError(IFunctionBlock functionBlock, IFunctionBlockParameterElement fbParameter, string description)
        {
            // The block and parameter are stored only in private fields. Callers can only read
            // Description, which has a private setter, so an error cannot be changed after it is
            // built.
            this.functionBlock = functionBlock;
            this.fbParameter = fbParameter;
            this.Description = description;
        }
        #endregion

        #region Properties
        
        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description { get; private set; }

        #endregion
    }
}
