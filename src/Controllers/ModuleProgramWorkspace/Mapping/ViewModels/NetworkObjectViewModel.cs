/*
 * Edits the fallback value of a network PLC object as text and validates it as a 16-bit signed
 * integer before writing it back. The constructor and CleanCurrentViewModel load the text from the
 * model, and OnModelPropertyChanged refreshes it when the model's fallback changes.
 * SaveCurrentViewModel writes it to the model only when IsValid holds.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using System;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class NetworkObjectViewModel : DataConfigurationViewModelBase
    {
        private readonly NetworkObject _networkObject;

        private string _fallbackValue;

        /// <summary>
        /// Gets or sets the fallback value
        /// </summary>
        public string FallbackValue
        {
            get { return _fallbackValue; }

            set
            {
                if (_fallbackValue != value)
                {
                    _fallbackValue = value;
                    OnPropertyChanged("FallbackValue");
                }
            }
        }

        public NetworkObjectViewModel(NetworkObject networkObject)
            : base(networkObject)
        {
            _networkObject = networkObject;

            // Set through the field rather than the property, so construction raises no
            // FallbackValue change notification.
            _fallbackValue = _networkObject.FallbackValue.ToString(CultureInfo.InvariantCulture);
        }

        protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            if (e.PropertyName == "FallbackValue")
            {
                FallbackValue = _networkObject.FallbackValue.ToString(CultureInfo.InvariantCulture);
            }

            base.OnModelPropertyChanged(sender, e);
        }

        public override void SaveCurrentViewModel()
        {
            if (IsValid)
            {
                // IsValid already requires the text to parse as Int16, so this parse succeeds
                // whenever it is reached.
                if (Int16.TryParse(_fallbackValue, out var fallbackResult))
                {
                    _networkObject.FallbackValue = fallbackResult;
                }

                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // Reloading from the model discards any unsaved fallback edit and raises a
            // notification if the text changes.
            FallbackValue = _networkObject.FallbackValue.ToString(CultureInfo.InvariantCulture);

            base.CleanCurrentViewModel();
        }

        public override bool IsValid => base.IsValid && string.IsNullOrEmpty(Error);

        /// <summary>
        /// Combines the base errors with the fallback check; IsValid requires the result to be
        /// empty.
        /// </summary>
        public override string Error => base.Error + this["FallbackValue"];

        public override string this[string columnName]
        {
            get
            {
                if (columnName.Equals("FallbackValue"))
                {
                    if (string.IsNullOrEmpty(_fallbackValue))
                    {
                        return LocalizationResources.RequiredFieldEmpty;
                    }
                    else
                    {
                        // Any value from -32768 to 32767 is accepted. Text such as "-40000" or
                        // "1.5" fails, and the message reports that range.
                        if (!Int16.TryParse(_fallbackValue, out var resultRegisterFallback))
                        {
                            return string.Format(LocalizationResources.IntegerRangeErrorMsg, Int16.MinValue, Int16.MaxValue);
                        }
                    }
                }

                return base[columnName];
            }
        }
    }
}
