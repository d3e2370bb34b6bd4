/*
 * Wraps an operand value as one of float, integer, bool, hexadecimal text or number text. Numbers
 * are held in one double, and flags record the kind. A numeric value of 0 or 1 also sets the bool
 * flag, so such a value answers both as a number and as a bool. The typed getters return 0, false
 * or empty when their flag is not set. ToString picks a format by testing the flags in a fixed
 * order.
 */
using System;
using System.Globalization;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    public class OperandValue
    /// <summary>
    /// This class handles operand values
    /// </summary>
    {
        private readonly string _stringNumber;
        private readonly string _hexadecimal;
        private readonly double _value;
        private readonly bool _isInteger;
        private readonly bool _isFloat;
        private readonly bool _isBool;
        private readonly bool _isStringNumber;
        private readonly bool _isHexadecimal;

        public int Integer
        {
            // Convert.ToInt32 rounds to the nearest integer with halves going to even, so a double
            // 2.5 passed with isFloat false reads back as 2.
            get { return _isInteger ? Convert.ToInt32(_value) : 0; }
        }


        public double Float
        {
            get { return _isFloat ? _value : 0; }
        }


        public string Hexadecimal
        {
            get { return _isHexadecimal ? _hexadecimal : string.Empty; }
        }


        public bool Bool
        {
            // True only when the bool flag is set and the stored number is non-zero. An integer 1
            // gives true, and an integer 5 gives false because 5 never sets the bool flag.
            get { return _isBool && Convert.ToBoolean(_value); }
        }


        public string StringNumber
        {
            get { return _isStringNumber ? _stringNumber : string.Empty; }
        }

        public bool IsInteger
        {
            get { return _isInteger; }
        }


        public bool IsFloat
        {
            get { return _isFloat; }
        }


        public bool IsBool
        {
            get { return _isBool; }
        }


        public bool IsHexadecimal
        {
            get { return _isHexadecimal; }
        }


        public bool IsStringNumber
        {
            get { return _isStringNumber; }
        }


        public OperandValue(Double value, bool isFloat)
        {
            if (isFloat)
            {
                _isFloat = true;
                _value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            else
            {
                _isInteger = true;
                _value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            // Sets the bool flag in addition to the number kind, so OperandValue(1.0, true) is
            // both IsFloat and IsBool.
            if (_value.Equals(0) || _value.Equals(1))
            {
                _isBool = true;
            }
        }


        public OperandValue(int value)
        {
            _isInteger = true;
            _value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (_value.Equals(0) || _value.Equals(1))
            {
                _isBool = true;
            }
        }


        public OperandValue(float value)
        {
            _isFloat = true;
            _value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (_value.Equals(0) || _value.Equals(1))
            {
                _isBool = true;
            }
        }


        public OperandValue(bool value)
        {
            _isBool = true;
            _value = value ? 1 : 0;
        }


        public OperandValue(string value, bool hexa = true)
        {
            // Text values leave _value at 0 and set no numeric or bool flag. With the default hexa
            // true, the text is kept as hexadecimal.
            if (!hexa)
            {
                _stringNumber = value;
                _isStringNumber = true;
            }
            else
            {
                _isHexadecimal = true;
                _hexadecimal = value;
            }
        }


        public override string ToString()
        {
            // Flags are tested in the order float, integer, bool, then text. So an integer 1,
            // which is also flagged bool, prints as 1 rather than TRUE.
            if (_isFloat)
            {
                var val = ((float)_value).ToString(CultureInfo.InvariantCulture);
                // Whole floats get a decimal part so they read as floats: 3 prints as 3.0. 1E+20
                // already uses exponent form and is left as is.
                if (_value % 1 == 0 && !val.ToUpper(CultureInfo.InvariantCulture).Contains("E"))
                {
                    val = val + CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator + '0';
                }
                return val;
            }
            if (_isInteger)
            {
                return string.Format("{0:0}", _value);
            }
            if (_isBool)
            {
                return Convert.ToBoolean(_value).ToString(CultureInfo.InvariantCulture).ToUpper(CultureInfo.InvariantCulture);
            }
            if (_isHexadecimal)
            {
                return _hexadecimal;
            }
            if (_isStringNumber)
            {
                return _stringNumber;
            }
            return string.Empty;
        }
    }
}
