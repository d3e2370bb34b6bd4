using System;
using System.Collections.Generic;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Configurable parameter of a function block with a value of type <typeparamref name="T"/>.
    /// </summary>
    [Serializable]
    public class FbParameterElementBase<T> : FbParameterElementBase
    {
        #region Fields

        private T _value;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an unnamed parameter (for serialization).
        /// </summary>
        public FbParameterElementBase()
        {
        }

        /// <summary>
        /// Creates the parameter <paramref name="visibleName"/> held by the block property
        /// <paramref name="id"/>, with its default value.
        /// </summary>
        public FbParameterElementBase(string id, string visibleName, TypeClass compiledType, AccessRight offlineAccessRight, T defaultValue)
            : base(id, visibleName, compiledType, offlineAccessRight)
        {
            _value = defaultValue;
        }

        /// <summary>
        /// Creates the parameter with a range of allowed values.
        /// </summary>
        public FbParameterElementBase(string id, string visibleName, TypeClass compiledType, AccessRight offlineAccessRight, T defaultValue, T minValue, T maxValue)
            : this(id, visibleName, compiledType, offlineAccessRight, defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public T Value
        {
            get { return _value; }
            set
            {
                if (!EqualityComparer<T>.Default.Equals(_value, value))
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        protected override Type ValueType
        {
            get { return typeof(T); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the value, untyped.
        /// </summary>
        protected override object GetValue()
        {
            return _value;
        }

        /// <summary>
        /// Sets the value from an untyped value of type <typeparamref name="T"/> or convertible to it.
        /// </summary>
        protected override void SetValue(object value)
        {
            if (value is T)
            {
                Value = (T)value;
            }
            else if (typeof(T).IsEnum)
            {
                Value = (T)Enum.ToObject(typeof(T), Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else
            {
                Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Returns the value as text.
        /// </summary>
        public override string ToString()
        {
            return Convert.ToString(_value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
