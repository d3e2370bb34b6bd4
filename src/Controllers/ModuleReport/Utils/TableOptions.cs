using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using DevExpress.XtraPrinting;
using System;
using System.Drawing;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils {
   internal class TableOptions : ControlOptions {
      #region Fields

      /// <summary>
      /// Cached on first read and never reset, so changing FormatOptions later does not change the
      /// fixed width already computed.
      /// </summary>
      private float? _sumFixedSize;

      #endregion

      #region Properties

      /// <summary>
      /// Gets or sets the values.
      /// </summary>
      internal IEnumerable<TableListData> Values { get; set; }

      /// <summary>
      /// Gets or sets the format options.
      /// </summary>
      internal List<CellFormatOptions> FormatOptions { get; set; }

      /// <summary>
      /// Gets the column width of all fixed columns.
      /// </summary>
      private float SumFixedColumnSize {
         get {
            if (_sumFixedSize == null) {
               // Adds every Width, including zero widths, so the result is the total width of the
               // fixed columns only.
               _sumFixedSize = FormatOptions == null ? 0 : FormatOptions.Sum(options => options.Width);
            }

            return _sumFixedSize.Value;
         }
      }

      /// <summary>
      /// Gets a value indicating whether this instance has row header.
      /// </summary>
      private bool HasRowHeader {
         // A single column with header text is enough to produce a header row.
         get { return FormatOptions.Any(elt => !string.IsNullOrEmpty(elt.Header)); }
      }

      /// <summary>
      /// Gets a value indicating whether this instance has closing line.
      /// </summary>
      internal bool HasClosingLine {
         // The closing line is drawn when every column draws a bottom border or when the table
         // borders include the bottom side. With an empty FormatOptions list, All returns true, so
         // the line is always drawn.
         get { return FormatOptions.All(elt => ((elt.BorderSide & BorderSide.Bottom) == BorderSide.Bottom)) || ((Borders & BorderSide.Bottom) == BorderSide.Bottom); }
      }
      #endregion

      #region Create Methods

      /// <summary>
      /// Initializes a new instance of the <see cref="TableOptions"/> class.
      /// </summary>
      internal TableOptions()
         : base() {
         FormatOptions = new List<CellFormatOptions>();
      }

      /// <summary>
      /// Creates the header.
      /// </summary>
      /// <param name="width">The width.</param>
      internal XRTable Header(float width) {
         // Returning null here tells the band builder to leave out the group header entirely.
         if (!HasRowHeader) {
            return null;
         }

         PaddingInfo padding = new PaddingInfo(2, 2, 0, 0);

         // Size
         int[] widths = ComputeWidths(width);

         // Header
         HashSet<XRTableCell> rowCells = new HashSet<XRTableCell>();
         int i = 0;
         foreach (var item in FormatOptions) {
            // Header cells merge the column border with the table border, while content cells use
            // only the column border.
            rowCells.Add(new XRTableCell {
               Text = item.Header,
               TextAlignment = item.Alignment,
               Borders = item.BorderSide | Borders,
               Font = ReportFont.TableHeader,
               Width = widths[i],
               HeightF = 18,
               Padding = padding
            });
            i++;
         }

         // Width
         float tableWidth = ComputeTableWidth(width);

         // Add
         XRTableRow tableRow = new XRTableRow {
            WidthF = tableWidth,
            Borders = Borders
         };
         tableRow.Cells.AddRange(rowCells.ToArray());

         XRTable tableHeader = new XRTable() {
            WidthF = tableWidth,
         };
         tableHeader.Rows.AddRange(new XRTableRow[] { tableRow });

         return tableHeader;
      }

      /// <summary>
      /// Creates the content.
      /// </summary>
      /// <param name="width">The width.</param>
      internal XRTable Content(float width) {
         PaddingInfo padding = new PaddingInfo(2, 2, 0, 0);

         // Size
         int[] widths = ComputeWidths(width);

         // Content
         int i = 0;
         HashSet<XRTableCell> rowCells = new HashSet<XRTableCell>();
         foreach (var item in FormatOptions) {
            XRTableCell contentCell = new XRTableCell {
               AnchorVertical = VerticalAnchorStyles.None,
               TextAlignment = item.Alignment,
               Borders = item.BorderSide,
               Font = item.Font,
               WidthF = widths[i],

               Padding = padding,
               Multiline = true,
            };

            if (!string.IsNullOrEmpty(item.PropertyName)) {
               // Columns without a PropertyName stay unbound and print empty.
               contentCell.DataBindings.Add(new XRBinding("Text", Values, item.PropertyName));
            }

            rowCells.Add(contentCell);
            i++;
         }

         // Add
         XRTableRow tableRow = new XRTableRow {
            AnchorVertical = VerticalAnchorStyles.None,
            CanGrow = true
         };
         tableRow.Cells.AddRange(rowCells.ToArray());


         XRTable tableContent = new XRTable {
            WidthF = ComputeTableWidth(width),
            Borders = Borders,
         };
         tableContent.Rows.AddRange(new XRTableRow[] { tableRow });

         return tableContent;
      }

      /// <summary>
      /// Computes the width of this table.
      /// </summary>
      /// <param name="width">The width.</param>
      private float ComputeTableWidth(float width) {
         // When every column has a fixed width, the table shrinks to their sum. Otherwise it takes
         // the full available width. An empty list also counts as all fixed, which gives a width
         // of 0.
         if (FormatOptions.All(options => options.Width > 0)) {
            return SumFixedColumnSize;
         }

         return width;
      }

      /// <summary>
      /// Computes the column widths.
      /// </summary>
      /// <param name="width">The width.</param>
      private int[] ComputeWidths(float width) {
         // Percentage columns share whatever is left after the fixed columns. For example, width
         // 500 with fixed columns of 100 and 50 leaves 350, so a 0.4 column gets Floor(140) = 140.
         float fixedWidth = width - SumFixedColumnSize;

         var widths = new List<int>();
         foreach (var item in FormatOptions) {
            // Width takes priority over WidthPercent. Floor can leave a few pixels of the table
            // width unused.
            widths.Add((int)Math.Floor((item.Width > 0) ? item.Width : (item.WidthPercent * fixedWidth)));
         }

         return widths.ToArray();
      }

      /// <summary>
      /// Creates the control.
      /// </summary>
      internal override XRControl CreateControl() {
         // Uses only the content table, so building the control directly never includes the header
         // or the closing line.
         return Content(WidthF);
      }
      #endregion
   }
}
