/*
 * Provides the shared base for instruction optimizations. Subclasses implement Apply and use the
 * protected helpers to retype constant operands in place, converting between integer, float and
 * boolean forms, and to classify operands as float or boolean. Classification uses two fixed lists
 * of operand types built in the constructor. For function block operands, it also looks up the
 * block's declared parameter or variable type through the SoMachineBasicContext singleton. The
 * conversion helpers act only on operands whose IsValue is true and otherwise leave the operand
 * untouched.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    /// <summary>
    /// Abstract class for all optimizations
    /// </summary>
    public abstract class Optimization
    {
        /// <summary>
        /// Operand types that IsFloatOperand treats as float; each instance builds its own copy in
        /// the constructor.
        /// </summary>
        private readonly List<SimpleOperandType> _floatOperands;
        /// <summary>
        /// Operand types that IsBooleanOperand treats as boolean; membership in this list is the
        /// only test it uses.
        /// </summary>
        private readonly List<SimpleOperandType> _boolOperands;

        protected Optimization()
        {
            _floatOperands = new List<SimpleOperandType>
            {
                SimpleOperandType.MemoryFloatWord,
                SimpleOperandType.MemoryFloatWordIndex,
                SimpleOperandType.MemoryFloatWordRange,
                SimpleOperandType.ConstantFloatWord,
                SimpleOperandType.ConstantFloatWordIndex,
                SimpleOperandType.ConstantFloatWordRange,
                SimpleOperandType.UserFunctionRetFloat,
                SimpleOperandType.UserFunctionParamFloat,
                SimpleOperandType.UserFunctionVarFloat,
                SimpleOperandType.Float
            };

            _boolOperands = new List<SimpleOperandType>
            {
                SimpleOperandType.MemoryWordBitExtraction,
                SimpleOperandType.SystemWordBitExtraction,
                SimpleOperandType.AnalogOutputBitExtraction,
                SimpleOperandType.OutputAssemblyBitExtraction,
                SimpleOperandType.InputRegisterBitExtraction,
                SimpleOperandType.UserFunctionParamWordBitExtraction,
                SimpleOperandType.UserFunctionVarWordBitExtraction,
                SimpleOperandType.UserFunctionRetWordBitExtraction,
                SimpleOperandType.MemoryBit,
                SimpleOperandType.SystemBit,
                SimpleOperandType.DiscretOutput,
                SimpleOperandType.GrafcetStep
            };
        }

        /// <summary>
        /// Applies optimization on a binary instruction
        /// </summary>
        public abstract void Apply(BinaryInstruction binaryInstruction);

        /// <summary>
        /// Converts a float to an integer
        /// </summary>
        protected void Float2Integer(SimpleOperand operand)
        {
            // Non-value operands keep both their value and their OperandType.
            if (operand.IsValue)
            {
                if (operand.Value.IsFloat)
                {
                    // A float inside the 32-bit signed range is rewrapped as the same number with
                    // the flag false. For example, 3e9 exceeds 2147483647 and takes the
                    // text-splitting path below instead.
                    if (HasIntegerBounds(operand.Value.Float))
                    {
                        operand.Value = new OperandValue(operand.Value.Float, false);
                    }
                    else
                    {
                        // The value's text is split by the helper's regex, and the groups named
                        // sign and exponent are joined. If that text parses as an in-range integer
                        // it becomes the number; otherwise the joined text itself is stored.
                        Match match = OperandTypeHelpers.ExtractFloatSubparts(operand.Value.ToString());
                        string beforeExponentPart = match.Groups["sign"].Value + match.Groups["exponent"].Value;

                        double result;
                        if (TryParseInteger(beforeExponentPart, out result))
                        {
                            operand.Value = new OperandValue(result, false);
                        }
                        else
                        {
                            operand.Value = new OperandValue(beforeExponentPart, false);
                        }
                    }
                }
                else if (operand.Value.IsStringNumber)
                {
                    double result;

                    // NumberStyles.Integer accepts only an optional sign, digits and surrounding
                    // whitespace in the current culture. So "42" becomes 42, while "42.5" fails
                    // and falls through to the same split as the float case.
                    if (TryParseInteger(operand.Value.StringNumber, out result))
                    {
                        operand.Value = new OperandValue(result, false);
                    }
                    else
                    {
                        Match match = OperandTypeHelpers.ExtractFloatSubparts(operand.Value.ToString());
                        string beforeExponentPart = match.Groups["sign"].Value + match.Groups["exponent"].Value;

                        if (TryParseInteger(beforeExponentPart, out result))
                        {
                            operand.Value = new OperandValue(result, false);
                        }
                        else
                        {
                            operand.Value = new OperandValue(beforeExponentPart, false);
                        }
                    }
                }

                // The type becomes Integer for every value operand, even when the value was
                // neither a float nor a string number and was not rewritten.
                operand.OperandType = SimpleOperandType.Integer;
            }
        }

        /// <summary>
        /// Converts an integer to a float
        /// </summary>
        protected void Integer2Float(SimpleOperand operand)
        {
            if (operand.IsValue)
            {
                if (operand.Value.IsInteger)
                {
                    // An integer constant is widened to double and rewrapped with the flag true.
                    operand.Value = new OperandValue((double)operand.Value.Integer, true);
                }
                else if (operand.Value.IsStringNumber)
                {
                    double result;

                    // If parsing fails or the result lies outside ±3.402823E+38, the value stays
                    // as text, but the type is still set to Float below.
                    if (TryParseFloat(operand.Value.StringNumber, out result))
                    {
                        operand.Value = new OperandValue(result, true);
                    }
                }
                else if (operand.Value.IsFloat)
                {
                    // Floats strictly between these two bounds, such as 1E-40, are replaced by 0;
                    // other floats keep their value.
                    if (operand.Value.Float > -1.175494E-38f && operand.Value.Float < 1.175494E-38f)
                    {
                        operand.Value = new OperandValue(0d, true);
                    }
                }
                else if (operand.Value.IsHexadecimal)
                {
                    //No conversion possible for Hexadecimal values
                    return;
                }

                // Reached for integer, string number, float and any other value kind except
                // hexadecimal, which returned early with its type unchanged.
                operand.OperandType = SimpleOperandType.Float;
            }
        }

        /// <summary>
        /// To convert an int constant in number bool
        /// </summary>
        /// <param name="operand">the operand to convert</param>
        protected void Number2Boolean(SimpleOperand operand)
        {
            if (operand.IsValue)
            {
                // The test compares the value's text form, so only the exact strings "1", "1.0",
                // "0" and "0.0" are converted; for example, "2" keeps its value.
                if (operand.Value.ToString().Equals("1") || operand.Value.ToString().Equals("1.0"))
                {
                    operand.Value = new OperandValue(true);
                }
                else if (operand.Value.ToString().Equals("0") || operand.Value.ToString().Equals("0.0"))
                {
                    operand.Value = new OperandValue(false);
                }
                // The type is set to Bool whether or not the value matched one of those strings.
                operand.OperandType = SimpleOperandType.Bool;
            }
        }

        /// <summary>
        /// Checks if an operand is a float operand or not
        /// </summary>
        protected bool IsFloatOperand(SimpleOperand operand)
        {
            // A function block operand is resolved against the user-defined block named by its
            // BaseVariable. Parameters are checked before variables, and an entry matches when its
            // DisplayedAddress without the first character equals the operand's Extension.
            if (operand.IsFunctionBlock)
            {
                var block = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operand.FunctionBlock.BaseVariable, false, true) as UserDefineFunctionBlock;

                if (block != null)
                {
                    // SingleOrDefault throws if more than one parameter matches the extension.
                    var parameter = block.Parameters.SingleOrDefault(p => p.DisplayedAddress.Substring(1) == operand.FunctionBlock.Extension);

                    if (parameter != null)
                    {
                        return parameter.CompiledType == UserFunctionObjectCompiledType.Float;
                    }

                    var variable = block.Variables.SingleOrDefault(p => p.DisplayedAddress.Substring(1) == operand.FunctionBlock.Extension);

                    if (variable != null)
                    {
                        return variable.CompiledType == UserFunctionObjectCompiledType.Float;
                    }
                }
            }

            // Used for operands that are not function blocks, and for function block operands
            // whose block, parameter or variable could not be found.
            return _floatOperands.Contains(operand.OperandType);
        }

        /// <summary>
        /// Checks if an operand is a boolean operand or not
        /// </summary>
        protected bool IsBooleanOperand(SimpleOperand operand)
        {
            return _boolOperands.Contains(operand.OperandType);
        }

        #region private methods

        private bool HasIntegerBounds(double value)
        {
            // Inclusive bounds equal to int.MinValue and int.MaxValue, compared on the double
            // value.
            return value >= -2147483648 && value <= 2147483647;
        }

        private bool TryParseInteger(string value, out double result)
        {
            // Returns false for text that parses but lies outside the integer bounds; in that case
            // result still holds the parsed number.
            return double.TryParse(value, NumberStyles.Integer, CultureInfo.CurrentCulture, out result) && HasIntegerBounds(result);
        }

        private bool TryParseFloat(string value, out double result)
        {
            // NumberStyles.Float allows a decimal point and an exponent, such as "1.5E3", but no
            // thousands separators. The parsed value must also lie within ±3.402823E+38.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out result) && result >= -3.402823E+38f && result <= 3.402823E+38f;
        }

        #endregion
    }
}
