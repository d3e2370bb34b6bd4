/*
 * Abstract base for editing a constant value shown in five linked text forms: decimal, ASCII,
 * binary with a "2#" prefix, hexadecimal with a "16#" prefix, and float. Setting any form runs its
 * Update method, which parses the input, writes the other backing fields directly, and then raises
 * change notifications for all five through UpdateBindings. Decimal is the hub: binary, hex and
 * ASCII input is first turned into decimal, and the other forms are derived from it. Float edits
 * blank the integer forms, and integer edits blank the float. The value's width comes from the
 * subclass's MemoryTypeEnum: 16 bits for ConstantWords and 32 for ConstantDoubleWords.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using System.Security;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Generic constant value view model
    /// </summary>
    public abstract class ConstantObjectViewModel : DataConfigurationViewModelBase
    {
        /// <summary>
        /// Must start binary input, and is put in front of generated binary text.
        /// </summary>
        private const string BinaryPrefix = "2#";

        /// <summary>
        /// Must start hexadecimal input, and is put in front of generated hex text.
        /// </summary>
        private const string HexaPrefix = "16#";

        #region Properties

        /// <summary>
        /// Memory type enum for this constant object
        /// </summary> 
        public abstract MemoryTypeEnum MemoryTypeEnum { get; }

        public const string DecimalValuePropertyName = "DecimalValue";
        private string _decimalValue;

        /// <summary>
        /// Gets and sets decimal value 
        /// Related with short (ARRAY [0..15] OF BOOL) or DInt (ARRAY [0..31] OF BOOL)
        /// </summary>  
        public string DecimalValue
        {
            get { return _decimalValue; }
            set
            {
                if (_decimalValue != value)
                {
                    _decimalValue = value;
                    // The Update call runs before the notification and may replace _decimalValue
                    // with a normalised form, so "+007" is shown as "7".
                    UpdateDecimalValue(_decimalValue);
                    OnPropertyChanged(DecimalValuePropertyName);
                }
            }
        }

        public const string AsciiValuePropertyName = "AsciiValue";
        private string _asciiValue;

        /// <summary>
        /// Gets and sets Ascii value
        /// </summary>  
        public string AsciiValue
        {
            get { return _asciiValue; }
            set
            {
                if (_asciiValue != value)
                {
                    _asciiValue = value;
                    UpdateAsciiValue(_asciiValue);
                    OnPropertyChanged(AsciiValuePropertyName);
                }
            }
        }

        public const string BinaryValuePropertyName = "BinaryValue";
        private string _binaryValue;

        /// <summary>
        /// Gets and sets binaryValue
        /// </summary>  
        public string BinaryValue
        {
            get { return _binaryValue; }
            set
            {
                if (_binaryValue != value)
                {
                    _binaryValue = value;
                    UpdateBinaryValue(_binaryValue);
                    OnPropertyChanged(BinaryValuePropertyName);
                }
            }
        }

        public const string HexaValuePropertyName = "HexaValue";
        private string _hexaValue;

        /// <summary>
        /// Gets and sets hexaValue
        /// </summary>  
        public string HexaValue
        {
            get { return _hexaValue; }
            set
            {
                if (_hexaValue != value)
                {
                    _hexaValue = value;
                    UpdateHexaValue(_hexaValue);
                    OnPropertyChanged(HexaValuePropertyName);
                }
            }
        }

        public const string FloatValuePropertyName = "FloatValue";
        private string _floatValue;

        /// <summary>
        /// Gets and sets floatValue
        /// Related to float
        /// </summary>  
        public string FloatValue
        {
            get { return _floatValue; }
            set
            {
                if (_floatValue != value)
                {
                    _floatValue = value;
                    UpdateFloatValue(_floatValue);
                    OnPropertyChanged(FloatValuePropertyName);
                }
            }
        }

        /// <summary>
        /// Informs if the view model is editable online
        /// </summary>
        public override bool IsEditableOnline
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// One flag shared by all five forms, set by whichever Update method ran last; a failed
        /// edit marks every column invalid until an edit succeeds.
        /// </summary>
        private bool _isValidValue;
        #endregion Properties

        #region Constructors
        protected ConstantObjectViewModel(ConstantObject constantObject)
            : base(constantObject, true)
        {
            // A new instance starts valid and marked clean.
            _isValidValue = true;
            SetClean();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Update float value view model
        /// </summary>
        /// <param name="floatValue">Float value</param>
        private void UpdateFloatValue(string floatValue)
        {
            // Erase all other value
            _decimalValue = string.Empty;
            _binaryValue = string.Empty;
            _hexaValue = string.Empty;
            _asciiValue = string.Empty;
            try
            {               
                // A comma is accepted as the decimal separator and the text is parsed invariantly,
                // so "1,5" becomes "1.5". On any failure, including null input, the raw text is
                // kept and the value is marked invalid.
                _floatValue = Single.Parse(floatValue.Replace(",","."), NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                _isValidValue = true;
            }
            catch
            {
                _floatValue = floatValue;
                _isValidValue = false;
            } 
            finally
            {
                UpdateBindings();
            } 
        }

        /// <summary>
        /// Update decimal value view model
        /// </summary>
        /// <param name="decimalValue">Decimal value</param>
        private void UpdateDecimalValue(string decimalValue)
        {
            // Erase all other value
            _floatValue = string.Empty;
            try
            {
                // Range check: ConstantWords must fit Int16 (-32768 to 32767), and
                // ConstantDoubleWords must fit Int32. A non-integer or out-of-range input throws
                // and reaches the catch. For any other memory type nothing is parsed here, and the
                // conversions below throw.
                if (MemoryTypeEnum == MemoryTypeEnum.ConstantWords)
                {
                    _decimalValue = Int16.Parse(decimalValue, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                }
                else if (MemoryTypeEnum == MemoryTypeEnum.ConstantDoubleWords)
                {
                    _decimalValue = Int32.Parse(decimalValue, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                }

                // All derived forms are built from the normalised decimal; if any one conversion
                // throws, the catch clears all three.
                _binaryValue = GetBinaryValueFromDecimalValue(_decimalValue);
                _hexaValue = GetHexaValueFromDecimalValue(_decimalValue);
                _asciiValue = GetAsciiValueFromDecimalValue(_decimalValue);
                _isValidValue = true;
            }
            catch
            {
                // The raw input is kept so the user still sees what they typed, next to an
                // invalid-value error.
                _decimalValue = decimalValue;
                _binaryValue = string.Empty;
                _hexaValue = string.Empty;
                _asciiValue = string.Empty;
                _isValidValue = false;
            }
            finally
            {
                UpdateBindings();
            }  
        }
        
        /// <summary>
        /// Update Ascii value view model
        /// </summary>
        /// <param name="asciiValue">Ascii value</param>
        private void UpdateAsciiValue(string asciiValue)
        {
            // Erase all other value
            _asciiValue = asciiValue;
            // The ASCII text itself is not regenerated, so the user's input stays as entered.
            _floatValue = string.Empty;
            try
            {                
                // The decimal value comes from the ASCII text, and binary and hex are then derived
                // from that decimal.
                _decimalValue = GetDecimalValueFromAsciiValue(_asciiValue);
                _binaryValue = GetBinaryValueFromDecimalValue(_decimalValue);
                _hexaValue = GetHexaValueFromDecimalValue(_decimalValue);
                _isValidValue = true;
            }
            catch
            {
                // On failure, the derived forms are cleared but the ASCII input is kept.
                _decimalValue = string.Empty;
                _binaryValue = string.Empty;
                _hexaValue = string.Empty;
                _isValidValue = false;
            }
            finally
            {
                UpdateBindings();
            }
        }
        /// <summary>
        /// Update binary value view model
        /// </summary>
        /// <param name="binaryValue">Binary value</param>
        private void UpdateBinaryValue(string binaryValue)
        {
            // Erase all other value
            _binaryValue = binaryValue;
            _floatValue = string.Empty;
            try
            {                
                // Binary input needs the prefix and the full bit width, or this throws.
                _decimalValue = GetDecimalValueFromBinaryValue(_binaryValue);
                _hexaValue = GetHexaValueFromDecimalValue(_decimalValue);
                _asciiValue = GetAsciiValueFromDecimalValue(_decimalValue);
                _isValidValue = true;
            }
            catch
            {
                _decimalValue = string.Empty;
                _hexaValue = string.Empty;
                _asciiValue = string.Empty;
                _isValidValue = false;
            }
            finally
            {
                UpdateBindings();
            }
        }

        /// <summary>
        /// Update hexa value view model
        /// </summary>
        /// <param name="hexaValue">Hexa value</param>
        private void UpdateHexaValue(string hexaValue)
        {
            // Erase all other value
            _hexaValue = hexaValue;
            _floatValue = string.Empty;
            try
            {                
                // Hex input needs the prefix and the full digit count, or this throws.
                _decimalValue = GetDecimalValueFromHexaValue(_hexaValue);
                _binaryValue = GetBinaryValueFromDecimalValue(_decimalValue);
                _asciiValue = GetAsciiValueFromDecimalValue(_decimalValue);
                _isValidValue = true;
            }
            catch
            {
                _decimalValue = string.Empty;
                _binaryValue = string.Empty;
                _asciiValue = string.Empty;
                _isValidValue = false;
            }
            finally
            {
                UpdateBindings();
            }
        }

        /// <summary>
        /// Update view model bindings
        /// </summary>
        private void UpdateBindings()
        {
            // All five forms are raised, because any one edit can rewrite every backing field.
            OnCleanPropertyChanged(DecimalValuePropertyName);
            OnCleanPropertyChanged(AsciiValuePropertyName);
            OnCleanPropertyChanged(BinaryValuePropertyName);
            OnCleanPropertyChanged(HexaValuePropertyName);
            OnCleanPropertyChanged(FloatValuePropertyName);
        }
       
        /// <summary>
        /// Get binary value for given decimal value
        /// </summary>
        /// <param name="decimalValue">Decimal value</param>
        /// <returns>Binary value</returns>
        private string GetBinaryValueFromDecimalValue(string decimalValue)
        {
            try
            {
                // For memory types other than these two, execution falls through to the final
                // throw.
                if (MemoryTypeEnum == MemoryTypeEnum.ConstantWords)
                {
                    // ConvertFromInt16 is an extension on the decimal string; any exception it
                    // throws is turned into ConstantValueFormatException.
                    return BinaryPrefix + decimalValue.ConvertFromInt16(2, false);
                }
                if (MemoryTypeEnum == MemoryTypeEnum.ConstantDoubleWords)
                {
                 
                    return BinaryPrefix + decimalValue.ConvertFromInt32(2, false);
                }
            }
            catch (Exception)
            {
                throw new ConstantValueFormatException();
            }
            throw new ConstantValueFormatException();
        }

        /// <summary>
        /// Get hexa value for given decimal.
        /// </summary>
        /// <param name="decimalValue">Decimal value</param>
        /// <returns>Hexa value</returns>
        private string GetHexaValueFromDecimalValue(string decimalValue)
        {
            try
            {
                if (MemoryTypeEnum == MemoryTypeEnum.ConstantWords)
                {
                    return HexaPrefix + decimalValue.ConvertFromInt16(16, false);
                }
                if (MemoryTypeEnum == MemoryTypeEnum.ConstantDoubleWords)
                {
                    return HexaPrefix + decimalValue.ConvertFromInt32(16, false);
                }
            }
            catch (Exception)
            {
                throw new ConstantValueFormatException();
            }
            throw new ConstantValueFormatException();
        }

        /// <summary>
        /// Get Ascii value for given decimal
        /// </summary>
        /// <param name="decimalValue">Decimal value</param>
        /// <returns>Ascii value</returns>
        private string GetAsciiValueFromDecimalValue(string decimalValue)
        {
            List<Byte> decimalBytes;
            short asciiShort;
            int asciiInt;
            uint asciiUInt;

            // Picks the narrowest type that parses, trying short, then int, then uint. A short
            // gives 2 bytes, and int or uint gives 4. TryParse uses the current culture.
            if ((short.TryParse(decimalValue, out asciiShort)))
            {
                decimalBytes = BitConverter.GetBytes(asciiShort).ToList();
            }
            else if ((int.TryParse(decimalValue, out asciiInt)))
            {
                decimalBytes = BitConverter.GetBytes(asciiInt).ToList();
            }
            else if ((uint.TryParse(decimalValue, out asciiUInt)))
            {
                decimalBytes = BitConverter.GetBytes(asciiUInt).ToList();
            }
            else
            {
                throw new ConstantValueFormatException();
            }

            string asciiString = string.Empty;
            bool isAsciiValid = false;

            // BitConverter returns bytes in machine order. On a little-endian machine, reversing
            // puts the most significant byte first. Example: 65 as a short gives [0x41, 0x00],
            // reversed to [0x00, 0x41]; the zero byte is skipped, giving "A".
            decimalBytes.Reverse();
            foreach (byte decimalByte in decimalBytes)
            {
                //no invisible character
                if (decimalByte > 31 && decimalByte <= 255)
                {
                    isAsciiValid = true;
                    asciiString = asciiString + (char) decimalByte;
                }
            }
            
            if (!isAsciiValid)
            {
                // When every byte was dropped, as for 0, a localised placeholder is shown instead
                // of an empty string.
                return LocalizationResources.AsciiNoMeaningString;
            }
            return asciiString;
        }

        /// <summary>
        /// Gets decimal values from binary values
        /// </summary>
        /// <param name="binaryValue">Binary value</param>
        /// <returns>Decimal value</returns>
        private string GetDecimalValueFromBinaryValue(string binaryValue)
        {
            // The input needs the prefix and the full width: exactly 16 digits for words and 32
            // for double words, so "2#101" is rejected. A set top bit gives a negative value:
            // "2#1111111111111111" becomes -1 for words.
            if (binaryValue.StartsWith(BinaryPrefix))
            {
                string noPrefixBinaryValue = binaryValue.Substring(BinaryPrefix.Length).ToUpper(CultureInfo.InvariantCulture);

                try
                {
                    if (MemoryTypeEnum == MemoryTypeEnum.ConstantWords && noPrefixBinaryValue.Length == 16)
                    {
                        return Convert.ToInt16(noPrefixBinaryValue, 2).ToString(CultureInfo.CurrentCulture);
                    }
                    if (MemoryTypeEnum == MemoryTypeEnum.ConstantDoubleWords && noPrefixBinaryValue.Length == 32)
                    {
                        return Convert.ToInt32(noPrefixBinaryValue, 2).ToString(CultureInfo.CurrentCulture);
                    }
                }
                catch (Exception)
                {
                    throw new ConstantValueFormatException();
                }
            }

            throw new ConstantValueFormatException();   
        }

        /// <summary>
        /// Gets decimal values from hexa values
        /// </summary>
        /// <param name="hexaValue">Hexadecimal value</param>
        /// <returns>decimal value</returns>
        private string GetDecimalValueFromHexaValue(string hexaValue)
        {
            // The input needs exactly 4 hex digits for words and 8 for double words. For words,
            // "16#7FFF" gives 32767 and "16#FFFF" gives -1.
            if (hexaValue.StartsWith(HexaPrefix))
            {
                string noPrefixHexaValue = hexaValue.Substring(HexaPrefix.Length).ToUpper(CultureInfo.InvariantCulture);

                try
                {
                    if (MemoryTypeEnum == MemoryTypeEnum.ConstantWords && noPrefixHexaValue.Length == 4 )
                    {
                        return Convert.ToInt16(noPrefixHexaValue, 16).ToString(CultureInfo.CurrentCulture);
                    }
                    if (MemoryTypeEnum == MemoryTypeEnum.ConstantDoubleWords && noPrefixHexaValue.Length == 8 )
                    {
                        return Convert.ToInt32(noPrefixHexaValue, 16).ToString(CultureInfo.CurrentCulture);
                    }
                }
                catch (Exception)
                {
                    throw new ConstantValueFormatException();
                }
            }
            throw new ConstantValueFormatException();
        }

        /// <summary>
        /// Gets decimal values from ascii values
        /// </summary>
        /// <param name="asciiValue">Ascii value</param>
        /// <returns>Decimal value</returns>
        private string GetDecimalValueFromAsciiValue(string asciiValue)
        {
            // Empty ASCII input is an error, not zero.
            if (string.IsNullOrEmpty(asciiValue))
            {
                throw new ConstantValueFormatException();
            }

            // Transform The entered Ascii Text to Decimal

            // Get the encoding corresponding with the local user
            // We should not get the CurrentCulture, because we need to keep the coding corresponding to the PLC
            byte[] asciiBytes = Encoding.GetEncoding(CultureInfo.CurrentUICulture.TextInfo.ANSICodePage).GetBytes(asciiValue);
            int decimalAsciiValue = 0;

            // Only the first two bytes are used. One byte gives its own value; two or more give
            // first × 256 + second, so "AB" gives 0x41 × 256 + 0x42 = 16706, and any later
            // characters are ignored.
            if (asciiBytes.Length == 1)
            {
                decimalAsciiValue = decimalAsciiValue + asciiBytes[0];
            }
            else if (asciiBytes.Length > 1)
            {
                decimalAsciiValue = decimalAsciiValue + (asciiBytes[0] << 8);
                decimalAsciiValue = decimalAsciiValue + asciiBytes[1];
            }

            // The value is sent through a binary string. For ConstantWords, a 16-digit string
            // reads as signed, so a first byte of 0x80 (32768) becomes -32768.
            string binaryAsciiValue = Convert.ToString(decimalAsciiValue, 2);

            try
            {
                if (MemoryTypeEnum == MemoryTypeEnum.ConstantWords)
                {
                    return Convert.ToInt16(binaryAsciiValue, 2).ToString(CultureInfo.InvariantCulture);
                }
                if (MemoryTypeEnum == MemoryTypeEnum.ConstantDoubleWords)
                {
                    return Convert.ToInt32(binaryAsciiValue, 2).ToString(CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                throw new ConstantValueFormatException();
            }
            throw new ConstantValueFormatException();
        }
        #endregion private methods

        #region Data Error Info
        public override string Error
        {
            get
            {
                // Each value column returns the same message while _isValidValue is false, so the
                // invalid-value text appears once per form, after the base error.
                return  base.Error +
                        this[DecimalValuePropertyName] +
                        this[AsciiValuePropertyName] +
                        this[BinaryValuePropertyName] +
                        this[HexaValuePropertyName] +
                        this[FloatValuePropertyName];

            }
        }

        public override string this[string columnName]
        {
            get 
            { 

                // The five value columns fall through to the shared validity flag; any other
                // column is handled by the base class.
                switch (columnName)
                {
                    case DecimalValuePropertyName:
                        break;
                    case AsciiValuePropertyName:
                        break;
                    case BinaryValuePropertyName:
                        break;
                    case HexaValuePropertyName:
                        break;
                    case FloatValuePropertyName:
                        break;
                    default :
                        return base[columnName];
                }

                
                if (_isValidValue == false)
                {
                    return Resources.LocalizationResources.InvalidValue;

                }
                return string.Empty;
            }
        }
        #endregion //Data Error Info
    }

    /// <summary>
    /// Thrown by the conversion helpers and caught by the Update methods, where it becomes the
    /// invalid-value state.
    /// </summary>
    public class ConstantValueFormatException : Exception
    {
        public ConstantValueFormatException()
        {
        }
    }
}
