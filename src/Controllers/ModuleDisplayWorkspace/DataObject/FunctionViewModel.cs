/*
 * Models a function action on a display: a combo box chooses the function type, and a list of
 * parameter selectors holds that function's arguments. Whenever the function property changes,
 * ViewModelChanged throws away the old selectors and builds new ones from
 * FunctionParameterSelectorPropertyFactory. It hooks each new selector so that its change events
 * flow back through ViewModelChanged. Constructors, LoadFromModel and SetParameter fill the
 * selectors by position. SaveActionModel writes a KP_Function with the id and one saved model for
 * each selector, in order. Dispose unhooks the selectors and removes their validators.
 */
using System.Collections.ObjectModel;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;



namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    public class FunctionViewModel : ActionBaseViewModel
    {
        public const string FunctionPropertyName = "Function";
        private ComboBoxProperty _function;


        /// <summary>
        /// Rebuilt by ViewModelChanged on every function change. Positions match the factory's
        /// parameter order for the current Id, and every index-based access relies on that order.
        /// </summary>
        private ObservableCollection<FunctionParameterSelectorProperty> _parameters;

        #region Ctor

        public FunctionViewModel()
            : base()
        {
            // Offers five function types, and WriteValue is selected by default.
            _function = new ComboBoxProperty(FunctionPropertyName);
            _function.AddAvailableItem(LocalizationResources.FunctionWriteValue, FunctionType.WriteValue);
            _function.AddAvailableItem(LocalizationResources.FunctionForce, FunctionType.ForceObject);
            _function.AddAvailableItem(LocalizationResources.FunctionUnForce, FunctionType.UnforceObject);
            _function.AddAvailableItem(LocalizationResources.FunctionIncrement, FunctionType.IncreaseValue);
            _function.AddAvailableItem(LocalizationResources.FunctionToggle, FunctionType.Toggle);
            _function.Value = FunctionType.WriteValue;
            AddAbstractProperty(_function);

            // The collection has to exist before the manual ViewModelChanged call.
            // ViewModelChanged adds new selectors to the list only when _parameters is not null,
            // so without it the selectors would be registered but not tracked.
            _parameters = new ObservableCollection<FunctionParameterSelectorProperty>();

            // Raises the function change by hand so that selectors for the default WriteValue
            // function exist as soon as construction ends.
            ViewModelChanged(this, new PropertyChangedEventArgs(FunctionPropertyName));
        }

        public FunctionViewModel(FunctionType functionId, params DisplayDataObjectViewModel[] parameters)
            : this()
        {
            this.Id = functionId;

            // Parameters are matched to selectors by position. Extra arguments, and null ones, are
            // dropped silently because SetParameter returns false for them.
            if (parameters != null)
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    this.SetParameter(i, parameters[i]);
                }
            }
        }

        /// <summary>
        /// Does not chain to the default constructor. It builds the combo copy and an empty list,
        /// then forces a rebuild for the copied function type. Each source parameter is then
        /// deep-copied through its own GetCopy.
        /// </summary>
        public FunctionViewModel(FunctionViewModel obj)
        {
            _function = new ComboBoxProperty(obj._function);

            _parameters = new ObservableCollection<FunctionParameterSelectorProperty>();

            ViewModelChanged(this, new PropertyChangedEventArgs(FunctionPropertyName));
            AddAbstractProperty(_function);

            int i = 0;
            foreach (var functionParameter in obj._parameters)
            {
                // A source slot with no data object passes null, which SetParameter rejects, so
                // that slot stays empty in the copy.
                this.SetParameter(i++, functionParameter.DataObject != null ? functionParameter.DataObject.GetCopy() : null);
            }
        }

        public FunctionViewModel(KP_Function kpFunction)
            : this()
        {
            LoadFromModel(kpFunction);
        }

        #endregion Ctor

        #region Function and Parameters Access

        public FunctionType Id
        {
            get
            {
                // NullFunction stands for "no function chosen" whenever the combo box or its value
                // is missing. ViewModelChanged then builds no selectors.
                if (_function == null || _function.Value == null)
                {
                    return FunctionType.NullFunction;
                }
                return (FunctionType)_function.Value;
            }
            set
            {
                // Assigning the current value does nothing, so the existing parameters survive.
                // Otherwise the current selectors are disposed before the new function type is
                // stored.
                if ((FunctionType)_function.Value == value)
                {
                    return;
                }
                foreach (var param in _parameters)
                {
                    param.Dispose();
                }
                _function.Value = value;
            }
        }

        public FunctionParameterSelectorProperty this[int index]
        {
            get
            {
                // Returns null instead of throwing for negative or out-of-range indexes.
                if (_parameters == null || index < 0 || _parameters.Count <= index)
                {
                    return null;
                }
                return _parameters[index];
            }
        }
        #endregion Function and Parameters Access

        public override ContentType TypeContent
        {
            get { return ContentType.Function; }
        }

        public int ParameterCount
        {
            get
            {
                if (_parameters == null)
                {
                    return 0;
                }

                return _parameters.Count;
            }
        }

        public override ActionType TypeAction
        {
            get
            {
                return ActionType.UpdateVariable;
            }
        }

        #region Common

        protected override void ViewModelChanged(Object sender, PropertyChangedEventArgs e)
        {
            // Only a change named "Function" rebuilds the parameters. Every event still reaches
            // the base handler at the end, including events forwarded from parameter selectors.
            if (FunctionPropertyName == e.PropertyName)
            {
                if (_parameters != null)
                {
                    // Unsubscribes each old selector before removing it, so a discarded selector
                    // can no longer call back into this view model.
                    foreach (var param in _parameters)
                    {
                        param.PropertyChanged -= FunctionPropertyChanged;
                        this.RemoveItem(param);
                    }
                    _parameters.Clear();
                }

                if (this.Id != FunctionType.NullFunction)
                {
                    // The factory decides how many selectors the chosen function gets and in what
                    // order.
                    var list = FunctionParameterSelectorPropertyFactory.CreateSelector(this.Id);

                    foreach (var param in list)
                    {
                        param.PropertyChanged += FunctionPropertyChanged;
                        AddAbstractProperty(param);
                        if (_parameters != null)
                        {
                            _parameters.Add(param);
                        }
                        // Each new selector validates against the current page, with this function
                        // as its parent.
                        param.SetValidatorOwner(this.Page, this);
                    }
                }

                OnActionBaseChanged();
            }
            base.ViewModelChanged(sender, e);
        }

        public override void SetValidatorOwner(DisplayPage page, IDisplayValidator parent)
        {

        }

        /// <summary>
        /// Returns false when the index has no matching selector or the parameter is null. In both
        /// cases the selector keeps its current data object.
        /// </summary>
        public bool SetParameter(int index, DisplayDataObjectViewModel parameter)
        {
            if (_parameters.Count <= index)
            {
                return false;
            }

            if (parameter == null)
            {
                return false;
            }

            _parameters[index].SetDataObject(parameter);
            return true;
        }


        private void FunctionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Display-text changes from a parameter are passed on as a display-text change of the
            // whole function, because the function's own text is built from its parameters.
            if (DisplayDataObjectViewModel.DisplayedTextPropertyName == e.PropertyName)
            {
                OnDisplayedTextChanged();
            }
            ViewModelChanged(sender, e);
        }

        private string ParametersText
        {
            get
            {
                var text = string.Empty;
                foreach (var parameter in _parameters)
                {
                    // Joins the parameter texts with ", " and uses a single space for an empty
                    // slot. For example, parameters "A" and empty give "A,  ". A separator is
                    // added only after a non-empty text, so an empty first text followed by "B"
                    // gives just "B".
                    text += (string.IsNullOrEmpty(text) ? "" : ", ") + (parameter.DataObject != null ? parameter.DataObject.DisplayedText : " ");
                }
                return text;
            }
        }

        public override string DisplayedText
        {
            get
            {
                // Increment produces no visible text.
                if (Id == FunctionType.Increment)
                {
                    return string.Empty;
                }
                if (Id != FunctionType.Unforce)
                {
                    // Other functions show their enum name followed by the parameters in
                    // parentheses. For example, WriteValue with parameters A and 5 gives
                    // "WriteValue(A, 5)".
                    return Id + "(" + ParametersText + ")";
                }

                // The Unforce branch reads the first selector, so it needs at least one parameter.
                // It shows nothing when that parameter is empty or its text contains "ALARM";
                // otherwise it shows only the parameter list.
                if (_parameters[0].DataObject == null)
                {
                    return string.Empty;
                }
                if (_parameters[0].DataObject.DisplayedText.Contains("ALARM"))
                {
                    return string.Empty;
                }
                return ParametersText;
            }
        }

        #endregion Common

        #region Model Manipulation

        public override IAction SaveActionModel()
        {
            KP_Function kpFunction = new KP_Function
             {
                 FunctionId = this.Id
             };

            foreach (var functionParameter in _parameters)
            {
                // Each selector saves its own model, so the saved order matches the selector
                // order.
                kpFunction.Parameters.Add(functionParameter.SaveToModel());
            }

            return kpFunction;
        }


        public override IDataObject SaveToModel()
        {
            return SaveActionModel();
        }

        public override void LoadFromModel(KP_DataObject kpDataObject)
        {
            KP_Function kpFunction = kpDataObject as KP_Function;
            if (kpFunction == null)
                return;

            // Sets the combo value directly instead of going through the Id setter, so the current
            // selectors are not disposed here.
            _function.Value = kpFunction.FunctionId;

            // Loads only as many parameters as both lists share. For example, three saved
            // parameters and two selectors load the first two, and the third is dropped.
            for (int i = 0; i < Math.Min(kpFunction.Parameters.Count, _parameters.Count); ++i)
            {
                _parameters[i].LoadFromModel((KP_DataObject)kpFunction.Parameters[i]);
            }
        }

        public override DisplayDataObjectViewModel GetCopy()
        {
            return new FunctionViewModel(this);
        }
        #endregion Model Manipulation

        #region Validation

        public override void Valid()
        {
            // Positions in the error message start at 1. An empty third selector reports 3
            // together with the function id.
            int i = 1;
            foreach (var functionParameter in _parameters)
            {
                if (functionParameter.DataObject == null)
                {
                    this.AddError(string.Format(LocalizationResources.FunctionParameterIsNull, i, Id));
                }
                ++i;
            }

            base.Valid();
        }

        #endregion

        #region IDisposable

        public override void Dispose()
        {
            if (_parameters != null)
            {
                foreach (var param in _parameters)
                {
                    param.PropertyChanged -= FunctionPropertyChanged;
                    this.RemoveItem(param);
                    // Also unregisters each parameter's data object from the shared validator
                    // manager, so disposed parameters stop taking part in validation.
                    DisplayValidatorManager.Instance.RemoveValidator(param.DataObject);
                }
                _parameters.Clear();
            }

            base.Dispose();
        }

        #endregion IDisposable
    }

}
