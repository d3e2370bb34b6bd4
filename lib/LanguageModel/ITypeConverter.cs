namespace JaldeMex.Automation.SoMachineBasic.LanguageModel
{
    /// <summary>
    /// Reads literals and tells which type classes can be assigned or compared to each other.
    /// </summary>
    public interface ITypeConverter
    {
        /// <summary>
        /// Reads a 16-bit integer literal; returns false when the text is no such literal.
        /// </summary>
        bool GetShort(string text, bool isHexadecimal, out object value, out TypeClass type);

        /// <summary>
        /// Reads an integer literal and gives the smallest type class that holds it.
        /// </summary>
        bool GetInteger(string text, bool isHexadecimal, out object value, out TypeClass type);

        /// <summary>
        /// Reads an integer literal, as unsigned when <paramref name="isUnsigned"/> is set.
        /// </summary>
        bool GetInteger(string text, bool isHexadecimal, bool isUnsigned, out object value, out TypeClass type);

        /// <summary>
        /// Reads a real literal.
        /// </summary>
        bool GetReal(string text, out object value, out TypeClass type);

        /// <summary>
        /// True when a value of <paramref name="source"/> fits into <paramref name="target"/>.
        /// </summary>
        bool IsAssignable(TypeClass target, TypeClass source);

        /// <summary>
        /// True when <paramref name="source"/> fits into <paramref name="target"/> without changing class of number.
        /// </summary>
        bool IsStrictlyAssignable(TypeClass target, TypeClass source);

        /// <summary>
        /// True when values of both types can be compared.
        /// </summary>
        bool IsComparable(TypeClass left, TypeClass right);
    }
}
