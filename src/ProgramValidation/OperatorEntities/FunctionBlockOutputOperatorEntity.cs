namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities
{
    /// <summary>
    /// Class definition of an Output operator for function block
    /// </summary>
    public class FunctionBlockOutputOperatorEntity : BaseOperatorEntity
    {
        #region Properties

        /// <summary>
        /// Gets the base address.
        /// </summary>
        public string BaseAddress { get; private set; }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionBlockOutputOperatorEntity" /> class.
        /// </summary>
        /// <param name="baseAddress">The base address.</param>
        /// <param name="outputName">Name of the output.</param>
        public FunctionBlockOutputOperatorEntity(string baseAddress, string outputName) : base(outputName, false)
        {
            this.BaseAddress = baseAddress;
        }
    }
}
