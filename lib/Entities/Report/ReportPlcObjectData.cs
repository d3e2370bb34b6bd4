using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Report
{
    /// <summary>
    /// A table row showing one PLC object: the table's columns are bound by name to the object's own
    /// properties (Used, Address, Symbol, Comment, and the properties of its kind), which the row exposes
    /// as its properties, together with IsUsed, EquUsed and those given by <see cref="ReportPlcObjectData.AddValue"/>.
    /// </summary>
    public class ReportPlcObjectData : TableListData, ICustomTypeDescriptor
    {
        #region Fields

        private readonly object _plcObject;

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        #endregion

        /// <summary>
        /// Creates the row of <paramref name="plcObject"/>.
        /// </summary>
        /// <param name="plcObject">The PLC object shown.</param>
        public ReportPlcObjectData(object plcObject)
        {
            _plcObject = plcObject;
            // The usage columns of the tables: "X" under IsUsed when the program uses the object, and
            // EquUsed, the object's EqUsed.
            AddValue("IsUsed", true.Equals(GetValue("Used")) ? "X" : string.Empty);
            AddValue("EquUsed", GetValue("EqUsed"));
        }

        /// <summary>
        /// Gets the PLC object shown.
        /// </summary>
        public object PlcObject
        {
            get { return _plcObject; }
        }

        /// <summary>
        /// Gives the row a value under <paramref name="name"/>, hiding the object's property of that name.
        /// </summary>
        public void AddValue(string name, object value)
        {
            _values[name] = value;
        }

        /// <summary>
        /// Reads the value of the row's property <paramref name="name"/> (null when it has none).
        /// </summary>
        public object GetValue(string name)
        {
            object value;
            if (_values.TryGetValue(name, out value))
            {
                return value;
            }
            PropertyDescriptor property = TypeDescriptor.GetProperties(_plcObject).Find(name, false);
            return property == null ? null : property.GetValue(_plcObject);
        }

        #region ICustomTypeDescriptor

        /// <summary>
        /// The row's properties: the values given, then the row's own properties, then the PLC object's properties.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            List<PropertyDescriptor> properties = _values.Keys.Select(k => (PropertyDescriptor)new ValueDescriptor(k)).ToList();
            properties.AddRange(TypeDescriptor.GetProperties(this, true).Cast<PropertyDescriptor>()
                .Where(p => !_values.ContainsKey(p.Name)));
            if (_plcObject != null)
            {
                properties.AddRange(TypeDescriptor.GetProperties(_plcObject).Cast<PropertyDescriptor>()
                    .Where(p => properties.All(q => q.Name != p.Name))
                    .Select(p => (PropertyDescriptor)new ValueDescriptor(p.Name)));
            }
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        /// <summary>See <see cref="GetProperties()"/>.</summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>No attributes.</summary>
        public AttributeCollection GetAttributes()
        {
            return AttributeCollection.Empty;
        }

        /// <summary>The row's class name.</summary>
        public string GetClassName()
        {
            return GetType().Name;
        }

        /// <summary>No component name.</summary>
        public string GetComponentName()
        {
            return null;
        }

        /// <summary>No converter.</summary>
        public TypeConverter GetConverter()
        {
            return null;
        }

        /// <summary>No events.</summary>
        public EventDescriptor GetDefaultEvent()
        {
            return null;
        }

        /// <summary>No default property.</summary>
        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        /// <summary>No editor.</summary>
        public object GetEditor(Type editorBaseType)
        {
            return null;
        }

        /// <summary>No events.</summary>
        public EventDescriptorCollection GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        /// <summary>No events.</summary>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        /// <summary>The row itself.</summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        /// <summary>
        /// A read-only property of the row, read through <see cref="ReportPlcObjectData.GetValue"/>.
        /// </summary>
        private class ValueDescriptor : PropertyDescriptor
        {
            internal ValueDescriptor(string name)
                : base(name, null)
            {
            }

            public override Type ComponentType
            {
                get { return typeof(ReportPlcObjectData); }
            }

            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override Type PropertyType
            {
                get { return typeof(object); }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return ((ReportPlcObjectData)component).GetValue(Name);
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                throw new NotSupportedException();
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }
    }
}
