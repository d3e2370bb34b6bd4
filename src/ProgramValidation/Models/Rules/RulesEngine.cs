/*
 * Validates ladder instructions by running rule objects grouped by the category each rule reports
 * through IsRelevantFor. The constructor fills fixed operator lists and then registers the
 * built-in rules into _rules. Later, those lists decide which categories run for an operation:
 * each helper checks the operator of the right operand's or single operand's expression.
 * AnalyzeComparison and AnalyzeOperation first apply the RuleAbout.None rules, then either
 * category rules or fixed invalid-expression results, and return a single Valid result when
 * nothing was reported. User function call rules are also kept in _udfCallRules, so they survive
 * RebuildRules, which recreates every built-in rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules.Drive;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules.Pto;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.IndexedFunctionBlockRules;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Represents the rules engine of the application.
    /// Get a comparison/operation/expression and does the verification of the valid/invalid syntax, logic or other things.
    /// </summary>
    public class RulesEngine : IRulesEngine
    {
        /// <summary>
        /// Keyed by the category each rule returns from IsRelevantFor. Within a category, rules run
        /// in registration order, so result order follows InitializeRules, with user function rules
        /// after the built-in ones.
        /// </summary>
        private readonly Dictionary<RuleAbout, List<Rule>> _rules; // List of Rules applied for each category we have.
        /// <summary>
        /// Holds the same rule instances that are placed in _rules for user function calls, keyed
        /// by the user function's Id. RebuildRules reads it back to re-register them, and
        /// AddUserFunctionCallRule uses it to refuse a second rule for one Id.
        /// </summary>
        private readonly Dictionary<Guid, Rule> _udfCallRules; // List of user defined function call rules.
        /// <summary>
        /// The operator lists are membership tests only. When an operand's expression operator is
        /// found in one of them, the Analyze helpers run the matching rule category.
        /// GetAllUnaryOperators and GetAllBinaryOperators concatenate the lists.
        /// </summary>
        private readonly List<BinaryExpressionOperator> _binaryConverters;
        private readonly List<UnaryExpressionOperator> _unaryConverters;
        private readonly List<BinaryExpressionOperator> _shiftInstructions;
        private readonly List<BinaryExpressionOperator> _binaryLogic;
        private readonly List<UnaryExpressionOperator> _unaryLogic;
        private readonly List<UnaryExpressionOperator> _trigoInstructions;
        private readonly List<UnaryExpressionOperator> _unaryTableInstructions;
        private readonly List<BinaryExpressionOperator> _binaryTableInstructions;
        private readonly List<UnaryExpressionOperator> _unaryArithmeticInstructions;
        private readonly List<BinaryExpressionOperator> _binaryArithmeticInstructions;
        private readonly List<UnaryExpressionOperator> _unaryCommunicationInstructions;
        private readonly List<UnaryExpressionOperator> _unaryReadWriteIoInstruction;

        /// <summary>
        /// Initializes a new instance of the <see cref="RulesEngine"/> class.
        /// </summary>
        public RulesEngine()
        {
            // Round and ConcatW send a binary expression to the Convert rules, as do the unary
            // conversions in the next list.
            _binaryConverters = new List<BinaryExpressionOperator> { BinaryExpressionOperator.Round, BinaryExpressionOperator.ConcatW };

            _unaryConverters = new List<UnaryExpressionOperator>
            {
                UnaryExpressionOperator.AsciiToFloat,
                UnaryExpressionOperator.FloatToAscii,
                UnaryExpressionOperator.AsciiToInt,
                UnaryExpressionOperator.IntToAscii,
                UnaryExpressionOperator.IntToReal,
                UnaryExpressionOperator.RealToInt,
                UnaryExpressionOperator.DIntToReal,
                UnaryExpressionOperator.RealToDInt,
                UnaryExpressionOperator.DIntToAscii,
                UnaryExpressionOperator.AsciiToDInt,
                UnaryExpressionOperator.Lw,
                UnaryExpressionOperator.Hw,
                UnaryExpressionOperator.Dword,
                UnaryExpressionOperator.DegToRad,
                UnaryExpressionOperator.RadToDeg,
                UnaryExpressionOperator.Bti,
                UnaryExpressionOperator.Itb
            };

            // Shl, Shr, Rol and Ror select the Shift rules, and only the binary operator of the
            // right operand's expression is tested against them.
            _shiftInstructions = new List<BinaryExpressionOperator>
            {
                BinaryExpressionOperator.Shl,
                BinaryExpressionOperator.Shr,
                BinaryExpressionOperator.Rol,
                BinaryExpressionOperator.Ror
            };

            _binaryLogic = new List<BinaryExpressionOperator>
            {
                BinaryExpressionOperator.And,
                BinaryExpressionOperator.Or,
                BinaryExpressionOperator.Xor
            };

            // Not is the only unary logic operator; AnalyzeLogicPart tests it next to the binary
            // And, Or and Xor.
            _unaryLogic = new List<UnaryExpressionOperator> { UnaryExpressionOperator.Not };

            // Trigonometry is matched only on the unary operator of the right operand of a binary
            // instruction. A unary instruction whose single operand uses Cosine therefore does not
            // reach the Trigonometry rules.
            _trigoInstructions = new List<UnaryExpressionOperator>
            {
                UnaryExpressionOperator.Cosine,
                UnaryExpressionOperator.Sine,
                UnaryExpressionOperator.Tangent,
                UnaryExpressionOperator.ArcCosine,
                UnaryExpressionOperator.ArcSine,
                UnaryExpressionOperator.ArcTangent
            };

            _unaryTableInstructions = new List<UnaryExpressionOperator>
            {
                UnaryExpressionOperator.Sum,
                UnaryExpressionOperator.Mean,
                UnaryExpressionOperator.Maximum,
                UnaryExpressionOperator.Minimum,
                UnaryExpressionOperator.Swap
            };

            // Table rules are looked up from both binary and unary instructions. StringConcat and
            // StringEqual are in this list, so string concatenation and string equality also run
            // the Table rules.
            _binaryTableInstructions = new List<BinaryExpressionOperator>
            {
                BinaryExpressionOperator.Equal,
                BinaryExpressionOperator.FirstEqual,
                BinaryExpressionOperator.FirstGreater,
                BinaryExpressionOperator.FirstLess,
                BinaryExpressionOperator.Occurrences,
                BinaryExpressionOperator.Sort,
                BinaryExpressionOperator.RotateRight,
                BinaryExpressionOperator.RotateLeft,
                BinaryExpressionOperator.Interpolate,
                BinaryExpressionOperator.StringConcat,
                BinaryExpressionOperator.StringEqual
            };

            // StringLength is listed with the unary arithmetic operators, so a length expression
            // runs the Arithmetic rules.
            _unaryArithmeticInstructions = new List<UnaryExpressionOperator>
            {
                UnaryExpressionOperator.Increment,
                UnaryExpressionOperator.Decrement,
                UnaryExpressionOperator.Sqrt,
                UnaryExpressionOperator.Abs,
                UnaryExpressionOperator.Log,
                UnaryExpressionOperator.Ln,
                UnaryExpressionOperator.Exp,
                UnaryExpressionOperator.Trunc,
                UnaryExpressionOperator.StringLength
            };

            _binaryArithmeticInstructions = new List<BinaryExpressionOperator>
            {
                BinaryExpressionOperator.Plus,
                BinaryExpressionOperator.Minus,
                BinaryExpressionOperator.Times,
                BinaryExpressionOperator.Divide,
                BinaryExpressionOperator.Remainder,
                BinaryExpressionOperator.Power
            };

            // Exchange is only tested on the single operand of a unary instruction, in
            // AnalyzeCommunicationPart.
            _unaryCommunicationInstructions = new List<UnaryExpressionOperator>
            {
                UnaryExpressionOperator.Exchange
            };

            // Digital input read and output write are listed so that GetAllUnaryOperators reports
            // them with the other unary operators.
            _unaryReadWriteIoInstruction = new List<UnaryExpressionOperator>
            {
                UnaryExpressionOperator.ReadDigitalInput,
                UnaryExpressionOperator.WriteDigitalOutput
            };

            // Both dictionaries must exist before InitializeRules runs, because AddRule writes
            // into _rules. _udfCallRules starts empty, so a new engine holds only built-in rules.
            _udfCallRules = new Dictionary<Guid, Rule>();
            _rules = new Dictionary<RuleAbout, List<Rule>>();
            InitializeRules();
        }

        /// <summary>
        /// Gets all unary operators.
        /// </summary>
        /// <returns>The list of unary operators.</returns>
        public IEnumerable<UnaryExpressionOperator> GetAllUnaryOperators()
        {
            // A new list is built on each call, so a caller changing the result does not alter the
            // engine's lists. With the current lists the result has 41 entries, arithmetic first
            // and trigonometry last.
            List<UnaryExpressionOperator> unaryOperators = new List<UnaryExpressionOperator>();
            unaryOperators.AddRange(_unaryArithmeticInstructions);
            unaryOperators.AddRange(_unaryCommunicationInstructions);
            unaryOperators.AddRange(_unaryConverters);
            unaryOperators.AddRange(_unaryLogic);
            unaryOperators.AddRange(_unaryReadWriteIoInstruction);
            unaryOperators.AddRange(_unaryTableInstructions);
            unaryOperators.AddRange(_trigoInstructions);
            return unaryOperators;
        }

        /// <summary>
        /// Gets all binary operators.
        /// </summary>
        /// <returns>The list of binary operators.</returns>
        public IEnumerable<BinaryExpressionOperator> GetAllBinaryOperators()
        {
            // Built the same way as the unary list: a fresh list of 26 entries, arithmetic first
            // and shift last.
            List<BinaryExpressionOperator> binaryOperators = new List<BinaryExpressionOperator>();
            binaryOperators.AddRange(_binaryArithmeticInstructions);
            binaryOperators.AddRange(_binaryConverters);
            binaryOperators.AddRange(_binaryLogic);
            binaryOperators.AddRange(_binaryTableInstructions);
            binaryOperators.AddRange(_shiftInstructions);
            return binaryOperators;
        }

        /// <summary>
        /// Rebuilt the rules used in the rules engines (used after remove or add critical rules like signature changement).
        /// </summary>
        public void RebuildRules()
        {
            // Only the category lists are cleared. User function call rules in _udfCallRules are
            // not re-added by InitializeRules, so they are registered again after it.
            _rules.Clear();
            // New built-in rule instances replace the old ones. User function rules are appended
            // afterwards, so they sit after the built-in rules of any category they share, which
            // fixes their place in result order.
            InitializeRules();
            foreach (Rule rule in _udfCallRules.Values) AddRule(rule);
        }

        /// <summary>
        /// Analyzes the comparison.
        /// </summary>
        /// <param name="comparison">The comparison to analyze.</param>
        /// <returns>The list of all results of the rules engine.</returns>
        public List<RuleResult> AnalyzeComparison(BinaryInstruction comparison)
        {
            // Results from all rules are gathered into one list, in this order: None rules first,
            // then either the Comparison rules or the fixed invalid results.
            List<RuleResult> rulesResults = new List<RuleResult>();

            // RuleAbout.None rules run for every comparison, valid or not. They run first so that
            // an InvalidFormat result they report can suppress the InvalidComparisonFormat result
            // below.
            if (_rules.ContainsKey(RuleAbout.None))
            {
                foreach (Rule rule in _rules[RuleAbout.None]) rulesResults.AddRange(rule.Apply(comparison));
            }

            // Comparison rules run only when the instruction is already a valid comparison;
            // otherwise fixed results describe the failure.
            if (comparison.IsValidComparison)
            {
                if (_rules.ContainsKey(RuleAbout.Comparison))
                {
                    foreach (Rule rule in _rules[RuleAbout.Comparison]) rulesResults.AddRange(rule.Apply(comparison));
                }
            }
            else
            {
                // The comparison text is carried in Elements. Because this result is always added
                // in this branch, an invalid comparison never ends up Valid.
                rulesResults.Add(new RuleResult { State = LadderValidationStates.InvalidComparisonExpression, Elements = new[] { comparison.ToString() } });
                // Only the Sets and None operators also get a format result; other operators keep
                // just the expression result.
                if (comparison.BinaryInstructionOperator == BinaryInstructionOperator.Sets || comparison.BinaryInstructionOperator == BinaryInstructionOperator.None)
                {
                    // An InvalidFormat result from a None rule already reports the format problem,
                    // so InvalidComparisonFormat is added only when that result is absent.
                    if (!ContainsRuleResult(rulesResults, LadderValidationStates.InvalidFormat))
                    {
                        rulesResults.Add(new RuleResult { State = LadderValidationStates.InvalidComparisonFormat, Elements = new string[0] });
                    }
                }
            }

            // An empty list means no rule objected. In that case a single Valid result carrying
            // the comparison text is returned, so callers always receive at least one result.
            if (rulesResults.Count == 0)
            {
                rulesResults.Add(new RuleResult { State = LadderValidationStates.Valid, Elements = new[] { comparison.ToString() } });
            }

            return rulesResults;
        }

        /// <summary>
        /// Analyzes the operation.
        /// </summary>
        /// <param name="operation">The operation to analyze.</param>
        /// <returns>The list of all results of the rules engine.</returns>
        public List<RuleResult> AnalyzeOperation(BinaryInstruction operation)
        {
            // Results come from the None rules, then either the category helpers in their listed
            // order or the fixed invalid results.
            List<RuleResult> rulesResults = new List<RuleResult>();

            // Apply different Rules to the operation.
            if (_rules.ContainsKey(RuleAbout.None))
            {
                foreach (Rule rule in _rules[RuleAbout.None]) rulesResults.AddRange(rule.Apply(operation));
            }

            // The category helpers run only for a valid binary or unary instruction that is not a
            // comparison. Each helper adds nothing unless its own operand and operator condition
            // holds, and the order of the calls here is the order of their results.
            if ((operation.IsValidBinaryInstruction || operation.IsValidUnaryInstruction) && !operation.IsValidComparison)
            {
                rulesResults.AddRange(AnalyzeSetsPart(operation));
                rulesResults.AddRange(AnalyzeConvertionPart(operation));
                rulesResults.AddRange(AnalyzeShiftPart(operation));
                rulesResults.AddRange(AnalyzeLogicPart(operation));
                rulesResults.AddRange(AnalyzeTrigonometryPart(operation));
                rulesResults.AddRange(AnalyzeTablePart(operation));
                rulesResults.AddRange(AnalyzeArithmeticPart(operation));
                rulesResults.AddRange(AnalyzeCommunicationPart(operation));
                // User function rules receive every operation that passed the gate above, with no
                // operator filter in front of them.
                rulesResults.AddRange(AnalyzeUdfCallPart(operation));
                rulesResults.AddRange(AnalyzePidCallPart(operation));
            }
            else
            {
                // As with comparisons, this result is always added for an invalid operation, so
                // the Valid fallback below cannot apply.
                rulesResults.Add(new RuleResult { State = LadderValidationStates.InvalidOperationExpression, Elements = new[] { operation.ToString() } });
                // A binary instruction with an operator other than Sets gets a format result,
                // while a unary one gets it only when it has no operator. In both cases an
                // InvalidFormat result from a None rule suppresses it. Elements is null here,
                // unlike the empty array used in AnalyzeComparison.
                if (operation.IsBinary)
                {
                    if (operation.BinaryInstructionOperator != BinaryInstructionOperator.Sets && !ContainsRuleResult(rulesResults, LadderValidationStates.InvalidFormat))
                    {
                        rulesResults.Add(new RuleResult { State = LadderValidationStates.InvalidOperationFormat, Elements = null });
                    }
                }
                else
                {
                    if (operation.UnaryInstructionOperator == UnaryInstructionOperator.None && !ContainsRuleResult(rulesResults, LadderValidationStates.InvalidFormat))
                    {
                        rulesResults.Add(new RuleResult { State = LadderValidationStates.InvalidOperationFormat, Elements = null });
                    }
                }
            }

            // No result from any rule means the operation passes, and its text is returned in a
            // single Valid result.
            if (rulesResults.Count == 0)
            {
                rulesResults.Add(new RuleResult { State = LadderValidationStates.Valid, Elements = new[] { operation.ToString() } });
            }
            else if (rulesResults.Count > 1)
            {
                // When there is more than one result, every result in the
                // ExtentionWithIndexedFunctionBlockDetected state is dropped, so that state
                // survives only as the sole result. For example,
                // [ExtentionWithIndexedFunctionBlockDetected, InvalidFormat] becomes
                // [InvalidFormat], and two results that both have that state leave an empty list.
                rulesResults.RemoveAll(r => r.State == LadderValidationStates.ExtentionWithIndexedFunctionBlockDetected);
            }

            return rulesResults;
        }

        /// <summary>
        /// Add a UserFunctionCall rule for this UserFunction.
        /// </summary>
        /// <param name="userFunctionPou">The UserFunctionPou to add the call rule.</param>
        /// <remarks>Throws an exception if a call rule is already registered for this user function.</remarks>
        public void AddUserFunctionCallRule(UserFunctionPou userFunctionPou)
        {
            // A second registration for the same Id throws before either dictionary changes, so
            // the engine is left as it was.
            if (_udfCallRules.ContainsKey(userFunctionPou.Id))
            {
                throw new InvalidOperationException();
            }

            // The rule is recorded in _udfCallRules and then placed in the category list matching
            // its own IsRelevantFor, where the Analyze method for that category applies it.
            UserDefineFunctionRule rule = new UserDefineFunctionRule(userFunctionPou);
            _udfCallRules.Add(userFunctionPou.Id, rule);
            AddRule(rule);
        }

        /// <summary>
        /// Removes the user function call rule associate with this UserFunctionPou and unregister it.
        /// Throws an exception if no call rule is registered for this user function.
        /// </summary>
        /// <param name="userFunctionPou">The UserFunctionPou to remove the call rule.</param>
        public void RemoveUserFunctionCallRule(UserFunctionPou userFunctionPou)
        {
            // An unknown Id throws without touching any rule list.
            if (!_udfCallRules.ContainsKey(userFunctionPou.Id))
            {
                throw new InvalidOperationException();
            }

            var rule = _udfCallRules[userFunctionPou.Id];
            // The stored instance is the one AddRule placed in the category list, and this still
            // holds after RebuildRules, which re-adds the instances kept in _udfCallRules. A
            // category list emptied here stays in _rules as an empty list.
            _rules[rule.IsRelevantFor].Remove(rule);
            _udfCallRules.Remove(userFunctionPou.Id);
        }

        /// <summary>
        /// Intailizes the list of rules.
        /// </summary>
        private void InitializeRules()
        {
            // Registration order sets the order in which the rules of one category run and report.
            // The category each rule lands in comes from its own IsRelevantFor, not from its
            // position in this list.
            AddRule(new BinarySyntaxRule());
            AddRule(new UnarySyntaxRule());
            AddRule(new SymbolRule());
            AddRule(new VariableRule());
            AddRule(new FunctionBlockRule());
            AddRule(new ComparisonRule());
            AddRule(new WordsAssignmentRule());

            AddRule(new FbAssignmentRule());
            AddRule(new FbBasicOperationArithmeticRule());
            AddRule(new FbConsistencyRule());
            AddRule(new FbNumericComparisonRule());

            AddRule(new PtoFbAxisParameterAssignmentRule());
            AddRule(new PtoFbAxisBasicOperationArithmeticRule());
            AddRule(new PtoFbAxisParameterComparisonRule());
            AddRule(new PtoFbMotionTableParameterAssignmentRule());
            AddRule(new PtoFbMotionTableParameterComparisonRule());

            AddRule(new DriveAxisParameterAssignmentRule());
            AddRule(new DriveAxisParameterComparisonRule());

            AddRule(new RoundRule());
            AddRule(new AsciiToFloatRule());
            AddRule(new FloatToAsciiRule());
            AddRule(new AsciiToIntRule());
            AddRule(new IntToAsciiRule());
            AddRule(new IntToRealRule());
            AddRule(new DintToRealRule());
            AddRule(new RealToIntOrDintRule());
            AddRule(new LwHwRule());
            AddRule(new DwordRule());
            AddRule(new ConcatwRule());
            AddRule(new DegRadRule());
            AddRule(new BtiItbRule());

            AddRule(new ShiftRule());
            AddRule(new AndOrXorRule());
            AddRule(new NotRule());

            AddRule(new TrigonometryRule());
            AddRule(new SumArrRule());
            AddRule(new EqualArrRule());
            AddRule(new FindRule());
            AddRule(new MinMaxArrRule());
            AddRule(new OccurArrRule());
            AddRule(new LkupRule());
            AddRule(new MeanRule());
            AddRule(new SortArrRule());
            AddRule(new RolRorArrRule());

            AddRule(new AsmdrArithmeticRule());
            AddRule(new RemArithmeticRule());
            AddRule(new IncDecRule());
            AddRule(new SqrtRule());
            AddRule(new AbsRule());
            AddRule(new LogExpLnRule());
            AddRule(new TruncRule());
            AddRule(new ExptRule());
            AddRule(new PidRule());

            AddRule(new ExchRule());
            AddRule(new ReadWriteIoRule());
            AddRule(new ReadWriteHscRule());

            AddRule(new AsciiToDintRule());
            AddRule(new ConcatRule());
            AddRule(new DintToAsciiRule());
            AddRule(new EqualStrRule());
            AddRule(new LengthRule());
            AddRule(new StringAssignmentRule());
            AddRule(new ScheduleBlockRule());

            AddRule(new ReadFbRule());
            AddRule(new WriteFbRule());
            AddRule(new SwapArrRule());
        }

        /// <summary>
        /// Adds a new rule for a class.
        /// </summary>
        /// <param name="rule">The rule of the syntax.</param>
        private void AddRule(Rule rule)
        {
            // Category lists are created on first use, so a category with no registered rule has
            // no key. That is why the Analyze methods check ContainsKey before indexing, which
            // avoids a KeyNotFoundException.
            if (!_rules.ContainsKey(rule.IsRelevantFor))
            {
                _rules.Add(rule.IsRelevantFor, new List<Rule>());
            }

            _rules[rule.IsRelevantFor].Add(rule);
        }

        /// <summary>
        /// Determines whether [contains rule result] [the specified result].
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        ///   <c>true</c> if [contains rule result] [the specified result]; otherwise, <c>false</c>.
        /// </returns>
        private bool ContainsRuleResult(List<RuleResult> result, LadderValidationStates state)
        {
            // True when any result already in the list has the given state; an empty list gives
            // false.
            return result.Any(ruleResult => ruleResult.State == state);
        }

        /// <summary>
        /// Analyzes the sets part.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        private List<RuleResult> AnalyzeSetsPart(BinaryInstruction operation)
        {
            // Sets rules apply to a valid binary instruction whose right operand is a plain
            // operand rather than an expression. The comparison check repeats the caller's gate,
            // so this helper gives the same answer when called alone.
            List<RuleResult> result = new List<RuleResult>();
            if (operation.IsValidBinaryInstruction
                && !operation.IsValidComparison
                && !operation.RightOperand.IsExpression && _rules.ContainsKey(RuleAbout.Sets))
            {
                foreach (Rule rule in _rules[RuleAbout.Sets]) result.AddRange(rule.Apply(operation));
            }

            return result;
        }

        /// <summary>
        /// Analyzes the convertion part.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        private List<RuleResult> AnalyzeConvertionPart(BinaryInstruction operation)
        {
            List<RuleResult> result = new List<RuleResult>();
            // Convert rules run when the right operand's expression uses either a binary converter
            // such as Round or a unary one such as IntToReal. Both operator properties of the
            // expression are tested, so whichever one the expression carries decides.
            if (operation.IsValidBinaryInstruction
                && !operation.IsValidComparison
                && operation.RightOperand.IsExpression
                && (_binaryConverters.Contains(operation.RightOperand.Expression.BinaryExpressionOperator)
                    || _unaryConverters.Contains(operation.RightOperand.Expression.UnaryExpressionOperator)))
            {
                if (_rules.ContainsKey(RuleAbout.Convert))
                {
                    foreach (Rule rule in _rules[RuleAbout.Convert])
                    {
                        result.AddRange(rule.Apply(operation));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Analyzes the shift part.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        private List<RuleResult> AnalyzeShiftPart(BinaryInstruction operation)
        {
            // Only the binary operator is tested, since the shift list holds binary operators
            // only.
            List<RuleResult> result = new List<RuleResult>();
            if (operation.IsValidBinaryInstruction
                && !operation.IsValidComparison
                && operation.RightOperand.IsExpression && _shiftInstructions.Contains(operation.RightOperand.Expression.BinaryExpressionOperator)
                && _rules.ContainsKey(RuleAbout.Shift))
            {
                foreach (Rule rule in _rules[RuleAbout.Shift]) result.AddRange(rule.Apply(operation));
            }

            return result;
        }

        /// <summary>
        /// Analyzes the logic part.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        private List<RuleResult> AnalyzeLogicPart(BinaryInstruction operation)
        {
            List<RuleResult> result = new List<RuleResult>();
            // And, Or and Xor are matched as the binary operator and Not as the unary one. Any
            // match sends the whole operation through every Logic rule.
            if (operation.IsValidBinaryInstruction
                && !operation.IsValidComparison
                && operation.RightOperand.IsExpression
                && (_binaryLogic.Contains(operation.RightOperand.Expression.BinaryExpressionOperator)
                    || _unaryLogic.Contains(operation.RightOperand.Expression.UnaryExpressionOperator)))
            {
                if (_rules.ContainsKey(RuleAbout.Logic))
                {
                    foreach (Rule rule in _rules[RuleAbout.Logic])
                    {
                        result.AddRange(rule.Apply(operation));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Analyzes the trigonometry part.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        private List<RuleResult> AnalyzeTrigonometryPart(BinaryInstruction operation)
        {
            List<RuleResult> result = new List<RuleResult>();
            // Trigonometry rules run only when the right operand's unary operator is one of the
            // six trigonometric operators listed in the constructor.
            if (operation.IsValidBinaryInstruction
                && !operation.IsValidComparison
                && operation.RightOperand.IsExpression && _trigoInstructions.Contains(operation.RightOperand.Expression.UnaryExpressionOperator)
                && _rules.ContainsKey(RuleAbout.Trigonometry))
            {
                foreach (Rule rule in _rules[RuleAbout.Trigonometry]) result.AddRange(rule.Apply(operation));
            }

            return result;
        }

        /// <summary>
        /// Analyzes the table part.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        private List<RuleResult> AnalyzeTablePart(BinaryInstruction operation)
        {
            List<RuleResult> result = new List<RuleResult>();
            // This first branch handles a binary instruction whose right operand is a table
            // expression.
            if (operation.IsValidBinaryInstruction
                && !operation.IsValidComparison
                && operation.RightOperand.IsExpression
                && (_unaryTableInstructions.Contains(operation.RightOperand.Expression.UnaryExpressionOperator)
                    || _binaryTableInstructions.Contains(operation.RightOperand.Expression.BinaryExpressionOperator)))
            {
                if (_rules.ContainsKey(RuleAbout.Table))
                {
                    foreach (Rule rule in _rules[RuleAbout.Table]) result.AddRange(rule.Apply(operation));
                }
            }

            // This second branch handles a unary instruction whose single operand is the table
            // expression. If an instruction met both conditions, every Table rule would be applied
            // twice and its results would appear twice.
            if (operation.IsValidUnaryInstruction
                && operation.SingleOperand.IsExpression
                && (_unaryTableInstructions.Contains(operation.SingleOperand.Expression.UnaryExpressionOperator)
                    || _binaryTableInstructions.Contains(operation.SingleOperand.Expression.BinaryExpressionOperator)))
            {
                if (_rules.ContainsKey(RuleAbout.Table))
                {
                    foreach (Rule rule in _rules[RuleAbout.Table]) result.AddRange(rule.Apply(operation));
                }
            }

            return result;
        }

        /// <summary>
        /// Analyzes the arithmetic part.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        private List<RuleResult> AnalyzeArithmeticPart(BinaryInstruction operation)
        {
            List<RuleResult> result = new List<RuleResult>();
            // This branch handles a binary instruction whose right operand carries an arithmetic
            // operator, such as Plus or Sqrt.
            if (operation.IsValidBinaryInstruction
                && !operation.IsValidComparison
                && operation.RightOperand.IsExpression
                && (_unaryArithmeticInstructions.Contains(operation.RightOperand.Expression.UnaryExpressionOperator)
                    || _binaryArithmeticInstructions.Contains(operation.RightOperand.Expression.BinaryExpressionOperator)))
            {
                if (_rules.ContainsKey(RuleAbout.Arithmetic))
                {
                    foreach (Rule rule in _rules[RuleAbout.Arithmetic]) result.AddRange(rule.Apply(operation));
                }
            }

            // This branch handles a unary instruction: for example, an Increment written as the
            // single operand reaches the Arithmetic rules here.
            if (operation.IsValidUnaryInstruction
                && operation.SingleOperand.IsExpression
                && (_unaryArithmeticInstructions.Contains(operation.SingleOperand.Expression.UnaryExpressionOperator)
                    || _binaryArithmeticInstructions.Contains(operation.SingleOperand.Expression.BinaryExpressionOperator)))
            {
                if (_rules.ContainsKey(RuleAbout.Arithmetic))
                {
                    foreach (Rule rule in _rules[RuleAbout.Arithmetic]) result.AddRange(rule.Apply(operation));
                }
            }

            return result;
        }

        /// <summary>
        /// Analyzes the communication part.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        private List<RuleResult> AnalyzeCommunicationPart(BinaryInstruction operation)
        {
            List<RuleResult> result = new List<RuleResult>();
            // Communication rules are reached only through a unary instruction whose single
            // operand is an Exchange expression.
            if (operation.IsValidUnaryInstruction
                && operation.SingleOperand.IsExpression
                && _unaryCommunicationInstructions.Contains(operation.SingleOperand.Expression.UnaryExpressionOperator)
                && _rules.ContainsKey(RuleAbout.Communication))
            {
                foreach (Rule rule in _rules[RuleAbout.Communication]) result.AddRange(rule.Apply(operation));
            }

            return result;
        }

        /// <summary>
        /// Analyzes the user function call part.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        private List<RuleResult> AnalyzeUdfCallPart(BinaryInstruction operation)
        {
            List<RuleResult> result = new List<RuleResult>();

            // Analyze the user defined functions Calls
            if (_rules.ContainsKey(RuleAbout.UserDefineFunction))
            {
                // Filtering is left to each user function rule, because every rule in this
                // category sees the operation.
                foreach (Rule rule in _rules[RuleAbout.UserDefineFunction]) result.AddRange(rule.Apply(operation));
            }

            return result;
        }

        /// <summary>
        /// Analyzes the PID call part.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <returns></returns>
        private List<RuleResult> AnalyzePidCallPart(BinaryInstruction operation)
        {
            List<RuleResult> result = new List<RuleResult>();

            // The PID check needs no rule object. For a valid unary instruction using the Pid
            // operator, the operand text is looked up among the PLC objects of the shared
            // SoMachineBasicContext instance.
            if (operation.IsValidUnaryInstruction && operation.UnaryInstructionOperator == UnaryInstructionOperator.Pid)
            {
                // ToString(false) gives the lookup key. The as cast turns any result that is not a
                // Pid into null, and a null skips the check.
                Pid pid = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operation.SingleOperand.ToString(false), false, true) as Pid;
                // Only an unconfigured PID is reported, with its address as the single element; a
                // configured one adds nothing.
                if (pid != null && !pid.IsConfigured)
                {
                    RuleResult pidElement = new RuleResult
                    {
                        State = LadderValidationStates.InvalidNotConfiguredFunctionBlock,
                        Elements = new[] { pid.Address }
                    };

                    result.Add(pidElement);
                }
            }

            return result;
        }
    }
}
