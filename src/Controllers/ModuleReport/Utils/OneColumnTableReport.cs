/*
 * Abstract base for reports that show a titled two-column key/value table. The constructor clears
 * the margins and runs Initialize. Initialize turns column percentages into widths, passes the
 * data through PreUpdate, and puts the title (optionally after a page break) into a main detail
 * band. It then adds either a "no data" message or a detail report band bound to the data that
 * repeats a one-row table. Subclasses supply Title and may override ColumnOptions,
 * UseGenericMessage, CreateTable and PreUpdate. Because these run from the base constructor,
 * overrides cannot rely on fields set in a derived constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
  /// <summary>
  /// Generical class used to create a Table with 2 values per row
  /// for example KeyValueReportPerMessage
  /// </summary>
  internal abstract class OneColumnTableReport : SombReport
  {
    /// <summary>
    /// The name of the XRControl property that the cell bindings fill.
    /// </summary>
    protected const string TextProperty = "Text";

    #region Private field
    private SombDetailBand _mainDetailBand;
    private SombDetailReportBand _detailReportBand;
    private SombDetailBand _tableDetailBand;
    #endregion

    #region abstract property
    protected abstract string Title { get; }
    #endregion

    #region Protected field
    /// <summary>
    /// Widths in whole units, one per entry of ColumnOptions, filled by Initialize before
    /// CreateTable reads them.
    /// </summary>
    protected int[] ColumnsWidths;
    #endregion

    #region Protected virtual property
    protected virtual ColumnOption[] ColumnOptions
    {
      //This setting is the default format : 
      // In the table the left column will used 30% (percentage of the total width of the report) and his content is in Text  using bold//
      // In the table the right coloumn will used 70% (percentage of the total width of the report) and his content is in Text
      get
      {
        // Each access builds new option objects, so changes made to a returned option are not
        // kept; overrides must change what the getter returns. CreateTable reads indexes 0 and 1,
        // so there must be at least two entries.
        return new ColumnOption[] 
                 {
                   new ColumnOption(0),
                   new ColumnOption(1),
                 };
      }
    }

    protected virtual Boolean UseGenericMessage
    {
      // When true, the empty-data message is the generic one instead of the one formatted with
      // Title.
      get { return false; }
    }
    #endregion

    #region protected Constructor
    protected OneColumnTableReport(IEnumerable<KeyValuePair<String, String>> datas,
                                   float width,
                                   XRControl tocParent,
                                   out XRControl tocTitle,
                                   int level = 1,
                                   Boolean addPageBreak = true)
    {
      Margins = new Margins(0, 0, 0, 0);
      Version = KReport.Version;
      // Runs inside the constructor, so every virtual member used by Initialize is called before
      // any derived constructor body.
      Initialize(datas, width,tocParent, out tocTitle, level, addPageBreak);
    }

    #endregion

    private void Initialize(IEnumerable<KeyValuePair<String, String>> dataSource,
                            float width,
                            XRControl tocParent,
                            out  XRControl tocTitle,
                            int level,
                            bool addPageBreak)
    {
      int index = 0;
      ColumnsWidths = new int[ColumnOptions.Length];
      foreach (var option in ColumnOptions)
      {
        // Floor truncates each share. For a width of 500 the widths are 150 and 350; for 333 they
        // are 99 (from 99.9) and 233 (from 233.1), which totals 332.
        ColumnsWidths[index] = (int)Math.Floor(option.WidthPercent * width);
        index ++;
      }

      // ToArray runs PreUpdate once, so the emptiness test and the data binding see the same
      // items.
      dataSource = PreUpdate(dataSource,width).ToArray();

      float verticalPosition = 1;
      // Drawing starts at vertical position 1. Title writes back through the out argument the
      // position just below the label, which places the table or the message.
      XRLabel title = ReportControl.Title(level, Title, verticalPosition, width, tocParent, out verticalPosition);
      tocTitle = title;

      #region MainDetail : page break and Title
      _mainDetailBand = new SombDetailBand
                          {
                            Name = "MainDetailBand",
                            HeightF = 34,
                            Padding = new PaddingInfo(0, 0, 0, 0, 100)
                          };

      // The page break sits at the top of the band, ahead of the title, so the report starts on a
      // new page.
      if (addPageBreak)
      {
        XRPageBreak xrPageBreak = new XRPageBreak {Location = new Point(0, 0)};
        _mainDetailBand
          .Controls
          .AddRange(new XRControl[] 
                      {
                        xrPageBreak,
                        title
                      });
      }
      else
      {
        _mainDetailBand
          .Controls
          .AddRange(new XRControl[] 
                      {
                        title
                      });
      }

      Bands.AddRange(new Band[] { _mainDetailBand });
      #endregion

      #region Detail : table

      // With no data, the message is placed 23 units below the title position with a height of 23.
      // A table bound to the empty source is still created and added to the main band, and no
      // detail report band is created.
      if (!dataSource.Any())
      {
        string message = UseGenericMessage
                           ? LocalizationResources.NoDataDefine
                           : string.Format(LocalizationResources.NoDataDefineInTheProject, Title);
        XRLabel labelNoData = ReportControl.Label(message, ReportFont.Normal, new ReportRect(0, verticalPosition+23, width, 23), TextAlignment.MiddleLeft);
        var table = CreateTable(dataSource,width,tocParent,verticalPosition);
        _mainDetailBand.Controls.AddRange(new XRControl[] { labelNoData , table });
        return;
      }
      else        
      {
        XRTable table = CreateTable(dataSource, width, tocParent, verticalPosition);

        _tableDetailBand = new SombDetailBand
                                      {
                                        HeightF = 33,
                                        BackColor = Color.BlueViolet,
                                      };
        _tableDetailBand.Controls.AddRange(new XRControl[] { table });

        // The detail report band is bound to the data, so it repeats the table band once per
        // key/value pair, and each repeat's cells take that pair's Key and Value.
        _detailReportBand = new SombDetailReportBand
                              {
                                Level = 0,
                                DataSource = dataSource,
                                HeightF = table.HeightF,
                                BackColor = Color.BurlyWood
                              };
        _detailReportBand.Bands.AddRange(new Band[] { _tableDetailBand });
        Bands.AddRange(new Band[] { _detailReportBand });
      } 

      #endregion
    }

    /// <summary>
    /// Builds a single row from ColumnOptions[0] and [1] and the widths computed in Initialize; its
    /// cells get their text from data bindings, not literal text.
    /// </summary>
    protected virtual XRTable CreateTable(IEnumerable<KeyValuePair<String, String>> dataSource, float width,XRControl tocParent, float top)
    {
      XRTableCell leftCell =
        new XRTableCell
          {
            Font = ColumnOptions[0].Font,
            TextAlignment = ColumnOptions[0].Alignment,
            WidthF = ColumnsWidths[0],
            BackColor = Color.Aqua,
          };
      // Binds Text to the item property named by the option, by default Key for the left cell and
      // Value for the right cell of each KeyValuePair.
      leftCell.DataBindings.Add(new XRBinding(TextProperty, dataSource, ColumnOptions[0].PropertyName));

      XRTableCell rightCell =
        new XRTableCell
          {
            Font = ColumnOptions[1].Font,
            TextAlignment = ColumnOptions[1].Alignment,
            WidthF = ColumnsWidths[1],
            BackColor = Color.Azure,
          };
      rightCell.DataBindings.Add(new XRBinding(TextProperty, dataSource, ColumnOptions[1].PropertyName));

      XRTableRow tableRow = new XRTableRow { WidthF = width ,
                                             BackColor = Color.Bisque,
                                           };
      tableRow.Cells.AddRange(new[]
                                {
                                  leftCell,
                                  rightCell,
                                });

      // The table is placed at the vertical position below the title, with borders on all sides,
      // and is bookmarked under tocParent.
      XRTable table = new XRTable
                        {
                          BookmarkParent = tocParent,
                          Borders = BorderSide.All,
                          LocationF = new PointF(0, top),
                          WidthF = width,
                          HeightF = 18,
                          Padding = new PaddingInfo(2, 2, 0, 0),
                          TextAlignment = TextAlignment.MiddleLeft,
                          BackColor = Color.Blue,
                        };

      table.Rows.Add(tableRow);
      return table;
    }
      
    /// <summary>
    /// By default the data passes through unchanged. It runs before the emptiness check, so an
    /// override that removes every item turns the output into the no-data message.
    /// </summary>
    protected virtual IEnumerable<KeyValuePair<String, string>> PreUpdate(IEnumerable<KeyValuePair<String, string>> datas, float width)
    {
      return datas;
    }

    #region Classes

    /// <summary>
    /// Index 0 describes the key column (header font, Key, 30%); any other index gives the value
    /// column (content font, Value, 70%).
    /// </summary>
    internal class ColumnOption
    {
      internal ColumnOption(int index)
      {
        Alignment = TextAlignment.MiddleLeft;
        BorderSide = BorderSide.None;
        Font = index == 0 ? ReportFont.TableHeader : ReportFont.TableContent;
        PropertyName = index == 0 ? "Key" : "Value";
        WidthPercent = index == 0 ? 0.3F : 0.7F;
      }

      internal TextAlignment Alignment { get; set; }
      internal BorderSide BorderSide { get; set; }
      internal Font Font { get; set; }
      internal String PropertyName { get; set; }
      internal float WidthPercent { get; set; }
    }
    #endregion
    #region protected Dispose

    /// <summary>
    /// Releases the table band, then the detail report band, then the main band, and nulls each
    /// field so a second Dispose does not release them again.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_tableDetailBand != null)
      {
        _tableDetailBand.Dispose();
        _tableDetailBand = null;
      }
      if (_detailReportBand != null)
      {
        _detailReportBand.Dispose();
        _detailReportBand = null;
      }
      if (_mainDetailBand != null)
      {
        _mainDetailBand.Dispose();
        _mainDetailBand = null;
      }
      base.Dispose(disposing);
    }
    #endregion
  }

}
