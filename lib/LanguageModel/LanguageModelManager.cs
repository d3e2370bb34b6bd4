namespace JaldeMex.Automation.SoMachineBasic.LanguageModel
{
    /// <summary>
    /// Entry point of the language model: type facts and literal conversion, shared by the whole program.
    /// </summary>
    public sealed class LanguageModelManager
    {
        private static readonly LanguageModelManager _instance = new LanguageModelManager();

        private LanguageModelManager()
        {
            var typeInfo = new TypeInfo();
            TypeInfo = typeInfo;
            TypeConverter = new TypeConverter(typeInfo);
        }

        /// <summary>
        /// The shared instance.
        /// </summary>
        public static LanguageModelManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Facts about the type classes.
        /// </summary>
        public ITypeInfo TypeInfo { get; private set; }

        /// <summary>
        /// Literal reading and type compatibility.
        /// </summary>
        public ITypeConverter TypeConverter { get; private set; }
    }
}
