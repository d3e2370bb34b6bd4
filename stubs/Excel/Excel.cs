// Stand-in for the Excel host program's interop (Microsoft.Office.Interop.Excel), which needs Excel itself: an
// application whose workbooks, sheets and cells are real, kept in memory and written to / read from real
// spreadsheet files (.xls through NPOI's HSSF, .xlsx otherwise through NPOI's XSSF). Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>How a saved workbook is shared.</summary>
    public enum XlSaveAsAccessMode
    {
        /// <summary>Keeps the access mode.</summary>
        xlNoChange = 1
    }

    /// <summary>The spreadsheet program: its open workbooks.</summary>
    public class Application
    {
        private readonly Workbooks _workbooks;

        /// <summary>Starts the program, with no workbook open.</summary>
        public Application()
        {
            _workbooks = new Workbooks(this);
        }

        /// <summary>The open workbooks.</summary>
        public Workbooks Workbooks
        {
            get { return _workbooks; }
        }

        /// <summary>The sheets of the active (last opened or added) workbook.</summary>
        public Sheets Worksheets
        {
            get
            {
                var active = _workbooks.Active;
                if (active == null)
                {
                    throw new InvalidOperationException("No workbook is open.");
                }
                return active.Sheets;
            }
        }

        /// <summary>Closes every workbook and ends the program.</summary>
        public void Quit()
        {
            _workbooks.CloseAll();
        }
    }

    /// <summary>The open workbooks of the program.</summary>
    public class Workbooks
    {
        private readonly Application _application;
        private readonly List<Workbook> _items = new List<Workbook>();

        internal Workbooks(Application application)
        {
            _application = application;
        }

        internal Workbook Active
        {
            get { return _items.LastOrDefault(); }
        }

        /// <summary>Adds a new workbook with three empty sheets (the program's default).</summary>
        public Workbook Add(object template)
        {
            var workbook = new Workbook(this);
            for (int i = 1; i <= 3; i++)
            {
                workbook.Sheets.AddLast("Sheet" + i);
            }
            _items.Add(workbook);
            return workbook;
        }

        /// <summary>Opens the spreadsheet file <paramref name="filename"/> (.xls or .xlsx).</summary>
        public Workbook Open(string filename)
        {
            var workbook = new Workbook(this);
            IWorkbook file;
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                file = WorkbookFactory.Create(stream);
            }
            for (int s = 0; s < file.NumberOfSheets; s++)
            {
                var source = file.GetSheetAt(s);
                var sheet = workbook.Sheets.AddLast(source.SheetName);
                foreach (IRow row in source)
                {
                    foreach (var cell in row.Cells)
                    {
                        var value = ReadCell(cell);
                        if (value != null)
                        {
                            sheet.SetValue(row.RowNum + 1, cell.ColumnIndex + 1, value);
                        }
                    }
                }
            }
            _items.Add(workbook);
            return workbook;
        }

        internal void Remove(Workbook workbook)
        {
            _items.Remove(workbook);
        }

        internal void CloseAll()
        {
            _items.Clear();
        }

        private static object ReadCell(ICell cell)
        {
            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }
    }

    /// <summary>A workbook: its sheets, saved to a spreadsheet file.</summary>
    public class Workbook
    {
        private readonly Workbooks _owner;
        private readonly Sheets _sheets;

        internal Workbook(Workbooks owner)
        {
            _owner = owner;
            _sheets = new Sheets(this);
        }

        /// <summary>The sheets, in order.</summary>
        public Sheets Sheets
        {
            get { return _sheets; }
        }

        /// <summary>
        /// Writes the workbook to <paramref name="filename"/>: an .xls name gives the Excel 97-2003 format, any other
        /// the .xlsx format (".xlsx" is appended to a name without extension). The other arguments are ignored.
        /// </summary>
        public void SaveAs(object filename, object fileFormat, object password, object writeResPassword, object readOnlyRecommended,
            object createBackup, XlSaveAsAccessMode accessMode, object conflictResolution, object addToMru, object textCodepage,
            object textVisualLayout, object local)
        {
            string path = (string)filename;
            if (string.IsNullOrEmpty(Path.GetExtension(path)))
            {
                path += ".xlsx";
            }
            bool xls = string.Equals(Path.GetExtension(path), ".xls", StringComparison.OrdinalIgnoreCase);
            IWorkbook file = xls ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            foreach (var sheet in _sheets.Items)
            {
                var target = file.CreateSheet(sheet.Name);
                foreach (var entry in sheet.Values.OrderBy(e => e.Key))
                {
                    var row = target.GetRow(entry.Key.Row - 1) ?? target.CreateRow(entry.Key.Row - 1);
                    var cell = row.CreateCell(entry.Key.Column - 1);
                    var value = entry.Value;
                    if (value is double || value is int || value is long || value is float || value is decimal)
                    {
                        cell.SetCellValue(Convert.ToDouble(value));
                    }
                    else if (value is bool)
                    {
                        cell.SetCellValue((bool)value);
                    }
                    else
                    {
                        cell.SetCellValue(Convert.ToString(value));
                    }
                }
            }
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                file.Write(stream, false);
            }
        }

        /// <summary>Closes the workbook, without saving.</summary>
        public void Close(object saveChanges = null, object filename = null, object routeWorkbook = null)
        {
            _owner.Remove(this);
        }
    }

    /// <summary>The sheets of a workbook.</summary>
    public class Sheets : IEnumerable
    {
        private readonly Workbook _workbook;
        private readonly List<Worksheet> _items = new List<Worksheet>();

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        internal IList<Worksheet> Items
        {
            get { return _items; }
        }

        /// <summary>Number of sheets.</summary>
        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>The sheet named <paramref name="index"/> (string) or at the 1-based position <paramref name="index"/>; null if none.</summary>
        public object this[object index]
        {
            get
            {
                var name = index as string;
                if (name != null)
                {
                    return _items.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
                }
                int position = Convert.ToInt32(index);
                return position >= 1 && position <= _items.Count ? _items[position - 1] : null;
            }
        }

        /// <summary>Adds a new empty sheet before the first one (the arguments are ignored) and returns it.</summary>
        public Worksheet Add(object before, object after, object count, object type)
        {
            var sheet = new Worksheet(this, NewName());
            _items.Insert(0, sheet);
            return sheet;
        }

        /// <summary>Enumerates the sheets as they are now; deleting sheets while enumerating is allowed.</summary>
        public IEnumerator GetEnumerator()
        {
            return _items.ToArray().GetEnumerator();
        }

        internal Worksheet AddLast(string name)
        {
            var sheet = new Worksheet(this, name);
            _items.Add(sheet);
            return sheet;
        }

        internal void Remove(Worksheet sheet)
        {
            if (_items.Count <= 1)
            {
                throw new InvalidOperationException("A workbook must keep at least one sheet.");
            }
            _items.Remove(sheet);
        }

        private string NewName()
        {
            int number = 1;
            while (_items.Any(s => s.Name == "Sheet" + number))
            {
                number++;
            }
            return "Sheet" + number;
        }
    }

    /// <summary>A sheet: named grid of cells (1-based rows and columns).</summary>
    public class Worksheet
    {
        private readonly Sheets _sheets;
        private readonly Range _cells;

        internal Worksheet(Sheets sheets, string name)
        {
            _sheets = sheets;
            Name = name;
            Values = new Dictionary<CellKey, object>();
            _cells = new Range(this, 0, 0);
        }

        /// <summary>Name of the sheet.</summary>
        public string Name { get; set; }

        /// <summary>All cells; index it [row, column].</summary>
        public Range Cells
        {
            get { return _cells; }
        }

        /// <summary>All columns of the grid.</summary>
        public Range Columns
        {
            get { return new Range(this, 0, 0, 0, 16384); }
        }

        /// <summary>All rows of the grid.</summary>
        public Range Rows
        {
            get { return new Range(this, 0, 0, 1048576, 0); }
        }

        /// <summary>Removes the sheet from its workbook.</summary>
        public void Delete()
        {
            _sheets.Remove(this);
        }

        internal Dictionary<CellKey, object> Values { get; private set; }

        internal object GetValue(int row, int column)
        {
            object value;
            return Values.TryGetValue(new CellKey(row, column), out value) ? value : null;
        }

        internal void SetValue(int row, int column, object value)
        {
            var key = new CellKey(row, column);
            if (value == null)
            {
                Values.Remove(key);
            }
            else
            {
                Values[key] = value;
            }
        }
    }

    /// <summary>A cell, or all cells, rows or columns of a sheet.</summary>
    public class Range
    {
        private readonly Worksheet _sheet;
        private readonly int _row;
        private readonly int _column;
        private readonly int _count;

        internal Range(Worksheet sheet, int row, int column)
            : this(sheet, row, column, 1, 1)
        {
        }

        internal Range(Worksheet sheet, int row, int column, int rowCount, int columnCount)
        {
            _sheet = sheet;
            _row = row;
            _column = column;
            _count = Math.Max(rowCount, columnCount);
        }

        /// <summary>Number of rows or columns in the range.</summary>
        public int Count
        {
            get { return _count; }
        }

        /// <summary>The cell at 1-based <paramref name="row"/>, <paramref name="column"/>; setting it sets the cell's value.</summary>
        public object this[object row, object column]
        {
            get { return new Range(_sheet, Convert.ToInt32(row), Convert.ToInt32(column)); }
            set
            {
                var range = value as Range;
                _sheet.SetValue(Convert.ToInt32(row), Convert.ToInt32(column), range != null ? range.Value : value);
            }
        }

        /// <summary>Value of the cell (null when empty).</summary>
        public object Value
        {
            get { return _sheet.GetValue(_row, _column); }
            set { _sheet.SetValue(_row, _column, value); }
        }
    }

    /// <summary>Position of a cell.</summary>
    internal struct CellKey : IComparable<CellKey>
    {
        public CellKey(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public int CompareTo(CellKey other)
        {
            return Row != other.Row ? Row.CompareTo(other.Row) : Column.CompareTo(other.Column);
        }
    }
}
