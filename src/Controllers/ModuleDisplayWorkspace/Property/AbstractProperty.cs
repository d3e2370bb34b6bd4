using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Validator;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Property
{
    /// <summary>
    /// A property shown in the property editor of the display designer: a name, a value, whether it
    /// is shown, the properties nested below it, and its validation messages.
    /// </summary>
    public abstract class AbstractProperty : INotifyPropertyChanged, IDisplayValidator, IDisposable
    {
        #region Fields

        /// <summary>
        /// Name of the property raised when the value changes.
        /// </summary>
        public const string ValuePropertyName = "Value";

        private readonly string _name;
        private object _value;
        private bool _isVisible = true;
        private readonly ObservableCollection<object> _subProperties = new ObservableCollection<object>();
        private readonly List<DisplayMessage> _messages = new List<DisplayMessage>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a visible property without value.
        /// </summary>
        protected AbstractProperty(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Creates a copy: same name, value, visibility and flags; no listener and no sub property.
        /// </summary>
        protected AbstractProperty(AbstractProperty property)
        {
            _name = property._name;
            _value = property._value;
            _isVisible = property._isVisible;
            IgnorePropertyChanged = property.IgnorePropertyChanged;
            OwnerType = property.OwnerType;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the value changes: once with the property's name, once with "Value".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the property is shown or hidden.
        /// </summary>
        public event EventHandler VisibilityChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets or sets the value; a new value is announced through OnPropertyChanged.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set
            {
                if (Equals(_value, value))
                {
                    return;
                }
                _value = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the property is shown in the editor.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value)
                {
                    return;
                }
                _isVisible = value;
                EventHandler handler = VisibilityChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the property joins its owner, or gets a sub property, without
        /// announcing a change.
        /// </summary>
        public bool IgnorePropertyChanged { get; set; }

        /// <summary>
        /// Gets the properties (or data objects) shown below this one.
        /// </summary>
        public ObservableCollection<object> SubProperties
        {
            get { return _subProperties; }
        }

        /// <summary>
        /// Gets whether there is a sub property.
        /// </summary>
        public bool HasSubProperties
        {
            get { return _subProperties.Count > 0; }
        }

        /// <summary>
        /// Gets the page the property belongs to.
        /// </summary>
        public DisplayPage Page { get; set; }

        /// <summary>
        /// Gets the validator that holds this property.
        /// </summary>
        public IDisplayValidator Parent { get; protected set; }

        /// <summary>
        /// Gets or sets the part of the application the messages are shown under.
        /// </summary>
        public Enum.ApplicationOwnerType OwnerType { get; set; }

        /// <summary>
        /// Gets the validation messages.
        /// </summary>
        public List<DisplayMessage> Messages
        {
            get { return _messages; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a copy of the property, of the same type.
        /// </summary>
        public abstract AbstractProperty GetCopy();

        /// <summary>
        /// Validates the value; overridden by each property to add its messages.
        /// </summary>
        public virtual void Valid()
        {
        }

        /// <summary>
        /// Ties the property to its page and parent, then validates it.
        /// </summary>
        public virtual void SetValidatorOwner(DisplayPage page, IDisplayValidator parent)
        {
            Page = page;
            Parent = parent;
            Check();
        }

        /// <summary>
        /// Clears the messages, validates again and tells the manager when the messages changed.
        /// </summary>
        public void Check()
        {
            var messagesBefore = new List<DisplayMessage>(_messages);
            _messages.Clear();
            Valid();
            if (!DisplayValidatorManager.AreEquals(_messages, messagesBefore))
            {
                DisplayValidatorManager.Instance.UpdateValidator(this, true);
            }
        }

        /// <summary>
        /// Adds an information message.
        /// </summary>
        public void AddInformation(string message)
        {
            AddMessage(Page, message, DeviceMessageLevel.Information);
        }

        /// <summary>
        /// Adds a warning message; with <paramref name="usePage"/> false the message is tied to no page.
        /// </summary>
        public void AddWarning(string message, bool usePage = true)
        {
            AddMessage(usePage ? Page : null, message, DeviceMessageLevel.Warning);
        }

        /// <summary>
        /// Adds an error message.
        /// </summary>
        public void AddError(string message)
        {
            AddMessage(Page, message, DeviceMessageLevel.Error);
        }

        /// <summary>
        /// Adds a sub property; announced unless IgnorePropertyChanged is set.
        /// </summary>
        public void AddSubProperty(object property)
        {
            _subProperties.Add(property);
            if (!IgnorePropertyChanged)
            {
                OnPropertyChanged(new PropertyChangedEventArgs("SubProperties"));
            }
        }

        /// <summary>
        /// Removes a sub property.
        /// </summary>
        public void RemoveSubProperty(object property)
        {
            if (_subProperties.Remove(property) && !IgnorePropertyChanged)
            {
                OnPropertyChanged(new PropertyChangedEventArgs("SubProperties"));
            }
        }

        /// <summary>
        /// Removes every sub property.
        /// </summary>
        public void ClearSubProperties()
        {
            _subProperties.Clear();
        }

        /// <summary>
        /// True when someone listens to PropertyChanged.
        /// </summary>
        public bool HasPropertyChanged()
        {
            return PropertyChanged != null;
        }

        /// <summary>
        /// True when someone listens to VisibilityChanged.
        /// </summary>
        public bool HasVisibilityChanged()
        {
            return VisibilityChanged != null;
        }

        /// <summary>
        /// Drops the messages and the sub properties.
        /// </summary>
        public virtual void Dispose()
        {
            if (_messages.Count > 0)
            {
                _messages.Clear();
                DisplayValidatorManager.Instance.RemoveValidator(this);
            }
            _subProperties.Clear();
        }

        /// <summary>
        /// Announces a new value: validates it, then raises PropertyChanged with the property's
        /// name and with "Value".
        /// </summary>
        protected virtual void OnPropertyChanged()
        {
            Check();
            OnPropertyChanged(new PropertyChangedEventArgs(_name));
            if (_name != ValuePropertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(ValuePropertyName));
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given arguments.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void AddMessage(DisplayPage page, string message, DeviceMessageLevel level)
        {
            _messages.Add(new DisplayMessage(page, this, message, level) { OwnerType = OwnerType });
        }

        #endregion
    }
}
