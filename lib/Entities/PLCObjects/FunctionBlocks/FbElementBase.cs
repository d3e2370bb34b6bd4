using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Common part of the elements (pins and parameters) of a function block: names, kind and the
    /// value monitored online.
    /// </summary>
    [Serializable]
    public abstract class FbElementBase : IFunctionBlockElement, INotifyPropertyChanged
    {
        #region Fields

        private object _runtimeValue;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an element without names (for serialization).
        /// </summary>
        protected FbElementBase()
        {
        }

        /// <summary>
        /// Creates an element held by the block property <paramref name="id"/>.
        /// </summary>
        protected FbElementBase(string id, string visibleName, KindOfFunctionBlockElement kindOf)
        {
            Id = id;
            VisibleName = visibleName;
            KindOf = kindOf;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a property of the element changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the block property holding the element.
        /// </summary>
        [XmlIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the element in programs.
        /// </summary>
        [XmlIgnore]
        public string VisibleName { get; set; }

        /// <summary>
        /// Gets or sets the kind of element.
        /// </summary>
        [XmlIgnore]
        public KindOfFunctionBlockElement KindOf { get; set; }

        /// <summary>
        /// Gets the value the controller reports while monitoring.
        /// </summary>
        [XmlIgnore]
        public object RuntimeValue
        {
            get { return _runtimeValue; }
        }

        /// <summary>
        /// Gets the property path that binds to the monitored value.
        /// </summary>
        [XmlIgnore]
        public string RuntimeValuePropertyName
        {
            get { return Id + ".RuntimeValue"; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the monitored value; returns whether it changed.
        /// </summary>
        public bool SetRuntimeValue(object value)
        {
            if (Equals(_runtimeValue, value))
            {
                return false;
            }

            _runtimeValue = value;
            RaisePropertyChanged("RuntimeValue");
            return true;
        }

        /// <summary>
        /// Copies the element without its subscribers and without its monitored value.
        /// </summary>
        public virtual FbElementBase Clone()
        {
            var clone = (FbElementBase)MemberwiseClone();
            clone.PropertyChanged = null;
            clone._runtimeValue = null;
            return clone;
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/>.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
