/*
 * Configures a data logging function block by combining the symbol and parameter editing of
 * FbConfigurationViewModelBase with a nested DataLoggingAdvancedViewModel that holds the logging
 * settings and records. Save, clean, dirty tracking, error reporting and event unsubscription run
 * on this view model and then forward to the nested one. VirtualizeCurrentFunctionBlock merges the
 * nested model's pending values into a clone of the block, so parameter validation sees unsaved
 * edits.
 */
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.DataLogging
{
    public class DataLoggingViewModel : FbConfigurationViewModelBase
    {
        #region -- Members --
        
        /// <summary>
        /// Created once in the constructor, receives this instance, and is never replaced.
        /// </summary>
        readonly DataLoggingAdvancedViewModel _dataLoggingAdvancedViewModel;
        
        public DataLoggingAdvancedViewModel DataLoggingAdvancedViewModel
        {
            get { return _dataLoggingAdvancedViewModel; }
        }

        public DataLoggingBlock DataLoggingBlock
        {
            // Casts the block held by the base class, which the constructor fills with the
            // DataLoggingBlock it receives.
            get { return (DataLoggingBlock)AssociatedFunctionBlock; }
        }
        #endregion

        #region -- Constructors --

        /// <summary>
        /// datalogging block Constructor 
        /// </summary>
        /// <param name="dataLoggingBlock"> pointer to the current datalogging block</param>
        public DataLoggingViewModel(DataLoggingBlock dataLoggingBlock):base(dataLoggingBlock)
        {
            // The nested view model must exist before CleanCurrentViewModel runs, because that
            // call also loads and cleans it.
            _dataLoggingAdvancedViewModel = new DataLoggingAdvancedViewModel(this);
            CleanCurrentViewModel();
        }
        #endregion
        /// <summary>
        /// Evaluate : update wizard error
        /// </summary>
        public void EvaluateAssistantError()
        {
            // Raising a change for the nested property name makes bindings re-query the indexer
            // entry that reports the nested view model's error.
            OnCleanPropertyChanged("DataLoggingAdvancedViewModel");
        }

        public override bool DeepDirty
        {
            // Dirty when either this view model or the nested one has unsaved edits.
            get { return Dirty || _dataLoggingAdvancedViewModel.DeepDirty; }
        }

        #region Method(s)

        //Virtualize the element block
        public override IFunctionBlock VirtualizeCurrentFunctionBlock()
        {
            // Works on a clone so the saved block stays untouched; the advanced settings and
            // records are then copied from the nested view model, and each record's Address
            // becomes the record Value.
            var virtualElement = (DataLoggingBlock)DataLoggingBlock.Clone();
            virtualElement.AddDateTime = _dataLoggingAdvancedViewModel.AddDateTime;
            virtualElement.DataLoggingType = _dataLoggingAdvancedViewModel.DataLoggingType;
            virtualElement.MaxFileSize = _dataLoggingAdvancedViewModel.MaxFileSize;
            virtualElement.Records.Clear();
            foreach (DataLoggingRecordViewModel recorViewModel in _dataLoggingAdvancedViewModel.Records)
            {
                virtualElement.Records.Add(new DataLoggingRecord { Index = recorViewModel.Index, Value = recorViewModel.Address });
            }

            return virtualElement;
        }
        #endregion

        #region Method(s)

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:AvoidCallingOverridableMethodsInConstructors", Justification = "Exception asserted in the dirty block")]
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null) 
            {
                return;
            }

            base.OnModelPropertyChanged(sender, e);

        }

        #endregion

        #region -- IViewModelBase implementation --
        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                base.SaveCurrentViewModel();

                // The nested settings are saved only when they have edits, and the error
                // notification follows so that the view re-evaluates the saved state.
                if (_dataLoggingAdvancedViewModel.DeepDirty)
                {
                    // Save new parameters value
                    ((IDirtyViewModel)_dataLoggingAdvancedViewModel).SaveCurrentViewModel();

                    //final evaluation
                    EvaluateAssistantError();
                }
                // Marked clean only once saved, like the base save; invalid edits stay dirty.
                SetClean();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Own fields are reloaded first, then the nested view model, and the error entry is
            // announced again after both are clean.
            base.CleanCurrentViewModel();
            ((IDirtyViewModel)_dataLoggingAdvancedViewModel).CleanCurrentViewModel();
            EvaluateAssistantError();
            SetClean();
        }
        #endregion

        #region === IDataErrorInfo ===

        public override string Error
        {
            get
            {
                string result = base.Error;
                // Nested errors are appended to the symbol error with no separator, so when both
                // fail the two messages run together.
                result += this["DataLoggingAdvancedViewModel"];
                return result;
            }
        }
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // Any other column goes down the base chain: parameter validation on the
                    // virtualized block first, then symbol validation.
                    case "DataLoggingAdvancedViewModel":
                        if (!_dataLoggingAdvancedViewModel.IsValid)
                        {
                            return _dataLoggingAdvancedViewModel.Error;
                        }
                        break;
                    default:
                        return base[columnName];
                }
                return string.Empty;
            }
        }
        #endregion

        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            _dataLoggingAdvancedViewModel.UnsubscribeEvent();
        }
    }
}
