/*
 * Compiles the whole project and pushes single-rung online edits to a running controller.
 * CompileProgram first checks the hardware configuration and debug messages. It then converts the
 * selected ladder rungs to IL, regenerates POU body code, and passes the project to the code
 * generator service in two chained asynchronous steps: IL code first, then compilation with
 * metadata. SendLadderChangesExecute converts one edited rung to IL and diffs its parsed
 * instructions against the rung's last compiled list. If the change can be applied online, it
 * sends it from a BackgroundWorker whose completion handler updates the rung entity and view.
 * GenerateIlLadderPouIlCode rebuilds a POU's compiled instruction lists from its current
 * instruction lines, and both public methods suspend dirty tracking or lock operations around work
 * that must not disturb project state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Business.Commissioning.OnlineProject;
using JaldeMex.Automation.SoMachineBasic.Common.Foundations;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.CustomerSoftware.IdqsFoundations.Undo;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Metadatas;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    /// This class is both a controller and an interactor.
    /// I mean:
    /// - it controls the way the view is displayed,
    /// - it's using Business services and perform task onto the model(entities).  
    /// </summary>
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        /// <summary>
        /// When onCompileCompletedCallback is not null, it is invoked on every outcome. It runs
        /// directly when validation or rung conversion fails or when no generator service is set.
        /// Otherwise it runs from inside the generator callbacks, after either the IL stage fails
        /// or the compile stage ends. progressChanged is handed to both generator requests.
        /// </summary>
        public void CompileProgram(bool compileForSimulator, bool compileOnly, Action onCompileCompletedCallback, EventHandler<ProgressChangeEventArgs> progressChanged)
        {
            // BeginCompil is paired with the EndCompil call at the end of this method, which runs
            // on every path.
            IRisingFallingHandler risingFallingHandler = ServiceLocator.Current.GetInstance<IRisingFallingHandler>();

            risingFallingHandler.BeginCompil();

            IDebugMessageService debugMessageService = ServiceLocator.Current.GetInstance<IDebugMessageService>();
            IProgramValidationService programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();

            // These controllers drive the ladder-to-IL conversion loop below; the later generator
            // callback walks the project's POU lists instead.
            ReadOnlyObservableCollection<PouController> pouControllers = _programController.PouControllers;

            // The selected rung is cleaned before anything is converted, so its empty lines and
            // temporary editing items do not reach the IL build.
            RungController rung = _programController.GetSelectedRungController();
            if (rung != null)
            {
                rung.RemoveEmptyLines();
                rung.ResetTemporaryItems();
            }

            _dirtyService.StackDeactivation(); // Since the Ladder To IL conversion can mark some lines obsolete, we must not modify the project status
            // Conversion and compilation messages from a previous run are cleared before the
            // hardware check and before IsValidForCompilation is read below.
            debugMessageService.ClearConversionMessages();
            debugMessageService.ClearCompilationMessages();

            IHardwareErrorManagementService hardwareErrorManagementService = ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>();

            hardwareErrorManagementService.CheckHardwareConfigurationOffline();

            // Deactivations are stacked, so each StackDeactivation in this method is followed by
            // exactly one UnStackDeactivation once the guarded work is done.
            _dirtyService.UnStackDeactivation(); // Restore the normal behavior. 

            // Compilation proceeds only if the debug message service accepts the project and the
            // application display status is not Error. Any failed rung build in the loops below
            // also turns this flag false.
            bool success = debugMessageService.IsValidForCompilation && !(ApplicationContext.DisplayStatus == DeviceMessageLevel.Error);

            /* Build the Metadata */
            byte[] metadatas = MetadatasHelper.BuildMetadata(CurrentProject);
            // Both metadata forms are built up front. Whichever form is actually sent, the length
            // of lightMetadatas is what CommitAsLastCompilation records after the compile step.
            byte[] lightMetadatas = MetadatasHelper.BuildLightMetadatas(CurrentProject);

            /* send light meta-data if not enough space (used only when CSC is created from context menu in online mode) */
            if (!compileOnly && !_versioningController.EnoughSpaceForMatadatasSending)
            {
                // The light form replaces the full metadata only when the compilation will be sent
                // (not compileOnly) and the versioning controller reports too little space; a
                // compileOnly run always keeps the full form.
                metadatas = lightMetadatas;
            }

            if (success)
            {
                // Only Grafcet, Ladder and InstructionList POUs are converted in this loop;
                // controllers of any other language type are skipped.
                foreach (PouController pouController in pouControllers)
                {
                    if (pouController.PouLanguageType == LanguageType.Grafcet)
                    {
                        // A Grafcet POU whose controller is not a GrafcetController is passed over
                        // without conversion.
                        var gmscController = pouController as GrafcetController; // STable GRAFCET

                        if (gmscController != null)
                        {
                            // Within a Grafcet, only the IL/Ladder element controllers are
                            // converted, and within them only rungs with IsLadderSelected are
                            // rebuilt from ladder.
                            foreach (var ilLadderController in gmscController.GrafcetElementControllers.OfType<IlLadderController>())
                            {
                                foreach (var rungController in ilLadderController.Rungs)
                                {
                                    if (rungController.IsLadderSelected)
                                    {
                                        _dirtyService.StackDeactivation(); // Since the Ladder To IL conversion can mark some lines obsolete, we must not modify the project status

                                        // A failed build sets success to false but the loops keep
                                        // going, so the remaining selected rungs and POUs are
                                        // still processed.
                                        if (!programValidationService.BuildILProgram(rungController))
                                        {
                                            success = false;
                                        }

                                        _dirtyService.UnStackDeactivation(); // Restore the normal behavior.
                                    }
                                }
                            }

                            // Body code is generated in a second pass, after every rung of this
                            // Grafcet has been converted, and regardless of whether a rung failed.
                            foreach (var ilLadderController in gmscController.GrafcetElementControllers.OfType<IlLadderController>())
                            {
                                ilLadderController.GenerateBodyCode();
                            }

                            // Grafcet have to generate the IL Codes afterwards.
                            if (success)
                            {
                                // Step IL code is generated only if nothing has failed so far.
                                // Because success is shared across the loop, a failure in an
                                // earlier POU also skips this step.
                                gmscController.GenerateAllGrafcetStepsIlCode();
                            }
                        }
                    }
                    else if (pouController.PouLanguageType == LanguageType.Ladder ||
                             pouController.PouLanguageType == LanguageType.InstructionList)
                    {
                        // A Ladder or IL POU controller is cast directly; a controller of another
                        // type would raise InvalidCastException here.
                        var ilLadderController = (IlLadderController)pouController;

                        foreach (var rungController in ilLadderController.Rungs)
                        {
                            if (rungController.IsLadderSelected)
                            {
                                _dirtyService.StackDeactivation(); // Since the Ladder To IL conversion can mark some lines obsolete, we must not modify the project status  

                                if (!programValidationService.BuildILProgram(rungController))
                                {
                                    success = false;
                                }

                                _dirtyService.UnStackDeactivation(); // Restore the normal behavior.
                            }
                        }

                        // Body code is generated for the POU even when one of its rungs failed to
                        // build.
                        ilLadderController.GenerateBodyCode();
                    }
                }
            }

            if (!success)
            {
                // This failure path never contacts the generator service: the build flag is
                // cleared, the last compilation is discarded and the callback runs synchronously.
                CurrentProject.UnSetIsBuild();

                // Restore last generation if any
                _compilationManager.DiscardLastCompilation();

                if (onCompileCompletedCallback != null)
                {
                    onCompileCompletedCallback();
                }
            }
            else if (_codeGeneratorService != null)
            {
                // Send IL change requests to generator service
                _codeGeneratorService.BeginSetCodeIl(
                    CurrentProject,
                    progressChanged,
                    delegate(IAsyncResult compileState)
                    {
                        // Runs when the IL upload finishes. The result is handed to
                        // CompilationResultManagement on the main thread with its fourth argument
                        // true, while the compile stage below passes false.
                        ActionResult res = _codeGeneratorService.EndSetCodeIl(compileState);

                        // Some checks
                        AsyncHelper.ExecuteActionInMainThread(
                            () =>
                            programValidationService.CompilationResultManagement(_compilationManager, compileForSimulator, res, true, false), true);

                        // Transform Sm Basic Project to CodeGen Project and send request
                        if (res.Success)
                        {
                            // Send compile request to generator service
                            _codeGeneratorService.BeginCompileProject(
                                CurrentProject,
                                metadatas,
                                delegate(IAsyncResult errorsState)
                                {
                                    // Runs when compilation ends; the result is tested, then
                                    // reported on the main thread in the same way as the IL stage.
                                    this.LogDebug("EndCompileProject - compileState:" + errorsState);

                                    ActionResult compileRes = _codeGeneratorService.EndCompileProject(errorsState);

                                    AsyncHelper.TestActionResult(compileRes, false);

                                    this.LogDebug("AsyncHelper.TestActionResult - compileRes:" + compileRes);

                                    AsyncHelper.ExecuteActionInMainThread(
                                        () =>
                                            programValidationService.CompilationResultManagement(_compilationManager, compileForSimulator, compileRes, false, false), true);

                                    this.LogDebug("AsyncHelper.ExecuteActionInMainThread");

                                    // Declare compilation to compilation manager
                                    _compilationManager.CommitAsLastCompilation(lightMetadatas.Length);

                                    _indexService.CommitLastIndexes();
                                    if (onCompileCompletedCallback != null)
                                    {
                                        onCompileCompletedCallback();
                                    }
                                },
                                null,
                                progressChanged);

                            // While the compile request is in flight, the MAST, periodic, event,
                            // free, user function and user function block POU lists are
                            // concatenated, so every one of them has its compiled instruction
                            // lists refreshed.
                            IEnumerable<ProgramOrganizationUnits> allpous = CurrentProject.SoftwareConfiguration.MastPous.Concat(
                                 CurrentProject.SoftwareConfiguration.PeriodicPous.Cast<ProgramOrganizationUnits>()).Concat(
                                 CurrentProject.SoftwareConfiguration.EventPous.Cast<ProgramOrganizationUnits>()).Concat(
                                 CurrentProject.SoftwareConfiguration.FreePous.Cast<ProgramOrganizationUnits>()).Concat(
                                 CurrentProject.SoftwareConfiguration.UserFunctionPous.Cast<ProgramOrganizationUnits>()).Concat(
                                 CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Cast<ProgramOrganizationUnits>());
                            foreach (ProgramOrganizationUnits pou in allpous)
                            {
                                // POUs without a controller are skipped.
                                PouController pouControllerIlLd = _programController.GetPouController(pou);
                                if (pouControllerIlLd != null)
                                {
                                    IlLadderController ilLadderController = pouControllerIlLd as IlLadderController;
                                    if (ilLadderController != null)
                                    {
                                        ilLadderController.GenerateBodyCode();
                                        // For an IL/Ladder POU, body code is regenerated first,
                                        // then each rung's compiled list is rebuilt from its
                                        // instruction lines.
                                        GenerateIlLadderPouIlCode(ilLadderController);
                                    }

                                    GrafcetController grafCetController = pouControllerIlLd as GrafcetController;
                                    if (grafCetController != null)
                                    {
                                        // Transition are IL
                                        IEnumerable<GrafcetTransition> transitions = grafCetController.Pou.Elements.OfType<GrafcetTransition>();
                                        foreach (GrafcetTransition transition in transitions)
                                        {
                                            IlLadderController pouController = _programController.GetPouController(transition.TransitionPou);
                                            pouController.GenerateBodyCode();
                                            GenerateIlLadderPouIlCode(pouController);
                                        }

                                        // Grafcet Steps are IL
                                        IEnumerable<GrafcetNodeStep> grafcetNodeStep = grafCetController.Pou.Elements.OfType<GrafcetNodeStep>();
                                        foreach (GrafcetNodeStep grafcetStep in grafcetNodeStep)
                                        {
                                            IlLadderController pouController = _programController.GetPouController((IlLadderPou)grafcetStep.StepIlLadderPou);
                                            pouController.GenerateBodyCode();
                                            GenerateIlLadderPouIlCode(pouController);
                                        }

                                        // Once all transition and step POUs are refreshed, the
                                        // Grafcet's combined step IL code is generated again.
                                        grafCetController.GenerateAllGrafcetStepsIlCode();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An IL-stage failure gets the same cleanup as the synchronous failure
                            // path, and the compile request is never sent.
                            CurrentProject.UnSetIsBuild();

                            // Restore last generation if any
                            _compilationManager.DiscardLastCompilation();

                            success = false;

                            if (onCompileCompletedCallback != null)
                            {
                                onCompileCompletedCallback();
                            }
                        }
                    },
                    null);
            }
            else if (onCompileCompletedCallback != null)
            {
                // Without a generator service nothing is compiled or discarded; only the callback
                // runs.
                onCompileCompletedCallback();
            }

            // This line is reached as soon as the generator requests are started, so the
            // asynchronous callbacks above may still be running when EndCompil is called.
            risingFallingHandler.EndCompil();
        }

        /// <summary>
        /// For each rung entity of the POU, the controller's pending and invalid view flags are
        /// cleared if a controller exists, and CompiledInstructionList is rebuilt from
        /// InstructionLines.
        /// </summary>
        private static void GenerateIlLadderPouIlCode(IlLadderController ilLadderController)
        {
            foreach (RungEntity rung in ilLadderController.Pou.RungEntities)
            {
                RungController rungController = ilLadderController.GetRungController(rung.Id);
                if (rungController != null)
                {
                    rungController.RungViewModel.HasInvalidChanges = false;
                    rungController.RungViewModel.HasPendingChanges = false;
                }

                rung.CompiledInstructionList.Clear();

                // A rung whose only line trims to "LD", such as " LD ", ends with an empty
                // compiled list. A rung with "LD %I0.0" and "ST %Q0.0" copies both lines, and a
                // rung with no lines also ends empty.
                if (rung.InstructionLines.Count != 1 || rung.InstructionLines[0].InstructionLine.Trim().Equals("LD") == false)
                {
                    foreach (var instructionLine in rung.InstructionLines)
                    {
                        rung.CompiledInstructionList.Add(instructionLine.InstructionLine);
                    }
                }
            }
        }

        /// <summary>
        /// The gates run in order: disabled codegen, the vulnerable-project prompt, unused UDFB
        /// addresses, jumps or End while running, conversion, and index checks. Each rejection
        /// returns early, and most of them mark the rung HasInvalidChanges and show a message.
        /// </summary>
        public void SendLadderChangesExecute(RungController rung, RungController rungToSelect = null, Action onCompletedAction = null)
        {
            bool validChanges = rung.RungStatus != MessageLevel.DisabledCodegen;
            bool errorAlreadyDisplayed = false;
            // A rung whose status is DisabledCodegen is ignored silently, with no message and no
            // completion action.
            if (!validChanges)
            {
                return;
            }

            if (ProjectHelper.IsProjectVulnerable(CurrentProject))
            {
                // For a vulnerable project the user must confirm. Answering No returns before any
                // rung state changes.
                QuestionResponses response = ServiceLocator.Current.GetInstance<INotifyUser>().Ask(
                    LocalizationResources.ProjectVulnerablePopupMessage,
                    QuestionResponses.Yes | QuestionResponses.No);
                if (response == QuestionResponses.No)
                {
                    return;
                }
            }

            UserFunctionPouController userFunctionPouController = rung.PouController as UserFunctionPouController;
            if (userFunctionPouController != null)
            {
                // For a rung inside a user function POU, any unused UDFB address blocks the
                // change. The addresses are joined with ", " into a single error message.
                List<string> undedUdfbAddresses = _programValidationService.GetUdfbUnusedAddresses(userFunctionPouController, new List<Guid>());
                if (undedUdfbAddresses.Any())
                {
                    rung.RungViewModel.HasInvalidChanges = true;
                    if (rung.AttachedView != null)
                    {
                        rung.AttachedView.DisplayOnlineModificationErrors(
                            new List<string> { string.Format(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.UdfObjectsNotUsedInProgramError, string.Join(", ", undedUdfbAddresses)) },
                            false);
                    }

                    return;
                }
            }

            if (_projectContext.ApplicationContext.IsRunning)
            {
                // While the application is running, a rung containing a Jump, JUMPCN or End
                // element is refused for online change.
                if (rung.LadderElements.Any(e => e.ElementType == ProgramElementTypes.Jump || e.ElementType == ProgramElementTypes.JUMPCN || e.ElementType == ProgramElementTypes.End))
                {
                    rung.RungViewModel.HasInvalidChanges = true;
                    if (rung.AttachedView != null)
                    {
                        rung.AttachedView.DisplayOnlineModificationErrors(
                            new List<string> { LocalizationResources.LadderOnlineChange_CannotModifyJumpOrEnd },
                            false);
                    }

                    return;
                }
            }

            // The rung's ladder is converted using the POU's column count. If conversion fails,
            // the else branch at the end displays the conversion errors.
            ILConversionResult newIlProgram = ProgramConverter.ConvertLadderToIL(
                rung.LadderElements,
                rung.PouController.Pou.ColumnCount,
                rung);

            validChanges = newIlProgram.Success;

            bool tempModifiedUDFBInstance = false;
            bool tempModifiedGlobalInstance = false;
            if (validChanges)
            {
                // The index checks run only after a successful conversion. If either flag is set,
                // the change is routed to the error branch with a CantRemoveLast message.
                tempModifiedUDFBInstance = _indexService.InstanceIndexModified();
                tempModifiedGlobalInstance = _indexService.ProgramIndexModified();
            }

            List<string> oldInstructions = new List<string>();
            List<string> newInstructions = new List<string>();

            if (validChanges && !tempModifiedUDFBInstance && !tempModifiedGlobalInstance)
            {
                if (!string.IsNullOrEmpty(rung.Label))
                {
                    string labelToInsert = rung.Label;
                    // A "%L" label gets a colon, so "%L5" is inserted as "%L5:", while any other
                    // label is inserted unchanged; either way it becomes instruction 0.
                    if (rung.Label.StartsWith("%L"))
                    {
                        labelToInsert += ":";
                    }

                    newIlProgram.InsertMainInstruction(0, new LadderInstruction(labelToInsert, true));
                }

                // The highest label id in use is read before the diff and passed to the
                // comparator.
                int maxLabelId = ProjectDescriptorUtils.GetMaxLabelUsed(CurrentProject);

                // Both the old compiled lines and the new instructions go through the instruction
                // parser for this rung, so the diff compares parsed forms on both sides. One IL
                // line can yield several compiled instructions.
                foreach (string instruction in rung.Entity.CompiledInstructionList)
                {
                    oldInstructions.AddRange(ServiceLocator.Current.GetInstance<IInstructionParserEngine>().Run(rung, instruction).CompiledInstructions);
                }

                foreach (LadderInstruction instruction in newIlProgram.Instructions)
                {
                    newInstructions.AddRange(ServiceLocator.Current.GetInstance<IInstructionParserEngine>().Run(rung, instruction.Instruction).CompiledInstructions);
                }

                int modifiedRungSize;
                List<InstructionModification> changes;
                // An empty old list means the rung has no compiled code yet, so it is diffed as
                // AddLadderRung against an empty list; otherwise it is diffed as UpdateLadderRung.
                // modifiedRungSize is later passed to the send call.
                if (oldInstructions.Any())
                {
                    changes = ProgramComparator.ComputeLadderChanges(
                        TransactionType.UpdateLadderRung,
                        oldInstructions,
                        newInstructions,
                        true,
                        maxLabelId,
                        out modifiedRungSize);
                }
                else
                {
                    changes = ProgramComparator.ComputeLadderChanges(
                        TransactionType.AddLadderRung,
                        new List<string>(),
                        newInstructions,
                        true,
                        maxLabelId,
                        out modifiedRungSize);
                }

                // The size delta is passed with the changes: 6 old and 9 new instructions give 3,
                // and a shrinking rung gives a negative value. A refusal returns without setting
                // the rung's flags here.
                if (!CanModifyProgramOnline(
                    rung,
                    changes,
                    newInstructions.Count - oldInstructions.Count))
                {
                    return;
                }

                IUndoManager undoManager = ServiceLocator.Current.GetInstance<IUndoManager>();
                undoManager.ClearStack(); // We don't want the undo manager to interfere with online changes
                // DoWork fills lastChangeIndex through the out argument of the send, and the
                // completion handler reads it. It stays -1 if no send ran.
                int lastChangeIndex = -1;

                // Progress reported by this worker is forwarded to UpdateProgress by the
                // ProgressChanged handler below.
                BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
                worker.DoWork += (s, e) =>
                    {
                        IEnumerable<InstructionModification> changesToSend = changes;

                        // When rungToSelect belongs to a different POU than the edited rung, the
                        // changes are remapped to that rung's entities before they are converted.
                        if (rungToSelect != null && rung.Pou.Id != rungToSelect.PouController.Pou.Id)
                        {
                            changesToSend = ChangeRungEntitiesForOtherRungOfChanges(changes, rungToSelect);
                        }

                        // Convert internal changes to general changes
                        IEnumerable<IEntityOnlineChange> changesToApply = ConvertTempToEntityChanges(changesToSend).ToList();

                        bool sent;
                        // When a user function is deleted, the online metadata lists the POUs
                        // whose UDFB instances go away. The edited rung's POU is always listed,
                        // and protected POUs are listed without inspection.
                        if (changesToApply.Any(x => x is UserFunctionDeleteOnlineChange))
                        {
                            // Remove addresses used and not set - Keep usefull ones
                            // Case is handled above for instance UDFB and program UDFB
                            // Remaining case is when a calling UDFB (a program or a UDFB) have a non empty UDFB instance which is not used in ladder.
                            // In this case, it will be removed on plc and on controller side (even if not associated to any connector)

                            List<string> listPouWithInstanceToDelete = new List<string>();
                            listPouWithInstanceToDelete.Add(rung.PouController.Name);
                            IEnumerable<string> listUsedUdfbInstance = null;

                            foreach (ProgramOrganizationUnits pou in CurrentProject.SoftwareConfiguration.ProgramPous)
                            {
                                if (pou.IsProtected)
                                {
                                    // Cannot check!!!
                                    listPouWithInstanceToDelete.Add(pou.Name);
                                }
                                else
                                {
                                    // The used-instance list of the edited rung's POU is computed
                                    // once, on the first unprotected POU, and reused for every
                                    // later POU.
                                    if (listUsedUdfbInstance == null)
                                    {
                                        listUsedUdfbInstance = _indexService.ListUsedUdfbInstance(rung.PouController);
                                    }

                                    // Get other debug message reporting errors
                                    List<string> instancesDeleted = _programValidationService.GetUdfbUnusedAddresses(
                                        _programController.GetPouController(pou) as UserFunctionPouController,
                                        listUsedUdfbInstance);
                                    if (instancesDeleted.Any())
                                    {
                                        listPouWithInstanceToDelete.Add(pou.Name);
                                    }
                                }
                            }

                            // The 20 percent progress step is reported only on the
                            // user-function-delete branch.
                            worker.ReportProgress(20);

                            // Online metadata is built only when the used-instance list is
                            // non-empty; otherwise null is sent, as in the plain branch below.
                            sent = _codeGeneratorService.UpdateOnlineIlLadderRung(
                                changesToApply,
                                listUsedUdfbInstance.Any()
                                    ? MetadatasHelper.BuildOnlineMetaData(CurrentProject, _programValidationService, _indexService, listPouWithInstanceToDelete)
                                    : null,
                                modifiedRungSize,
                                _managementLevelService.GetCatalogVersionFromMntLevel(CurrentProject.ManagementLevel),
                                true,
                                rung.PouController.Name,
                                rung.LocalId,
                                out lastChangeIndex);
                        }
                        else
                        {
                            sent = _codeGeneratorService.UpdateOnlineIlLadderRung(
                                changesToApply,
                                null,
                                modifiedRungSize,
                                _managementLevelService.GetCatalogVersionFromMntLevel(CurrentProject.ManagementLevel),
                                true,
                                rung.PouController.Name,
                                rung.LocalId,
                                out lastChangeIndex);
                        }

                        var sendResult = new ActionResult();
                        // A failed send becomes a failed ActionResult carrying the UnableToSend
                        // message, and it reaches the completion handler through e.Result.
                        if (!sent)
                        {
                            sendResult.SetFailure(Event.RuntimeCallFailed, LocalizationResources.OnlineModification_ConfirmMessage_UnableToSend);
                        }

                        e.Result = sendResult;
                    };
                worker.RunWorkerCompleted += (sender, e) =>
                    {
                        // The completion handler runs inside PerformedCatchOperation. It first
                        // releases the lock taken by LockOperation before the worker started.
                        this._onlineChangelastChangeIndex = lastChangeIndex;
                        UnhandledExceptionHeadlessManager.PerformedCatchOperation(
                            "Send ladder changes: done",
                            () =>
                                {
                                    UnlockOperation();
                                    this.LogDebug(string.Format("<<< Send ladder changes End {0} >>>", rung.RungIndex));
                                    var actionResult = new ActionResult();
                                    // A cancelled worker provides no result, so this branch builds
                                    // its own failure with the cancellation message.
                                    if (e.Cancelled)
                                    {
                                        actionResult.SetFailure(Event.RuntimeCallFailed, LocalizationResources.ModificationsCancelledMessage);
                                        AsyncHelper.TestActionResult(actionResult, false);
                                    }
                                    else
                                    {
                                        actionResult = e.Result as ActionResult;
                                        AsyncHelper.TestActionResult(actionResult, false);
                                        AsyncHelper.ExecuteActionInMainThread(
                                            () =>
                                                {
                                                    // On failure the rung is marked invalid rather than
                                                    // pending, the errors are shown on the rung view and
                                                    // through the error reporter, and every local
                                                    // modification of the rung's POU is undone.
                                                    if (!actionResult.Success)
                                                    {
                                                        rung.RungViewModel.HasPendingChanges = false;
                                                        rung.RungViewModel.HasInvalidChanges = true;
                                                        errorAlreadyDisplayed = true;
                                                        rung.AttachedView.DisplayOnlineModificationErrors(((ITemporaryActionResult)actionResult).UserMessages);
                                                        var updateRungErrorReporter = ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleOnlineDebugging.IUpdateRungErrorReporter>();
                                                        updateRungErrorReporter.DisplayOnlineModificationErrors();

                                                        // Undo all partial modifications done by run time
                                                        ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Business.Services.IModelUpdaterService>().UndoLocally(rung.PouController.Pou.Id);
                                                        return;
                                                    }

                                                    rung.Entity.HasOnlineChanges = true;

                                                    // Only the first service of the model updater plugin
                                                    // is consulted. The rung is recorded as locally
                                                    // modified only when that service is an
                                                    // ILadderRungModelUpdater.
                                                    ILadderRungModelUpdater ladderRungModelUpdater = _modelUpdaterServicePlugin.Services.FirstOrDefault() as ILadderRungModelUpdater;
                                                    if (ladderRungModelUpdater != null)
                                                    {
                                                        ladderRungModelUpdater.RungsOnLocalModifications.Add(Tuple.Create(rung.PouController.Pou.Id, rung.LocalId));
                                                        listModifiedRungs.Add(Tuple.Create(rung.PouController.Pou.Id, rung.LocalId));
                                                    }

                                                    RungEntity idlLadderRung = rung.Entity;
                                                    // The entity accepts the online changes up to the
                                                    // index returned by the send. The initial and
                                                    // compiled lists are then refreshed from the
                                                    // accepted instruction lines, so the next edit is
                                                    // diffed against this state.
                                                    idlLadderRung.AcceptOnlineChanges(lastChangeIndex);

                                                    rung.InitialInstructionLineList = CreateStringListWithInstructionLines(idlLadderRung.InstructionLines);
                                                    rung.Entity.CompiledInstructionList.Clear();
                                                    idlLadderRung.InstructionLines.ToList().ForEach(item => rung.Entity.CompiledInstructionList.Add(item.InstructionLine));
                                                    UnSubscribeRungEntity(rung.Entity);
                                                    SubscribeRungEntity(rung.Entity);
                                                    rung.RungViewModel.HasInvalidChanges = false;
                                                    rung.RungViewModel.HasPendingChanges = false;
                                                    // The PLC bridge program and the metadata
                                                    // synchronization are updated only after the rung
                                                    // flags have been cleared.
                                                    PlcBridgeProcedures.UpdateApplicationProgram(rung, idlLadderRung);
                                                    AnalyseMetadataSynchronization();
                                                    if (rung.AttachedView != null)
                                                    {
                                                        rung.AttachedView.DisplayCompilationModificationMessages();
                                                    }
                                                });

                                        _indexService.CommitLastIndexes();
                                    }

                                    // The completion action runs on the main thread after
                                    // cancellation, failure or success.
                                    if (onCompletedAction != null)
                                    {
                                        AsyncHelper.ExecuteActionInMainThread(onCompletedAction, true);
                                    }
                                });
                    };

                worker.ProgressChanged +=
                    (s, e) => this.UpdateProgress(new ProgressChangeEventArgs(e.ProgressPercentage, ProgressMode.Normal));

                // Operations stay locked from here until the worker's completion handler calls
                // UnlockOperation.
                LockOperation(true);
                // Start the asynchronous operation.
                worker.RunWorkerAsync();
            }
            else
            {
                // The message is chosen in order: conversion errors first, then the UDFB instance
                // flag, then the global instance flag, and finally TooComplexLadder for a
                // conversion that failed without listing errors.
                rung.RungViewModel.HasInvalidChanges = true;

                if (rung.AttachedView != null)
                {
                    if (newIlProgram.Errors.Any())
                    {
                        rung.AttachedView.DisplayOnlineModificationErrors(
                            newIlProgram.Errors.Select(e => e.Message).ToList(),
                            false);
                    }
                    else
                    {
                        if (tempModifiedUDFBInstance)
                        {
                            rung.AttachedView.DisplayOnlineModificationErrors(
                                new List<string> { LocalizationResources.CantRemoveLastUdfbInstance },
                                false);
                        }
                        else if (tempModifiedGlobalInstance)
                        {
                            rung.AttachedView.DisplayOnlineModificationErrors(
                                new List<string> { LocalizationResources.CantRemoveLastGlobalInstance },
                                false);
                        }
                        else
                        {
                            rung.AttachedView.DisplayOnlineModificationErrors(
                                new List<string> { LocalizationResources.LadderToIlConversionError_TooComplexLadder },
                                false);
                        }
                    }
                }

                // On this rejection path, UnlockOperation and the completion action run only when
                // a completion action was supplied.
                if (onCompletedAction != null)
                {
                    UnlockOperation();
                    AsyncHelper.ExecuteActionInMainThread(onCompletedAction, true);
                }
            }
        }
    }
}
