namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities
{
    /// <summary>
    /// Definition of basic operator entity
    /// </summary>
    public class BasicOperatorEntity : BaseOperatorEntity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicOperatorEntity" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="single">if set to <c>true</c> [single].</param>
        public BasicOperatorEntity(string name, bool single = false) : base(name, single)
        {
        }

        #endregion
    }
}
