/*
 * Decides whether PLC memory addresses (descriptors such as %MW5 or %MW0:X3) are referenced by the
 * current project's user logic, and updates their usage flag in the context's PLC object registry.
 * UpdateGrafcetStepUsage marks a Grafcet step address as used straight away. It clears that flag
 * only after IsDescriptorUsed finds no other reference. IsDescriptorUsed walks every POU
 * collection of the software configuration and hands each rung to UsageCount, which counts matches
 * in either ladder elements or IL instruction lines. GetEquivalentDescriptors separately maps a
 * word, double-word or float address to the addresses that share memory with it. The static caches
 * and their enable flag are shared by all calls, and the caches are consulted only while that flag
 * is true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// All state is static, so the caches live for the whole process and are keyed by rung object
    /// or instruction text rather than by project.
    /// </summary>
    public static class DescriptorUsageHelper
    {
        /// <summary>
        /// A cache for _binaryInstructions.
        /// </summary>
        private static Dictionary<string, BinaryInstruction> _binaryInstructions = new Dictionary<string, BinaryInstruction>();

        /// <summary>
        /// A cache for descriptors exist in a rung
        /// </summary>
        private static Dictionary<RungEntity, HashSet<string>> _rungDescriptors = new Dictionary<RungEntity, HashSet<string>>();

        /// <summary>
        /// A cache for comparison expressions in a rung
        /// </summary>
        private static Dictionary<RungEntity, HashSet<string>> _rungComparisonExpressions = new Dictionary<RungEntity, HashSet<string>>();

        /// <summary>
        /// A cache for operation expressions in a rung
        /// </summary>
        private static Dictionary<RungEntity, HashSet<string>> _rungOperationExpressions = new Dictionary<RungEntity, HashSet<string>>();

        /// <summary>
        ///  Descriptor caching configuration.
        /// </summary>
        private static bool _enableDescriptorCache = false;

        /// <summary>
        /// Updates the grafcet step usage.
        /// </summary>
        /// <param name="grafcetNodeStep">The grafcet node step.</param>
        /// <param name="gracfetStepAddress">The gracfet step address.</param>
        /// <param name="isUsed">if set to <c>true</c> [is used].</param>
        public static void UpdateGrafcetStepUsage(GrafcetNodeStep grafcetNodeStep, string gracfetStepAddress, bool isUsed)
        {
            // A null or empty address means there is nothing to register, so the call does
            // nothing.
            if (string.IsNullOrEmpty(gracfetStepAddress))
            {
                return;
            }

            // Marking an address as used needs no scan; the flag is set at once and the method
            // returns.
            if (isUsed)
            {
                SoMachineBasicContext.Instance.PlcObjects.UseDescriptor(gracfetStepAddress, LocalizationResources.UserLogicUsage, true);
                return;
            }

            // Clearing is guarded: the step passed in is excluded from the scan, so its own name
            // and rungs do not keep the address alive, while any other step, transition or IL/LD
            // rung that still refers to it leaves the flag set.
            if (!IsDescriptorUsed(gracfetStepAddress, grafcetNodeStep))
            {
                // Reached only when isUsed is false and no other reference was found.
                SoMachineBasicContext.Instance.PlcObjects.UseDescriptor(gracfetStepAddress, LocalizationResources.UserLogicUsage, false);
            }
        }

        /// <summary>
        /// Return a collection of descriptors that use the same addresses.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <returns>Collection of descriptors.</returns>
        public static IEnumerable<string> GetEquivalentDescriptors(string descriptor)
        {
            //If it contains :X it is %MW2:X5. It should be %MW2
            if (descriptor.Contains(":X"))
            {
                // Everything from the first ":X" on is dropped, so a bit address maps like its
                // word; a null descriptor throws on the Contains call above.
                descriptor = descriptor.Split(new string[] { ":X" }, StringSplitOptions.None)[0];
            }

            // The result never includes the input address itself, and stays empty for an unknown
            // prefix or an index that is not an integer, such as "%MW" or "%MWx".
            IList<string> equivalentDescriptors = new List<string>();
            // The %M prefixes are tested first; %K addresses fall through to the constant-memory
            // branches below, which apply the same index pattern.
            if (descriptor.StartsWith("%MW", StringComparison.InvariantCulture))
            {
                int descriptorIndex;
                // Replace strips the prefix so only the index text reaches int.TryParse.
                if (int.TryParse(descriptor.Replace("%MW", string.Empty), out descriptorIndex))
                {
                    //Usage of %MW uses the whitin addresses
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MD{0}", descriptorIndex));
                    // Example: %MW5 gives %MD5 and %MF5 here, plus %MD4 and %MF4 below, because a
                    // double-word starting at 4 also spans word 5.
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MF{0}", descriptorIndex));
                    // Index 0 has no lower neighbour, so the n-1 pair is skipped; %MW0 yields only
                    // %MD0 and %MF0.
                    if (descriptorIndex > 0)
                    {
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MD{0}", descriptorIndex - 1));
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MF{0}", descriptorIndex - 1));
                    }
                }
            }
            else if (descriptor.StartsWith("%MD", StringComparison.InvariantCulture))
            {
                int descriptorIndex;
                if (int.TryParse(descriptor.Replace("%MD", string.Empty), out descriptorIndex))
                {
                    // Usage of MD60000 uses between 59999 and 60000
                    // It also uses the whitin addresses
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MF{0}", descriptorIndex));
                    // Example: %MD10 yields %MF10, %MW10, %MW11, %MD11, %MF11 and then %MD9 and
                    // %MF9, which makes seven entries for any index above 0.
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MW{0}", descriptorIndex));
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MW{0}", descriptorIndex + 1));
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MD{0}", descriptorIndex + 1));
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MF{0}", descriptorIndex + 1));
                    // For %MD0 the list stops at the five entries for indexes 0 and 1.
                    if (descriptorIndex > 0)
                    {
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MD{0}", descriptorIndex - 1));
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MF{0}", descriptorIndex - 1));
                    }
                }
            }
            else if (descriptor.StartsWith("%MF", StringComparison.InvariantCulture))
            {
                int descriptorIndex;
                if (int.TryParse(descriptor.Replace("%MF", string.Empty), out descriptorIndex))
                {
                    ////Usage of %MF uses the whitin addresses
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MD{0}", descriptorIndex));
                    // %MF is handled exactly like %MD: it adds both words it spans, plus the
                    // overlapping double and float addresses at n-1 and n+1.
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MW{0}", descriptorIndex));
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MW{0}", descriptorIndex + 1));
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MD{0}", descriptorIndex + 1));
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MF{0}", descriptorIndex + 1));
                    if (descriptorIndex > 0)
                    {
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MD{0}", descriptorIndex - 1));
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%MF{0}", descriptorIndex - 1));
                    }
                }
            }
            else if (descriptor.StartsWith("%KW", StringComparison.InvariantCulture))
            {
                int descriptorIndex;
                if (int.TryParse(descriptor.Replace("%KW", string.Empty), out descriptorIndex))
                {
                    //Usage of %KW uses the whitin addresses
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KD{0}", descriptorIndex));
                    // Same pattern as %MW, applied to constant memory: %KW3 yields %KD3, %KF3,
                    // %KD2 and %KF2.
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KF{0}", descriptorIndex));
                    if (descriptorIndex > 0)
                    {
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KD{0}", descriptorIndex - 1));
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KF{0}", descriptorIndex - 1));
                    }
                }
            }
            else if (descriptor.StartsWith("%KD", StringComparison.InvariantCulture))
            {
                int descriptorIndex;
                if (int.TryParse(descriptor.Replace("%KD", string.Empty), out descriptorIndex))
                {
                    // Mirrors the %MD branch for constant double-words: %KD0 yields only %KF0,
                    // %KW0, %KW1, %KD1 and %KF1.
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KF{0}", descriptorIndex));
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KW{0}", descriptorIndex));
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KW{0}", descriptorIndex + 1));
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KD{0}", descriptorIndex + 1));
                    equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KF{0}", descriptorIndex + 1));
                    if (descriptorIndex > 0)
                    {
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KD{0}", descriptorIndex - 1));
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KF{0}", descriptorIndex - 1));
                    }
                }
            }
            else
            {
                int descriptorIndex;
                // Only %KF is handled in this last branch; any other prefix leaves the list empty.
                if (descriptor.StartsWith("%KF", StringComparison.InvariantCulture))
                {
                    if (int.TryParse(descriptor.Replace("%KF", string.Empty), out descriptorIndex))
                    {
                        // Usage of KF50000 uses between 49999 and 50000
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KD{0}", descriptorIndex));
                        // Example: %KF8 yields %KD8, %KW8, %KW9, %KD9 and %KF9, and, since 8 > 0,
                        // also %KD7 and %KF7.
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KW{0}", descriptorIndex));
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KW{0}", descriptorIndex + 1));
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KD{0}", descriptorIndex + 1));
                        equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KF{0}", descriptorIndex + 1));
                        if (descriptorIndex > 0)
                        {
                            equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KD{0}", descriptorIndex - 1));
                            equivalentDescriptors.Add(string.Format(CultureInfo.InvariantCulture, "%KF{0}", descriptorIndex - 1));
                        }
                    }
                }
            }

            // A new list is built on each call, so callers can enumerate it more than once.
            return equivalentDescriptors;
        }

        /// <summary>
        /// Determines whether the descriptor is used in user logic.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="selectedGrafcetNodeStep">The selected grafcet node step.</param>
        /// <returns>Boolean result.</returns>
        private static bool IsDescriptorUsed(string descriptor, GrafcetNodeStep selectedGrafcetNodeStep = null)
        {
            // Concat is lazy, so POUs from the six collections of the current project are read
            // only as the loop reaches them, and the loop can stop at the first hit.
            var allPous = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MastPous
                .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.PeriodicPous)
                .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.EventPous)
                .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.FreePous)
                .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionPous)
                .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous);

            bool itemFound = false;

            // POUs in a language other than Grafcet, IL or LD are skipped and never count as a
            // use.
            foreach (var pouItem in allPous)
            {
                // Grafcet special treatment
                if (pouItem.LanguageType == LanguageType.GRAFCET)
                {
                    var grafcetPou = (GrafcetPou)pouItem;
                    // Steps are filtered by Id; with a null selectedGrafcetNodeStep, every step
                    // takes part.
                    var currentGrafcetSteps = grafcetPou.Elements.OfType<GrafcetNodeStep>()
                                                .Where(step => selectedGrafcetNodeStep == null || selectedGrafcetNodeStep.Id != step.Id)
                                                .ToList();

                    var grafcetSteps = currentGrafcetSteps;
                    // A step's own address is the step name constant followed by its step number,
                    // compared without regard to case, so a step refers to its own address even
                    // without any rung mentioning it.
                    if (grafcetSteps.Any(step => descriptor.Equals(PlcObjectNameConstants.GrafcetStepNameConstant + step.StepIlLadderPou.StepNumber, StringComparison.OrdinalIgnoreCase)))
                    {
                        itemFound = true;
                        break;
                    }

                    // Only rungs of the remaining steps are gathered, but the rungs of every
                    // transition are added, since transitions are not filtered by the selected
                    // step.
                    var rungList = new List<RungEntity>();
                    foreach (var step in currentGrafcetSteps)
                    {
                        rungList.AddRange(step.StepIlLadderPou.RungEntities);
                    }

                    foreach (var transition in grafcetPou.Elements.OfType<GrafcetTransition>())
                    {
                        rungList.AddRange(transition.TransitionPou.RungEntities);
                    }

                    // A limit of 0 lets UsageCount stop at the first match, since only a positive
                    // count matters here.
                    if (rungList.Any(rung => UsageCount(descriptor, rung, 0) > 0))
                    {
                        itemFound = true;
                        break;
                    }
                }
                else if (pouItem.LanguageType == LanguageType.IL || pouItem.LanguageType == LanguageType.LD)
                {
                    // The cast requires every IL or LD POU to be an IlLadderPou.
                    if (((IlLadderPou)pouItem).RungEntities.Any(rung => UsageCount(descriptor, rung, 0) > 0))
                    {
                        itemFound = true;
                        break;
                    }
                }
            }

            // Returns false when no POU refers to the descriptor, including when the project has
            // no POUs at all.
            return itemFound;
        }

        /// <summary>
        /// Counts the usages in the rung.
        /// </summary>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="rung">The rung.</param>
        /// <param name="limit">The results limit.</param>
        /// <returns>Usage count in the rung.</returns>
        private static int UsageCount(string descriptor, RungEntity rung, int limit)
        {
            // limit bounds the work, not the result: each loop stops once the count exceeds it, so
            // a result above limit may be lower than the true total, while a result at or below it
            // is exact.
            var usageCount = 0;
            // Ladder rungs are matched against their graphical elements; other rungs are matched
            // against the IL text in InstructionLines.
            if (rung.IsLadderSelected)
            {
                // The cached path indexes the comparison and operation caches without a
                // ContainsKey check, so a rung present in _rungDescriptors must also be in both
                // other caches, or a KeyNotFoundException follows.
                if (_enableDescriptorCache && _rungDescriptors.ContainsKey(rung))
                {

                    // Descriptors
                    if (_rungDescriptors[rung].Contains(descriptor))
                    {
                        // The caches are HashSets, so each of the three adds at most 1, and each
                        // match is exact and case-sensitive.
                        usageCount += _rungDescriptors[rung].Count(e => e == descriptor);
                    }

                    // Comparison expressions
                    if (usageCount <= limit)
                    {
                        // Skipped once the count already exceeds limit, and likewise for the
                        // operation cache below.
                        if (_rungComparisonExpressions[rung].Contains(descriptor))
                        {
                            usageCount += _rungComparisonExpressions[rung].Count(e => e == descriptor);
                        }
                    }

                    // Operation expressions
                    if (usageCount <= limit)
                    {
                        if (_rungOperationExpressions[rung].Contains(descriptor))
                        {
                            usageCount += _rungOperationExpressions[rung].Count(e => e == descriptor);
                        }
                    }
                }
                else
                {
                    // LD
                    foreach (LadderEntity element in rung.LadderElements)
                    {
                        // An element with a descriptor is judged only by that descriptor; its
                        // comparison or operation expression is examined only when the descriptor
                        // is null or empty.
                        if (!string.IsNullOrEmpty(element.Descriptor))
                        {
                            // For a bit-extracted element such as %MW0:X3, only %MW0 is compared,
                            // ordinally and case-sensitively, with the descriptor exactly as
                            // passed in, since the argument is not stripped on this path.
                            if (OperandTypeHelpers.IsBitExtraction(element.Descriptor))
                            {
                                // Strip the bit extraction
                                var descriptorWithoutBitExtraction = element.Descriptor.Split(new[] { ":X" }, StringSplitOptions.None).First();

                                if (descriptor.Equals(descriptorWithoutBitExtraction))
                                {
                                    usageCount++;
                                }
                            }
                            else if (element.ElementType == ProgramElementTypes.FOR)
                            {
                                // A FOR element without a ForExpression adds nothing.
                                if (!string.IsNullOrEmpty(element.ForExpression))
                                {
                                    // The element is rebuilt as the text "FOR" + descriptor + " (
                                    // " + expression + " )" so the loop parser can split it into
                                    // indexer, init, compExp1, step and compExp2.
                                    LoopCondHelper.ExtractParametersFromForExpression(string.Concat("FOR", element.Descriptor, " ( ", element.ForExpression, " )"), out string indexer, out string init, out string compExp1, out string step, out string compExp2);

                                    // indexer, init, step and compExp2 are compared
                                    // case-insensitively, while compExp1 is not compared; one FOR
                                    // element adds at most 1, however many of its parts match.
                                    if ((!string.IsNullOrEmpty(indexer) && indexer.Equals(descriptor, StringComparison.InvariantCultureIgnoreCase))
                                        || (!string.IsNullOrEmpty(init) && init.Equals(descriptor, StringComparison.InvariantCultureIgnoreCase))
                                        || (!string.IsNullOrEmpty(step) && step.Equals(descriptor, StringComparison.InvariantCultureIgnoreCase))
                                        || (!string.IsNullOrEmpty(compExp2) && compExp2.Equals(descriptor, StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        usageCount++;
                                    }
                                }
                            }
                            else if (element.Descriptor.Equals(descriptor))
                            {
                                // Plain elements count only on an exact, case-sensitive match of
                                // their descriptor.
                                usageCount++;
                            }
                        }
                        else if (!string.IsNullOrEmpty(element.ComparisonExpression) && element.ComparisonExpression.Contains(descriptor))
                        {
                            // Contains is only a quick filter; splitting on spaces then counts
                            // whole tokens, so "%MW1" passes the filter for "%MW10 > 5" but adds
                            // nothing.
                            var expressions = element.ComparisonExpression.Split(' ');

                            foreach (var expression in expressions)
                            {
                                if (expression.Equals(descriptor))
                                {
                                    usageCount++;
                                }
                            }
                        }
                        else if (!string.IsNullOrEmpty(element.OperationExpression))
                        {
                            // Reached when there is no comparison expression or it lacks the
                            // descriptor; each space-separated token starting with "%" is a
                            // candidate operand.
                            var operations = element.OperationExpression.Split(' ');
                            
                            foreach (var operation in operations)
                            {
                                if (operation.StartsWith("%"))
                                {
                                    var operandType = OperandTypeHelpers.ItsOperandType(operation);
                                    if (OperandTypeHelpers.IsRange(operandType))
                                    {
                                        // A range token must have the form base:count with an
                                        // integer count; otherwise the index or int.Parse throws.
                                        var operandRange = operation.Split(new char[] { ':' });
                                        OperandVariable variable = new OperandVariable(operandRange[0], int.Parse(operandRange[1]), operandType);
                                        // Each address the range expands to is compared exactly,
                                        // so a descriptor inside the range counts even though it
                                        // is never written out.
                                        foreach (string e in variable.GetVariablesInRange())
                                        {
                                            if (e.Equals(descriptor))
                                            {
                                                usageCount++;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A non-range operand counts only on an exact,
                                        // case-sensitive match.
                                        if (operation.Equals(descriptor))
                                        {
                                            usageCount++;
                                        }
                                    }
                                }
                            }
                        }

                        // Checked after each whole element, so one element can push the count
                        // several past limit before the loop stops.
                        if (usageCount > limit)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // If the descriptor has bit extraction sign, only consider about the main part, i.e: %MW0 for %MW0:X10
                if (OperandTypeHelpers.IsBitExtraction(descriptor))
                {
                    // "%MW0:X10" splits into "%MW0" and "X10", and only "%MW0" is kept; the token
                    // split below also separates a ":X10" suffix from its word, so both sides
                    // compare base addresses.
                    var descriptorParts = descriptor.Split(new string[] { ":" }, StringSplitOptions.None);

                    if (descriptorParts.Length > 0)
                    {
                        // Replace current descriptor with its main digest, i.e: %MW0 instead of %MW0:X10
                        descriptor = descriptorParts[0];
                    }
                }

                // Each line contributes two counts that are added, not merged: range operands of a
                // bracketed binary instruction, and literal tokens of the whole line.
                foreach (var instructionLine in rung.InstructionLines)
                {
                    var symbol = instructionLine.InstructionLine;
                    if (!string.IsNullOrEmpty(symbol))
                    {
                        // Only a line that contains "[" and ends with "]" is parsed as a binary
                        // instruction.
                        if (symbol.Contains("[") && symbol.EndsWith("]"))
                        {
                            var brackeIndex = symbol.IndexOf("[", StringComparison.OrdinalIgnoreCase);
                            // The content runs from just after the first "[" to just before the
                            // final "]": for "A[xy]", brackeIndex is 1 and the length is 5 - 2 - 1
                            // = 2, giving "xy".
                            var binaryContent = symbol.Substring(brackeIndex + 1, symbol.Length - 2 - brackeIndex);

                            BinaryInstruction binaryInstruction;
                            // With caching on, identical line text is parsed once and the same
                            // BinaryInstruction object is reused for every later rung.
                            if (_enableDescriptorCache)
                            {
                                if (!_binaryInstructions.ContainsKey(symbol))
                                {
                                    // "!" characters are removed before parsing, but the cache key
                                    // is the full line text with them kept.
                                    _binaryInstructions.Add(symbol, new BinaryInstruction(binaryContent.Replace("!", string.Empty)));
                                }

                                binaryInstruction = _binaryInstructions[symbol];
                            }
                            else
                            {
                                // With caching off, every line is parsed afresh on each call.
                                binaryInstruction = new BinaryInstruction(binaryContent.Replace("!", string.Empty));
                            }

                            // A single operand counts only when it is an expression holding
                            // exactly one operand that is a range variable; a lone non-range
                            // variable is left to the token count below.
                            if (binaryInstruction.SingleOperand != null && binaryInstruction.SingleOperand.IsExpression && binaryInstruction.SingleOperand.Expression != null && binaryInstruction.SingleOperand.Expression.SingleOperand.Count == 1 && binaryInstruction.SingleOperand.Expression.SingleOperand.First().IsVariable)
                            {
                                var composedOperand = binaryInstruction.SingleOperand.Expression.SingleOperand.First();
                                if (composedOperand.Variable.IsRange)
                                {
                                    // Range members are trimmed and compared case-insensitively
                                    // through ToUpperInvariant, unlike the ordinal matches on the
                                    // ladder path.
                                    usageCount += composedOperand.Variable.GetVariablesInRange().Count(v => !string.IsNullOrEmpty(v) && v.Trim().ToUpperInvariant().Equals(descriptor.ToUpperInvariant()));
                                }
                            }

                            // The left operand contributes only when it is a range variable.
                            if (binaryInstruction.LeftOperand != null && binaryInstruction.LeftOperand.IsVariable && binaryInstruction.LeftOperand.Variable.IsRange)
                            {
                                usageCount += binaryInstruction.LeftOperand.Variable.GetVariablesInRange().Count(v => !string.IsNullOrEmpty(v) && v.Trim().ToUpperInvariant().Equals(descriptor.ToUpperInvariant()));
                            }

                            if (binaryInstruction.RightOperand != null)
                            {
                                if (binaryInstruction.RightOperand.IsVariable)
                                {
                                    if (binaryInstruction.RightOperand.Variable.IsRange)
                                    {
                                        usageCount += binaryInstruction.RightOperand.Variable.GetVariablesInRange().Count(v => !string.IsNullOrEmpty(v) && v.Trim().ToUpperInvariant().Equals(descriptor.ToUpperInvariant()));
                                    }
                                }
                                else if (binaryInstruction.RightOperand.IsExpression)
                                {
                                    var expression = binaryInstruction.RightOperand.Expression;
                                    // A binary right-hand expression is checked on both sides;
                                    // otherwise each of its single operands is checked in turn,
                                    // and only range variables add to the count.
                                    if (expression.IsBinary)
                                    {
                                        if (expression.LeftOperand != null && expression.LeftOperand.IsVariable && expression.LeftOperand.Variable.IsRange)
                                        {
                                            usageCount += expression.LeftOperand.Variable.GetVariablesInRange().Count(v => !string.IsNullOrEmpty(v) && v.Trim().ToUpperInvariant().Equals(descriptor.ToUpperInvariant()));
                                        }

                                        if (expression.RightOperand != null && expression.RightOperand.IsVariable && expression.RightOperand.Variable.IsRange)
                                        {
                                            usageCount += expression.RightOperand.Variable.GetVariablesInRange().Count(v => !string.IsNullOrEmpty(v) && v.Trim().ToUpperInvariant().Equals(descriptor.ToUpperInvariant()));
                                        }
                                    }
                                    else
                                    {
                                        foreach (ComposedOperand composedOperand in expression.SingleOperand)
                                        {
                                            if (composedOperand.IsVariable && composedOperand.Variable.IsRange)
                                            {
                                                usageCount += composedOperand.Variable.GetVariablesInRange().Count(v => !string.IsNullOrEmpty(v) && v.Trim().ToUpperInvariant().Equals(descriptor.ToUpperInvariant()));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // A space is inserted before every "%" so operands written without a
                        // separator, as in "[%MW10:=%MW2]", come apart as "%MW10" and "%MW2" once
                        // the brackets, ":" and "=" are split off.
                        var editedSymbol = symbol.Replace("%", " %");
                        // Because ":" is a delimiter, a bit or range suffix becomes its own token,
                        // which is why the descriptor was reduced to its base above.
                        var parts = editedSymbol.Split(new string[] { " ", "[", "]", "(", ")", ",", ":", "=", "<", ">" }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        // Every token equal to the descriptor, ignoring case, adds 1, so a line
                        // naming %MW2 twice adds 2, on top of any range count from the binary
                        // instruction.
                        usageCount += parts.Count(p => !string.IsNullOrEmpty(p) && p.Trim().ToUpperInvariant().Equals(descriptor.ToUpperInvariant()));
                        // Checked after each whole line, so a single line can push the count past
                        // limit by more than one.
                        if (usageCount > limit)
                        {
                            break;
                        }
                    }
                }
            }

            // Zero when nothing matched, including a rung with no elements or no instruction
            // lines.
            return usageCount;

        }
    }
}
