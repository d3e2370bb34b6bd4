/*
 * Edits one analog I/O channel of a catalog module, keeping the user's entries as text until
 * SaveCurrentViewModel parses them back into the AnalogIO source and CleanCurrentViewModel
 * restores them from it. Choosing a module fills the allowed channel types. Choosing a type
 * refills scopes, samplings, filter limits, fallback and thermistor fields. Choosing a scope
 * resets min/max and the thermistor fields, so each selection cascades into the ones below it.
 * Whether a type or scope counts as NTC, PTC, not used, Celsius and so on is decided by matching
 * its name against operation-mode parameters of the device's catalog entry. The string indexer and
 * Error validate the fields, and for TM2ARI8HT and TM3TI8T references the min/max limits are
 * derived from R, T and B with a thermistor formula.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using Microsoft.Practices.ServiceLocation;
using Supports = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels
{
    /// <summary>
    /// View model for analog I/O
    /// </summary>
    public class AnalogIOViewModel : ConfigurationViewModelBase<AnalogIO>
    {
        #region IOValue

        /// <summary>
        /// Resistance bounds that UpdateMinMaxValue feeds into ApplyFormula to derive the
        /// temperature limits. ResistanceMin is also the lower bound for Activation and
        /// Reactivation, whose upper bound is a literal 10000.
        /// </summary>
        public const int ResistanceMin = 100;
        public const int ResistanceMax = 200000;

        /// <summary>
        /// -90 and 150 degrees Celsius expressed in Kelvin (183.15 and 423.15). UpdateMinMaxValue
        /// clamps the TM3TI8T temperatures computed by ApplyFormula into this range before
        /// converting them to the scope's unit.
        /// </summary>
        private const double Tm3Ti8TMinimumKelvinTemperature = -90 + 273.15;
        private const double Tm3Ti8TMaximumKelvinTemperature = 150 + 273.15;

        /// <summary>
        /// Read from the shared context on every access rather than cached. The constructor and
        /// UnsubscribeEvent both go through it to reach the CPU behaviour settings.
        /// </summary>
        protected ProjectDescriptor CurrentProject
        {
            get
            {
                return SoMachineBasicContext.Instance.CurrentProject;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Channel being edited. SaveCurrentViewModel writes the parsed fields into it,
        /// CleanCurrentViewModel reads them back, and its IsInput flag decides whether filter or
        /// fallback rules apply.
        /// </summary>
        private readonly AnalogIO _source;
        /// <summary>
        /// Catalog reference used both to load _deviceSource and to detect TM2ARI8HT and TM3TI8T
        /// devices through CatalogHelper.
        /// </summary>
        private readonly string _deviceReference;

        /// <summary>
        /// Catalog entry for the device. It supplies the unit strings, the per-type custom
        /// exceptions used by UpdateTypes, and the operation-mode parameters that the type and
        /// scope helpers compare names against.
        /// </summary>
        private readonly Device _deviceSource;
        private ModuleType _selectedModule;

        private readonly ObservableCollection<ChannelType> _types;
        private ChannelType _selectedType;

        private readonly ObservableCollection<Scope> _scopes;
        private Scope _selectedScope;

        private readonly ObservableCollection<Sampling> _samplings;
        private Sampling _selectedSampling;
        /// <summary>
        /// Min, max, filter, fallback, R, B, T, activation and reactivation are kept as the raw
        /// text typed by the user, so invalid input can be shown and reported by the indexer. They
        /// are parsed only when validating, deriving limits or saving.
        /// </summary>
        private string _min;
        private string _max;

        private string _filter;
        private bool _isFilterEnabled;
        private string _filterUnit;
        private bool _isMinMaxEnable;
        private bool _isFallbackEnabled;
        /// <summary>
        /// Input filter limits copied from the selected type by UpdateFilter and used by the
        /// indexer's Filter check.
        /// </summary>
        private int _minValueForFilter;
        private int _maxValueForFilter;
        private string _r;
        private string _b;
        private string _t;
        private string _activation;
        private string _reactivation;

        /// <summary>
        /// Together with _activationEnabled and _reactivationEnabled, recomputed by UpdateRtb on
        /// every type change and every scope change.
        /// </summary>
        private bool _isRtbEnabled;
        private bool _activationEnabled;
        private bool _reactivationEnabled;
        private string _rUnit;
        private string _tUnit;
        private string _bUnit;
        private readonly string _resistanceUnit;
        private readonly string _sensitivityUnit;
        private string _fallbackValue;
        /// <summary>
        /// True for TM2ARI8HT or TM3TI8T with a Celsius or Fahrenheit scope. It makes Min and Max
        /// validated, including against the short range, even when the scope itself is not
        /// changeable.
        /// </summary>
        private bool _isTemparatureEvaluated;
        /// <summary>
        /// Maps logical names to keys in the device's OperationModeSetting.Parameters; the value
        /// stored under each key is the name of the matching type or scope. The type and scope
        /// helpers index this dictionary directly, so it has to be filled in the constructor before
        /// SelectedModule is assigned.
        /// </summary>
        private readonly Dictionary<string, string> _parametersInCatalog;
        /// <summary>
        /// Temperature unit text from the catalog, shown as TUnit while the thermistor fields are
        /// enabled; protected so derived view models can read it.
        /// </summary>
        protected readonly string TemperatureUnitString;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Changing the module rebuilds Types and selects the module's default type before
        /// SelectedModule is notified. That selection cascades into scopes, samplings, filter,
        /// fallback and thermistor fields.
        /// </summary>
        public ModuleType SelectedModule
        {
            get
            {
                return _selectedModule;
            }
            set
            {
                if (_selectedModule != value)
                {
                    _selectedModule = value;
                    UpdateTypes();

                    OnPropertyChanged("SelectedModule");
                }
            }
        }

        /// <summary>
        /// Refilled in place by UpdateTypes rather than replaced, so a bound view keeps the same
        /// collection instance.
        /// </summary>
        public ObservableCollection<ChannelType> Types
        {
            get
            {
                return _types;
            }
        }

        /// <summary>
        /// Order matters. UpdateScopes selects the default scope, whose setter resets Min and Max,
        /// before UpdateFallbackValue reads those values to compute the default fallback. UpdateRtb
        /// runs again last because which of R, T, B and Activation are editable depends on the new
        /// type as well as on the scope.
        /// </summary>
        public ChannelType SelectedType
        {
            get
            {
                return _selectedType;
            }
            set
            {
                if (_selectedType != value)
                {
                    _selectedType = value;
                    OnPropertyChanged("SelectedType");
                    UpdateScopes();
                    UpdateSamplings();
                    UpdateFilter();
                    UpdateFallbackValue();
                    UpdateRtb();
                }
            }
        }

        public string DeviceReference
        {
            get
            {
                return _deviceReference;
            }
        }

        public ObservableCollection<Scope> Scopes
        {
            get
            {
                return _scopes;
            }
        }

        /// <summary>
        /// UpdateMinMax first restores the scope's default Min and Max. UpdateRtb can then
        /// overwrite them with limits derived from the thermistor values, so swapping the two calls
        /// would leave the scope defaults in place on temperature scopes.
        /// </summary>
        public Scope SelectedScope
        {
            get
            {
                return _selectedScope;
            }
            set
            {
                if (_selectedScope != value)
                {
                    _selectedScope = value;
                    OnPropertyChanged("SelectedScope");
                    UpdateMinMax();
                    UpdateRtb();
                }
            }
        }

        /// <summary>
        /// False for the catalog's not-used type. It is also false when no type is selected or the
        /// catalog lacks that parameter, because IsTypeNotUsed defaults to true in those cases.
        /// </summary>
        public bool IsScopeEnabled
        {
            get
            {
                return !IsTypeNotUsed();
            }
        }

        public ObservableCollection<Sampling> Samplings
        {
            get
            {
                return _samplings;
            }
        }

        public Sampling SelectedSampling
        {
            get
            {
                return _selectedSampling;
            }
            set
            {
                if (_selectedSampling != value)
                {
                    _selectedSampling = value;
                    OnPropertyChanged("SelectedSampling");
                }
            }
        }

        /// <summary>
        /// Also requires at least one sampling, since UpdateSamplings leaves the list empty for
        /// types without samplings.
        /// </summary>
        public bool IsSamplingEnabled
        {
            get
            {
                return !IsTypeNotUsed()&&_samplings.Any();
            }
        }

        /// <summary>
        /// Min, Max and FallbackValue are all re-notified because their validation compares them
        /// with each other: min must stay below max, and the fallback must lie between both. Max
        /// does the same below.
        /// </summary>
        public string Min
        {
            get
            {
                return _min;
            }
            set
            {
                if (_min != value)
                {
                    _min = value;
                    OnPropertyChanged("Min");
                    OnPropertyChanged("Max");
                    OnPropertyChanged("FallbackValue");
                }
            }
        }

        public string Max
        {
            get
            {
                return _max;
            }
            set
            {
                if (_max != value)
                {
                    _max = value;
                    OnPropertyChanged("Min");
                    OnPropertyChanged("Max");
                    OnPropertyChanged("FallbackValue");
                    
                }
            }
        }

        /// <summary>
        /// Mirrors the selected scope's Changeable flag, which UpdateMinMax records.
        /// </summary>
        public bool IsMinMaxEnable
        {
            get
            {
                return _isMinMaxEnable;

            }
        }

        public string FallbackValue
        {
            get
            {
                return _fallbackValue;
            }
            set
            {
                if (_fallbackValue != value)
                {
                    _fallbackValue = value;
                    OnPropertyChanged("FallbackValue");
                }
            }
        }

        /// <summary>
        /// Needs the type-based flag set by UpdateFallbackValue. When the CPU is set to maintain
        /// values on fallback, the project's management level must also support fallback in that
        /// mode. CpuBehaviorOnPropertyChanged re-notifies this property when that project setting
        /// changes.
        /// </summary>
        public bool IsFallbackEnabled
        {
            get
            {
                return _isFallbackEnabled
                       &&
                       (!CurrentProject.SoftwareConfiguration.CpuBehavior.MaintainOnFallback ||
                        Supports.SupportsFallbackOnMaintain(CurrentProject.ManagementLevel));
            }
        }

        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                if (_filter != value)
                {
                    _filter = value;
                    OnPropertyChanged("Filter");
                }
            }
        }

        /// <summary>
        /// Taken from the selected type's InputFiltering.IsEnabled. The indexer's Filter check is
        /// decided by the channel being an input, not by this flag.
        /// </summary>
        public bool IsFilterEnabled
        {
            get
            {
                return _isFilterEnabled;
            }
        }

        public string FilterUnit
        {
            get
            {
                return _filterUnit;
            }

            set
            {
                if (_filterUnit != value)
                {
                    _filterUnit = value;
                    OnPropertyChanged("FilterUnit");
                }
            }
        }

        /// <summary>
        /// R, B and T each call ManageMinMax before notifying, so the derived temperature limits
        /// follow every edit. ManageMinMax leaves Min and Max unchanged while any of the three
        /// fails to parse or validate.
        /// </summary>
        public string R
        {
            get
            {
                return _r;
            }
            set
            {
                if (_r != value)
                {
                    _r = value;
                    ManageMinMax();
                    OnPropertyChanged("R");
                }
            }
        }

        public string B
        {
            get
            {
                return _b;
            }
            set
            {
                if (_b != value)
                {
                    _b = value;
                    ManageMinMax();
                    OnPropertyChanged("B");
                }
            }
        }

        public string T
        {
            get
            {
                return _t;
            }
            set
            {
                if (_t != value)
                {
                    _t = value;
                    ManageMinMax();
                    OnPropertyChanged("T");
                    // HasWarningNegativeTemperature is notified alongside T so anything bound to
                    // it is refreshed after a temperature edit.
                    OnPropertyChanged("HasWarningNegativeTemperature");
                }
            }
        }

        /// <summary>
        /// Reactivation is re-notified so its check against Activation reruns; Activation must stay
        /// strictly greater. The Reactivation setter below does the same in reverse.
        /// </summary>
        public string Activation
        {
            get
            {
                return _activation;
            }
            set
            {
                if (_activation != value)
                {
                    _activation = value;
                    OnCleanPropertyChanged("Reactivation");
                    OnPropertyChanged("Activation");
                }
            }
        }

        public string Reactivation
        {
            get
            {
                return _reactivation;
            }
            set
            {
                if (_reactivation != value)
                {
                    _reactivation = value;
                    OnCleanPropertyChanged("Activation");
                    OnPropertyChanged("Reactivation");
                }
            }
        }

        /// <summary>
        /// True only for an NTC type with a scope other than resistance, as computed in UpdateRtb.
        /// </summary>
        public bool IsRtbEnabled
        {
            get
            {
                return _isRtbEnabled;
            }
        }

        /// <summary>
        /// Activation and reactivation share one condition set in UpdateRtb: a PTC type on
        /// TM2ARI8HT with a resistance scope, or on TM3TI8T with a threshold scope.
        /// </summary>
        public bool IsActivationEnabled
        {
            get
            {
                return _activationEnabled;
            }
        }

        public bool IsReactivationEnabled
        {
            get
            {
                return _reactivationEnabled;
            }
        }

        /// <summary>
        /// The three unit strings are empty unless the thermistor fields are enabled. In that case
        /// UpdateRtb copies them from the catalog values read in the constructor.
        /// </summary>
        public string TUnit
        {
            get
            {
                return _tUnit;
            }
        }

        public string BUnit
        {
            get
            {
                return _bUnit;
            }
        }

        public string RUnit
        {
            get
            {
                return _rUnit;
            }
        }

        #endregion Properties

        #region Ctor

        /// <summary>
        /// Order matters. The collections, the parameter map and the unit strings must exist before
        /// SelectedModule is assigned, because that setter runs the whole selection cascade, which
        /// fills the collections, queries the map and copies the units. CleanCurrentViewModel then
        /// replaces the defaults chosen by the cascade with the values stored in the source.
        /// </summary>
        public AnalogIOViewModel(AnalogIO source, string deviceRef, ModuleType selectedModule)
            : base(source)
        {
            _source = source;
            _deviceReference = deviceRef;
            ICatalogueService catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
            _deviceSource = catalogService.GetCatalogueItem(_deviceReference);

            _types = new ObservableCollection<ChannelType>();
            _scopes = new ObservableCollection<Scope>();
            _samplings = new ObservableCollection<Sampling>();

            // The handler added here stays attached until UnsubscribeEvent removes it.
            CurrentProject.SoftwareConfiguration.CpuBehavior.PropertyChanged += CpuBehaviorOnPropertyChanged;
            _parametersInCatalog = new Dictionary<string, string>
                                       {
                                           {"Type_NotUsed", "param1"},
                                           {"Type_NTC", "paramTypeNtc"},
                                           {"Type_PTC", "paramTypePtc"},
                                           {"Type_OHM", "paramTypeOhm"},
                                           {"Scope_NotUsed", "param2"},
                                           {"Scope_Resistance", "param5"},
                                           {"Scope_Celsius", "param6"},
                                           {"Scope_Fahrenheit", "param7"},
                                           {"Scope_Threshold", "paramScopeThreshold"}
                                       };
            // Unit strings are looked up once per view model from the device's catalog details.
            _resistanceUnit = CatalogHelper.GetDetailFieldValue(_deviceSource, DetailFields.PhysicalUnitResistanceValue);
            TemperatureUnitString = CatalogHelper.GetDetailFieldValue(_deviceSource, DetailFields.PhysicalUnitTemperatureValue);
            _sensitivityUnit = CatalogHelper.GetDetailFieldValue(_deviceSource, DetailFields.PhysicalUnitSensitivityValue);

            // Only inputs get a filter unit; outputs show an empty one.
            _filterUnit = _source.IsInput ? CatalogHelper.GetDetailFieldValue(_deviceSource, DetailFields.PhysicalUnitInputFilterValue) : string.Empty;
            SelectedModule = selectedModule;
            CleanCurrentViewModel();
        }

        #endregion Ctor

        #region Public Implementations

        /// <summary>
        /// Save value from UI to Object
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            // Nothing is written unless IsValid holds. Each text field is parsed on its own and
            // copied only when parsing succeeds, so a field that does not parse leaves the
            // source's previous value in place instead of failing the save.
            if (IsValid)
            {
                _source.Scope = _selectedScope.ValueScope;
                _source.Type = _selectedType.ValueType;
                int intValue;

                if (int.TryParse(_min, out intValue))
                {
                    _source.Minimum = intValue;
                }

                if (int.TryParse(_max, out intValue))
                {
                    _source.Maximum = intValue;
                }

                if (int.TryParse(_fallbackValue, out intValue))
                {
                    _source.FallbackValue = (short) intValue;
                }

                if (int.TryParse(_filter, out intValue))
                {
                    _source.InputFilter = intValue;
                }

                // A type without samplings leaves SelectedSampling null, which clears the source's
                // sampling.
                _source.Sampling = _selectedSampling != null ? _selectedSampling.ValueSampling : null;

                if (int.TryParse(_r, out intValue))
                {
                    _source.R = intValue;
                }

                double temperatureValue;

                // T is typed in the scope's display unit and stored as an integer.
                // ConvertBackTemperature yields Kelvin for TM2ARI8HT, which is then stored in
                // hundredths. Example: TM2ARI8HT with a Celsius scope turns 25 into 298.15 K and
                // then 29815. TM3TI8T with a Fahrenheit scope turns 77 into 25 °C, stored as 25.
                if (double.TryParse(_t, NumberStyles.Any, CultureInfo.CurrentCulture, out temperatureValue))
                {
                    temperatureValue = ConvertBackTemperature(temperatureValue);

                    if (IsTm2Ari8Ht())
                    {
                        temperatureValue = temperatureValue * 100;
                    }

                    _source.T = (int)Math.Round(temperatureValue);
                }

                if (int.TryParse(_b, out intValue))
                {
                    _source.B = intValue;
                }

                if (int.TryParse(_activation, out intValue))
                {
                    _source.Activation = intValue;
                }

                if (int.TryParse(_reactivation, out intValue))
                {
                    _source.Reactivation = intValue;
                }

                // Base fields are saved after this channel's fields, and the dirty state is
                // cleared only after both.
                base.SaveCurrentViewModel();
                SetClean();
            }
        }

        /// <summary>
        /// Restore UI values from Object
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            // Runs only when DeepDirty is true. Type is restored first because assigning
            // SelectedType resets scope, samplings, min/max, fallback and thermistor fields to
            // defaults. Every value below is written afterward, so the source's values replace
            // those defaults.
            if (DeepDirty)
            {

                if (_selectedModule != null)
                {
                    // A type name that is missing from the source, or no longer offered by the
                    // module, falls back to the module's default type; scope does the same below.
                    // Sampling has no such fallback, so an unknown source sampling keeps the
                    // current selection.
                    if (_source.Type != null
                        && _source.Type.Name != null
                        && _selectedModule.Types.ContainsKey(_source.Type.Name))
                    {
                        SelectedType = _selectedModule.Types[_source.Type.Name];
                    }
                    else
                    {
                        SelectedType = _selectedModule.Types[_selectedModule.DefaultTypeName];
                    }
                }

                if (_selectedModule != null && _selectedType != null)
                {
                    if (_source.Scope != null
                        && _source.Scope.Name != null
                        && _selectedType.Scopes.ContainsKey(_source.Scope.Name))
                    {
                        SelectedScope = _selectedType.Scopes[_source.Scope.Name];
                    }
                    else
                    {
                        SelectedScope = _selectedType.Scopes[_selectedType.DefaultScopeName];
                    }

                    if (_source.Sampling != null
                        && _source.Sampling.Name != null
                        && _selectedType.Samplings.ContainsKey(_source.Sampling.Name))
                    {
                        SelectedSampling = _selectedType.Samplings[_source.Sampling.Name];
                    }
                }

                // R, T and B are written to the fields, bypassing their setters, so ManageMinMax
                // is not triggered here. T is converted into the display unit, with the TM2ARI8HT
                // value first scaled from hundredths. Example: 29815 becomes 298.15 K, shown as 25
                // in a Celsius scope.
                _r = _source.R.ToString(CultureInfo.CurrentCulture);

                if (IsTm2Ari8Ht())
                {
                    _t = Math.Round(ConvertTemperatureIntoCurrentUnit(_source.T * 0.01), 2).ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    _t = Math.Round(ConvertTemperatureIntoCurrentUnit(_source.T), 2).ToString(CultureInfo.CurrentCulture);
                }

                _b = _source.B.ToString(CultureInfo.CurrentCulture);

                // An empty property name is the conventional signal that all properties changed;
                // the explicit R, T and B notifications follow it.
                OnCleanPropertyChanged(string.Empty);
                OnCleanPropertyChanged("R");
                OnCleanPropertyChanged("T");
                OnCleanPropertyChanged("B");

                Activation = _source.Activation.ToString(CultureInfo.CurrentCulture);
                Reactivation = _source.Reactivation.ToString(CultureInfo.CurrentCulture);

                // Min and Max are restored through the setters after the thermistor values. The
                // stored limits therefore replace any limits the selection cascade derived.
                Min = _source.Minimum.ToString(CultureInfo.CurrentCulture);
                Max = _source.Maximum.ToString(CultureInfo.CurrentCulture);
                Filter = _source.InputFilter.ToString(CultureInfo.CurrentCulture);
                FallbackValue = _source.FallbackValue.ToString(CultureInfo.CurrentCulture);

                base.CleanCurrentViewModel();
                SetClean();
            }
        }

        #endregion Public Implementations

        #region Public Override Members

        /// <summary>
        /// Returns the validation message for one property, or an empty string when it is valid.
        /// Each field is checked only while it is editable for the current selection, so disabled
        /// fields report nothing. Names not handled in the switch defer to the base indexer.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    // Activation must parse, lie within ResistanceMin to 10000, and be strictly
                    // above Reactivation when that parses too. Example: Activation 500 with
                    // Reactivation 500 reports the ordering message on both fields, and Activation
                    // 50 reports the range 100 to 10000.
                    case "Activation":
                        if (_activationEnabled)
                        {
                            int intValue;
                            int intValueReactivation;

                            if (Int32.TryParse(_activation, out intValue))
                            {
                                if (intValue < ResistanceMin || intValue > 10000)
                                {
                                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, ResistanceMin, 10000);
                                }

                                if (Int32.TryParse(_reactivation, out intValueReactivation))
                                {
                                    if (intValue <= intValueReactivation)
                                    {
                                        return LocalizationResources.ReactivationGreaterThanActivation;
                                    }
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(_activation))
                                {
                                    return LocalizationResources.RequiredFieldEmpty;
                                }
                                return LocalizationResources.InvalidValue;
                            }
                        }
                        break;
                    case "Reactivation":
                        if (_reactivationEnabled)
                        {
                            int intValue;
                            int intValueActivation;

                            if (Int32.TryParse(_reactivation, out intValue))
                            {
                                if (intValue < ResistanceMin || intValue > 10000)
                                {
                                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, ResistanceMin, 10000);
                                }

                                if (Int32.TryParse(_activation, out intValueActivation))
                                {
                                    if (intValueActivation <= intValue)
                                    {
                                        return LocalizationResources.ReactivationGreaterThanActivation;
                                    }
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(_reactivation))
                                {
                                    return LocalizationResources.RequiredFieldEmpty;
                                }
                                return LocalizationResources.InvalidValue;
                            }
                        }
                        break;
                    // Checked when the scope lets the user change Min or when the limits are
                    // temperature-derived. Min must be strictly below a parseable Max. The scope's
                    // Minimum applies only to changeable scopes, and the short lower bound only to
                    // temperature scopes.
                    case "Min":
                        if (_isMinMaxEnable || _isTemparatureEvaluated)
                        {
                            int minValue;

                            if (int.TryParse(_min, out minValue))
                            {
                                int maxValue;
                                if (int.TryParse(_max, out maxValue) && minValue >= maxValue)
                                {
                                    return LocalizationResources.InvalidIoMinGreaterThanMax;
                                }

                                if (_isMinMaxEnable && _selectedScope != null && minValue < _selectedScope.Minimum)
                                {
                                    return string.Format(LocalizationResources.InvalidIoMinimum, _selectedScope.Minimum);
                                }

                                if (_isTemparatureEvaluated && minValue < short.MinValue)
                                {
                                    return string.Format(LocalizationResources.InvalidIoMinimum, short.MinValue);
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(_min))
                                {
                                    return LocalizationResources.RequiredFieldEmpty;
                                }
                                return LocalizationResources.InvalidValue;
                            }
                        }
                        break;
                    // Mirror of the Min rules: Max must exceed a parseable Min and stay within the
                    // scope's Maximum or the short upper bound, under the same conditions.
                    case "Max":
                        if (_isMinMaxEnable || _isTemparatureEvaluated)
                        {
                            int maxValue;

                            if (int.TryParse(_max, out maxValue))
                            {
                                int minValue;
                                if (int.TryParse(_min, out minValue) && minValue >= maxValue)
                                {
                                    return LocalizationResources.InvalidIoMaxLowerThanMin;
                                }

                                if (_isMinMaxEnable && _selectedScope != null && maxValue > _selectedScope.Maximum)
                                {
                                    return string.Format(LocalizationResources.InvalidIoMaximum, _selectedScope.Maximum);
                                }

                                if (_isTemparatureEvaluated && maxValue > short.MaxValue)
                                {
                                    return string.Format(LocalizationResources.InvalidIoMaximum, short.MaxValue);
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(_max))
                                {
                                    return LocalizationResources.RequiredFieldEmpty;
                                }
                                return LocalizationResources.InvalidValue;
                            }
                        }
                        break;
                    // Only outputs with fallback enabled are checked. The range test is inclusive
                    // and is skipped when Min or Max does not parse. Example: with Min 0 and Max
                    // 1000, a fallback of 1000 passes and 1001 fails.
                    case "FallbackValue":
                        if (IsFallbackEnabled && !_source.IsInput)
                        {
                            int fallbackValue;
                            if (int.TryParse(_fallbackValue, out fallbackValue))
                            {
                                int minValue;
                                if (int.TryParse(_min, out minValue))
                                {
                                    int maxValue;

                                    if (int.TryParse(_max, out maxValue) && (fallbackValue < minValue || fallbackValue > maxValue))
                                    {
                                        return LocalizationResources.FallbackInvalidRange;
                                    }
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(_fallbackValue))
                                {
                                    return LocalizationResources.RequiredFieldEmpty;
                                }
                                return LocalizationResources.InvalidValue;
                            }
                        }
                        break;
                    // Checked for every input channel against the limits UpdateFilter copied from
                    // the selected type; outputs get no Filter check here.
                    case "Filter":
                        if (_source.IsInput)
                        {
                            int intValue;

                            if (int.TryParse(_filter, out intValue))
                            {
                                if (intValue < _minValueForFilter || intValue > _maxValueForFilter)
                                {
                                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, _minValueForFilter, _maxValueForFilter);
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(_filter))
                                {
                                    return LocalizationResources.RequiredFieldEmpty;
                                }
                                return LocalizationResources.InvalidValue;                                
                            }
                        }
                        break;
                    // R, T and B are validated only while the thermistor fields are enabled.
                    // Otherwise the break leads to the base indexer call after the switch.
                    case "R":
                        if(!_isRtbEnabled)
                        {
                            break;
                        }
                        return IsRValid(_r);
                    case "T":
                        if(!_isRtbEnabled)
                        {
                            break;
                        }
                        return IsTValid(_t);
                    case "B":
                        if(!_isRtbEnabled)
                        {
                            break;
                        }
                        return IsBValid(_b);
                        default:
                        if (!string.IsNullOrEmpty(base[columnName]))
                        {
                            return base[columnName];
                        }

                        return string.Empty;
                }

                // Reached after a handled case found no error, so base validation still applies to
                // those property names.
                return !string.IsNullOrEmpty(base[columnName]) ? base[columnName] : string.Empty;
            }
        }

        /// <summary>
        /// Get error in Object
        /// </summary>
        protected string GenericError
        {
            // Same as Error without the R, T, B, Activation and Reactivation messages.
            get
            {
                return base.Error + this["Min"] + this["Max"] + this["Filter"] + this["FallbackValue"];
            }
        }

        /// <summary>
        /// Get error in Object
        /// </summary>
        public override string Error
        {
            get
            {
                // Concatenates every field message. The result is empty only when every field is
                // valid, so any non-empty text means at least one error.
                return base.Error + this["Min"] + this["Max"] + this["Filter"] + this["R"] + this["T"] + this["B"] + this["Activation"] + this["Reactivation"] + this["FallbackValue"];
            }
        }

        #endregion Public Override Members

        #region Private Methods

        private void CpuBehaviorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only MaintainOnFallback matters here, because IsFallbackEnabled reads it.
            if (e.PropertyName.Equals("MaintainOnFallback"))
            {
                OnCleanPropertyChanged("IsFallbackEnabled");
            }
        }

        /// <summary>
        /// Rebuilds Types from the module. A type is dropped when the device catalog has a type
        /// exception with the same value and direction (input or output) that is not allowed. Types
        /// without a matching exception, and all types of devices without catalog exceptions, are
        /// kept. The module's default type is then selected from the module's own dictionary.
        /// </summary>
        private void UpdateTypes()
        {
            if (_selectedModule != null)
            {
                _types.Clear();
                foreach (ChannelType type in _selectedModule.Types.Values)
                {
                    if (_deviceSource != null && _deviceSource.CatalogException != null)
                    {
                        CustomException exception = _deviceSource.CatalogException.CustomExceptions.FirstOrDefault(ex => ex.Value == type.Value && ex.IsInput == _source.IsInput && ex.IsType);
                        if (exception != null)
                        {
                            if (exception.IsAllowed)
                            {
                                _types.Add(type);
                            }
                        }
                        else
                        {
                            _types.Add(type);
                        }
                    }
                    else
                    {
                        _types.Add(type);
                    }
                }

                SelectedType = _selectedModule.Types[_selectedModule.DefaultTypeName];
            }
        }
        
        /// <summary>
        /// Lists every scope of the selected type and selects its default. The SelectedScope setter
        /// cascades only if that default differs from the current scope.
        /// </summary>
        private void UpdateScopes()
        {
            if (_selectedType != null)
            {
                _scopes.Clear();
                foreach (Scope scope in _selectedType.Scopes.Values)
                {
                    _scopes.Add(scope);
                }

                SelectedScope = _selectedType.Scopes[_selectedType.DefaultScopeName];
                OnCleanPropertyChanged("IsScopeEnabled");
            }
        }

        /// <summary>
        /// When the type has no samplings, SelectedSampling is cleared and IsSamplingEnabled is
        /// re-notified.
        /// </summary>
        private void UpdateSamplings()
        {
            if (_selectedType != null)
            {
                _samplings.Clear();
                // The type's DefaultSamplingName must name one of its samplings, since the lookup
                // below indexes it directly.
                if (_selectedType.Samplings.Count > 0)
                {
                    foreach (Sampling scope in _selectedType.Samplings.Values)
                    {
                        _samplings.Add(scope);
                    }

                    // Get default name value from type _samplings Model
                    SelectedSampling = _selectedType.Samplings[_selectedType.DefaultSamplingName];
                }
                else
                {
                    SelectedSampling = null;
                }

                OnCleanPropertyChanged("IsSamplingEnabled");
            }
        }

        /// <summary>
        /// Resets Min and Max to the scope defaults through their setters and records whether the
        /// scope allows editing. It then recomputes _isTemparatureEvaluated, which depends on the
        /// scope as well as the device. The final notifications rerun validation of Min, Max and
        /// FallbackValue under the new rules even when no scope is selected.
        /// </summary>
        private void UpdateMinMax()
        {
            if (_selectedScope != null)
            {
                Min = _selectedScope.DefaultMinimum.ToString(CultureInfo.CurrentCulture);
                Max = _selectedScope.DefaultMaximum.ToString(CultureInfo.CurrentCulture);
                _isMinMaxEnable = _selectedScope.Changeable;

                OnCleanPropertyChanged("IsMinMaxEnable");
            }

            _isTemparatureEvaluated = (IsTm2Ari8Ht() || IsTm3Ti8T()) && (IsScopeCelcius() || IsScopeFahrenheit());
            OnCleanPropertyChanged("Min");
            OnCleanPropertyChanged("Max");
            OnCleanPropertyChanged("FallbackValue");
        }

        /// <summary>
        /// Limits are always refreshed for the new type, but Filter is reset to the type's default
        /// only when the enabled state flips. A type with the same enabled state keeps the user's
        /// filter text, which is then checked against the new limits; in that case only a refresh
        /// notification is raised.
        /// </summary>
        private void UpdateFilter()
        {
            if (_selectedType != null)
            {
                _minValueForFilter = _selectedType.InputFiltering.Minimum;
                _maxValueForFilter = _selectedType.InputFiltering.Maximum;

                if (_isFilterEnabled != _selectedType.InputFiltering.IsEnabled)
                {
                    _isFilterEnabled = _selectedType.InputFiltering.IsEnabled;
                    OnCleanPropertyChanged("IsFilterEnabled");
                    Filter = _selectedType.InputFiltering.DefaultValue.ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    OnCleanPropertyChanged("IsFilter");
                }
            }
        }

        /// <summary>
        /// Decides which of R, T, B, Activation and Reactivation are editable. When R, T and B
        /// become enabled, their text is reset from the scope's RValue, TValue and BValue ("1" each
        /// with no scope), and ManageMinMax derives the temperature limits from them. When
        /// disabled, the old text stays but the units are cleared. Every related property is
        /// re-notified so the view and validation follow. It is virtual and may be overridden.
        /// </summary>
        protected virtual void UpdateRtb()
        {
            bool noRtb = IsTypePtc() && ((IsTm2Ari8Ht() && IsScopeResistance()) || (IsTm3Ti8T() && IsScopeThreshold()));

            _isRtbEnabled = IsTypeNtc() && !IsScopeResistance();
            _activationEnabled = noRtb;
            _reactivationEnabled = noRtb;
            _tUnit = string.Empty;
            _bUnit = string.Empty;
            _rUnit = string.Empty;
            if (_isRtbEnabled)
            {
                _r = null != _selectedScope ? _selectedScope.RValue.ToString(CultureInfo.CurrentCulture) : "1";

                if (null != _selectedScope)
                {
                    if (IsTm2Ari8Ht())
                    {
                        // TValue is converted into the display unit exactly as
                        // CleanCurrentViewModel converts the source's T, including the hundredths
                        // scaling for TM2ARI8HT.
                        _t = Math.Round(ConvertTemperatureIntoCurrentUnit(_selectedScope.TValue * 0.01), 2).ToString(CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        _t = Math.Round(ConvertTemperatureIntoCurrentUnit(_selectedScope.TValue), 2).ToString(CultureInfo.CurrentCulture);
                    }
                }
                else
                {
                    _t = "1";
                }

                _b = null != _selectedScope ? _selectedScope.BValue.ToString(CultureInfo.CurrentCulture) : "1";
                ManageMinMax();

                _rUnit = _resistanceUnit;
                _tUnit = TemperatureUnitString;
                _bUnit = _sensitivityUnit;
            }
                       
            OnCleanPropertyChanged("IsRtbEnabled");
            OnCleanPropertyChanged("R");
            OnCleanPropertyChanged("T");
            OnCleanPropertyChanged("B");
            OnCleanPropertyChanged("IsActivationEnabled");
            OnCleanPropertyChanged("Activation");
            OnCleanPropertyChanged("IsReactivationEnabled");
            OnCleanPropertyChanged("Reactivation");
            OnCleanPropertyChanged("TUnit");
            OnCleanPropertyChanged("BUnit");
            OnCleanPropertyChanged("RUnit");
        }

        /// <summary>
        /// Lets derived classes set the R, T and B text directly. Unlike the setters, it neither
        /// compares with the old values nor recomputes Min and Max; it notifies all properties
        /// through an empty name.
        /// </summary>
        protected void UpdateRtb(string r, string t, string b)
        {
            _r = r;
            _t = t;
            _b = b;
            OnCleanPropertyChanged(string.Empty);
        }

        /// <summary>
        /// For outputs with parseable Min and Max, resets FallbackValue. Types offering any scope
        /// with a negative default limit get the integer midpoint, and all others get Min. Example:
        /// Min -200 and Max 800 give 300; Min -5 and Max 0 give -2 because integer division
        /// truncates toward zero. Inputs get "0" and fallback is disabled.
        /// </summary>
        private void UpdateFallbackValue()
        {
            if (_selectedType != null)
            {
                if (!_source.IsInput)
                {
                    int min, max;
                    if (int.TryParse(_min, out min) && int.TryParse(_max, out max))
                    {
                        IEnumerable<ChannelType> channelTypeOnlyTemperature = Types.Where(t => t.Scopes.Any(s => s.Value.DefaultMinimum < 0 || s.Value.DefaultMaximum < 0));

                        FallbackValue = channelTypeOnlyTemperature.Contains(SelectedType) ? ((min + max) / 2).ToString() : _min;
                    }

                    _isFallbackEnabled = !IsTypeNotUsed();
                }
                else
                {
                    FallbackValue = "0";
                    _isFallbackEnabled = false;
                }

                OnCleanPropertyChanged("IsFallbackEnabled");
            }
        }

        /// <summary>
        /// Returns whether the selected type's Name equals the value the device catalog stores
        /// under the given operation-mode parameter. With no type selected or no such parameter,
        /// the caller's default is returned; IsTypeNotUsed passes true, so an unknown configuration
        /// counts as not used.
        /// </summary>
        private bool IsSelectedTypeAsParameterName(string parameterName, bool defaultValue)
        {
            if (_selectedType == null
                || _deviceSource.ConfForSpecialModule == null
                || _deviceSource.ConfForSpecialModule.OperationModeSetting == null
                || _deviceSource.ConfForSpecialModule.OperationModeSetting.Parameters == null
                || !_deviceSource.ConfForSpecialModule.OperationModeSetting.Parameters.ContainsKey(parameterName))
            {
                return defaultValue;
            }

            return _selectedType.Name == _deviceSource.ConfForSpecialModule.OperationModeSetting.Parameters[parameterName];
        }

        /// <summary>
        /// Same name test as above, applied to the selected scope.
        /// </summary>
        private bool IsSelectedScopeAsParameterName(string parameterName, bool defaultValue)
        {
            if (_selectedScope == null
                || _deviceSource.ConfForSpecialModule == null
                || _deviceSource.ConfForSpecialModule.OperationModeSetting == null
                || _deviceSource.ConfForSpecialModule.OperationModeSetting.Parameters == null
                || !_deviceSource.ConfForSpecialModule.OperationModeSetting.Parameters.ContainsKey(parameterName))
            {
                return defaultValue;
            }

            return _selectedScope.Name == _deviceSource.ConfForSpecialModule.OperationModeSetting.Parameters[parameterName];
        }

        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            // Detaches the handler added in the constructor; until then the CPU behaviour object
            // holds a reference to this view model through its event.
            CurrentProject.SoftwareConfiguration.CpuBehavior.PropertyChanged -= CpuBehaviorOnPropertyChanged;
        }

        #endregion Private Methods

        #region Protected Methods
 
        /// <summary>
        /// Each of these helpers looks up its catalog key in _parametersInCatalog and compares the
        /// current selection with that parameter. Only IsTypeNotUsed defaults to true.
        /// </summary>
        protected bool IsTypeNotUsed()
        {
            return IsSelectedTypeAsParameterName(_parametersInCatalog["Type_NotUsed"], true);
        }

        protected bool IsTypePtc()
        {
            return IsSelectedTypeAsParameterName(_parametersInCatalog["Type_PTC"], false);
        }

        protected bool IsTypeNtc()
        {
            return IsSelectedTypeAsParameterName(_parametersInCatalog["Type_NTC"], false);
        }

        protected bool IsTypeOhmMeter()
        {
            return IsSelectedTypeAsParameterName(_parametersInCatalog["Type_OHM"], false);
        }

        protected bool IsScopeCelcius()
        {
            return IsSelectedScopeAsParameterName(_parametersInCatalog["Scope_Celsius"], false);
        }

        protected bool IsScopeFahrenheit()
        {
            return IsSelectedScopeAsParameterName(_parametersInCatalog["Scope_Fahrenheit"], false);
        }

        protected bool IsScopeResistance()
        {
            return IsSelectedScopeAsParameterName(_parametersInCatalog["Scope_Resistance"], false);
        }

        protected bool IsScopeKelvin()
        {
            // ContainsKey guards the lookup, so without a Scope_Kelvin entry in the map this
            // returns false instead of throwing.
            return _parametersInCatalog.ContainsKey("Scope_Kelvin") && IsSelectedScopeAsParameterName(_parametersInCatalog["Scope_Kelvin"], false);
        }

        private bool IsScopeThreshold()
        {
            return IsSelectedScopeAsParameterName(_parametersInCatalog["Scope_Threshold"], false);
        }

        /// <summary>
        /// The device family checks depend only on the reference string, not on the current
        /// selection.
        /// </summary>
        protected bool IsTm3Ti8T()
        {
            return CatalogHelper.IsTm3Ti8T(_deviceReference);
        }

        protected bool IsTm2Ari8Ht()
        {
            return CatalogHelper.IsTm2Ari8Ht(_deviceReference);
        }

        /// <summary>
        /// Display unit of the selected scope. Fahrenheit comes first, then Celsius for a Celsius
        /// scope or for any TM3TI8T device; otherwise it is Kelvin, which includes the case where
        /// no scope is selected.
        /// </summary>
        protected TemperatureUnit GetCurrentUnit()
        {
            TemperatureUnit currentUnit = TemperatureUnit.Kelvin;

            if (IsScopeFahrenheit())
            {
                currentUnit = TemperatureUnit.Fahrenheit;
            }
            else if (IsScopeCelcius() || IsTm3Ti8T())
            {
                currentUnit = TemperatureUnit.Celsius;
            }
            return currentUnit;
        }

        /// <summary>
        /// Converts a stored temperature into the display unit. TM2ARI8HT values are treated as
        /// Kelvin and become Fahrenheit or Celsius for those scopes, and stay Kelvin otherwise.
        /// Other devices store Celsius, and only Fahrenheit scopes convert. Example: 298.15 on
        /// TM2ARI8HT with a Celsius scope gives 25, and 25 on TM3TI8T with a Fahrenheit scope gives
        /// 77.
        /// </summary>
        protected double ConvertTemperatureIntoCurrentUnit(double temperature)
        {
            var convertedTemperature = temperature;
            if (IsTm2Ari8Ht())
            {
                if (IsScopeFahrenheit())
                {
                    convertedTemperature = TemperatureConversionHelper.ConvertKelvinToFahrenheit(temperature);
                }
                else if (IsScopeCelcius())
                {
                    convertedTemperature = TemperatureConversionHelper.ConvertKelvinToCelcius(convertedTemperature);
                }
            }
            else
            {
                if (IsScopeFahrenheit())
                {
                    convertedTemperature = TemperatureConversionHelper.ConvertCelciusToFahrenheit(temperature);
                }
            }

            return Math.Round(convertedTemperature, 2);
        }

        /// <summary>
        /// Converts a displayed temperature back to a storage unit. By default that is Kelvin for
        /// TM2ARI8HT or a Kelvin display, and Celsius otherwise; the result is rounded to two decimals.
        /// </summary>
        protected double ConvertBackTemperature(double temperature, TemperatureUnit toUnit=TemperatureUnit.None)
        {
            var currentUnit = GetCurrentUnit();
            if (toUnit == TemperatureUnit.None)
            {
                // Example: TM3TI8T with a Fahrenheit scope converts 77 °F to 25 °C, while
                // TM2ARI8HT with a Celsius scope converts 25 °C to 298.15 K.
                toUnit = IsTm2Ari8Ht() || currentUnit == TemperatureUnit.Kelvin ? TemperatureUnit.Kelvin : TemperatureUnit.Celsius;
            }

            double convertedTemperature = TemperatureConversionHelper.ConvertTemperature(temperature, currentUnit, toUnit);
            return Math.Round(convertedTemperature, 2);
        }
        
        /// <summary>
        /// R must be an integer from 1 to 65535. An empty string and unparseable text give
        /// different messages.
        /// </summary>
        private string IsRValid(string newRValue)
        {
            int intValue;
            
            if (int.TryParse(newRValue, out intValue))
            {
                if (intValue < 1 || intValue > 65535)
                {
                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, 1, 65535);
                }
            }
            else
            {
                return string.IsNullOrEmpty(newRValue) ? LocalizationResources.RequiredFieldEmpty : LocalizationResources.InvalidValue;
            }

            return string.Empty;
            
        }

        /// <summary>
        /// T is converted as in SaveCurrentViewModel, so the limits apply to the stored integer.
        /// TM2ARI8HT accepts 1 to 65000 hundredths of a Kelvin, and its message shows 1 and 650
        /// converted into the display unit. TM3TI8T accepts stored Celsius values from -273 (or
        /// from 1 when SupportsNegTempNtc is false for the management level) up to 1000. Example:
        /// -300 in a Celsius scope on TM3TI8T is rejected.
        /// </summary>
        private string IsTValid(string newTValue)
        {
            double temperatureValue;

            if (double.TryParse(newTValue, NumberStyles.Any, CultureInfo.CurrentCulture, out temperatureValue))
            {
                temperatureValue = ConvertBackTemperature(temperatureValue);

                if (IsTm2Ari8Ht())
                {
                    temperatureValue = temperatureValue * 100;
                }

                var intValue = (int)Math.Round(temperatureValue);
                if (IsTm2Ari8Ht())
                {
                    if (intValue < 1 || intValue > 65000)
                    {
                        return string.Format(LocalizationResources.IntegerRangeErrorMsg, ConvertTemperatureIntoCurrentUnit(1), ConvertTemperatureIntoCurrentUnit(650));
                    }
                }

                var absoluteZeroDegreeInKelvin = Supports.SupportsNegTempNtc(CurrentProject.ManagementLevel) ? -273 : 1;
                if (IsTm3Ti8T() && (intValue < absoluteZeroDegreeInKelvin || intValue > 1000))
                {
                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, ConvertTemperatureIntoCurrentUnit(absoluteZeroDegreeInKelvin), ConvertTemperatureIntoCurrentUnit(1000));
                }
                
            }
            else
            {
                return string.IsNullOrEmpty(newTValue) ? LocalizationResources.RequiredFieldEmpty : LocalizationResources.InvalidValue;
            }

            return string.Empty;
        }

        /// <summary>
        /// B must be an integer from 1 to 32767. As with R, an empty string and unparseable text
        /// give different messages.
        /// </summary>
        private string IsBValid(string newBValue)
        {
            int intValue;
           
            if (Int32.TryParse(newBValue, out intValue))
            {
                if (intValue < 1 || intValue > 32767)
                {
                    return string.Format(LocalizationResources.IntegerRangeErrorMsg, 1, 32767);
                }
            }
            else
            {
                return string.IsNullOrEmpty(newBValue) ? LocalizationResources.RequiredFieldEmpty : LocalizationResources.InvalidValue;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only TM2ARI8HT and TM3TI8T with a Celsius or Fahrenheit scope derive Min and Max from R,
        /// T and B. Any other selection keeps the values set from the scope.
        /// </summary>
        protected void ManageMinMax()
        {
            var isScopeCelcius = IsScopeCelcius();
            if (IsTm2Ari8Ht() || IsTm3Ti8T())
            {
                if (isScopeCelcius || IsScopeFahrenheit())
                {
                    UpdateMinMaxValue(isScopeCelcius);
                }
            }
        }

        /// <summary>
        /// A larger resistance gives a lower temperature through ApplyFormula, so the ResistanceMax
        /// result becomes Min and the ResistanceMin result becomes Max, both in tenths of a degree
        /// truncated toward zero. Example: R 10000, T 25 °C and B 3950 in Celsius give about 243.17
        /// K and 457.0 K, so Min -299 and Max 1838. TM3TI8T values are clamped first.
        /// </summary>
        private void UpdateMinMaxValue(bool isTemperatureInCelcius)
        {
            try
            {
                double maxTemp = ApplyFormula(ResistanceMax);
                double minTemp = ApplyFormula(ResistanceMin);

                if (IsTm3Ti8T())
                {
                    maxTemp = Math.Max(maxTemp, Tm3Ti8TMinimumKelvinTemperature);
                    maxTemp = Math.Min(maxTemp, Tm3Ti8TMaximumKelvinTemperature);
                    minTemp = Math.Max(minTemp, Tm3Ti8TMinimumKelvinTemperature);
                    minTemp = Math.Min(minTemp, Tm3Ti8TMaximumKelvinTemperature);
                }

                double maxResult, minResult;

                if (isTemperatureInCelcius)
                {
                    maxResult = TemperatureConversionHelper.ConvertKelvinToCelcius(maxTemp);
                    minResult = TemperatureConversionHelper.ConvertKelvinToCelcius(minTemp);
                }
                else
                {
                    maxResult = TemperatureConversionHelper.ConvertKelvinToFahrenheit(maxTemp);
                    minResult = TemperatureConversionHelper.ConvertKelvinToFahrenheit(minTemp);
                }

                _min = ((int)Math.Truncate(maxResult / 0.1)).ToString(CultureInfo.CurrentCulture);
                _max = ((int)Math.Truncate(minResult / 0.1)).ToString(CultureInfo.CurrentCulture);
            }
            catch (InvalidOperationException)
            {//rtb value not correct we cannot update min and max value
            }
            finally
            {
                OnPropertyChanged("Min");
                OnPropertyChanged("Max");
            }
        }

        /// <summary>
        /// Beta-parameter thermistor equation T = T0 / (1 + T0/B · ln(R/R0)), where T0 is the
        /// entered T converted to Kelvin, R0 is the entered R and B is the entered B; the result is
        /// floored at 0. It throws InvalidOperationException when any of the three fails to parse
        /// or the indexer reports an error for it. It is virtual and may be overridden.
        /// </summary>
        protected virtual double ApplyFormula(int resistance)
        {
            int rValue;
            double tValue;
            int bValue;
            // The indexer returns empty for R, T and B while they are disabled, so only the parse
            // checks below can reject them then.
            bool isValid = string.IsNullOrEmpty(this["R"] + this["T"] + this["B"]);
            if (int.TryParse(_r, out rValue) && double.TryParse(_t, out tValue) && int.TryParse(_b, out bValue))
            {
                if (isValid)
                {
                        double convertedTemp = ConvertBackTemperature(tValue, TemperatureUnit.Kelvin); 
                        return Math.Max(0, convertedTemp / (1 + convertedTemp / bValue * (Math.Log(resistance) - Math.Log(rValue))));
                }
            }

            throw new InvalidOperationException();
        }

        #endregion Protected Methods
    }
}
