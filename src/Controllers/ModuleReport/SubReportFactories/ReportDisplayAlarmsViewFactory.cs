/*
 * Builds the alarms-viewer section of a project report. Create first checks the current project's
 * display configuration for alarm bits and an alarms-viewer page. When any of these is missing, it
 * returns null along with a null table-of-contents title. Otherwise it builds a nested
 * DisplayAlarmsViewReport, copies the page setup's paper kind and orientation onto it and wraps it
 * in a SombSubReport. The nested report reads its own data from the repository and lays out a
 * heading with an optional page picture, then the page-information and alarms tables. It disposes
 * that data when it is disposed.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using DevExpress.XtraPrinting;
    using TextAlignment = DevExpress.XtraPrinting.TextAlignment;
    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
    using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;

    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

    using ReportTool;
    using Utils;
    using Utils.Builders;

    #endregion

    /// <summary>
    /// Factory that create an report
    /// </summary>
    internal class ReportDisplayAlarmsViewFactory : IReportFactory
    {
        #region Methods

        /// <summary>
        /// Create the report for the display alarms view
        /// </summary>
        /// <param name="subReport"></param>
        /// <returns></returns>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // Check if page exist
            KP_Application application = SoMachineBasicContext.Instance.CurrentProject.DisplayConfiguration;
            // Each of the three guards below assigns tocTitle before returning, as the out
            // parameter requires, so the caller gets null for both the sub-report and the title
            // whenever the section is skipped.
            if (application == null)
            {
                tocTitle = null;
                return null;
            }
            if (application.AlarmBits == null)
            {
                tocTitle = null;
                return null;
            }
            // Only the existence of a page built from the alarms-viewer template matters here; if
            // several match, the first is taken, and the page object itself is not passed on.
            KP_Page page = application.Pages.FirstOrDefault(p => p.TemplateId == TemplateType.PredefinedPagesAlarmsViewer);
            if (page == null)
            {
                tocTitle = null;
                return null;
            }

            // Only width and level shape the layout; the page setup is applied afterwards through
            // the initializer, and tocTitle is set by the report's constructor.
            var alarmsView = new DisplayAlarmsViewReport(reportRepository, width, level, tocParent, out tocTitle)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape
            };
            return new SombSubReport { ReportSource = alarmsView };
        }

        #endregion

        #region Reports
        /// <summary>
        /// Report whose bands are all added in the constructor, in display order: the heading,
        /// then, when data exists, page information, an optional no-data label and the alarms
        /// table.
        /// </summary>
        private class DisplayAlarmsViewReport : SombReport
        {
            private ReportDisplayAlarmsData Data
            {
                get;
                set;
            }

            public DisplayAlarmsViewReport(IReportRepository reportRepository, float width, int level, XRControl tocParent, out XRControl tocTitle)
            {
                // Supress default margin
                Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
                Version = KReport.Version;

                // Build a title
                this.Data = reportRepository.GetDisplayAlarms();
                // The page picture is built only when Data is set; otherwise the heading has the
                // title alone.
                ImageFromPathBuilder picture = Data != null ? new ImageFromPathBuilder(Data.Page.ImagePath) : null;
                PictureBoxBuilder screenPicture = picture != null ? new PictureBoxBuilder(picture, new Rect(new Point(0, 25.5), new Size(22, 22)), ImageSizeMode.ZoomImage, BorderSide.None) : null;
                // The title width is the available width minus 26, so a width of 500 gives a title
                // 474 wide.
                TitleBuilder title = new TitleBuilder(LocalizationResources.SetupAppAlarmVizu, (uint)level, 20f, width - 26f, tocParent, true, true, true);
                // With no data there is no picture builder, so the flow layout holds the title
                // alone.
                HorizontalFlowLayoutBuilder layout = new HorizontalFlowLayoutBuilder(screenPicture != null ? new AbstractXrControlBuilder[] { screenPicture, title } : new AbstractXrControlBuilder[] { title }, width);
                DetailBandBuilder detail = new DetailBandBuilder(layout);
                DetailBand detailBand = detail.CreateDetailBand();
                // tocTitle is taken from the heading before the data check, so the out parameter
                // is set even when no tables follow.
                tocTitle = title.GetTableOfContent();
                Bands.AddRange(new[] { detailBand });

                // Every table depends on Data, so without it the report consists of the heading
                // band only.
                if (Data != null)
                {

                    // Build the page information table
                    int level2 = 0;
                    // Key/value table of the alarms page's properties, at level 0.
                    var keyValue = new TableBandOptions
                        {
                            Level = level2,
                            Values = (Data.Page).ToPageInfos(),
                            FormatOptions = CellFormatOptions.KeyValueFormatOptions,
                        };
                    var keyValueData = keyValue.CreateBand(width);
                    Bands.AddRange(new[] { keyValueData });

                    // ToArray materializes the rows once, so the emptiness check and the table use
                    // the same set.
                    var items = Data.ToValues().ToArray();
                    // With no rows, a no-data label is added in its own detail report band at
                    // level 1, and the alarms table below is still built, at level 2; with rows,
                    // the table gets level 1.
                    if (items.Length == 0)
                    { 
                        // Empty Data
                        var label = new LabelBuilder(LocalizationResources.NoDataDefine, width);
                        var detailBandBuilder = new DetailBandBuilder(new[] { label });
                        var detailBandContainerBuilder = new DetailReportBandBuilder(++level2, detailBandBuilder);
                        var detailBandContainer = detailBandContainerBuilder.CreateDetailReportBand();
                        Bands.AddRange(new[] { detailBandContainer });
                    }

                    // Build the alarms table
                    TableBandOptions content = new TableBandOptions
                    {
                        Level = ++level2,
                        Values = items,
                        FormatOptions = new List<CellFormatOptions> { 
                            new CellFormatOptions { Alignment = TextAlignment.MiddleLeft,Header = LocalizationResources.Variable,Width= KReport.KeyColumnFixedWidth,PropertyName = "Variable" },
                            new CellFormatOptions { Alignment = TextAlignment.MiddleLeft,Header = LocalizationResources.Symbol,Width=120,PropertyName  = "Symbol" },
                            new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Header = LocalizationResources.TextOnWithColon, Width = 120, PropertyName  = "AlarmText" },
                            new CellFormatOptions { Alignment = TextAlignment.MiddleLeft, Header = LocalizationResources.Comment,  WidthPercent = 1, PropertyName = "Comment" }
                        }
                    };
                    // Four columns: the first uses the fixed key column width, the next two are
                    // 120 each, and Comment is sized through WidthPercent instead of a fixed
                    // width.
                    SombDetailReportBand contentData = content.CreateBand(width);
                    Bands.AddRange(new[] { contentData });
                }
            }

            /// <summary>
            /// Data belongs to this report and is disposed with it only when disposing is true;
            /// base.Dispose is then called.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (Data!=null)
                    {
                        Data.Dispose();
                    }
                }
                base.Dispose(disposing);
            }

        }
        #endregion
    }
}
