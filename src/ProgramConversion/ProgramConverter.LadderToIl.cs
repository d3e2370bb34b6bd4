/*
 * Converts one rung of ladder elements into an IL conversion result, or into a result that carries
 * ladder errors. The rung is first rearranged by MakeLadderIECCompliant, and graphs of the ladder
 * before and after are compared. The rearranged elements then go to one of three converters: the
 * single function block converter, the multi function block converter (which also resolves shared
 * instructions through the rung's parser engine handler), or the simple ladder converter. The
 * output is then post-processed, checked for coil and parenthesis consistency, and validated as
 * IL. When graphs are in use, it is also converted back to ladder and compared with the original
 * graph. The static state (_ladderTempAddress, _tempCoilEquivalent and the Clones map) is shared
 * across calls, and every return from the error remapping onward calls RemoveAndClearClones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Graph;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    /// <summary>
    /// ProgramConverter class.
    /// 
    /// This class allows to convert a Ladder program into Il program and vice-versa.
    /// </summary>
    public static partial class ProgramConverter
    {
        #region public static method
        /// <summary>
        /// This method converst the Ladder into IL.
        /// </summary>
        /// <param name="items">The ladder entities</param>
        /// <param name="pouColumnCount">The column count of the Pou</param>
        /// <param name="rungController">The controller of the rung</param>
        /// <param name="validateIl">True if the il has to be validated</param>
        /// <param name="useGraph">True if the graph is to be used</param>
        /// <returns>The result of the conversion</returns>
        public static ILConversionResult ConvertLadderToIL(
            IEnumerable<LadderElementViewModel> items,
            int pouColumnCount,
            RungController rungController = null,
            bool validateIl = true,
            bool useGraph = true)
        {
            // Nothing to convert when every item is an unconnected connector. An empty sequence
            // also makes Any false and takes this exit, returning an empty result.
            if (items.Any(i => i.Connections != Connections.None || !i.IsConnector) == false)
            {
                return new ILConversionResult();
            }
            // These static collections are shared by the partial class, so they are emptied before
            // each conversion to keep entries from an earlier rung out of this one.
            _ladderTempAddress.Clear();
            _tempCoilEquivalent.Clear();

            if (rungController != null)
            {
                // The controller's skip list is refilled near the end from
                // result.IndexNotToBeValidated, so it is emptied here first. The rung's
                // multi-block handler, when the parser engine has one, also drops its previous
                // evaluation.
                rungController.ClearInstructionIndexesNotToBeValidated();
                IMultiFunctionBlocksInSameRung listOfUndResult = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().GetMultiFunctionBlocksInSameRung(rungController.Entity.Id);
                if (listOfUndResult != null)
                    listOfUndResult.InvalidatePreviousEvaluation();
            }

            LadderGraphBuilder ladderGraphBuilder;
            ProgramGraph graph = null;
            ProgramGraph expectedGraph = null;
            ILConversionResult result = null;
            // Set once a function block path has produced the result, so the simple converter
            // below runs only when neither block path did.
            bool isConverted = false;

            // Empty cells are dropped before the graphs are built and before the IEC
            // rearrangement.
            List<LadderElementViewModel> validData = items.Where(i => !i.IsEmpty).ToList();
            if (useGraph)
            {
                //Build Initial Graph
                ladderGraphBuilder = new LadderGraphBuilder(validData.Select(vm => vm.Entity));
                // Graph of the ladder as drawn. It is the reference for both equivalence checks,
                // the one after the IEC rearrangement and the one after the IL-to-ladder round
                // trip. It stays null when useGraph is false, and the code that reads it only runs
                // when useGraph is true.
                graph = ladderGraphBuilder.BuildGraph();
            }
            // The returned elements can include clones. The Clones map links each clone to the
            // caller's element, and the error remapping and the reversibility check below rely on
            // this.
            IEnumerable<LadderElementViewModel> newLadderElements = MakeLadderIECCompliant(validData);
            if (useGraph)
            {
                //Build Expected Graph
                ladderGraphBuilder = new LadderGraphBuilder(newLadderElements.Select(vm => vm.Entity));
                try
                {
                    // If building the graph throws, the exception is only logged, expectedGraph
                    // stays null, and conversion goes on without the equivalence check.
                    expectedGraph = ladderGraphBuilder.BuildGraph();

                    //Detect invalid IEC compliant system
                    if (graph.IsEquivalentTo(expectedGraph, true, true) == false)
                    {
                        _logger.LogError(NonLocalized.ProgramConverterInvalidMakeIECCompliant);
                        result = new ILConversionResult();
                        result.AddLadderError(LocalizationResources.LadderToIlConversionError_TooComplexLadder, null,true);
                        return result;
                    }
                }
                catch (Exception)
                {
                    _logger.LogError(LocalizationResources.LadderToIlConversionError_TooComplexLadder);
                }
            }
            // Falls back to the POU width when no elements remain. Otherwise it takes the
            // rightmost extent, so an element at Column 3 with Width 2 gives 5 when it is the
            // rightmost one.
            int colCount = pouColumnCount;
            if (newLadderElements.Any())
            {
                colCount = newLadderElements.Max(i => i.Column + i.Width);
            }
            // The multi-block paths need a rung controller registered with the parser engine (a static
            // controller registers nothing, so its rung has no multi-block handler).
            bool hasMultiFbHandler = rungController != null && ServiceLocator.Current.GetInstance<IInstructionParserEngine>().GetMultiFunctionBlocksInSameRung(rungController.Entity.Id) != null;
            // Exactly one function block. The single-block converter is used unless the management
            // level always requires multi-block conversion and the rung has its multi-block handler.
            if (newLadderElements.Count(i => i.IsFunctionBlock) == 1)
            {
                if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsAlwaysMultiFbConversion(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel) ||
                     !hasMultiFbHandler)
                {
                    // Conversion with a single function block. If it fails specifically with the
                    // FbInputParallal message, it is retried below with the multi-block converter,
                    // even when rungController is null.
                    result = ConvertFunctionBlockToIL(newLadderElements, colCount, useGraph);
                    if (!result.Success && result.Errors.Any(e => e.Message == FbInputParallal))
                    {
                        SeveralFunctionBlocksILConversionResult resultMultiFb = ConvertFunctionsBlockToIL(rungController, newLadderElements, colCount, useGraph);

                        if (rungController != null)
                        {
                            IMultiFunctionBlocksInSameRung multiFbInRung = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().
                                    GetMultiFunctionBlocksInSameRung(rungController.Entity.Id);
                            if (multiFbInRung != null)
                            {
                                // Called after the multi-block conversion, whether it succeeded or
                                // not, whenever the rung has a handler.
                                multiFbInRung.PushTempAddressUsed();
                            }
                        }

                        if (resultMultiFb.Success)
                        {
                            // A failed check discards the multi-block result and reports function
                            // blocks nested in the rung.
                            if (!resultMultiFb.CheckCorrectLoadOneInstructions())
                            {
                                result = new ILConversionResult();
                                result.AddLadderError(LocalizationResources.SeveralFbNestedInRungMessage);
                                return result;
                            }

                            // Shared instructions are resolved iteratively. Each pass recomputes
                            // and associates them. If some remain, a free descriptor from the
                            // handler is used to adapt the decompositions, and then they are
                            // searched again. The loop ends when none remain, the result fails,
                            // there is no controller or handler, or no descriptor is free.
                            resultMultiFb.FindSharedInstruction();

                            bool hasSharedInstruction = resultMultiFb.HasSharedInstructions();

                            while (hasSharedInstruction)
                            {
                                resultMultiFb.ResetSharedInstructions();
                                resultMultiFb.FindSharedInstruction();
                                resultMultiFb.AssociateSharedInstructions();
                                if (resultMultiFb.Success && resultMultiFb.HasSharedInstructions() && rungController != null)
                                {
                                    IMultiFunctionBlocksInSameRung multiFbInRung = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().
                                    GetMultiFunctionBlocksInSameRung(rungController.Entity.Id);
                                    if (multiFbInRung != null)
                                    {
                                        string descriptor = multiFbInRung.GetFreeDescriptor();
                                        // An empty descriptor means none is free. The memory error
                                        // is recorded on the multi-block result and the loop
                                        // stops.
                                        if (string.IsNullOrEmpty(descriptor))
                                        {
                                            resultMultiFb.AddLadderError(CommonLocalizationResources.MultiOperandNotEnoughMemoryWordFL6);
                                            break;
                                        }

                                        // The adaptation uses the new descriptor, so the
                                        // shared-instruction state is reset and searched again to
                                        // decide whether another pass is needed.
                                        resultMultiFb.AdaptDecompositions(rungController, descriptor);
                                        resultMultiFb.ResetSharedInstructions();
                                        resultMultiFb.FindSharedInstruction();
                                        hasSharedInstruction = resultMultiFb.HasSharedInstructions();
                                    }
                                    else
                                    {
                                        // A static controller's rung has no handler to give a descriptor.
                                        break;
                                    }
                                }
                                else
                                {
                                    // Stops when the result has failed, nothing is shared any
                                    // more, or there is no controller.
                                    break;
                                }
                            }
                        }
                        // The multi-block result replaces the single-block one even when it
                        // failed, so its errors reach the checks below.
                        result = resultMultiFb;
                    }
                    // Set whenever the single-block branch ran, so a rung with one function block
                    // never reaches the generic multi-block path below. It goes there only when
                    // the level always requires multi-block conversion and a handler exists.
                    isConverted = true;
                }
            }
            if (!isConverted && hasMultiFbHandler)
            {
                // This path needs a rung controller with its multi-block handler. It is taken for more than one function block,
                // or for any rung when the management level always uses multi-block conversion.
                if ((newLadderElements.Count(i => i.IsFunctionBlock) > 1) || JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsAlwaysMultiFbConversion(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
                {
                    // Even a single function block needs serial multi-block support from the
                    // project's management level.
                    if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsMultiFbInSerial(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
                    {
                        result = new ILConversionResult();
                        result.AddLadderError(LocalizationResources.MultipleFbBadFunctionalLevel);
                        return result;
                    }
                    // Rungs over the per-rung function block limit are rejected, and the limit is
                    // included in the message.
                    if (newLadderElements.Count(i => i.IsFunctionBlock) > PlcObjectLimitationConstants.FunctionBlocksRungLimitation)
                    {
                        result = new ILConversionResult();
                        result.AddLadderError(string.Format(LocalizationResources.TooManyFunctionBlocks, PlcObjectLimitationConstants.FunctionBlocksRungLimitation));
                        return result;
                    }
                    // Every grid cell covered by every element is listed. A repeated cell means
                    // two elements overlap. For example, an element at Column 2, Width 2, Row 0
                    // adds (2,0) and (3,0), and another element at Column 3, Row 0 adds (3,0)
                    // again, so the count is 3 against 2 distinct cells.
                    List<Point> point = new List<Point>();
                    foreach (LadderElementViewModel el in newLadderElements)
                    {
                        for (int i = el.Column;i < el.Column + el.Width;i++)
                        {
                            for (int j = el.Row;j < el.Row + el.Height;j++)
                            {
                                point.Add(new Point { X = i, Y = j });
                            }
                        }
                    }
                    if (point.Count != point.Distinct().Count())
                    {
                        result = new ILConversionResult();
                        result.AddLadderError(LocalizationResources.LadderToIlConversionError_TooComplexLadder);
                        return result;
                    }
                    // rungController is non-null here because hasMultiFbHandler requires it.
                    SeveralFunctionBlocksILConversionResult resultMultiFb = ConvertFunctionsBlockToIL(rungController, newLadderElements, colCount, useGraph);

                    if (rungController != null)
                    {
                        IMultiFunctionBlocksInSameRung multiFbInRung = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().
                                    GetMultiFunctionBlocksInSameRung(rungController.Entity.Id);
                        if (multiFbInRung != null)
                        {
                            multiFbInRung.PushTempAddressUsed();
                        }
                    }

                    if (resultMultiFb.Success)
                    {
                        if (!resultMultiFb.CheckCorrectLoadOneInstructions())
                        {
                            result = new ILConversionResult();
                            result.AddLadderError(LocalizationResources.SeveralFbNestedInRungMessage);
                            return result;
                        }

                        resultMultiFb.FindSharedInstruction();

                        bool hasSharedInstruction = resultMultiFb.HasSharedInstructions();

                        // Same shared-instruction resolution as in the fallback above. There is no
                        // rungController null test in the condition, because hasMultiFbHandler
                        // already guarantees a controller.
                        while (hasSharedInstruction)
                        {
                            resultMultiFb.ResetSharedInstructions();
                            resultMultiFb.FindSharedInstruction();
                            resultMultiFb.AssociateSharedInstructions();
                            if(resultMultiFb.Success && resultMultiFb.HasSharedInstructions())
                            {
                                IMultiFunctionBlocksInSameRung multiFbInRung = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().
                                GetMultiFunctionBlocksInSameRung(rungController.Entity.Id);
                                if (multiFbInRung != null)
                                {
                                    string descriptor = multiFbInRung.GetFreeDescriptor();
                                    if (string.IsNullOrEmpty(descriptor))
                                    {
                                        resultMultiFb.AddLadderError(CommonLocalizationResources.MultiOperandNotEnoughMemoryWordFL6);
                                        break;
                                    }

                                    resultMultiFb.AdaptDecompositions(rungController, descriptor);
                                    resultMultiFb.ResetSharedInstructions();
                                    resultMultiFb.FindSharedInstruction();
                                    hasSharedInstruction = resultMultiFb.HasSharedInstructions();
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    // Stored even when it failed, so its errors flow through the common error
                    // handling below.
                    result = resultMultiFb;
                    isConverted = true;
                }
            }
            if (!isConverted)
            {
                // Reached for rungs without a function block, unless the level always uses
                // multi-block conversion and a handler exists. Also reached for rungs with several
                // function blocks but no multi-block handler.
                result = ConvertSimpleLadderToIL(newLadderElements, colCount, useGraph);
            }

            if (rungController != null)
            {
                // These indexes are skipped by the per-instruction reversibility check further
                // down.
                foreach (int index in result.IndexNotToBeValidated)
                {
                    rungController.AddInstructionIndexNotToBeValidated(index);
                }
            }
            //Remap to original ladder element
            foreach (DebugMessageViewModelBase e in result.Errors)
            {
                // Converter errors can point at clones made by the IEC rearrangement. They are
                // switched to the caller's element so messages refer to what the caller passed in.
                LadderElementViewModel element = e.LadderElement;
                if (element != null && Clones.ContainsKey(element))
                {
                    e.LadderElement = Clones[element];
                }
            }
            // On failure, post-processing and validation are skipped and only the clones are
            // released.
            if (!result.Success)
            {
                RemoveAndClearClones();
                return result;
            }
            result.RemoveUselessParenthesis();
            result.TranslateInputOutput();
            result.TranslateOperandEveryWhere(Clones.Keys);
            // The handler's temporary memory addresses are excluded both from the expected coil
            // count and from the instructions that are counted against it.
            IEnumerable<string> tempAddresses = ServiceLocator.Current.GetInstance<IInstructionParserEngine>().GetMultiFbTempMemoryAddresses;

            // Counts the original (not rearranged) non-connector items that carry something to
            // emit. An item counts when it has a descriptor that is not a temp address, an
            // operation or comparison expression, or is grafcet. An item with an empty descriptor
            // and no expressions is not counted.
            int tmpCoilCount = items.Count(
                i => !i.IsConnector && !((string.IsNullOrEmpty(i.Entity.Descriptor) || tempAddresses.Contains(i.Entity.Descriptor))
                     && string.IsNullOrEmpty(i.Entity.OperationExpression) && string.IsNullOrEmpty(i.Entity.ComparisonExpression) && !i.IsGrafcet));

            // Keeps the first internal significant instruction for each ladder entity.
            // Instructions without an entity id form a single group.
            List<LadderInstruction> tmpCoils = (from i in result.InternalSignificantInstructions
                                                group i by i.LadderEntityId
                                                    into g
                                                    select g.First()).ToList();
            // Keeps a non-empty instruction if it holds a "%" operand with no temp address, or
            // contains "#", "PID" or "SR", or starts with BLK_UDFB, or matches the rising, falling
            // or loop regexes, or ends with "]". This yields one address per counted element.
            List<string> tmpCoilsAddress = tmpCoils.Select(i => i.Instruction).Where(l => !string.IsNullOrEmpty(l) && !((!l.Contains("%") ||
                                                                                                                             tempAddresses.Any(temp => l.Contains(temp))) && !l.Contains("#") && !l.Contains("PID") && !l.Contains("SR") &&
                                                                                                                             !l.StartsWith("BLK_UDFB") && !InstructionConstants.RisingInstructionRegex.IsMatch(l) && !InstructionConstants.FallingInstructionRegex.IsMatch(l) &&
                                                                                                                             !InstructionConstants.LoopsAndConditionsRegex.IsMatch(l) &&
                                                                                                                             !l.TrimEnd().EndsWith("]"))).ToList();

            IEnumerable<string> rawInstructions = result.SignificantInstructions.Select(i => i.Instruction).Where(i => !string.IsNullOrEmpty(i));
            // The significant, non-empty instructions are passed through ConvertTwoCharsIntoGuid,
            // and the checks below read its Instruction array.
            TwoCharsConversion<string[]> raw = ProgramValidation.Utils.ConvertTwoCharsIntoGuid(rawInstructions.ToArray());
            string[] instructions = raw.Instruction;
            // Rejected as too complex if the kept addresses differ in number from the counted
            // items, if any instruction begins with "(", or if CheckParenthesis fails. For
            // example, three counted coils with only two kept addresses fails here.
            if (tmpCoilsAddress.Count != tmpCoilCount ||
                instructions.Any(i => i.Trim().StartsWith("(")) ||
                !CheckParenthesis(instructions) ||
                instructions.Count(i => i.Trim().StartsWith("AND(") || i.Trim().StartsWith("OR(")) != instructions.Count(i => i.Trim().StartsWith("AND(") || i.Trim().StartsWith("OR(")) ||
                instructions.Count(i => i.Trim().Equals(")")) != instructions.Count(i => i.Trim().Equals(")")))
            {
                RemoveAndClearClones();
                result.AddLadderError(LocalizationResources.LadderToIlConversionError_TooComplexLadder);
                return result;
            }

            //Validate Il if needed
            if (validateIl == true)
            {
                // Whole-list validation. Messages at Error level, or those that prevent
                // conversion, abort the result and are copied into it. Warnings are ignored.
                List<DebugMessageViewModelBase> conversionValid = InstructionValidator.IsValidInstructionList(result.SignificantInstructions.Select(i => i.Instruction).ToList(), rungController);
                List<DebugMessageViewModelBase> fatalErrors = conversionValid.Where(m => m.Level == MessageLevel.Error || m.PreventConversion).ToList();
                if (fatalErrors.Any())
                {
                    RemoveAndClearClones();
                    foreach (DebugMessageViewModelBase debugMessageViewModelBase in fatalErrors)
                    {
                        result.AddLadderError(debugMessageViewModelBase.Message);
                    }
                    return result;
                }

                //Validate the possiblity to reverse the IL back to Ladder
                if (rungController != null)
                {
                    // Each instruction is checked individually against the full list to make sure
                    // it can be turned back into ladder. This runs only when there is a
                    // controller, and it skips indexes registered above.
                    bool errorFound = false;
                    for (int i = 0; i < result.SignificantInstructions.Count(); i++)//Do not have to be parallel. It is simpler to handle errors in a generic way
                    {
                        Func<LadderElementViewModel, bool> predicate = null;
                        Func<LadderElementViewModel, bool> containsPredicate = null;
                        if (rungController.InstructionContainsIndexNotToBeValidated(i))
                        {
                            continue;
                        }
                        string instruction = result.SignificantInstructions.ElementAt(i).Instruction;
                        Guid? ladderEntityId = result.SignificantInstructions.ElementAt(i).LadderEntityId;

                        InstructionValidationResult validateResult =
                                ValidationService.IsValidInstruction(instruction,
                                                                    result.SignificantInstructions.Select(s => s.Instruction).ToList(), i, false, rungController);

                        // An error blocks the conversion only if the instruction is also not
                        // reversible.
                        if (validateResult.Level == MessageLevel.Error && !validateResult.IsReversible)
                        {
                            // The validator's message is preferred. The generic too-complex
                            // message covers an empty one.
                            string message = !string.IsNullOrEmpty(validateResult.Message) ? validateResult.Message : LocalizationResources.LadderToIlConversionError_TooComplexLadder;

                            if (ladderEntityId != null)
                            {
                                // Both predicates match a view model whose entity id equals this
                                // instruction's entity id. They are built lazily and recreated on
                                // each loop pass.
                                if (containsPredicate == null)
                                {
                                    containsPredicate = delegate(LadderElementViewModel c)
                                                                {
                                                                    Guid id = c.Entity.Id;
                                                                    Guid? entityId = ladderEntityId;
                                                                    if (!entityId.HasValue)
                                                                    {
                                                                        return false;
                                                                    }
                                                                    return id == entityId.GetValueOrDefault();
                                                                };
                                }
                                // When the entity belongs to a clone, the error is attached to the
                                // caller's element through Clones. Otherwise only the message is
                                // recorded.
                                if (Clones.Keys.Any(containsPredicate))
                                {
                                    ILConversionResult conversionResult = result;
                                    string errorMessage = message;

                                    if (predicate == null)
                                    {
                                        predicate = delegate(LadderElementViewModel c)
                                                {
                                                    Guid id = c.Entity.Id;
                                                    Guid? entityId = ladderEntityId;
                                                    if (!entityId.HasValue)
                                                    {
                                                        return false;
                                                    }
                                                    return id == entityId.GetValueOrDefault();
                                                };
                                    }
                                    conversionResult.AddLadderError(errorMessage, Clones[Clones.Keys.First(predicate)], true);
                                }
                                else
                                {
                                    result.AddLadderError(message);
                                }
                            }
                            else
                            {
                                result.AddLadderError(message);
                            }
                            // The loop continues, so errors for every non-reversible instruction
                            // are collected before returning.
                            errorFound = true;
                        }
                    }
                    if (errorFound)
                    {
                        RemoveAndClearClones();
                        return result;
                    }
                }
            }

            #region IL to Ladder Validation (Slow)
            // Round trip: the generated IL is compiled back into ladder, and that ladder must
            // still match the original graph.
            if (useGraph == true)
            {
                //Compile new generated Ladder to validate if consistent
                LadderConversionResult finalResult = ConvertILToLadder(result.Instructions.Select(i => i.Instruction), 30, false, rungController);

                if (!finalResult.Success)
                {
                    // The only tolerated failure is a single warning asking for an extra column.
                    // It becomes a "logic too long" warning, and the IL is kept.
                    if (finalResult.NeedExtraColumn && finalResult.Errors.Count == 1 && finalResult.Errors[0].Level == MessageLevel.Warning)
                    {
                        result.AddLadderWarning(LocalizationResources.LadderToIlConversionWarning_LogicTooLong);
                    }
                    else
                    {
                        RemoveAndClearClones();
                        foreach (DebugMessageViewModelBase debugMessageViewModelBase in finalResult.Errors)
                        {
                            result.AddLadderError(debugMessageViewModelBase.Message);
                        }
                        return result;
                    }
                }
                if (rungController != null)
                {
                    // The regenerated ladder is converted again with validateIl and useGraph both
                    // false. The recursion therefore stops after one level and skips this block.
                    // The temporary view models are disposed afterward.
                    List<LadderElementViewModel> newVM = rungController.GenerateViewModels(finalResult.LadderEntities, false, true);
                    ILConversionResult ilConversionResult = ConvertLadderToIL(newVM, rungController.PouController.ColumnCount, rungController, false, false);
                    foreach (LadderElementViewModel v in newVM)
                    {
                        v.Dispose();
                    }
                    if (!ilConversionResult.Success)
                    {
                        RemoveAndClearClones();
                        result.AddLadderError(LocalizationResources.LadderToIlConversionError_TooComplexLadder);
                        return result;
                    }
                }

                // The final ladder's graph must be equivalent to the graph of the ladder as drawn.
                ladderGraphBuilder = new LadderGraphBuilder(finalResult.LadderEntities);
                try
                {
                    ProgramGraph finalGraph = ladderGraphBuilder.BuildGraph();

                    //Detect invalid IEC compliant system
                    if (graph.IsEquivalentTo(finalGraph, true, true) == false)
                    {
                        RemoveAndClearClones();
                        result.AddLadderError(LocalizationResources.LadderToIlConversionError_TooComplexLadder);
                        return result;
                    }
                }
                catch (Exception)
                {
                    // A graph build failure adds an error but does not return. Execution falls
                    // through to the common exit with that error on the result.
                    result.AddLadderError(LocalizationResources.LadderToIlConversionError_TooComplexLadder);
                }
            }
            #endregion
            // Clones are released on the successful path too, so the next call starts without
            // them.
            RemoveAndClearClones();
            return result;
        }
        #endregion
    }
}
