using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Configurable parameter of a function block, whatever the type of its value.
    /// </summary>
    [Serializable]
    public abstract class FbParameterElementBase : FbElementBase, IFunctionBlockParameterElement
    {
        #region Constructors

        /// <summary>
        /// Creates an unnamed parameter (for serialization).
        /// </summary>
        protected FbParameterElementBase()
        {
            KindOf = KindOfFunctionBlockElement.Variable;
            OfflineAccessRight = AccessRight.ReadWrite;
        }

        /// <summary>
        /// Creates the parameter <paramref name="visibleName"/> held by the block property <paramref name="id"/>.
        /// </summary>
        protected FbParameterElementBase(string id, string visibleName, TypeClass compiledType, AccessRight offlineAccessRight)
            : base(id, visibleName, compiledType == TypeClass.Bool ? KindOfFunctionBlockElement.Bool : KindOfFunctionBlockElement.Variable)
        {
            CompiledType = compiledType;
            OfflineAccessRight = offlineAccessRight;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type the parameter is compiled as.
        /// </summary>
        [XmlIgnore]
        public TypeClass CompiledType { get; set; }

        /// <summary>
        /// Gets whether the value must lie between <see cref="MinValue"/> and <see cref="MaxValue"/>.
        /// </summary>
        [XmlIgnore]
        public bool IsRange
        {
            get { return MinValue != null && MaxValue != null; }
        }

        /// <summary>
        /// Gets or sets the lowest value allowed (null: the bounds of the type).
        /// </summary>
        [XmlIgnore]
        public object MinValue { get; set; }

        /// <summary>
        /// Gets or sets the highest value allowed (null: the bounds of the type).
        /// </summary>
        [XmlIgnore]
        public object MaxValue { get; set; }

        /// <summary>
        /// Gets whether the value is a member of an enumeration.
        /// </summary>
        [XmlIgnore]
        public bool IsEnumeration
        {
            get { return ValueType.IsEnum; }
        }

        /// <summary>
        /// Gets or sets the access a program has to the parameter offline.
        /// </summary>
        [XmlIgnore]
        public AccessRight OfflineAccessRight { get; set; }

        /// <summary>
        /// Gets the name raised when the value changes: the name of the block property.
        /// </summary>
        [XmlIgnore]
        public string ValuePropertyName
        {
            get { return Id; }
        }

        /// <summary>
        /// Gets or sets the value, untyped.
        /// </summary>
        [XmlIgnore]
        object IFunctionBlockParameterElement.Value
        {
            get { return GetValue(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Gets the type of the value.
        /// </summary>
        protected abstract Type ValueType { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the value, untyped.
        /// </summary>
        protected abstract object GetValue();

        /// <summary>
        /// Sets the value from an untyped value of the parameter's type or convertible to it.
        /// </summary>
        protected abstract void SetValue(object value);

        /// <summary>
        /// Checks a value for the parameter: a member of the enumeration, or a number within the
        /// range when one is set. The errors name the parameter and the expected values.
        /// </summary>
        public virtual bool IsValueValid(IFunctionBlock functionBlock, object value, out List<string> errors, bool isFromProgram)
        {
            errors = new List<string>();
            if (value == null)
            {
                errors.Add(VisibleName);
                return false;
            }

            if (IsEnumeration)
            {
                object member;
                try
                {
                    member = value.GetType() == ValueType ? value : Enum.ToObject(ValueType, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                catch (Exception exception)
                {
                    if (exception is FormatException || exception is InvalidCastException || exception is OverflowException || exception is ArgumentException)
                    {
                        errors.Add(VisibleName);
                        return false;
                    }

                    throw;
                }

                if (!Enum.IsDefined(ValueType, member))
                {
                    errors.Add(VisibleName);
                    errors.Add(string.Join(", ", Enum.GetNames(ValueType)));
                    return false;
                }

                return true;
            }

            if (IsRange && value is IConvertible && !(value is string) && !(value is bool))
            {
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (number < Convert.ToDouble(MinValue, CultureInfo.InvariantCulture) || number > Convert.ToDouble(MaxValue, CultureInfo.InvariantCulture))
                {
                    errors.Add(VisibleName);
                    errors.Add(Convert.ToString(MinValue, CultureInfo.InvariantCulture));
                    errors.Add(Convert.ToString(MaxValue, CultureInfo.InvariantCulture));
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
