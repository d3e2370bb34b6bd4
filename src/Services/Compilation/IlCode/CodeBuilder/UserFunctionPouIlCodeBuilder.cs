namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode.CodeBuilder
{
    /// <summary>
    /// Builds the lines of a user function: titled by the function's name, flagged when it is protected.
    /// </summary>
    public class UserFunctionPouIlCodeBuilder : PouIlCodeBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserFunctionPouIlCodeBuilder"/> class.
        /// </summary>
        /// <param name="name">The name of the function.</param>
        /// <param name="isProtected">Whether the function is protected.</param>
        public UserFunctionPouIlCodeBuilder(string name, bool isProtected) : base(0)
        {
            Name = name;
            IsProtected = isProtected;
        }

        /// <summary>Gets the name of the function.</summary>
        public string Name { get; private set; }

        /// <summary>Gets a value indicating whether the function is protected.</summary>
        public bool IsProtected { get; private set; }

        /// <summary>
        /// Adds a line, titled by the function's name and the open rung.
        /// </summary>
        public override void AddIlLadderIlLine(string ilLine)
        {
            IlLine = ilLine;
            PouTitle = Name;
            RungTitle = string.Format("{0} {1}", JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Rung, CurrentRungIndex);
            PushIlLine();
        }
    }
}
