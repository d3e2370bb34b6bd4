/*
 * Edits the pulse train outputs of one device, with one view model per output kept in an
 * observable collection that the view binds to. Handlers attached to each view model re-check
 * symbol uniqueness across the whole collection when a symbol changes. They also ask the shared IO
 * provider to recompute availability, together with the device's high speed counters, when a type
 * or output mode changes. Apply and cancel commands act on the selected view model or on every
 * dirty one. Pasting a copied configuration first trials it on a clone of the PLC to build a
 * report, then loads it into the live object and rebuilds all view models. UnsubscribeEvent must
 * run on release to detach those handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities;
using CommonLocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// Release goes through UnsubscribeEvent, which disposes the base controller and detaches the
    /// handlers from every view model.
    /// </summary>
    public class PulseTrainOutputController : HardwareController<PulseTrainOutputCopyPaste>, IReleaseEvent
    {
        #region Attributes

        /// <summary>
        /// Device whose PulseTrainOutputs and HighSpeedCounters are edited; when it is null the
        /// controller starts with empty collections and no handlers.
        /// </summary>
        private readonly DeviceObject _source;

        /// <summary>
        /// Drives the "Selected" commands and copy/paste; null disables all of them.
        /// </summary>
        private PulseGeneratorViewModel _selectedDataObjectVm;

        /// <summary>
        /// One entry per output of the source, in the order of the source. UpdateAvailabilities
        /// passes each entry's position as the modified index, while Type and OutputMode changes
        /// pass the generator's GlobalIndex.
        /// </summary>
        private readonly ObservableCollection<PulseGeneratorViewModel> _allDataObjectsVm;

        /// <summary>
        /// Filled once in the constructor from the source; a paste rebuilds the view models but
        /// does not refill this list.
        /// </summary>
        private readonly List<HighSpeedCounter> _hscObjects;

        private readonly PulseTrainOutputIoProvider _ptoIoProvider;
        #endregion Attributes

        #region Properties

        public ObservableCollection<PulseGeneratorViewModel> AllDataObjectsVm
        {
            get
            {
                return _allDataObjectsVm;
            }
        }

        public PulseGeneratorViewModel SelectedDataObjectVm
        {
            get
            {
                return _selectedDataObjectVm;
            }

            set
            {
                _selectedDataObjectVm = value;
                RaisePropertyChanged("SelectedDataObjectVm");
            }
        }

        #endregion Properties

        #region Constructor

        public PulseTrainOutputController(DeviceObject source)
        {
            _source = source;
            _allDataObjectsVm = new ObservableCollection<PulseGeneratorViewModel>();
            _hscObjects = new List<HighSpeedCounter>();
            // The "as" cast gives null both when no provider is registered for PulseTrainOutput
            // and when the registered one is of another type, so both cases end in the exception
            // below.
            this._ptoIoProvider = IoProviderManager.Instance.GetIoProvider(typeof(PulseTrainOutput)) as PulseTrainOutputIoProvider;
            if (this._ptoIoProvider == null)
            {
                throw new InvalidOperationException("The ptoIoProvider can not be null");
            }

            // With a null source nothing is initialized, so every command sees an empty
            // collection.
            if (source != null)
            {
                _hscObjects.AddRange(source.HighSpeedCounters);
                InitializeViewModel();
            }
        }

        #endregion Constructor

        private void OnPulseGeneratorViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var objectVm = sender as PulseGeneratorViewModel;
            // Only a "Symbol" change triggers the check; other property changes of the view model
            // are ignored here.
            if (objectVm != null && e.PropertyName.Equals("Symbol"))
            {
                // The whole collection is rechecked because renaming one output can make another
                // output's symbol become duplicate or unique again.
                SymbolValidationHelper.RefreshSymbolUnicity<PulseTrainOutput>(_allDataObjectsVm);
            }
        }

        private void AdvancedViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var advancedVm = sender as PulseGeneratorAdvancedViewModel;
            if (advancedVm != null)
            {
                // Only these two properties affect the availability computed by the IO provider;
                // other advanced settings are ignored here.
                if (e.PropertyName.Equals("Type") || e.PropertyName.Equals("OutputMode"))
                {
                    UpdatePtoVsCwCcwAvailability(advancedVm.PulseGenerator.GlobalIndex);
                }
            }
        }

        private void InitializeViewModel()
        {
            // Every handler attached in this loop must be removed by ResetViewModel before the
            // collection is rebuilt, otherwise discarded view models keep calling this controller.
            foreach (PulseTrainOutput pto in _source.PulseTrainOutputs)
            {
                var advanced = new PulseGeneratorViewModel(pto, CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration);
                advanced.PropertyChanged += OnPulseGeneratorViewModelPropertyChanged;
                advanced.AdvancedViewModel.PropertyChanged += AdvancedViewModelOnPropertyChanged;
                _allDataObjectsVm.Add(advanced);
            }

            // Run after all view models are added, so each availability computation sees the
            // complete collection.
            UpdateAvailabilities();
        }

        /// <summary>
        /// Detaches handlers but leaves the collection untouched; callers clear it themselves, as
        /// the paste path does.
        /// </summary>
        private void ResetViewModel()
        {
            foreach (var advancedViewModel in this._allDataObjectsVm)
            {
                advancedViewModel.AdvancedViewModel.PropertyChanged -= AdvancedViewModelOnPropertyChanged;
                advancedViewModel.PropertyChanged -= OnPulseGeneratorViewModelPropertyChanged;
                advancedViewModel.UnsubscribeEvent();
            }
        }

        private void UpdateAvailabilities()
        {
            for (int i = 0; i < _allDataObjectsVm.Count; i++)
            {
                UpdatePtoVsCwCcwAvailability(i);
            }
        }

        private void UpdatePtoVsCwCcwAvailability(int ptoIndexModified)
        {
            this._ptoIoProvider.UpdatePtoVsCwCcwAvailability(this._allDataObjectsVm, this._hscObjects, ptoIndexModified);
        }

        /// <summary>
        /// Saves only view models that are both dirty and valid, so a dirty invalid one keeps its
        /// edits unsaved; validation runs even when nothing was saved.
        /// </summary>
        protected void ApplyAllCommandExecute()
        {
            foreach (PulseGeneratorViewModel objectVm in _allDataObjectsVm)
            {
                if (objectVm.DeepDirty && objectVm.IsValid)
                {
                    objectVm.SaveCurrentViewModel();
                }
            }

            RunValidation();
        }

        /// <summary>
        /// Enabled only when at least one view model is dirty and all of them, clean ones included,
        /// are valid. For example, one dirty valid output plus one clean invalid output gives
        /// false.
        /// </summary>
        protected bool ApplyAllCommandCanExecute()
        {
            if (_allDataObjectsVm.Any(objectVm => objectVm.DeepDirty))
            {
                return _allDataObjectsVm.All(objectVm => objectVm.IsValid);
            }

            return false;
        }

        /// <summary>
        /// Reverts every dirty view model to its stored object; clean ones are not touched.
        /// </summary>
        protected void CancelAllCommandExecute()
        {
            foreach (PulseGeneratorViewModel objectVm in _allDataObjectsVm)
            {
                if (objectVm.DeepDirty)
                {
                    objectVm.CleanCurrentViewModel();
                }
            }
        }

        protected bool CancelAllCommandCanExecute()
        {
            return _allDataObjectsVm.Any(objectVm => objectVm.DeepDirty);
        }

        /// <summary>
        /// Does nothing when the address is null or empty, when no view is attached, or when the
        /// view is not an IModuleEditorView. Any answer other than Yes leaves every function block
        /// unchanged.
        /// </summary>
        public void ResetObsoletePtoConfiguration(string deletedPtoAddress)
        {
            if (!string.IsNullOrEmpty(deletedPtoAddress) && this.AttachedView != null)
            {
                var moduleConfView = this.AttachedView as IModuleEditorView;
                if (moduleConfView != null)
                {
                    var viewModel = new ObsoleteConfOptionViewModel(new List<string> { deletedPtoAddress });
                    QuestionResponses response = moduleConfView.AskUserBeforeResetingConf(viewModel);
                    if (response == QuestionResponses.Yes)
                    {
                        // Lazy query, evaluated again for each function block, so it reads the
                        // options the user ticked in the dialog that has already closed.
                        IEnumerable<string> deletedPtoDrives = viewModel.PtoDriveOptionViewModel.Where(optionVm => optionVm.IsToBeDeleted).Select(optionVm => optionVm.PtoDriveFbAddress);
                        foreach (PtoFunctionBlockBase ptoFb in SoMachineBasicContext.Instance.PlcObjects.AllPlcObjects().OfType<PtoFunctionBlockBase>())
                        {
                            // Each block's axis is compared by its string form against the deleted
                            // addresses, for example an axis whose string equals the address of an
                            // output that was ticked for deletion.
                            string ptoAxisValue = ptoFb.Axis.Value.GetStringValue();
                            if (deletedPtoDrives.Any(deletedDrvAddress => ptoAxisValue.Equals(deletedDrvAddress)))
                            {
                                // A block whose axis already holds -1 is left alone, so only
                                // blocks that still reference a deleted address are written.
                                if ((int)ptoFb.Axis.Value != -1)
                                {
                                    // Casting -1 to PtoAxis puts the axis into a value that is no
                                    // longer equal to any deleted address.
                                    ptoFb.Axis.Value = (PtoAxis)(-1);  
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves the selected view model when it is dirty, and first offers to clear function block
        /// axes that reference its address if this save changes a stored PTO type to another type.
        /// </summary>
        protected void ApplySelectedCommandExecute()
        {
            if (_selectedDataObjectVm != null && _selectedDataObjectVm.DeepDirty)
            {
                if (_selectedDataObjectVm.AdvancedViewModel != null && _selectedDataObjectVm.AdvancedViewModel.PulseGenerator != null)
                {
                    // Compares the stored generator's Type with the edited Type of the advanced
                    // view model; the prompt is needed only when a stored PTO stops being a PTO.
                    if (_selectedDataObjectVm.AdvancedViewModel.PulseGenerator.Type == PtoTypeEnum.PTO && _selectedDataObjectVm.AdvancedViewModel.Type != _selectedDataObjectVm.AdvancedViewModel.PulseGenerator.Type)
                    {
                        string deletedPtoAddress = _selectedDataObjectVm.AdvancedViewModel.PulseGenerator.Address;
                        // The user is asked only when at least one function block axis actually
                        // refers to this output's address.
                        if (SoMachineBasicContext.Instance.PlcObjects.AllPlcObjects().OfType<PtoFunctionBlockBase>().Any(ptoFb => ptoFb.Axis.Value.GetStringValue() == deletedPtoAddress))
                        {
                            ResetObsoletePtoConfiguration(deletedPtoAddress);
                        }
                    }
                }

                // The save happens whatever the user answered in the prompt.
                _selectedDataObjectVm.SaveCurrentViewModel();
            }

            RunValidation();
        }

        protected bool ApplySelectedCommandCanExecute()
        {
            return _selectedDataObjectVm != null && _selectedDataObjectVm.IsValid && _selectedDataObjectVm.DeepDirty;
        }

        protected void CancelSelectedCommandExecute()
        {
            if (_selectedDataObjectVm != null && _selectedDataObjectVm.DeepDirty)
            {
                _selectedDataObjectVm.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Checks the dirty flag of the advanced view model, while the other selected commands
        /// check the dirty flag of the view model itself.
        /// </summary>
        protected bool CancelSelectedCommandCanExecute()
        {
            return _selectedDataObjectVm != null && _selectedDataObjectVm.AdvancedViewModel != null && _selectedDataObjectVm.AdvancedViewModel.DeepDirty;
        }

        #region Copy / Paste configuration

        /// <summary>
        /// Copy and paste need no unsaved edits anywhere in the collection, plus a selection that
        /// has a base object.
        /// </summary>
        private bool CopyPasteConfigurationCondition()
        {
            return !CancelAllCommandCanExecute() && SelectedDataObjectVm != null && SelectedDataObjectVm.BaseObject != null;
        }

        protected override bool CopyConfigurationCommandCanExecute()
        {
            if (!CopyPasteConfigurationCondition())
            {
                return false;
            }
            // Wraps the selected object with the device reference so the base class can decide
            // whether this pair can be copied.
            var clone = new PulseTrainOutputCopyPaste
            {
                PulseTrainOutput = SelectedDataObjectVm.BaseObject,
                Reference = this._source.Reference
            };

            // An output still in its default configuration cannot be copied.
            return !SelectedDataObjectVm.BaseObject.IsConfigurationByDefault() && this.CopyConfigurationCommandCanExecute(clone);
        }

        protected override void CopyConfigurationCommandExecute()
        {
            var clone = new PulseTrainOutputCopyPaste
            {
                PulseTrainOutput = SelectedDataObjectVm.BaseObject,
                Reference = this._source.Reference
            };

            this.CopyConfigurationCommandExecute(clone);
        }

        protected override bool PasteConfigurationCommandCanExecute()
        {
            if (!CopyPasteConfigurationCondition())
            {
                return false;
            }

            var clone = new PulseTrainOutputCopyPaste
            {
                PulseTrainOutput = SelectedDataObjectVm.BaseObject,
                Reference = this._source.Reference
            };
            return PasteConfigurationCommandCanExecute(clone);
        }

        protected override void PasteConfigurationCommandExecute()
        {
            // The clipboard holds an XML clone; its output replaces the selected output's
            // configuration only after the checks below pass.
            var copyPasteClone = ClipboardHelper.GetCloneXmlDataFromClipboard<PulseTrainOutputCopyPaste>();
            var data = copyPasteClone.PulseTrainOutput;
            // Pasting is allowed only onto the same index; for example, data copied from index 1
            // is rejected on index 0 with a warning and nothing is changed.
            if (SelectedDataObjectVm.BaseObject.Index != data.Index)
            {
                AttachedView.Display(string.Format(LocalizationResources.PasteIncompatibleAddressIndexMessage, data.Address), LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Warning);
                return;
            }

            // Rejects a type the project's management level does not support; an empty message
            // means the paste can proceed.
            string errorMessage = PulseTrainOutputConfigurationError(data);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                AttachedView.Display(errorMessage, LocalizationResources.dlgInvalidOperationTitle, InformationLevel.Warning);
                return;
            }

            PlcEntity plcEntity = CurrentProject.HardwareConfiguration.Plc;
            // The data is first loaded into a clone of the PLC so the report can be built without
            // touching the live configuration; declining the report returns before anything is
            // changed.
            var ioMappingScan = plcEntity.Clone() as PlcEntity;
            if (ioMappingScan != null)
            {
                var pto = ioMappingScan.Cpu.PulseTrainOutputs.FirstOrDefault(p => p.Index == data.Index);
                pto.Load(data);
                pto.SetDeepClean();
                // The temporary provider built on the clone is disposed when the using block ends,
                // and the shared provider is not involved.
                using (var ioProvider = new PulseTrainOutputIoProvider(ioMappingScan))
                {
                    var reportMessages = ioProvider.BuildReport();
                    if (reportMessages.Any())
                    {
                        if (!ServiceLocator
                            .Current.GetInstance<IProgramWorkspaceController>().AttachedView.ShowReportMessagesWithConfirmation(reportMessages, LocalizationResources.ConversionReportTitle2, true))
                        {
                            return;
                        }
                    }
                }
            }

            // The target keeps its own symbol and comment, because loading the data would
            // otherwise bring over those of the copied output.
            var customSymbol = new CustomSymbol { Comment = SelectedDataObjectVm.BaseObject.Comment, Symbol = SelectedDataObjectVm.BaseObject.Symbol };
            SelectedDataObjectVm.BaseObject.Load(data);
            SelectedDataObjectVm.BaseObject.LoadSymbolAndComment(customSymbol);
            // The selection is cleared first because the selected view model is about to be
            // discarded.
            SelectedDataObjectVm = null;
            // The shared provider drops its IO subscriptions before rebuilding the mapping from
            // the updated object.
            this._ptoIoProvider.UnSubscribeAssignableIo();
            this._ptoIoProvider.UpdateIoMapping();
            // The old view models lose their handlers, then the collection is refilled with fresh
            // view models built from the updated objects.
            ResetViewModel();
            _allDataObjectsVm.Clear();
            InitializeViewModel();
            // Saving every new view model right away marks them all clean, so the paste does not
            // leave pending edits.
            foreach (var objectVm in _allDataObjectsVm)
            {
                objectVm.SaveCurrentViewModel();
            }

            RaisePropertyChanged("AllDataObjectsVm");
            RunValidation();
        }

        /// <summary>
        /// Returns a formatted message when the project's management level does not support the
        /// output's type, and an empty string when it does or when the type is neither of the two
        /// handled here.
        /// </summary>
        private string PulseTrainOutputConfigurationError(PulseTrainOutput newPulseTrainOutput)
        {
            switch (newPulseTrainOutput.Type)
            {
                case PtoTypeEnum.PTO:
                    if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsPto(this.CurrentProject.ManagementLevel))
                    {
                        return string.Format(CommonLocalizationResources.ConfigurationErrorFllowingFL, CommonLocalizationResources.enumPTO, "2.0");
                    }
                    return string.Empty;
                case PtoTypeEnum.FREQGEN:
                    if (!JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsFrequencyGenerator(this.CurrentProject.ManagementLevel))
                    {
                        return string.Format(CommonLocalizationResources.ConfigurationErrorFllowingFL, CommonLocalizationResources.enumFREQGEN, "4.0");
                    }
                    return string.Empty;
            }

            return string.Empty;
        }

        #endregion Copy / Paste configuration

        /// <summary>
        /// Disposes the base controller, then detaches the handlers from every view model still in
        /// the collection.
        /// </summary>
        public void UnsubscribeEvent()
        {
            this.Dispose(true);
            ResetViewModel();
        }
    }
}
