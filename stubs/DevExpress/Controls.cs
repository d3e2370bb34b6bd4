// Stand-in for DevExpress XtraReports (DevExpress.XtraReports.UI): the report controls the report code builds
// (labels, tables, pictures, page breaks, page information, sub-reports, table-of-contents levels). Plain
// holders of what the code sets; they render nothing. Called members only.
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    /// <summary>A text label.</summary>
    public class XRLabel : XRControl
    {
        /// <summary>The text's lines; setting them sets the text (null leaves it).</summary>
        public string[] Lines
        {
            get { return (Text ?? string.Empty).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None); }
            set
            {
                if (value != null)
                {
                    Text = string.Join(System.Environment.NewLine, value);
                }
            }
        }

        /// <summary>Whether the label widens to fit its text.</summary>
        public bool AutoWidth { get; set; }
    }

    /// <summary>A table: rows of cells.</summary>
    public class XRTable : XRControl, ISupportInitialize
    {
        private readonly XRTableRowCollection _rows;

        /// <summary>Creates an empty table.</summary>
        public XRTable()
        {
            _rows = new XRTableRowCollection(this);
        }

        /// <summary>The rows, top to bottom.</summary>
        public XRTableRowCollection Rows
        {
            get { return _rows; }
        }

        /// <summary>Starts a batch of changes.</summary>
        public void BeginInit()
        {
        }

        /// <summary>Ends a batch of changes.</summary>
        public void EndInit()
        {
        }
    }

    /// <summary>The rows of a table.</summary>
    public class XRTableRowCollection : System.Collections.Generic.List<XRTableRow>
    {
        private readonly XRTable _table;

        /// <summary>Creates the rows of <paramref name="table"/>.</summary>
        public XRTableRowCollection(XRTable table)
        {
            _table = table;
        }

        /// <summary>Appends <paramref name="row"/> to the table.</summary>
        public new void Add(XRTableRow row)
        {
            row.Parent = _table;
            base.Add(row);
        }

        /// <summary>Appends every row of <paramref name="rows"/>.</summary>
        public void AddRange(XRTableRow[] rows)
        {
            foreach (var row in rows)
            {
                Add(row);
            }
        }
    }

    /// <summary>A table row: its cells, left to right.</summary>
    public class XRTableRow : XRControl
    {
        private readonly XRTableCellCollection _cells;

        /// <summary>Creates an empty row.</summary>
        public XRTableRow()
        {
            _cells = new XRTableCellCollection(this);
        }

        /// <summary>The cells, left to right.</summary>
        public XRTableCellCollection Cells
        {
            get { return _cells; }
        }
    }

    /// <summary>The cells of a row.</summary>
    public class XRTableCellCollection : System.Collections.Generic.List<XRTableCell>
    {
        private readonly XRTableRow _row;

        /// <summary>Creates the cells of <paramref name="row"/>.</summary>
        public XRTableCellCollection(XRTableRow row)
        {
            _row = row;
        }

        /// <summary>Appends <paramref name="cell"/> to the row.</summary>
        public new void Add(XRTableCell cell)
        {
            cell.Parent = _row;
            base.Add(cell);
        }

        /// <summary>Appends every cell of <paramref name="cells"/>.</summary>
        public void AddRange(XRTableCell[] cells)
        {
            foreach (var cell in cells)
            {
                Add(cell);
            }
        }
    }

    /// <summary>A table cell.</summary>
    public class XRTableCell : XRLabel
    {
    }

    /// <summary>A picture.</summary>
    public class XRPictureBox : XRControl
    {
        /// <summary>The picture shown.</summary>
        public Image Image { get; set; }

        /// <summary>How the picture fits the control.</summary>
        public ImageSizeMode Sizing { get; set; }
    }

    /// <summary>A forced page break.</summary>
    public class XRPageBreak : XRControl
    {
    }

    /// <summary>Page information printed on the page (number, total, date).</summary>
    public class XRPageInfo : XRLabel
    {
        /// <summary>What is printed.</summary>
        public PageInfo PageInfo { get; set; }

        /// <summary>Number of the first page.</summary>
        public int StartPageNumber { get; set; }

        /// <summary>Format of the value ("{0}" is the value).</summary>
        public string Format { get; set; }
    }

    /// <summary>A report placed inside another one.</summary>
    public class XRSubreport : XRControl
    {
        /// <summary>The report placed.</summary>
        public XtraReport ReportSource { get; set; }
    }

    /// <summary>One level of a table of contents: the font and height of its entries.</summary>
    public class XRTableOfContentsLevel
    {
        /// <summary>Font of the entries.</summary>
        public Font Font { get; set; }

        /// <summary>Height of an entry.</summary>
        public int Height { get; set; }
    }
}
