/*
 * Turns one IF, THEN, ELSE, ENDIF, FOR or ENDFOR line into a list of compiled IL lines made of
 * loads, jumps and labels. The line can come from an IL instruction line, a ladder loop/condition
 * element, or a raw expression on a rung. Run_ first removes the element's earlier registration in
 * the engine's loops-and-conditions index. ParseLoopOrCondition then reads the expression,
 * resolves the POU, classifies the keyword and calls BuildCompiledInstructions, which takes label
 * numbers from the project's LoopCondLabelRelations by element type and index. The element is
 * registered again with the new index, so the index service follows the last parse; Dispose
 * removes that registration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using IlLadderPouType = JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadderPouType;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    /// <summary>
    /// Each instance parses a single element. The constructor used decides where the expression
    /// comes from, which rung id resolves the POU, and which registration calls are made.
    /// </summary>
    public class LoopOrConditionInstructionParser : InstructionParser, ILoopOrConditionInstructionParser
    {
        /// <summary>
        /// Each constructor sets only its own source: the IL line, the ladder element, or the rung
        /// controller plus expression. The others stay null, and the methods test them in that
        /// order.
        /// </summary>
        private readonly InstructionLineViewModel _instructionLineViewModel;
        private readonly LadderLoopOrConditionsViewModel _ladderLoopOrConditionsViewModel;
        private readonly IRungController _rungController;
        private readonly string _expression;

        /// <summary>
        /// Reset to false at the start of each parse. It becomes true once the expression matches
        /// the loops-and-conditions pattern, even if no line was emitted. It is also forced true
        /// for a ladder element that got past the POU check.
        /// </summary>
        public bool HasHandledExpression { get; private set; }

        public LoopOrConditionInstructionParser(InstructionLineViewModel instructionLineViewModel, IInternalParserEngine instructionParserEngine)
            : base(instructionLineViewModel.ParentRung, instructionParserEngine)
        {
            _instructionLineViewModel = instructionLineViewModel;
        }

        public LoopOrConditionInstructionParser(LadderLoopOrConditionsViewModel ladderLoopOrConditionsViewModel, IInternalParserEngine instructionParserEngine)
            : base(ladderLoopOrConditionsViewModel.ParentRung, instructionParserEngine)
        {
            _ladderLoopOrConditionsViewModel = ladderLoopOrConditionsViewModel;
        }

        /// <summary>
        /// Used without a view model: the engine comes from the service locator, and since neither
        /// view model is set, this instance never unregisters or registers anything.
        /// </summary>
        public LoopOrConditionInstructionParser(IRungController rungController, string expression)
            :base(rungController, ServiceLocator.Current.GetInstance<IInstructionParserEngine>() as IInternalParserEngine)
        {
            _rungController = rungController;
            _expression = expression;
        }

        /// <summary>
        /// Clears the previous decomposition and index registration first, so a re-parse of an
        /// edited line cannot leave a stale entry. Registration is redone in ParseLoopOrCondition
        /// only when the new text yields an index.
        /// </summary>
        protected override InstructionsParseResult Run_(bool useSymbol = false)
        {
            if (_instructionLineViewModel != null)
            {
                _instructionLineViewModel.InstructionLineEntity.RemoveLoopOrCondDecomposition();
                _instructionParserEngine.LoopsAndConditionsIndexService.UnRegisterIlLineViewModel(_instructionLineViewModel);
            }
            else if (_ladderLoopOrConditionsViewModel != null)
            {
                _instructionParserEngine.LoopsAndConditionsIndexService.UnRegisterLadderLoopOrConditionsViewModel(_ladderLoopOrConditionsViewModel);
            }

            return ParseLoopOrCondition(useSymbol);
        }

        private InstructionsParseResult ParseLoopOrCondition(bool useSymbol)
        {
            // Type is a flag set rebuilt on every parse; without this reset, flags from an earlier
            // parse would combine with the new ones.
            Type = 0;
            HasHandledExpression = false;

            var res = new InstructionsParseResult();

            //Get the Expression
            var expression = GetExpression(useSymbol);

            // A rung that resolves to no POU gives a failed result with Type Error. The unchanged
            // expression is copied into the raw, display and compiled lists, no errors are added
            // and no registration is made.
            if (!AssignEntityToPou())
            {
                Type |= InstructionType.Error;
                res.Success = false;
                res.RawInstructions.Add(expression);
                res.Instructions.Add(expression);
                res.CompiledInstructions.Add(expression);
                res.Type = Type;
                return res;
            }

            //Get type
            if (InstructionConstants.IfRegex.IsMatch(expression))
            {
                // The keyword regexes are tried in the order If, Then, Else, EndIf, For, EndFor,
                // and only the first match sets a flag. If none matches, Type stays 0 and no
                // keyword branch in BuildCompiledInstructions emits anything.
                Type |= InstructionType.If;
            }
            else if (InstructionConstants.ThenRegex.IsMatch(expression))
            {
                Type |= InstructionType.Then;
            }
            else if (InstructionConstants.ElseRegex.IsMatch(expression))
            {
                Type |= InstructionType.Else;
            }
            else if (InstructionConstants.EndIfRegex.IsMatch(expression))
            {
                Type |= InstructionType.EndIf;
            }
            else if (InstructionConstants.ForRegex.IsMatch(expression))
            {
                Type |= InstructionType.For;
            }
            else if (InstructionConstants.EndForRegex.IsMatch(expression))
            {
                Type |= InstructionType.EndFor;
            }

            var errors = new List<RuleResult>();

            res.RawInstructions.Add(expression);
            res.Instructions.Add(expression);

            int index;

            // index comes back as -1 unless the expression matches the loops-and-conditions
            // pattern. Success depends only on validation errors, so a line that compiles to
            // nothing still succeeds.
            var compiledInstructions = BuildCompiledInstructions(expression, out errors, out index);
            res.CompiledInstructions.AddRange(compiledInstructions);
            res.Errors.AddRange(errors);
            res.Success = !res.Errors.Any();
            res.Type = Type;

            if (_instructionLineViewModel != null)
            {
                // The IL entity receives the compiled lines even when errors exist; this follows
                // the RemoveLoopOrCondDecomposition call made in Run_.
                _instructionLineViewModel.InstructionLineEntity.AddLoopOrCondDecompositionInstructions(res.CompiledInstructions);
            }
            if (index != -1)
            {
                if (_instructionLineViewModel != null)
                {
                    // The IL line is registered with its type flags and index, the ladder element
                    // with its index only.
                    _instructionParserEngine.LoopsAndConditionsIndexService.RegisterIlLineViewModel(_instructionLineViewModel, res.Type, index);
                }
                else if (_ladderLoopOrConditionsViewModel != null)
                {
                    _instructionParserEngine.LoopsAndConditionsIndexService.RegisterLadderLoopOrConditionsViewModel(_ladderLoopOrConditionsViewModel, index);
                }
            }

            // A ladder element counts as handled whatever its text, whereas IL and rung sources
            // depend on the pattern match in BuildCompiledInstructions.
            HasHandledExpression = HasHandledExpression || _ladderLoopOrConditionsViewModel != null;

            return res;
        }

        /// <summary>
        /// Takes the cleaned text from whichever source is set and passes it through
        /// ApplyUpperCaseOnString before the keyword regexes and label lookups see it.
        /// </summary>
        private string GetExpression(bool useSymbol, bool replaceDisplayedAddress = true)
        {
            string expression;

            if (_instructionLineViewModel != null)
            {
                expression = _instructionLineViewModel.InstructionLineEntity.InstructionLine.CleanInstruction();
            }
            else if (_ladderLoopOrConditionsViewModel != null)
            {
                // A ladder element is first rendered to its IL text, so both editors go through
                // the same textual parsing.
                expression = _ladderLoopOrConditionsViewModel.ToIL(false).CleanInstruction();
            }
            else if (null != _rungController)
            {
                expression = _expression.CleanInstruction();
            }
            else
            {
                // Reachable only when the rung controller given to the third constructor was null,
                // since the other constructors dereference their view model in the base call.
                throw new InvalidOperationException();
            }

            expression = expression.ApplyUpperCaseOnString(false);

            if (!replaceDisplayedAddress)
            {
                return expression;
            }

            return expression;
        }

        /// <summary>
        /// PouType is looked up from the parent rung's entity id only while it is None, so a
        /// resolved value is kept for later parses. If the lookup still yields None, the method
        /// returns false, which the caller reports as an error result.
        /// </summary>
        private bool AssignEntityToPou()
        {
            if (PouType == IlLadderPouType.None)
            {
                if (_ladderLoopOrConditionsViewModel != null)
                {
                    PouType = MultiOperandHelper.AssignPou(_projectDescriptor, _ladderLoopOrConditionsViewModel.ParentRung.Entity.Id);
                }
                else if (_instructionLineViewModel != null)
                {
                    PouType = MultiOperandHelper.AssignPou(_projectDescriptor, _instructionLineViewModel.ParentRung.Entity.Id);
                }
                else if (_rungController != null)
                {
                    PouType = MultiOperandHelper.AssignPou(_projectDescriptor, _rungController.Entity.Id);
                }
                else
                {
                    throw new InvalidOperationException();
                }

                if (PouType == IlLadderPouType.None)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Emits the IL that implements the keyword. Each relation in LoopCondLabelRelations pairs
        /// an element type and an index with a label number, so elements sharing an index form one
        /// block. Example for index 2, with ELSE at label 7 and ENDIF at label 8: IF gives LD 1;
        /// THEN gives JMPCN %L7; ELSE gives JMP %L8, %L7:, LD 1; ENDIF gives %L8:, LD 1, NOP.
        /// </summary>
        private IEnumerable<string> BuildCompiledInstructions(string expression, out List<RuleResult> errors, out int index)
        {
            errors = new List<RuleResult>();
            index = -1;

            var loopCondLabelRelations = _instructionParserEngine.ProjectDescriptor.SoftwareConfiguration.LoopCondLabelRelations;

            var compiledExpression = new List<string>();

            // An empty expression yields no lines and index -1, and leaves HasHandledExpression
            // false.
            if (!string.IsNullOrEmpty(expression))
            {
                var instruction = expression;

                var match = InstructionConstants.LoopsAndConditionsRegex.Match(instruction);

                if (match.Success)
                {
                    var instrType = instruction.ExtractTypeFromInstruction();
                    // The index is reported back even when no relation exists for it, so the
                    // element is still registered under it.
                    var instrIndex = match.ExtractIndexFromMatch();
                    index = instrIndex;

                    // This element's own relation, matched on the type read from the text and on
                    // the index. Else, EndIf, For and EndFor emit nothing without it, while If and
                    // Then do not use it.
                    var instrRelation = loopCondLabelRelations.FirstOrDefault(x => x.Type == instrType && x.Index == instrIndex);

                    // THEN is tested before IF. It jumps to the ELSE label, or straight to the
                    // ENDIF label when there is no ELSE relation, and emits nothing when neither
                    // exists. JMPCN jumps when the current result is false, so a false condition
                    // skips the true branch.
                    if ((Type & InstructionType.Then) == InstructionType.Then)
                    {
                        var loopCondLabelRelation = loopCondLabelRelations.FirstOrDefault(x => x.Type == ProgramElementTypes.Else && x.Index == instrIndex);
                        if (loopCondLabelRelation != null)
                        {
                            var instructionLine = string.Format("{0} {1}{2}", "JMPCN", "%L", loopCondLabelRelation.Label);
                            compiledExpression.Add(instructionLine);
                        }
                        else
                        {
                            var loopCondLabelRelation2 =
                                loopCondLabelRelations.FirstOrDefault(x => x.Type == ProgramElementTypes.EndIf && x.Index == instrIndex);
                            if (loopCondLabelRelation2 != null)
                            {
                                var instructionLine = string.Format("{0} {1}{2}", "JMPCN",
                                    "%L", loopCondLabelRelation2.Label);
                                compiledExpression.Add(instructionLine);
                            }
                        }
                    }
                    else if ((Type & InstructionType.If) == InstructionType.If)
                    {
                        // IF itself only loads a constant 1.
                        compiledExpression.Add(string.Format("{0}{1}", "LD", " 1"));
                    }
                    else if (instrRelation != null)
                    {
                        var label = instrRelation.Label;

                        if ((Type & InstructionType.Else) == InstructionType.Else)
                        {
                            // ELSE ends the true branch with an unconditional jump over the else
                            // body to the ENDIF label. It then defines its own label as the target
                            // of the THEN jump and reloads 1.
                            var loopCondLabelRelation = loopCondLabelRelations.FirstOrDefault(x => x.Type == ProgramElementTypes.EndIf && x.Index == instrIndex);

                            if (loopCondLabelRelation != null)
                            {
                                var instructionLine = string.Format("{0} {1}{2}", "JMP",
                                    "%L", loopCondLabelRelation.Label);
                                compiledExpression.Add(instructionLine);
                            }

                            compiledExpression.Add(string.Format("{0}{1}:", "%L", label));
                            compiledExpression.Add(string.Format("{0}{1}", "LD", " 1"));
                        }
                        else if ((Type & InstructionType.EndIf) == InstructionType.EndIf)
                        {
                            // The ENDIF label is where the THEN and ELSE jumps land; the result is
                            // then reset to 1 and a NOP follows.
                            compiledExpression.Add(string.Format("{0}{1}:", "%L", label));
                            compiledExpression.Add(string.Format("{0}{1}", "LD", " 1"));
                            compiledExpression.Add("NOP");
                        }
                        else if ((Type & InstructionType.For) == InstructionType.For)
                        {
                            // A FOR needs exactly one ForLabelRelation for its index: none throws
                            // here, and SingleOrDefault throws on more than one.
                            var forRelation = loopCondLabelRelations.OfType<ForLabelRelation>().SingleOrDefault(x => x.Index == instrIndex);
                            if (forRelation == null)
                            {
                                throw new InvalidOperationException();
                            }

                            string loopCounter;
                            string startValue;
                            string endValue;
                            string sign;
                            string incrementationStep;

                            // Splits the FOR text into counter, start, end, comparison sign and
                            // step. Any empty part gives a single SyntaxExpressionError and skips
                            // the per-part checks.
                            expression.ExtractParametersFromForExpression(out loopCounter, out startValue, out endValue, out sign, out incrementationStep);

                            if (string.IsNullOrEmpty(loopCounter)
                                || string.IsNullOrEmpty(startValue)
                                || string.IsNullOrEmpty(endValue)
                                || string.IsNullOrEmpty(sign)
                                || string.IsNullOrEmpty(incrementationStep))
                            {
                                var res = new RuleResult { State = LadderValidationStates.SyntaxExpressionError };
                                errors.Add(res);
                            }
                            else
                            {
                                // Each remaining part is checked on its own, and every failure
                                // adds a RuleResult naming that part, so several errors can come
                                // back at once.
                                var loopCounterState = loopCounter.ValidateForLoopCounter();
                                if (loopCounterState != LadderValidationStates.Valid)
                                {
                                    var res = new RuleResult
                                    {
                                        State = loopCounterState,
                                        Elements = new[] { loopCounter }
                                    };
                                    errors.Add(res);
                                }

                                var startValueState = startValue.ValidateForValuesAndIncrementation();
                                if (startValueState != LadderValidationStates.Valid)
                                {
                                    var res = new RuleResult
                                    {
                                        State = startValueState,
                                        Elements = new[] { startValue }
                                    };
                                    errors.Add(res);
                                }

                                //Skip end value validation, this is an immediate convert into its WORD hexadecimal representation if decimal (with prefix 16#)

                                var signState = sign.ValidateForValuesAndIncrementation();
                                if (signState != LadderValidationStates.Valid)
                                {
                                    var res = new RuleResult
                                                  {
                                                      State = signState,
                                                      Elements = new[] { sign }
                                                  };
                                    errors.Add(res);
                                }

                                var incrementationStepState = incrementationStep.ValidateForValuesAndIncrementation();
                                if (incrementationStepState != LadderValidationStates.Valid)
                                {
                                    var res = new RuleResult
                                                  {
                                                      State = incrementationStepState,
                                                      Elements = new[] { incrementationStep }
                                                  };
                                    errors.Add(res);
                                }

                                // Code is emitted only when every check passed and the matching
                                // ENDFOR relation exists; otherwise the FOR compiles to nothing.
                                // Example with counter %MW0, start 0, FOR label 5 and ENDFOR label
                                // 6: LD 1, MULTIOP, AND 1, [ %MW0 := 0 ], MULTIOP, JMP %L6, %L5:,
                                // LD 1. The counter is set, then control jumps to the test at the
                                // ENDFOR before the body runs.
                                if (!errors.Any())
                                {
                                    var loopCondLabelRelation = loopCondLabelRelations.FirstOrDefault(x => x.Type == ProgramElementTypes.EndFor && x.Index == instrIndex);
                                    if (loopCondLabelRelation != null)
                                    {
                                        compiledExpression.Add(string.Format("{0}{1}", "LD", " 1"));
                                        compiledExpression.Add("MULTIOP");
                                        compiledExpression.Add(string.Format("{0}{1}", "AND", " 1"));
                                        compiledExpression.Add(string.Format("[ {0} := {1} ]", loopCounter, startValue));
                                        compiledExpression.Add("MULTIOP");
                                        compiledExpression.Add(string.Format("{0} {1}{2}", "JMP", "%L", loopCondLabelRelation.Label));
                                        compiledExpression.Add(string.Format("{0}{1}:", "%L", label));
                                        compiledExpression.Add(string.Format("{0}{1}", "LD", " 1"));
                                    }
                                }
                            }
                        }
                        else if ((Type & InstructionType.EndFor) == InstructionType.EndFor)
                        {
                            // ENDFOR takes the counter, step, sign and end value from the FOR's
                            // relation, not from its own text. With step 1, sign < and end 10 it
                            // continues the example: MULTIOP, AND 1, [ %MW0 := %MW0 + 1 ],
                            // MULTIOP, %L6:, LD [ %MW0 < 10 ], JMPC %L5. It jumps back to the FOR
                            // label while the test holds; with no FOR relation, nothing is
                            // emitted.
                            var forRelation = loopCondLabelRelations.OfType<ForLabelRelation>().SingleOrDefault(x => x.Index == instrIndex);
                            if (forRelation != null)
                            {
                                if (!string.IsNullOrEmpty(forRelation.LoopCounter) && !string.IsNullOrEmpty(forRelation.IncrementationStep))
                                {
                                    compiledExpression.Add("MULTIOP");
                                    compiledExpression.Add(string.Format("{0}{1}", "AND", " 1"));

                                    int result;
                                    // A step that parses as a negative int becomes a subtraction
                                    // of its absolute value, e.g. -2 gives [ %MW0 := %MW0 - 2 ].
                                    // Any other step text, including text int.TryParse rejects, is
                                    // added as written.
                                    if (int.TryParse(forRelation.IncrementationStep, out result) && result < 0)
                                    {
                                        compiledExpression.Add(string.Format("[ {0} := {1} - {2} ]", forRelation.LoopCounter, forRelation.LoopCounter, Math.Abs(result)));
                                    }
                                    else
                                    {
                                        compiledExpression.Add(string.Format("[ {0} := {1} + {2} ]", forRelation.LoopCounter, forRelation.LoopCounter, forRelation.IncrementationStep));
                                    }

                                    compiledExpression.Add("MULTIOP");
                                    compiledExpression.Add(string.Format("{0}{1}:", "%L", label));
                                    compiledExpression.Add(string.Format("{0} [ {1} {2} {3} ]", "LD", forRelation.LoopCounter, forRelation.Sign, forRelation.EndValue));
                                    compiledExpression.Add(string.Format("{0} {1}{2}", "JMPC", "%L", forRelation.Label));
                                }
                                else
                                {
                                    // A FOR relation lacking a counter or a step yields
                                    // InvalidOperand naming the whole ENDFOR line.
                                    var res = new RuleResult
                                    {
                                        State = LadderValidationStates.InvalidOperand,
                                        Elements = new[] { instruction }
                                    };
                                    errors.Add(res);
                                }
                            }
                        }
                    }

                    // Set for any pattern match, including the cases above that emit no lines or
                    // add errors.
                    HasHandledExpression = true;
                }
            }

            return compiledExpression;
        }

        /// <summary>
        /// Undoes the index registration of the last parse; an instance built from a rung
        /// controller never registered, so there is nothing to remove.
        /// </summary>
        public override void Dispose()
        {
            if (_instructionLineViewModel != null)
            {
                _instructionParserEngine.LoopsAndConditionsIndexService.UnRegisterIlLineViewModel(_instructionLineViewModel);
            }
            else if (_ladderLoopOrConditionsViewModel != null)
            {
                _instructionParserEngine.LoopsAndConditionsIndexService.UnRegisterLadderLoopOrConditionsViewModel(_ladderLoopOrConditionsViewModel);
            }
        }
    }
}
