/*
 * Classifies operand text from an IL program into a SimpleOperandType and answers follow-up
 * questions about those types, such as whether a type is a range, a bit string, a bit extraction
 * or a function block. ItsOperandType is the hub. It tries an ordered list of anchored address and
 * value patterns, then the base addresses of user and factory function blocks, then the template
 * function block instances of the current project, and lastly the symbol pattern. Most text checks
 * call ItsOperandType and test its result, so changing a pattern or its place in the list changes
 * all of them. Function block queries split the descriptor into base, index and extension, fetch
 * the block from the context resolved through ServiceLocator, and look up its element by visible
 * name.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.LanguageModel;

    /// <summary>
    /// Tells the operand type of an operand written in the program (%MW3, %I0.2, %TM1.P, 16#FF,
    /// MySymbol ...) and answers questions on operand types.
    /// </summary>
    public static class OperandTypeHelpers
    {
        #region Fields

        /// <summary>
        /// Every pattern in the class uses these options, so "%mw3" and "%MW3" classify alike, and
        /// matching doesn't depend on the thread culture.
        /// </summary>
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        /// <summary>
        /// Rack-style I/O address of two or three dot-separated numbers, so "%I0.2" and "%I1.0.3"
        /// both fit; it is spliced into larger patterns and isn't anchored on its own.
        /// </summary>
        private const string Io = @"(\d+\.)?\d+\.\d+";

        /// <summary>
        /// Index suffix of an indexed object: a memory word or a user function word parameter in
        /// square brackets, as in "%MW0[%MW1]" or "%MW0[%UDF2.PARAMW1]"; no other kind of index is
        /// accepted.
        /// </summary>
        private const string Index = @"\[(%MW\d+|%UDF\d+\.PARAMW\d+)\]";

        /// <summary>
        /// Operand forms, tried in this order; each pattern matches the whole operand.
        /// </summary>
        private static readonly List<KeyValuePair<Regex, SimpleOperandType>> Forms = new List<KeyValuePair<Regex, SimpleOperandType>>
        {
            // Bit extractions
            Form(@"%MW\d+:X\d+", SimpleOperandType.MemoryWordBitExtraction),
            Form(@"%MD\d+:X\d+", SimpleOperandType.MemoryDoubleBitExtraction),
            Form(@"%MF\d+:X\d+", SimpleOperandType.MemoryFloatBitExtraction),
            Form(@"%KW\d+:X\d+", SimpleOperandType.ConstantWordBitExtraction),
            Form(@"%SW\d+:X\d+", SimpleOperandType.SystemWordBitExtraction),
            Form(@"%IW" + Io + @":X\d+", SimpleOperandType.AnalogInputBitExtraction),
            Form(@"%QW" + Io + @":X\d+", SimpleOperandType.AnalogOutputBitExtraction),
            Form(@"%(IWS|QWS)" + Io + @":X\d+", SimpleOperandType.AnalogIoStatusBitExtraction),
            Form(@"%IWE\d+:X\d+", SimpleOperandType.InputAssemblyBitExtraction),
            Form(@"%QWE\d+:X\d+", SimpleOperandType.OutputAssemblyBitExtraction),
            Form(@"%QWM\d+:X\d+", SimpleOperandType.InputRegisterBitExtraction),
            Form(@"%IWM\d+:X\d+", SimpleOperandType.HoldingRegisterBitExtraction),
            Form(@"%IWN\d+\.\d+\.\d+:X\d+", SimpleOperandType.RegisterInputIoScannerExtraction),
            Form(@"%QWN\d+\.\d+\.\d+:X\d+", SimpleOperandType.RegisterOutputIoScannerExtraction),
            Form(@"%IWNS\d+(\.\d+)?:X\d+", SimpleOperandType.RegisterInputIoScannerExtraction),
            Form(@"%UDF\d+\.PARAMW\d+:X\d+", SimpleOperandType.UserFunctionParamWordBitExtraction),
            Form(@"%UDF\d+\.VARW\d+:X\d+", SimpleOperandType.UserFunctionVarWordBitExtraction),
            Form(@"%UDF\d+\.RETW\d+:X\d+", SimpleOperandType.UserFunctionRetWordBitExtraction),

            // Ranges (tables and bit strings)
            Form(@"%M\d+:\d+", SimpleOperandType.MemoryBitRange),
            Form(@"%S\d+:\d+", SimpleOperandType.SystemBitRange),
            Form(@"%X\d+:\d+", SimpleOperandType.GraphcetRange),
            Form(@"%I" + Io + @":\d+", SimpleOperandType.DiscretInputRange),
            Form(@"%Q" + Io + @":\d+", SimpleOperandType.DiscretOutputRange),
            Form(@"%MW\d+:\d+", SimpleOperandType.MemoryWordRange),
            Form(@"%MD\d+:\d+", SimpleOperandType.MemoryDoubleWordRange),
            Form(@"%MF\d+:\d+", SimpleOperandType.MemoryFloatWordRange),
            Form(@"%KW\d+:\d+", SimpleOperandType.ConstantWordRange),
            Form(@"%KD\d+:\d+", SimpleOperandType.ConstantDoubleWordRange),
            Form(@"%KF\d+:\d+", SimpleOperandType.ConstantFloatWordRange),
            Form(@"%SW\d+:\d+", SimpleOperandType.SystemWordRange),
            Form(@"%(IW|QW)" + Io + @":\d+", SimpleOperandType.AnalogIoRange),
            Form(@"%(IWS|QWS)" + Io + @":\d+", SimpleOperandType.AnalogIoStatusRange),
            Form(@"%IWE\d+:\d+", SimpleOperandType.InputAssemblyRange),
            Form(@"%QWE\d+:\d+", SimpleOperandType.OutputAssemblyRange),
            Form(@"%QWM\d+:\d+", SimpleOperandType.InputRegisterRange),
            Form(@"%IWM\d+:\d+", SimpleOperandType.HoldingRegisterRange),
            Form(@"%IN\d+\.\d+\.\d+:\d+", SimpleOperandType.DigitalInputIoScannerRange),
            Form(@"%QN\d+\.\d+\.\d+:\d+", SimpleOperandType.DigitalOutputIoScannerRange),
            Form(@"%IWN\d+\.\d+\.\d+:\d+", SimpleOperandType.RegisterInputIoScannerRange),
            Form(@"%QWN\d+\.\d+\.\d+:\d+", SimpleOperandType.RegisterOutputIoScannerRange),
            Form(@"%IWNS\d+\.\d+:\d+", SimpleOperandType.RegisterInputIoScannerStatusRange),
            Form(@"%IWNS\d+:\d+", SimpleOperandType.RegisterDeviceIoScannerStatusRange),

            // Indexed objects
            Form(@"%M\d+" + Index, SimpleOperandType.MemoryBitIndex),
            Form(@"%MW\d+" + Index, SimpleOperandType.MemoryWordIndex),
            Form(@"%MD\d+" + Index, SimpleOperandType.MemoryDoubleWordIndex),
            Form(@"%MF\d+" + Index, SimpleOperandType.MemoryFloatWordIndex),
            Form(@"%KW\d+" + Index, SimpleOperandType.ConstantWordIndex),
            Form(@"%KD\d+" + Index, SimpleOperandType.ConstantDoubleWordIndex),
            Form(@"%KF\d+" + Index, SimpleOperandType.ConstantFloatWordIndex),

            // Simple objects
            Form(@"%M\d+", SimpleOperandType.MemoryBit),
            Form(@"%S\d+", SimpleOperandType.SystemBit),
            Form(@"%X\d+", SimpleOperandType.GrafcetStep),
            Form(@"%I" + Io, SimpleOperandType.DiscretInput),
            Form(@"%Q" + Io, SimpleOperandType.DiscretOutput),
            Form(@"%MW\d+", SimpleOperandType.MemoryWord),
            Form(@"%MD\d+", SimpleOperandType.MemoryDoubleWord),
            Form(@"%MF\d+", SimpleOperandType.MemoryFloatWord),
            Form(@"%KW\d+", SimpleOperandType.ConstantWord),
            Form(@"%KD\d+", SimpleOperandType.ConstantDoubleWord),
            Form(@"%KF\d+", SimpleOperandType.ConstantFloatWord),
            Form(@"%SW\d+", SimpleOperandType.SystemWord),
            Form(@"%IW" + Io, SimpleOperandType.AnalogInput),
            Form(@"%QW" + Io, SimpleOperandType.AnalogOutput),
            Form(@"%(IWS|QWS)" + Io, SimpleOperandType.AnalogIoStatus),
            Form(@"%IWE\d+", SimpleOperandType.InputAssembly),
            Form(@"%QWE\d+", SimpleOperandType.OutputAssembly),
            Form(@"%QWM\d+", SimpleOperandType.InputRegister),
            Form(@"%IWM\d+", SimpleOperandType.HoldingRegister),
            Form(@"%IN\d+\.\d+\.\d+", SimpleOperandType.DigitalInputIoScanner),
            Form(@"%QN\d+\.\d+\.\d+", SimpleOperandType.DigitalOutputIoScanner),
            Form(@"%IWN\d+\.\d+\.\d+", SimpleOperandType.RegisterInputIoScanner),
            Form(@"%QWN\d+\.\d+\.\d+", SimpleOperandType.RegisterOutputIoScanner),
            Form(@"%IWNS\d+\.\d+", SimpleOperandType.RegisterInputIoScannerStatus),
            Form(@"%IWNS\d+", SimpleOperandType.RegisterDeviceIoScannerStatus),

            // User function objects
            Form(@"%UDF\d+\.PARAMW\d+", SimpleOperandType.UserFunctionParamWord),
            Form(@"%UDF\d+\.VARW\d+", SimpleOperandType.UserFunctionVarWord),
            Form(@"%UDF\d+\.RETW\d+", SimpleOperandType.UserFunctionRetWord),
            Form(@"%UDF\d+\.PARAMD\d+", SimpleOperandType.UserFunctionParamDoubleWord),
            Form(@"%UDF\d+\.VARD\d+", SimpleOperandType.UserFunctionVarDoubleWord),
            Form(@"%UDF\d+\.RETD\d+", SimpleOperandType.UserFunctionRetDoubleWord),
            Form(@"%UDF\d+\.PARAMF\d+", SimpleOperandType.UserFunctionParamFloat),
            Form(@"%UDF\d+\.VARF\d+", SimpleOperandType.UserFunctionVarFloat),
            Form(@"%UDF\d+\.RETF\d+", SimpleOperandType.UserFunctionRetFloat),

            // Function blocks of the controller
            Form(@"%TM\d+(\.\w+)?", SimpleOperandType.TimerFunctionBlock),
            Form(@"%C\d+(\.\w+)?", SimpleOperandType.CounterFunctionBlock),
            Form(@"%R\d+(\.\w+)?", SimpleOperandType.LifoFifoRegisterFunctionBlock),
            Form(@"%DR\d+(\.\w+)?", SimpleOperandType.DrumControllerFunctionBlock),
            Form(@"%SBR\d+(\.\w+)?", SimpleOperandType.ShiftBitRegisterFunctionBlock),
            Form(@"%SC\d+(\.\w+)?", SimpleOperandType.StepCounterFunctionBlock),
            Form(@"%SCH\d+(\.\w+)?", SimpleOperandType.ScheduleFunctionBlock),
            Form(@"%FC\d+\.(PD|VD)", SimpleOperandType.FastCounterFunctionBlockDoubleValue),
            Form(@"%FC\d+(\.\w+)?", SimpleOperandType.FastCounterFunctionBlock),
            Form(@"%HSC\d+\.(PD|VD|S0D|S1D|CD)", SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue),
            Form(@"%HSC\d+(\.\w+)?", SimpleOperandType.HighSpeedCounterFunctionBlock),
            Form(@"%PLS\d+\.(PD|ND)", SimpleOperandType.PulseFunctionBlockDoubleValue),
            Form(@"%PLS\d+(\.\w+)?", SimpleOperandType.PulseFunctionBlock),
            Form(@"%PWM\d+(\.\w+)?", SimpleOperandType.PulseWidthModulationFunctionBlock),
            Form(@"%MSG\d+(\.\w+)?", SimpleOperandType.MessageFunctionBlock),
            Form(@"%FREQGEN\d+\.FREQ", SimpleOperandType.FrequencyGeneratorDoubleValue),
            Form(@"%FREQGEN\d+(\.\w+)?", SimpleOperandType.FrequencyGenerator),
            Form(@"%PTO\d+(\.\w+)?", SimpleOperandType.PtoAxisRef),
            Form(@"%DRV\d+(\.\w+)?", SimpleOperandType.DriveAxisRef),
            Form(@"%MT\d+(\.\w+)?", SimpleOperandType.PtoMtRef),

            // Values
            Form(@"TRUE|FALSE", SimpleOperandType.Bool),
            Form(@"(16)?#[0-9A-F]+", SimpleOperandType.Hexadecimal),
            Form(@"[+-]?\d+", SimpleOperandType.Integer),
            Form(@"[+-]?(\d+\.\d*|\.\d+|\d+)(E[+-]?\d+)?", SimpleOperandType.Float),
            Form(@"'[^']{2}'", SimpleOperandType.TwoChars),
            Form("\"[^\"]*\"", SimpleOperandType.Strings),
        };

        /// <summary>
        /// Fallback symbol shape: a letter or underscore first, then letters, digits or
        /// underscores, with at most one ".x", ":x" or "[...]" suffix, e.g. "Tank.Level" or
        /// "Tab[%MW2]". A leading "%" never fits, so an address that failed every form is not taken
        /// as a symbol.
        /// </summary>
        private static readonly Regex SymbolForm = new Regex(@"^[\p{L}_][\p{L}0-9_]*([\.:][\p{L}0-9_]+|\[[\p{L}0-9_%]+\])?$", Options);

        /// <summary>
        /// Splits a function block descriptor: "%TM0.V" gives base "%TM", index "0" and extension
        /// "V". Without a dot the extension group is unsuccessful, which the function block queries
        /// use to tell a bare block from one of its objects.
        /// </summary>
        private static readonly Regex FunctionBlockForm = new Regex(@"^(?<base>%[A-Z_]+)(?<index>\d+)(\.(?<extension>\w+))?$", Options);

        /// <summary>
        /// For "-12.50E3" this gives sign "-", exponent "12" (the integer digits), decimals "50"
        /// and power "3".
        /// </summary>
        private static readonly Regex FloatSubparts = new Regex(@"^\s*(?<sign>[+-]?)(?<exponent>\d*)(\.(?<decimals>\d*))?(E(?<power>[+-]?\d+))?\s*$", Options);

        /// <summary>
        /// The match stops at the first digit, so "%UDF1.PARAMW2" yields "%UDF".
        /// </summary>
        private static readonly Regex Mask = new Regex(@"^%[A-Z_]+", Options);

        /// <summary>
        /// Only the first run of digits after the letters is taken: "%I1.0.3" gives 1 and
        /// "%SW12:X3" gives 12.
        /// </summary>
        private static readonly Regex IndexOfVariable = new Regex(@"^%[A-Z_]+(?<index>\d+)", Options);

        /// <summary>
        /// Reads the length after a final colon when it is all digits: "%MW0:4" gives 4, while
        /// "%MW3:X2" doesn't match because of the X.
        /// </summary>
        private static readonly Regex RangeLength = new Regex(@":(?<length>\d+)$", Options);

        #endregion

        #region Operand type

        /// <summary>
        /// Returns the operand type of the operand; None when it is none of the known forms.
        /// </summary>
        public static SimpleOperandType ItsOperandType(this string operand)
        {
            // Null, empty or blank text is None, so IsNumber, IsVariable and the other checks
            // built on this method pass null through without throwing.
            if (string.IsNullOrWhiteSpace(operand))
            {
                return SimpleOperandType.None;
            }

            // Every later check uses the trimmed text, so surrounding spaces never change the
            // result.
            var text = operand.Trim();
            // Forms are tried in list order and the first match wins, so the order sets priority.
            // "%FC0.PD" must hit the fast counter double-value form before the broader
            // "%FC\d+(\.\w+)?" form that also matches it, and "12" must hit Integer before the
            // Float form, which also accepts plain digits. A new form that overlaps an existing
            // one has to go before the broader one.
            foreach (var form in Forms)
            {
                if (form.Key.IsMatch(text))
                {
                    // The Integer form accepts any number of digits, and values outside the 16-bit
                    // range become DInteger: "32767" stays Integer, while "32768" and "-40000"
                    // become DInteger. A number too long for a long also becomes DInteger, because
                    // IsInt16 then fails to parse it.
                    return form.Value == SimpleOperandType.Integer && !IsInt16(text) ? SimpleOperandType.DInteger : form.Value;
                }
            }

            // Reached only when no fixed form matched, e.g. "%MYFB3.Q" for a block whose base
            // address has no pattern of its own.
            var functionBlock = FunctionBlockForm.Match(text);
            if (functionBlock.Success)
            {
                var baseAddress = functionBlock.Groups["base"].Value;
                // With no current project, the user function block check is skipped and only the
                // factory base addresses are consulted.
                var project = CurrentProject;
                // User-defined bases are checked before factory ones, so a user base equal to a
                // factory base is reported as UserDefineFunctionBlock. Bases are compared without
                // regard to case.
                if (project != null && project.SoftwareConfiguration.UserFunctionBlockPous.Any(p => string.Equals(p.BaseAddress, baseAddress, StringComparison.OrdinalIgnoreCase)))
                {
                    return SimpleOperandType.UserDefineFunctionBlock;
                }

                // A descriptor with the block shape but an unknown base falls through to the
                // checks below; because it starts with "%", it can't pass SymbolForm and ends as
                // None unless it names a template instance.
                if (FunctionBlockFactoryManager.Instance.FunctionBlockBaseAddresses.Any(b => string.Equals(b, baseAddress, StringComparison.OrdinalIgnoreCase)))
                {
                    return SimpleOperandType.GenericFunctionBlock;
                }
            }

            // The text before the first dot names the instance: "Pump1.Q" gives "Pump1". It is
            // compared, ignoring case, with the addresses of the template function blocks of every
            // user function block POU.
            var instance = text.Split('.')[0];
            // The project is read again here because the earlier read is scoped to the block
            // above.
            var context = CurrentProject;
            if (context != null && context.SoftwareConfiguration.UserFunctionBlockPous.SelectMany(p => p.TemplateFunctionBlocks).Any(t => string.Equals(t.Address, instance, StringComparison.OrdinalIgnoreCase)))
            {
                return SimpleOperandType.IndexedFunctionBlock;
            }

            // Anything left that fits SymbolForm is reported as Symbol, whether or not such a
            // symbol is declared.
            return SymbolForm.IsMatch(text) ? SimpleOperandType.Symbol : SimpleOperandType.None;
        }

        /// <summary>
        /// Returns the letters of the address, e.g. "%SW" for "%SW12:X3".
        /// </summary>
        public static string ItsOperandMask(this string operand)
        {
            // Null becomes empty, so this method never throws, and text that doesn't start with
            // "%" and a letter gives an empty mask. Upper-casing gives the same mask for "%sw1"
            // and "%SW1".
            var match = Mask.Match((operand ?? string.Empty).Trim());
            return match.Success ? match.Value.ToUpperInvariant() : string.Empty;
        }

        /// <summary>
        /// Reads the index of the address, e.g. 12 for "%SW12:X3". Returns false when there is none.
        /// </summary>
        public static bool ExtractIndexFromVariable(this string operand, out int index)
        {
            // The index stays -1 when the pattern doesn't match, because the && skips TryParse.
            // When the pattern matches but the digits overflow an int, TryParse sets the index to
            // 0 and the method returns false.
            index = -1;
            var match = IndexOfVariable.Match((operand ?? string.Empty).Trim());
            return match.Success && int.TryParse(match.Groups["index"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out index);
        }

        #endregion

        #region Text checks

        /// <summary>
        /// Tells whether the text is a number: integer, real or hexadecimal.
        /// </summary>
        public static bool IsNumber(this string text)
        {
            // Uses the constant classification, so "16#FF" and "1.5E3" count as numbers, while
            // "TRUE", "'AB'" and addresses such as "%MW0" don't.
            var type = ItsConstantType(text);
            return type == SimpleOperandType.Integer || type == SimpleOperandType.DInteger || type == SimpleOperandType.Float || type == SimpleOperandType.Hexadecimal;
        }

        /// <summary>
        /// Tells whether the text is a string between double quotes.
        /// </summary>
        public static bool IsString(string text)
        {
            // Only text fully enclosed in double quotes counts; "'AB'" is TwoChars, not a string.
            return ItsConstantType(text) == SimpleOperandType.Strings;
        }

        /// <summary>
        /// Tells whether the text is a value: number, boolean, two characters or string.
        /// </summary>
        public static bool IsConstant(string text)
        {
            // Booleans, numbers in any notation, two-character literals and strings all count;
            // null or blank text gives None and so false.
            return ItsConstantType(text) != SimpleOperandType.None;
        }

        /// <summary>
        /// Tells whether the text is written as a symbol rather than an address or a value.
        /// </summary>
        public static bool IsSymbol(string text)
        {
            // Addresses starting with "%" and constants are ruled out before the shape check, so
            // "TRUE" and "FALSE", which fit SymbolForm, are not symbols. Unlike ItsOperandType,
            // this doesn't consult the project, so a template instance name passes here as well.
            return !string.IsNullOrWhiteSpace(text) && !text.Trim().StartsWith("%", StringComparison.Ordinal) && !IsConstant(text) && SymbolForm.IsMatch(text.Trim());
        }

        /// <summary>
        /// Tells whether the text is the address of an object of the controller.
        /// </summary>
        public static bool IsVariable(string text)
        {
            // Any classified type that is neither a symbol nor a constant counts, including
            // function blocks, indexed and user function blocks, ranges and bit extractions.
            var type = ItsOperandType(text);
            // IsConstant classifies the same text again, which amounts to excluding the value
            // types from the type found above.
            return type != SimpleOperandType.None && type != SimpleOperandType.Symbol && !IsConstant(text);
        }

        /// <summary>
        /// Tells whether the text names a PID block ("PID 3", "PID3").
        /// </summary>
        public static bool IsPid(string text)
        {
            // Space between "PID" and the number is optional and case is ignored: "pid 3" and
            // "PID12" match, while "PID" alone and "PID-1" don't.
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text.Trim(), @"^PID\s*\d+$", Options);
        }

        /// <summary>
        /// Tells whether the text is a function block or one of its objects.
        /// </summary>
        public static bool IsFunctionBlock(this string text)
        {
            // Classifies first, so a user-defined block descriptor is recognised only while a
            // project is current.
            return IsFunctionBlock(ItsOperandType(text));
        }

        /// <summary>
        /// Tells whether the text is a bit extracted from a word.
        /// </summary>
        public static bool IsBitExtraction(string text)
        {
            return IsBitExtraction(ItsOperandType(text));
        }

        /// <summary>
        /// Splits a real value into sign, integer digits (group "exponent"), decimals and power of ten.
        /// </summary>
        public static Match ExtractFloatSubparts(string value)
        {
            // Every group is optional and the pattern allows surrounding whitespace, so an empty
            // or blank value still matches with all groups empty; callers must inspect the groups,
            // not just Success.
            return FloatSubparts.Match(value ?? string.Empty);
        }

        /// <summary>
        /// Tells whether the text is a bit string (%M0:8, %I0.0:4 ...).
        /// </summary>
        public static bool IsValidBitString(this string text)
        {
            // Both the type and the length must pass: "%M0:8" is accepted, "%M0:40" and "%M0:0"
            // fail on length, and "%MW0:8" fails on type because word tables aren't bit strings.
            return IsBitString(ItsOperandType(text)) && ValidateBitString(text) == LadderValidationStates.Valid;
        }

        /// <summary>
        /// Tells whether the text is a table of words, double words or reals (%MW0:4 ...).
        /// </summary>
        public static bool IsValidRangeVariable(this string text)
        {
            // There is no upper length limit here: "%MW0:4" and "%MD0:100" pass, and "%MW0:0"
            // fails because the length must be positive. Bit strings are kept out by IsWordRange.
            var type = ItsOperandType(text);
            return (IsWordRange(type) || IsDoubleWordRange(type) || IsFloatRange(type)) && RangeLengthOf(text) > 0;
        }

        /// <summary>
        /// A bit string holds 1 to 32 bits.
        /// </summary>
        public static LadderValidationStates ValidateBitString(string address)
        {
            // Checks only the length, not the type. Text without a trailing ":digits", such as
            // "%M0", gives 0 and is reported as an invalid range length; ":32" passes and ":33"
            // fails.
            int length = RangeLengthOf(address);
            return length >= 1 && length <= 32 ? LadderValidationStates.Valid : LadderValidationStates.InvalidBitStringRangeLength;
        }

        #endregion

        #region Operand type groups

        /// <summary>
        /// Tells whether the operand type is a function block (or one of its objects).
        /// </summary>
        public static bool IsFunctionBlock(this SimpleOperandType operandType)
        {
            // The list includes the double-value forms and the user, generic and indexed blocks,
            // so an object of a block such as "%TM0.V" counts as well as the bare block.
            switch (operandType)
            {
                case SimpleOperandType.TimerFunctionBlock:
                case SimpleOperandType.ScheduleFunctionBlock:
                case SimpleOperandType.LifoFifoRegisterFunctionBlock:
                case SimpleOperandType.CounterFunctionBlock:
                case SimpleOperandType.DrumControllerFunctionBlock:
                case SimpleOperandType.ShiftBitRegisterFunctionBlock:
                case SimpleOperandType.StepCounterFunctionBlock:
                case SimpleOperandType.FastCounterFunctionBlock:
                case SimpleOperandType.HighSpeedCounterFunctionBlock:
                case SimpleOperandType.PulseFunctionBlock:
                case SimpleOperandType.PulseWidthModulationFunctionBlock:
                case SimpleOperandType.MessageFunctionBlock:
                case SimpleOperandType.GenericFunctionBlock:
                case SimpleOperandType.UserDefineFunctionBlock:
                case SimpleOperandType.IndexedFunctionBlock:
                case SimpleOperandType.FrequencyGenerator:
                case SimpleOperandType.FrequencyGeneratorDoubleValue:
                case SimpleOperandType.FastCounterFunctionBlockDoubleValue:
                case SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue:
                case SimpleOperandType.PulseFunctionBlockDoubleValue:
                case SimpleOperandType.PtoAxisRef:
                case SimpleOperandType.PtoMtRef:
                case SimpleOperandType.DriveAxisRef:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Tells whether the operand type is a bit extracted from a word.
        /// </summary>
        public static bool IsBitExtraction(SimpleOperandType operandType)
        {
            // Classifies by enum member name: any member ending in "Extraction" is a bit
            // extraction. Renaming a SimpleOperandType member, or adding one with this suffix,
            // changes the result without touching this method; the same holds for the suffix and
            // prefix checks below.
            return operandType.ToString().EndsWith("Extraction", StringComparison.Ordinal);
        }

        /// <summary>
        /// Tells whether the operand type is a range (table or bit string).
        /// </summary>
        public static bool IsRange(SimpleOperandType operandType)
        {
            // Bit strings ("MemoryBitRange") and tables ("MemoryWordRange") both end with "Range",
            // so both count.
            return operandType.ToString().EndsWith("Range", StringComparison.Ordinal);
        }

        /// <summary>
        /// Tells whether the operand type is an indexed object (%MW0[%MW1]).
        /// </summary>
        public static bool IsIndex(SimpleOperandType operandType)
        {
            // IndexedFunctionBlock starts with "Indexed" but doesn't end with "Index", so template
            // instances are not indexed objects here.
            return operandType.ToString().EndsWith("Index", StringComparison.Ordinal);
        }

        /// <summary>
        /// Tells whether the operand type is an object of a user function.
        /// </summary>
        public static bool IsUdf(SimpleOperandType operandType)
        {
            // User function word bit extractions such as UserFunctionParamWordBitExtraction count
            // too, while UserDefineFunctionBlock, which begins with "UserDefine", doesn't.
            return operandType.ToString().StartsWith("UserFunction", StringComparison.Ordinal);
        }

        /// <summary>
        /// Tells whether the operand type is a bit string.
        /// </summary>
        public static bool IsBitString(SimpleOperandType operandType)
        {
            // These seven types all end in "Range", and IsWordRange relies on this list to remove
            // them from IsRange.
            return operandType == SimpleOperandType.MemoryBitRange || operandType == SimpleOperandType.SystemBitRange
                   || operandType == SimpleOperandType.GraphcetRange || operandType == SimpleOperandType.DiscretInputRange
                   || operandType == SimpleOperandType.DiscretOutputRange || operandType == SimpleOperandType.DigitalInputIoScannerRange
                   || operandType == SimpleOperandType.DigitalOutputIoScannerRange;
        }

        /// <summary>
        /// Tells whether the operand type is a table of words.
        /// </summary>
        public static bool IsWordRange(SimpleOperandType operandType)
        {
            // Word tables are whatever ranges remain after removing bit strings and double-word
            // and float tables. That covers system word, analog, assembly and I/O scanner register
            // ranges, and would cover any new member ending in "Range".
            return IsRange(operandType) && !IsBitString(operandType) && !IsDoubleWordRange(operandType) && !IsFloatRange(operandType);
        }

        /// <summary>
        /// Tells whether the operand type is a table of double words.
        /// </summary>
        public static bool IsDoubleWordRange(SimpleOperandType operandType)
        {
            return operandType == SimpleOperandType.MemoryDoubleWordRange || operandType == SimpleOperandType.ConstantDoubleWordRange;
        }

        /// <summary>
        /// Tells whether the operand type is a table of reals.
        /// </summary>
        public static bool IsFloatRange(SimpleOperandType operandType)
        {
            return operandType == SimpleOperandType.MemoryFloatWordRange || operandType == SimpleOperandType.ConstantFloatWordRange;
        }

        #endregion

        #region Function block objects

        /// <summary>
        /// Tells whether the function block object is a word (16 bits) parameter.
        /// </summary>
        public static bool IsFunctionBlockSimpleWord(SimpleOperandType operandType, string descriptor)
        {
            // Compares storage sizes, not types: any parameter whose compiled type has the size of
            // Int passes. A null parameter (unknown block, no extension, or an element that isn't
            // a parameter) gives false.
            var parameter = GetParameter(operandType, descriptor);
            return parameter != null && TypeSize(parameter.CompiledType) == TypeSize(TypeClass.Int);
        }

        /// <summary>
        /// Tells whether the function block object is a double word (32 bits) parameter.
        /// </summary>
        public static bool IsFunctionBlockDoubleWord(SimpleOperandType operandType, string descriptor)
        {
            // Same size comparison, against the size of DWORD.
            var parameter = GetParameter(operandType, descriptor);
            return parameter != null && TypeSize(parameter.CompiledType) == TypeSize(TypeClass.DWORD);
        }

        /// <summary>
        /// Tells whether the function block object may be read by the program.
        /// </summary>
        public static bool IsFunctionBlockPropertyReadable(string descriptor, SimpleOperandType operandType)
        {
            // An input or output found by name is readable without any check, a parameter needs
            // the Read flag, and an unknown object is not readable.
            var element = GetElement(operandType, descriptor);
            var parameter = element as IFunctionBlockParameterElement;
            // The mask test ignores the other flags, so an access right that combines Read with
            // others still passes.
            return element != null && (parameter == null || (parameter.OfflineAccessRight & AccessRight.Read) == AccessRight.Read);
        }

        /// <summary>
        /// Tells whether the function block object is one of its inputs.
        /// </summary>
        public static bool IsFunctionBlockInput(string descriptor, SimpleOperandType operandType)
        {
            var element = GetElement(operandType, descriptor);
            // The element is searched in parameters, then inputs, then outputs, so a parameter
            // with the same visible name as an input shadows it and the answer is false.
            return element != null && element.KindOf == KindOfFunctionBlockElement.Input;
        }

        /// <summary>
        /// A double word extension (ending with D, such as PD or VD) goes with a block configured in
        /// double word, any other with a block in single word.
        /// </summary>
        public static bool IsFbExtensionCompatibleWithConfig(SimpleOperandType operandType, string descriptor, bool useDoubleWord)
        {
            // Non-block types, descriptors without the block shape and bare blocks without an
            // extension have nothing to compare, so they count as compatible.
            var match = FunctionBlockForm.Match((descriptor ?? string.Empty).Trim());
            if (!IsFunctionBlock(operandType) || !match.Success || !match.Groups["extension"].Success)
            {
                return true;
            }

            // The parameter's size decides when the block and element are found in the context;
            // otherwise the spelling of the extension decides.
            var parameter = GetParameter(operandType, descriptor);
            // For "%HSC0.PD" with no parameter found, "PD" ends with D, so it is a double word and
            // compatible only when useDoubleWord is true; "%TM0.V" is a single word and compatible
            // only when it is false.
            bool isDoubleWord = parameter != null
                                    ? TypeSize(parameter.CompiledType) == TypeSize(TypeClass.DWORD)
                                    : match.Groups["extension"].Value.EndsWith("D", StringComparison.OrdinalIgnoreCase);
            return isDoubleWord == useDoubleWord;
        }

        /// <summary>
        /// Tells whether the function block parameter has its own minimum and maximum.
        /// </summary>
        public static bool HasSpecificBounds(string descriptor, SimpleOperandType operandType)
        {
            var parameter = GetParameter(operandType, descriptor);
            // Requires IsRange and both bounds; GetLowerBound and GetUpperBound depend on this
            // check having passed.
            return parameter != null && parameter.IsRange && parameter.MinValue != null && parameter.MaxValue != null;
        }

        /// <summary>
        /// Returns the minimum of the function block parameter.
        /// </summary>
        public static int GetLowerBound(string descriptor, SimpleOperandType operandType)
        {
            // Precondition: HasSpecificBounds is true. When GetParameter returns null, reading
            // MinValue throws NullReferenceException, and a minimum outside the int range makes
            // Convert throw OverflowException.
            return Convert.ToInt32(GetParameter(operandType, descriptor).MinValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the maximum of the function block parameter.
        /// </summary>
        public static uint GetUpperBound(string descriptor, SimpleOperandType operandType)
        {
            // Same precondition. The result is unsigned, so a negative maximum makes
            // Convert.ToUInt32 throw OverflowException.
            return Convert.ToUInt32(GetParameter(operandType, descriptor).MaxValue, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Private Methods

        private static KeyValuePair<Regex, SimpleOperandType> Form(string pattern, SimpleOperandType operandType)
        {
            // Grouping the pattern before anchoring makes an alternation cover the whole operand:
            // "^(TRUE|FALSE)$" rejects "TRUEX", which "^TRUE|FALSE$" would accept. Each regex is
            // built once, when the static list is initialised.
            return new KeyValuePair<Regex, SimpleOperandType>(new Regex("^(" + pattern + ")$", Options), operandType);
        }

        private static ProjectDescriptor CurrentProject
        {
            get
            {
                // Resolved on each access rather than cached, so a project opened or closed later
                // is seen. A null locator or a null context means no project.
                var context = ServiceLocator.Current == null ? null : ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                return context == null ? null : context.CurrentProject;
            }
        }

        private static SimpleOperandType ItsConstantType(string text)
        {
            // Narrows ItsOperandType to the seven value types; an address, block or symbol gives
            // None.
            var type = ItsOperandType(text);
            switch (type)
            {
                case SimpleOperandType.Bool:
                case SimpleOperandType.Hexadecimal:
                case SimpleOperandType.Integer:
                case SimpleOperandType.DInteger:
                case SimpleOperandType.Float:
                case SimpleOperandType.TwoChars:
                case SimpleOperandType.Strings:
                    return type;
                default:
                    return SimpleOperandType.None;
            }
        }

        private static bool IsInt16(string text)
        {
            long value;
            // Parsing as a long lets values beyond 16 bits be compared instead of failing:
            // "-32768" is inside the range and "32768" is outside. NumberStyles.Integer accepts a
            // leading sign and surrounding whitespace.
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && value >= short.MinValue && value <= short.MaxValue;
        }

        private static int RangeLengthOf(string text)
        {
            int length;
            var match = RangeLength.Match((text ?? string.Empty).Trim());
            // Gives 0 for null, for text without a trailing ":digits", and for digits too large
            // for an int, so callers treat 0 as "no valid length".
            return match.Success && int.TryParse(match.Groups["length"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out length) ? length : 0;
        }

        private static int TypeSize(TypeClass typeClass)
        {
            // Sizes come from the language model's type info, so the word and double-word checks
            // follow whatever sizes it gives Int and DWORD.
            return LanguageModelManager.Instance.TypeInfo.GetSize(typeClass);
        }

        private static IFunctionBlockElement GetElement(SimpleOperandType operandType, string descriptor)
        {
            var match = FunctionBlockForm.Match((descriptor ?? string.Empty).Trim());
            // Bare blocks and non-block types return null before the context is touched, and so
            // does a null locator.
            if (!IsFunctionBlock(operandType) || !match.Success || !match.Groups["extension"].Success || ServiceLocator.Current == null)
            {
                return null;
            }

            // The lookup key joins base and index and drops the extension: "%TM0.V" looks up
            // "%TM0". An object that isn't an IFunctionBlock gives null.
            var functionBlock = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(match.Groups["base"].Value + match.Groups["index"].Value) as IFunctionBlock;
            if (functionBlock == null)
            {
                return null;
            }

            var extension = match.Groups["extension"].Value;
            // Parameters come first, then inputs, then outputs; the first visible name that
            // matches, ignoring case, wins.
            return functionBlock.Parameters.Concat(functionBlock.Inputs).Concat(functionBlock.Outputs)
                                .FirstOrDefault(e => string.Equals(e.VisibleName, extension, StringComparison.OrdinalIgnoreCase));
        }

        private static IFunctionBlockParameterElement GetParameter(SimpleOperandType operandType, string descriptor)
        {
            // Null both when no element is found and when the element found doesn't implement
            // IFunctionBlockParameterElement.
            return GetElement(operandType, descriptor) as IFunctionBlockParameterElement;
        }

        #endregion

        /// <summary>
        /// Tells whether an operand of <paramref name="operandType"/> can be found in the grid of <paramref name="mappingType"/>
        /// (for the memory and constant grids, the one of <paramref name="memoryType"/>): the grid lists only its own objects.
        /// </summary>
        public static bool IsValuecompatible(SimpleOperandType operandType, ProgramTreeItemType mappingType, MemoryTypeEnum memoryType)
        {
            // Each listed grid accepts only its own object type; bit strings, tables and bit
            // extractions of that object don't pass.
            switch (mappingType)
            {
                case ProgramTreeItemType.MemoryBit:
                    return operandType == SimpleOperandType.MemoryBit;
                case ProgramTreeItemType.MemoryWord:
                case ProgramTreeItemType.MemoryDoubleWord:
                case ProgramTreeItemType.MemoryFloat:
                    // The three memory grids share one rule chosen by memoryType, whatever the
                    // mappingType. Words requires MemoryWord, DoubleWords requires
                    // MemoryDoubleWord, and any other value requires MemoryFloatWord; so a
                    // MemoryWord grid with DoubleWords accepts the type of "%MD4".
                    return operandType == (memoryType == MemoryTypeEnum.Words ? SimpleOperandType.MemoryWord
                        : memoryType == MemoryTypeEnum.DoubleWords ? SimpleOperandType.MemoryDoubleWord : SimpleOperandType.MemoryFloatWord);
                case ProgramTreeItemType.ConstantWord:
                case ProgramTreeItemType.ConstantDoubleWord:
                case ProgramTreeItemType.ConstantMemoryFloat:
                    // Constants follow the same memoryType rule as the memory grids.
                    return operandType == (memoryType == MemoryTypeEnum.Words ? SimpleOperandType.ConstantWord
                        : memoryType == MemoryTypeEnum.DoubleWords ? SimpleOperandType.ConstantDoubleWord : SimpleOperandType.ConstantFloatWord);
                case ProgramTreeItemType.SystemBit:
                    return operandType == SimpleOperandType.SystemBit;
                case ProgramTreeItemType.SystemWord:
                    return operandType == SimpleOperandType.SystemWord;
                case ProgramTreeItemType.DigitalInput:
                    return operandType == SimpleOperandType.DiscretInput;
                case ProgramTreeItemType.DigitalOutput:
                    return operandType == SimpleOperandType.DiscretOutput;
                case ProgramTreeItemType.AnalogInput:
                    return operandType == SimpleOperandType.AnalogInput;
                case ProgramTreeItemType.AnalogOutput:
                    return operandType == SimpleOperandType.AnalogOutput;
                default:
                    // Any grid not listed above accepts every operand type.
                    return true;
            }
        }
    }
}
