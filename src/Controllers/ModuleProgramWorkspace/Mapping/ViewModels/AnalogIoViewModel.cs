namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    using System.ComponentModel;
    using Entities.PLCObjects;
    using Entities.PLCObjects.IOObjects;
    using CustomerSoftware.Pace.ShellToolkit.ViewModel;

    /// <summary>
    /// Analog Io View Model 
    /// </summary>
    public class AnalogIoViewModel : DataConfigurationViewModelBase
    {
        /// <summary>
        /// Analog Io
        /// </summary>
        private readonly AnalogIO _analogIo;

        /// <summary>
        /// The value.
        /// </summary>
        private short? _value;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public short? Value
        {
            get
            {
                return this._value;
            }

            set
            {
                if (this._value != value)
                {
                    this._value = value;
                    this.OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogIoViewModel"/> class.
        /// </summary>
        /// <param name="constantFloat">The constant float.</param>
        public AnalogIoViewModel(BasePlcObject constantFloat)
            : base(constantFloat)
        {
            // Any object that is not an AnalogIO leaves _analogIo null and Value null.
            this._analogIo = constantFloat as AnalogIO;
            if (this._analogIo != null)
            {
                this._value = this._analogIo.Value;
            }
        }

        /// <summary>
        /// Method called when a modification occurs in the model
        /// </summary>
        /// <param name="sender">Sender object (basically the model)</param>
        /// <param name="e">Property Chaned event parameters</param>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null argument returns before the base handler runs, so the base never sees a null.
            if (e == null)
            {
                return;
            }

            if (e.PropertyName == "Value")
            {
                // Assumes _analogIo is set whenever the model raises Value changes.
                this.Value = this._analogIo.Value;
            }

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Sauvegarde le ViewModel valu dans le modèle, valeur valu dans le ViewModel.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            // Invalid input is neither written to the model nor passed to the base save.
            if (this.IsValid)
            {
                // Null is written as-is, which clears the model value.
                this._analogIo.Value = this._value;
                base.SaveCurrentViewModel();
            }
        }

        /// <summary>
        /// Discards the edit by reloading the value from the model; this needs an AnalogIO model.
        /// </summary>
        public override void CleanCurrentViewModel()
        {
            this.Value = this._analogIo.Value;
            base.CleanCurrentViewModel();
        }
    }
}
