/*
 * Builds the memory-consumption section of a project report as a DevExpress sub-report made of
 * bands and bar charts. The factory creates a nested report whose constructor reads consumption
 * figures from the repository and the built state from the shared project context. It always adds
 * a title band with a status label. Only for a built project does it append four detail-report
 * bands, each holding one full-stacked bar chart built from a series array, a palette and an axis
 * caption. Each series holds a single value at argument 1, so all series of a chart stack into one
 * bar.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using System.Drawing;
using System.Drawing.Drawing2D;
using FillMode = DevExpress.XtraCharts.FillMode;
using XRChart = DevExpress.XtraReports.UI.XRChart;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    /// <summary>
    /// Factory used through IReportFactory; it produces the memory-consumption sub-report and hands
    /// back the table-of-contents entry created for its title.
    /// </summary>
    public class ReportMemoryConsumptionFactory : IReportFactory
    {
        /// <summary>
        /// Page size and orientation come from pageSetup, and tocTitle is filled by the nested
        /// report's constructor through its own out parameter.
        /// </summary>
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // KeepTogether is set on the nested report so its bands are kept together when the
            // page layout allows it.
            MemoryConsumptionDataReport report = new MemoryConsumptionDataReport(reportRepository, width, tocParent, out tocTitle, level)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape,
                KeepTogether = true
            };

            return new SombSubReport
            {
                ReportSource = report
            };
        }

        /// <summary>
        /// Report built entirely in its constructor; every helper below is static and returns fresh
        /// objects, so no state is shared between charts.
        /// </summary>
        private class MemoryConsumptionDataReport : SombReport
        {
            #region Constantes
            /// <summary>
            /// Size of every chart, in the report's layout units; the width does not follow the
            /// width passed to the constructor.
            /// </summary>
            private const float ChartHeight = 200;
            private const float ChartWidth = 550;
            /// <summary>
            /// These names label the Palette objects, but the chart builder registers and selects
            /// every palette under ProgramLinePaletteName.
            /// </summary>
            private const string ProgramLinePaletteName = "programLinePaletteName";
            private const string FastMemoryPaletteName = "fastMemoryPaletteName";
            private const string MainMemoryPaletteName = "mainMemoryPaletteName";
            #endregion Constantes

            #region Constructeur
            /// <summary>
            /// Band order matters: the title band is added first, then the chart bands in the order
            /// they should print.
            /// </summary>
            internal MemoryConsumptionDataReport(IReportRepository repository, float width, XRControl tocParent, out XRControl tocTitle, int level = 1)
            {
                ReportMemoryConsumption memoryConsumption = repository.GetMemoryConsumption();
                bool isBuilt = SoMachineBasicContext.Instance.CurrentProject.IsBuilt;
                // A built project gets the not-up-to-date text formatted with the last build time;
                // otherwise the errors-or-needs-compilation text is shown and no chart follows.
                string label = isBuilt ? string.Format(LocalizationResources.MemoryConsumptionNotUpToDate, SoMachineBasicContext.Instance.CurrentProject.LastBuildDateTime) : LocalizationResources.MemoryConsumptionErrorsOrNeedCompilation;
                // The nesting level is cast to uint for the title builder, which also receives
                // tocParent so the title is linked into the table of contents.
                TitleBuilder titleBuilder = new TitleBuilder(LocalizationResources.MemoryConsumption, (uint)level, 0f, width, tocParent, true, true, true);
                LabelBuilder labelBuilder = new LabelBuilder(label, 0f, width, TextAlignment.MiddleLeft, ReportFont.Normal, Color.Black);
                TitleBandBuilder titleBandBuilder = new TitleBandBuilder(titleBuilder, labelBuilder);

                DetailBand detailBand = titleBandBuilder.CreateDetailBand();
                // Keeps the title and status label on the same page as the chart detail reports
                // that follow.
                detailBand.KeepTogetherWithDetailReports = true;
                // The table-of-contents entry is only available after the title band has been
                // created, so it is read here rather than before.
                tocTitle = titleBandBuilder.TableOfContent;
                Bands.AddRange(new Band[] { detailBand });

                // Charts are added only for a built project; otherwise the section consists of the
                // title and label alone.
                if (isBuilt)
                {
                    SombDetailReportBand detailReportBandProgramLines = CreateChartDetailReportBand(SeriesProgramLines(memoryConsumption), ProgramLinePalette, LocalizationResources.MemoryConsumptionNumberLines);
                    SombDetailReportBand detailReportBandFastMemoryConsumed = CreateChartDetailReportBand(SeriesFastMemory(memoryConsumption), FastMemoryPalette, LocalizationResources.MemoryConsumptionFastMemory);
                    SombDetailReportBand detailReportBandProgramMemoryConsumed = CreateChartDetailReportBand(SeriesMainMemory(memoryConsumption), MainMemoryPalette, LocalizationResources.MemoryConsumptionMainMemory);
                    // The metadata chart reuses the two-entry program-line palette although it
                    // draws three series.
                    SombDetailReportBand detailReportBandMetadata = CreateChartDetailReportBand(SeriesMetadata(memoryConsumption), ProgramLinePalette, LocalizationResources.MemoryConsumptionMetadata);

                    // These bands print in this order: program lines, fast memory, main memory,
                    // metadata.
                    Bands.AddRange(new Band[] { detailReportBandProgramLines, detailReportBandFastMemoryConsumed, detailReportBandProgramMemoryConsumed, detailReportBandMetadata });
                }
            }
            #endregion Constructeur

            #region Color

            /// <summary>
            /// Shared colors: the same value is used both for a series' own color and for its
            /// palette entry, so a category keeps one color across charts.
            /// </summary>
            private static Color ColorUsed
            {
                get { return Color.FromArgb(159, 160, 164); }
            }

            private static Color ColorAvailable
            {
                get { return Color.White; }
            }

            private static Color ColorFastProgram
            {
                get { return Color.FromArgb(0, 155, 62); }
            }

            /// <summary>
            /// Also used for the mandatory metadata series, so both system-data categories look
            /// alike.
            /// </summary>
            private static Color ColorConfiguration
            {
                get { return Color.FromArgb(235, 91, 37); }
            }

            private static Color ColorProgramData
            {
                get { return Color.FromArgb(79, 166, 0); }
            }

            private static Color ColorObjectConfiguration
            {
                get { return Color.RoyalBlue; }
            }

            private static Color ColorSimpleObjects
            {
                get { return Color.FromArgb(47, 180, 233); }
            }

            private static Color ColorDisplay
            {
                get { return Color.FromArgb(255, 221, 0); }
            }

            #endregion Color

            #region Palettes

            /// <summary>
            /// Each getter builds a new Palette on every access, so each chart receives its own
            /// instance; the available color is always the first entry.
            /// </summary>
            private static Palette ProgramLinePalette
            {
                get
                {
                    Palette programLinesPalette = new Palette(ProgramLinePaletteName);
                    programLinesPalette.Add(new PaletteEntry(ColorAvailable));
                    programLinesPalette.Add(new PaletteEntry(ColorUsed));
                    return programLinesPalette;
                }
            }

            private static Palette FastMemoryPalette
            {
                get
                {
                    Palette fastMemory = new Palette(FastMemoryPaletteName);
                    fastMemory.Add(new PaletteEntry(ColorAvailable));
                    fastMemory.Add(new PaletteEntry(ColorConfiguration));
                    fastMemory.Add(new PaletteEntry(ColorFastProgram));
                    return fastMemory;
                }
            }

            private static Palette MainMemoryPalette
            {
                get
                {
                    Palette mainMemory = new Palette(MainMemoryPaletteName);
                    mainMemory.Add(new PaletteEntry(ColorAvailable));
                    mainMemory.Add(new PaletteEntry(ColorDisplay));
                    mainMemory.Add(new PaletteEntry(ColorSimpleObjects));
                    mainMemory.Add(new PaletteEntry(ColorObjectConfiguration));
                    mainMemory.Add(new PaletteEntry(ColorProgramData));
                    return mainMemory;
                }
            }

            #endregion Palettes

            /// <summary>
            /// Wraps one chart detail band in its own detail-report band so each chart becomes a
            /// separate band group in the parent report.
            /// </summary>
            private static SombDetailReportBand CreateChartDetailReportBand(Series[] series, Palette palette, string axisName)
            {
                SombDetailBand detailBandProgramLine = CreateChartAndDetailBand(palette, series, axisName);
                SombDetailReportBand detailReportBandProgramLines = new SombDetailReportBand();
                detailReportBandProgramLines.Bands.AddRange(new Band[] { detailBandProgramLine });
                return detailReportBandProgramLines;
            }

            /// <summary>
            /// Creates a one-point full-stacked series at argument 1 holding value. Because the bar
            /// is full-stacked, each series shows its share of the total: used 300 and available
            /// 700 give labels of 30.00% and 70.00% through the {VP:p2} pattern, while the legend
            /// shows the raw value, e.g. name, 300 and the unit.
            /// </summary>
            private static Series CreateSeries(string seriesName, string unit, long value, Color color, bool colorEach = true, FillMode fillMode = FillMode.Solid, HatchStyle hatchStyle = HatchStyle.Horizontal, Color? labelBackgroundColor = null, Color? labelForegroundColor = null)
            {
                Series series = new Series(seriesName, ViewType.FullStackedBar);
                series.Points.Add(new SeriesPoint(1, new double[] { value }));
                series.ArgumentScaleType = ScaleType.Numerical;

                // If the view is not a StackedBarSeriesView, all color and fill settings are
                // skipped and only the label settings below apply.
                StackedBarSeriesView view = series.View as StackedBarSeriesView;
                if (view != null)
                {
                    view.ColorEach = colorEach;
                    // Hatched series use black as the main view color and the series color as
                    // Color2, so the stripes and background mix black with the category color.
                    if (fillMode == FillMode.Hatch)
                    {
                        view.FillStyle.FillMode = fillMode;
                        view.Color = Color.Black;
                        // Options is read only after FillMode is set to Hatch so it holds hatch
                        // options; the cast is direct and throws on another type instead of
                        // yielding null.
                        HatchFillOptions hatchFillOptions = (HatchFillOptions)view.FillStyle.Options;
                        if (hatchFillOptions != null)
                        {
                            hatchFillOptions.Color2 = color;
                            hatchFillOptions.HatchStyle = hatchStyle;
                        }
                    }
                    else
                    {
                        // Solid series, such as every available series, simply take the given
                        // color.
                        view.Color = color;
                    }
                }
                series.Label.TextPattern = "{VP:p2}";
                // Labels default to white background and black text; available series pass a
                // transparent background.
                series.Label.BackColor = labelBackgroundColor ?? Color.White;
                series.Label.Border.Visibility = DevExpress.Utils.DefaultBoolean.False;
                // Labels that would overlap are hidden, so a very small segment may show no
                // percentage at all.
                series.Label.ResolveOverlappingMode = ResolveOverlappingMode.HideOverlapped;
                series.Label.ResolveOverlappingMinIndent = 10;
                series.Label.TextColor = labelForegroundColor ?? Color.Black;
                series.LegendTextPattern = "{S} {V} " + unit;
                return series;
            }

            /// <summary>
            /// Used lines are stacked first, hatched in grey, followed by the plain white available
            /// lines.
            /// </summary>
            private static Series[] SeriesProgramLines(ReportMemoryConsumption memoryConsumption)
            {
                Series seriesProgramLinesUsed = CreateSeries(LocalizationResources.MemoryConsumptionNumberLinesUsed, LocalizationResources.MemoryConsumptionLines, memoryConsumption.ProgramLinesUsed, ColorUsed, true, FillMode.Hatch, HatchStyle.ForwardDiagonal, Color.White, Color.Black);
                Series seriesProgramLinesAvailable = CreateSeries(LocalizationResources.MemoryConsumptionNumberLinesAvailable, LocalizationResources.MemoryConsumptionLines, memoryConsumption.ProgramLinesAvailable, ColorAvailable, labelBackgroundColor: Color.Transparent);
                return new[] { seriesProgramLinesUsed, seriesProgramLinesAvailable };
            }

            private static Series[] SeriesFastMemory(ReportMemoryConsumption memoryConsumption)
            {
                // Fast memory stacks program data, then system configuration data, then available
                // space, all in bytes.
                Series seriesFastProgram = CreateSeries(LocalizationResources.MemoryConsumptionFastProgramData, LocalizationResources.MemoryConsumptionBytes, memoryConsumption.FastProgramData, ColorFastProgram, true, FillMode.Hatch, HatchStyle.ForwardDiagonal, Color.White, Color.Black);
                Series seriesFastConfigurationSystem = CreateSeries(LocalizationResources.MemoryConsumptionFastSystemData, LocalizationResources.MemoryConsumptionBytes, memoryConsumption.FastConfigurationSystemData, ColorConfiguration, true, FillMode.Hatch, HatchStyle.Percent05, Color.White, Color.Black);
                Series seriesFastDataMemoryAvailable = CreateSeries(LocalizationResources.MemoryConsumptionDataMemAvail, LocalizationResources.MemoryConsumptionBytes, memoryConsumption.FastDataMemoryAvailable, ColorAvailable, labelBackgroundColor: Color.Transparent);
                return new[] { seriesFastProgram, seriesFastConfigurationSystem, seriesFastDataMemoryAvailable };
            }

            private static Series[] SeriesMainMemory(ReportMemoryConsumption memoryConsumption)
            {
                // Several figures are cast to long to fit CreateSeries' value parameter; the
                // series stack program data, object configuration, simple objects, display and
                // available memory.
                Series seriesProgramData = CreateSeries(LocalizationResources.MemoryConsumptionProgramData, LocalizationResources.MemoryConsumptionBytes, (long)memoryConsumption.ProgramData, ColorProgramData, true, FillMode.Hatch, HatchStyle.Horizontal, Color.White, Color.Black);
                Series seriesObjectConfiguration = CreateSeries(LocalizationResources.MemoryConsumptionObjectsConfiguration, LocalizationResources.MemoryConsumptionBytes, memoryConsumption.ObjectsConfiguration, ColorObjectConfiguration, true, FillMode.Hatch, HatchStyle.Vertical, Color.White, Color.Black);
                Series seriesSimpleObjects = CreateSeries(LocalizationResources.MemoryConsumptionSimpleObjects, LocalizationResources.MemoryConsumptionBytes, (long)memoryConsumption.SimpleObjects, ColorSimpleObjects, true, FillMode.Hatch, HatchStyle.ForwardDiagonal, Color.White, Color.Black);
                Series seriesDisplayConfiguration = CreateSeries(LocalizationResources.MemoryConsumptionDisplay, LocalizationResources.MemoryConsumptionBytes, (long)memoryConsumption.Display, ColorDisplay, true, FillMode.Hatch, HatchStyle.BackwardDiagonal, Color.White, Color.Black);
                Series seriesProgramMemoryAvailable = CreateSeries(LocalizationResources.MemoryConsumptionDataMemAvail, LocalizationResources.MemoryConsumptionBytes, (long)memoryConsumption.DataMemoryAvailable, ColorAvailable, labelBackgroundColor: Color.Transparent);
                return new[] { seriesProgramData, seriesObjectConfiguration, seriesSimpleObjects, seriesDisplayConfiguration, seriesProgramMemoryAvailable };
            }

            private static Series[] SeriesMetadata(ReportMemoryConsumption memoryConsumption)
            {
                Series seriesMetadataMandatory = CreateSeries(LocalizationResources.MemoryConsumptionFastSystemData, LocalizationResources.MemoryConsumptionBytes, (long)memoryConsumption.MetadataMandatory, ColorConfiguration, true, FillMode.Hatch, HatchStyle.Percent05, Color.White, Color.Black);
                // When metadata exceeds its limit, the used part is plotted as 0: with mandatory
                // 100, used 50 and available 850 the labels read 10.00%, 5.00% and 85.00%, but
                // with the flag set they become 10.53% and 89.47% of 950.
                Series seriesMetadataUsed = CreateSeries(LocalizationResources.MemoryConsumptionMetadataUsed, LocalizationResources.MemoryConsumptionBytes, memoryConsumption.MetadataExceeds ? 0 : (long)memoryConsumption.MetadataUsed, ColorUsed, true, FillMode.Hatch, HatchStyle.ForwardDiagonal, Color.White, Color.Black);
                Series seriesMetadataAvailable = CreateSeries(LocalizationResources.MemoryConsumptionMetadataAvailable, LocalizationResources.MemoryConsumptionBytes, (long)memoryConsumption.MetadataAvailable, ColorAvailable, labelBackgroundColor: Color.Transparent);
                return new[] { seriesMetadataMandatory, seriesMetadataUsed, seriesMetadataAvailable };
            }

            #region Graph and detail band

            /// <summary>
            /// Places one chart at the origin of a new detail band. Base styling is applied between
            /// BeginInit and EndInit. Afterwards, the palette, series and axis settings are applied
            /// to the initialized chart.
            /// </summary>
            private static SombDetailBand CreateChartAndDetailBand(Palette palette, Series[] series, string axisName)
            {
                FullStackedBarSeriesView statisticSerieView = new FullStackedBarSeriesView();
                XRChart chart = new XRChart();
                SombDetailBand detailBand = new SombDetailBand();

                chart.BeginInit();
                statisticSerieView.BeginInit();

                detailBand.Controls.AddRange(new XRControl[] { chart });

                // The appearance and the Apex palette set here are only initial values; the
                // palette is replaced after initialization.
                chart.AppearanceNameSerializable = "Pastel Kit";
                chart.BackColor = System.Drawing.Color.White;
                chart.Borders = DevExpress.XtraPrinting.BorderSide.None;
                chart.EmptyChartText.Antialiasing = true;
                chart.EmptyChartText.TextColor = System.Drawing.Color.Transparent;
                chart.Legend.AlignmentVertical = LegendAlignmentVertical.Center;
                chart.Legend.Font = new Font("Arial", 8);
                chart.LocationFloat = new DevExpress.Utils.PointFloat(0, 0);
                chart.PaletteBaseColorNumber = 1;
                chart.PaletteName = "Apex";
                // Starts with no series; the real series are added after EndInit.
                chart.SeriesSerializable = new Series[0];
                chart.SeriesTemplate.View = statisticSerieView;
                chart.SizeF = new System.Drawing.SizeF(ChartWidth, ChartHeight);
                chart.SmallChartText.TextColor = System.Drawing.Color.Transparent;

                statisticSerieView.EndInit();
                chart.EndInit();

                // Clearing the repository leaves only the supplied palette, registered under one
                // fixed key and then selected, so the key and not the Palette's own name decides
                // the lookup.
                chart.PaletteRepository.Clear();
                chart.PaletteRepository.Add(ProgramLinePaletteName, palette);
                chart.PaletteName = ProgramLinePaletteName;
                chart.BackColor = System.Drawing.Color.White;

                chart.Series.AddRange(series);

                // Diagram is read after the series are added; if it is not an XYDiagram, pane and
                // axis styling is skipped.
                XYDiagram diagram = chart.Diagram as XYDiagram;
                if (diagram != null)
                {
                    diagram.DefaultPane.BackColor = Color.Transparent;
                    diagram.DefaultPane.BorderVisible = false;
                    diagram.DefaultPane.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Solid;

                    // The single custom label sits at axis value 1, the argument of every series'
                    // point, so the bar is captioned with axisName.
                    diagram.AxisX.CustomLabels.AddRange(
                        new CustomAxisLabel[] { 
                            new CustomAxisLabel { AxisValue = 1, Name = axisName}}
                    );

                    // No line
                    diagram.AxisY.Color = Color.Transparent;
                    // No side margins, so the stacked segments fill the value range edge to edge.
                    diagram.AxisY.WholeRange.SideMarginsValue = 0;

                    diagram.AxisX.Color = Color.Transparent;
                    // Moves the argument axis, and so the caption, to the far side of the diagram.
                    diagram.AxisX.Alignment = AxisAlignment.Far;

                    // No line an no vertical axe
                    diagram.AxisY.Visibility = DevExpress.Utils.DefaultBoolean.False;
                    // The value axis and its grid are hidden; shares are read from the percentage
                    // labels instead.
                    diagram.AxisY.GridLines.Visible = false;
                }

                // The caller wraps this band in a detail-report band before adding it to the
                // report.
                return detailBand;
            }

            #endregion Graph and detail band
        }
    }
}
