/*
 * Keeps a selected content type and a matching data view model in step, so that choosing a content
 * kind in a combo box creates, swaps or disposes the view model that edits that kind of parameter.
 * Changing Value goes through OnPropertyChanged, whose switch builds a new view model when the
 * current one has the wrong runtime type and hands it to the DataObject setter. The setter unhooks
 * and disposes the old object, registers the new one as validator owner, listens to its text
 * changes and puts it in as the only sub property. SetDataObject, LoadFromModel and SaveToModel
 * move values in and out of the stored model, and the copy constructor deep-copies the view model
 * through GetCopy.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using ContentType = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.ContentType;
using DataObjectViewModel = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject.DisplayDataObjectViewModel;
using ActionBaseViewModel = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject.ActionBaseViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    /// <summary>
    /// Abstract base for selectors whose combo items map display names to ContentType values; the
    /// view model held in _dataObject is shown as the sole sub property.
    /// </summary>
    public abstract class ParameterSelectorProperty : ComboBoxProperty
    {
        /// <summary>
        /// Current editor for the selected content; null when the selection is Text or an unhandled
        /// type.
        /// </summary>
        private DataObjectViewModel _dataObject;
        /// <summary>
        /// Set only for the duration of the Value assignment in SetDataObject, so that
        /// OnPropertyChanged does not build a throwaway view model for a type whose object is
        /// supplied by the caller.
        /// </summary>
        private bool _ignorePropertyChange;
        
        /// <summary>
        /// Filters handed to memory and IO view models when they are created, and again on the
        /// current one when these lists are replaced; they can stay null until assigned.
        /// </summary>
        private List<MemoryType> _availableMemoryType;
        private List<IOType> _availableIOType;
        
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="name">name of the property</param>
        public ParameterSelectorProperty(string name) : base(name)
        {
        }

        /// <summary>
        /// Constructor with available parameter content
        /// The first element of the list becomes the selected value by default
        /// </summary>
        /// <param name="name">name of the property</param>
        /// <param name="contents">contents available</param>
        protected ParameterSelectorProperty(string name, List<ContentType> contents)
            : base(name)
        {
            // Each content is listed under its enum name; for example the list [MemoryVariable,
            // IOVariable] gives the items "MemoryVariable" and "IOVariable", and Value becomes
            // MemoryVariable.
            foreach (ContentType content in contents)
            {
                AddAvailableItem(content.ToString(), content);
            }
            // An empty list leaves Value unset, so Parameter reads as Text until something is
            // chosen.
            if (contents.Count > 0)
                Value = contents[0];
            // Error is added after the caller's contents, so it is always the last item and never
            // the default selection.
            AddAvailableItem("Error", ContentType.Error);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="parameterSelector"></param>
        public ParameterSelectorProperty(ParameterSelectorProperty parameterSelector)
            : base(parameterSelector)
        {
            // The view model is copied rather than shared, so that editing or disposing the copy
            // leaves the source selector's object untouched.
            _dataObject = null;
            if (parameterSelector._dataObject != null)
            {
                _dataObject = parameterSelector._dataObject.GetCopy();
                
            }
            if (_dataObject != null)
            {
                ClearSubProperties();
                // The text handler is wired here, and a copied function editor also gets its
                // ActionBaseChanged handler.
                _dataObject.DisplayedTextChanged += OnDisplayedTextChanged;
                // Only function editors raise ActionBaseChanged, which makes the sub property list
                // be rebuilt.
                var function = _dataObject as ActionBaseViewModel;
                if (function != null)
                {
                    function.ActionBaseChanged += FunctionChanged;
                }
                AddSubProperty(_dataObject);
            }
        }

        /// <summary>
        /// Parameter type
        /// </summary>
        public ContentType Parameter
        {
            get
            {
                // A null Value falls back to Text, the type that has no data object.
                if (Value != null)
                    return (ContentType)Value;
                return ContentType.Text;

            }
            set
            {
                // Property setter will call OnPropertyChanged which will create the appropriate dataobject
                Value = value;
            }
        }

        /// <summary>
        /// Data of the parameter
        /// </summary>
        public DataObjectViewModel DataObject
        {
            get
            {
                return _dataObject;
            }
            set
            {
                // The finally block also runs on the early return below, so IgnoreUpdateMessage is
                // false again on every way out of the setter.
                try
                {

                    // Assigning the same instance again would dispose the object that is still in
                    // use, so it is skipped.
                    if (_dataObject == value)
                    {
                        return;
                    }
                    // Validator update messages are muted while the old object is torn down and
                    // the new one is wired, so that no message is produced for a half-swapped
                    // state.
                    DisplayValidatorManager.Instance.IgnoreUpdateMessage = true;
                    // Both handlers are removed before Dispose, so the disposed object no longer
                    // drives this property's notifications or sub property rebuilds.
                    if (_dataObject != null)
                    {
                        _dataObject.DisplayedTextChanged -= OnDisplayedTextChanged;
                        var function = _dataObject as ActionBaseViewModel;
                        if (function != null)
                        {
                            function.ActionBaseChanged -= FunctionChanged;
                        }
                        _dataObject.Dispose();
                    }
                    ClearSubProperties();
                    _dataObject = value;
                    // The combo selection follows the object's own type. If this assignment
                    // re-enters OnPropertyChanged, the type checks there find _dataObject already
                    // set to value, so it is kept and not replaced.
                    if (value != null && Parameter != value.TypeContent)
                        Value = value.TypeContent;
                    if (_dataObject != null)
                    {
                        // The new object reports validation against this property, on the owning
                        // page and with its owner type.
                        _dataObject.SetValidatorOwner(Page, this, OwnerType);
                        _dataObject.DisplayedTextChanged += OnDisplayedTextChanged;
                        AddSubProperty(_dataObject);
                    }
                    // The base notification is raised directly, bypassing this class's override,
                    // so the content switch is not run again.
                    base.OnPropertyChanged();
                }
                finally
                {
                    DisplayValidatorManager.Instance.IgnoreUpdateMessage = false;
                }
            }
        }

        /// <summary>
        /// Set data object, without destroying and recreating the object if the type is the same
        /// </summary>
        /// <param name="value"></param>
        public void SetDataObject(DataObjectViewModel value)
        {
            // A null argument is turned into a Text selection; OnPropertyChanged then disposes and
            // clears the current object.
            if (value == null)
            {
                Parameter = ContentType.Text;
                return;
            }

            // An equal object means nothing needs updating.
            if (_dataObject != null && _dataObject.Equals(value))
            {
                return;
            }

            // Same content type: the values are copied into the existing instance, which keeps its
            // subscriptions, validator owner and sub property entry, and nothing is disposed.
            if (_dataObject != null && _dataObject.TypeContent == value.TypeContent)
            {
                _dataObject.CopyValue(value);
                return;
            }

            // The flag makes OnPropertyChanged return at once, so the selection moves to the new
            // type without a default view model being built and then thrown away.
            _ignorePropertyChange = true;
            Value = value.TypeContent;
            _ignorePropertyChange = false;
            // The old object is unhooked and disposed just as in the DataObject setter, but the
            // new object is not run through that setter.
            if (_dataObject != null)
            {
                _dataObject.DisplayedTextChanged -= OnDisplayedTextChanged;
                var function = _dataObject as ActionBaseViewModel;
                if (function != null)
                {
                    function.ActionBaseChanged -= FunctionChanged;
                }
                _dataObject.Dispose();
            }
            _dataObject = value;
            // Unlike the DataObject setter, validator messages are not muted here.
            if (_dataObject != null)
            {
                _dataObject.SetValidatorOwner(Page, this, OwnerType);
                _dataObject.DisplayedTextChanged += OnDisplayedTextChanged;
                // The caller's IgnorePropertyChanged setting is saved and put back afterwards, so
                // an outer suppression stays in place.
                var v = IgnorePropertyChanged;
                // The sub properties are replaced silently. The single notification comes from the
                // OnDisplayedTextChanged call that follows.
                IgnorePropertyChanged = true;
                ClearSubProperties();
                AddSubProperty(_dataObject);
                IgnorePropertyChanged = v;
                // Asking the new object to raise DisplayedTextChanged reaches
                // OnDisplayedTextChanged and sends one change notification for the whole swap.
                _dataObject.OnDisplayedTextChanged();
            }
        }

        /// <summary>
        /// List of memory types available
        /// </summary>
        public List<MemoryType> AvailableMemoryType
        {
            get
            {
                return _availableMemoryType;
            }
            set
            {
                _availableMemoryType = value;
                // Memory and memory-bit selections push the new list into the current view model
                // right away; for other selections it is used only the next time such a view model
                // is built.
                if (Parameter == ContentType.MemoryVariable || Parameter == ContentType.MemoryBitVariable)
                {
                    ((Business.Controllers.ModuleDisplayWorkspace.DataObject.MemoryVariableViewModel)this.DataObject).SetAvailableMemoryType(_availableMemoryType);
                }
            }
        }

        /// <summary>
        /// List of IO types available
        /// </summary>
        public List<IOType> AvailableIOType
        {
            get
            {
                return _availableIOType;
            }
            set
            {
                _availableIOType = value;
                // IO variables and IO bit variables live in different view model types, so each
                // needs its own cast before the new list is applied.
                if (Parameter == ContentType.IOVariable)
                {
                    ((Business.Controllers.ModuleDisplayWorkspace.DataObject.IOVariableViewModel)this.DataObject).SetAvailableIOType(_availableIOType);
                }
                else if (Parameter == ContentType.IOBitVariable)
                {
                    ((Business.Controllers.ModuleDisplayWorkspace.DataObject.IOBitVariableViewModel)this.DataObject).SetAvailableIOType(_availableIOType);
                }
            }
        }

        /// <summary>
        /// Called when a property has changed
        /// </summary>
        protected override void OnPropertyChanged()
        {
            // Set only inside SetDataObject, which supplies the object itself.
            if (_ignorePropertyChange)
                return;
            // For each type, an object of the expected runtime type is kept as it is, and anything
            // else is disposed and replaced by a new default view model. Reselecting the same type
            // therefore keeps what the user has entered.
            switch (Parameter)
            {
                // Text has no editor, so the current object is dropped and the sub properties are
                // cleared.
                case ContentType.Text:
                    if (DataObject != null)
                        DataObject.Dispose();
                    DataObject = null;
                    break;

                case ContentType.CustomString:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.CustomTextViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.CustomTextViewModel();
                    }
                    break;

                case ContentType.LabelText:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.LabelTextViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.LabelTextViewModel();
                    }
                    break;

                case ContentType.Image:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.ImageViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.ImageViewModel();
                    }
                    break;

                case ContentType.MemoryVariable:
                    // Memory and IO editors get their filter lists before being assigned, so the
                    // lists are already in place when the editor becomes a sub property.
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.MemoryVariableViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        var memory = new Business.Controllers.ModuleDisplayWorkspace.DataObject.MemoryVariableViewModel();
                        memory.SetAvailableMemoryType(_availableMemoryType);
                        DataObject = memory;
                    }
                    break;

                case ContentType.IOVariable:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.IOVariableViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        var io = new Business.Controllers.ModuleDisplayWorkspace.DataObject.IOVariableViewModel();
                        io.SetAvailableIOType(_availableIOType);
                        DataObject = io;
                    }
                    break;

                case ContentType.Symbol:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.SymbolViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.SymbolViewModel();
                    }
                    break;

                case ContentType.BitValue:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.BitValueViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.BitValueViewModel();
                    }
                    break;

                case ContentType.WordValue:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.WordValueViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.WordValueViewModel();
                    }
                    break;

                case ContentType.TemporaryVariable:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.TemporaryVariableViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.TemporaryVariableViewModel();
                    }
                    break;

                case ContentType.TemporaryString:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.TemporaryStrVariableViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.TemporaryStrVariableViewModel();
                    }
                    break;

                case ContentType.PageParameter:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.PageParameterViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.PageParameterViewModel();
                    }
                    break;

                case ContentType.DateSystem:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.DateSystemViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.DateSystemViewModel();
                    }
                    break;
                // Function editors are the only type created here that is also subscribed to
                // ActionBaseChanged, so a change of function rebuilds the sub properties.
                case ContentType.FunctionResult:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.FunctionViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.FunctionViewModel();
                        ((ActionBaseViewModel)_dataObject).ActionBaseChanged += FunctionChanged;
                    }
                    break;
                case ContentType.IOBitVariable:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.IOBitVariableViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        var ioBit = new Business.Controllers.ModuleDisplayWorkspace.DataObject.IOBitVariableViewModel();
                        ioBit.SetAvailableIOType(_availableIOType);
                        DataObject = ioBit;
                    }
                    break;
                case ContentType.MemoryBitVariable:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.MemoryBitVariableViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        var memoryBit = new Business.Controllers.ModuleDisplayWorkspace.DataObject.MemoryBitVariableViewModel();
                        memoryBit.SetAvailableMemoryType(_availableMemoryType);
                        DataObject = memoryBit;
                    }
                    break;
                case ContentType.ValueGraph:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.ValueGraphViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.ValueGraphViewModel();
                    }
                    break;
                case ContentType.NullValue:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.NullValueViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.NullValueViewModel();
                    }
                    break;
                case ContentType.Error:
                    if (!(DataObject is Business.Controllers.ModuleDisplayWorkspace.DataObject.ErrorParameterViewModel))
                    {
                        if (DataObject != null)
                            DataObject.Dispose();
                        DataObject = new Business.Controllers.ModuleDisplayWorkspace.DataObject.ErrorParameterViewModel();
                    }
                    break;
                // Any content type without a case, including ones added later to the enum, ends
                // with no data object.
                default:
                    if (DataObject != null)
                        DataObject.Dispose();
                    DataObject = null;
                    break;
            }
            // Raised after the switch, so listeners see the new data object together with the new
            // selection.
            base.OnPropertyChanged();
        }

        /// <summary>
        /// Called when the function changed
        /// </summary>
        protected void FunctionChanged(object sender, System.EventArgs e)
        {
            // Events from an object that has already been replaced are ignored; only the current
            // object triggers a rebuild.
            if (sender != null && sender == _dataObject)
            {
                ClearSubProperties();
                AddSubProperty(_dataObject);
            }
        }

        /// <summary>
        /// Called when the DataObject Text changed
        /// </summary>
        protected void OnDisplayedTextChanged(object sender, PropertyChangedEventArgs e)
        {
            // Text changes in the data object are passed on as changes of this property with the
            // same event arguments, so observers of the selector see edits made inside its sub
            // property.
            OnPropertyChanged(e);
        }

        /// <summary>
        /// Function used to save into the model
        /// </summary>
        /// <returns>IDataObject</returns>
        public IDataObject SaveToModel()
        {
            // With no data object, for example under Text, a NullValue is returned, so callers
            // always get an object to store.
            if (_dataObject != null)
            {
                return _dataObject.SaveToModel();
            }
            return new NullValue();
        }

        /// <summary>
        /// Function used to load from the model
        /// </summary>
        /// <param name="kpDataObject"></param>
        public void LoadFromModel(KP_DataObject kpDataObject)
        {
            // Setting Parameter runs OnPropertyChanged, which builds the matching view model; the
            // stored values are then loaded into it. The order matters, since loading needs that
            // object to exist.
            Parameter = GetContentTypeFromDataObjectType(kpDataObject.Type);
            _dataObject.LoadFromModel(kpDataObject);
        }
        /// <summary>
        /// Get the contentType associate to the data Object type
        /// </summary>
        /// <param name="type">data Object Type</param>
        /// <returns>content type</returns>
        protected ContentType GetContentTypeFromDataObjectType(DataObjectType type)
        {
            switch (type)
            {
                // A stored NullValue is reopened as a custom string editor, not as a null value
                // editor.
                case DataObjectType.NullValue:
                case DataObjectType.CustomText:
                    return ContentType.CustomString;

                case DataObjectType.LabelText:
                    return ContentType.LabelText;

                case DataObjectType.Image:
                    return ContentType.Image;

                case DataObjectType.MemoryVariable:
                    return ContentType.MemoryVariable;

                case DataObjectType.IOVariable:
                    return ContentType.IOVariable;

                case DataObjectType.BitValue:
                    return ContentType.BitValue;

                case DataObjectType.WordValue:
                    return ContentType.WordValue;

                case DataObjectType.TemporaryVariable:
                    return ContentType.TemporaryVariable;

                case DataObjectType.PageParameter:
                    return ContentType.PageParameter;

                case DataObjectType.Function:
                    return ContentType.FunctionResult;

                case DataObjectType.DateSystem:
                    return ContentType.DateSystem;

                // A stored FunctionResult maps to TemporaryString, while the stored Function type
                // maps to ContentType.FunctionResult.
                case DataObjectType.FunctionResult:
                    return ContentType.TemporaryString;

                case DataObjectType.NullObject:
                    return ContentType.NullValue;

                case DataObjectType.ErrorParameter:
                    return ContentType.Error;

                // Unmapped stored types fall back to Text, which leaves no data object.
                default:
                    return ContentType.Text;
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            // The text handler is removed before the object is disposed, so it cannot send a
            // notification to this property while it is being torn down.
            if (_dataObject != null)
            {
                _dataObject.DisplayedTextChanged -= OnDisplayedTextChanged;
                _dataObject.Dispose();
            }
            base.Dispose();
        }


    }
}
