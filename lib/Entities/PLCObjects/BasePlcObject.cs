using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// Base of every addressable object of a controller (%M, %MW, %KW, %I, %Q, %TM, %C, function
    /// blocks …): address, index, symbol, comment and the list of places that use it.
    /// </summary>
    [Serializable]
    public abstract class BasePlcObject : BaseEntity, ICloneable, IDisposable
    {
        #region Fields

        private string _address;
        private int _index;
        private string _symbol = string.Empty;
        private string _comment = string.Empty;
        private ObservableCollection<string> _usages = new ObservableCollection<string>();
        private bool _eqUsed;
        private ForceIoEnum _force;
        [NonSerialized]
        private bool _settingValueRead;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the object is disposed (removed from the configuration).
        /// </summary>
        public event EventHandler Disposed;

        /// <summary>
        /// Raised when the PLC reports the monitored value of one of the object's expressions as
        /// valid or invalid.
        /// </summary>
        public event EventHandler<ValueStatusEventArgs> ValueStatusChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the address of the object (e.g. "%MW12").
        /// </summary>
        public virtual string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    RaisePropertyChanged("Address");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the object is used through one of its equivalents (objects overlapping it in
        /// memory); always false for objects that have none.
        /// </summary>
        [XmlIgnore]
        public bool EqUsed
        {
            get { return _eqUsed; }
            set
            {
                if (_eqUsed != value)
                {
                    _eqUsed = value;
                    RaisePropertyChanged("EqUsed", false, true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the object in its family.
        /// </summary>
        public virtual int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Gets or sets the symbol of the object.
        /// </summary>
        public virtual string Symbol
        {
            get { return _symbol; }
            set
            {
                value = value ?? string.Empty;
                if (_symbol != value)
                {
                    _symbol = value;
                    RaisePropertyChanged("Symbol");
                }
            }
        }

        /// <summary>
        /// Gets or sets the comment of the object.
        /// </summary>
        public virtual string Comment
        {
            get { return _comment; }
            set
            {
                value = value ?? string.Empty;
                if (_comment != value)
                {
                    _comment = value;
                    RaisePropertyChanged("Comment");
                }
            }
        }

        /// <summary>
        /// Gets the places (program, configuration …) that use the object.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<string> Usages
        {
            get { return _usages; }
        }

        /// <summary>
        /// Gets whether the object is used somewhere.
        /// </summary>
        [XmlIgnore]
        public bool Used
        {
            get { return _usages.Count > 0; }
        }

        /// <summary>
        /// Gets the symbol an untouched object carries.
        /// </summary>
        [XmlIgnore]
        public virtual string DefaultSymbol
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the comment an untouched object carries.
        /// </summary>
        [XmlIgnore]
        public virtual string DefaultComment
        {
            get { return string.Empty; }
        }

        #endregion

        #region Usages

        /// <summary>
        /// Records one more use of the object.
        /// </summary>
        public void AddUsage(string usage)
        {
            bool wasUsed = Used;
            _usages.Add(usage);
            if (!wasUsed)
            {
                RaisePropertyChanged("Used", false, true);
            }
        }

        /// <summary>
        /// Removes one use of the object.
        /// </summary>
        public void RemoveUsage(string usage)
        {
            if (_usages.Remove(usage) && !Used)
            {
                RaisePropertyChanged("Used", false, true);
            }
        }

        /// <summary>
        /// Removes every use of the object.
        /// </summary>
        public void ClearUsages()
        {
            if (_usages.Count > 0)
            {
                _usages.Clear();
                RaisePropertyChanged("Used", false, true);
            }
        }

        #endregion

        #region Monitoring

        /// <summary>
        /// Tells the subscribers that the PLC reports a valid value for the expression.
        /// </summary>
        public void NotifyValidValue(string value)
        {
            OnValueStatusChanged(value, true);
        }

        /// <summary>
        /// Tells the subscribers that the PLC reports an invalid value for the expression.
        /// </summary>
        public void NotifyInvalidValue(string value)
        {
            OnValueStatusChanged(value, false);
        }

        private void OnValueStatusChanged(string value, bool isValid)
        {
            EventHandler<ValueStatusEventArgs> handler = ValueStatusChanged;
            if (handler != null)
            {
                handler(this, new ValueStatusEventArgs(value, isValid));
            }
        }

        /// <summary>
        /// Gets the name of the property that holds the monitored value.
        /// </summary>
        public virtual string MonitorableObjectPropertyName
        {
            get { return "Value"; }
        }

        /// <summary>
        /// Gets the monitored value as the controller takes it (a bit as 0 or 1), empty when unknown.
        /// </summary>
        public virtual string GetRuntimeValue()
        {
            PropertyInfo property = GetType().GetProperty(MonitorableObjectPropertyName, BindingFlags.Public | BindingFlags.Instance);
            object value = property == null ? null : property.GetValue(this, null);
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Forgets the monitored value (the expression, a bit extraction or block parameter, is the
        /// whole value here) as a value read is set: the project isn't marked changed.
        /// </summary>
        public virtual void ResetRuntimeValues(string expression)
        {
            SetMonitorablePropertyValue(string.Empty);
        }

        /// <summary>
        /// Gets or sets the forcing state of an object that can be forced (the I/O that declare IForcableValue);
        /// the watch list sends a change to the controller.
        /// </summary>
        [XmlIgnore]
        public ForceIoEnum Force
        {
            get { return _force; }
            set
            {
                if (_force != value)
                {
                    _force = value;
                    RaisePropertyChanged("Force");
                }
            }
        }

        /// <summary>
        /// Gets whether the object may be forced: not while a block of the configuration (a counter, a pulse
        /// output …) uses it; the program's use doesn't stop it.
        /// </summary>
        public bool CanForce
        {
            get { return Usages.All(usage => usage == LocalizationResources.UserLogicUsage); }
        }

        /// <summary>
        /// Takes the forcing state the controller reports (nothing is sent back); returns whether it changed.
        /// </summary>
        public bool SetForce(ForceIoEnum force)
        {
            bool changed = _force != force;
            _force = force;
            return changed;
        }

        /// <summary>
        /// Sets the monitored value of the object (the property <see cref="MonitorableObjectPropertyName"/> names)
        /// from the text read from the controller, as <see cref="SetValueRead"/> does, then refreshes its display;
        /// returns whether the value changed.
        /// </summary>
        public virtual bool SetMonitorablePropertyValue(string value)
        {
            if (!SetValueRead(GetType().GetProperty(MonitorableObjectPropertyName, BindingFlags.Public | BindingFlags.Instance), value))
            {
                return false;
            }

            RaisePropertyChanged(string.Empty, false, true);
            return true;
        }

        /// <summary>
        /// Sets a property of the object to a value read from the controller, given as text (a bit as 0 or 1, empty
        /// text as null), without marking the project changed and without the property's own notification, so it
        /// isn't sent back as a write. A text the property's type can't hold leaves it as it is. Returns whether the
        /// value changed.
        /// </summary>
        public bool SetValueRead(PropertyInfo property, string value)
        {
            if (property == null || !property.CanWrite)
            {
                return false;
            }

            object newValue;
            try
            {
                if (property.PropertyType == typeof(string))
                {
                    newValue = value;
                }
                else if ((Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType) == typeof(bool) && (value == "0" || value == "1"))
                {
                    newValue = value == "1";
                }
                else
                {
                    newValue = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value);
                }
            }
            catch (Exception)
            {
                // A value the property's type can't hold (such as "invalid") leaves the property as it is.
                return false;
            }

            if (Equals(property.GetValue(this, null), newValue))
            {
                return false;
            }

            _settingValueRead = true;
            try
            {
                property.SetValue(this, newValue, null);
            }
            finally
            {
                _settingValueRead = false;
            }

            return true;
        }

        /// <summary>
        /// Marks the entity dirty and raises PropertyChanged as asked, except while a value read from the controller
        /// is set.
        /// </summary>
        public override void RaisePropertyChanged(string propertyName, bool setDirty, bool notify)
        {
            if (!_settingValueRead)
            {
                base.RaisePropertyChanged(propertyName, setDirty, notify);
            }
        }

        #endregion

        #region Default state and metadata

        /// <summary>
        /// Gets whether symbol and comment are those of an untouched object.
        /// </summary>
        public virtual bool AreSymbolAndCommentByDefault()
        {
            return string.Equals(Symbol ?? string.Empty, DefaultSymbol ?? string.Empty, StringComparison.Ordinal)
                   && string.Equals(Comment ?? string.Empty, DefaultComment ?? string.Empty, StringComparison.Ordinal);
        }

        /// <summary>
        /// Gets whether the configuration (everything but symbol and comment) is that of an
        /// untouched object.
        /// </summary>
        public virtual bool IsConfigurationByDefault()
        {
            return true;
        }

        /// <summary>
        /// Gets whether the whole object is that of an untouched object.
        /// </summary>
        public virtual bool IsObjectByDefault()
        {
            return AreSymbolAndCommentByDefault() && IsConfigurationByDefault();
        }

        /// <summary>
        /// Gets whether the object must be stored in the controller's metadata.
        /// </summary>
        public virtual bool SetObjectInMetadata()
        {
            return !IsObjectByDefault();
        }

        /// <summary>
        /// Gets whether the object must be stored in metadata of the first project level.
        /// </summary>
        public virtual bool SetObjectLevel1InMetadata()
        {
            return !IsObjectByDefault();
        }

        /// <summary>
        /// Gets whether symbol or comment of the object must be stored in metadata.
        /// </summary>
        public virtual bool SetSymbolAndCommentInMetadata()
        {
            return !AreSymbolAndCommentByDefault();
        }

        /// <summary>
        /// Brings the parts of the configuration that metadata do not carry back to their
        /// default. Objects whose whole configuration is stored keep it: nothing to do here.
        /// </summary>
        public virtual void SetDefaultConfiguration()
        {
            if (string.IsNullOrEmpty(Symbol) && !string.IsNullOrEmpty(DefaultSymbol))
            {
                Symbol = DefaultSymbol;
            }
        }

        /// <summary>
        /// Takes symbol and comment from a custom symbol.
        /// </summary>
        public void LoadSymbolAndComment(CustomSymbol customSymbol)
        {
            if (customSymbol == null)
            {
                return;
            }

            Symbol = customSymbol.Symbol;
            Comment = customSymbol.Comment;
        }

        /// <summary>
        /// Takes symbol and comment from another object.
        /// </summary>
        public void LoadSymbolAndComment(BasePlcObject source)
        {
            if (source == null)
            {
                return;
            }

            Symbol = source.Symbol;
            Comment = source.Comment;
        }

        /// <summary>
        /// Takes symbol, comment and configuration (every serialized, settable property but the address and the
        /// index) of another object of the same kind, as a paste does.
        /// </summary>
        public void Load(BasePlcObject source)
        {
            if (source == null)
            {
                return;
            }

            LoadSymbolAndComment(source);
            RestoreFromMetadatas(source);
        }

        /// <summary>
        /// Takes the stored configuration (every serialized, settable property of the same type
        /// but the address and the index) from an object read back from metadata.
        /// </summary>
        public virtual void RestoreFromMetadatas(BasePlcObject source)
        {
            if (source == null)
            {
                return;
            }

            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0
                    || property.Name == "Address" || property.Name == "Index"
                    || property.IsDefined(typeof(XmlIgnoreAttribute), true)
                    || !property.DeclaringType.IsInstanceOfType(source))
                {
                    continue;
                }

                property.SetValue(this, property.GetValue(source, null), null);
            }
        }

        #endregion

        #region Clone and dispose

        /// <summary>
        /// Copies the object with its usages, without its subscribers.
        /// </summary>
        public virtual object Clone()
        {
            var clone = (BasePlcObject)MemberwiseClone();
            clone.ClearPropertyChangedHandlers();
            clone.Disposed = null;
            clone.ValueStatusChanged = null;
            clone._usages = new ObservableCollection<string>(_usages);
            return clone;
        }

        /// <summary>
        /// Tells the subscribers that the object goes away.
        /// </summary>
        public virtual void Dispose()
        {
            EventHandler handler = Disposed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Returns the address of the object.
        /// </summary>
        public override string ToString()
        {
            return Address ?? base.ToString();
        }
    }
}
