// Stand-in for DevExpress XtraReports (DevExpress.XtraReports.UI): the binding of a control property to a member
// of a data source, evaluated over the source's rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace DevExpress.XtraReports.UI
{
    /// <summary>Binds a control property (e.g. "Text") to a member of each row of a data source.</summary>
    public class XRBinding
    {
        /// <summary>Binds <paramref name="propertyName"/> to <paramref name="dataMember"/> of the rows of <paramref name="dataSource"/>.</summary>
        public XRBinding(string propertyName, object dataSource, string dataMember)
        {
            PropertyName = propertyName;
            DataSource = dataSource;
            DataMember = dataMember;
        }

        /// <summary>The control property bound.</summary>
        public string PropertyName { get; private set; }

        /// <summary>The data source.</summary>
        public object DataSource { get; private set; }

        /// <summary>The member (dotted path) read on each row.</summary>
        public string DataMember { get; private set; }

        /// <summary>The bound value of each row of the data source, as text (empty for null).</summary>
        public IList<string> Evaluate()
        {
            var values = new List<string>();
            var rows = DataSource as IEnumerable;
            if (rows == null || DataSource is string)
            {
                rows = DataSource == null ? new object[0] : new[] { DataSource };
            }
            foreach (var row in rows)
            {
                var value = GetValue(row);
                values.Add(value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture));
            }
            return values;
        }

        /// <summary>Reads the bound member of <paramref name="row"/>.</summary>
        public object GetValue(object row)
        {
            object current = row;
            if (string.IsNullOrEmpty(DataMember))
            {
                return current;
            }
            foreach (var part in DataMember.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }
                var property = TypeDescriptor.GetProperties(current).Find(part, false);
                if (property == null)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' has no member '{1}'.", current.GetType().Name, part));
                }
                current = property.GetValue(current);
            }
            return current;
        }
    }

    /// <summary>The data bindings of a control.</summary>
    public class XRBindingCollection : List<XRBinding>
    {
    }
}
