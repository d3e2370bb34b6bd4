// Stand-in for DevExpress XtraReports (DevExpress.XtraReports.UI): writes a report as plain text in place of
// the rendered document: the text of each control, and for each band the rows of the data its controls are
// bound to.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DevExpress.XtraReports.UI
{
    /// <summary>Writes the printed content of a report tree as text.</summary>
    internal static class ReportTextWriter
    {
        /// <summary>Writes <paramref name="control"/> and what it holds to <paramref name="writer"/>.</summary>
        public static void Write(XRControl control, TextWriter writer)
        {
            if (control.Visible && !string.IsNullOrEmpty(control.Text) && !control.DataBindings.Any(b => b.PropertyName == "Text"))
            {
                writer.WriteLine(control.Text);
            }

            var band = control as Band;
            if (band != null)
            {
                WriteRows(band, writer);
            }

            var report = control as XtraReport;
            IEnumerable<Band> bands = report != null ? report.Bands : control is DetailReportBand ? ((DetailReportBand)control).Bands : Enumerable.Empty<Band>();
            foreach (Band child in bands)
            {
                Write(child, writer);
            }

            var subreport = control as XRSubreport;
            if (subreport != null && subreport.ReportSource != null)
            {
                Write(subreport.ReportSource, writer);
            }

            foreach (XRControl child in Children(control))
            {
                Write(child, writer);
            }
        }

        /// <summary>The controls held by <paramref name="control"/>, with a table's rows and a row's cells.</summary>
        private static IEnumerable<XRControl> Children(XRControl control)
        {
            var table = control as XRTable;
            var row = control as XRTableRow;
            IEnumerable<XRControl> parts = table != null ? table.Rows.Cast<XRControl>() : row != null ? row.Cells.Cast<XRControl>() : Enumerable.Empty<XRControl>();
            return control.Controls.Cast<XRControl>().Concat(parts);
        }

        /// <summary>Writes one line per row of each data source the controls of <paramref name="band"/> are bound to.</summary>
        private static void WriteRows(Band band, TextWriter writer)
        {
            var bindings = new List<XRBinding>();
            Collect(band, bindings);
            foreach (IGrouping<object, XRBinding> source in bindings.Where(b => b.DataSource != null).GroupBy(b => b.DataSource))
            {
                List<IList<string>> columns = source.Select(b => b.Evaluate()).ToList();
                int rows = columns.Max(c => c.Count);
                for (int row = 0; row < rows; row++)
                {
                    writer.WriteLine(string.Join(" | ", columns.Select(c => row < c.Count ? c[row] : string.Empty)));
                }
            }
        }

        private static void Collect(XRControl control, List<XRBinding> bindings)
        {
            foreach (XRControl child in Children(control))
            {
                if (child is Band || child is XRSubreport)
                {
                    continue;
                }
                bindings.AddRange(child.DataBindings.Where(b => b.PropertyName == "Text"));
                Collect(child, bindings);
            }
        }
    }
}
