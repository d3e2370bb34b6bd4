/*
 * Abstract base for rules that validate one binary ladder instruction and collect their findings
 * as RuleResult entries instead of returning early. Each rule owns one RulesEngineResults whose
 * list Apply clears and then hands back, so derived checks append to that same list during a call.
 * The protected helpers fall into two groups. One checks literal operands against integer,
 * double-integer, float, hexadecimal and boolean ranges. The other looks up function-block
 * operands in SoMachineBasicContext.Instance.PlcObjects to decide whether their extension is WORD,
 * DWORD/DINT or FLOAT sized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using static JaldeMex.Automation.SoMachineBasic.Entities.AddressParser;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using FunctionBlock = JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.IFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
	/// <summary>
	/// Derived rules reach every helper through ResultsHelper and read UseSymbols, both set up by
	/// the constructor and by Apply respectively.
	/// </summary>
	public abstract class Rule
	{
        #region RuleResults
        /// <summary>
        /// Created once per rule in the constructor and never replaced, so every Apply call on the
        /// same rule reuses this collector.
        /// </summary>
        protected RulesEngineResults ResultsHelper;

        /// <summary>
        /// Wraps the result list so each RuleResult is stamped with the owning rule; it only
        /// appends, clears and queries, and never removes single entries.
        /// </summary>
        protected class RulesEngineResults
        {
            #region Fields

            /// <summary>
            /// Back-reference copied into every RuleResult so a consumer can tell which rule
            /// produced it.
            /// </summary>
            private readonly Rule _rule;

            #endregion


            #region Properties

            private List<RuleResult> _results;

            public List<RuleResult> Results
            {
                get
                {
                    // The constructor already creates the list, so the null branch only matters if
                    // the field is ever cleared to null; either way callers get the live list, not
                    // a copy.
                    return _results ?? (_results = new List<RuleResult>());
                }
            }

            #endregion


            #region Constructors

            /// <summary>
            /// The rule passed here is the one recorded in every result this collector adds.
            /// </summary>
            public RulesEngineResults(Rule rule)
            {
                _rule = rule;
                _results = new List<RuleResult>();
            }

            #endregion


            #region Methods

            /// <summary>
            /// A single string binds to this overload rather than to the params one; null or empty
            /// text is stored as a one-element array holding an empty string.
            /// </summary>
            public void AddResult(LadderValidationStates state, string element)
            {
                //cast null to String.Empty
                element = string.IsNullOrEmpty(element) ? string.Empty : element;
                // Elements always has exactly one entry on this path, so consumers can index it
                // without a length check.
                _results.Add(new RuleResult { State = state, Elements = new[] { element }, Rule = _rule });
            }

            /// <summary>
            /// Used when a message needs several arguments, such as the value and its lower and
            /// upper bounds; the array is stored as given, not copied.
            /// </summary>
            public void AddResult(LadderValidationStates state, params string[] elements)
            {
                // A null array becomes a one-element array holding an empty string, matching what
                // the single-string overload stores for null.
                elements = elements ?? new[] { string.Empty };
                _results.Add(new RuleResult { State = state, Elements = elements, Rule = _rule });
            }

            /// <summary>
            /// Empties the existing list in place, so any reference previously returned by Results
            /// or Apply sees the entries disappear.
            /// </summary>
            public void Clear()
            {
                _results.Clear();
            }

            /// <summary>
            /// True when at least one recorded result has the given state; an empty list yields
            /// false.
            /// </summary>
            public bool Contains(LadderValidationStates state)
            {
                return _results.Any(ruleResult => ruleResult.State == state);
            }

            #endregion
        }
        #endregion

        #region Properties

        /// <summary>
        /// Derived rules set this to describe what they apply to; the base class never reads it.
        /// </summary>
        public RuleAbout IsRelevantFor { get; protected set; }

        /// <summary>
        /// Copied from the instruction at the start of Apply so helpers and derived code format
        /// operands the same way the instruction does.
        /// </summary>
        protected bool UseSymbols;

        /// <summary>
        /// Starts empty in the constructor; derived rules fill it with the operand types they
        /// accept on the left side.
        /// </summary>
        protected List<SimpleOperandType> _leftOperandAllowed;

        public ReadOnlyCollection<SimpleOperandType> LeftOperandAllowed
        {
            get
            {
                // AsReadOnly returns a wrapper over the same list, so later additions to
                // _leftOperandAllowed show through without re-reading the property.
                return _leftOperandAllowed.AsReadOnly();
            }
        }

        #endregion


        #region Constructors

        protected Rule()
        {
            // Passing this ties every result to the concrete derived rule, even though the
            // constructor runs before the derived constructor body.
            ResultsHelper = new RulesEngineResults(this);
            _leftOperandAllowed = new List<SimpleOperandType>();
        }

        #endregion


        #region Methods

        /// <summary>
        /// The base implementation validates the argument, resets the shared result list and
        /// records the symbol setting, then returns that list empty.
        /// </summary>
        public virtual List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            if (binaryInstruction == null)
            {
                // Thrown before anything is cleared, so a null call leaves the previous results
                // untouched.
                throw new ArgumentNullException("binaryInstruction");
            }

            // Clearing here rather than creating a new list means the list returned by the
            // previous call is emptied too; callers must copy it if they need to keep it.
            ResultsHelper.Clear();
            // Must be set before any helper runs, because the extension checks and derived
            // messages format operands according to this flag.
            UseSymbols = binaryInstruction.UseSymbols;

            // Returns the live list; helpers called after this point keep appending to the object
            // the caller already holds.
            return ResultsHelper.Results;
        }

        #endregion



        #region Helper
        
        /// <summary>
        /// Checks a literal against the 16-bit signed range, or against the right operand's own
        /// bounds when it declares them; non-literal or invalid operands produce nothing.
        /// </summary>
        protected void CheckInteger(SimpleOperand simpleOperand, SimpleOperand rightOperand = null)
        {
            // Defaults are -32768 and 32767; the upper bound is unsigned so it can hold a right
            // operand's UpperBound directly.
            int lowerBound = short.MinValue;
            uint upperBound = (uint)short.MaxValue;

            // specific bounds only applies if rightOperand exists and has specific bounds
            if (rightOperand != null && rightOperand.HasSpecifcBounds)
            {
                // Both bounds come from the right operand together, replacing the 16-bit defaults
                // rather than narrowing them.
                lowerBound = rightOperand.LowerBound;
                upperBound = rightOperand.UpperBound;
            }

            // Only valid literal values are checked; variables, function blocks and invalid
            // operands are left to other checks.
            if (simpleOperand.IsValid && simpleOperand.IsValue)
            {
                if (simpleOperand.Value.IsInteger)
                {
                    // Each out-of-range report carries three elements: the value text, the lower
                    // bound and the upper bound, in that order.
                    if (simpleOperand.Value.Integer < lowerBound || simpleOperand.Value.Integer > upperBound)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, new[] { simpleOperand.Value.ToString(), lowerBound.ToString(), upperBound.ToString() });
                    }
                }
                else if (simpleOperand.Value.IsStringNumber)
                {
                    // Number strings that Integer does not match are ignored here and produce no
                    // result at all.
                    if (Integer.IsMatch(simpleOperand.Value.StringNumber))
                    {
                        int val;

                        // Parsing uses the current culture with NumberStyles.Integer, so
                        // surrounding whitespace and a leading sign are accepted; a string too
                        // large for int, such as 99999999999, fails to parse and is reported as
                        // out of bounds.
                        if (!int.TryParse(simpleOperand.Value.StringNumber, NumberStyles.Integer, CultureInfo.CurrentCulture, out val))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, new[] { simpleOperand.Value.ToString(), lowerBound.ToString(), upperBound.ToString() });
                        }
                        //Overflow+UnderFlow
                        else if (val < lowerBound || val > upperBound)
                        {
                            // Comparing an int with the unsigned upper bound promotes both to
                            // long, so negative values compare correctly; for example 40000
                            // against the default 32767 is reported with bounds -32768 and 32767.
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, new[] { simpleOperand.Value.ToString(), lowerBound.ToString(), upperBound.ToString() });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as CheckInteger, but with 32-bit signed defaults and a 64-bit parse so values
        /// just past the int range still parse and fail the bound test.
        /// </summary>
        protected void CheckDInteger(SimpleOperand simpleOperand, SimpleOperand rightOperand = null)
        {
            // Defaults are -2147483648 and 2147483647, again overridden as a pair by a right
            // operand with specific bounds.
            int lowerBound = int.MinValue;
            uint upperBound = int.MaxValue;

            // specific bounds only applies if rightOperand exists and has specific bounds
            if (rightOperand != null && rightOperand.HasSpecifcBounds)
            {
                lowerBound = rightOperand.LowerBound;
                upperBound = rightOperand.UpperBound;
            }

            if (simpleOperand.IsValid && simpleOperand.IsValue)
            {
                if (simpleOperand.Value.IsInteger)
                {
                    if (simpleOperand.Value.Integer < lowerBound || simpleOperand.Value.Integer > upperBound)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, new[] { simpleOperand.Value.ToString(), lowerBound.ToString(), upperBound.ToString() });
                    }
                }
                else if (simpleOperand.Value.IsStringNumber)
                {
                    if (Integer.IsMatch(simpleOperand.Value.StringNumber))
                    {
                        long val;

                        // Parsing into long means a string like 3000000000 parses and then exceeds
                        // the upper bound, while a string beyond the long range fails to parse;
                        // both cases report ValueOutOfBounds with the same three elements.
                        if (!long.TryParse(simpleOperand.Value.StringNumber, NumberStyles.Integer, CultureInfo.CurrentCulture, out val))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, new[] { simpleOperand.Value.ToString(), lowerBound.ToString(), upperBound.ToString() });
                        }
                        //Overflow+UnderFlow
                        else if (val < lowerBound || val > upperBound)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, new[] { simpleOperand.Value.ToString(), lowerBound.ToString(), upperBound.ToString() });
                        }
                    }
                }
            }
        }

        // Integer with dot will be conside as such or smallest conversion will be applied by platform.
        // Float don't have dot treated as it is by platform (FFFFFFF for example)
        protected void CheckFloat(SimpleOperand simpleOperand)
        {
            // Only valid literal operands reach the float checks; the reported bounds are the
            // single-precision minimum and maximum.
            if (simpleOperand.IsValid && simpleOperand.IsValue)
            {
                if (simpleOperand.Value.IsFloat)
                {
                    if (simpleOperand.Value.Float < Single.MinValue || simpleOperand.Value.Float > Single.MaxValue)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, new[] { simpleOperand.Value.ToString(), Single.MinValue.ToString(), Single.MaxValue.ToString() });
                    }
                }
                else if (simpleOperand.Value.IsStringNumber)
                {
                    // Number strings that Float does not match are skipped without a result.
                    if (Float.IsMatch(simpleOperand.Value.StringNumber))
                    {
                        Single val;

                        // The decimal and thousands separators come from the current culture, so
                        // the same text can parse differently on machines with different regional
                        // settings.
                        if (Single.TryParse(simpleOperand.Value.StringNumber, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.CurrentCulture, out val))
                        {
                            if (val < Single.MinValue || val > Single.MaxValue)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, new[] { simpleOperand.Value.ToString(), Single.MinValue.ToString(), Single.MaxValue.ToString() });
                            }
                        }
                        else
                        {
                            // Any float string that matches Float but fails to parse is reported
                            // as out of bounds, not as malformed.
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, new[] { simpleOperand.Value.ToString(), Single.MinValue.ToString(), Single.MaxValue.ToString() });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates a hexadecimal literal for a 16-bit destination; any operand that is not a
        /// valid hexadecimal literal is ignored.
        /// </summary>
        protected void CheckHexaInteger(SimpleOperand simpleOperand)
        {
            if (simpleOperand.IsValid && simpleOperand.IsValue && simpleOperand.Value.IsHexadecimal)
            {
                // Text rejected by HexaHelper is reported once as MalformedValue, and the early
                // return skips the conversion attempts.
                if (!HexaHelper.IsAHexadecimal(simpleOperand.Value.Hexadecimal))
                {
                    ResultsHelper.AddResult(LadderValidationStates.MalformedValue, simpleOperand.Value.ToString());
                    return;
                }

                // The 32-bit conversion is tried first; the 16-bit conversion is attempted only
                // when it fails, and InvalidNumber is recorded when both fail.
                short valueInt;
                int valueDInt;

                // integer conversion
                if (HexaHelper.HexaToDInt(simpleOperand.Value.Hexadecimal, out valueDInt))
                {
                    // This report carries four elements: the original text, the converted value,
                    // and the 16-bit minimum and maximum.
                    ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBoundsAfterConversion, new[] { simpleOperand.Value.ToString(), valueDInt.ToString(), short.MinValue.ToString(), short.MaxValue.ToString() });
                }
                else if (!HexaHelper.HexaToInt(simpleOperand.Value.Hexadecimal, out valueInt))
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidNumber, simpleOperand.Value.ToString());
                }
                else
                {
                    if (valueInt < short.MinValue || valueInt > short.MaxValue)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBoundsAfterConversion, new[] { simpleOperand.Value.ToString(), valueInt.ToString(), short.MinValue.ToString(), short.MaxValue.ToString() });
                    }
                }
            }
        }

        /// <summary>
        /// Validates a hexadecimal literal for a 32-bit destination, using the same malformed check
        /// and the same conversion order as CheckHexaInteger.
        /// </summary>
        protected void CheckHexaDInteger(SimpleOperand simpleOperand)
        {
            if (simpleOperand.IsValid && simpleOperand.IsValue && simpleOperand.Value.IsHexadecimal)
            {
                if (!HexaHelper.IsAHexadecimal(simpleOperand.Value.Hexadecimal))
                {
                    ResultsHelper.AddResult(LadderValidationStates.MalformedValue, simpleOperand.Value.ToString());
                    return;
                }

                // Each branch that reports carries the original text, the converted value, and the
                // 32-bit bounds.
                short valueInt;
                int valueDInt;

                // dWord conversion
                if (HexaHelper.HexaToDInt(simpleOperand.Value.Hexadecimal, out valueDInt))
                {
                    if (valueDInt < int.MinValue || valueDInt > int.MaxValue)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBoundsAfterConversion, new[] { simpleOperand.Value.ToString(), valueDInt.ToString(), int.MinValue.ToString(), int.MaxValue.ToString() });
                    }
                }
                else if (HexaHelper.HexaToInt(simpleOperand.Value.Hexadecimal, out valueInt))
                {
                    if (valueInt < int.MinValue || valueInt > int.MaxValue)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBoundsAfterConversion, new[] { simpleOperand.Value.ToString(), valueInt.ToString(), int.MinValue.ToString(), int.MaxValue.ToString() });
                    }
                }
                else
                {
                    // Reached only when neither the 32-bit nor the 16-bit conversion succeeds.
                    ResultsHelper.AddResult(LadderValidationStates.InvalidNumber, simpleOperand.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Any valid literal that the value object does not classify as boolean is recorded as
        /// InvalidBoolean with its text.
        /// </summary>
        protected void CheckBool(SimpleOperand simpleOperand)
        {
            if (simpleOperand.IsValid && simpleOperand.IsValue)
            {
                if (!simpleOperand.Value.IsBool)
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidBoolean, simpleOperand.Value.ToString());
                }
            }
        }
        
        // for operand of any type that must have WORD extension : word variable or FB of correct type
        protected void CheckWordExtensionOnly(SimpleOperand simpleOperand, BinaryInstruction inst = null)
        {
            // Some branches store their error here and report it at the end, while others add
            // their result immediately.
            var errorCode = LadderValidationStates.Valid;
            string[] paramsTest = null;

            // Only valid function-block operands that carry an extension are examined; anything
            // else leaves the results unchanged.
            if (simpleOperand.IsValid && simpleOperand.IsFunctionBlock && simpleOperand.FunctionBlock.HasExtension)
            {
                // A base variable that resolves to an IFunctionBlock is checked through its
                // parameter list; other objects fall through to the user-defined and name-based
                // extension tests.
                var fbMidTest = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(simpleOperand.FunctionBlock.BaseVariable) as FunctionBlock;
                if (fbMidTest != null)
                {
                    // Parameter names are upper-cased before being compared with the extension;
                    // SingleOrDefault throws if two parameters match the same extension.
                    var item = fbMidTest.Parameters.Cast<IFunctionBlockParameterElement>().SingleOrDefault(par => par.VisibleName.ToUpperInvariant() == simpleOperand.FunctionBlock.Extension);
                    if (item != null && ((item.CompiledType == TypeClass.DWORD) || (item.CompiledType == TypeClass.DINT)))
                    {
                        // Without an instruction the error names only the function block; with
                        // one, it is framed as a left/right operand mismatch.
                        errorCode = inst == null ? LadderValidationStates.BlkExtensionNotAllowed : LadderValidationStates.IncompatibleLeftRightOperands;
                        // With an instruction, the two elements are the left operand and this
                        // operand, both formatted with the instruction's symbol setting.
                        paramsTest = inst == null ? new[] { "" + simpleOperand.FunctionBlock } : new[] { inst.LeftOperand.ToString(inst.UseSymbols), simpleOperand.ToString(inst.UseSymbols) };
                    }
                }
                else
                {
                    // For objects that are not an IFunctionBlock, a DWORD-sized or FLOAT
                    // user-defined extension is rejected where only a word is allowed.
                    if (IsDoubleExtension(simpleOperand.FunctionBlock) || IsFloatFbExtension(simpleOperand.FunctionBlock))
                    {
                        if (inst == null)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.BlkExtensionNotAllowed, new[] { "" + simpleOperand.FunctionBlock });
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new[] { inst.LeftOperand.ToString(inst.UseSymbols), simpleOperand.ToString(inst.UseSymbols) });
                        }
                    }
                }
            }

            // Reports the error stored by the IFunctionBlock branch, so at most one result is
            // added per call.
            if (errorCode != LadderValidationStates.Valid)
            {
                ResultsHelper.AddResult(errorCode, paramsTest);
            }
        }

        // for operand of any type that must have DWORD extension : dword variable or FB of correct type
        protected void CheckDoubleExtensionOnly(SimpleOperand simpleOperand, BinaryInstruction inst = null)
        {
            // Mirror of CheckWordExtensionOnly: here a parameter that is neither DWORD nor DINT is
            // the error.
            var errorCode = LadderValidationStates.Valid;
            string[] paramsTest = null;

            if (simpleOperand.IsValid && simpleOperand.IsFunctionBlock && simpleOperand.FunctionBlock.HasExtension)
            {
                var fbMidTest = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(simpleOperand.FunctionBlock.BaseVariable) as FunctionBlock;
                if (fbMidTest != null)
                {
                    var item = fbMidTest.Parameters.Cast<IFunctionBlockParameterElement>().SingleOrDefault(par => par.VisibleName.ToUpperInvariant() == simpleOperand.FunctionBlock.Extension);
                    // A parameter that cannot be found is not reported; only a found parameter of
                    // the wrong size produces an error.
                    if (item != null && ((item.CompiledType != TypeClass.DWORD) && (item.CompiledType != TypeClass.DINT)))
                    {
                        errorCode = inst == null ? LadderValidationStates.BlkExtensionNotAllowed : LadderValidationStates.IncompatibleLeftRightOperands;
                        paramsTest = inst == null ? new[] { "" + simpleOperand.FunctionBlock } : new[] { inst.LeftOperand.ToString(inst.UseSymbols), simpleOperand.ToString(inst.UseSymbols) };
                    }
                }
                else
                {
                    // IsDoubleExtension falls back to the user-defined and name-based tests
                    // because this branch runs only when no IFunctionBlock was found.
                    if (!IsDoubleExtension(simpleOperand.FunctionBlock))
                    {
                        if (inst == null)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.BlkExtensionNotAllowed, new[] { "" + simpleOperand.FunctionBlock });
                        }
                        else
                        {
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new[] { inst.LeftOperand.ToString(inst.UseSymbols), simpleOperand.ToString(inst.UseSymbols) });
                        }
                    }
                }
            }

            if (errorCode != LadderValidationStates.Valid)
            {
                ResultsHelper.AddResult(errorCode, paramsTest);
            }
        }

        // for operand of any type that must have FLOAT extension : FLOAT/REAL variable or motion FB
        protected void CheckFloatExtensionOnly(SimpleOperand simpleOperand, BinaryInstruction inst = null)
        {
            // Only the immediate-report branch below adds results in this method.
            var errorCode = LadderValidationStates.Valid;
            string[] paramsTest = null;

            if (simpleOperand.IsValid && simpleOperand.IsFunctionBlock && simpleOperand.FunctionBlock.HasExtension)
            {
                // Only user-defined function block parameters compiled as FLOAT pass; every other
                // extended function block is rejected.
                if (!IsFloatExtension(simpleOperand.FunctionBlock))
                {
                    if (inst == null)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.BlkExtensionNotAllowed, new[] { "" + simpleOperand.FunctionBlock });
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, new[] { inst.LeftOperand.ToString(inst.UseSymbols), simpleOperand.ToString(inst.UseSymbols) });
                    }
                }
            }

            if (errorCode != LadderValidationStates.Valid)
            {
                ResultsHelper.AddResult(errorCode, paramsTest);
            }
        }

        /// <summary>
        /// True when the extension names a DWORD or DINT parameter of a regular function block;
        /// otherwise the user-defined and name-based tests decide.
        /// </summary>
        protected bool IsDoubleExtension(OperandFunctionBlock fbOperand)
        {
            var fbMidTest = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(fbOperand.BaseVariable) as FunctionBlock;
            if (fbMidTest != null)
            {
                // When the base object is an IFunctionBlock its parameter list decides alone, even
                // if the extension name would pass the name-based test.
                var item = fbMidTest.Parameters.Cast<IFunctionBlockParameterElement>().SingleOrDefault(par => par.VisibleName.ToUpperInvariant() == fbOperand.Extension);
                if (item != null && ((item.CompiledType == TypeClass.DWORD) || (item.CompiledType == TypeClass.DINT)))
                {
                    return true;
                }
                return false;
            }
            // Base variables that are not an IFunctionBlock, including user-defined blocks and
            // unresolved names, are judged by IsDoubleFbExtension.
            return IsDoubleFbExtension(fbOperand);      
        }

        /// <summary>
        /// Returns true for any base variable that is not a user-defined function block, so only
        /// user-defined blocks can fail this test.
        /// </summary>
        private bool IsWordFbExtension(OperandFunctionBlock operandFunctionBlock)
        {
            var userFunctionObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operandFunctionBlock.BaseVariable) as UserDefineFunctionBlock;
            if (userFunctionObject != null)
            {
                // Parameters are matched by their displayed address with the first character
                // dropped, compared exactly against the extension.
                var item = userFunctionObject.Parameters.SingleOrDefault(p => p.DisplayedAddress.Substring(1) == operandFunctionBlock.Extension);
                if (item != null && (item.CompiledType == (JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction.UserFunctionObjectCompiledType.WORD)))
                {
                    return true;
                }
                return false;
            }
            // Objects of other kinds are treated as word-sized here; callers rule out DWORD and
            // FLOAT extensions before reaching this.
            return true;
        }

        /// <summary>
        /// A matching user-defined parameter decides by its compiled type; otherwise the extension
        /// name itself is examined.
        /// </summary>
        protected bool IsDoubleFbExtension(OperandFunctionBlock operandFunctionBlock)
        {
            var userFunctionObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operandFunctionBlock.BaseVariable) as UserDefineFunctionBlock;
            if (userFunctionObject != null)
            {
                // A user-defined block whose parameters do not match the extension falls through
                // to the name-based test below.
                var item = userFunctionObject.Parameters.SingleOrDefault(p => p.DisplayedAddress.Substring(1) == operandFunctionBlock.Extension);
                if (item != null)
                {
                    return (item.CompiledType == (JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction.UserFunctionObjectCompiledType.DWORD));
                }
            }
            //this is excluded case in addition to "VisibleName.ToUpperInvariant() == operandFunctionBlock.Extension"
            //FB needs ERRORID, not INT -> ignore this case
            if (operandFunctionBlock.Extension.Length >= 2 && !operandFunctionBlock.Extension.Equals("ERRORID"))
            {
                // Examples: "ID" has two characters and ends in D, so it is true; "D" is too short
                // and "ERRORID" is excluded, so both are false; "Freq" matches FREQ in any letter
                // case, but the D test is case-sensitive.
                if (operandFunctionBlock.Extension.EndsWith("D") || operandFunctionBlock.Extension.Equals("FREQ", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        protected bool IsFloatExtension(OperandFunctionBlock fbOperand)
        {
            // Delegates directly, so only user-defined FLOAT parameters count as float extensions.
            return IsFloatFbExtension(fbOperand);
        }

        /// <summary>
        /// False for anything that is not a user-defined function block or whose extension matches
        /// no parameter.
        /// </summary>
        protected bool IsFloatFbExtension(OperandFunctionBlock operandFunctionBlock)
        {
            var userFunctionObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operandFunctionBlock.BaseVariable) as UserDefineFunctionBlock;
            if (userFunctionObject != null)
            {
                // Uses the same displayed-address match as the word and double tests, so all three
                // agree on which parameter an extension refers to.
                var item = userFunctionObject.Parameters.SingleOrDefault(p => p.DisplayedAddress.Substring(1) == operandFunctionBlock.Extension);
                if (item != null)
                {
                    return (item.CompiledType == (JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction.UserFunctionObjectCompiledType.FLOAT));
                }
            }

            return false;
        }

        //simpleOperand have to be FB_Blk and have WORD extension (not DWORD)
        protected bool IfBlkWithWordExtension(SimpleOperand simpleOperand)
        {
            if (IfBlkWithDoubleExtension(simpleOperand))    //doublecheck to fail if multiple extension (.DW.W for example)
            {
                return false;
            }
            if (IfBlkWithFloatExtension(simpleOperand))
            {
                return false;
            }
            // Reaching here requires an operand that is neither DWORD nor FLOAT sized; a function
            // block without an extension still returns false.
            if (simpleOperand.IsValid && simpleOperand.IsFunctionBlock && simpleOperand.FunctionBlock.HasExtension)
            {
                if (IsWordFbExtension(simpleOperand.FunctionBlock))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        //simpleOperand have to be FB_Blk and have DWORD extension (not WORD)
        protected bool IfBlkWithDoubleExtension(SimpleOperand simpleOperand)
        {
            // True for a function-block extension that is DWORD sized and not FLOAT; it also
            // returns true for any operand that is not a valid function block.
            return IfBlkWithCorrectExtension(simpleOperand, true, false);
        }

        //simpleOperand have to be FB_Blk and have FLOAT extension (not WORD) - not REAL
        protected bool IfBlkWithFloatExtension(SimpleOperand simpleOperand)
        {
            // True for a function-block extension that is FLOAT and not DWORD sized, with the same
            // true result for operands that are not valid function blocks.
            return IfBlkWithCorrectExtension(simpleOperand, false, true);
        }

        /// <summary>
        /// Both flags must match exactly, so passing true and false accepts only DWORD-sized
        /// extensions and passing false and true accepts only FLOAT ones.
        /// </summary>
        private bool IfBlkWithCorrectExtension(SimpleOperand simpleOperand, bool doubleExt, bool floatExt)
        {
            // The DWORD and FLOAT tests apply only to valid function-block operands that carry an
            // extension.
            if (simpleOperand.IsValid && simpleOperand.IsFunctionBlock)
            {
                if (simpleOperand.FunctionBlock.HasExtension)
                {
                    if ((IsDoubleFbExtension(simpleOperand.FunctionBlock) == doubleExt) && (IsFloatFbExtension(simpleOperand.FunctionBlock) == floatExt))
                    {
                        return true;
                    }
                }
                return false;
            }
            // A non-function-block or invalid operand yields true, which is why
            // IfBlkWithWordExtension returns false for such operands at its first check.
            return true;
        }
        #endregion
    }

}
