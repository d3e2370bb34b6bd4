/*
 * Holds an editable copy of one user function object (its index, type, address, name and comment)
 * for a row in the POU editor, and checks that copy before it is written back. The name is kept
 * without the leading "%" that the model stores. SaveCurrentViewModel copies valid edits into the
 * model and CleanCurrentViewModel reloads them from it. Validation runs through the IDataErrorInfo
 * indexer against the controller's parameter, variable and return value lists, the PLC objects,
 * the keywords and the names of other POUs. Changing CompiledType swaps in a new model object of
 * the matching subclass and asks the controller to rebuild its view models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction
{
    /// <summary>
    /// Dirty tracking comes from DirtyViewModelBase; SetClean is called after each save, reload or
    /// model-driven update.
    /// </summary>
    public class UserFunctionObjectViewModel : DirtyViewModelBase, IDirtyViewModel, IDataErrorInfo, IReleaseEvent
    {
        #region Constructors

        /// <summary>
        /// Upper bound on the name length without the "%" prefix, so a 12-character name is stored
        /// in the model as 13 characters.
        /// </summary>
        public const int MaxLength = 12;

        #region Fields
        /// <summary>
        /// Shared with the sibling rows and never reassigned; it supplies the lists and limits used
        /// by validation and is told to re-evaluate names after each rename.
        /// </summary>
        private readonly UserFunctionPouController _userFunctionPouController;
        private UserFunctionObjectCompiledType _compiledType;
        private UserFunctionObjectType _type;
        private int _index;
        /// <summary>
        /// Not checked by the indexer; it reaches the model only through SaveCurrentViewModel.
        /// </summary>
        private string _address;
        /// <summary>
        /// Name without the "%" prefix, upper-cased by the setter.
        /// </summary>
        private string _displayedAddress;
        private string _comment;
        private UserFunctionObject _userFunctionObject;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Every enum value except ReturnValue, in underlying-value order, so a selector bound to
        /// this list cannot turn a row into a return value.
        /// </summary>
        public IEnumerable<UserFunctionObjectType> EditableTypes
        {
            get { return Enum.GetValues(typeof(UserFunctionObjectType)).Cast<UserFunctionObjectType>().Where(type => type != UserFunctionObjectType.ReturnValue); }
        }

        /// <summary>
        /// Gets or sets the UserFunctionObject value.
        /// </summary>
        public UserFunctionObject UserFunctionObject
        {
            get { return _userFunctionObject; }
            // The setter moves only the name-change subscription; the PropertyChanged subscription
            // is added by the constructor and moved by UpdateModelObject.
            set
            {
                if (_userFunctionObject != value)
                {
                    if (_userFunctionObject != null)
                    {
                        _userFunctionObject.UserFunctionObjectNameChanged -= OnUserFunctionObjectNameChanged;
                    }
                    _userFunctionObject = value;
                    if (_userFunctionObject != null)
                    {
                        _userFunctionObject.UserFunctionObjectNameChanged += OnUserFunctionObjectNameChanged;
                    }
                    OnPropertyChanged("UserFunctionObject");
                }
            }
        }

        /// <summary>
        /// Get or Set the Type
        /// </summary>
        public UserFunctionObjectType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                    // A second notification is raised under the name "TypeChanged" so listeners
                    // keyed to that name also react.
                    OnPropertyChanged("TypeChanged");
                }
            }
        }

        /// <summary>
        /// Gets or sets the CompiledType value.
        /// </summary>
        public UserFunctionObjectCompiledType CompiledType
        {
            get { return _compiledType; }
            set
            {
                if (_compiledType != value)
                {
                    _compiledType = value;
                    OnPropertyChanged("CompiledType");
                    // Update UserFunctionObject when CompiledType become modified
                    UpdateModelObject();
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the PLC object .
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

        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    // Address is notified through OnCleanPropertyChanged, the same call used when
                    // names are re-evaluated, instead of OnPropertyChanged.
                    OnCleanPropertyChanged("Address");
                }
            }
        }

        /// <summary>
        /// Gets or sets the displayed address value.
        /// </summary>
        public string DisplayedAddress
        {
            get { return _displayedAddress; }
            set
            {
                // The comparison ignores case, so a change of letter case alone, such as "count"
                // to "COUNT", raises no notification and triggers no re-evaluation.
                if (!_displayedAddress.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                {
                    _displayedAddress = value.ToUpperInvariant();
                    // If the name string of the UserFunctionObject is Whitespace, leave it as is to not display an Error Message in UserInterface.
                    if (!string.IsNullOrWhiteSpace(_displayedAddress))
                    {
                        // Spaces become underscores only for names that are not all whitespace, so
                        // "my var" is stored as "MY_VAR".
                        _displayedAddress = _displayedAddress.ToUpperInvariant().Replace(' ', '_');
                    }

                    OnPropertyChanged("DisplayedAddress");
                    // The controller re-checks the names of all rows, so a duplicate error shown
                    // on a sibling row can appear or clear after this rename.
                    _userFunctionPouController.EvaluateObjectDisplayedAddresses();
                    // Function block controllers also re-check their input and output names,
                    // because the indexer compares against them.
                    var udfbController = _userFunctionPouController as UserFunctionBlockPouController;
                    if (udfbController != null)
                    {
                        udfbController.EvaluateIoNames();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the Comment value.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }
        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="UserFunctionObjectViewModel"/> class.
        /// </summary>
        /// <param name="userFunctionPouController">User function Pou controller</param>
        /// <param name="userFunctionObject">User function object</param>
        /// <param name="createClone"><see langword="true"/> if a clone(s) must be created ; otherwise, <see langword="false"/>.</param>
        public UserFunctionObjectViewModel(UserFunctionPouController userFunctionPouController, UserFunctionObject userFunctionObject, bool createClone)
        {
            // Fields are set directly rather than through the setters, so no notifications, model
            // rebuild or controller re-evaluation happen during construction.
            _userFunctionPouController = userFunctionPouController;
            _userFunctionPouController.PropertyChanged += OnUserFunctionPouControllerPropertyChanged;
            _compiledType = userFunctionObject.CompiledType;
            _type = userFunctionObject.Type;
            _index = userFunctionObject.Index;
            // Drops the first character of the model name, so "%COUNT" becomes "COUNT"; this
            // expects a name of at least one character.
            _displayedAddress = userFunctionObject.DisplayedAddress.Substring(1);
            _comment = userFunctionObject.Comment;
            // Assigning through the property attaches the name-change handler; the PropertyChanged
            // handler is added on the next line.
            UserFunctionObject = userFunctionObject;
            UserFunctionObject.PropertyChanged += OnUserFunctionObjectPropertyChanged;
        }

        #endregion Constructors

        #region IDirtyViewModel

        /// <summary>
        /// True if this view model is dirty
        /// </summary>
        public bool DeepDirty
        {
            // Returns the base Dirty flag as it stands.
            get { return Dirty; }
        }
        #endregion IDirtyViewModel

        #region IDataErrorInfo

        /// <summary>
        /// Returns true if this view model is valid
        /// </summary>
        public bool IsValid
        {
            // Error joins the messages for three columns, so this is true only when none of those
            // checks reports a problem.
            get { return string.IsNullOrEmpty(this.Error); }
        }
        #endregion

        /// <summary>
        /// Update the displayed address validation 
        /// </summary>
        public void EvaluateDisplayedAddress()
        {
            // Raises the notification again so bound views query the indexer once more; the
            // controller calls this when other names change.
            OnCleanPropertyChanged("DisplayedAddress");
        }

        /// <summary>
        /// Updates the model object associated with this view model
        /// </summary>
        private void UpdateModelObject()
        {
            // Detaching first keeps the replaced model's events away from this view model; the
            // handler is attached again below to whichever model is current, which stays the same
            // when CompiledType matches no case.
            UserFunctionObject.PropertyChanged -= OnUserFunctionObjectPropertyChanged;
            switch (CompiledType)
            {
                // Each case builds a model of the matching subclass that carries over only
                // DisplayedAddress and Comment; Index, Type and Address reach the new model when
                // SaveCurrentViewModel runs.
                case UserFunctionObjectCompiledType.Word:
                    // Assigning through the property moves the name-change subscription to the new
                    // model; the PropertyChanged handler is moved around the switch.
                    UserFunctionObject = new UserFunctionWordObject
                    {
                        DisplayedAddress = UserFunctionObject.DisplayedAddress,
                        Comment = UserFunctionObject.Comment
                    };
                    break;
                case UserFunctionObjectCompiledType.Double:
                    UserFunctionObject = new UserFunctionDoubleObject
                    {
                        DisplayedAddress = UserFunctionObject.DisplayedAddress,
                        Comment = UserFunctionObject.Comment
                    };
                    break;
                case UserFunctionObjectCompiledType.Float:
                    UserFunctionObject = new UserFunctionFloatObject
                    {
                        DisplayedAddress = UserFunctionObject.DisplayedAddress,
                        Comment = UserFunctionObject.Comment
                    };
                    break;
            }
            UserFunctionObject.PropertyChanged += OnUserFunctionObjectPropertyChanged;

            //The CompiledType validation rule needs to be updated when a new 
            //model is built
            _userFunctionPouController.ComputeUserFunctionViewModels(false);
        }

        /// <summary>
        /// Saves the current view model state to the corresponding object
        /// </summary>
        public void SaveCurrentViewModel()
        {
            // When validation fails the model is left unchanged and the view model stays dirty.
            if (IsValid)
            {
                UserFunctionObject.Index = this.Index;
                UserFunctionObject.Type = this.Type;
                UserFunctionObject.Address = this._address;
                // The "%" prefix is added back, so "COUNT" is written as "%COUNT".
                UserFunctionObject.DisplayedAddress = "%" + this._displayedAddress;
                UserFunctionObject.Comment = this._comment;
                // If the model raises PropertyChanged for these writes,
                // OnUserFunctionObjectPropertyChanged copies the same values back and also calls
                // SetClean.
                SetClean();
            }
        }

        /// <summary>
        /// Cleans all values of the current view model.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            // The values go through the setters, so bindings are notified and a name that differs
            // also triggers the controller's re-evaluation; SetClean then clears the dirty state
            // those notifications left.
            Index = UserFunctionObject.Index;
            Type = UserFunctionObject.Type;
            Address = UserFunctionObject.Address;
            DisplayedAddress = UserFunctionObject.DisplayedAddress.Substring(1);
            Comment = UserFunctionObject.Comment;
            SetClean();
        }

        /// <summary>
        /// Mirrors name and comment changes made directly on the model into this view model; any
        /// property change on the model, including ones not handled below, ends with SetClean.
        /// </summary>
        private void OnUserFunctionObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var changedPlcObject = sender as UserFunctionObject;
            if (changedPlcObject != null)
            {
                switch (e.PropertyName)
                {
                    // DisplayedAddress 
                    case "DisplayedAddress":
                        // Strips the "%" prefix in the same way as the constructor.
                        DisplayedAddress = changedPlcObject.DisplayedAddress.Substring(1);
                        break;
                    // Comment 
                    case "Comment":
                        Comment = changedPlcObject.Comment;
                        break;
                }
                SetClean();
            }
        }

        /// <summary>
        /// A change to the block's inputs or outputs can create or remove a name clash, so the name
        /// is re-checked; a change to the parameter or variable lists changes the counts behind the
        /// Type check.
        /// </summary>
        private void OnUserFunctionPouControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UserFunctionInputs" || e.PropertyName == "UserFunctionOutputs")
            {
                EvaluateDisplayedAddress();
            }
            else if (e.PropertyName == "Parameters" || e.PropertyName == "Variables")
            {
                OnCleanPropertyChanged("Type");
            }
        }

        /// <summary>
        /// After a rename the view model rebinds to the POU object that now carries the new name,
        /// found by adding "%" to the name in the event.
        /// </summary>
        private void OnUserFunctionObjectNameChanged(object sender, UserFunctionObjectNameEventArgs e)
        {
            var userObject = sender as UserFunctionObject;
            if (userObject != null)
            {
                // A temporary name that no object has leaves the model unchanged; the event's new
                // name is stored without the "%" prefix.
                var newModel = _userFunctionPouController.Pou.UserFunctionObjects.SingleOrDefault(udfObj => udfObj.DisplayedAddress == "%" + e.NewUdfObj);
                // SingleOrDefault throws InvalidOperationException if more than one object carries
                // that name.
                if (newModel != null)
                {
                    UserFunctionObject = newModel;
                }
            }
        }

        #region IReleaseEvent Members

        /// <summary>
        /// Releases the events binded with the object directly or indirectly referencing the current object is released.
        /// Call from overridden code of inheriting view model classes.
        /// </summary>
        public void UnsubscribeEvent()
        {
            // Removes the PropertyChanged handlers on the controller and on the current model.
            if (_userFunctionPouController != null)
            {
                _userFunctionPouController.PropertyChanged -= OnUserFunctionPouControllerPropertyChanged;
            }
            if (UserFunctionObject != null)
            {
                UserFunctionObject.PropertyChanged -= OnUserFunctionObjectPropertyChanged;
            }
        }

        #endregion IReleaseEvent Members

        #region IDataErrorInfo implementation

        /// <summary>
        /// Checks run in a fixed order and the first failing rule's message is returned; passing
        /// names and columns with no rules give an empty string.
        /// </summary>
        public virtual string this[string columnName]
        {
            get
            {
                if (columnName == "DisplayedAddress")
                {
                    if (string.IsNullOrEmpty(DisplayedAddress) || !SymbolValidationHelper.IsValidSyntaxForSymbol(DisplayedAddress))
                    {
                        return LocalizationResources.InvalidSyntaxError;
                    }
                    // Rejects control characters, space, any character at or above 0x7F and any
                    // punctuation except underscore, so "MY-VAR" fails on the hyphen.
                    if (DisplayedAddress.Any(c => c <= ' ' || c >= '\x7F' || !char.IsLetterOrDigit(c) && c != '_'))
                    {
                        return LocalizationResources.InvalidSyntaxError;
                    }
                    // A name made only of digits and underscores, such as "_12", fails here with
                    // its own message.
                    if (!DisplayedAddress.Any(c => char.IsLetter(c)))
                    {
                        return LocalizationResources.UdfbInputOrOutputNameSyntaxError;
                    }
                    // "ABCDEFGHIJKLM" has 13 characters and fails this check.
                    if (DisplayedAddress.Length > MaxLength)
                    {
                        return string.Format(LocalizationResources.UdfbInputOrOutputNameMaxLengthError, MaxLength);
                    }
                    // This row's own entry is skipped only when its Type is Parameter and the
                    // Index matches; for a row of another type every parameter is compared, and
                    // Contains compares case-sensitively.
                    var parametersDisplayedAddresses = _userFunctionPouController.Parameters.Where(p => Type != UserFunctionObjectType.Parameter || p.Index != Index).Select(p => p.DisplayedAddress);
                    if (parametersDisplayedAddresses.Contains(DisplayedAddress))
                    {
                        return string.Format(LocalizationResources.UdfObjectNameAlreadyUsed, string.Format("%{0}", DisplayedAddress));
                    }

                    var variablesDisplayedAddresses = _userFunctionPouController.Variables.Where(v => Type != UserFunctionObjectType.Variable || v.Index != Index).Select(v => v.DisplayedAddress);
                    if (variablesDisplayedAddresses.Contains(DisplayedAddress))
                    {
                        return string.Format(LocalizationResources.UdfObjectNameAlreadyUsed, string.Format("%{0}", DisplayedAddress));
                    }

                    var returnValuesDisplayedAddresses = _userFunctionPouController.ReturnValues.Where(r => Type != UserFunctionObjectType.ReturnValue || r.Index != Index).Select(r => r.DisplayedAddress);
                    if (returnValuesDisplayedAddresses.Contains(DisplayedAddress))
                    {
                        return string.Format(LocalizationResources.UdfObjectNameAlreadyUsed, string.Format("%{0}", DisplayedAddress));
                    }

                    // Block inputs and outputs are compared ignoring case, so "Start" clashes with
                    // "START".
                    var udfBlockController = _userFunctionPouController as UserFunctionBlockPouController;
                    if (udfBlockController != null)
                    {
                        var displayedAddressInputs = udfBlockController.UserFunctionInputs.Select(u => u.Name);
                        var displayedAddressOutputs = udfBlockController.UserFunctionOutputs.Select(u => u.Name);
                        var udfBlockNames = displayedAddressInputs.Concat(displayedAddressOutputs);
                        if (udfBlockNames.Any(n => n.Equals(DisplayedAddress, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            return string.Format(LocalizationResources.UdfObjectNameAlreadyUsed, string.Format("%{0}", DisplayedAddress));
                        }
                    }

                    var isAUsed = false;
                    // The name is checked with its "%" prefix against the project's PLC objects;
                    // the out value is not used.
                    if (ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.ContainsAddress(string.Format("%{0}", DisplayedAddress), out isAUsed))
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolKeyWordError, string.Format("%{0}", DisplayedAddress));
                    }

                    // Names already used by this POU's own parameters, variables and return value
                    // are removed from the keyword list, so if the keywords contain "X" and the
                    // POU has a parameter "%X", this check does not report "X".
                    IList<string> keywords = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().Keywords;
                    IEnumerable<string> parameters = _userFunctionPouController.Pou.Parameters.Select(o => o.DisplayedAddress.Substring(1));
                    IEnumerable<string> variables = _userFunctionPouController.Pou.Variables.Select(o => o.DisplayedAddress.Substring(1));
                    List<string> returnValue = _userFunctionPouController.Pou.ReturnValue != null ? new List<string> { _userFunctionPouController.Pou.ReturnValue.DisplayedAddress.Substring(1) } : new List<string>();

                    IEnumerable<string> allPous = keywords.Except(parameters).Except(variables).Except(returnValue);
                    if (allPous.Contains(DisplayedAddress))
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolKeyWordError, string.Format("%{0}", DisplayedAddress));
                    }

                    //Check UDFB + UDF with the same name (not supported in the runtime)
                    var userFunctionNames = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionPous.Select(userFunctionPou => userFunctionPou.Name.Substring(1));
                    var userFunctionBlockNames = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Select(userFunctionBlockPou => userFunctionBlockPou.Name.Substring(1));

                    // Each POU name loses its first character before a case-insensitive compare,
                    // so a POU named "%ADD" blocks the row name "add".
                    if (userFunctionNames.Any(udfName => string.Equals(udfName, DisplayedAddress, StringComparison.InvariantCultureIgnoreCase))
                        || userFunctionBlockNames.Any(udfbName => string.Equals(udfbName, DisplayedAddress, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolKeyWordError, string.Format("%{0}", DisplayedAddress));
                    }
                }
                // Only Parameter and Variable rows are checked; the error appears only when the
                // count is above the limit, so with a limit of 10 a count of 10 passes and 11
                // fails.
                if (columnName == "Type")
                {
                    var udfBlockController = _userFunctionPouController as UserFunctionBlockPouController;
                    if (Type == UserFunctionObjectType.Parameter)
                    {
                        int nbParameters = _userFunctionPouController.Parameters.Count();
                        if (nbParameters > _userFunctionPouController.MaxParameters)
                        {
                            // Function block controllers get a different message formatted with
                            // the fixed value 48 rather than the controller's limits.
                            return udfBlockController == null
                                       ? string.Format(LocalizationResources.TooManyUdfParamVar,
                                                      _userFunctionPouController.MaxParameters,
                                                      _userFunctionPouController.MaxVariables)
                                       : string.Format(LocalizationResources.TooManyUdfbParamVar, 48);
                        }
                    }
                    else if (Type == UserFunctionObjectType.Variable)
                    {
                        int nbvariables = _userFunctionPouController.Variables.Count();
                        if (nbvariables > _userFunctionPouController.MaxVariables)
                        {
                            return udfBlockController == null
                                       ? string.Format(LocalizationResources.TooManyUdfParamVar,
                                                      _userFunctionPouController.MaxParameters,
                                                      _userFunctionPouController.MaxVariables)
                                       : string.Format(LocalizationResources.TooManyUdfbParamVar, 48);
                        }
                    }
                }
                // Also reached when every name check passes.
                return string.Empty;
            }
        }

        /// <summary>
        /// Get the display error message
        /// </summary>
        public string Error
        {
            // The indexer has no rule for "Comment", so that part always adds an empty string.
            get { return this["DisplayedAddress"] + this["Comment"] + this["Type"]; }
        }

        #endregion IDataErrorInfo implementation
    }
}
