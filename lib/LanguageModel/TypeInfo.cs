namespace JaldeMex.Automation.SoMachineBasic.LanguageModel
{
    /// <summary>
    /// Type facts of the PLC's language: words are 16 bits, double words 32 bits, reals 32-bit floats.
    /// </summary>
    public class TypeInfo : ITypeInfo2
    {
        /// <summary>
        /// True for the integer classes and Real.
        /// </summary>
        public bool IsNumber(TypeClass type)
        {
            return IsInteger(type) || type == TypeClass.Real;
        }

        /// <summary>
        /// Size in bytes: 1 for Bool, 2 for the 16-bit classes, 4 for the 32-bit classes, 0 otherwise.
        /// </summary>
        public int GetSize(TypeClass type)
        {
            switch (type)
            {
                case TypeClass.Bool:
                    return 1;
                case TypeClass.SInt:
                case TypeClass.USInt:
                case TypeClass.Int:
                case TypeClass.Word:
                    return 2;
                case TypeClass.DInt:
                case TypeClass.UDInt:
                case TypeClass.DWORD:
                case TypeClass.Real:
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Smallest value of an integer class (0 for the others).
        /// </summary>
        public long GetMinValue(TypeClass type)
        {
            switch (type)
            {
                case TypeClass.SInt:
                case TypeClass.Int:
                    return short.MinValue;
                case TypeClass.DInt:
                    return int.MinValue;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Largest value of an integer class (1 for Bool, 0 for the others).
        /// </summary>
        public long GetMaxValue(TypeClass type)
        {
            switch (type)
            {
                case TypeClass.Bool:
                    return 1;
                case TypeClass.SInt:
                case TypeClass.Int:
                    return short.MaxValue;
                case TypeClass.USInt:
                case TypeClass.Word:
                    return ushort.MaxValue;
                case TypeClass.DInt:
                    return int.MaxValue;
                case TypeClass.UDInt:
                case TypeClass.DWORD:
                    return uint.MaxValue;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// True for the 16 and 32-bit integer classes.
        /// </summary>
        internal static bool IsInteger(TypeClass type)
        {
            switch (type)
            {
                case TypeClass.SInt:
                case TypeClass.USInt:
                case TypeClass.Int:
                case TypeClass.Word:
                case TypeClass.DInt:
                case TypeClass.UDInt:
                case TypeClass.DWORD:
                    return true;
                default:
                    return false;
            }
        }
    }
}
