namespace JaldeMex.Automation.SoMachineBasic.LanguageModel
{
    /// <summary>
    /// Literal reading with the conversion of values read from the controller.
    /// </summary>
    public interface ITypeConverter2 : ITypeConverter
    {
        /// <summary>
        /// Reads a value that the controller sent as text into the CLR value of <paramref name="compiledType"/>;
        /// returns false when the text is no such value.
        /// </summary>
        bool GetIntegerForUmasUsage(string text, TypeClass compiledType, out object value, bool isHexadecimal);
    }
}
