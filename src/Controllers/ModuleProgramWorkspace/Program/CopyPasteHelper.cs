/*
 * Builds clipboard snapshots of selected rungs, POUs or watch lists and writes their contents back
 * into the open project on paste. Each Extract method wraps its selection in a ProgramCopyPaste
 * subtype. ExtractRungInformations adds the function blocks, constants and symbolized objects the
 * rungs use. FillUserFunctionBlockDefinitionPous then attaches the user function and function
 * block definitions they call, following nested calls. On paste, RestoreProgramCopyPaste applies
 * symbols, constant values, function block settings and user POUs in that order, as chosen in a
 * ProgramOptionViewModel. RegisterFutureUserFunctionBlocks can announce the UDFBs about to be
 * created to the instruction validator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using DescriptorValidationHelper = JaldeMex.Automation.SoMachineBasic.Business.Helpers.DescriptorValidationHelper;
using DeviceBasedLadderElementViewModel = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels.DeviceBasedLadderElementViewModel;
using LadderBinaryInstructionViewModel = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels.LadderBinaryInstructionViewModel;
using SymbolValidationHelper = JaldeMex.Automation.SoMachineBasic.Business.Helpers.SymbolValidationHelper;
using UdfController = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction.UserFunctionPouController;
using WatchListHelper = JaldeMex.Automation.SoMachineBasic.Business.Helpers.WatchListHelper;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    /// <summary>
    /// Has no fields; every method works only on its arguments, on SoMachineBasicContext.Instance
    /// and on services resolved through ServiceLocator.Current.
    /// </summary>
    public static class CopyPasteHelper
    {
        #region Copy functions

        /// <summary>
        /// Copies a rung selection. Each rung's Entity goes into Rungs and the rung's referenced
        /// objects are gathered into the same container, so objects shared by several rungs are
        /// stored once.
        /// </summary>
        public static RungCopyPaste ExtractRungCopyPaste(ProjectDescriptor projectDescriptor, List<RungController> rungs)
        {
            RungCopyPaste rungCopyPaste = new RungCopyPaste();
            rungCopyPaste.ProjectId = projectDescriptor.ProjectId;

            foreach (RungController rung in rungs)
            {
                rungCopyPaste.Rungs.Add(rung.Entity);

                ExtractRungInformations(rung, rungCopyPaste);
            }

            // Called last in every Extract method because it reads the container's RungEntities
            // and walks the user POU controllers, so the rung content must already be in place.
            FillUserFunctionBlockDefinitionPous(projectDescriptor, rungCopyPaste);

            return rungCopyPaste;
        }

        /// <summary>
        /// Copies a mixed selection of MAST POUs and sorts IL/ladder POUs by their position
        /// relative to grafcet POUs. For example, [IL A, Grafcet G, IL B] yields FirstPous [A],
        /// GrafcetPous [G], LastPous [B], while [IL A, IL B] with no grafcet puts both in
        /// FirstPous. Controllers that are neither IlLadderController nor GrafcetController are
        /// skipped.
        /// </summary>
        public static MastPouCopyPaste ExtractMastPouCopyPaste(ProjectDescriptor projectDescriptor, List<PouController> pous)
        {
            MastPouCopyPaste mastPouCopyPaste = new MastPouCopyPaste();
            mastPouCopyPaste.ProjectId = projectDescriptor.ProjectId;

            for (int i = 0; i < pous.Count; ++i)
            {
                var ilLadderPouController = pous[i] as IlLadderController;
                if (ilLadderPouController != null)
                {
                    // GrafcetPous is empty until the first grafcet controller in list order is
                    // met, so list order decides whether an IL/ladder POU counts as coming before
                    // or after the grafcet.
                    if (!mastPouCopyPaste.GrafcetPous.Any())
                    {
                        mastPouCopyPaste.FirstPous.Add(ilLadderPouController.Pou);

                        foreach (RungController rung in ilLadderPouController.Rungs)
                        {
                            ExtractRungInformations(rung, mastPouCopyPaste);
                        }
                    }
                    else
                    {
                        mastPouCopyPaste.LastPous.Add(ilLadderPouController.Pou);

                        foreach (RungController rung in ilLadderPouController.Rungs)
                        {
                            ExtractRungInformations(rung, mastPouCopyPaste);
                        }
                    }

                    // Skips the grafcet test below for a controller already handled as IL/ladder.
                    continue;
                }

                var grafcetController = pous[i] as GrafcetController;
                if (grafcetController != null)
                {
                    mastPouCopyPaste.GrafcetPous.Add(grafcetController.Pou);

                    // Only the grafcet's IlLadderController elements supply rungs to scan. Any
                    // other element controllers contribute nothing beyond the grafcet Pou itself.
                    var ilLadderPouControllers = grafcetController.GrafcetElementControllers.OfType<IlLadderController>();
                    foreach (IlLadderController ilLadderPouStepController in ilLadderPouControllers)
                    {
                        foreach (RungController rung in ilLadderPouStepController.Rungs)
                        {
                            ExtractRungInformations(rung, mastPouCopyPaste);
                        }
                    }
                }
            }

            FillUserFunctionBlockDefinitionPous(projectDescriptor, mastPouCopyPaste);

            return mastPouCopyPaste;
        }

        /// <summary>
        /// Copies IL/ladder MAST POUs without their instance-initialisation rungs. The stored POU
        /// is a pruned clone, and rungs flagged IsInitTemplateFunctionBlocks are also left out of
        /// the object scan.
        /// </summary>
        public static MastIlLadderPouCopyPaste ExtractMastIlLadderPouCopyPaste(ProjectDescriptor projectDescriptor, List<IlLadderController> pous)
        {
            MastIlLadderPouCopyPaste mastIlLadderPouCopyPaste = new MastIlLadderPouCopyPaste();
            mastIlLadderPouCopyPaste.ProjectId = projectDescriptor.ProjectId;

            foreach (IlLadderController ilLadderController in pous)
            {
                // The pruning runs on the clone returned by Clone. If that clone is not an
                // IlLadderPou, no POU is stored for this controller, but its rungs are still
                // scanned below.
                var ilLadderPou = ilLadderController.Pou.Clone() as IlLadderPou;
                if (ilLadderPou != null)
                {
                    // Removing all rungs who contains INIT_INSTANCES in first line of instruction 
                    // and the 3rd rung who contain only lad discrete
                    for (int i = ilLadderPou.RungEntities.Count - 1; i >= 0; i--)
                    {
                        // Walking from the last index down means RemoveAt never shifts an entry
                        // that has not been visited yet.
                        RungEntity rung = ilLadderPou.RungEntities[i];

                        // A rung is kept only when none of its instruction lines is exactly
                        // "INIT_INSTANCES" and none of its ladder elements is lad_Discrete. If
                        // either test hits, the continue is skipped and the rung is removed.
                        if (!rung.InstructionLines.Any(line => line.InstructionLine == "INIT_INSTANCES"))
                        {
                            if (!rung.LadderElements.Any(l => l.ElementType == ProgramElementTypes.lad_Discrete))
                            {
                                continue;
                            }
                        }

                        ilLadderPou.RungEntities.RemoveAt(i);
                    }

                    mastIlLadderPouCopyPaste.Pous.Add(ilLadderPou);
                }

                foreach (RungController rung in ilLadderController.Rungs)
                {                   
                    // Init-template rungs are left out, so function blocks referenced only there
                    // are not collected into the copy.
                    if (!rung.IsInitTemplateFunctionBlocks)
                    {
                        ExtractRungInformations(rung, mastIlLadderPouCopyPaste);
                    }
                }
            }

            FillUserFunctionBlockDefinitionPous(projectDescriptor, mastIlLadderPouCopyPaste);

            return mastIlLadderPouCopyPaste;
        }

        /// <summary>
        /// Copies grafcet POUs. For each one, only the rungs of its IL/ladder step controllers are
        /// scanned for referenced objects.
        /// </summary>
        public static MastGrafcetPouCopyPaste ExtractMastGrafcetPouCopyPaste(ProjectDescriptor projectDescriptor, List<GrafcetController> pous)
        {
            MastGrafcetPouCopyPaste mastGrafcetPouCopyPaste = new MastGrafcetPouCopyPaste();
            mastGrafcetPouCopyPaste.ProjectId = projectDescriptor.ProjectId;

            foreach (GrafcetController grafcetController in pous)
            {
                mastGrafcetPouCopyPaste.GrafcetPous.Add(grafcetController.Pou);

                var ilLadderPouControllers = grafcetController.GrafcetElementControllers.OfType<IlLadderController>();
                foreach (IlLadderController ilLadderPouStepController in ilLadderPouControllers)
                {
                    foreach (RungController rung in ilLadderPouStepController.Rungs)
                    {
                        ExtractRungInformations(rung, mastGrafcetPouCopyPaste);
                    }
                }
            }

            FillUserFunctionBlockDefinitionPous(projectDescriptor, mastGrafcetPouCopyPaste);

            return mastGrafcetPouCopyPaste;
        }

        /// <summary>
        /// Copies event POUs. The direct cast throws InvalidCastException if a controller's Pou is
        /// not an EventPou, so callers must pass only event POU controllers.
        /// </summary>
        public static EventPouCopyPaste ExtractEventPouCopyPaste(ProjectDescriptor projectDescriptor, List<IlLadderController> pous)
        {
            EventPouCopyPaste eventPouCopyPaste = new EventPouCopyPaste();
            eventPouCopyPaste.ProjectId = projectDescriptor.ProjectId;

            foreach (IlLadderController ilLadderController in pous)
            {
                eventPouCopyPaste.EventPous.Add((EventPou)ilLadderController.Pou);

                foreach (RungController rung in ilLadderController.Rungs)
                {
                    ExtractRungInformations(rung, eventPouCopyPaste);
                }
            }

            FillUserFunctionBlockDefinitionPous(projectDescriptor, eventPouCopyPaste);

            return eventPouCopyPaste;
        }

        /// <summary>
        /// Same shape as the event variant. Every controller's Pou must be a PeriodicPou or the
        /// cast throws.
        /// </summary>
        public static PeriodicPouCopyPaste ExtractPeriodicPouCopyPaste(ProjectDescriptor projectDescriptor, List<IlLadderController> pous)
        {
            PeriodicPouCopyPaste periodicPouCopyPaste = new PeriodicPouCopyPaste();
            periodicPouCopyPaste.ProjectId = projectDescriptor.ProjectId;

            foreach (IlLadderController ilLadderController in pous)
            {
                periodicPouCopyPaste.PeriodicPous.Add((PeriodicPou)ilLadderController.Pou);

                foreach (RungController rung in ilLadderController.Rungs)
                {
                    ExtractRungInformations(rung, periodicPouCopyPaste);
                }
            }

            FillUserFunctionBlockDefinitionPous(projectDescriptor, periodicPouCopyPaste);

            return periodicPouCopyPaste;
        }

        /// <summary>
        /// Same shape as the event variant. Every controller's Pou must be a FreePou or the cast
        /// throws.
        /// </summary>
        public static FreePouCopyPaste ExtractFreePouCopyPaste(ProjectDescriptor projectDescriptor, List<IlLadderController> pous)
        {
            FreePouCopyPaste freePouCopyPaste = new FreePouCopyPaste();
            freePouCopyPaste.ProjectId = projectDescriptor.ProjectId;

            foreach (IlLadderController ilLadderController in pous)
            {
                freePouCopyPaste.FreePous.Add((FreePou)ilLadderController.Pou);

                foreach (RungController rung in ilLadderController.Rungs)
                {
                    ExtractRungInformations(rung, freePouCopyPaste);
                }
            }

            FillUserFunctionBlockDefinitionPous(projectDescriptor, freePouCopyPaste);

            return freePouCopyPaste;
        }

        /// <summary>
        /// Copies user function POUs. Every controller's Pou must be a UserFunctionPou or the cast
        /// throws, and functions called from these rungs are attached as definitions at the end.
        /// </summary>
        public static UserFunctionPouCopyPaste ExtractUserFunctionPouCopyPaste(ProjectDescriptor projectDescriptor, List<IlLadderController> pous)
        {
            UserFunctionPouCopyPaste userFunctionPouCopyPaste = new UserFunctionPouCopyPaste();
            userFunctionPouCopyPaste.ProjectId = projectDescriptor.ProjectId;

            foreach (IlLadderController ilLadderController in pous)
            {
                userFunctionPouCopyPaste.UserFunctionPous.Add((UserFunctionPou)ilLadderController.Pou);

                foreach (RungController rung in ilLadderController.Rungs)
                {
                    ExtractRungInformations(rung, userFunctionPouCopyPaste);
                }
            }

            FillUserFunctionBlockDefinitionPous(projectDescriptor, userFunctionPouCopyPaste);

            return userFunctionPouCopyPaste;
        }

        /// <summary>
        /// Copies user function block POUs. Every controller's Pou must be a UserFunctionBlockPou
        /// or the cast throws.
        /// </summary>
        public static UserFunctionBlockPouCopyPaste ExtractUserFunctionBlockCopyPaste(ProjectDescriptor projectDescriptor, List<IlLadderController> pous)
        {
            UserFunctionBlockPouCopyPaste userFunctionBlockPouCopyPaste = new UserFunctionBlockPouCopyPaste();
            userFunctionBlockPouCopyPaste.ProjectId = projectDescriptor.ProjectId;

            foreach (IlLadderController ilLadderController in pous)
            {
                userFunctionBlockPouCopyPaste.UserFunctionBlockPous.Add((UserFunctionBlockPou)ilLadderController.Pou);

                foreach (RungController rung in ilLadderController.Rungs)
                {
                    ExtractRungInformations(rung, userFunctionBlockPouCopyPaste);
                }
            }

            FillUserFunctionBlockDefinitionPous(projectDescriptor, userFunctionBlockPouCopyPaste);

            return userFunctionBlockPouCopyPaste;
        }

        /// <summary>
        /// Copies watch lists together with the symbols and comments of the addresses they watch.
        /// Watch lists have no rungs, so FillUserFunctionBlockDefinitionPous is not called here.
        /// </summary>
        public static WatchListCopyPaste ExtractWatchListCopyPaste(ProjectDescriptor projectDescriptor, IEnumerable<WatchListEntity> watchListEntities)
        {
            WatchListCopyPaste watchListCopyPaste = new WatchListCopyPaste();
            watchListCopyPaste.ProjectId = projectDescriptor.ProjectId;

            // Materialized once because the sequence is enumerated twice, once for the entity list
            // and once for the symbol scan.
            var localWatchListEntities = watchListEntities.ToList();

            foreach (var watchListEntity in localWatchListEntities)
            {
                watchListCopyPaste.WatchListEntities.Add(watchListEntity);
            }

            ExtractWatchListInformations(localWatchListEntities, watchListCopyPaste);

            return watchListCopyPaste;
        }

        /// <summary>
        /// Turns every address watched in the lists into a CustomSymbol entry when the PLC object
        /// at that address has a symbol or a comment. Addresses that resolve to no object are
        /// ignored.
        /// </summary>
        private static void ExtractWatchListInformations(IEnumerable<WatchListEntity> watchListEntities, ProgramCopyPaste programCopyPaste)
        {
            List<string> usedAddresses = new List<string>();

            foreach (var watchList in watchListEntities)
            {
                foreach (var watchListItem in watchList.WatchListItemEntities)
                {
                    usedAddresses.Add(watchListItem.Address);
                }
            }

            // usedAddresses can hold the same address more than once. A repeat resolves to the
            // same object and is rejected by the All check below.
            foreach (string usedAddress in usedAddresses)
            {
                var plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(usedAddress, true, true);
                if (plcObject != null)
                {
                    string address = plcObject.Address;
                    string symbol = plcObject.Symbol;
                    string comment = plcObject.Comment;

                    if (!string.IsNullOrEmpty(symbol) || !string.IsNullOrEmpty(comment))
                    {
                        // An entry blocks the new one if it has the same non-empty address or the
                        // same non-empty symbol. Empty fields on existing entries never match. For
                        // example, an entry {%M1, Start} blocks both {%M1, Go} and {%M2, Start}.
                        if (programCopyPaste.CustomSymbols.All(c => (string.IsNullOrEmpty(c.Address) || c.Address != address) && (string.IsNullOrEmpty(c.Symbol) || c.Symbol != symbol)))
                        {
                            // Index is the count before the add, so entries are numbered 0, 1, 2
                            // in discovery order.
                            programCopyPaste.CustomSymbols.Add(new CustomSymbol
                                                               {
                                                                   Address = address,
                                                                   Symbol = symbol,
                                                                   Comment = comment,
                                                                   Index = programCopyPaste.CustomSymbols.Count
                                                               });
                        }
                    }
                }
            }
        }

        #endregion

        #region Paste functions

        /// <summary>
        /// Applies a pasted copy to the project in a fixed order: symbols, constant values,
        /// function block settings, then user function and function block POUs. Each step first
        /// checks its own option in programOptionViewModel.
        /// </summary>
        public static void RestoreProgramCopyPaste(ProgramCopyPaste programCopyPaste, ProgramOptionViewModel programOptionViewModel)
        {
            RestoreSymbols(programCopyPaste, programOptionViewModel.SymbolsOptionViewModel);

            RestoreConstants(programCopyPaste, programOptionViewModel.ConstantsOptionViewModel);

            RestoreFunctionBlockConfiguration(programCopyPaste, programOptionViewModel.FunctionBlocksOptionViewModel);

            RestoreAllGenericFunctionPous(programCopyPaste, programOptionViewModel);
        }

        /// <summary>
        /// Associates each copied symbol and comment with its address, provided the symbols option
        /// is active. Symbols that are keywords, have invalid syntax or are longer than 32
        /// characters are skipped entirely.
        /// </summary>
        private static void RestoreSymbols(ProgramCopyPaste programCopyPaste, BooleanOptionViewModel symbolOptionViewModel)
        {
            if (symbolOptionViewModel.IsActive)
            {
                foreach (CustomSymbol customSymbol in programCopyPaste.CustomSymbols)
                {
                    // All three checks must pass. A keyword, a badly formed name or a name over 32
                    // characters causes the entry to be dropped, with no renaming attempted.
                    if (!ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsKeyWord(customSymbol.Symbol)
                        && SymbolValidationHelper.IsValidSyntaxForSymbol(customSymbol.Symbol) && customSymbol.Symbol.Length <= 32)
                    {
                        // Dissociate a symbol already associated to the same address of our symbol
                        if (DescriptorValidationHelper.IsAlreadySymbolized(customSymbol.Address))
                        {
                            SoMachineBasicContext.Instance.PlcObjects.DissociateSymbolAndComment(customSymbol.Address);
                        }

                        // We rename the symbol if a symbol already exists
                        if (SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(customSymbol.Symbol))
                        {
                            // Each candidate name is built from the original symbol plus a
                            // counter, never from the previous candidate. If "Motor" and "Motor_0"
                            // are taken, the candidates are "Motor_0" and then "Motor_1", and
                            // "Motor_1" is chosen.
                            string symbol = customSymbol.Symbol;

                            int i = 0;
                            // Stops at the first free candidate or once the candidate is longer
                            // than 32 characters.
                            while (SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(symbol) && symbol.Length <= 32)
                            {
                                symbol = string.Format("{0}_{1}", customSymbol.Symbol, i++);
                            }

                            // When no free name was found, customSymbol.Symbol stays unchanged.
                            // Otherwise the CustomSymbol in the copy itself is renamed, so later
                            // readers of programCopyPaste see the new name.
                            if (!SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(symbol))
                            {
                                customSymbol.Symbol = symbol;
                            }
                        }

                        // Runs for every entry that passed the checks above, with either the
                        // original or the renamed symbol.
                        SoMachineBasicContext.Instance.PlcObjects.Associate(customSymbol.Address, customSymbol.Symbol, customSymbol.Comment);
                    }
                }
            }
        }

        /// <summary>
        /// Copies constant values into constants already in the project at the same addresses,
        /// provided the constants option is active. Copied constants with no matching object are
        /// skipped, and none are created.
        /// </summary>
        private static void RestoreConstants(ProgramCopyPaste programCopyPaste, BooleanOptionViewModel constantOptionViewModel)
        {
            if (constantOptionViewModel.IsActive)
            {
                foreach (ConstantWord constantWord in programCopyPaste.ConstantWords)
                {
                    // The "as" cast also skips an address that resolves to an object of another
                    // type.
                    var existingConstantWord = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(constantWord.Address, false, true) as ConstantWord;
                    if (existingConstantWord != null)
                    {
                        existingConstantWord.Value = constantWord.Value;
                        // The refresh uses the Index stored in the copied constant, not the Index
                        // of the project object.
                        MemoryManagementHelper.RefreshMemoryAfterWordEdition(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration, constantWord.Index, true, true, true);
                    }
                }

                foreach (ConstantDoubleWord constantDoubleWord in programCopyPaste.ConstantDoubleWords)
                {
                    var existingConstantDoubleWord = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(constantDoubleWord.Address, false, true) as ConstantDoubleWord;
                    if (existingConstantDoubleWord != null)
                    {
                        existingConstantDoubleWord.Value = constantDoubleWord.Value;
                        MemoryManagementHelper.RefreshMemoryAfterDoubleWordEdition(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration, constantDoubleWord.Index, true, true);
                    }
                }

                foreach (ConstantFloat constantFloat in programCopyPaste.ConstantMemoryFloats)
                {
                    var existingConstantFloat = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(constantFloat.Address, false, true) as ConstantFloat;
                    if (existingConstantFloat != null)
                    {
                        existingConstantFloat.Value = constantFloat.Value;
                        MemoryManagementHelper.RefreshMemoryAfterMemoryFloatEdition(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration, constantFloat.Index, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the pasted settings of each copied function block into the project object at the
        /// same address, provided the option is active. The target keeps its own symbol and
        /// comment.
        /// </summary>
        private static void RestoreFunctionBlockConfiguration(ProgramCopyPaste programCopyPaste, BooleanOptionViewModel functionBlockOptionViewModel)
        {
            if (functionBlockOptionViewModel.IsActive)
            {
                // The type argument on the first Concat makes the chain a sequence of
                // BasePlcObject, so all the block lists can be joined into one loop.
                foreach (var plcObject in programCopyPaste.GenericFunctionBlocks
                                                          .Concat<BasePlcObject>(programCopyPaste.Timers)
                                                          .Concat(programCopyPaste.MessageBlocks)
                                                          .Concat(programCopyPaste.Counters)
                                                          .Concat(programCopyPaste.Drums)
                                                          .Concat(programCopyPaste.ShiftBitRegisters)
                                                          .Concat(programCopyPaste.StepCounters)
                                                          .Concat(programCopyPaste.FastCounters)
                                                          .Concat(programCopyPaste.Pids)
                                                          .Concat(programCopyPaste.Registers))
                {
                    // Blocks whose address has no object in the project are skipped.
                    var currentPlcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(plcObject.Address, false, true);
                    if (currentPlcObject != null)
                    {
                        // Saved before Load and written back at the end. Whatever Load does to
                        // these fields, the target keeps its own symbol and comment.
                        string symbol = currentPlcObject.Symbol;
                        string comment = currentPlcObject.Comment;

                        // For fast counters, schedule blocks, drums, PIDs and data logging blocks,
                        // the usage update runs once with false before Load and once with true
                        // after it. Both the configuration being replaced and the loaded one
                        // therefore pass through IoUsageHelper.
                        var currentFastCounter = currentPlcObject as FastCounter;
                        if (currentFastCounter != null)
                        {
                            IoUsageHelper.UpdateFastCounterUsages(currentFastCounter, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, false);
                        }

                        var currentScheduleBlock = currentPlcObject as ScheduleBlock;
                        if (currentScheduleBlock != null)
                        {
                            IoUsageHelper.UpdateScheduleBlockUsages(currentScheduleBlock, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, false);
                        }

                        var currentDrum = currentPlcObject as Drum;
                        if (currentDrum != null)
                        {
                            IoUsageHelper.UpdateDrumUsages(currentDrum, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, false);
                        }

                        var currentPid = currentPlcObject as Pid;
                        if (currentPid != null)
                        {
                            IoUsageHelper.UpdatePidUsages(currentPid, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, false);
                        }

                        var currentDataLoggingBlock = currentPlcObject as DataLoggingBlock;
                        if (currentDataLoggingBlock != null)
                        {
                            IoUsageHelper.UpdateDataLoggingBlockUsages(currentDataLoggingBlock, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, false);
                        }

                        // Copies the pasted block's settings onto the existing object, which stays
                        // the same instance.
                        currentPlcObject.Load(plcObject);

                        // The second half of each usage pair runs on the same object after Load,
                        // so it sees the loaded configuration.
                        if (currentFastCounter != null)
                        {
                            IoUsageHelper.UpdateFastCounterUsages(currentFastCounter, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, true);
                        }

                        if (currentScheduleBlock != null)
                        {
                            IoUsageHelper.UpdateScheduleBlockUsages(currentScheduleBlock, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, true);
                        }

                        if (currentDrum != null)
                        {
                            IoUsageHelper.UpdateDrumUsages(currentDrum, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, true);
                        }

                        if (currentPid != null)
                        {
                            IoUsageHelper.UpdatePidUsages(currentPid, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, true);
                        }

                        if (currentDataLoggingBlock != null)
                        {
                            IoUsageHelper.UpdateDataLoggingBlockUsages(currentDataLoggingBlock, ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects, true);
                        }

                        // Puts back the values saved before Load.
                        currentPlcObject.Symbol = symbol;
                        currentPlcObject.Comment = comment;
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload with no directly added UDFB POUs.
        /// </summary>
        public static void RegisterFutureUserFunctionBlocks(ProgramCopyPaste programCopyPaste, ProgramOptionViewModel programOptionViewModel)
        {
            RegisterFutureUserFunctionBlocks(programCopyPaste, programOptionViewModel, new List<UserFunctionBlockPou>());
        }

        /// <summary>
        /// Rebuilds the validator's list of UDFBs that are about to be created, using the names
        /// they will have after the paste. The list covers new UDFBs the user chose to create,
        /// renamed copies for name conflicts, and directly added POUs. Every entry is a clone, so
        /// renaming it leaves the definitions in programCopyPaste untouched.
        /// </summary>
        public static void RegisterFutureUserFunctionBlocks(ProgramCopyPaste programCopyPaste, ProgramOptionViewModel programOptionViewModel, IEnumerable<UserFunctionBlockPou> directlyAddedUdfbPous)
        {
            // Cleared before the list is rebuilt from the current options.
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().ClearFutureUserFunctionBlocks();
            var futureUdfbs = new List<UserFunctionBlockPou>();

            foreach (var optionVm in programOptionViewModel.NewPousOptionViewModel.OfType<NewUdfbOptionViewModel>().Where(u => u.CreateNewPou))
            {
                // Looks up the definition by the name it had when copied. The clone then takes the
                // name chosen in the option, PouName.
                var udfb = programCopyPaste.UserFunctionBlockDefinitionPous.SingleOrDefault(u => u.UserFunctionBlockPou.Name == optionVm.InitialPouName);
                var newUdfb = (UserFunctionBlockPou)udfb.UserFunctionBlockPou.Clone();

                // We rename the udfb
                newUdfb.Name = optionVm.PouName;

                futureUdfbs.Add(newUdfb);
            }

            // For a conflict with an existing UDFB, the definition is found by ExistingPouName and
            // the clone gets NewPouName.
            foreach (var optionVm in programOptionViewModel.ExistingPousOptionViewModel.OfType<ConflictWithAnExistingUdfbOptionViewModel>().Where(u => u.CreateNewPou))
            {
                var udfb = programCopyPaste.UserFunctionBlockDefinitionPous.SingleOrDefault(u => u.UserFunctionBlockPou.Name == optionVm.ExistingPouName);
                var newUdfb = (UserFunctionBlockPou)udfb.UserFunctionBlockPou.Clone();

                // We rename the pou
                newUdfb.Name = optionVm.NewPouName;

                futureUdfbs.Add(newUdfb);
            }

            // Directly added POUs are cloned without renaming.
            foreach (var udfbPou in directlyAddedUdfbPous)
            {
                var futureUdfbPou = (UserFunctionBlockPou)udfbPou.Clone();
                futureUdfbs.Add(futureUdfbPou);
            }

            // Passes the full list in one call after all three sources have been gathered.
            ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().AddFutureUserFunctionBlocks(futureUdfbs);
        }

        /// <summary>
        /// Creates, renames or drops the pasted user functions and function blocks as set in the
        /// option view models. New-POU and conflict options are merged and handled by ascending
        /// InsertionOrder. The whole loop is wrapped in the workspace's prepare/finalize calls and
        /// the context's delayed UDFB actions. Options that cannot be created are handled last.
        /// </summary>
        private static void RestoreAllGenericFunctionPous(ProgramCopyPaste programCopyPaste, ProgramOptionViewModel programOptionViewModel)
        {
            var sortedGenericFunctionPousOptionViewModels = new List<OrderedOptionViewModel>();
            sortedGenericFunctionPousOptionViewModels.AddRange(programOptionViewModel.NewPousOptionViewModel);
            sortedGenericFunctionPousOptionViewModels.AddRange(programOptionViewModel.ExistingPousOptionViewModel);

            var newUdfbsOptionViewModel = sortedGenericFunctionPousOptionViewModels.OfType<NewUdfbOptionViewModel>();
            var newUdfsOptionViewModel = sortedGenericFunctionPousOptionViewModels.OfType<NewUdfOptionViewModel>();
            var existingUdfbsOptionViewModel = sortedGenericFunctionPousOptionViewModels.OfType<ConflictWithAnExistingUdfbOptionViewModel>();
            var existingUdfsOptionViewModel = sortedGenericFunctionPousOptionViewModels.OfType<ConflictWithAnExistingUdfOptionViewModel>();

            // These queries are lazy. The names are read from the options each time
            // udfsToBeCreated is enumerated inside the paste calls.
            var newUdfsToBeCreated = newUdfsOptionViewModel.Where(u => u.CreateNewPou).Select(u => u.PouName);
            var existingUdfsToBeCreated = existingUdfsOptionViewModel.Where(u => u.CreateNewPou).Select(u => u.NewPouName);
            var udfsToBeCreated = newUdfsToBeCreated.Concat(existingUdfsToBeCreated);

            // Only options with CreateNewPou count. For example, two new UDFB options set to
            // create plus one conflicting UDFB set to create give nbUDfbToCreate = 3.
            var nbUDfToCreate = newUdfsOptionViewModel.Count(u => u.CreateNewPou) + existingUdfsOptionViewModel.Count(u => u.CreateNewPou);
            var nbUDfbToCreate = newUdfbsOptionViewModel.Count(u => u.CreateNewPou) + existingUdfbsOptionViewModel.Count(u => u.CreateNewPou);

            // Preparing the loading of the udfs and udfbs
            ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().PrepareUserFunctionBlockPouAdding(-1, nbUDfbToCreate);
            ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().PrepareUserFunctionPouAdding(-1, nbUDfToCreate);
            // UDFB actions queued while the POUs are pasted are held back until
            // ExecuteDelayedUserFunctionBlockActions runs after the loop.
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.InitializeDelayedUserFunctionBlockActions();

            // Options from the new and existing lists are interleaved by InsertionOrder. An option
            // of any other type is passed over by both tests and has no effect.
            foreach (var optionVm in sortedGenericFunctionPousOptionViewModels.OrderBy(vm => vm.InsertionOrder))
            {
                // New Pou
                var newGenericFunctionPouOptionViewModel = optionVm as NewGenericFunctionPouOptionViewModel;
                if (newGenericFunctionPouOptionViewModel != null)
                {
                    RestoreNewGenericFunctionPou(programCopyPaste, newGenericFunctionPouOptionViewModel, udfsToBeCreated);
                    continue;
                }

                // Existing pou conflict
                var existingGenericFunctionPou = optionVm as ConflictWithAnExistingGenericFunctionPouOptionViewModel;
                if (existingGenericFunctionPou != null)
                {
                    RestoreExistingGenericFunctionPou(programCopyPaste, existingGenericFunctionPou, udfsToBeCreated);
                    continue;
                }
            }

            // Must follow the loop so that all POUs pasted in it exist when the queued actions
            // run.
            ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ExecuteDelayedUserFunctionBlockActions();

            // Declaration of loaded udfs and udfbs
            ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().FinalizeUserFunctionPouAdding(-1, nbUDfToCreate);
            // Finalization runs UDF before UDFB, the reverse of the preparation order. Both use
            // the same counts computed before the loop.
            ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().FinalizeUserFunctionBlockPouAdding(-1, nbUDfbToCreate);

            // Runs after all POUs have been created. It removes from the copy the instances of
            // UDFBs that could not be created.
            RestoreObsoleteGenericFunctionPous(programCopyPaste, programOptionViewModel.CannotCreatePousOptionViewModel);
        }

        /// <summary>
        /// Dispatches a new-POU option to the UDF or UDFB handler. Any other subtype throws
        /// InvalidOperationException.
        /// </summary>
        private static void RestoreNewGenericFunctionPou(ProgramCopyPaste programCopyPaste, NewGenericFunctionPouOptionViewModel newGenericFunctionPouOptionViewModel, IEnumerable<string> udfsToBeCreated)
        {
            // UDF
            var newUdfOptionViewModel = newGenericFunctionPouOptionViewModel as NewUdfOptionViewModel;
            if (newUdfOptionViewModel != null)
            {
                RestoreNewUdfPou(programCopyPaste, newUdfOptionViewModel);
                return;
            }

            // UDFB
            var newUdfbOptionViewModel = newGenericFunctionPouOptionViewModel as NewUdfbOptionViewModel;
            if (newUdfbOptionViewModel != null)
            {
                RestoreNewUdfbPou(programCopyPaste, newUdfbOptionViewModel, udfsToBeCreated);
                return;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// If CreateNewPou is set, pastes the copied UDFB definition as a new POU. Otherwise it
        /// strips instances of PouName from the copy, so nothing pasted refers to a UDFB that was
        /// not created.
        /// </summary>
        private static void RestoreNewUdfbPou(ProgramCopyPaste programCopyPaste, NewUdfbOptionViewModel newUdfbOptionViewModel, IEnumerable<string> udfsToBeCreated)
        {
            if (newUdfbOptionViewModel.CreateNewPou)
            {
                var definitionPous = programCopyPaste.UserFunctionBlockDefinitionPous.Select(nestedUdfb => nestedUdfb.UserFunctionBlockPou);
                // Single throws unless exactly one copied definition has InitialPouName. That
                // holds when the definitions were filled from the project's uniquely named POUs.
                var definitionPou = definitionPous.Single(u => u.Name == newUdfbOptionViewModel.InitialPouName);

                // Receives the names of the UDFs being created in this paste together with the
                // definition.
                ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().PasteIlLadderPou(definitionPou, udfsToBeCreated, -1);
            }
            else
            {
                programCopyPaste.RemoveUdfbInstance(newUdfbOptionViewModel.PouName);
            }
        }

        /// <summary>
        /// Pastes the copied UDF definition when CreateNewPou is set. Unlike the UDFB case,
        /// declining does not remove any calls from the copy.
        /// </summary>
        private static void RestoreNewUdfPou(ProgramCopyPaste programCopyPaste, NewUdfOptionViewModel newUdfOptionViewModel)
        {
            if (newUdfOptionViewModel.CreateNewPou)
            {
                var definitionPous = programCopyPaste.UserFunctionDefinitionPous.Select(nestedUdf => nestedUdf.UserFunctionPou);
                var definitionPou = definitionPous.Single(u => u.Name == newUdfOptionViewModel.InitialPouName);

                ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().PasteIlLadderPou(definitionPou, -1);
            }
        }

        /// <summary>
        /// Dispatches a name-conflict option to the UDF or UDFB handler. Any other subtype throws
        /// InvalidOperationException.
        /// </summary>
        private static void RestoreExistingGenericFunctionPou(ProgramCopyPaste programCopyPaste, ConflictWithAnExistingGenericFunctionPouOptionViewModel existingGenericFunctionPous, IEnumerable<string> udfsToBeCreated)
        {
            // UDF
            var existingUdfOptionViewModel = existingGenericFunctionPous as ConflictWithAnExistingUdfOptionViewModel;
            if (existingUdfOptionViewModel != null)
            {
                RestoreExistingUdfPou(programCopyPaste, existingUdfOptionViewModel);
                return;
            }

            // UDFB
            var existingUdfbOptionViewModel = existingGenericFunctionPous as ConflictWithAnExistingUdfbOptionViewModel;
            if (existingUdfbOptionViewModel != null)
            {
                RestoreExistingUdfbPou(programCopyPaste, existingUdfbOptionViewModel, udfsToBeCreated);
                return;
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// If CreateNewPou is set, pastes the copied UDFB under NewPouName and points the copied
        /// instances at that name. If it is not set, nothing changes here and the copied instances
        /// keep referring to ExistingPouName.
        /// </summary>
        private static void RestoreExistingUdfbPou(ProgramCopyPaste programCopyPaste, ConflictWithAnExistingUdfbOptionViewModel existingUdfbOptionViewModel, IEnumerable<string> udfsToBeCreated)
        {
            if (existingUdfbOptionViewModel.CreateNewPou)
            {
                var definitionPous = programCopyPaste.UserFunctionBlockDefinitionPous.Select(nestedUdfb => nestedUdfb.UserFunctionBlockPou);
                var definitionPou = definitionPous.Single(u => u.Name == existingUdfbOptionViewModel.ExistingPouName);
                // Renames the definition object held in programCopyPaste itself, not a clone as in
                // RegisterFutureUserFunctionBlocks.
                definitionPou.Name = existingUdfbOptionViewModel.NewPouName;
                ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().PasteIlLadderPou(definitionPou, udfsToBeCreated, -1);
                // Must follow the paste so that instances are redirected only after the POU with
                // the new name exists. Rungs that named ExistingPouName then name NewPouName.
                programCopyPaste.ReplaceUdfbInstance(existingUdfbOptionViewModel.ExistingPouName, existingUdfbOptionViewModel.NewPouName);
            }
        }

        /// <summary>
        /// Same as the UDFB conflict case, but for UDF calls. The copied definition is renamed in
        /// place to NewPouName, pasted, and every call to ExistingPouName in the copy is rewritten.
        /// </summary>
        private static void RestoreExistingUdfPou(ProgramCopyPaste programCopyPaste, ConflictWithAnExistingUdfOptionViewModel existingUdfOptionViewModel)
        {
            if (existingUdfOptionViewModel.CreateNewPou)
            {
                var definitionPous = programCopyPaste.UserFunctionDefinitionPous.Select(nestedUdf => nestedUdf.UserFunctionPou);
                var definitionPou = definitionPous.Single(u => u.Name == existingUdfOptionViewModel.ExistingPouName);
                definitionPou.Name = existingUdfOptionViewModel.NewPouName;
                ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().PasteIlLadderPou(definitionPou, -1);
                programCopyPaste.ReplaceUdfCall(existingUdfOptionViewModel.ExistingPouName, existingUdfOptionViewModel.NewPouName);
            }
        }

        /// <summary>
        /// Only UDFB entries are acted on. Other option types in the collection are ignored.
        /// </summary>
        private static void RestoreObsoleteGenericFunctionPous(ProgramCopyPaste programCopyPaste, ObservableCollection<CannotCreateGenericFunctionPouOptionViewModel> cannotCreateGenericFunctionPousOptionViewModel)
        {
            RestoreObsoleteUdfbPou(programCopyPaste, cannotCreateGenericFunctionPousOptionViewModel.OfType<CannotCreateUdfbOptionViewModel>());
        }

        /// <summary>
        /// Removes every UDFB instance named by a cannot-create option from the copy before the
        /// rungs are pasted.
        /// </summary>
        private static void RestoreObsoleteUdfbPou(ProgramCopyPaste programCopyPaste, IEnumerable<CannotCreateUdfbOptionViewModel> cannotCreateUdfbsOptionViewModel)
        {
            foreach (CannotCreateUdfbOptionViewModel cannotCreateUdfbOptionViewModel in cannotCreateUdfbsOptionViewModel)
            {
                programCopyPaste.RemoveUdfbInstance(cannotCreateUdfbOptionViewModel.PouName);
            }
        }

        #endregion

        #region Informations extraction

        /// <summary>
        /// Collects the operands a rung uses and sorts each one into the container's lists:
        /// function blocks by kind, constants by width, and a CustomSymbol for any object with a
        /// symbol or comment. The rung is read through its ladder view models or its IL lines,
        /// depending on IsLadderSelected. Repeated calls on the same container add only objects not
        /// already present.
        /// </summary>
        private static void ExtractRungInformations(RungController rungController, ProgramCopyPaste programCopyPaste)
        {
            List<string> foundOperands = new List<string>();

            // Find all candidate used objects insted rung
            if (rungController.IsLadderSelected)
            {
                // Connectors are ignored. Elements are ordered by right edge (Column + Width) and
                // then by row. An element at column 2 with width 1 comes before one at column 0
                // with width 4.
                foreach (LadderElementViewModel ladderElement in rungController.LadderElements.Where(e => !e.IsConnector).OrderBy(e => e.Column + e.Width).ThenBy(e => e.Row)) // Sort by FlowDirection
                {
                    // Step 1 - Manage function block object in the ladder
                    if (ladderElement.IsFunctionBlock)
                    {
                        // Function block elements contribute their descriptor directly, without
                        // going through the monitoring lookup.
                        foundOperands.Add(((DeviceBasedLadderElementViewModel)ladderElement).Descriptor);
                        continue;
                    }

                    var ladderBinaryInstruction = ladderElement as LadderBinaryInstructionViewModel;
                    if (ladderBinaryInstruction != null) // Binary Instruction
                    {
                        List<string> ladderBinaryInstructionOperandList = new List<string>();
                        foreach (BinaryInstruction ladderBinaryInstructionItem in ladderBinaryInstruction.BinaryInstruction)
                        {
                            // Flattens every binary instruction of the element into one operand
                            // list for a single lookup call.
                            ladderBinaryInstructionOperandList.AddRange(ladderBinaryInstructionItem.ToList());
                        }

                        // Get and then check all the operands from the ladder binary instruction list
                        var monitoringObjectViewModels = MonitoringHelper.GetMonitoredObjects(ladderBinaryInstructionOperandList, rungController, true, true, true);

                        // Only expressions that resolved to a PLC object are kept. When
                        // TreatMultiples returns no expansion, the original expression is kept in
                        // its original case.
                        foreach (string operand in monitoringObjectViewModels.Where(e => e.BaseObject != null).Select(m => m.Expression))
                        {
                            // Uppercased with the invariant culture before expansion, so the
                            // result does not depend on the user's locale.
                            List<string> expressionsToAdd = WatchListHelper.TreatMultiples(operand.ToUpper(CultureInfo.InvariantCulture), false).ToList();
                            if (expressionsToAdd.Any())
                            {
                                foundOperands.AddRange(expressionsToAdd);
                            }
                            else
                            {
                                foundOperands.Add(operand);
                            }
                        }

                        // Every monitored object returned, including unresolved ones, is
                        // unsubscribed once its expression has been read. These view models exist
                        // only for this lookup.
                        foreach (MonitoredObjectViewModel monitoringObjectViewModel in monitoringObjectViewModels)
                        {
                            monitoringObjectViewModel.UnsubscribeEvent();
                        }

                        continue;
                    }

                    bool containsAddressResult;
                    var deviceBasedLadderElement = ladderElement as DeviceBasedLadderElementViewModel;
                    // Other element types are kept only when their descriptor is a known address.
                    // The out value is not used.
                    if (deviceBasedLadderElement != null && SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(deviceBasedLadderElement.Descriptor, out containsAddressResult))
                    {
                        foundOperands.Add(deviceBasedLadderElement.Descriptor);
                    }
                }
            }
            else
            {
                // IL lines are read in SerialNumber order.
                foreach (InstructionLineViewModel instructionLineViewModel in rungController.InstructionLines.OrderBy(i => i.SerialNumber))
                {
                    // Inserting a space after each "!" splits a negation from its operand. "AND
                    // !%M1" becomes "AND", "!" and "%M1". StringSplitOptions.None keeps empty
                    // tokens produced by repeated spaces.
                    string[] splittedOperands =
                        Utils.ApplyActionOnString(
                        instructionLineViewModel.InstText,
                        s => s.Replace("!", "! ").Split(new[] { " " }, StringSplitOptions.None));

                    // Get and then check all the operands from splitted IL
                    var monitoringObjectViewModels = MonitoringHelper.GetMonitoredObjects(splittedOperands, rungController, true, true, true);

                    // Unresolved expressions are skipped here but are still unsubscribed below.
                    foreach (MonitoredObjectViewModel monitoringObjectViewModel in monitoringObjectViewModels.Where(e => e.BaseObject != null))
                    {
                        SimpleOperandType operandType = OperandTypeHelpers.ItsOperandType(monitoringObjectViewModel.Expression);
                        if (OperandTypeHelpers.IsFunctionBlock(operandType))
                        {
                            // For function block operands the resolved object's Address is stored
                            // instead of the written expression.
                            foundOperands.Add(monitoringObjectViewModel.BaseObject.Address);
                        }
                        else
                        {
                            // Other operands are expanded the same way as in the ladder branch.
                            // The uppercased expansion is used if it returns anything, otherwise
                            // the expression as written.
                            List<string> expressionsToAdd = WatchListHelper.TreatMultiples(monitoringObjectViewModel.Expression.ToUpper(CultureInfo.InvariantCulture), false).ToList();
                            if (expressionsToAdd.Any())
                            {
                                foundOperands.AddRange(expressionsToAdd);
                            }
                            else
                            {
                                foundOperands.Add(monitoringObjectViewModel.Expression);
                            }
                        }
                    }

                    foreach (MonitoredObjectViewModel monitoringObjectViewModel in monitoringObjectViewModels)
                    {
                        monitoringObjectViewModel.UnsubscribeEvent();
                    }
                }
            }

            // Retrieve per types to properly fill ProgramCopyPaste object
            foreach (string operand in foundOperands.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                // Function blocks
                if (OperandTypeHelpers.IsFunctionBlock(operand))
                {
                    // Operands were deduplicated case-insensitively. A block deriving from
                    // FunctionBlockBase goes to GenericFunctionBlocks. Other blocks are matched by
                    // concrete type and inserted into their list in ascending Index. An operand
                    // that resolves to no object matches no branch.
                    var functionBlock = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operand, false, true);
                    var genericFunctionBlock = functionBlock as FunctionBlockBase;
                    if (genericFunctionBlock != null && !programCopyPaste.GenericFunctionBlocks.Contains(genericFunctionBlock))
                    {
                        programCopyPaste.GenericFunctionBlocks.Add(genericFunctionBlock);
                    }
                    else if (functionBlock is TimerTM && !programCopyPaste.Timers.Contains(functionBlock))
                    {
                        // Sorted insert: the position is the number of stored timers with a
                        // smaller Index. With stored Indexes [0, 5], a timer with Index 3 gets
                        // position 1 and the list becomes [0, 3, 5]. Index 7 gets position 2,
                        // which equals Count, so it is appended. The same pattern is used for the
                        // lists below.
                        int indexCopy = programCopyPaste.Timers.Count(t => t.Index < functionBlock.Index);
                        if (indexCopy == programCopyPaste.Timers.Count)
                        {
                            programCopyPaste.Timers.Add((TimerTM)functionBlock);
                        }
                        else
                        {
                            programCopyPaste.Timers.Insert(indexCopy, (TimerTM)functionBlock);
                        }
                    }
                    else if (functionBlock is MessageBlock && !programCopyPaste.MessageBlocks.Contains(functionBlock))
                    {
                        int indexCopy = programCopyPaste.MessageBlocks.Count(m => m.Index < functionBlock.Index);
                        if (indexCopy == programCopyPaste.MessageBlocks.Count)
                        {
                            programCopyPaste.MessageBlocks.Add((MessageBlock)functionBlock);
                        }
                        else
                        {
                            programCopyPaste.MessageBlocks.Insert(indexCopy, (MessageBlock)functionBlock);
                        }
                    }
                    else if (functionBlock is Counter && !programCopyPaste.Counters.Contains(functionBlock))
                    {
                        int indexCopy = programCopyPaste.Counters.Count(c => c.Index < functionBlock.Index);
                        if (indexCopy == programCopyPaste.Counters.Count)
                        {
                            programCopyPaste.Counters.Add((Counter)functionBlock);
                        }
                        else
                        {
                            programCopyPaste.Counters.Insert(indexCopy, (Counter)functionBlock);
                        }
                    }
                    else if (functionBlock is Drum && !programCopyPaste.Drums.Contains(functionBlock))
                    {
                        int indexCopy = programCopyPaste.Drums.Count(d => d.Index < functionBlock.Index);
                        if (indexCopy == programCopyPaste.Drums.Count)
                        {
                            programCopyPaste.Drums.Add((Drum)functionBlock);
                        }
                        else
                        {
                            programCopyPaste.Drums.Insert(indexCopy, (Drum)functionBlock);
                        }
                    }
                    else if (functionBlock is ShiftBitRegister && !programCopyPaste.ShiftBitRegisters.Contains(functionBlock))
                    {
                        int indexCopy = programCopyPaste.ShiftBitRegisters.Count(s => s.Index < functionBlock.Index);
                        if (indexCopy == programCopyPaste.ShiftBitRegisters.Count)
                        {
                            programCopyPaste.ShiftBitRegisters.Add((ShiftBitRegister)functionBlock);
                        }
                        else
                        {
                            programCopyPaste.ShiftBitRegisters.Insert(indexCopy, (ShiftBitRegister)functionBlock);
                        }
                    }
                    else if (functionBlock is StepCounter && !programCopyPaste.StepCounters.Contains(functionBlock))
                    {
                        int indexCopy = programCopyPaste.StepCounters.Count(s => s.Index < functionBlock.Index);
                        if (indexCopy == programCopyPaste.StepCounters.Count)
                        {
                            programCopyPaste.StepCounters.Add((StepCounter)functionBlock);
                        }
                        else
                        {
                            programCopyPaste.StepCounters.Insert(indexCopy, (StepCounter)functionBlock);
                        }
                    }
                    else if (functionBlock is FastCounter && !programCopyPaste.FastCounters.Contains(functionBlock))
                    {
                        int indexCopy = programCopyPaste.FastCounters.Count(f => f.Index < functionBlock.Index);
                        if (indexCopy == programCopyPaste.FastCounters.Count)
                        {
                            programCopyPaste.FastCounters.Add((FastCounter)functionBlock);
                        }
                        else
                        {
                            programCopyPaste.FastCounters.Insert(indexCopy, (FastCounter)functionBlock);
                        }
                    }
                    else if (functionBlock is Pid && !programCopyPaste.Pids.Contains(functionBlock))
                    {
                        int indexCopy = programCopyPaste.Pids.Count(p => p.Index < functionBlock.Index);
                        if (indexCopy == programCopyPaste.Pids.Count)
                        {
                            programCopyPaste.Pids.Add((Pid)functionBlock);
                        }
                        else
                        {
                            programCopyPaste.Pids.Insert(indexCopy, (Pid)functionBlock);
                        }
                    }
                    else if (functionBlock is Register && !programCopyPaste.Registers.Contains(functionBlock))
                    {
                        int indexCopy = programCopyPaste.Registers.Count(r => r.Index < functionBlock.Index);
                        if (indexCopy == programCopyPaste.Registers.Count)
                        {
                            programCopyPaste.Registers.Add((Register)functionBlock);
                        }
                        else
                        {
                            programCopyPaste.Registers.Insert(indexCopy, (Register)functionBlock);
                        }
                    }
                }
                // Constants
                else if (OperandTypeHelpers.IsConstant(operand))
                {
                    // A constant is tried as a word, then a double word, then a float. Each list
                    // is kept sorted by Index with the same counting insert.
                    var constant = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operand, false, true);

                    var constantWord = constant as ConstantWord;
                    if (constantWord != null && !programCopyPaste.ConstantWords.Contains(constantWord))
                    {
                        // Counts stored word constants whose Index is below the new constant's
                        // Index.
                        int indexCopy = programCopyPaste.ConstantWords.Count(c => c.Index < constant.Index);
                        if (indexCopy == programCopyPaste.ConstantWords.Count)
                        {
                            programCopyPaste.ConstantWords.Add(constantWord);
                        }
                        else
                        {
                            programCopyPaste.ConstantWords.Insert(indexCopy, constantWord);
                        }
                    }
                    else
                    {
                        var constantDoubleWord = constant as ConstantDoubleWord;
                        if (constantDoubleWord != null && !programCopyPaste.ConstantDoubleWords.Contains(constantDoubleWord))
                        {
                            int indexCopy = programCopyPaste.ConstantDoubleWords.Count(c => c.Index < constant.Index);
                            if (indexCopy == programCopyPaste.ConstantDoubleWords.Count)
                            {
                                programCopyPaste.ConstantDoubleWords.Add(constantDoubleWord);
                            }
                            else
                            {
                                programCopyPaste.ConstantDoubleWords.Insert(indexCopy, constantDoubleWord);
                            }
                        }
                        else
                        {
                            var constantFloat = constant as ConstantFloat;
                            if (constantFloat != null && !programCopyPaste.ConstantMemoryFloats.Contains(constantFloat))
                            {
                                int indexCopy = programCopyPaste.ConstantMemoryFloats.Count(c => c.Index < constant.Index);
                                if (indexCopy == programCopyPaste.ConstantMemoryFloats.Count)
                                {
                                    programCopyPaste.ConstantMemoryFloats.Add(constantFloat);
                                }
                                else
                                {
                                    programCopyPaste.ConstantMemoryFloats.Insert(indexCopy, constantFloat);
                                }
                            }
                        }
                    }
                }

                // Symbols
                var plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(operand, true, true);
                // Runs for every operand, whether it is a function block, a constant or neither,
                // so any symbolized or commented object gets a CustomSymbol entry.
                if (plcObject != null)
                {
                    string address = plcObject.Address;
                    string symbol = plcObject.Symbol;
                    string comment = plcObject.Comment;

                    if (!string.IsNullOrEmpty(symbol) || !string.IsNullOrEmpty(comment))
                    {
                        // An existing entry blocks the new one if it has the same address or the
                        // same symbol. Unlike the watch-list variant, empty values are not skipped
                        // in this comparison, so an entry whose symbol is also null blocks a
                        // comment-only object.
                        if (programCopyPaste.CustomSymbols.All(c => c.Address != address && c.Symbol != symbol))
                        {
                            programCopyPaste.CustomSymbols.Add(new CustomSymbol
                                                               {
                                                                   Address = address,
                                                                   Symbol = symbol,
                                                                   Comment = comment,
                                                                   Index = programCopyPaste.CustomSymbols.Count
                                                               });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attaches a definition for each user function or function block name found in the copied
        /// rungs. Each name is looked up among the project's UDFB POUs first and then among its UDF
        /// POUs. A name found in neither throws InvalidOperationException.
        /// </summary>
        private static void FillUserFunctionBlockDefinitionPous(ProjectDescriptor projectDescriptor, ProgramCopyPaste programCopyPaste)
        {
            int instanceIndex = 0;
            // ToList fixes the name sequence before any definitions are added.
            foreach (var udfElementName in GetUdfElementNames(programCopyPaste).ToList())
            {
                // First, we try to find it in UD FBs
                var udfb = projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.SingleOrDefault(u => u.Name == udfElementName);
                // SingleOrDefault throws if two UDFB POUs share the name. The same applies to the
                // UDF lookup below.
                if (udfb != null)
                {
                    // instanceIndex is shared by UDFBs and UDFs and counts in name order. For
                    // names [F1 (UDFB), G (UDF)], F1 gets 0 and G gets 1.
                    var nestedUdfb = new NestedUdfb(udfb, instanceIndex);
                    programCopyPaste.UserFunctionBlockDefinitionPous.Add(nestedUdfb);
                }
                else
                {
                    // Then, we try to find it in UDF
                    var udf = projectDescriptor.SoftwareConfiguration.UserFunctionPous.SingleOrDefault(u => u.Name == udfElementName);
                    if (udf != null)
                    {
                        var nestedUdf = new NestedUdf(udf, instanceIndex);
                        programCopyPaste.UserFunctionDefinitionPous.Add(nestedUdf);
                    }
                    else
                    {
                        throw new InvalidOperationException("No associated UDF(B) POU");
                    }
                }

                instanceIndex++;
            }
        }

        /// <summary>
        /// Reports the user function and function block names a single ladder element calls.
        /// udfNames is reset on entry, and on a false return it holds whatever ContainsUdfCall left
        /// in it.
        /// </summary>
        private static bool IsUdfbOrUdfCall(LadderEntity ladderEntity, out List<string> udfNames)
        {
            udfNames = new List<string>();

            // A UDFB element names its block in ElementName, and that name is returned without
            // parsing.
            if (ladderEntity.ElementType == ProgramElementTypes.lad_UserFunctionBlock)
            {
                udfNames.Add(ladderEntity.ElementName);
                return true;
            }

            if (ladderEntity.ElementType == ProgramElementTypes.lad_Compare)
            {
                // A compare expression is tokenized first as a comparison. Only if that fails is
                // it tokenized as an operation, so a call is found with either syntax.
                var result = MultiOperandHelper.GenerateTokenForComparison(ladderEntity.ComparisonExpression);

                if (result.Success)
                {
                    if (MultiOperandHelper.ContainsUdfCall(result, out udfNames))
                    {
                        return true;
                    }
                }
                else
                {
                    InstructionTokenResult comparisonResult = MultiOperandHelper.GenerateTokenForOperation(ladderEntity.ComparisonExpression);
                    if (comparisonResult.Success && MultiOperandHelper.ContainsUdfCall(comparisonResult, out udfNames))
                    {
                        return true;
                    }
                }
            }
            else if (ladderEntity.ElementType == ProgramElementTypes.lad_Operate)
            {
                // Operate elements are tokenized only as operations.
                var result = MultiOperandHelper.GenerateTokenForOperation(ladderEntity.OperationExpression);

                if (result.Success && MultiOperandHelper.ContainsUdfCall(result, out udfNames))
                {
                    return true;
                }
            }

            // Reached for other element types and for expressions that fail to tokenize or contain
            // no call.
            return false;
        }

        /// <summary>
        /// Merges the call names of every rung in the copy. Nested calls are included through
        /// GetRungUdfNames, and each name is kept once.
        /// </summary>
        public static IEnumerable<string> GetUdfElementNames(ProgramCopyPaste programCopyPaste)
        {
            List<string> udfNames = new List<string>();

            foreach (var rungEntity in programCopyPaste.RungEntities)
            {
                udfNames.AddRange(GetRungUdfNames(rungEntity));
            }

            return udfNames.Distinct();
        }

        /// <summary>
        /// Only ladder-mode rungs are scanned. A rung in IL mode contributes no names. Each call
        /// found is expanded through the called POU's own rungs.
        /// </summary>
        private static IEnumerable<string> GetRungUdfNames(RungEntity rungEntity)
        {
            // Resolved once per rung and passed down through the recursion.
            var userFunctionPouControllers = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().IlLadderControllers.OfType<UdfController>();

            List<string> udfNames = new List<string>();

            if (rungEntity.IsLadderSelected)
            {
                foreach (LadderEntity ladderEntity in rungEntity.LadderElements)
                {
                    List<string> usedUdfNames;
                    if (IsUdfbOrUdfCall(ladderEntity, out usedUdfNames))
                    {
                        foreach (var udfName in usedUdfNames)
                        {
                            udfNames.AddRange(GetRungSubUdfNames(userFunctionPouControllers, udfName));
                        }
                    }
                }
            }

            return udfNames.Distinct();
        }

        /// <summary>
        /// Recursively lists every user POU reachable from udfPouName, with callees appended before
        /// their caller. If A's rungs call B and B calls nothing, the result is [B, A]. Only
        /// ladder-mode rungs of the called POU are followed.
        /// </summary>
        private static IEnumerable<string> GetRungSubUdfNames(IEnumerable<UdfController> userFunctionPouControllers, string udfPouName)
        {
            var udfNames = new List<string>();

            // The match is by name, ignoring case, among controllers whose Pou is set.
            var userFunctionPouController = userFunctionPouControllers.SingleOrDefault(controller => controller.Pou != null && controller.Pou.Name.Equals(udfPouName, StringComparison.InvariantCultureIgnoreCase));

            foreach (RungController rungController in userFunctionPouController.Rungs)
            {
                if (rungController.IsLadderSelected)
                {
                    foreach (LadderElementViewModel ladderElement in rungController.LadderElements)
                    {
                        List<string> usedUdfNames;
                        // The ladder view model's Entity is inspected the same way as copied rung
                        // entities, so both are parsed by one rule.
                        if (IsUdfbOrUdfCall(ladderElement.Entity, out usedUdfNames))
                        {
                            foreach (var udfName in usedUdfNames)
                            {
                                udfNames.AddRange(GetRungSubUdfNames(userFunctionPouControllers, udfName));
                            }
                        }
                    }
                }
            }

            // Added after the nested names, which gives the callee-first order.
            udfNames.Add(udfPouName);

            return udfNames;
        }

        #endregion
    }
}
