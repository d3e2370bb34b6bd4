/*
 * Wraps a HighSpeedCounter model for the module editor and hands its detailed configuration to an
 * HscAdvancedViewModel created in the constructor. Dirty state, validity and error text each
 * combine the base view model's answer with the advanced view model's answer. Save and clean go
 * through the advanced view model first and then the base, and end by marking this view model
 * clean. The constructor subscribes to change events on the model and on the advanced view model,
 * and UnsubscribeEvent removes those subscriptions again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.HighSpeedCounterViewModels
{
    public class HighSpeedCounterViewModel : ConfigurationViewModelBase<HighSpeedCounter>, IReleaseEvent
    {
        private readonly HscAdvancedViewModel _hscAdvancedViewModel;   

        public HscAdvancedViewModel HscAdvancedViewModel
        {
            get
            {
                return _hscAdvancedViewModel;
            }
        }

        /// <summary>
        /// Used and IsConfigured compute the same value: both are true whenever the advanced view
        /// model's type is anything other than Unused.
        /// </summary>
        public bool Used
        {
            get
            {
                return HscAdvancedViewModel.ViewModelType != HscViewModelTypeEnum.Unused;
            }
        }

        public bool IsConfigured
        {
            get
            {
                return HscAdvancedViewModel.ViewModelType != HscViewModelTypeEnum.Unused;
            }
        }

        public HighSpeedCounterViewModel(HighSpeedCounter highSpeedCounter, string cpuReference)
            : base(highSpeedCounter)
        {
            if (BaseObject != null)
            {
                BaseObject.PropertyChanged += ModelPropertyChanged;

                _hscAdvancedViewModel = new HscAdvancedViewModel(BaseObject, this, cpuReference);
                _hscAdvancedViewModel.PropertyChanged += OnAdvancedViewModelChanged;

                // Starts from a clean state. The clean step only acts when DeepDirty reports
                // pending edits.
                CleanCurrentViewModel();
            }
        }

        void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only symbol and comment changes made directly to the model object mark this view
            // model clean again; unrelated properties leave pending edits alone.
            if (e == null || (e.PropertyName != "Symbol" && e.PropertyName != "Comment"))
            {
                return;
            }
            SetClean();
        }

        /// <summary>
        /// Used and IsConfigured both derive from ViewModelType, so a change to ViewModelType is
        /// re-announced for both. Changes to other advanced properties are not passed on from here.
        /// </summary>
        void OnAdvancedViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("ViewModelType"))
            {
                OnCleanPropertyChanged("IsConfigured");
                OnCleanPropertyChanged("Used");
            }
        }

        public override void SaveCurrentViewModel()
        {
            // The advanced view model is saved before the base. Afterwards HscAdvancedViewModel is
            // announced as changed so bindings on it refresh, and only then is this view model
            // marked clean.
            _hscAdvancedViewModel.SaveCurrentViewModel();
            base.SaveCurrentViewModel();
            OnCleanPropertyChanged("HscAdvancedViewModel");
            SetClean();
        }

        public override void CleanCurrentViewModel()
        {
            // Does nothing when neither the base nor the advanced view model has pending edits.
            if (DeepDirty)
            {
                _hscAdvancedViewModel.CleanCurrentViewModel();
                base.CleanCurrentViewModel();
                SetClean();
            }
        }

        public override bool IsValid
        {
            get
            {
                // An unconfigured counter is valid as soon as Error is empty. A configured counter
                // also needs the advanced view model to report itself valid.
                return string.IsNullOrEmpty(Error) && (!IsConfigured || (IsConfigured && _hscAdvancedViewModel.IsValid));
            }
        }

        public override bool DeepDirty
        {
            get
            {
                return base.DeepDirty || _hscAdvancedViewModel.DeepDirty;
            }
        }

        public override string Error
        {
            get
            {
                // Joins the base error text with the message for the HscAdvancedViewModel column,
                // so a message from either part makes Error non-empty.
                return base.Error + this["HscAdvancedViewModel"];
            }
        }

        public override string this[string columnName]
        {
            get
            {
                // Only the HscAdvancedViewModel column gets its own checks. Any column for which
                // those checks return nothing falls back to the base indexer, and an empty string
                // is returned when the base has no message either.
                switch (columnName)
                {
                    case "HscAdvancedViewModel":
                        if (IsConfigured)
                        {
                            // The advanced view model's own error is shown only while the
                            // application allows the configuration to be edited. Otherwise an
                            // invalid configuration drops through to the generic messages below.
                            if (!string.IsNullOrEmpty(_hscAdvancedViewModel.Error) && SoMachineBasicContext.Instance.ApplicationContext.CanEditConfiguration)
                            {
                                return _hscAdvancedViewModel.Error;
                            }
                            if (!HscAdvancedViewModel.IsValid)
                            {
                                // Looks for a repeated subroutine number among the thresholds and
                                // skips blank ones. For example, the numbers "3", "", "3" return
                                // the equal-number message at the second "3", while "3", "4"
                                // finish the loop and return the missing-configuration message.
                                var srList = new List<string>();
                                foreach (ThresholdViewModel threshold in HscAdvancedViewModel.HscMainTypeViewModel.Thresholds)
                                {
                                    if (string.IsNullOrEmpty(threshold.SubroutineNumber))
                                    {
                                        continue;
                                    }

                                    if (srList.Contains(threshold.SubroutineNumber))
                                    {
                                        return LocalizationResources.ErrorCausedByEqualSrNumberMessage;
                                    }
                                    srList.Add(threshold.SubroutineNumber);
                                }
                                return LocalizationResources.HscConfigurationMissing;
                            }
                        }
                        break;
                }
                if (!string.IsNullOrEmpty(base[columnName]))
                {
                    return base[columnName];
                }
                return string.Empty;
            }
        }

        public override void UnsubscribeEvent()
        {
            // Removes the handlers added in the constructor from both the advanced view model and
            // the model, so neither calls back into this instance afterwards. The null checks let
            // this run when construction received a null model.
            base.UnsubscribeEvent();
            if (_hscAdvancedViewModel != null)
            {
                _hscAdvancedViewModel.UnsubscribeEvent();
                _hscAdvancedViewModel.PropertyChanged -= OnAdvancedViewModelChanged;
            }
            if (BaseObject != null)
            {
                BaseObject.PropertyChanged -= ModelPropertyChanged;
            }
        }
    }
}
