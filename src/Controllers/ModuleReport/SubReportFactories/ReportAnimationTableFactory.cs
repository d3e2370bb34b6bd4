/*
 * Builds the animation table section of a module report. The factory reads every animation table
 * record from the repository. If there are none, it returns null with no table-of-contents title.
 * Otherwise it wraps a nested report in a sub-report that carries the page's paper kind and
 * orientation. The nested report adds one section title band, whose control is handed back as the
 * TOC title, and then one detail band per watch list. Each detail band holds the list's own title,
 * a five-column table of its items and a label with the empty-list text. The nested report keeps
 * the record array and disposes each record when it is disposed.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using JaldeMex.Automation.SoMachineBasic.ReportTool;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Linq;

    /// <summary>
    /// Turns repository animation table data into an optional sub-report, so a caller may get null
    /// for this section.
    /// </summary>
    public class ReportAnimationTableFactory : IReportFactory
    {
        #region IReportFactory Members

        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, DevExpress.XtraReports.UI.XRControl tocParent, float width, float height, int level, bool isFirstChild, out DevExpress.XtraReports.UI.XRControl tocTitle)
        {
            // Materialized once, so the emptiness check, the table building and the later disposal
            // all work on the same array.
            ReportAnimationTableData[] datas = reportRepository.GetAnimationTableData().ToArray();

            // With no records, no report is built: the caller gets a null sub-report and a null
            // TOC title, and nothing will dispose records.
            if (datas.Length == 0)
            {
                tocTitle = null;
                return null;
            }
            else
            {
                // The constructor sets tocTitle through its out parameter, so the factory's TOC
                // title is the control of the section title band built inside.
                AnimationTableReport report = new AnimationTableReport(datas, tocParent, width, out tocTitle)
                {
                    PaperKind = pageSetup.PaperKind,
                    Landscape = pageSetup.IsLandscape
                };

                return new SombSubReport()
                {
                    ReportSource = report
                };
            }
        }

        #endregion IReportFactory Members

        #region Private classes

        /// <summary>
        /// Report with one section title followed by one detail band per watch list, in array
        /// order.
        /// </summary>
        private class AnimationTableReport : SombReport
        {
            #region Const

            /// <summary>
            /// Fixed column widths: Used and Trace both use UsedSize, Address uses AddressSize, and
            /// Symbol uses a literal 100, so SymbolSize is not used by the table.
            /// </summary>
            private const int UsedSize = 63;
            private const int AddressSize = 62;
            private const int SymbolSize = 51;

            #endregion Const

            #region Properties

            /// <summary>
            /// Gets or sets the watch list.
            /// </summary>
            /// <value>The watch list.</value>
            private ReportAnimationTableData[] WatchList { get; set; }

            #endregion Properties

            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="AnimationTableReport"/> class.
            /// </summary>
            /// <param name="datas">The animation tables.</param>
            /// <param name="tocParent">The table of contents parent.</param>
            /// <param name="width">The width.</param>
            /// <param name="tocTitle">The table of contents title.</param>
            public AnimationTableReport(ReportAnimationTableData[] datas, DevExpress.XtraReports.UI.XRControl tocParent, float width, out DevExpress.XtraReports.UI.XRControl tocTitle)
            {
                // Stored only so Dispose can release every record the report was built from.
                this.WatchList = datas;

                // Section title built with 1, where each watch list title uses 2; it sits 5 units
                // from the top, spans the full width and hangs under the caller's tocParent.
                TitleOptions titleOptions = new TitleOptions(LocalizationResources.AnimationTable, 1, tocParent, true, false) { TopF = 5.0F, WidthF = width };
                TitleBandOptions titleBandOptions = new TitleBandOptions(titleOptions, true);
                // The title control returned here becomes the parent of every watch list title, so
                // the lists nest under this section in the TOC.
                var titleBand = titleBandOptions.CreateBand(out tocTitle);
                this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] { titleBand });

                // Gives each watch list its own detail band Level in array order: the first list
                // gets 0, the second 1, and so on, which keeps the printed order equal to the data
                // order.
                int level = 0;

                foreach (var watchList in datas)
                {
                    this.CreateWatchListTable(width, level, tocTitle, watchList);

                    level++;
                }
            }

            #endregion Constructor

            #region Methods

            /// <summary>
            /// Creates the watch list table.
            /// </summary>
            /// <param name="width">The width.</param>
            /// <param name="levelBand">The level band.</param>
            /// <param name="tocParent">The table of contents parent.</param>
            /// <param name="data">The single watch list.</param>
            private void CreateWatchListTable(float width, int levelBand, DevExpress.XtraReports.UI.XRControl tocParent, ReportAnimationTableData data)
            {
                // Watch list title placed under the section title control passed in as tocParent.
                TitleOptions titleOptions = new TitleOptions(data.Title, 2, tocParent, true, false)
                {
                    WidthF = width
                };
                // Empty-list label, offset 33 units down so it is placed below the title.
                LabelOptions labelOptions = new LabelOptions(LocalizationResources.ThisWatchListIsEmpty)
                {
                    TopF = 33f,
                    WidthF = width
                };
                // The table binds data.Items, and each PropertyName must match a property of the
                // item type. Fixed widths add up to 63 + 63 + 62 + 100 = 288, and Comment is sized
                // by WidthPercent 1.0 instead.
                TableBandOptions tableBandOptions = new TableBandOptions()
                {
                    Values = data.Items,
                    FormatOptions = new List<CellFormatOptions>
                    { 
                            new CellFormatOptions()
                            {
                                // Used, Trace and Symbol are centred, while Address and Comment
                                // are left aligned, and no column draws borders.
                                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                BorderSide = DevExpress.XtraPrinting.BorderSide.None,
                                Font = ReportFont.TableContent,
                                Header = LocalizationResources.Used,
                                PropertyName = "Used",
                                Width = UsedSize,
                            },
                            new CellFormatOptions()
                            {
                                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                BorderSide = DevExpress.XtraPrinting.BorderSide.None,
                                Font = ReportFont.TableContent,
                                Header = LocalizationResources.Trace,
                                PropertyName = "Trace",
                                Width = UsedSize,
                            },
                            new CellFormatOptions()
                            {
                                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                                BorderSide = DevExpress.XtraPrinting.BorderSide.None,
                                Font = ReportFont.TableContent,
                                Header = LocalizationResources.Address,
                                PropertyName = "Address",
                                Width = AddressSize,
                            },
                            new CellFormatOptions()
                            {
                                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                                BorderSide = DevExpress.XtraPrinting.BorderSide.None,
                                Font = ReportFont.TableContent,
                                Header = LocalizationResources.Symbol,
                                PropertyName = "Symbol",
                                Width = 100,
                            },
                            new CellFormatOptions()
                            {
                                Alignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft,
                                BorderSide = DevExpress.XtraPrinting.BorderSide.None,
                                Font = ReportFont.TableContent,
                                Header = LocalizationResources.Comment,
                                PropertyName = "Comment",
                                WidthPercent = 1.0f
                            }
                    }
                };

                DevExpress.XtraReports.UI.XRControl title;
                // BuildFrom gets the title, table and label options together, and its bands become
                // the content of one watch list; the title control it returns is not used
                // afterwards.
                var watchListTable = ReportControl.BuildFrom(width, false, titleOptions, tableBandOptions, labelOptions, out title);

                // Wrapper band with height 1, so its size comes from the bands placed inside it;
                // Level orders it among the other watch list bands.
                var watchListGroup = new SombDetailReportBand()
                {
                    Level = levelBand,
                    Height = 1
                };
                watchListGroup.Bands.AddRange(watchListTable);

                this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] { watchListGroup });
            }

            /// <summary>
            /// Disposes each stored record only on explicit disposal, then lets the base report
            /// release its own resources.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    foreach (ReportAnimationTableData obj in WatchList)
                    {
                        obj.Dispose();
                    }
                }
                base.Dispose(disposing);
            }

            #endregion Methods
        }

        #endregion Private classes
    }

}
