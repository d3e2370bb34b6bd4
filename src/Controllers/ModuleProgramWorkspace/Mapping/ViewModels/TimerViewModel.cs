/*
 * Edits one TimerTM through a bindable copy of its type, time base, preset, adjustable, retentive
 * and dynamic-preset settings. The preset is kept as text so that any typed value can be held and
 * checked by the string indexer, and it is parsed to ushort again on save. The options offered
 * depend on the current project's management level and on the timer type. The view model therefore
 * listens to the project for management-level changes, and UnsubscribeEvent must be called to
 * detach it. An optional constructor argument removes the millisecond base for timers at or above
 * a given index.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class TimerViewModel : DataConfigurationViewModelBase
    {
        #region Local properties

        public const string TypePropertyName = "Type";
        public const string TimeBasePropertyName = "Base";
        public const string PresetPropertyName = "Preset";
        
        /// <summary>
        /// Time bases offered to the user. The list starts with every enum value and may lose Ms in
        /// the second constructor; the time-base check rejects any base not in it.
        /// </summary>
        private readonly ObservableCollection<TimerTimeBaseEnum> _bases;
        private readonly TimerTM _timer;

        /// <summary>
        /// Text form of the preset, so invalid input can be held and reported by validation.
        /// </summary>
        private string _preset;
        private bool _adjustable;
        private TimerTypeEnum _type;
        private TimerTimeBaseEnum _base;
        private bool _isRetentive;
        private bool _isDynamicPreset;

        public const string IsRetentivePropertyName = "IsRetentive";
        public const string IsDynamicPresetPropertyName = "IsDynamicPreset";
        #endregion

        #region Constructor
        public TimerTypeEnum Type
        {
            get
            {
                return _type;
            }

            set
            {
                // Only a real change resets retentive mode and re-raises availability.
                if (value != _type)
                {
                    _type = value;

                    // When the type has been set to TP, initialize IsRetentive property to false
                    if (value == TimerTypeEnum.TP)
					{
                        IsRetentive = false;
					}

                    OnPropertyChanged(TypePropertyName);
                    // Both availability flags depend on the type, so bindings re-read them.
                    OnPropertyChanged("IsRetentiveAvailable");
                    OnPropertyChanged("IsDynamicPresetAvailable");
                }
            }
        }

        public string Preset
        {
            get
            {
                return _preset;
            }

            set
            {
                _preset = value;
                OnPropertyChanged(PresetPropertyName);
            }
        }

        public bool Adjustable
        {
            get
            {
                return _adjustable;
            }

            set
            {
                _adjustable = value;
                OnPropertyChanged("Adjustable");
            }
        }

        public TimerTimeBaseEnum Base
        {
            get
            {
                return _base;
            }

            set
            {
                _base = value;
                OnPropertyChanged(TimeBasePropertyName);
            }
        }

        public bool IsRetentive
        {
            get
            {
                return _isRetentive;
            }

            set
            {
                if (_isRetentive != value)
                {
                    _isRetentive = value;
                    OnPropertyChanged(IsRetentivePropertyName);
                }
            }
        }

        public bool IsDynamicPreset
        {
            get
            {
                return _isDynamicPreset;
            }

            set
            {
                if (_isDynamicPreset != value)
                {
                    _isDynamicPreset = value;
                    OnPropertyChanged(IsDynamicPresetPropertyName);
                }
            }
        }

        /// <summary>
        /// Retentive mode needs support at the project's management level and is never offered for
        /// TP timers, matching the Type setter clearing IsRetentive for TP.
        /// </summary>
        public bool IsRetentiveAvailable
        {
            get
            {
                return Supports.SupportsTimerRetentive(CurrentProject.ManagementLevel) &&
                       (_type != TimerTypeEnum.TP);
            }
        }

        public bool IsDynamicPresetAvailable
        {
            get
            {
                return Supports.SupportsNewPresetTimerMode(CurrentProject.ManagementLevel);
            }
        }

        public ObservableCollection<TimerTimeBaseEnum> Bases
        {
            get
            {
                return _bases;
            }
        }

        public override bool IsEditableOnline
        {
            get { return true; }
        }

        /// <summary>
        /// Copies the timer's state, turning the numeric preset into its string form.
        /// </summary>
        public TimerViewModel(TimerTM timer)
            : base(timer, true)
        {
            if (timer != null)
            {
                _timer = timer;
                _type = _timer.Type;
                _base = _timer.Base;
                _preset = _timer.Preset.ToString();
                _adjustable = _timer.Adjustable;
                _isRetentive = timer.IsRetentive;
                _isDynamicPreset = timer.IsDynamicPreset;
            }

            _bases = new ObservableCollection<TimerTimeBaseEnum>((TimerTimeBaseEnum[])Enum.GetValues(typeof(TimerTimeBaseEnum)));
            // The project holds this handler, so UnsubscribeEvent has to remove it when the view
            // model is discarded.
            CurrentProject.PropertyChanged += CurrentProjectOnPropertyChanged;
        }

        private void CurrentProjectOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "ManagementLevel")
            {
                OnCleanPropertyChanged("IsRetentiveAvailable");
                OnCleanPropertyChanged("IsDynamicPresetAvailable");
            }
        }

        public ProjectDescriptor CurrentProject
        {
            get
            {
                return SoMachineBasicContext.Instance.CurrentProject;
            }
        }

        /// <summary>
        /// Timers with an index below numberOf1MsTimerBase keep the Ms base. For example, with 4,
        /// timers 0 to 3 may use Ms and timer 4 onwards may not. An Ms base already loaded stays in
        /// _base, and the time-base check then reports it.
        /// </summary>
        public TimerViewModel(TimerTM timer, int numberOf1MsTimerBase)
            : this(timer)
        {
            if (_timer.Index >= numberOf1MsTimerBase)
            {
                _bases.Remove(TimerTimeBaseEnum.Ms);
            }
        }
        #endregion

        #region Overriden methods

        /// <summary>
        /// Mirrors a change on the timer into the matching property through its setter, so bindings
        /// are notified.
        /// </summary>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.PropertyName == TypePropertyName)
            {
                Type = _timer.Type;
            }

            else if (e.PropertyName == TimeBasePropertyName)
            {
                Base = _timer.Base;
            }

            else if (e.PropertyName == "Adjustable")
            {
                Adjustable = _timer.Adjustable;
            }

            else if (e.PropertyName == PresetPropertyName)
            {
                Preset = _timer.Preset.ToString();
            }
            else if (e.PropertyName == IsRetentivePropertyName)
            {
                IsRetentive = _timer.IsRetentive;
            }
            else if (e.PropertyName == IsDynamicPresetPropertyName)
            {
                IsDynamicPreset = _timer.IsDynamicPreset;
            }

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Concatenates the base error with the preset and time-base messages. Each part is empty
        /// when valid, so the result is empty only if all three are.
        /// </summary>
        public override string Error
        {
            get
            {
                return base.Error + this[PresetPropertyName] + this[TimeBasePropertyName];
            }
        }

        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case PresetPropertyName:
                        // Empty text and text that is not a ushort both get the 0 to 9999 range
                        // message. For example, "70000" and "-1" fail the parse, while "12000"
                        // parses and is left to IsValidTimer.
                        if (string.IsNullOrEmpty(_preset))
                        {
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, 9999);
                        }

                        ushort preset;
                        if (ushort.TryParse(_preset, out preset))
                        {
                            return MappingValidationHelper.IsValidTimer(preset);
                        }

                        return string.Format(LocalizationResources.IntegerRangeErrorMsg, 0, 9999);

                    case TimeBasePropertyName:
                        // Catches an Ms base kept after the second constructor removed Ms from
                        // _bases.
                        if (!_bases.Contains(_base))
                        {
                            return LocalizationResources.InvalidValue;
                        }

                        return string.Empty;
                }

                return base[columnName];
            }
        }

        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                _timer.Type = _type;
                _timer.Base = _base;
                // The preset is parsed again, and if parsing fails the timer keeps its previous
                // preset.
                ushort preset;
                if (ushort.TryParse(_preset, out preset))
                {
                    _timer.Preset = preset;
                }

                _timer.Adjustable = _adjustable;
                _timer.IsRetentive = _isRetentive;
                _timer.IsDynamicPreset = _isDynamicPreset;
                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Resets each field from the timer through the setters, so every restored value is
        /// notified.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            Type = _timer.Type;
            Base = _timer.Base;
            Preset = _timer.Preset.ToString();
            Adjustable = _timer.Adjustable;
            IsRetentive = _timer.IsRetentive;
            IsDynamicPreset = _timer.IsDynamicPreset;
            base.CleanCurrentViewModel();
        }

        /// <summary>
        /// Detaches the project PropertyChanged handler added in the constructor.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            CurrentProject.PropertyChanged -= CurrentProjectOnPropertyChanged;
        }
        #endregion
    }
}
