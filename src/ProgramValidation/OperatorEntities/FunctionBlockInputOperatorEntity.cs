namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities
{
    /// <summary>
    /// Class definition of an Input operator for function block
    /// </summary>
    public class FunctionBlockInputOperatorEntity : BaseOperatorEntity
    {
        #region Properties

        /// <summary>
        /// Gets the base address.
        /// </summary>
        public string BaseAddress { get; private set; }	
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionBlockInputOperatorEntity" /> class.
        /// </summary>
        /// <param name="baseAddress">The base address.</param>
        /// <param name="inputName">Name of the input.</param>
        public FunctionBlockInputOperatorEntity(string baseAddress, string inputName) : base(inputName, true)
        {
            this.BaseAddress = baseAddress;
        }
    }
}
