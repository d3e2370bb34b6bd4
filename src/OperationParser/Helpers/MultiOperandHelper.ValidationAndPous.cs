/*
 * Checks the right-hand expressions produced when a multi-operand expression is split into steps.
 * Each expression is passed to the validation service, which is fetched from the service locator
 * on every call. Accepted temporary operand types are recorded on the node, and failures are
 * turned into rule results on it. ValidateExpression handles intermediate steps whose value feeds
 * a temporary, and ValidateLastExpression checks the final instruction as it stands.
 * GetRandomVariable gives the text that stands for a node inside a larger expression. The rest
 * maps an id to the POU section holding it and looks up user function and function block POUs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers
{
    public static partial class MultiOperandHelper
    {
        public static bool ValidateExpression(NodeWithTemporaryVariable node, string resultingRightInstruction)
        {
            // A memory word temporary is tried first. The instruction sent is "temp :=
            // expression"; for example, an expression "%MW0 + 1" becomes the temporary followed by
            // " := %MW0 + 1".
            var temp = RandomTempValues[SimpleOperandType.MemoryWord];
            var resultsWord = ServiceLocator.Current.GetInstance<IValidationService>().ValidateOperationExpression(new BinaryInstruction(string.Format("{0} {1} {2}", temp, ":=", resultingRightInstruction), false));
            if (!resultsWord.Any())
            {
                // An empty result list gives no verdict at all, so it is thrown as an error rather
                // than read as success or failure.
                throw new InvalidOperationException();
            }
            // Success means exactly one result and that result Valid. A Valid result alongside
            // other results counts as failure.
            if (resultsWord.Count == 1 && resultsWord.First().State == LadderValidationStates.Valid)
            {
                node.OperandTypes.Add(SimpleOperandType.MemoryWord);
            }
            else
            {
                // When CanTheParserMakeATry rejects the results, no other left operand is tried.
                // In that case only the results that IsInvalidType does not match are reported on
                // the node.
                if (CanTheParserMakeATry(resultsWord))
                {
                    // The allowed left operand types are read from the rule on the first result
                    // only.
                    var leftAllowed = resultsWord.First().Rule.LeftOperandAllowed;
                    // If the rule allows none of word, double word or float word on the left, no
                    // temporary can hold the value. The node then gets a custom message naming it,
                    // and validation stops.
                    if (leftAllowed.All(op => op != SimpleOperandType.MemoryWord && op != SimpleOperandType.MemoryDoubleWord && op != SimpleOperandType.MemoryFloatWord))
                    {
                        // Cannot compute anything we're sorry
                        var rr = new RuleResult()
                        {
                            State = LadderValidationStates.MultiOperandCustomMessage,
                            Elements = new string[]
                                       {
                                           string.Format(LocalizationResources.MultiOperandCannotComputeDecomposition, node.ToString())
                                       }
                        };
                        BuildRuleResult(rr, node);
                        return false;
                    }
                    var resultsByOperand = new Dictionary<SimpleOperandType, List<RuleResult>>();
                    // Every allowed type with an entry in RandomTempValues is tried, and every
                    // type that validates is added. A node can therefore end up with several
                    // operand types. Types without a temporary are skipped without any result.
                    foreach (var leftOperand in leftAllowed)
                    {
                        if (!RandomTempValues.ContainsKey(leftOperand))
                        {
                            continue;
                        }
                        var results = ServiceLocator.Current.GetInstance<IValidationService>().ValidateOperationExpression(new BinaryInstruction(string.Format("{0} {1} {2}", RandomTempValues[leftOperand], ":=", resultingRightInstruction), false));
                        if (results.Count == 1 && results.First().State == LadderValidationStates.Valid)
                        {
                            node.OperandTypes.Add(leftOperand);
                        }
                        else
                        {
                            resultsByOperand.Add(leftOperand, results);
                        }
                    }
                    // This tests the node's whole collection, so entries already present before
                    // the call also count as success.
                    if (!node.OperandTypes.Any())
                    {
                        // The operand type whose failure list is shortest is reported. For
                        // example, counts {DoubleWord: 3, FloatWord: 1} report the single
                        // FloatWord result, and ties go to the first in dictionary order. If no
                        // allowed type had a temporary, the dictionary is empty and Min throws
                        // InvalidOperationException.
                        var minResult = resultsByOperand.Select(r => r.Value.Count).Min();
                        var results = resultsByOperand.Where(r => r.Value.Count == minResult).First().Value;
                        foreach (var result in results)
                        {
                            BuildRuleResult(result, node);
                        }
                        return false;
                    }
                }
                else
                {
                    var results = resultsWord.Where(r => !IsInvalidType(r.State));
                    foreach (var result in results)
                    {
                        BuildRuleResult(result, node);
                    }
                    return false;
                }
            }
            // Reaching here means at least one temporary type was accepted, either memory word
            // directly or one found in the loop.
            return true;
        }

        /// <summary>
        /// Validates the final instruction as given, with no temporary prefixed. Comparisons go to
        /// the comparison validator and everything else to the operation validator. Returns true
        /// only for a single Valid result; otherwise every result is attached to the node.
        /// </summary>
        public static bool ValidateLastExpression(NodeWithTemporaryVariable node, string resultingRightInstruction)
        {
            var bInstruction = new BinaryInstruction(resultingRightInstruction, false);
            // The branch is chosen by BinaryInstruction's own reading of the text, so a comparison
            // is never checked as an assignment.
            if (bInstruction.IsValidComparison)
            {
                var results = ServiceLocator.Current.GetInstance<IValidationService>().ValidateComparisonExpression(bInstruction);
                if (results.Any())
                {
                    if (results.Count == 1 && results.First().State == LadderValidationStates.Valid)
                    {
                        return true;
                    }
                    foreach (var result in results)
                    {
                        BuildRuleResult(result, node);
                    }
                    return false;
                }
            }
            else
            {
                var results = ServiceLocator.Current.GetInstance<IValidationService>().ValidateOperationExpression(bInstruction);
                if (results.Any())
                {
                    if (results.Count == 1 && results.First().State == LadderValidationStates.Valid)
                    {
                        return true;
                    }
                    foreach  (var result in results)
                    {
                        BuildRuleResult(result, node);
                    }
                    return false;
                }
            }
            // Reached only when the chosen validator returned no results at all.
            throw new InvalidOperationException("Rule result expected");
        }

        /// <summary>
        /// An intermediate node is represented by the temporary for its single OperandType, and an
        /// operand node by its own text. Any other node kind throws.
        /// </summary>
        public static string GetRandomVariable(Node node)
        {
            string variable;
            var nodeWithTemporaryVariable = node as NodeWithTemporaryVariable;
            if (nodeWithTemporaryVariable != null)
            {
                // This uses OperandType rather than the OperandTypes collection filled by
                // ValidateExpression.
                variable = RandomTempValues[nodeWithTemporaryVariable.OperandType];
            }
            else
            {
                var operandNode = node as OperandNode;
                if (operandNode != null)
                {
                    variable = operandNode.ToString();
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            return variable;
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins, so an id present in several
        /// sections resolves to the earliest one: Mast, then Fast, Event, Free, UserFunction,
        /// UserFunctionBlock. Unknown is returned when none match. A free POU gets MastAndFree, as
        /// its temporary words share the mast range.
        /// </summary>
        public static IlLadderPouType AssignPou(ProjectDescriptor projectDescriptor, Guid id)
        {
            if (DoesRungEntityBelongToMastPou(projectDescriptor, id))
            {
                return IlLadderPouType.Mast;
            }
            if (DoesRungEntityBelongToFastPou(projectDescriptor, id))
            {
                return IlLadderPouType.Fast;
            }
            if (DoesRungEntityBelongToEventPou(projectDescriptor, id))
            {
                return IlLadderPouType.Event;
            }
            if (DoesRungEntityBelongToFreePou(projectDescriptor, id))
            {
                return IlLadderPouType.MastAndFree;
            }
            if (DoesRungEntityBelongToUserFunctionPou(projectDescriptor, id))
            {
                return IlLadderPouType.UserFunction;
            }
            if (DoesRungEntityBelongToUserFunctionBlockPou(projectDescriptor, id))
            {
                return IlLadderPouType.UserFunctionBlock;
            }

            return IlLadderPouType.Unknown;
        }

        private static bool DoesRungEntityBelongToMastPou(ProjectDescriptor projectDescriptor, Guid id)
        {
            // Mast membership also covers the IL/ladder POUs obtained from Grafcet POUs, so rungs
            // inside Grafcet steps resolve to Mast.
            if (GetAllRungEntities(projectDescriptor.SoftwareConfiguration.MastPous.OfType<IlLadderPou>()).Any(r => r.Id == id))
            {
                return true;
            }
            // Checked second, so a plain mast POU match returns without gathering the Grafcet
            // POUs.
            return GetAllRungEntities(projectDescriptor.SoftwareConfiguration.GetAllIlLadderPousFromGrafcetPous()).Any(r => r.Id == id);
        }

        private static bool DoesRungEntityBelongToFastPou(ProjectDescriptor projectDescriptor, Guid id)
        {
            // Fast here means the periodic POUs.
            return GetAllRungEntities(projectDescriptor.SoftwareConfiguration.PeriodicPous).Any(il => il.Id == id);
        }

        private static bool DoesRungEntityBelongToEventPou(ProjectDescriptor projectDescriptor, Guid id)
        {
            return GetAllRungEntities(projectDescriptor.SoftwareConfiguration.EventPous).Any(il => il.Id == id);
        }

        private static bool DoesRungEntityBelongToFreePou(ProjectDescriptor projectDescriptor, Guid id)
        {
            return GetAllRungEntities(projectDescriptor.SoftwareConfiguration.FreePous).Any(r => r.Id == id);
        }

        private static bool DoesRungEntityBelongToUserFunctionPou(ProjectDescriptor projectDescriptor, Guid id)
        {
            return GetAllRungEntities(projectDescriptor.SoftwareConfiguration.UserFunctionPous).Any(il => il.Id == id);
        }

        private static bool DoesRungEntityBelongToUserFunctionBlockPou(ProjectDescriptor projectDescriptor, Guid id)
        {
            return GetAllRungEntities(projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous).Any(il => il.Id == id);
        }
        
        public static UserFunctionPou GetUserFunctionPouById(ProjectDescriptor projectDescriptor, Guid udfPouId)
        {
            // Matches the POU's own id, not a rung or line id. Returns null when no POU has it.
            var userFunctionPou = projectDescriptor.SoftwareConfiguration.UserFunctionPous.FirstOrDefault(u => u.Id == udfPouId);
            return userFunctionPou;
        }

        private static UserFunctionPou GetUserFunctionPouByIl(ProjectDescriptor projectDescriptor, Guid ilLineId)
        {
            // Looks through the instruction lines of every rung in each user function POU. The id
            // is an IL line id, and the first POU containing it wins.
            var userFunctionPou = projectDescriptor.SoftwareConfiguration.UserFunctionPous
                    .FirstOrDefault(u => u.RungEntities.Any(r => r.InstructionLines.Any(il => il.Id == ilLineId)));
            return userFunctionPou;
        }

        private static UserFunctionPou GetUserFunctionPouByLadder(ProjectDescriptor projectDescriptor, Guid ladderEntityId)
        {
            // Same search as the IL variant, but over the ladder elements of each rung.
            var userFunctionPou = projectDescriptor.SoftwareConfiguration.UserFunctionPous
                                                               .FirstOrDefault(u => u.RungEntities.Any(r => r.LadderElements.Any(ladder => ladder.Id == ladderEntityId)));
            return userFunctionPou;
        }

        public static UserFunctionPou GetUserFunctionPouByIlOrLadder(ProjectDescriptor projectDescriptor, Guid ilLadderId)
        {
            // IL lines are searched before ladder elements, so an id found in both resolves
            // through IL. The result is null when neither matches.
            var userFunctionPou = GetUserFunctionPouByIl(projectDescriptor, ilLadderId);
            if (userFunctionPou != null)
            {
                return userFunctionPou;
            }
            return GetUserFunctionPouByLadder(projectDescriptor, ilLadderId);
        }

        public static UserFunctionBlockPou GetUserFunctionBlockPouById(ProjectDescriptor projectDescriptor, Guid udfPouId)
        {
            // Matches the function block POU's own id, and returns null when none has it.
            var userFunctionBlockPou = projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.FirstOrDefault(u => u.Id == udfPouId);
            return userFunctionBlockPou;
        }
    }
}
