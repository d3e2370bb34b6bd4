using System;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.LanguageModel
{
    /// <summary>
    /// Literal reading and type compatibility of the PLC's language.
    /// </summary>
    public class TypeConverter : ITypeConverter2
    {
        private readonly TypeInfo _typeInfo;

        /// <summary>
        /// Creates a converter over the given type facts.
        /// </summary>
        public TypeConverter(TypeInfo typeInfo)
        {
            _typeInfo = typeInfo;
        }

        /// <summary>
        /// Reads a 16-bit integer literal.
        /// </summary>
        public bool GetShort(string text, bool isHexadecimal, out object value, out TypeClass type)
        {
            long number;
            if (TryParse(text, isHexadecimal, out number) && number >= short.MinValue && number <= ushort.MaxValue)
            {
                type = number > short.MaxValue ? TypeClass.USInt : TypeClass.SInt;
                value = type == TypeClass.SInt ? (object)(short)number : (ushort)number;
                return true;
            }
            value = null;
            type = TypeClass.Unknown;
            return false;
        }

        /// <summary>
        /// Reads an integer literal and gives the smallest class that holds it.
        /// </summary>
        public bool GetInteger(string text, bool isHexadecimal, out object value, out TypeClass type)
        {
            return GetInteger(text, isHexadecimal, false, out value, out type);
        }

        /// <summary>
        /// Reads an integer literal, preferring the unsigned classes when asked.
        /// </summary>
        public bool GetInteger(string text, bool isHexadecimal, bool isUnsigned, out object value, out TypeClass type)
        {
            long number;
            value = null;
            type = TypeClass.Unknown;
            if (!TryParse(text, isHexadecimal, out number))
            {
                return false;
            }
            TypeClass[] candidates = isUnsigned
                ? new[] { TypeClass.USInt, TypeClass.UDInt }
                : new[] { TypeClass.SInt, TypeClass.USInt, TypeClass.DInt, TypeClass.UDInt };
            foreach (var candidate in candidates)
            {
                if (number >= _typeInfo.GetMinValue(candidate) && number <= _typeInfo.GetMaxValue(candidate))
                {
                    type = candidate;
                    switch (candidate)
                    {
                        case TypeClass.SInt: value = (short)number; break;
                        case TypeClass.USInt: value = (ushort)number; break;
                        case TypeClass.DInt: value = (int)number; break;
                        default: value = (uint)number; break;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a real literal (invariant culture).
        /// </summary>
        public bool GetReal(string text, out object value, out TypeClass type)
        {
            float number;
            if (text != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                value = number;
                type = TypeClass.Real;
                return true;
            }
            value = null;
            type = TypeClass.Unknown;
            return false;
        }

        /// <summary>
        /// An integer fits into a number class whose range holds the source range; anything fits into Real; same classes fit.
        /// </summary>
        public bool IsAssignable(TypeClass target, TypeClass source)
        {
            if (target == source)
            {
                return true;
            }
            if (target == TypeClass.Real)
            {
                return _typeInfo.IsNumber(source);
            }
            return IsStrictlyAssignable(target, source);
        }

        /// <summary>
        /// Integers only, and only when the target range holds the whole source range.
        /// </summary>
        public bool IsStrictlyAssignable(TypeClass target, TypeClass source)
        {
            if (target == source)
            {
                return true;
            }
            if (!TypeInfo.IsInteger(target) || !TypeInfo.IsInteger(source))
            {
                return false;
            }
            return _typeInfo.GetMinValue(target) <= _typeInfo.GetMinValue(source)
                   && _typeInfo.GetMaxValue(target) >= _typeInfo.GetMaxValue(source);
        }

        /// <summary>
        /// Two numbers are comparable; otherwise the classes must be equal.
        /// </summary>
        public bool IsComparable(TypeClass left, TypeClass right)
        {
            return left == right || (_typeInfo.IsNumber(left) && _typeInfo.IsNumber(right));
        }

        /// <summary>
        /// Reads a value sent by the controller into the CLR value of the compiled type. The controller sends
        /// the raw register content, so an integer is taken bit for bit into the type's width and sign.
        /// </summary>
        public bool GetIntegerForUmasUsage(string text, TypeClass compiledType, out object value, bool isHexadecimal)
        {
            value = null;
            if (compiledType == TypeClass.Real)
            {
                TypeClass realType;
                return GetReal(text, out value, out realType);
            }
            long number;
            if (!TypeInfo.IsInteger(compiledType) || !TryParse(text, isHexadecimal, out number))
            {
                return false;
            }
            unchecked
            {
                switch (compiledType)
                {
                    case TypeClass.SInt:
                    case TypeClass.Int:
                        value = (short)number;
                        break;
                    case TypeClass.USInt:
                    case TypeClass.Word:
                        value = (ushort)number;
                        break;
                    case TypeClass.DInt:
                        value = (int)number;
                        break;
                    default:
                        value = (uint)number;
                        break;
                }
            }
            return true;
        }

        private static bool TryParse(string text, bool isHexadecimal, out long number)
        {
            number = 0;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            text = text.Trim();
            if (isHexadecimal)
            {
                if (text.StartsWith("16#", StringComparison.Ordinal))
                {
                    text = text.Substring(3);
                }
                else if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                {
                    text = text.Substring(2);
                }
                return long.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out number);
            }
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        }
    }
}
