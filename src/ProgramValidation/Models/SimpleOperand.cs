/*
 * Turns one operand of a PLC instruction into a typed model: a literal value, an address variable,
 * a function block element or a named symbol, with a validity flag and optional bounds. The
 * literal constructors fill the fields directly. The string constructor classifies the text with
 * OperandTypeHelpers and then runs every Parse method in a fixed order; each acts only when the
 * operand type is in its own set, and ParseIndex and ParseSymbol may replace the type. Symbol
 * names and addresses are resolved against the shared SoMachineBasicContext.Instance.PlcObjects
 * table, and a final pass looks up a symbol for any valid variable or function block. The kind
 * flags are exclusive only when set through their properties, and several steps write the fields
 * directly, so a symbol flag can sit beside a variable or function-block flag. ToString and ToList
 * read the flags in a fixed priority to choose one text form.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

    /// <summary>
    /// Represents a operand into a function block
    /// </summary>
    public class SimpleOperand
    {
        #region Fields

        /// <summary>
        /// _symbol holds either the whole input expression, as set in ParseSymbol and ParseIndex,
        /// or the name the PLC object table returns for the parsed address, as set in
        /// Try2ConvertIntoSymbol.
        /// </summary>
        private string _symbol;
        private OperandValue _value;
        private OperandVariable _variable;
        private OperandFunctionBlock _functionBlock;
        private ArithmeticExpression _arithmeticExpression;
        /// <summary>
        /// Every constructor starts with _isValid true, and later steps only ever clear it; nothing
        /// sets it back to true once a parsing failure has cleared it.
        /// </summary>
        private bool _isValid;
        /// <summary>
        /// The four kind flags below stay exclusive only when they are set to true through their
        /// properties; direct writes to these fields skip that clearing.
        /// </summary>
        private bool _isSymbol;
        private bool _isValue;
        private bool _isVariable;
        private bool _isFunctionBlock;
        /// <summary>
        /// The constructors set _operandType from the literal kind or from the classification of
        /// the raw text, and ParseIndex or ParseSymbol may replace it with the classification of a
        /// resolved address.
        /// </summary>
        private SimpleOperandType _operandType;
        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether is symbol.
        /// </summary>
        public bool IsSymbol
        {
            get
            {
                return this._isSymbol;
            }

            // Setting true clears the other three kind flags through their setters. Those calls
            // pass false, so each clears only its own field and the chain stops without recursing.
            // Setting false leaves the other flags unchanged.
            protected set
            {
                this._isSymbol = value;
                if (value)
                {
                    this.IsValue = false;
                    this.IsVariable = false;
                    this.IsFunctionBlock = false;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is value.
        /// </summary>
        public bool IsValue
        {
            get
            {
                return this._isValue;
            }

            // Same exclusive rule as IsSymbol: true clears the symbol, variable and function-block
            // flags, and false leaves them as they are.
            protected set
            {
                this._isValue = value;
                if (value)
                {
                    this.IsSymbol = false;
                    this.IsVariable = false;
                    this.IsFunctionBlock = false;
                }
            }
        }


        /// <summary>
        /// Gets a value indicating whether is variable.
        /// </summary>
        public bool IsVariable
        {
            get
            {
                return this._isVariable;
            }

            // Same exclusive rule: true clears the value, symbol and function-block flags. The
            // string constructor sets this first, and later steps move the operand to another kind
            // through these setters.
            protected set
            {
                this._isVariable = value;
                if (value)
                {
                    this.IsValue = false;
                    this.IsSymbol = false;
                    this.IsFunctionBlock = false;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is function block.
        /// </summary>
        public bool IsFunctionBlock
        {
            get
            {
                return this._isFunctionBlock;
            }

            // Same exclusive rule: true clears the value, symbol and variable flags, and false
            // clears only this flag.
            protected set
            {
                this._isFunctionBlock = value;
                if (value)
                {
                    this.IsValue = false;
                    this.IsSymbol = false;
                    this.IsVariable = false;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this has specified bounds.
        /// </summary>
        public bool HasSpecifcBounds { get; protected set; }

        /// <summary>
        /// Gets the lower bound.
        /// </summary>
        public int LowerBound { get; protected set; }

        /// <summary>
        /// Gets the upper bound.
        /// </summary>
        public uint UpperBound { get; protected set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public OperandValue Value
        {
            get
            {
                return this._value;
            }

            // Assigning Value, Variable or FunctionBlock from outside replaces only the stored
            // object. The kind flags and IsValid keep their old values, so ToString may still
            // choose a different representation.
            set
            {
                this._value = value;
            }
        }

        /// <summary>
        /// Gets the variable.
        /// </summary>
        public OperandVariable Variable
        {
            get
            {
                return this._variable;
            }

            set
            {
                this._variable = value;
            }
        }

        /// <summary>
        /// Gets the function block.
        /// </summary>
        public OperandFunctionBlock FunctionBlock
        {
            get
            {
                return this._functionBlock;
            }

            set
            {
                this._functionBlock = value;
            }
        }

        /// <summary>
        /// Gets the symbol.
        /// </summary>
        public string Symbol
        {
            get
            {
                return this._symbol;
            }

            // Setting Symbol alone does not make IsSymbol true, and ToString(true) returns the
            // symbol only once IsSymbol is set.
            set
            {
                this._symbol = value;
            }
        }


        /// <summary>
        /// Gets a value indicating whether is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this._isValid;
            }

            protected set
            {
                this._isValid = value;
            }
        }

        /// <summary>
        /// Gets or sets the operand type.
        /// </summary>
        public SimpleOperandType OperandType
        {
            get
            {
                return this._operandType;
            }

            // Changing the type here does not reparse anything; it only changes what
            // IsArithmeticExpression reports afterwards.
            set
            {
                this._operandType = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is arithmetic expression.
        /// </summary>
        public bool IsArithmeticExpression 
        {
            get
            {
                // Derived only from the operand type, so it can be true while ArithmeticExpression
                // is null; ToString and ToList check both before using it.
                return this._operandType == SimpleOperandType.ArithmeticExpression;
            }
        }

        /// <summary>
        /// Gets the arithmetic expression.
        /// </summary>
        public ArithmeticExpression ArithmeticExpression
        {
            get
            {
                return this._arithmeticExpression;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleOperand" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public SimpleOperand(int value)
        {
            // Literal constructors write the fields directly, so no setter clearing runs. The
            // other flags keep their default false, _variable stays null and no symbol lookup is
            // made.
            this._isValid = true;
            this._isValue = true;
            this._value = new OperandValue(value);
            this._operandType = SimpleOperandType.Integer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleOperand" /> class.
        /// </summary>
        /// <param name="value">The value.</param>        
        public SimpleOperand(float value)
        {
            // Same direct setup as the integer constructor, but with the Float type and a float
            // value.
            this._isValid = true;
            this._isValue = true;
            this._value = new OperandValue(value);
            this._operandType = SimpleOperandType.Float;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleOperand" /> class.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public SimpleOperand(bool value)
        {
            // Like the other literal constructors, this one never reaches Try2ConvertIntoSymbol,
            // so IsSymbol stays false.
            this._isValid = true;
            this._isValue = true;
            this._value = new OperandValue(value);
            this._operandType = SimpleOperandType.Bool;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleOperand" /> class.
        /// </summary>
        /// <param name="instructionValidatorManager">
        /// The instruction Validator Manager.
        /// </param>
        /// <param name="variableExpression">The variableExpresion.</param>
        public SimpleOperand(IInstructionValidatorManager instructionValidatorManager, string variableExpression)
        {
            // The expression goes through Utils.ApplyUpperCaseOnString before anything else. Every
            // later classification, split and table lookup uses the returned text.
            variableExpression = Utils.ApplyUpperCaseOnString(variableExpression, false);

            // Starts valid and a variable. Later steps only clear validity or move the operand to
            // another kind, so an input whose type no Parse method claims stays a valid variable
            // built from its text.
            this.IsValid = true;
            this.IsVariable = true;
            // This classification decides which branch below runs and which Parse method, if any,
            // acts on the text.
            this._operandType = OperandTypeHelpers.ItsOperandType(variableExpression);
            // _variable is built from the full text for every input, including inputs that end up
            // as values, symbols or invalid ones; ToString and ToList fall back to it.
            this._variable = new OperandVariable(variableExpression);
            // The bounds are filled only when the helper reports specific bounds; otherwise
            // LowerBound and UpperBound keep 0.
            this.HasSpecifcBounds = OperandTypeHelpers.HasSpecificBounds(variableExpression, this._operandType);
            if (this.HasSpecifcBounds)
            {
                this.LowerBound = OperandTypeHelpers.GetLowerBound(variableExpression, this._operandType);
                this.UpperBound = OperandTypeHelpers.GetUpperBound(variableExpression, this._operandType);
            }

            // The empty check runs after classification and after the variable has been built, so
            // it changes only the flags; _variable and the type stay as set above.
            if (string.IsNullOrEmpty(variableExpression))
            {
                this.IsValid = false;
                this.IsVariable = false;
            }
            else if (this._operandType == SimpleOperandType.None)
            {
                this.IsValid = false;
                this.IsVariable = false;
                // Two conditions must hold: a digit somewhere in the text, and a match of
                // AddressParser.Integer or AddressParser.Float. Setting IsValue clears IsVariable
                // again, but IsValid stays false, so such an operand is a value that still reports
                // itself invalid.
                if (Regex.IsMatch(variableExpression, "\\d+", RegexOptions.IgnoreCase)
                    && (AddressParser.Integer.IsMatch(variableExpression) || AddressParser.Float.IsMatch(variableExpression)))
                {
                    this.IsValue = true;
                    this._value = new OperandValue(variableExpression, true);
                }
            }
            else
            {
                // Every Parse method is called, and each acts only when the type is in its own
                // set. The type argument is read again at each call, so a type that ParseIndex
                // replaces is the one ParseSymbol receives.
                this.ParseBool(variableExpression, this._operandType);
                this.ParseNumber(variableExpression, this._operandType);
                this.ParseBlk(variableExpression, this._operandType);
                this.ParseRangeOrExtraction(variableExpression, this._operandType);
                this.ParseIndex(variableExpression, this._operandType);
                this.ParseSymbol(variableExpression, this._operandType);
            }

            // Runs for every string input, including invalid ones, but does work only for valid
            // variables and function blocks. A symbol that ParseSymbol resolved to a variable is
            // looked up again here by its address, and the result replaces the symbol text set
            // there.
            this.Try2ConvertIntoSymbol();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleOperand" /> class.
        /// </summary>
        /// <param name="variableExpression">The variableExpresion.</param>
        public SimpleOperand(string variableExpression)
            : this(ServiceLocator.Current.GetInstance<IInstructionValidatorManager>(), variableExpression)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the string representation of the operand.
        /// </summary>
        /// <param name="useSymbol">if set to UseSymbols.</param>
        /// <returns>The Operand representation in string</returns>
        public virtual string ToString(bool useSymbol)
        {
            // With useSymbol set, a symbol wins over every other form, and a null symbol yields an
            // empty string instead of falling through to the variable text.
            if (useSymbol && this._isSymbol)
            {
                return this._symbol == null ? string.Empty : this._symbol;
            }
            else if (this.IsArithmeticExpression && this._arithmeticExpression != null)
            {
                // Used only when _arithmeticExpression is set; no constructor here assigns it, so
                // otherwise the next representation is tried.
                return this._arithmeticExpression.ToString();
            }
            else if (this._isVariable && this._variable != null)
            {
                return this._variable.ToString();
            }
            else if (this._isValue && this._value != null)
            {
                // Operands built from an int, float or bool reach this branch, because their
                // _variable is null and IsVariable is false.
                return this._value.ToString();
            }
            else if (this._isFunctionBlock && this._functionBlock != null)
            {
                return this._functionBlock.ToString();
            }
            else if (this._isSymbol && this._symbol != null)
            {
                // A symbol is still returned when useSymbol is false if no variable, value or
                // function block applies. One such case is a known symbol whose address lookup in
                // ParseSymbol came back empty.
                return this._symbol;
            }
            else if (this._variable != null && !string.IsNullOrEmpty(this._variable.ToString()))
            {
                // Last resort for operands whose flags point at nothing usable, such as invalid
                // input. It also covers a Bool-typed text that bool.TryParse rejected, which
                // leaves IsValue set with a null value. In each case the text parsed by the
                // constructor is returned.
                return this._variable.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts the operand into list.
        /// </summary>
        /// <param name="useSymbol">if set to use Symbols.</param>
        /// <returns>The List of String</returns>
        public virtual List<string> ToList(bool useSymbol)
        {
            // Works like ToString with two differences: the symbol must be non-blank, and the
            // order changes. Value is checked before function block, and the last branch returns
            // the variable text whenever _variable exists, whatever the kind flags say.
            if (useSymbol && this._isSymbol && !string.IsNullOrWhiteSpace(this._symbol))
            {
                return new List<string> { this._symbol };
            }
            else if (this.IsArithmeticExpression && this._arithmeticExpression != null)
            {
                return new List<string> { this._arithmeticExpression.ToString() };
            }
            else if (this._isValue && this._value != null)
            {
                return new List<string> { this._value.ToString() };
            }
            else if (this._isFunctionBlock && this._functionBlock != null)
            {
                return new List<string> { this._functionBlock.ToString() };
            }
            else if (this._variable != null)
            {
                return new List<string> { this._variable.ToString() };
            }

            // Reached only when no symbol, expression, value, function block or variable object is
            // available; callers get an empty list, not null.
            return new List<string>();
        }

        /// <summary>
        /// Try2s the convert into symbol.
        /// </summary>
        private void Try2ConvertIntoSymbol()
        {
            // Only valid operands are looked up, and variable takes precedence over function
            // block. The result overwrites any symbol text set during parsing. IsSymbol is written
            // to the field directly, so the variable or function-block flag stays set beside it,
            // and an empty result clears IsSymbol.
            if (this._isValid)
            {
                if (this._isVariable)
                {
                    this._symbol = SoMachineBasicContext.Instance.PlcObjects.GetSymbol(this._variable.ToString());
                    this._isSymbol = !string.IsNullOrEmpty(this._symbol);
                }
                else if (this._isFunctionBlock)
                {
                    this._symbol = SoMachineBasicContext.Instance.PlcObjects.GetSymbol(this._functionBlock.ToString());
                    this._isSymbol = !string.IsNullOrEmpty(this._symbol);
                }
            }
        }

        /// <summary>
        /// Parses the number.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="type">The type.</param>
        private void ParseNumber(string expression, SimpleOperandType type)
        {
            // Integer text is parsed as a double with the invariant culture so that values outside
            // the 32-bit range can be caught. For example, 2147483648 parses but fails the upper
            // check, so it is stored as the original text instead of a number.
            if (type == SimpleOperandType.Integer)
            {
                this.IsValue = true;
                double dNumeric;

                if (double.TryParse(
                    expression, NumberStyles.Integer, CultureInfo.InvariantCulture, out dNumeric)
                        && dNumeric >= -2147483648 && dNumeric <= 2147483647)
                {
                    this._value = new OperandValue(dNumeric, false);
                }
                else
                {
                    // QA8D00038023-scientific number not resolved
                    this._value = new OperandValue(expression, false);
                }
            }

            // Float text follows the same scheme with single-precision limits, compared as
            // doubles. For example, 1.5E+39 parses but exceeds 3.402823E+38 and is kept as text,
            // while 2.5 becomes a numeric value built with true as its second argument.
            if (type == SimpleOperandType.Float)
            {
                this.IsValue = true;
                
                double dNumeric;

                if (double.TryParse(
                    expression,
                    NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out dNumeric)
                    && dNumeric >= -3.402823E+38f
                    && dNumeric <= 3.402823E+38f)
                {
                    this._value = new OperandValue(dNumeric, true);
                }
                else
                {
                    // QA8D00038023-scientific number not resolved
                    this._value = new OperandValue(expression, false);
                }
            }

            // Hexadecimal text is not converted here. It is stored as text with true as the second
            // argument, as in the unclassified-value case in the constructor.
            if (type == SimpleOperandType.Hexadecimal)
            {
                this.IsValue = true;
                this._value = new OperandValue(expression, true);
            }
        }

        /// <summary>
        /// Parses the bool.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="type">The type.</param>
        private void ParseBool(string expression, SimpleOperandType type)
        {
            // IsValue is set before the parse is tried. So text that bool.TryParse rejects still
            // counts as a value but leaves Value null, and ToString and ToList then skip their
            // value branch.
            if (type == SimpleOperandType.Bool)
            {
                this.IsValue = true;
                bool boolean;

                if (bool.TryParse(expression, out boolean))
                {
                    this._value = new OperandValue(boolean);
                }
            }
        }

        /// <summary>
        /// Parses the string into element ofFunctionBlock.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="type">The type.</param>
        private void ParseBlk(string expression, SimpleOperandType type)
        {
            // The operand types handled as function blocks; the list is rebuilt on every call.
            List<SimpleOperandType> functionBlocks = new List<SimpleOperandType>()
                {
                    SimpleOperandType.ShiftBitRegisterFunctionBlock,
                    SimpleOperandType.LifoFifoRegisterFunctionBlock,
                    SimpleOperandType.DrumControllerFunctionBlock,
                    SimpleOperandType.CounterFunctionBlock,
                    SimpleOperandType.StepCounterFunctionBlock,
                    SimpleOperandType.FastCounterFunctionBlock,
                    SimpleOperandType.TimerFunctionBlock,
                    SimpleOperandType.ScheduleFunctionBlock,
                    SimpleOperandType.PulseWidthModulationFunctionBlock,
                    SimpleOperandType.HighSpeedCounterFunctionBlock,
                    SimpleOperandType.MessageFunctionBlock,
                    SimpleOperandType.PulseFunctionBlock,
                    SimpleOperandType.FastCounterFunctionBlockDoubleValue,
                    SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue,
                    SimpleOperandType.PulseFunctionBlockDoubleValue,
                    SimpleOperandType.FrequencyGenerator,
                    SimpleOperandType.FrequencyGeneratorDoubleValue,
                    SimpleOperandType.GenericFunctionBlock,
                    SimpleOperandType.UserDefineFunctionBlock,
                    SimpleOperandType.IndexedFunctionBlock 
                    };

            // Setting IsFunctionBlock clears the IsVariable flag set by the constructor, while
            // _variable keeps the raw text.
            if (functionBlocks.Contains(type))
            {
                this.IsFunctionBlock = true;

                // Splitting on dots gives the block and element: %TM1.P gives two parts, with
                // spaces trimmed from the element, and %TM1 gives one. Two or more dots give three
                // or more parts, which makes the operand invalid while IsFunctionBlock stays set
                // and _functionBlock stays unset.
                string[] strArray = expression.Split('.');
                if (strArray.Length == 2)
                {
                    this._functionBlock = new OperandFunctionBlock(strArray[0], strArray[1].Trim());
                }
                else if (strArray.Length == 1)
                {
                    this._functionBlock = new OperandFunctionBlock(strArray[0]);                    
                }
                else
                {
                    // parses clause failure
                    this.IsValid = false;
                }
            }
        }

        /// <summary>
        /// Parses the index of the string into element of function block.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="type">The type.</param>
        private void ParseIndex(string expression, SimpleOperandType type)
        {
            // The indexed memory and constant types handled by this method; the list is rebuilt on
            // each call.
            List<SimpleOperandType> functionBlockElements = new List<SimpleOperandType>()
                {
                    SimpleOperandType.MemoryBitIndex,
                    SimpleOperandType.MemoryWordIndex,
                    SimpleOperandType.MemoryDoubleWordIndex,
                    SimpleOperandType.MemoryFloatWordIndex,
                    SimpleOperandType.ConstantWordIndex,
                    SimpleOperandType.ConstantDoubleWordIndex,
                    SimpleOperandType.ConstantFloatWordIndex 
                    };

            if (functionBlockElements.Contains(type))
            {
                // Splitting on both brackets turns MW45[i1] into MW45, i1 and an empty trailing
                // part, so any text with a bracket gives at least two parts. Text without a
                // bracket gives one part and is marked invalid.
                string[] expressionSlices = expression.Split('[', ']');
                if (expressionSlices.Length >= 2)
                {
                    ////MX45[i1]=$FF | MW45[i1]=256 | MD45[i1]=1.2 | MF45[i1]=$3D2_*8 | KW34[i1] | KD34[i1] | KF34[i1]
                    if (OperandTypeHelpers.ItsOperandType(expressionSlices[1]) == SimpleOperandType.Symbol)
                    {
                        // When the index is itself a symbol, the whole text is recorded as the
                        // symbol by writing the field directly, so the IsVariable flag from the
                        // constructor also stays true. The index symbol is then resolved to its
                        // address in the PLC object table.
                        this._isSymbol = true;
                        this._symbol = expression;

                        string variableExpression = SoMachineBasicContext.Instance.PlcObjects.GetAddress(expressionSlices[1]);
                        // If the index symbol has no address, nothing more changes: the operand
                        // stays valid and keeps the variable built from the raw text and its
                        // original type.
                        if (!string.IsNullOrEmpty(variableExpression))
                        {
                            if (OperandTypeHelpers.IsVariable(variableExpression))
                            {
                                this._isVariable = true;
                                // The variable is rebuilt from the base text and the resolved
                                // index address, and the type is recomputed from it. The bounds,
                                // however, are read from the original expression text, not from
                                // the rebuilt variable.
                                this._variable = new OperandVariable(expressionSlices[0], variableExpression);
                                this._operandType = OperandTypeHelpers.ItsOperandType(this._variable.ToString());
                                this.HasSpecifcBounds = OperandTypeHelpers.HasSpecificBounds(
                                    expression, this._operandType);
                                if (this.HasSpecifcBounds)
                                {
                                    this.LowerBound = OperandTypeHelpers.GetLowerBound(
                                        expression, this._operandType);
                                    this.UpperBound = OperandTypeHelpers.GetUpperBound(
                                        expression, this._operandType);
                                }
                            }
                            else
                            {
                                // parses clause failure
                                this.IsValid = false;
                            }
                        }
                    }
                    else
                    {
                        // An index that is not a symbol is kept as written, for example i1 from
                        // MW45[i1], with no further check; the type and bounds stay as classified
                        // from the whole text.
                        this._variable = new OperandVariable(expressionSlices[0], expressionSlices[1]);
                    }
                }
                else
                {
                    // parses clause failure
                    this.IsValid = false;
                }
            }
        }

        /// <summary>
        /// Parses the range or extraction.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="type">The type.</param>
        private void ParseRangeOrExtraction(string expression, SimpleOperandType type)
        {
            // Types written as a base, a colon and an index.
            List<SimpleOperandType> ranges = new List<SimpleOperandType>()
                {
                    SimpleOperandType.AnalogIoRange,
                    SimpleOperandType.AnalogIoStatusRange,
                    SimpleOperandType.DiscretOutputRange,
                    SimpleOperandType.DiscretInputRange,
                    SimpleOperandType.DiscretOutputRange,
                    SimpleOperandType.MemoryBitRange,
                    SimpleOperandType.SystemBitRange,
                    SimpleOperandType.SystemWordRange,
                    SimpleOperandType.GraphcetRange,
                    SimpleOperandType.MemoryWordRange,
                    SimpleOperandType.MemoryDoubleWordRange,
                    SimpleOperandType.MemoryFloatWordRange,
                    SimpleOperandType.ConstantWordRange,
                    SimpleOperandType.ConstantDoubleWordRange,
                    SimpleOperandType.ConstantFloatWordRange,
                    SimpleOperandType.OutputAssemblyRange,
                    SimpleOperandType.InputAssemblyRange,
                    SimpleOperandType.InputRegisterRange,
                    SimpleOperandType.HoldingRegisterRange,
                    SimpleOperandType.DigitalInputIoScannerRange,
                    SimpleOperandType.DigitalOutputIoScannerRange,
                    SimpleOperandType.RegisterInputIoScannerRange,
                    SimpleOperandType.RegisterOutputIoScannerRange
                    };
            // Bit-extraction types plus Strings; Strings has its own fallback below when the colon
            // form does not parse.
            List<SimpleOperandType> extractionRanges = new List<SimpleOperandType>()
                {
                    SimpleOperandType.MemoryWordBitExtraction,
                    SimpleOperandType.ConstantWordBitExtraction,
                    SimpleOperandType.SystemWordBitExtraction,
                    SimpleOperandType.AnalogInputBitExtraction,
                    SimpleOperandType.AnalogOutputBitExtraction,
                    SimpleOperandType.AnalogIoStatusBitExtraction,
                    SimpleOperandType.InputAssemblyBitExtraction,
                    SimpleOperandType.OutputAssemblyBitExtraction,
                    SimpleOperandType.InputRegisterBitExtraction,
                    SimpleOperandType.HoldingRegisterBitExtraction,
                    SimpleOperandType.RegisterInputIoScannerExtraction,
                    SimpleOperandType.RegisterOutputIoScannerExtraction,
                    SimpleOperandType.UserFunctionParamWordBitExtraction,
                    SimpleOperandType.UserFunctionVarWordBitExtraction,
                    SimpleOperandType.UserFunctionRetWordBitExtraction,
                    SimpleOperandType.Strings
                    };

            if (ranges.Contains(type))
            {
                // The part after the colon must parse as a 32-bit integer once every X is removed,
                // so MW0:5 and MW0:X5 both give index 5. No colon, more than one colon, or a
                // non-numeric index makes the operand invalid.
                string[] expressionSlices = expression.Split(':');
                if (expressionSlices.Length == 2
                    && int.TryParse(expressionSlices[1].Replace("X", string.Empty), out int indexin))
                {
                    this._variable = new OperandVariable(expressionSlices[0], indexin, this._operandType);
                }
                else
                {
                    // parses clause failure
                    this.IsValid = false;
                }
            }
            else if (extractionRanges.Contains(type))
            {
                string[] expressionSlices = expression.Split(':');
                // Uses the same colon form as ranges. A Strings type that does not fit that form
                // gets an index computed from the text length instead of failing.
                if (expressionSlices.Length == 2 && int.TryParse(expressionSlices[1].Replace("X", string.Empty), out int indexin))
                    this._variable = new OperandVariable(expressionSlices[0], indexin, this._operandType);
                else if (type == SimpleOperandType.Strings)
                {
                    // For lengths of two or more, this equals half the length rounded down. Length
                    // 10 gives 8/2 + 0 = 4, then 5 because 8 is even. Length 9 gives 7/2 + 1 = 4,
                    // with no increment.
                    int index = (expression.Length - 2) / 2
                                + ((expression.Length - 2) % 2);

                    if ((expression.Length - 2) % 2 == 0)
                    {
                        ++index;
                    }

                    // Here the whole text is used as the base, not just the part before a colon.
                    this._variable = new OperandVariable(expression, index, this._operandType);
                }
                else
                {
                    // parses clause failure
                    this.IsValid = false;
                }
            }
        }

        /// <summary>
        /// Parses the symbol.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="type">The type.</param>
        private void ParseSymbol(string expression, SimpleOperandType type)
        {
            // Only symbol-typed text is handled. IsSymbol is set through its setter, which clears
            // the variable flag set by the constructor, and the raw text becomes the symbol.
            if (type == SimpleOperandType.Symbol)
            {
                this.IsSymbol = true;
                this._symbol = expression;

                // The manager used here comes from the service locator, not from the constructor
                // argument, so ServiceLocator.Current must be set up for symbol input whichever
                // constructor is used.
                IInstructionValidatorManager instructionValidatorManager = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>();

                if (instructionValidatorManager.IsValidSymbol(expression))
                {
                    // Splitting on dots, colons and brackets, with empty parts dropped, gives a
                    // name and at most one argument: S1.P, S1:3 and S1[2] each give two parts.
                    // Three or more parts leave the name empty, and the table check below then
                    // decides the outcome.
                    string[] parseSymbol = expression.Split(new string[] { ".", ":", "[", "]" }, System.StringSplitOptions.RemoveEmptyEntries);

                    string symbol = string.Empty; 
                    string symbolOptArg = string.Empty;
                    if (parseSymbol.Length == 2)
                    {
                        symbol = parseSymbol[0];
                        symbolOptArg = parseSymbol[1];
                    }
                    else if (parseSymbol.Length == 1)
                    {
                        symbol = parseSymbol[0];
                    }

                    // An unknown symbol makes the operand invalid. A known symbol whose address is
                    // empty stays a valid symbol with no variable or function block set.
                    if (SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(symbol))
                    {
                        string address = SoMachineBasicContext.Instance.PlcObjects.GetAddress(symbol);
                        if (!string.IsNullOrEmpty(address))
                        {
                            if (OperandTypeHelpers.IsVariable(address))
                            {
                                // A colon means bit extraction. The argument must match the
                                // integer address pattern and parse as an int under the current
                                // culture, and the type is taken from the address with the offset
                                // appended: a symbol mapped to MW10 with argument 3 is classified
                                // as MW10:3.
                                if (expression.Contains(":"))
                                {
                                    // It is a bit extraction.
                                    if (AddressParser.Integer.IsMatch(symbolOptArg))
                                    {
                                        int offset;
                                        if (int.TryParse(symbolOptArg, NumberStyles.Integer, CultureInfo.CurrentCulture, out offset))
                                        {
                                            // This writes the field directly, so the IsSymbol flag
                                            // set above stays true along with IsVariable.
                                            this._isVariable = true;
                                            this._operandType = OperandTypeHelpers.ItsOperandType(address + ":" + offset);
                                            this._variable = new OperandVariable(address, offset, this._operandType);
                                            return;
                                        }
                                        else
                                        {
                                            // parses clause failure
                                            this.IsValid = false;
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // parses clause failure
                                        this.IsValid = false;
                                        return;
                                    }
                                }
                                else if (expression.Contains("[") || expression.Contains("]"))
                                {
                                    // It is an array var or array function block.
                                    if (OperandTypeHelpers.IsVariable(symbolOptArg))
                                    {
                                        ////sys.W[i1] | MW45[2]=256
                                        this._isVariable = true;
                                        // An argument that is itself a variable is combined with
                                        // the symbol's address, as in the sys.W[i1] form. The
                                        // method then returns at the end of this branch without
                                        // computing bounds.
                                        this._variable = new OperandVariable(address, symbolOptArg);
                                        this._operandType = OperandTypeHelpers.ItsOperandType(this._variable.ToString());
                                    }
                                    else
                                    {
                                        ////symbol[symbol] 
                                        if (!SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(symbolOptArg))
                                        {
                                            // parses clause failure
                                            this.IsValid = false;
                                            return;
                                        }

                                        // A symbol used as the index must be known and must map to
                                        // a variable address; anything else makes the operand
                                        // invalid.
                                        string variableRelatedtoSymbol = SoMachineBasicContext.Instance.PlcObjects.GetAddress(symbolOptArg);
                                        if (OperandTypeHelpers.IsVariable(variableRelatedtoSymbol))
                                        {
                                            ////sys.W[symbol] | MW45[symbol]=256
                                            this._isVariable = true;
                                            this._variable = new OperandVariable(address, variableRelatedtoSymbol);
                                            this._operandType = OperandTypeHelpers.ItsOperandType(this._variable.ToString());
                                            return;
                                        }
                                        
                                        // parses clause failure
                                        this.IsValid = false;
                                        return;
                                    }

                                    return;
                                }
                                else if (expression.Contains("."))
                                {
                                    // parses clause failure
                                    this.IsValid = false;
                                    return;
                                }

                                // Reached only for a plain symbol name with no colon, bracket or
                                // dot. The variable is the symbol's address, and the type and
                                // bounds are taken from that address text.
                                this._isVariable = true;
                                this._variable = new OperandVariable(address);
                                this._operandType = OperandTypeHelpers.ItsOperandType(this._variable.ToString());
                                this.HasSpecifcBounds = OperandTypeHelpers.HasSpecificBounds(
                                    this._variable.ToString(), this._operandType);
                                if (this.HasSpecifcBounds)
                                {
                                    this.LowerBound = OperandTypeHelpers.GetLowerBound(this._variable.ToString(), this._operandType);
                                    this.UpperBound = OperandTypeHelpers.GetUpperBound(this._variable.ToString(), this._operandType);
                                }
                            }
                            else if (OperandTypeHelpers.IsFunctionBlock(address))
                            {
                                // A function block address accepts only the plain or dotted form;
                                // a colon or bracket form is invalid. The flag is written to the
                                // field directly, so IsSymbol remains true.
                                if (!expression.Contains(":") && !expression.Contains("[") && !expression.Contains("]"))
                                {
                                    ////%TM1.P
                                    this._isFunctionBlock = true;
                                    // When the address resolves to a CustomSymbol object and
                                    // splits on a dot into exactly a block and an element, those
                                    // parts are used. In every other case the whole address is
                                    // used, with the symbol's argument as the element if there is
                                    // one.
                                    CustomSymbol operandFse = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(address, true, true) as CustomSymbol;
                                    if (operandFse != null)
                                    {
                                        string[] addressParts = address.Split(new string[] { "." }, System.StringSplitOptions.None);
                                        if (addressParts.Length == 2)
                                        {
                                            this._functionBlock = new OperandFunctionBlock(addressParts[0], addressParts[1]);
                                        }
                                        else
                                        {
                                            this._functionBlock = string.IsNullOrEmpty(symbolOptArg) ? new OperandFunctionBlock(address)
                                                                      : new OperandFunctionBlock(
                                                                          address, symbolOptArg);
                                        }
                                    }
                                    else
                                    {
                                        this._functionBlock = string.IsNullOrEmpty(symbolOptArg) ? new OperandFunctionBlock(address)
                                                                  : new OperandFunctionBlock(
                                                                      address, symbolOptArg);
                                    }

                                    // The type comes from the rebuilt block text, while the bounds
                                    // are read from the original symbol expression using that new
                                    // type.
                                    this._operandType = OperandTypeHelpers.ItsOperandType(this._functionBlock.ToString());
                                    this.HasSpecifcBounds = OperandTypeHelpers.HasSpecificBounds(expression, this._operandType);
                                    if (this.HasSpecifcBounds)
                                    {
                                        this.LowerBound = OperandTypeHelpers.GetLowerBound(expression, this._operandType);
                                        this.UpperBound = OperandTypeHelpers.GetUpperBound(expression, this._operandType);
                                    }
                                }
                                else
                                {
                                    // parses clause failure
                                    this.IsValid = false;
                                    return;
                                }
                            }
                            else
                            {
                                // parses clause failure
                                this.IsValid = false;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // parses clause failure
                        this.IsValid = false;
                        return;
                    }
                }
                else
                {
                    // parses clause failure
                    this.IsValid = false;
                }
            }
        }

        /// <summary>
        /// Create an instance of the operand.
        /// </summary>
        /// <param name="instructionValidatorManager">The instruction Validator Manager.</param>
        /// <param name="operand">
        /// The operands.
        /// </param>
        /// <returns>The parsed operand.</returns>
        public static SimpleOperand ParseOperand(IInstructionValidatorManager instructionValidatorManager, string operand)
        {
            // Static entry point that does the same as the two-argument constructor; parsing,
            // validation and the symbol lookup all happen inside that constructor.
            return new SimpleOperand(instructionValidatorManager, operand);
        }

        #endregion

    }
}
