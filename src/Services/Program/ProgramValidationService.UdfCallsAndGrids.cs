/*
 * Tracks which user-defined functions each ladder or IL line of a program unit calls, and checks
 * function block configurations shown in mapping grids. AddUdfCall and RemoveAllUdfCall maintain
 * the nested _udfCalls map (program unit, then line view model, then called functions), resetting
 * depths and running LookForInfiniteLoops. ValidateAllPtoMappingGrids first clears mapping-grid
 * messages for every matched block's program type, then builds a temporary configuration view
 * model per block, posts its problems as warnings and unsubscribes it. A last pass warns about
 * data logging blocks left neither configured nor used below the highest-index used block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.AccessControl;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Com;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        #region Methods

        /// <summary>
        /// Records that a line of parentPou calls calledUserFunctionPou; if any argument is null
        /// nothing happens. Recording the same call twice on one line appends it again, so a line's
        /// list can hold one function more than once.
        /// </summary>
        public void AddUdfCall(IlLadderPou parentPou, ILadderIlViewModelBase ladderOrIlLineViewModel,
            UserFunctionPou calledUserFunctionPou)
        {
            if (parentPou != null && ladderOrIlLineViewModel != null && calledUserFunctionPou != null)
            {
                // The outer entry for a program unit is created on its first recorded call,
                // together with the line's one-item list.
                if (_udfCalls.ContainsKey(parentPou))
                {
                    if (_udfCalls[parentPou].ContainsKey(ladderOrIlLineViewModel))
                    {
                        _udfCalls[parentPou][ladderOrIlLineViewModel].Add(calledUserFunctionPou);
                    }
                    else
                    {
                        _udfCalls[parentPou].Add(ladderOrIlLineViewModel, new List<UserFunctionPou>() { calledUserFunctionPou });
                    }
                }
                else
                {
                    _udfCalls
                        .Add(
                            parentPou, 
                            new Dictionary<ILadderIlViewModelBase, List<UserFunctionPou>>()
                        );
                    
                    _udfCalls[parentPou].Add(ladderOrIlLineViewModel, new List<UserFunctionPou>() { calledUserFunctionPou });
                }

                // Loop detection runs only when DisableLoopValidation is false and the parser
                // engine is not uploading; the called function's depth is reset to 1 first so the
                // search starts from it.
                if (!DisableLoopValidation
                    && !ServiceLocator.Current.GetInstance<IInstructionParserEngine>().IsUpload)
                {
                    calledUserFunctionPou.SetDepth(1);
                    LookForInfiniteLoops();
                }

            }
        }

        /// <summary>
        /// Removes every call recorded for one line, and the program unit's own entry once it has
        /// no lines left; unknown units or lines leave the map untouched and skip the loop search.
        /// </summary>
        public void RemoveAllUdfCall(IlLadderPou parentPou, ILadderIlViewModelBase ladderOrIlLineViewModel)
        {
            if (_udfCalls.ContainsKey(parentPou))
            {
                if (_udfCalls[parentPou].ContainsKey(ladderOrIlLineViewModel))
                {
                    if (!DisableLoopValidation
                        && !ServiceLocator.Current.GetInstance<IInstructionParserEngine>().IsUpload)
                    {
                        // Each function this line called gets its depth reset to 1 before the list
                        // is cleared, under the same flag and upload check as in AddUdfCall.
                        foreach (UserFunctionPou udf in _udfCalls[parentPou][ladderOrIlLineViewModel])
                        {
                            udf.SetDepth(1);
                        }
                    }
                    _udfCalls[parentPou][ladderOrIlLineViewModel].Clear();

                    _udfCalls[parentPou].Remove(ladderOrIlLineViewModel);
                    // When the removed line was the unit's last one, the unit leaves the map and
                    // its own depth is reset as well.
                    if (!_udfCalls[parentPou].Any())
                    {
                        _udfCalls.Remove(parentPou);
                        if (!DisableLoopValidation
                        && !ServiceLocator.Current.GetInstance<IInstructionParserEngine>().IsUpload)
                        {
                            parentPou.SetDepth(1);
                        }
                    }

                    // This call sits outside the flag check, so the loop search runs after every
                    // actual removal, even when loop validation is disabled or an upload is in
                    // progress.
                    LookForInfiniteLoops();
                }
            }

        }

        /// <summary>
        /// Rebuilds mapping-grid warnings for all function blocks in the context, then checks the
        /// order of configured data logging blocks.
        /// </summary>
        private void ValidateAllPtoMappingGrids()
        {
            // Clearing happens in a separate pass before any message is added, so a later block
            // sharing a program type cannot wipe warnings already posted for an earlier block.
            foreach (
                var fb in
                    SoMachineBasicContext.Instance.PlcObjects.AllPlcObjects().OfType<IFunctionBlock>())
            {
                // SingleOrDefault throws if more than one factory matches a block; a block with no
                // matching factory is skipped in both passes.
                var viewModelFactory =
                    FbConfigurationViewModelManager.Instance.Factories.SingleOrDefault(item => item.GetMatch(fb));
                if (viewModelFactory != null)
                {
                    _debugMessageService.ClearMappingGridConfigurationMessages(
                        viewModelFactory.AssociatedProgramType);
                }
            }

            foreach (
                var fb in
                    SoMachineBasicContext.Instance.PlcObjects.AllPlcObjects().OfType<IFunctionBlock>())
            {
                var viewModelFactory =
                    FbConfigurationViewModelManager.Instance.Factories.SingleOrDefault(item => item.GetMatch(fb));
                if (viewModelFactory != null)
                {
                    var viewModel = viewModelFactory.Create(fb);
                    List<FbConfigurationValidationError> errors;
                    // Each error from the view model's validator becomes one warning tagged with
                    // the block address and the factory's program type.
                    if (!viewModel.Validator.IsConfigurationValid(out errors))
                    {
                        foreach (FbConfigurationValidationError error in errors)
                        {
                            var debug = new DebugMessageViewModelBase(error.Description, MessageLevel.Warning,
                                MessageSource.MappingGridConfiguration, viewModel.BaseObject.Address,
                                viewModelFactory.AssociatedProgramType);
                            _debugMessageService.AddMessage(new DebugMessageViewModel(debug));
                        }
                    }
                    // For this view model the indexer returns error text for the named property; a
                    // non-empty result is posted as "address : text".
                    var pto = viewModel as McHomePtoViewModel;
                    if (pto != null)
                    {
                        if (!string.IsNullOrEmpty(pto["Mode"]))
                        {
                            var error = new DebugMessageViewModelBase(string.Format("{0} : {1}", pto.BaseObject.Address, pto["Mode"]), MessageLevel.Warning,
                                    MessageSource.MappingGridConfiguration, pto.BaseObject.Address,
                                    viewModelFactory.AssociatedProgramType);
                            _debugMessageService.AddMessage(new DebugMessageViewModel(error));
                        }
                    }
                    var readParameterVM = viewModel as McReadParameterPtoViewModel;
                    if (readParameterVM != null)
                    {
                        if (!string.IsNullOrEmpty(readParameterVM["ParameterNumber"]))
                        {
                            var error = new DebugMessageViewModelBase(string.Format("{0} : {1}", readParameterVM.BaseObject.Address, readParameterVM["ParameterNumber"]), MessageLevel.Warning,
                                    MessageSource.MappingGridConfiguration, readParameterVM.BaseObject.Address,
                                    viewModelFactory.AssociatedProgramType);
                            _debugMessageService.AddMessage(new DebugMessageViewModel(error));
                        }
                    }

                    var dataConfigurationVM = viewModel as DataConfigurationViewModelBase;

                    if (dataConfigurationVM != null)
                    {
                        // Only data logging and SMS view models have their Error text reported;
                        // other data configuration view models add nothing here.
                        if (dataConfigurationVM is DataLoggingViewModel || dataConfigurationVM is SendRecvSmsViewModel)
                        {
                            var messages = new List<string>();
                            if (!string.IsNullOrEmpty(dataConfigurationVM.Error))
                            {
                                messages.Add(dataConfigurationVM.Error);
                            }
                            if(messages.Any())
                            {
                                // Messages are joined with a trailing newline each, so a single
                                // error "E" becomes "E\n" in the posted text.
                                var error = messages.Aggregate(string.Empty, (current, message) => current + message + "\n");
                                
                                var debug = new DebugMessageViewModelBase(
                                    string.Format("{0} : {1}", dataConfigurationVM.BaseObject.Address, error),
                                    MessageLevel.Warning,
                                    MessageSource.MappingGridConfiguration, dataConfigurationVM.BaseObject.Address,
                                    viewModelFactory.AssociatedProgramType);

                                _debugMessageService.AddMessage(new DebugMessageViewModel(debug));
                            }
                            
                        }
                    }

                    // The view model exists only for this check, so its event subscriptions are
                    // dropped before moving to the next block.
                    viewModel.UnsubscribeEvent();
                }

            }

            #region validation for Data Logging Block added in anonymous container

            // View models are collected in context order, and a factory result that is not a
            // DataLoggingViewModel is stored as null.
            List<DataLoggingViewModel> listDataLoggingVMs = new List<DataLoggingViewModel>();
            foreach (
                var fb in
                    SoMachineBasicContext.Instance.PlcObjects.AllPlcObjects().OfType<DataLoggingBlock>())
            {
                var viewModelFactory =
                    FbConfigurationViewModelManager.Instance.Factories.SingleOrDefault(item => item.GetMatch(fb));
                if (viewModelFactory != null)
                {
                    listDataLoggingVMs.Add(viewModelFactory.Create(fb) as DataLoggingViewModel);

                }
            }

            // Finds the used data logging block with the highest Index; if none is used, no
            // ordering warning is produced.
            var lastConfiguredBlock = listDataLoggingVMs.Where(vm => vm.BaseObject.Used).Select(vm => vm.BaseObject).OrderBy(vm => vm.Index).LastOrDefault();
            if (lastConfiguredBlock != null)
            {
                // List position i is read as the block with Index i. Example: used blocks at Index
                // 0 and 3 make positions 0 to 3 checked, so blocks 1 and 2 are warned about if
                // neither configured nor used.
                for (int i = 0; i <= lastConfiguredBlock.Index; i++)
                {
                    var dataloggingBlock = listDataLoggingVMs.ElementAt(i);
                    if (dataloggingBlock != null && !dataloggingBlock.DataLoggingBlock.IsConfigured &&
                        !dataloggingBlock.DataLoggingBlock.Used)
                    {
                        _debugMessageService.AddMessage(
                        new DebugMessageViewModel(
                            new DebugMessageViewModelBase(string.Format(Resources.LocalizationResources.LadderInvalidDescriptor_NotConfiguredFunctionBlock, dataloggingBlock.BaseObject.Address),
                                MessageLevel.Warning, MessageSource.MappingGridConfiguration, dataloggingBlock.BaseObject.Address
                                , ProgramTreeItemType.DataLoggingBlock)));
                    }
                }
            }
            // All collected view models are unsubscribed after the check, including ones that
            // raised no warning.
            foreach (var dataLoggingVM in listDataLoggingVMs)
            {
                dataLoggingVM.UnsubscribeEvent();
            }

            #endregion
        }

        #endregion
    }
}
