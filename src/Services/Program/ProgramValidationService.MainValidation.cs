/*
 * Turns invalid mapping-grid objects, user functions and user function blocks into debug messages,
 * and routes full-program validation to DoValidation by requested type. Most entry points first
 * check DisableValidation and UserSuspendValidation: if either is set they record the skipped pass
 * in _needToValidateLater and return, otherwise they clear that flag. Each reporting pass clears
 * its own message category before adding messages, so the debug list shows only the latest
 * results. PostReloadTreatment reattaches obsolete ladder elements to the reloaded PLC objects,
 * revalidates IL-only rungs, then runs the main validation. RunValidationAfterLoadingProject sets
 * _runValidationAfterLoadingProject only for the duration of one full validation.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    #region Using Directives

    using System;
    using System.Linq;

    using Controllers.CommonView;
    using Controllers.ModuleProgramWorkspace;
    using Controllers.ModuleProgramWorkspace.Debug;
    using Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using Controllers.ModuleProgramWorkspace.Mapping;
    using Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
    using Controllers.ModuleProgramWorkspace.Program.Pou;
    using Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
    using Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
    using Helpers;

    using Common.CommonResources;

    
    using Controllers.Common;


    using Entities;
    using Entities.PLCObjects;
    using Entities.Program;


    using ProgramValidation.Enums;

    #endregion

    /// <summary>
    /// Program Validation Service
    /// </summary>
    public partial class ProgramValidationService : IProgramValidationService
    {
        #region Interface Implementation

        #region Methods

        /// <summary>
        /// Validates the mapping grid.
        /// </summary>
        /// <param name="programTreeItemType">Type of the program tree item.</param>
        public void ValidateMappingGrid(ProgramTreeItemType programTreeItemType)
        {                      
            // A skipped pass is not lost: _needToValidateLater stays true until a later call gets
            // past this check.
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return;
            }
            _needToValidateLater = false;            
            // Only messages for this tree item type are cleared, so grids of other types keep
            // their messages.
            _debugMessageService.ClearMappingGridConfigurationMessages(programTreeItemType);
            // The list is built once so the unicity refresh, the loop and the memory allocation
            // all see the same view models.
            var viewModels = ProgramController.GetViewModelsFromMappingType(programTreeItemType).ToList();

            if (viewModels.Any())
            {
                // The refresh runs before the loop reads IsValid and HasSymbolUnicityError, so
                // those values are read after it.
                SymbolValidationHelper.RefreshSymbolUnicity<BasePlcObject>(viewModels);
            
                foreach (var vm in viewModels)
                {
                    if (!vm.IsValid)
                    {
                        // A symbol unicity problem is reported as an Error with text "address" +
                        // colon + vm.Error. Any other invalid state becomes a Warning using the
                        // IoObjectBadlyConfigured format with the address.
                        if (vm.HasSymbolUnicityError)
                        {
                            _debugMessageService.AddMessage(
                                new DebugMessageViewModel(new DebugMessageViewModelBase(vm.BaseObject.Address + LocalizationResources.Colon + vm.Error, MessageLevel.Error,
                                                                                    MessageSource.MappingGridConfiguration, vm.BaseObject.Address, programTreeItemType)));
                        }
                        else
                        {
                            _debugMessageService.AddMessage(
                                new DebugMessageViewModel(new DebugMessageViewModelBase(string.Format(LocalizationResources.IoObjectBadlyConfigured, vm.BaseObject.Address), MessageLevel.Warning,
                                                                                    MessageSource.MappingGridConfiguration, vm.BaseObject.Address, programTreeItemType)));
                        }

                    }
                    // Every view model is unsubscribed once it has been checked, whether it was
                    // valid or not.
                    vm.UnsubscribeEvent();
                }
                    

                // The memory allocation is computed from the same list that was just checked.
                MemoryAllocationViewModel memoryAllocationViewModel = ProgramController.GetMemoryAllocationViewModel(programTreeItemType, viewModels);

                // The allocation error is reported only when the allocation is not double word and
                // is invalid. The message is anchored at the first view model's address, or at an
                // empty string when none is found.
                if (!memoryAllocationViewModel.IsDoubleWord() && !memoryAllocationViewModel.IsValid)
                {
                    var dataConfigurationViewModel = viewModels.FirstOrDefault();
                    var address = string.Empty;
                    if (dataConfigurationViewModel != null) address = dataConfigurationViewModel.BaseObject.Address;
                    _debugMessageService.AddMessage(
                            new DebugMessageViewModel(new DebugMessageViewModelBase(memoryAllocationViewModel.Error, MessageLevel.Error,
                                                                                MessageSource.MappingGridConfiguration, address, programTreeItemType)));
                }
                // The allocation view model is unsubscribed on every path through this block.
                memoryAllocationViewModel.UnsubscribeEvent();

            }                     
        }

        /// <summary>
        /// Validates the ud functions.
        /// </summary>
        public void ValidateUdfConfigurations()
        {
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return;
            }
            _needToValidateLater = false;
            
            // All UDF messages are cleared before the controllers are rechecked.
            _debugMessageService.ClearUdfConfigurationMessages();
            
            // Block controllers that also match UserFunctionPouController are excluded here,
            // because ValidateUdfbConfigurations reports them. That keeps a function block from
            // getting two warnings.
            foreach (var pou in ProgramController.IlLadderControllers.OfType<UserFunctionPouController>().Where(p => !(p is UserFunctionBlockPouController)))
            {
                if (!pou.IsValid)
                {
                    // The POU name is both the formatted text argument and the message location,
                    // and the controller is attached to the message.
                    var message = new DebugMessageViewModel(new DebugMessageViewModelBase(string.Format(LocalizationResources.IoObjectBadlyConfigured, pou.Pou.Name),
                        MessageLevel.Warning, MessageSource.MappingGridConfiguration, pou.Pou.Name, ProgramTreeItemType.UserFunctionPou), pou);
                    _debugMessageService.AddMessage(message);
                }
            }
        }

        /// <summary>
        /// Validates the ud function blocks.
        /// </summary>
        public void ValidateUdfbConfigurations()
        {
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return;
            }
            _needToValidateLater = false;
                        
            _debugMessageService.ClearUdfbConfigurationMessages();
            // Mirrors ValidateUdfConfigurations, but for function block controllers and with
            // UserFunctionBlockPou as the tree item type.
            foreach (UserFunctionBlockPouController pou in ProgramController.IlLadderControllers.OfType<UserFunctionBlockPouController>())
            {
                if (!pou.IsValid)
                {
                    var message = new DebugMessageViewModel(new DebugMessageViewModelBase(string.Format(LocalizationResources.IoObjectBadlyConfigured, pou.Pou.Name),
                        MessageLevel.Warning, MessageSource.MappingGridConfiguration, pou.Pou.Name, ProgramTreeItemType.UserFunctionBlockPou), pou);
                    _debugMessageService.AddMessage(message);
                }
            }
        }

        /// <summary>
        /// Performs the post reload treatment.
        /// </summary>
        public void PostReloadTreatment()
        {
            //Revalidate all opened IL Programs, set BaseObject to ObsoleteFunctionBlock or Symbol that is no longer exists
            foreach (var pouController in ProgramController.IlLadderControllers)
            {
                // Ladder-selected rungs only get obsolete elements reattached. Rungs that are not
                // ladder-selected have their InstructionsList messages replaced by a fresh IL
                // validation.
                foreach (var rung in pouController.Rungs)
                {
                    if (rung.IsLadderSelected)
                    {
                        //revalidate only obsolete Ladder instructions
                        foreach (var ladderElement in rung.LadderElements.Where(e => e is DeviceBasedLadderElementViewModel).Cast<DeviceBasedLadderElementViewModel>().Where(e => e.IsObsolete))
                        {
                            // The element's Descriptor serves as the address for the PLC object
                            // lookups.
                            var address = ladderElement.Descriptor;
                            bool isObsolete;
                            // Elements whose address is no longer found are left untouched and
                            // stay obsolete.
                            if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(address, out isObsolete))
                            {
                                // This lookup and the one below differ only in the last argument.
                                // The results are compared to decide what AdditionalObject holds.
                                var plcObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(address, false, true);
                                if (plcObject != null)
                                {
                                    ladderElement.BaseObject = plcObject;
                                    // The element is bound to the found object and marked
                                    // NotConfiguredFuctionBlock, and its rung message is updated
                                    // to match.
                                    ladderElement.ValidationState = DeviceBasedLadderElementValidationStates.NotConfiguredFuctionBlock;                                    
                                    _debugMessageService.UpdateLadderMessage(rung, ladderElement);
                                    
                                    var plcObjectObsolete = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(address, false, false); //try to get obsolete object
                                    // AdditionalObject keeps the second lookup's result only when
                                    // it is a different instance from BaseObject. Otherwise it is
                                    // cleared so the same object is not held twice.
                                    if (plcObjectObsolete != plcObject)
                                    {
                                        ladderElement.AdditionalObject = plcObjectObsolete;
                                    }
                                    else
                                    {
                                        ladderElement.AdditionalObject = null;
                                    }
                                }
                                else
                                {
                                    // When the address exists but no object is returned,
                                    // BaseObject is left unchanged and only AdditionalObject is
                                    // cleared.
                                    ladderElement.AdditionalObject = null;
                                }                                
                            }
                        }
                    }
                    else
                    {
                        //Remove ladder validation messages only
                        _debugMessageService.RemoveRungMessages(rung, MessageSource.InstructionsList);
                        //Validate only IL Code, for other sections (Ladder,CFC,...) we need to have open editor
                        //Add il validation messages only
                        _debugMessageService.AddInstructionMessages(rung, ValidateRungIlProgram(rung).ToList());
                    }
                }
            }                       
            
            // This call is subject to the disable and suspend check, so the final pass may itself
            // be deferred.
            RunMainValidation();         
        }

        /// <summary>
        /// Runs the validation after loading project.
        /// </summary>
        public void RunValidationAfterLoadingProject()
        {
            // The order matters: the flag is raised before the full pass and lowered right after,
            // so only this pass sees it set.
            ForceToUpdateIlCode(true);
            ValidationProgram(ValidationTypes.All);
            ForceToUpdateIlCode(false);
        }

        /// <summary>
        /// Forces to update il code in ProgramController.Editor
        /// </summary>
        /// <param name="force">if set to <c>true</c> [force].</param>
        public void ForceToUpdateIlCode(bool force)
        {
            // Only this field is changed here; what it triggers depends on code that reads it
            // during validation.
            _runValidationAfterLoadingProject = force;
        }

        /// <summary>
        /// Runs the main validation.
        /// </summary>
        public void RunMainValidation()
        {
            // Same deferral rule as the other entry points, applied before asking
            // ValidationProgram for a full pass.
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return;
            }
            _needToValidateLater = false;
            ValidationProgram(ValidationTypes.All);           
        }

        /// <summary>
        /// Validations the program.
        /// </summary>
        /// <param name="validationTypes">The validation types.</param>
        public void ValidationProgram(ValidationTypes validationTypes)
        {
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return;
            }
            _needToValidateLater = false;

            // At most one DoValidation call runs, picked in order: All, Symbol, LabelOrSubroutine
            // with PouAndRung, LabelOrSubroutine alone, PouAndRung alone, Events. A request with
            // Symbol and Events that does not hold every All bit runs only the Symbol pass, and
            // Events is dropped.
            if ((validationTypes & ValidationTypes.All) == ValidationTypes.All)
            {
                DoValidation(ValidationTypes.All);
                return;
            }

            if ((validationTypes & ValidationTypes.Symbol) == ValidationTypes.Symbol)
            {
                DoValidation(ValidationTypes.Symbol);
                // RefreshSymbol is raised only on the Symbol-only path, not after an All pass.
                if (RefreshSymbol != null)
                    RefreshSymbol(this, new EventArgs());
                return;
            }

            //Call DoValidation only when validating for LabelOrSubroutine and Pou&Rung together.
            if ((validationTypes & ValidationTypes.LabelOrSubroutine) == ValidationTypes.LabelOrSubroutine && (validationTypes & ValidationTypes.PouAndRung) == ValidationTypes.PouAndRung)
            {
                // When both flags are requested they go to DoValidation in a single call rather
                // than two separate passes.
                DoValidation(ValidationTypes.LabelOrSubroutine | ValidationTypes.PouAndRung);
                return;
            }

            if ((validationTypes & ValidationTypes.LabelOrSubroutine) == ValidationTypes.LabelOrSubroutine)
            {
                DoValidation(ValidationTypes.LabelOrSubroutine);
                return;
            }

            if ((validationTypes & ValidationTypes.PouAndRung) == ValidationTypes.PouAndRung)
            {
                DoValidation(ValidationTypes.PouAndRung);
                return;
            }

            // Events is reached only when none of the earlier flag combinations matched. With none
            // of these flags set, nothing is validated, although _needToValidateLater has already
            // been cleared.
            if ((validationTypes & ValidationTypes.Events) == ValidationTypes.Events)
            {
                DoValidation(ValidationTypes.Events);
            }
        }
        #endregion

                #endregion
    }
}
