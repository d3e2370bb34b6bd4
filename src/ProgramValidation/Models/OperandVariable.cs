using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    /// <summary>
    /// Variable reference that may carry an index, a range length, or a bit-extraction position,
    /// and can expand a range into single variable names.
    /// </summary>
    public class OperandVariable
    {
        /// <summary>
        /// Caps range expansion: a range with a larger length still yields at most 255 names.
        /// </summary>
        private const int ArrayMaxLength = 255;
        


        /// <summary>
        /// Splits a name into its prefix up to the last non-digit and the trailing number, e.g.
        /// "%MW10" gives "%MW" and 10; a name without trailing digits does not match.
        /// </summary>
        private static Regex RangeRegex = new Regex(@"^(?<baseDescriptor>.*[\D])(?<startIndex>\d+)$");

        private readonly string _baseVariable;

        #region Properties
        /// <summary>
        /// Gets the base variable of the expression.
        /// </summary>
        public string BaseVariable
        {
            get { return _baseVariable; }
        }

        /// <summary>
        /// Can contains the symbol, the address or a value type (TRUE, 1, 16#xxxx)
        /// </summary>
        private readonly string _index;

        /// <summary>
        /// Gets the index of an array.
        /// </summary>
        public string Index
        {
            get { return _index; }
        }

        /// <summary>
        /// Gets the length of the array.
        /// </summary>
        private readonly int _length;

        public int Length
        {
            get { return _length; }
        }

        /// <summary>
        /// <value>
        ///   <c>true</c> if this instance is composed; otherwise, <c>false</c>.
        /// </value>
        /// </summary>
        public bool IsComposed
        {
            get { return _isRange || _isIndex; }
        }

        private readonly bool _isRange;
        /// <summary>
        /// Gets a value indicating whether this instance is range.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is range; otherwise, <c>false</c>.
        /// </value>
        public bool IsRange
        {
            get { return _isRange; }
        }


        private readonly bool _isIndex;
        /// <summary>
        /// Get a Value indicating whether this instance is index.
        /// </summary>
        /// <value>
        /// if expression is left%IW10 <c>true</c> if this instance is index; otherwise, <c>false</c>.
        /// </value>
        public bool IsIndex
        {
            get { return _isIndex; }
        }


        private readonly bool _isBitExtraction;
        /// <summary>
        /// Gets a value indicating whether this instance is bit extraction.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is bit extraction; otherwise, <c>false</c>.
        /// </value>
        public bool IsBitExtraction
        {
            get { return _isBitExtraction; }
        }


        private readonly SimpleOperandType _rangeType;
        /// <summary>
        /// Gets the type of the range.
        /// </summary>
        /// <value>
        /// The type of the range.
        /// </value>
        public SimpleOperandType RangeType
        {
            get { return _rangeType; }
        }


        private readonly SimpleOperandType _indexType;
        /// <summary>
        /// Gets the type of the index.
        /// </summary>
        /// <value>
        /// The type of the index.
        /// </value>
        public SimpleOperandType IndexType
        {
            get { return _indexType; }
        }

        #endregion

        #region Contructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OperandVariable"/> class.
        /// </summary>
        /// <param name="baseVariable">The base variable.</param>
        public OperandVariable(string baseVariable)
        {
            _baseVariable = baseVariable;
        }



        /// <summary>
        /// Initializes a new instance of the <see cref="OperandVariable"/> class.
        /// </summary>
        /// <param name="baseVariable">The base variable.</param>
        /// <param name="index">The index.</param>

        public OperandVariable(string baseVariable, string index)
            : this(baseVariable)
        {
            _index = index;
            // A null or empty index leaves the instance as a plain variable, not indexed.
            if (!string.IsNullOrEmpty(_index))
            {
                _isIndex = true;
                _indexType = OperandTypeHelpers.ItsOperandType(index);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperandVariable"/> class.
        /// </summary>
        /// <param name="baseVariable">The base variable.</param>
        /// <param name="length">The length in %IW1.x:8 returns 8.</param>
        /// <param name="operandType">Type of the operand.</param>
        public OperandVariable(string baseVariable, int length, SimpleOperandType operandType)
            : this(baseVariable)
        {
            _length = length;
            // The length is stored even when the type is neither a range nor a bit extraction, but
            // then it is not used by ToString.
            if (OperandTypeHelpers.IsRange(operandType))
            {
                _isRange = true;
                _rangeType = operandType;
            }
            else if (OperandTypeHelpers.IsBitExtraction(operandType))
            {
                _isBitExtraction = true;
            }

        }

        #endregion

        public override string ToString()
        {
            // %IW1.5.7
            if (_isIndex && !string.IsNullOrEmpty(_index))
            {
                // Indexed form is checked first, so an index wins over range or bit extraction.
                return string.Format(CultureInfo.CurrentCulture, "{0}[{1}]", _baseVariable, _index);
            }
            if (_isRange)
            {
                // %MW10} : STRING =>  no ":<length>"
                if (_rangeType == SimpleOperandType.Strings)
                {
                    return _baseVariable;
                }

                return string.Format(CultureInfo.CurrentCulture, "{0}:{1}", _baseVariable, _length);

            }
            if (_isBitExtraction)
            {
                // Bit extraction reuses the length field as the bit number, e.g. base "%MW3" with
                // 4 prints "%MW3:X4".
                return string.Format(CultureInfo.CurrentCulture, "{0}:X{1}", _baseVariable, _length);
            }
            return _baseVariable;
        }

        /// <summary>
        /// Gets the variables in the range;
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetVariablesInRange()
        {
            var result = new List<string>();
            // A non-range, or a name the regex cannot split, yields an empty list, never null.
            if (_isRange)
            {
                int startVariableIndex;
                Match m = RangeRegex.Match(_baseVariable);
                if (m.Success && int.TryParse(m.Groups["startIndex"].Value, out startVariableIndex))
                {
                    var baseDescriptor = m.Groups["baseDescriptor"].Value;
                    // Double-word and float items each take two words, so the number steps by 2:
                    // "%MD10:3" expands to %MD10, %MD12, %MD14.
                    if (OperandTypeHelpers.IsDoubleWordRange(_rangeType) || OperandTypeHelpers.IsFloatRange(_rangeType))
                    {
                        for (int index = 0; index < Math.Min(_length, ArrayMaxLength); index++)
                        {
                            result.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1}", baseDescriptor, startVariableIndex + 2 * index));
                        }
                    }
                    else
                    {

                        // Other ranges step by 1: "%MW10:3" gives %MW10, %MW11, %MW12.
                        for (int index = 0; index < Math.Min(_length, ArrayMaxLength); index++)
                        {
                            result.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1}", baseDescriptor, startVariableIndex + index));
                        }
                    }
                }
            }
            return result;
        }

    }
}
