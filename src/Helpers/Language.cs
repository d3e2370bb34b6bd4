namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// A language the application is shipped in.
    /// </summary>
    public class Language
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Language"/> class.
        /// </summary>
        public Language(string code, string name)
        {
            Code = code;
            Name = name;
        }

        /// <summary>
        /// Gets the culture name of the language (the name of its <see cref="System.Globalization.CultureInfo"/>).
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// Gets the name shown to the user.
        /// </summary>
        public string Name { get; private set; }
    }
}
