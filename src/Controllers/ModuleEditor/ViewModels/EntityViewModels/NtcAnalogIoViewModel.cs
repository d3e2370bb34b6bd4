/*
 * Backs an editor for an analog input that can be set up as an NTC sensor in one of two ways.
 * Chart mode uses two resistance/temperature points (R1/T1 and R2/T2); formula mode uses the base
 * class's reference point and beta (R, T, B). Values are held as culture-formatted strings and
 * checked through the overridden string indexer and Error. SaveCurrentViewModel writes them back
 * to the AnalogIO entity only when the view model is valid. A private PropertyChanged handler is
 * attached last in the constructor and detached in UnsubscribeEvent. It reacts to type, scope and
 * point edits by refreshing the type flags and recomputing TemperatureMinimum and
 * TemperatureMaximum from the beta equation. Switching modes goes through
 * OnCalculationModeChanged, which can ask the user before overwriting edited values.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using Microsoft.Practices.ServiceLocation;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
    using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
    using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
    using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

    /// <summary>
    /// Adds NTC chart and formula handling, computation of the temperature range, and cross-field
    /// validation on top of AnalogIOViewModel.
    /// </summary>
    public class NtcAnalogIoViewModel : AnalogIOViewModel
    {
        #region Constants

        /// <summary>
        /// Threshold resistance fed to the beta equation in UpdateTminTmaxValues. For a positive B,
        /// a larger resistance gives a lower temperature, so 200000 produces TemperatureMinimum and
        /// the RThMax value of 100 produces TemperatureMaximum.
        /// </summary>
        private const int RThMin = 200000;

        private const int RThMax = 100;

        /// <summary>
        /// Used in place of RThMin and RThMax when IsScopeResistance() is true.
        /// </summary>
        private const int RThMinModeR = 10000;

        private const int RThMaxModeR = 100;

        #endregion

        #region Fields
        /// <summary>
        /// Set by UpdateTminTmaxValues in the current display unit, rounded to two decimals.
        /// </summary>
        private double _temperatureMinimum;

        private double _temperatureMaximum;

        /// <summary>
        /// Chart-mode inputs are kept as text, formatted and parsed with the current culture. T1
        /// and T2 are in the display unit and are converted before any comparison or save.
        /// </summary>
        private string _r1;

        private string _r2;

        private string _t1;

        private string _t2;

        /// <summary>
        /// Localized unit label; set by UpdateRtb and ResetNtcOhmetreValues.
        /// </summary>
        private string _currentTemperatureUnit;

        /// <summary>
        /// True for chart mode (two points), false for formula mode (R, T, B). The constructor and
        /// CleanCurrentViewModel write this field directly, which bypasses the confirmation in the
        /// IsChartSelected setter.
        /// </summary>
        private bool _isChartSelected;

        /// <summary>
        /// Derived by UpdateTypeFlags; UpdateTminTmaxValues and Error branch on it.
        /// </summary>
        private bool _isNtc;

        private bool _isThermoCouple;

        private bool _isThermoCoupleEditable;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the NtcAnalogIoViewModel class.
        /// </summary>
        /// <param name="source">Source object.</param>
        /// <param name="deviceRef">Device reference.</param>
        /// <param name="selectedModule">Selected module.</param>
        public NtcAnalogIoViewModel(AnalogIO source, string deviceRef, ModuleType selectedModule)
            : base(source, deviceRef, selectedModule)
        {
            _isChartSelected = source.ChartCalculation;
            // Loads R1..T2 from the entity. The handler is not attached yet, so these setters do
            // not trigger the recomputation in OnPropertyChanged.
            this.CleanCurrentViewModel();
            this.ResetNtcOhmetreValues();
            // IsNtc starts as false, so the type flags must be set before UpdateTminTmaxValues,
            // which does nothing unless IsNtc is true.
            this.UpdateTypeFlags();
            this.UpdateTminTmaxValues();
            this.SetClean();
            // Subscribed last so that the constructor's own assignments skip the handler;
            // UnsubscribeEvent removes it.
            base.PropertyChanged += this.OnPropertyChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Resolved through the service locator on every read; it is not cached.
        /// </summary>
        public IApplicationContext ApplicationContext
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().ApplicationContext;
            }
        }

        public double TemperatureMinimum
        {
            get
            {
                return _temperatureMinimum;
            }

            set
            {
                if (_temperatureMinimum != value)
                {
                    _temperatureMinimum = value;
                    this.OnPropertyChanged("TemperatureMinimum");
                    // Both names are raised from either setter because the indexer checks min
                    // against max. A change to one value can create or clear the other's error.
                    this.OnPropertyChanged("TemperatureMaximum");
                }
            }
        }

        public double TemperatureMaximum
        {
            get
            {
                return _temperatureMaximum;
            }

            set
            {
                if (_temperatureMaximum != value)
                {
                    _temperatureMaximum = value;
                    this.OnPropertyChanged("TemperatureMinimum");
                    this.OnPropertyChanged("TemperatureMaximum");
                }
            }
        }

        /// <summary>
        /// Switches on the same IsScopeResistance() test that selects the threshold constants. 10
        /// and 200 are RThMinModeR and RThMin divided by 1000.
        /// </summary>
        public int ResistanceLimit
        {
            get
            {
                return this.IsScopeResistance() ? 10 : 200;
            }
        }

        public string R1
        {
            get
            {
                return _r1;
            }

            set
            {
                if (_r1 != value)
                {
                    _r1 = value;
                    this.OnPropertyChanged("R1");
                    // R2 is notified as well because its indexer check compares it against R1; the
                    // T1/T2 pair below does the same.
                    base.OnCleanPropertyChanged("R2");
                }
            }
        }

        public string R2
        {
            get
            {
                return _r2;
            }

            set
            {
                if (_r2 != value)
                {
                    _r2 = value;
                    this.OnPropertyChanged("R2");
                    base.OnCleanPropertyChanged("R1");
                }
            }
        }

        public string T1
        {
            get
            {
                return _t1;
            }

            set
            {
                if (_t1 != value)
                {
                    _t1 = value;
                    this.OnPropertyChanged("T1");
                    base.OnCleanPropertyChanged("T2");
                }
            }
        }

        public string T2
        {
            get
            {
                return _t2;
            }

            set
            {
                if (_t2 != value)
                {
                    _t2 = value;
                    this.OnPropertyChanged("T2");
                    base.OnCleanPropertyChanged("T1");
                    // In chart mode the negative-temperature warning reads T2, so it is refreshed
                    // with it.
                    this.OnPropertyChanged("HasWarningNegativeTemperature");
                }
            }
        }

        public string CurrentTemperatureUnit
        {
            get
            {
                return _currentTemperatureUnit;
            }

            set
            {
                if (_currentTemperatureUnit != value)
                {
                    _currentTemperatureUnit = value;
                    this.OnPropertyChanged("CurrentTemperatureUnit");
                }
            }
        }

        public bool GetIsTm2Ari8Ht
        {
            // Exposes IsTm2Ari8Ht() for binding; it is recomputed on every read.
            get { return IsTm2Ari8Ht(); }
        }

        public bool IsChartSelected
        {
            get
            {
                return _isChartSelected;
            }

            set
            {
                // The && short-circuits, so OnCalculationModeChanged runs only for a real change.
                // That call may show a Yes/No dialog and reset fields. It runs while
                // _isChartSelected still holds the mode being left, and a false result leaves the
                // mode unchanged.
                if (_isChartSelected != value && this.OnCalculationModeChanged())
                {
                    _isChartSelected = value;
                    this.OnPropertyChanged("IsChartSelected");
                    // Recomputes the range from the inputs of the newly selected mode.
                    this.UpdateTminTmaxValues();
                }
            }
        }

        public bool IsNtc
        {
            get
            {
                return _isNtc;
            }

            set
            {
                if (_isNtc != value)
                {
                    _isNtc = value;
                    this.OnCleanPropertyChanged("IsNtc");
                }
            }
        }

        public bool IsThermoCouple
        {
            get
            {
                return _isThermoCouple;
            }

            set
            {
                if (_isThermoCouple != value)
                {
                    _isThermoCouple = value;
                    this.OnCleanPropertyChanged("IsThermoCouple");
                }
            }
        }

        public bool IsThermoCoupleEditable
        {
            get
            {
                return _isThermoCoupleEditable;
            }

            set
            {
                if (_isThermoCoupleEditable != value)
                {
                    _isThermoCoupleEditable = value;
                    this.OnCleanPropertyChanged("IsThermoCoupleEditable");
                }
            }
        }

        public bool HasWarningNegativeTemperature
        {
            get
            {
                // Warns only when IsTm3Ti8T() is true, the type is NTC, and the project's
                // management level does not support negative NTC temperatures.
                if (IsTm3Ti8T() && this.IsNtc &&
                    !JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsNegTempNtc(CurrentProject.ManagementLevel))
                {
                    double temperature;
                    // Chart mode compares T2's Celsius value (via ConvertBackTemperature) with 0;
                    // a value of -5 gives true and 0 gives false. Formula mode compares T as
                    // typed, without conversion, with 1. Text that fails to parse yields false.
                    if (this.IsChartSelected)
                    {
                        if (Double.TryParse(this.T2, out temperature))
                        {
                            temperature = this.ConvertBackTemperature(temperature, TemperatureUnit.Celsius);
                            return temperature < 0;
                        }
                    }
                    else
                    {
                        if (Double.TryParse(this.T, out temperature))
                        {
                            return temperature < 1;
                        }
                    }
                }

                return false;
            }
        }
        #endregion

        #region Public methods
        public override void SaveCurrentViewModel()
        {
            // Nothing is written if any validation fails. Each field is parsed with the current
            // culture, and a field that fails to parse leaves the entity's value as it was.
            if (this.IsValid)
            {
                double value;
                if (Double.TryParse(this.R1, out value))
                {
                    this.BaseObject.R1 = value;
                }

                if (Double.TryParse(this.R2, out value))
                {
                    this.BaseObject.R2 = value;
                }

                if (Double.TryParse(this.T1, out value))
                {
                    // Stored temperatures go through ConvertBackTemperature with Celsius here, and
                    // through ConvertTemperatureIntoCurrentUnit when CleanCurrentViewModel loads
                    // them.
                    this.BaseObject.T1 = this.ConvertBackTemperature(value, TemperatureUnit.Celsius);
                }

                if (Double.TryParse(this.T2, out value))
                {
                    this.BaseObject.T2 = this.ConvertBackTemperature(value, TemperatureUnit.Celsius);
                }

                this.BaseObject.ChartCalculation = this.IsChartSelected;

                base.SaveCurrentViewModel();
                // DeviceReference is notified after saving because its indexer entry returns the
                // whole Error text.
                base.OnCleanPropertyChanged("DeviceReference");
                this.SetClean();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Discards edits by reloading from BaseObject. Once the handler is attached, these
            // setters raise events that recompute the range. The mode flag below is written to its
            // field to skip the confirmation dialog.
            this.R1 = this.BaseObject.R1.ToString(CultureInfo.CurrentCulture);
            this.R2 = this.BaseObject.R2.ToString(CultureInfo.CurrentCulture);
            this.T1 = this.ConvertTemperatureIntoCurrentUnit(this.BaseObject.T1).ToString(CultureInfo.CurrentCulture);
            this.T2 = this.ConvertTemperatureIntoCurrentUnit(this.BaseObject.T2).ToString(CultureInfo.CurrentCulture);
            _isChartSelected = this.BaseObject.ChartCalculation;
            this.OnPropertyChanged("IsChartSelected");
            this.OnCleanPropertyChanged("DeviceReference");
            base.CleanCurrentViewModel();
            this.SetClean();
        }

        public override string this[string columnName]
        {
            get
            {
                // Returns one message per property name, or string.Empty when the value is valid;
                // errors from the base class take precedence.
                string error = base[columnName];
                if (!string.IsNullOrEmpty(error))
                {
                    return error;
                }

                switch (columnName)
                {
                    case "DeviceReference":
                        // DeviceReference reports the aggregate of every error that Error
                        // collects.
                        return Error;

                    case "R1":                        
                        double r1;
                        // R1 must parse, lie in 1..65535, and be strictly greater than R2 whenever
                        // R2 parses. For example, R1 = 200 with R2 = 8700 fails, and equal values
                        // also fail. Null or empty text gives RequiredFieldEmpty; other text that
                        // fails to parse gives InvalidValue.
                        if (Double.TryParse(_r1, out r1))
                        {
                            if (r1 < 1 || r1 > 65535)
                            {
                                return string.Format(
                                    LocalizationResources.IntegerRangeErrorMsg,
                                    1,
                                    65535);
                            }

                            double r2;
                            
                            if (Double.TryParse(_r2, out r2) && r1 <= r2)
                            {
                                return CommonResources.LocalizationResources.R1GreaterThanR2NTCAssistant;
                            }
                        }
                        else if (string.IsNullOrEmpty(_r1))
                        {
                            return LocalizationResources.RequiredFieldEmpty;
                        }
                        else
                        {
                            return LocalizationResources.InvalidValue;
                        }

                        break;

                    case "R2":                        
                        double r2Value;
                        // Mirrors the R1 rules from R2's side, so a pair error appears on both
                        // fields.
                        if (Double.TryParse(_r2, out r2Value))
                        {
                            if (r2Value < 1 || r2Value > 65535)
                            {
                                return string.Format(
                                    LocalizationResources.IntegerRangeErrorMsg,
                                    1,
                                    65535);
                            }
                            
                            double r1Value;
                            if (Double.TryParse(_r1, out r1Value) && r1Value <= r2Value)
                            {
                                return CommonResources.LocalizationResources.R1GreaterThanR2NTCAssistant;
                            }
                        }
                        else if (string.IsNullOrEmpty(_r2))
                        {
                            return LocalizationResources.RequiredFieldEmpty;
                        }
                        else
                        {
                            return LocalizationResources.InvalidValue;
                        }

                        break;

                    case "T1":
                        double temperature;
                        if (Double.TryParse(_t1, out temperature))
                        {
                            // Range checks run on the Celsius value from ConvertBackTemperature;
                            // the message shows the bounds converted into the display unit.
                            temperature = this.ConvertBackTemperature(temperature, TemperatureUnit.Celsius);
                            if (this.IsTm3Ti8T())
                            {
                                // -272.15 and 376.85 are the other branch's bounds, 1 and 650,
                                // minus 273.15.
                                if (temperature < -272.15 || temperature > 376.85)
                                {
                                    return string.Format(
                                        LocalizationResources.IntegerRangeErrorMsg,
                                        this.ConvertTemperatureIntoCurrentUnit(-272.15),
                                        this.ConvertTemperatureIntoCurrentUnit(376.85));
                                }
                            }
                            else if (temperature < 1 || temperature > 650)
                            {
                                return string.Format(
                                    LocalizationResources.IntegerRangeErrorMsg,
                                    this.ConvertTemperatureIntoCurrentUnit(1),
                                    this.ConvertTemperatureIntoCurrentUnit(650));
                            }

                            // T2 must be strictly greater than T1; this check is skipped while T2
                            // does not parse.
                            double t2;
                            if (Double.TryParse(_t2, out t2))
                            {
                                t2 = this.ConvertBackTemperature(t2, TemperatureUnit.Celsius);
                                if (t2 <= temperature)
                                {
                                    return CommonResources.LocalizationResources.T2GreaterThanT1NTCAssistant;
                                }
                            }
                        }
                        else if (string.IsNullOrEmpty(_t1))
                        {
                            return LocalizationResources.RequiredFieldEmpty;
                        }
                        else
                        {
                            return LocalizationResources.InvalidValue;
                        }

                        break;

                    case "T2":
                        double temp;
                        if (Double.TryParse(_t2, out temp))
                        {
                            temp = this.ConvertBackTemperature(temp, TemperatureUnit.Celsius);
                            // The lower bound is -273 when IsTm3Ti8T() is true and negative NTC
                            // temperatures are supported, 0 when IsTm3Ti8T() is true without that
                            // support, and 1 otherwise. The upper bound matches T1's.
                            int minTemperatureValue = this.IsTm3Ti8T()
                                                 ? JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel.Supports.SupportsNegTempNtc(CurrentProject.ManagementLevel)
                                                       ? -273
                                                       : 0
                                                 : 1;
                            double maxTemperatureValue = this.IsTm3Ti8T() ? 376.85 : 650;

                            if (temp < minTemperatureValue || temp > maxTemperatureValue)
                            {
                                return string.Format(
                                    LocalizationResources.IntegerRangeErrorMsg,
                                    this.ConvertTemperatureIntoCurrentUnit(minTemperatureValue),
                                    this.ConvertTemperatureIntoCurrentUnit(maxTemperatureValue));
                            }

                            double t1;
                            if (Double.TryParse(_t1, out t1))
                            {
                                t1 = this.ConvertBackTemperature(t1, TemperatureUnit.Celsius);
                                // Same ordering rule as for T1, so equal temperatures are reported
                                // on both fields.
                                if (t1 >= temp)
                                {
                                    return CommonResources.LocalizationResources.T2GreaterThanT1NTCAssistant;
                                }
                            }
                        }
                        else if (string.IsNullOrEmpty(_t2))
                        {
                            return LocalizationResources.RequiredFieldEmpty;
                        }
                        else
                        {
                            return LocalizationResources.InvalidValue;
                        }

                        break;

                    case "TemperatureMinimum":
                        // Both values are set by UpdateTminTmaxValues; a minimum above the maximum
                        // is reported on each of the two fields.
                        if (this.TemperatureMinimum > this.TemperatureMaximum)
                        {
                            return LocalizationResources.InvalidIoMinGreaterThanMax;
                        }

                        break;

                    case "TemperatureMaximum":
                        if (this.TemperatureMaximum < this.TemperatureMinimum)
                        {
                            return LocalizationResources.InvalidIoMaxLowerThanMin;
                        }

                        break;
                }

                return string.Empty;
            }
        }

        public override string Error
        {
            get
            {
                // For NTC types, errors in the active mode's inputs come first, and range errors
                // are added only when those inputs are valid.
                if (this.IsNtc)
                {
                    string error = this.NtcError;
                    if (string.IsNullOrEmpty(error))
                    {
                        error = this.TminTmaxError;
                    }
                    return GenericError + error;
                }

                // Types flagged as thermocouple (which, per UpdateTypeFlags, also covers "not
                // used" and ohmmeter) add nothing to GenericError. Every other non-NTC type adds
                // the Activation and Reactivation errors.
                return this.IsThermoCouple
                    ? GenericError
                    : GenericError + this.PtcError;
            }
        }

        private string NtcChartError
        {
            // The concatenation is empty only when all four chart fields are valid.
            get { return this["R1"] + this["R2"] + this["T1"] + this["T2"]; }
        }

        private string NtcFormulaError
        {
            get { return this["R"] + this["T"] + this["B"]; }
        }

        private string NtcError
        {
            get
            {
                // Selects the checks of the active calculation mode; UpdateTminTmaxValues uses
                // this result to skip the computation on invalid input.
                return this.IsChartSelected
                        ? this.NtcChartError
                        : this.NtcFormulaError;
            }
        }

        private string PtcError
        {
            get { return this["Activation"] + this["Reactivation"]; }
        }

        private string TminTmaxError
        {
            get { return this["TemperatureMinimum"] + this["TemperatureMaximum"]; }
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Handler attached in the constructor; dispatches on the name of the changed property.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "SelectedType")
            {
                this.UpdateTypeFlags();
            }
            else if (args.PropertyName == "R" ||
                     args.PropertyName == "T" ||
                     args.PropertyName == "B")
            {
                // An edit to a formula field only recomputes the range.
                this.UpdateTminTmaxValues();
            }
            else if (args.PropertyName == "R1" ||
                     args.PropertyName == "T1" ||
                     args.PropertyName == "R2" ||
                     args.PropertyName == "T2")
            {
                // A chart edit recomputes the range (in chart mode this also derives R, T and B)
                // and then calls ManageMinMax.
                this.UpdateTminTmaxValues();
                this.ManageMinMax();
            }
            else if (args.PropertyName == "SelectedScope")
            {
                // A scope change can flip IsScopeResistance(), which drives both ResistanceLimit
                // and IsThermoCoupleEditable.
                base.OnCleanPropertyChanged("ResistanceLimit");
                this.UpdateTypeFlags();
            }
        }

        private void UpdateTypeFlags()
        {
            this.IsNtc = this.IsTypeNtc();
            // The name test is a case-sensitive substring match on "Thermocouple".
            this.IsThermoCouple = this.IsTypeNotUsed() || this.IsTypeOhmMeter() || this.SelectedType.Name.Contains("Thermocouple");
            // By operator precedence this reads (IsNtc && !resistance) || !IsNtc, so it is false
            // only for an NTC type in a resistance scope.
            this.IsThermoCoupleEditable = this.IsNtc && !this.IsScopeResistance() || !this.IsNtc;
        }

        private void UpdateTminTmaxValues()
        {
            // Skips non-NTC types and any invalid input in the active mode, so the logarithms
            // below only receive values that parsed and passed the range checks.
            if (!this.IsNtc || !string.IsNullOrEmpty(this.NtcError))
            {
                return;
            }

            int rThMin = RThMin;
            int rThMax = RThMax;
            if (this.IsScopeResistance())
            {
                rThMin = RThMinModeR;
                rThMax = RThMaxModeR;
            }

            // Neutral defaults, used for any field that does not parse.
            double b = 1;
            double rPt = 1;
            double tRt = 1;
            double value;
            if (this.IsChartSelected)
            {// Use chart input
                double r1 = 1;
                if (double.TryParse(this.R1, out value))
                {
                    r1 = value;
                }

                double t1;
                if (double.TryParse(this.T1, out t1))
                {
                    // Both chart temperatures are converted with the Fahrenheit enum value, the
                    // unit that the final conversion below starts from.
                    t1 = this.ConvertBackTemperature(t1, TemperatureUnit.Fahrenheit);
                }

                double t2;
                if (double.TryParse(this.R2, out value) && double.TryParse(this.T2, out t2))
                {
                    t2 = this.ConvertBackTemperature(t2, TemperatureUnit.Fahrenheit);
                    tRt = t2;
                    rPt = Math.Round(value);
                    // Beta from two points: B = ln(R1/R2) / (1/T1 − 1/T2). With R1 = 8700, R2 =
                    // 200, T1 = 234.15 and T2 = 311.15, this is 3.77276 / 0.00105689 ≈ 3569.7,
                    // which rounds to 3570. R2 and T2 become the reference point.
                    b = Math.Round((Math.Log(r1) - Math.Log(value)) / ((1 / t1) - (1 / t2)));
                }

                double tempResult;
                if (this.IsTm3Ti8T())
                {
                    // When IsTm3Ti8T() is true, the reference temperature is converted from the
                    // Fahrenheit enum value to Kelvin before the display conversion; for other
                    // modules it passes through unchanged.
                    tempResult = TemperatureConversionHelper.ConvertTemperature(tRt, TemperatureUnit.Fahrenheit, TemperatureUnit.Kelvin);
                }
                else
                {
                    tempResult = tRt;
                }

                tempResult = this.ConvertTemperatureIntoCurrentUnit(tempResult);
                // Hands the derived R, T and B to the base UpdateRtb overload as culture-formatted
                // text.
                this.UpdateRtb(rPt.ToString(CultureInfo.CurrentCulture), tempResult.ToString(CultureInfo.CurrentCulture), b.ToString(CultureInfo.CurrentCulture));
            }
            else
            {// Use formula input
                if (double.TryParse(this.R, out value))
                {
                    rPt = value;
                }

                if (double.TryParse(this.T, out value))
                {
                    tRt = this.ConvertBackTemperature(value, TemperatureUnit.Fahrenheit);
                }

                if (double.TryParse(this.B, out value))
                {
                    b = value;
                }
            }

            // Inverse beta equation T = 1 / (ln(Rth/R)/B + 1/T0); 1 / b * Math.Log(...) parses as
            // (1/b)·ln(...). The result is rounded to two decimals and floored at 0. With B =
            // 3570, R = 200 and T0 = 311.15: Rth = 200000 gives 1 / (0.00193495 + 0.00321388) ≈
            // 194.22, and Rth = 100 gives 1 / (−0.00019416 + 0.00321388) ≈ 331.16.
            double minTemp = Math.Max(0, Math.Round(1 / ((1 / b * Math.Log(rThMin / rPt)) + (1 / tRt)), 2));
            double maxTemp = Math.Max(0, Math.Round(1 / ((1 / b * Math.Log(rThMax / rPt)) + (1 / tRt)), 2));

            // Converted from the Fahrenheit enum value used throughout the computation into the
            // current unit, then rounded again.
            this.TemperatureMinimum = Math.Round(TemperatureConversionHelper.ConvertTemperature(minTemp, TemperatureUnit.Fahrenheit, this.GetCurrentUnit()), 2);
            this.TemperatureMaximum = Math.Round(TemperatureConversionHelper.ConvertTemperature(maxTemp, TemperatureUnit.Fahrenheit, this.GetCurrentUnit()), 2);
        }

        private bool OnCalculationModeChanged()
        {
            double temperature;
            bool shouldSwitchCalculationMode;
            // Decides whether a mode switch may go ahead. It compares the fields of the mode being
            // left, as strings, with the selected scope's defaults formatted the same way. For
            // IsTm2Ari8Ht(), scope temperatures are first scaled by 0.01, so a stored 31115 is
            // compared as 311.15.
            if (this.IsChartSelected)
            {
                var t1 = this.SelectedScope.T1Value;
                var t2 = this.SelectedScope.T2Value;
                if (IsTm2Ari8Ht())
                {
                    t1 = t1 * 0.01;
                    t2 = t2 * 0.01;
                }
                shouldSwitchCalculationMode = this.R1 == this.SelectedScope.R1Value.ToString(CultureInfo.CurrentCulture) &&
                                              this.R2 == this.SelectedScope.R2Value.ToString(CultureInfo.CurrentCulture) &&
                                              this.T1 == this.ConvertTemperatureIntoCurrentUnit(t1).ToString(CultureInfo.CurrentCulture) &&
                                              this.T2 == this.ConvertTemperatureIntoCurrentUnit(t2).ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                temperature = this.SelectedScope.TValue;
                if (IsTm2Ari8Ht())
                {
                    temperature = temperature * 0.01;
                }
                shouldSwitchCalculationMode = this.R == this.SelectedScope.RValue.ToString(CultureInfo.CurrentCulture) &&
                                              this.T == 
                                                 this.ConvertTemperatureIntoCurrentUnit(temperature).ToString(CultureInfo.CurrentCulture) &&
                                              this.B == this.SelectedScope.BValue.ToString(CultureInfo.CurrentCulture);
            }

            // Default reference temperature for the formula fields, scaled in the same way.
            double defaultTValue = this.SelectedScope.TValue;
            if (IsTm2Ari8Ht())
            {
                defaultTValue = defaultTValue * 0.01;
            }

            // Unedited defaults allow a silent switch. Edited values trigger a Yes/No prompt, and
            // No returns false so the setter keeps the old mode.
            if (!shouldSwitchCalculationMode)
            {
                var questionResponse = DialogBoxHelper.Ask(
                    CommonResources.LocalizationResources.lblChangeCalculationMode,
                    CommonResources.LocalizationResources.lblConfirmation, QuestionResponses.Yes | QuestionResponses.No);
                if (questionResponse == QuestionResponses.Yes)
                {
                    // Yes resets both modes to the scope defaults, whichever mode was being left.
                    // Writing the backing fields skips the per-field setters. A single
                    // OnCleanPropertyChanged call with an empty name follows; in
                    // INotifyPropertyChanged, an empty name conventionally means all properties.
                    this._r1 = this.SelectedScope.R1Value.ToString(CultureInfo.CurrentCulture);
                    this._r2 = this.SelectedScope.R2Value.ToString(CultureInfo.CurrentCulture);
                    // Scope temperatures are read as Kelvin for IsTm3Ti8T(), as hundredths tagged
                    // with the Fahrenheit enum value for IsTm2Ari8Ht(), and through
                    // ConvertTemperatureIntoCurrentUnit otherwise.
                    if (this.IsTm3Ti8T())
                    {
                        this._t1 = TemperatureConversionHelper.ConvertTemperature(this.SelectedScope.T1Value, TemperatureUnit.Kelvin, this.GetCurrentUnit()).ToString(CultureInfo.CurrentCulture);
                        this._t2 = TemperatureConversionHelper.ConvertTemperature(this.SelectedScope.T2Value, TemperatureUnit.Kelvin, this.GetCurrentUnit()).ToString(CultureInfo.CurrentCulture);
                    }
                    else if (IsTm2Ari8Ht())
                    {
                        this._t1 = TemperatureConversionHelper.ConvertTemperature(this.SelectedScope.T1Value * 0.01, TemperatureUnit.Fahrenheit, this.GetCurrentUnit()).ToString(CultureInfo.CurrentCulture);
                        this._t2 = TemperatureConversionHelper.ConvertTemperature(this.SelectedScope.T2Value * 0.01, TemperatureUnit.Fahrenheit, this.GetCurrentUnit()).ToString(CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        this._t1 = this.ConvertTemperatureIntoCurrentUnit(this.SelectedScope.T1Value).ToString(CultureInfo.CurrentCulture);
                        this._t2 = this.ConvertTemperatureIntoCurrentUnit(this.SelectedScope.T2Value).ToString(CultureInfo.CurrentCulture);
                    }
                    this.OnCleanPropertyChanged(string.Empty);
                    this.UpdateRtb(
                        this.SelectedScope.RValue.ToString(CultureInfo.CurrentCulture),
                        this.ConvertTemperatureIntoCurrentUnit(defaultTValue).ToString(CultureInfo.CurrentCulture),
                        this.SelectedScope.BValue.ToString(CultureInfo.CurrentCulture));
                    // The chart fields changed without going through their setters, so the
                    // ManageMinMax call that the handler would normally make for them is made
                    // here.
                    this.ManageMinMax();
                    return true;
                }
                return false;
            }
            // On the silent path only the formula fields are reset; the chart fields are left as
            // they are.
            this.UpdateRtb(
                this.SelectedScope.RValue.ToString(CultureInfo.CurrentCulture),
                this.ConvertTemperatureIntoCurrentUnit(defaultTValue).ToString(CultureInfo.CurrentCulture),
                this.SelectedScope.BValue.ToString(CultureInfo.CurrentCulture));
            return true;
        }

        protected override void UpdateRtb()
        {
            // Runs the base reset first. For NTC types in a non-resistance scope, it then refills
            // the chart fields from the selected scope, or from fixed fallbacks when no scope is
            // selected. Resistance scopes instead reset the formula fields from the type's default
            // scope.
            base.UpdateRtb();

            if (this.IsTypeNtc())
            {
                if (!this.IsScopeResistance())
                {
                    this._r1 = this.SelectedScope != null
                        ? this.SelectedScope.R1Value.ToString(CultureInfo.CurrentCulture)
                        : "8700";
                    this._r2 = this.SelectedScope != null
                        ? this.SelectedScope.R2Value.ToString(CultureInfo.CurrentCulture)
                        : "200";

                    double defaultt1;
                    double defaultt2;
                    if (IsTm2Ari8Ht())
                    {
                        // For IsTm2Ari8Ht(), scope temperatures are in hundredths and rounded to
                        // two decimals. The unit label follows the scope: Fahrenheit, then
                        // Celsius, otherwise Kelvin.
                        defaultt1 = this.SelectedScope != null
                            ? Math.Round(this.SelectedScope.T1Value * 0.01, 2)
                            : 234.15;
                        defaultt2 = this.SelectedScope != null
                            ? Math.Round(this.SelectedScope.T2Value * 0.01, 2)
                            : 311.15;
                        if (this.IsScopeFahrenheit())
                        {
                            this.CurrentTemperatureUnit = CommonResources.LocalizationResources.NtcAssistantFahrenheitUnit;
                        }
                        else if (this.IsScopeCelcius())
                        {
                            this.CurrentTemperatureUnit = CommonResources.LocalizationResources.NtcAssistantCelciusUnit;
                        }
                        else
                        {
                            this.CurrentTemperatureUnit = CommonResources.LocalizationResources.NtcAssistantKelvinUnit;
                        }
                    }
                    else
                    {
                        // The fallbacks 234.15 and 311.15 become -39 and 38 once 273.15 is
                        // subtracted.
                        defaultt1 = this.SelectedScope != null
                            ? this.SelectedScope.T1Value
                            : TemperatureConversionHelper.ConvertKelvinToCelcius(234.15);
                        defaultt2 = this.SelectedScope != null
                            ? this.SelectedScope.T2Value
                            : TemperatureConversionHelper.ConvertKelvinToCelcius(311.15);
                        this.CurrentTemperatureUnit = this.IsScopeFahrenheit() ? CommonResources.LocalizationResources.NtcAssistantFahrenheitUnit : this.TemperatureUnitString;
                    }
                    // Written to the backing fields, which skips the setters' cross-field
                    // notifications; each field is then raised through OnCleanPropertyChanged.
                    this._t1 = this.ConvertTemperatureIntoCurrentUnit(defaultt1).ToString(CultureInfo.CurrentCulture);
                    this._t2 = this.ConvertTemperatureIntoCurrentUnit(defaultt2).ToString(CultureInfo.CurrentCulture);

                    this.OnCleanPropertyChanged("R1");
                    this.OnCleanPropertyChanged("R2");
                    this.OnCleanPropertyChanged("T1");
                    this.OnCleanPropertyChanged("T2");
                }
                else
                {
                    this.ResetNtcOhmetreValues();
                }
            }

            // Runs for every type; it returns early unless the input is NTC and valid.
            this.UpdateTminTmaxValues();
        }

        private void ResetNtcOhmetreValues()
        {
            // Applies only to NTC types in a resistance scope. It uses the type's default scope
            // rather than SelectedScope, and sets R, T and B through their setters, so the handler
            // recomputes the range once it is attached.
            if (this.IsTypeNtc() && IsScopeResistance())
            {
                var scope = this.SelectedType.Scopes[this.SelectedType.DefaultScopeName];
                var selectedScopeTValue = scope.TValue;
                if (IsTm2Ari8Ht())
                {
                    selectedScopeTValue = selectedScopeTValue * 0.01;
                    // The unit label is Kelvin for IsTm2Ari8Ht() and Celsius otherwise, and it is
                    // set before T is formatted.
                    CurrentTemperatureUnit = CommonResources.LocalizationResources.NtcAssistantKelvinUnit;
                }
                else
                {
                    CurrentTemperatureUnit = CommonResources.LocalizationResources.NtcAssistantCelciusUnit;
                }
                this.R = scope.RValue.ToString(CultureInfo.CurrentCulture);
                this.T = this.ConvertTemperatureIntoCurrentUnit(selectedScopeTValue).ToString(CultureInfo.CurrentCulture);
                this.B = scope.BValue.ToString(CultureInfo.CurrentCulture);
            }
        }

        protected override double ApplyFormula(int resistance)
        {
            int tableR;
            double chartT;
            int tableBeta;
            // Computes the temperature for a given resistance. Validity comes from the active
            // mode's checks, but the computation always uses R, T and B.
            var checkNull = this.IsChartSelected 
                        ? string.IsNullOrEmpty(this["T1"] + this["T2"] + this["R1"] + this["R2"])
                        : string.IsNullOrEmpty(this["R"] + this["T"] + this["B"]);
            // R and B must parse as integers, so text such as 3570.5 fails here and leads to the
            // exception.
            if (int.TryParse(this.R, out tableR) && 
                double.TryParse(this.T, out chartT) && 
                int.TryParse(this.B, out tableBeta))
            {
                if (checkNull)
                {
                    double t = this.ConvertBackTemperature(chartT, TemperatureUnit.Fahrenheit);
                    // The same beta curve in another form: T0 / (1 + (T0/B)·ln(Rx/R)). With T0 =
                    // 311.15, B = 3570, R = 200 and Rx = 200000, this is 311.15 / (1 + 0.087157 ×
                    // 6.907755) ≈ 311.15 / 1.60206 ≈ 194.22, matching the minimum computed in
                    // UpdateTminTmaxValues.
                    return t / (1 + ((t / tableBeta) * (Math.Log(resistance) - Math.Log(tableR))));
                }
            }

            // Reached when any field fails to parse or the active mode has a validation error.
            throw new InvalidOperationException();
        }

        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();
            // Pairs with the subscription made at the end of the constructor.
            base.PropertyChanged -= this.OnPropertyChanged;
        }

        #endregion
    }
}
