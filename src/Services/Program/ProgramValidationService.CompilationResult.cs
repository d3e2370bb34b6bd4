/*
 * Turns the errors of a finished compilation into debug messages and updates the project's build
 * state. TreatCompilationError drops some errors first. Errors with no usable position go out as
 * general messages. Every other error has its compiled line number mapped back to a rung of the
 * matching POU controller. That walk uses ComputeCompiledInstruction to count how many compiled
 * lines each rung produces, and it also handles the transitions of Grafcet steps. Rung messages
 * are grouped and sent in one batch per rung, and all of this runs between a deactivation and a
 * reactivation of message ordering that share one token.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using static JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Subroutine;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using Microsoft.Practices.ServiceLocation;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    /// <summary>
    /// Manage Program validation
    /// </summary>
    public partial class ProgramValidationService : IProgramValidationService
    {
        /// <summary>
        /// Performs operations on compilation result
        /// </summary>
        /// <param name="compilationManager">the compilation manager</param>
        /// <param name="compileForSimulator">Define that is a simulator compilation</param>
        /// <param name="compilationResult">The result of the compilation</param>
        /// <param name="isInsertionErrors">Define that compilation is due to an bad edition</param>
        /// <param name="onlineChange">Define that compilation is planning by a online changing</param>
        public void CompilationResultManagement(ICompilationManager compilationManager, bool compileForSimulator, ActionResult compilationResult, bool isInsertionErrors = false, bool onlineChange = false)
        {
            // A fresh object serves as the token for this deactivation, and the same instance is
            // passed to ActivateDebugMessageOrdering at the end of the method.
            object id = new object();

            _debugMessageService.DeactivateDebugMessagesOrdering(id);

            // PouSectionsOrdering holds the compiled POU sections, which are searched by the
            // error's PouId further down.
            IAsyncCodeGeneratorService compiler = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
            var pouSectionOrdering = compiler.PouSectionsOrdering;
            // Messages are collected per rung so that each rung receives all of its messages in a
            // single AddRungMessages call once the loop ends.
            var rungAndCompilationMessages = new Dictionary<RungController, List<DebugMessageViewModel>>();

            // This is true only when the MAST task contains exactly one POU and that POU is an
            // IlLadderPou.
            var hasOnlyOneMastAndIsIL = _projectContext.CurrentProject.SoftwareConfiguration.MastPous.Count == 1 &&
                                        _projectContext.CurrentProject.SoftwareConfiguration.MastPous.First() is
                                            IlLadderPou;

            foreach (var compilationError in compilationResult.CompilationErrors)
            {
                // Errors that TreatCompilationError rejects produce no message at all.
                if (!TreatCompilationError(compilationError))
                    continue;

                var addOneInLine = hasOnlyOneMastAndIsIL || (isInsertionErrors && compilationError.PouIndex == 1);
                var lineShift = 2;
                if (addOneInLine)
                    lineShift = 1;

                MessageLevel messageLevel;
                // Warnings are displayed at Error level, Info and Log become Log, and any other
                // level falls back to Info.
                switch (compilationError.Level)
                {
                    case ErrorLevel.Info:
                    case ErrorLevel.Log:
                        messageLevel = MessageLevel.Log;
                        break;
                    case ErrorLevel.Warning:
                    case ErrorLevel.Error:
                    case ErrorLevel.Abort:
                        messageLevel = MessageLevel.Error;
                        break;
                    default:
                        messageLevel = MessageLevel.Info;
                        break;
                }
                MessageSource source = MessageSource.Compilation;
                if (onlineChange)
                    source = MessageSource.OnlineCompilation;

                // Errors without a line, aborts and log entries are added as general messages with
                // line -1 and no rung attached.
                if (compilationError.Line == -1 || // Error with code 1000 => Line = -1
                    compilationError.Level == ErrorLevel.Abort ||
                    compilationError.Level == ErrorLevel.Log)
                {
                    _debugMessageService.AddMessage(
                        new DebugMessageViewModel(
                            new DebugMessageViewModelBase(
                                    compilationError.Message,
                                    -1,
                                    messageLevel,
                                    source,
                                    false,
                                    true)));
                }
                else
                {
                    // When no section matches the error's PouId, the first section is used
                    // instead; pou is null only when the ordering is empty.
                    var pou = pouSectionOrdering.FirstOrDefault(po => po.Id == compilationError.PouId) ??
                              pouSectionOrdering.FirstOrDefault();
  
                    var realLineNum = Math.Max(compilationError.Line - lineShift, 0);
                    if (pou != null)
                    {
                        // Subroutines, user function blocks and user functions always use a shift
                        // of 2, which overrides the single-IL-MAST case.
                        if (pou is Subroutine)
                            realLineNum = Math.Max(compilationError.Line - 2, 0);
                        if (pou is UserFunctionBlockPou)
                        {
                            realLineNum = Math.Max(compilationError.Line - 2, 0);

                            // The regex finds compiled return word or bit names in the message.
                            // For error 42000469 the message is first replaced by the localized
                            // template built from the matched text. Each match is then replaced by
                            // "%" plus the name of the user function block output whose
                            // MainCompiledIoName equals it, or left unchanged when there is none.
                            // SingleOrDefault throws if two outputs share that compiled name.
                            Match matchUDFBretCompilationError = _udfRetWordBitExtractionRegex.Match(compilationError.Message);
                            if (matchUDFBretCompilationError.Success)
                            {
                                if (compilationError.ErrorId == 42000469)
                                    compilationError.Message = string.Format(LocalizationResources.FbOutputWrittenSeveralTimes, matchUDFBretCompilationError.Value);
                                compilationError.Message = _udfRetWordBitExtractionRegex.Replace(compilationError.Message, (match) =>
                                {
                                    var output = _projectContext.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.SelectMany(u => u.Outputs)
                                        .SingleOrDefault(o => o.MainCompiledIoName == match.Value);
                                    if (output != null)
                                    {
                                        return string.Format("%{0}", output.Name);
                                    }
                                    return match.Value;
                                });
                            }
                        }
                        if (pou is UserFunctionPou)
                        {
                            realLineNum = Math.Max(compilationError.Line - 2, 0);
                        }
                        // From this point the error is attached to a rung of this POU's
                        // controller; when there is no controller, nothing is added for this
                        // error.
                        var pouController = ProgramController.GetPouController(pou.Id);
                        if (pouController != null)
                        {
                            var stepPouController = pouController as StepPouController;
                            if (stepPouController != null)
                            {
                                // For a Grafcet step, 3 more lines are removed. The step's
                                // compiled code is laid out as the instructions of its own rungs
                                // first, followed by the blocks of its outgoing transitions.
                                var grafcetPou = stepPouController.GrafcetController.Pou;
                                if (grafcetPou != null)
                                {
                                    realLineNum -= 3;
                                    var currentStepPou = grafcetPou.Elements.OfType<GrafcetNodeStep>().FirstOrDefault(el => el.Id == compilationError.PouId);
                                    // This is the total number of compiled lines produced by the
                                    // step's own rungs, and it marks the boundary between rung
                                    // code and transition code.
                                    int grafcetPouRungNumber = stepPouController.Pou.RungEntities.Sum(rungEntity => ComputeCompiledInstruction(rungEntity));

                                    // A line beyond the rung code falls in the transition code.
                                    // For example, with rungs totalling 4 lines and realLineNum 6,
                                    // 7 > 4, so 2 is left as an offset into the transitions.
                                    if (realLineNum + 1 > grafcetPouRungNumber)
                                    {
                                        realLineNum -= grafcetPouRungNumber;
                                        // Transitions reachable from the step are sorted by Row.
                                        // Each one keeps its compiled instructions per source
                                        // step, keyed by step id, and these give the length of its
                                        // block.
                                        var allTransitions = GrafcetHelper.FindElementsTo(currentStepPou, GrafcetElementType.Transition, true).OfType<GrafcetTransition>().OrderBy(el => el.Row).ToList();
                                        for (int i = 0; i < allTransitions.Count; i++)
                                        {
                                            // The line falls inside this transition's block. One
                                            // line is removed, and two more when the transition
                                            // has a label. When a labelled block has exactly 2
                                            // instructions, the loop ends here and no message is
                                            // added.
                                            if (realLineNum + 1 <= allTransitions[i].CompiledInstructions[currentStepPou.Id].Count)
                                            {
                                                realLineNum--;
                                                if (allTransitions[i].LabelIndex != null)
                                                {
                                                    if (allTransitions[i].CompiledInstructions[currentStepPou.Id].Count == 2)
                                                    {
                                                        break;
                                                    }
                                                    realLineNum -= 2;
                                                }

                                                // The message is attached to the first rung of the
                                                // controller whose POU id equals the transition id.
                                                // If no controller or rung is found, execution falls
                                                // through and the search continues with the next
                                                // transition.
                                                TransitionPouController stepInSourceOfTransitionController = stepPouController.GrafcetController.GrafcetElementControllers.OfType<TransitionPouController>().FirstOrDefault<TransitionPouController>(transitionController =>
                                                        transitionController.Pou.Id.Equals(allTransitions[i].Id));

                                                
                                                if (stepInSourceOfTransitionController != null)
                                                {
                                                    RungController rungController = stepInSourceOfTransitionController.Rungs.FirstOrDefault();
                                                    if (rungController != null)
                                                    {
                                                        // The displayed text combines the adjusted line and
                                                        // the original message through the localized
                                                        // template.
                                                        string precisionLineError = string.Format(LocalizationResources.CompilationErrorTemplate, realLineNum, compilationError.Message);

                                                        if (!rungAndCompilationMessages.ContainsKey(rungController))
                                                            rungAndCompilationMessages.Add(rungController, new List<DebugMessageViewModel>());

                                                        rungAndCompilationMessages[rungController].Add(new DebugMessageViewModel(new DebugMessageViewModelBase(precisionLineError, realLineNum, messageLevel, source, false, true), rungController));
                                                        break;
                                                    }
                                                }
                                            }
                                            // The line lies past this block, so the block's length
                                            // is removed before the next transition is tested.
                                            realLineNum -= allTransitions[i].CompiledInstructions[currentStepPou.Id].Count;
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < stepPouController.Rungs.Count; i++)
                                        {
                                            RungController rungController = stepPouController.Rungs[i];
                                            int compiledInstructionsNumberInRun = ComputeCompiledInstruction(rungController.Entity);
                                            if (realLineNum + 1 <= compiledInstructionsNumberInRun)
                                            {
                                                string precisionLineError = string.Format(LocalizationResources.CompilationErrorTemplate, realLineNum, compilationError.Message);

                                                if (!rungAndCompilationMessages.ContainsKey(rungController))
                                                    rungAndCompilationMessages.Add(rungController, new List<DebugMessageViewModel>());

                                                rungAndCompilationMessages[rungController].Add(new DebugMessageViewModel(new DebugMessageViewModelBase(precisionLineError, realLineNum, messageLevel, source, false, true), rungController));
                                                break;
                                            }
                                            realLineNum -= compiledInstructionsNumberInRun;
                                        }
                                    }
                                }
                            }
                            // This path handles IL/ladder controllers; step controllers are
                            // excluded because the Grafcet path above has already handled them.
                            var ilLadderPouController = pouController as IlLadderController;

                            if (ilLadderPouController != null && !(pouController is StepPouController)) //IL to LD
                            {
                                var compiledInstructionNb = 0;
                                var rungControllers = ilLadderPouController.Rungs;
                                var lastRung = rungControllers.LastOrDefault();
                                foreach (var rungController in rungControllers)
                                {
                                    var rungControllerCompiledInstructions = ComputeCompiledInstruction(rungController.Entity);

                                    if (realLineNum < compiledInstructionNb + rungControllerCompiledInstructions)
                                    {
                                        string precisionLineError = string.Format(LocalizationResources.CompilationErrorTemplate, realLineNum - compiledInstructionNb, compilationError.Message);

                                        if (!rungAndCompilationMessages.ContainsKey(rungController))
                                            rungAndCompilationMessages.Add(rungController, new List<DebugMessageViewModel>());

                                        rungAndCompilationMessages[rungController].Add(new DebugMessageViewModel(new DebugMessageViewModelBase(precisionLineError, realLineNum - compiledInstructionNb, messageLevel, source, false, true), rungController));
                                        break;
                                    }

                                    // The current rung's length is added before the last-rung
                                    // test, so that test compares against the total plus the last
                                    // rung's length once more.
                                    compiledInstructionNb += rungControllerCompiledInstructions;

                                    if (lastRung != null &&
                                        lastRung.Entity.Id.Equals(rungController.Entity.Id))
                                    {
                                        if (realLineNum < compiledInstructionNb + rungControllerCompiledInstructions)
                                        {
                                            string precisionLineError = string.Format(LocalizationResources.CompilationErrorTemplate, realLineNum - compiledInstructionNb, compilationError.Message);

                                            if (!rungAndCompilationMessages.ContainsKey(rungController))
                                                rungAndCompilationMessages.Add(rungController, new List<DebugMessageViewModel>());

                                            rungAndCompilationMessages[rungController].Add(new DebugMessageViewModel(new DebugMessageViewModelBase(precisionLineError, realLineNum - compiledInstructionNb, messageLevel, source, false, true), rungController));
                                            break;
                                        }
                                    }
                                }                             
                            }
                        }
                    }
                }
            }
            
            // Each rung receives every message gathered for it in one call.
            foreach (var rungAndCompilationErrors in rungAndCompilationMessages)
            {
                _debugMessageService.AddRungMessages(rungAndCompilationErrors.Key, rungAndCompilationErrors.Value);
            }

            // Build state changes only for a normal compilation, not an online change. A failed
            // compilation also makes the manager discard its last compilation.
            if (!onlineChange)
            {
                if (compilationResult.Success)
                {
                    _projectContext.CurrentProject.SetIsBuild(true);
                }
                else
                {
                    _projectContext.CurrentProject.UnSetIsBuild();
                    compilationManager.DiscardLastCompilation();
                }
            }
            // Ordering is switched back on with the same token that was used to deactivate it at
            // the start.
            _debugMessageService.ActivateDebugMessageOrdering(id);
        }

        /// <summary>
        /// Determines whether the specified compilation error must be treated.
        /// </summary>
        /// <param name="compilationError">The compilation error.</param>
        /// <returns>
        /// <c>true</c> if the compilation error must be treated; otherwise, <c>false</c>.
        /// </returns>
        private bool TreatCompilationError(CompilationError compilationError)
        {
            // For error 42000469, a message that matches the memory bit regex or the memory word
            // bit extraction regex is dropped.
            if (compilationError.ErrorId == 42000469)
            {
                if (_memorybitRegex.IsMatch(compilationError.Message))
                {
                    return false;
                 }
                if (this._memoryWordBitExtractionRegex.IsMatch(compilationError.Message))
                {
                    return false;
                }
            }

            // Error 42000493 is dropped only when the project has loop or condition label
            // relations and the label number in the message belongs to one of them.
            if (compilationError.ErrorId == 42000493)
            {
                if (_projectContext.CurrentProject.SoftwareConfiguration.LoopCondLabelRelations.Any())
                {
                    var formatMessage = MessageHelper.GetFormatMessage(42000493);
                    // The regex is built from the localized format text for this error, with its
                    // placeholder replaced by a named group of digits called labelIndex.
                    Regex labelErrorMsgRegex = new Regex(string.Format("{0}", string.Format(formatMessage, string.Format("(?<{0}>[0-9]+)", "labelIndex"))));
                    var match = labelErrorMsgRegex.Match(compilationError.Message);
                    if (match.Success)
                    {
                        // The group matches only digits, so the parsed value is the label number
                        // taken from the message.
                        var labelIndex = int.Parse(match.Groups["labelIndex"].Value);
                        if (_projectContext.CurrentProject.SoftwareConfiguration.LoopCondLabelRelations.Any(l => l.Label == labelIndex))
                        {
                            // If it is one of the loop or cond labels => doesn't handle it.
                            return false;
                        }
                    }
                }
            }

            // Any error that none of the cases above rejects is treated.
            return true;
        }

        /// <summary>
        /// Computes the compiled instruction.
        /// </summary>
        /// <param name="rungEntity">The run entity.</param>
        /// <returns>
        /// Compiled instruction nb.
        /// </returns>
        private static int ComputeCompiledInstruction(RungEntity rungEntity)
        {
            // Each instruction line counts as one compiled line unless it has a decomposition. In
            // that case the decomposition's length is counted instead, and only the first kind
            // that applies is used, in the order multi-operand, loop or condition, then UDFB
            // instance initialisation.
            var compiledInstructionsNb = 0;
            foreach (var instructionLine in rungEntity.InstructionLines)
            {
                if (instructionLine.HasMultiOperandDecompositionInstructions)
                {
                    // For example, three lines where the middle one decomposes into 4
                    // multi-operand instructions count 1 + 4 + 1 = 6.
                    compiledInstructionsNb += instructionLine.GetMultiOperandDecompositionInstructions.Count();
                }
                else if (instructionLine.HasLoopOrConditionDecompositionInstructions)
                {
                    compiledInstructionsNb += instructionLine.GetLoopOrCondDecompositionInstructions.Count();
                }
                else if (instructionLine.HasInitUdfbInstancesDecompositionInstructions)
                {
                    compiledInstructionsNb += instructionLine.GetInitUdfbInstancesDecompositionInstructions.Count();
                }
                else
                {
                    compiledInstructionsNb++;
                }
            }

            // A rung with no instruction lines counts 0, so the mapping loops above skip it
            // without attaching any message.
            return compiledInstructionsNb;
        }
    }
}
