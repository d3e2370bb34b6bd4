using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// Base editing model for one input or output pin of a user function block. Edits stay in the
    /// view model until SaveCurrentViewModel copies them to the entity, or CleanCurrentViewModel
    /// restores them from it.
    /// </summary>
    public abstract class UserFunctionBlockIoViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        /// <summary>
        /// The maximum length for a input or output name
        /// </summary>
        public const int MaxLength = 12;

        /// <summary>
        /// Both references are set once by the constructor, and their PropertyChanged events stay
        /// subscribed until UnsubscribeEvent runs.
        /// </summary>
        protected readonly UserFunctionBlockPouController _userFunctionBlockController;
        protected readonly UserDefineFunctionBlockIo _userFunctionBlockIo;
        private int _index;
        private string _name;

        /// <summary>
        /// Gets or sets the index of the UDFB IO in the POU signature
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public String Name
        {
            get { return _name; }
            set
            {
                // Compares the raw value before upper-casing, so assigning "abc" when the name is
                // already "ABC" still raises the change and re-evaluates the whole block.
                if (_name != value)
                {
                    // Names are kept upper-case with the invariant culture. Null and empty values
                    // are stored as they are, and validation then reports them as invalid syntax.
                    if(! string.IsNullOrEmpty(value)) 
                        value = value.ToUpperInvariant();

                    _name = value;
                    OnPropertyChanged("Name");

                    // Renaming one pin can make or clear a duplicate on another pin, and it can
                    // change displayed addresses. Because of that, the whole block is
                    // re-evaluated, not just this pin.
                    _userFunctionBlockController.EvaluateIoNames();
                    _userFunctionBlockController.EvaluateObjectDisplayedAddresses();
                }
            }
        }

        protected UserFunctionBlockIoViewModel(UserFunctionBlockPouController userFunctionBlockController, UserDefineFunctionBlockIo userFunctionBlockIo)
        {
            _userFunctionBlockController = userFunctionBlockController;
            _userFunctionBlockIo = userFunctionBlockIo;

            _userFunctionBlockController.PropertyChanged += OnUserFunctionBlockControllerPropertyChanged;
            _userFunctionBlockIo.PropertyChanged += OnUserFunctionBlockIoPropertyChanged;

            // variable
            _name = _userFunctionBlockIo.Name;
            // The fields are assigned directly, so building the view model raises no change
            // notifications and does not trigger block-wide evaluation.
            _index = _userFunctionBlockIo.Index;
        }

        /// <summary>
        /// Evaluates the name
        /// </summary>
        public void EvaluateName()
        {
            // This only notifies that Name changed, without marking the model dirty, so bindings
            // re-query the validation indexer.
            OnCleanPropertyChanged("Name");
        }

        private void OnUserFunctionBlockIoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events from any other sender type are ignored, and in that case the model is also
            // not marked clean.
            var userDefineFunctionBlockIo = sender as UserDefineFunctionBlockIo;
            if (userDefineFunctionBlockIo != null)
            {
                switch (e.PropertyName)
                {
                    case ("Index"):
                        Index = userDefineFunctionBlockIo.Index;
                        break;
                    case ("Name"):
                        Name = userDefineFunctionBlockIo.Name;
                        break;
                }

                // The entity is the source of these values, so the view model is marked clean even
                // though the Index and Name setters went through change tracking.
                SetClean();
            }
        }

        private void OnUserFunctionBlockControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Adding, removing or renaming parameters or variables can create or clear a name
            // clash, so this pin's name is validated again.
            if (e.PropertyName == "Parameters"
                || e.PropertyName == "Variables")
            {
                EvaluateName();
            }
        }

        #region IDirtyViewModel

        /// <summary>
        /// Is the current ViewModel dirty?
        /// </summary>
        public bool DeepDirty
        {
            get { return Dirty; }
        }

        /// <summary>
        /// When you use this method, the DeepDirty Property is changed to False.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // Name is written before Index. Each write may raise the entity's PropertyChanged,
            // which feeds back through OnUserFunctionBlockIoPropertyChanged with values that
            // already match.
            _userFunctionBlockIo.Name = _name;
            _userFunctionBlockIo.Index = _index;
            SetClean();
        }

        /// <summary>
        /// When you use this method, the DeepDirty Property is changed to False and all properties in the current ViewModel are cleaned.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // This reverts through the public setters, so the controller re-evaluates names and
            // addresses for the restored name.
            Index = _userFunctionBlockIo.Index;
            Name = _userFunctionBlockIo.Name;
            SetClean();
        }

        #endregion

        #region IDataErrorInfo
        /// <summary>
        /// Indication if there's no validation errors
        /// </summary>
        public bool IsValid
        {
            // Valid only when the Name check returns null or empty. Any message, however short,
            // counts as an error.
            get { return string.IsNullOrEmpty(Error); }
        }
        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <returns>
        /// An error message indicating what is wrong with this object. The default is an empty string ("").
        /// </returns>
        public virtual String this[String columnName]
        {
            get
            {
                // Checks run from cheapest to most context-dependent, and the first failure wins.
                // Only "Name" is validated. Every other column returns an empty string.
                if (columnName == "Name")
                {
                    // Validate that the name of UDFB input or output is not null
                    // Validate the syntax these names ( the firstcharacter must be a _ or a letter)
                    if (String.IsNullOrEmpty(Name) 
                        || !SymbolValidationHelper.IsValidSyntaxForSymbol(Name))
                    {
                        return LocalizationResources.InvalidSyntaxError;
                    }

                    // Only printable ASCII letters, digits and underscores are allowed. For
                    // example, "É", "A B" and "A-1" all fail here.
                    if (Name.Any(c => c <= ' ' || c >= 127 || !char.IsLetterOrDigit(c) && (c != '_')))
                    {
                        return LocalizationResources.InvalidSyntaxError;
                    }

                    // A name made only of digits and underscores, such as "_12", has valid
                    // characters but still fails because it contains no letter.
                    if (!Name.Any(c => char.IsLetter(c)))
                    {
                        return LocalizationResources.UdfbInputOrOutputNameSyntaxError;
                    }

                    // This runs after the syntax checks. For example, a 13-character name passes
                    // them and then fails here, with MaxLength (12) shown in the message.
                    if (Name.Length > MaxLength)
                    {
                        return string.Format(LocalizationResources.UdfbInputOrOutputNameMaxLengthError, MaxLength);
                    }

                    //Validate that the variable is used by only one input or output
                    // This evaluation is only about the name of the input/output here, not the type of the value
                    var usefulVariablesName = _userFunctionBlockController.Parameters.Concat(_userFunctionBlockController.Variables).Select(u => u.DisplayedAddress);

                    // Displayed addresses are compared with the bare name, without a leading "%".
                    // The message, however, shows the name with "%" added.
                    if (usefulVariablesName.Any(n => n == Name))
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.UdfObjectNameAlreadyUsed,
                            string.Format("%{0}", Name));
                    }

                    // Validate the name of UDFB is not the symbol of a object
                    bool isCorrectAdress;
                    var soMachineBasicContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                    // Here the name gets a "%" prefix and is rejected if that address exists among
                    // the PLC objects. The isCorrectAdress result is not used.
                    if (soMachineBasicContext.PlcObjects.ContainsAddress(string.Format("%{0}", Name), out isCorrectAdress))
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolKeyWordError,
                            string.Format("%{0}", Name));
                    }

                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <returns>
        /// An error message indicating what is wrong with this object. The default is an empty string ("").
        /// </returns>
        public String Error
        {
            get
            {
                // The object-level error is only the Name error, so IsValid tracks the Name check
                // alone.
                return this["Name"];
            }
        }
        #endregion

        #region IReleaseEvent

        /// <summary>
        /// Clears the event.
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Call this when the view model is discarded. Otherwise the controller and entity keep
            // it alive through their event handlers, and it keeps reacting.
            _userFunctionBlockController.PropertyChanged -= OnUserFunctionBlockControllerPropertyChanged;
            _userFunctionBlockIo.PropertyChanged -= OnUserFunctionBlockIoPropertyChanged;
        }

        #endregion
    }
}
