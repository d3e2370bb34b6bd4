namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    using System.ComponentModel;
    using Entities.PLCObjects;
    using Entities.PLCObjects.IOObjects;
    using CustomerSoftware.Pace.ShellToolkit.ViewModel;

    /// <summary>
    /// Input/Output view model 
    /// </summary>
    public class DiscretIoViewModel : DataConfigurationViewModelBase
    {
        /// <summary>
        /// Input
        /// </summary>
        private readonly DiscretInput _input;

        /// <summary>
        /// Output
        /// </summary>
        private readonly DiscretOutput _output;

        /// <summary>
        /// The value.
        /// </summary>
        private bool? _value;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public bool? Value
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
        /// Initializes a new instance of the <see cref="DiscretIoViewModel"/> class.
        /// </summary>
        /// <param name="basePlcObject">
        /// </param>
        public DiscretIoViewModel(BasePlcObject basePlcObject)
            : base(basePlcObject)
        {
            // An object is checked as input first; if it is neither type, both fields stay null
            // and Value stays null.
            this._input = basePlcObject as DiscretInput;
            this._output = basePlcObject as DiscretOutput;

            if (this._input != null)
            {
                this._value = this._input.Value;
            }
            else if (this._output != null)
            {
                this._value = this._output.Value;
            }
        }

        /// <summary>
        /// Method called when a modification occurs in the model
        /// </summary>
        /// <param name="sender">Sender object (basically the model)</param>
        /// <param name="e">Property Chaned event parameters</param>
        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unlike the analog view model, the base handler still runs when the argument is null.
            if (e != null)
            {
                if (e.PropertyName == "Value")
                {
                    if (this._input != null)
                    {
                        this.Value = this._input.Value;
                    }
                    else if (this._output != null)
                    {
                        this.Value = this._output.Value;
                    }
                }
            }

            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Sauvegarde le ViewModel valu dans le modèle, valeur valu dans le ViewModel.
        /// </summary>
        public override void SaveCurrentViewModel()
        {
            if (this.IsValid)
            {
                if (this._input != null)
                {
                    // Only one target is written, with input taking precedence. If neither is set,
                    // nothing is written, but the base save still runs.
                    this._input.Value = this._value;
                }
                else if (this._output != null)
                {
                    this._output.Value = this._value;
                }

                base.SaveCurrentViewModel();
            }
        }

        public override void CleanCurrentViewModel()
        {
            // If neither model is set, Value keeps the pending edit and only the base clean runs.
            if (this._input != null)
            {
                this.Value = this._input.Value;
            }
            else if (this._output != null)
            {
                this.Value = this._output.Value;
            }
            base.CleanCurrentViewModel();
        }
    }
}
