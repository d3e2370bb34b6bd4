using System.Collections.Generic;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils {
   /// <summary>
   /// Option to create Table detail band
   /// </summary>
   internal class TableBandOptions {
      #region Fields

      /// <summary>
      /// All table state lives in this wrapped instance, so the property setters and the band
      /// creation below read and write the same object passed to the constructor.
      /// </summary>
      private readonly TableOptions _options;

      #endregion

      #region Properties

      /// <summary>
      /// Sets the level.
      /// </summary>
      internal int Level { private get; set; }

      /// <summary>
      /// Sets the top.
      /// </summary>
      internal float TopF {
         private get { return _options.TopF; }
         set { _options.TopF = value; }
      }

      /// <summary>
      /// Sets the borders.
      /// </summary>
      internal BorderSide Borders {
         set { _options.Borders = value; }
      }

      /// <summary>
      /// Gets or sets the format options.
      /// </summary>
      internal List<CellFormatOptions> FormatOptions {
         get { return _options.FormatOptions; }
         set { _options.FormatOptions = value; }
      }

      /// <summary>
      /// Gets or sets the values.
      /// </summary>
      internal IEnumerable<TableListData> Values {
         get { return _options.Values; }
         set { _options.Values = value; }
      }

      #endregion

      #region Create Methods

      /// <summary>
      /// Initializes a new instance of the <see cref="TableBandOptions"/> class.
      /// </summary>
      internal TableBandOptions() {
         Level = 0;
         _options = new TableOptions();
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="TableBandOptions"/> class.
      /// </summary>
      internal TableBandOptions(TableOptions options) {
         Level = 0;
         _options = options;
      }

      /// <summary>
      /// Creates the header.
      /// </summary>
      /// <param name="width">The width.</param>
      internal XRTable Header(float width) {
         return _options.Header(width);
      }

      /// <summary>
      /// Creates the content.
      /// </summary>
      /// <param name="width">The width.</param>
      private XRTable Content(float width) {
         return _options.Content(width);
      }

      /// <summary>
      /// Creates the band.
      /// </summary>
      /// <param name="width">The width.</param>
      internal SombDetailReportBand CreateBand(float width) {
         // The band's data source is the same Values sequence that Content binds each cell to, so
         // each item produces one detail row.
         SombDetailReportBand detailReportBand = new SombDetailReportBand {
            TopF = TopF,
            Level = Level,
            DataSource = Values
         };

         // Fixed at 18, the same height the header cells use; the content row can still grow
         // because it is created with CanGrow.
         SombDetailBand detailBand = new SombDetailBand {
            HeightF = 18
         };

         // Header
         XRTable headerTable = Header(width);
         // Header returns null when no column has header text, and in that case no group header
         // band is added.
         if (headerTable != null) {
            headerTable.Top = 3;

            // RepeatEveryPage makes the column headers print again at the top of every page the
            // table spans.
            SombGroupHeaderBand groupHeaderBand = new SombGroupHeaderBand {
               Height = 1,
               RepeatEveryPage = true,
               WidthF = width,
            };
            groupHeaderBand.Controls.AddRange(new XRControl[] { headerTable });

            // The header band is added before the detail band, and the optional footer band is
            // added after it.
            detailReportBand.Bands.AddRange(new Band[] { groupHeaderBand });
         }

         // Content
         detailBand.Controls.AddRange(new XRControl[] { Content(width) });

         detailReportBand.Bands.AddRange(new Band[] { detailBand });

         // Table last line
         if (_options.HasClosingLine) {
            // The footer holds only an empty label with a bottom border, so it draws one line
            // under the last row of the table.
            var groupFooterBand = new GroupFooterBand {
               Height = 1,
               RepeatEveryPage = true,
               WidthF = width,
            };

            XRLabel closingLabel = new XRLabel {
               WidthF = width,
               Borders = BorderSide.Bottom,
               Text = string.Empty,
            };
            groupFooterBand.Controls.AddRange(new XRControl[] { closingLabel });

            detailReportBand.Bands.AddRange(new Band[] { groupFooterBand });
         }

         return detailReportBand;
      }

      #endregion
   }
}
