namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode.CodeBuilder
{
    /// <summary>
    /// Builds the lines of a user function block (titled like a user function).
    /// </summary>
    public class UserFunctionBlockPouIlCodeBuilder : UserFunctionPouIlCodeBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserFunctionBlockPouIlCodeBuilder"/> class.
        /// </summary>
        /// <param name="name">The name of the function block.</param>
        /// <param name="isProtected">Whether the function block is protected.</param>
        public UserFunctionBlockPouIlCodeBuilder(string name, bool isProtected) : base(name, isProtected)
        {
        }
    }
}
