using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions
{
    /// <summary>
    /// Turns a sequence into a pivot table.
    /// </summary>
    public static class PivotTableExtensions
    {
        /// <summary>
        /// Builds a table with a first column named after the member the row selector reads
        /// (e.g. "Key"), then one column for each distinct column value in order of appearance;
        /// each row holds one row key and, in each column, the data selector's result over the
        /// items of that row and column.
        /// </summary>
        public static DataTable ToPivotTable<T, TColumn, TRow, TData>(
            this IEnumerable<T> source,
            Func<T, TColumn> columnSelector,
            Expression<Func<T, TRow>> rowSelector,
            Func<IEnumerable<T>, TData> dataSelector)
        {
            var table = new DataTable();
            var memberExpression = rowSelector.Body as MemberExpression;
            string rowName = memberExpression != null ? memberExpression.Member.Name : "Row";
            table.Columns.Add(new DataColumn(rowName));

            List<T> items = source.ToList();
            List<TColumn> columns = items.Select(columnSelector).Distinct().ToList();
            foreach (TColumn column in columns)
            {
                table.Columns.Add(new DataColumn(Convert.ToString(column)));
            }

            Func<T, TRow> rowFunc = rowSelector.Compile();
            foreach (var rowGroup in items.GroupBy(rowFunc))
            {
                DataRow dataRow = table.NewRow();
                var values = new List<object> { rowGroup.Key };
                foreach (TColumn column in columns)
                {
                    TColumn current = column;
                    object value = dataSelector(rowGroup.Where(item => Equals(columnSelector(item), current)));
                    values.Add(value ?? DBNull.Value);
                }
                dataRow.ItemArray = values.ToArray();
                table.Rows.Add(dataRow);
            }

            return table;
        }
    }
}
