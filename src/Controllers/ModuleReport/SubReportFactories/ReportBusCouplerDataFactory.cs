/*
 * Builds a printable sub-report that charts how much of a serial-line IO scanner device's +5V and
 * +24V bus power is used and how much remains. The factory's entity overload checks the entity's
 * type and, on a match, creates the nested report with the paper kind and orientation from the
 * page setup. The nested report gets IO bus data from the repository and creates a title band,
 * which also yields the table-of-contents title. When data exists, it places below the title a
 * full-stacked bar chart with one bar per supply, and an extra pair of bars for an expander when
 * present. Secondary X axes carry the amp figures as text rows under the bars.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    #region using directives

    using System.Drawing;
    using System.Globalization;

    using DevExpress.XtraCharts;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;

    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;

    using Utils;

    #endregion

    /// <summary>
    /// Exposes two Create overloads, and only the overload that takes an entity produces a report.
    /// </summary>
    public class ReportBusCouplerDataFactory : IReportFactory2
    {
        #region IReportFactory2 Members

        // ReSharper disable once UnusedParameter.Global
        public SombSubReport Create(
            IReportRepository reportRepository,
            PageSetup pageSetup,
            SubReport subReport,
            XRControl tocParent,
            float width,
            float height,
            int level,
            bool isFirstChild,
            out XRControl tocTitle)
        {
            // Without an entity there is nothing to chart, so this overload gives no sub-report
            // and no table-of-contents title.
            tocTitle = null;
            return null;
        }

        public SombSubReport Create(
            IReportRepository reportRepository,
            PageSetup pageSetup,
            SubReport subReport,
            XRControl tocParent,
            float width,
            float height,
            int level,
            bool isFirstChild,
            BaseEntity baseEntity,
            out XRControl tocTitle)
        {
            // The as-cast yields null both for a null entity and for any entity of another type.
            var serialLineIoScannerDeviceEntity = baseEntity as SerialLineIoScannerDeviceEntity;

            if (null == serialLineIoScannerDeviceEntity)
            {
                // Either way the caller gets no sub-report, and tocTitle must still be assigned
                // because it is an out parameter.
                tocTitle = null;
                return null;
            }

            // tocTitle is assigned inside the report constructor, which hands back the title
            // control it creates. KeepTogether asks the printing engine to keep the chart band on
            // one page.
            var report = new BusCouplerDataReport(
                reportRepository,
                serialLineIoScannerDeviceEntity,
                width,
                tocParent,
                out tocTitle,
                level)
                         {
                             PaperKind = pageSetup.PaperKind,
                             Landscape = pageSetup.IsLandscape,
                             KeepTogether = true
                         };

            // The report is handed back only as the source of a sub-report wrapper, ready to be
            // placed in a parent report.
            return new SombSubReport { ReportSource = report };
        }

        #endregion

        #region Nested type: BusCouplerDataReport

        // ReSharper disable once InconsistentNaming
        private class BusCouplerDataReport : SombReport
        {
            /// <summary>
            /// Key under which the two-colour palette is stored in the chart's palette repository
            /// and then selected as the active palette.
            /// </summary>
            private const string CustomPaletteName = "ioConsumptionPalette";
            /// <summary>
            /// Numeric X positions of the bars. Each used/available pair shares one position so the
            /// two series stack into a single bar. The header labels at 0.9 and 2.6 sit midway
            /// between each pair: (0.5 + 1.3) / 2 = 0.9 and (2.2 + 3.0) / 2 = 2.6.
            /// </summary>
            private const double PositionPower5V = 0.5d;
            private const double PositionPower24V = 1.3d;
            private const double PositionExpanderPower5V = 2.2d;
            private const double PositionExpanderPower24V = 3.0d;
            /// <summary>
            /// Y-axis label texts for the fractions 1, 0.75, 0.5, 0.25 and 0 of a full-stacked bar.
            /// </summary>
            private const string Pourcent100 = "100%";
            private const string Pourcent75 = "75%";
            private const string Pourcent50 = "50%";
            private const string Pourcent25 = "25%";
            private const string Pourcent0 = "0%";
            /// <summary>
            /// X-axis label texts, shared by the device bars and the expander bars.
            /// </summary>
            private const string Power5V = "+5V";
            private const string Power24V = "+24V";

            /// <summary>
            /// Stays null when the repository returns no bus data, because only CreateChart assigns
            /// it.
            /// </summary>
            private XRChart _ioConsumptionChart;

            internal BusCouplerDataReport(
                IReportRepository repository,
                SerialLineIoScannerDeviceEntity deviceEntity,
                float width,
                XRControl tocParent,
                out XRControl tocTitle,
                int level = 1)
            {
                // A null result is allowed, and then the report holds only the title band with no
                // chart.
                ReportIoBusData ioBusData = repository.GetIoBusData(deviceEntity);

                // Gives a title such as "Name (DeviceType)" for the band and the table of
                // contents.
                var detailBandTitle = string.Format("{0} ({1})", deviceEntity.Name, deviceEntity.DeviceTypeName);

                // Used only as the chart's top offset, so the chart starts where the title content
                // ends.
                float detailBandHeight = 0;

                var titleOptions = new TitleOptions(detailBandTitle, level, tocParent)
                {
                    WidthF = width
                };

                var titleBandOptions = new TitleBandOptions(titleOptions, true);

                // Creates the band with its title and returns the table-of-contents entry through
                // the constructor's own out parameter.
                Band detailBand = titleBandOptions.CreateBand(out tocTitle);

                if (null != ioBusData)
                {
                    // Read before the chart is added, so it is the title's height, not the height
                    // of the grown band.
                    detailBandHeight = detailBand.HeightF;

                    CreateChart(detailBand, ioBusData, detailBandHeight);
                }

                Bands.AddRange(new Band[] { detailBand });
            }

            /// <summary>
            /// Adds the consumption chart to the band at the given top offset and fills it with one
            /// stacked bar per supply. It then adds secondary X axes whose labels list used,
            /// available and supplied amps under each bar.
            /// </summary>
            private void CreateChart(Band detailBand, ReportIoBusData ioBusData, float top)
            {
                _ioConsumptionChart = new XRChart();

                // Becomes the series template view. Each series created in CreateSeries also sets
                // the full-stacked bar type itself.
                var fullStackedBarSeriesView = new FullStackedBarSeriesView();

                ((System.ComponentModel.ISupportInitialize)(_ioConsumptionChart)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesView)).BeginInit();

                // Added to the band inside the BeginInit/EndInit bracket, so the property changes
                // below apply as one batch.
                detailBand.Controls.AddRange(new XRControl[] { _ioConsumptionChart });

                // The appearance is set here, but the palette chosen next is replaced once the
                // custom palette is registered.
                _ioConsumptionChart.AppearanceNameSerializable = "Pastel Kit";

                _ioConsumptionChart.BackColor = Color.White;
                _ioConsumptionChart.BorderColor = Color.Black;

                _ioConsumptionChart.Borders = BorderSide.None;

                _ioConsumptionChart.EmptyChartText.Antialiasing = true;
                // Transparent text hides the chart's built-in messages for empty or too-small
                // charts in the printed page.
                _ioConsumptionChart.EmptyChartText.TextColor = Color.Transparent;

                _ioConsumptionChart.Legend.AlignmentVertical = LegendAlignmentVertical.Center;
                _ioConsumptionChart.Legend.Font = new System.Drawing.Font("Arial", 8F);

                // Fixed 50-unit left indent. The chart size below is fixed too and does not follow
                // the width passed to the report.
                _ioConsumptionChart.LocationFloat = new DevExpress.Utils.PointFloat(50F, top);

                _ioConsumptionChart.PaletteBaseColorNumber = 1;

                _ioConsumptionChart.PaletteName = "Apex";

                _ioConsumptionChart.SeriesSerializable = new Series[0];
                _ioConsumptionChart.SeriesTemplate.View = fullStackedBarSeriesView;

                _ioConsumptionChart.SizeF = new System.Drawing.SizeF(550F, 300F);

                _ioConsumptionChart.SmallChartText.TextColor = Color.Transparent;

                ((System.ComponentModel.ISupportInitialize)(fullStackedBarSeriesView)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(_ioConsumptionChart)).EndInit();

                // Green fills the "Used" segments and white the remaining ones. The label colours
                // passed with them keep the text readable on each fill.
                Color primaryColor = Color.FromArgb(79, 166, 0);
                Color secondaryColor = Color.White;

                var palette = new Palette(CustomPaletteName)
                    {
                        new PaletteEntry(primaryColor),
                        new PaletteEntry(secondaryColor)
                    };

                // After clearing, the repository holds only the custom palette, and the active
                // palette name is set only once that palette is registered.
                _ioConsumptionChart.PaletteRepository.Clear();

                _ioConsumptionChart.PaletteRepository.Add(CustomPaletteName, palette);

                _ioConsumptionChart.PaletteName = CustomPaletteName;

                _ioConsumptionChart.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;

                _ioConsumptionChart.BackColor = Color.White;

                // This series and the next share the +5V position, so they form one bar. Full
                // stacking scales each bar to 100%, so used 30 and available 70 draw segments of
                // 30% and 70%.
                Series series1 = CreateSeries(
                    PositionPower5V,
                    "Used",
                    ioBusData.Power5VUsedPercent,
                    primaryColor,
                    secondaryColor);

                Series series2 = CreateSeries(
                    PositionPower5V,
                    "Available",
                    ioBusData.Power5VAvailablePercent,
                    secondaryColor,
                    Color.Black);

                Series series3 = CreateSeries(
                    PositionPower24V,
                    "Used",
                    ioBusData.Power24VUsedPercent,
                    primaryColor,
                    secondaryColor);

                Series series4 = CreateSeries(
                    PositionPower24V,
                    "Free",
                    ioBusData.Power24VAvailablePercent,
                    secondaryColor,
                    Color.Black);

                _ioConsumptionChart.Series.AddRange(new[] { series1, series2, series3, series4 });

                // An expander adds a second pair of bars at 2.2 and 3.0, using the same colour
                // scheme as the device bars.
                if (ioBusData.IsExpanderAvailable)
                {
                    Series series5 = CreateSeries(
                        PositionExpanderPower5V,
                        "Used",
                        ioBusData.ExpanderPower5VUsedPercent,
                        primaryColor,
                        secondaryColor);

                    Series series6 = CreateSeries(
                        PositionExpanderPower5V,
                        "Available",
                        ioBusData.ExpanderPower5VAvailablePercent,
                        secondaryColor,
                        Color.Black);

                    Series series7 = CreateSeries(
                        PositionExpanderPower24V,
                        "Used",
                        ioBusData.ExpanderPower24VUsedPercent,
                        primaryColor,
                        secondaryColor);

                    Series series8 = CreateSeries(
                        PositionExpanderPower24V,
                        "Free",
                        ioBusData.ExpanderPower24VAvailablePercent,
                        secondaryColor,
                        Color.Black);

                    _ioConsumptionChart.Series.AddRange(new[] { series5, series6, series7, series8 });
                }

                // The cast guards the axis setup. If the diagram is not an XYDiagram, the bars are
                // drawn without percent labels or amp rows.
                var diagram = _ioConsumptionChart.Diagram as XYDiagram;

                if (null != diagram)
                {
                    diagram.DefaultPane.BackColor = Color.Transparent;
                    diagram.DefaultPane.FillStyle.FillMode = FillMode.Solid;

                    // Full-stacked values run from 0 to 1, so these labels print the fractions as
                    // percentages.
                    diagram.AxisY.CustomLabels.AddRange(
                        new[]
                            {
                                new CustomAxisLabel { AxisValue = 1, Name = Pourcent100 },
                                new CustomAxisLabel { AxisValue = 0.75, Name = Pourcent75 },
                                new CustomAxisLabel { AxisValue = 0.5, Name = Pourcent50 },
                                new CustomAxisLabel { AxisValue = 0.25, Name = Pourcent25 },
                                new CustomAxisLabel { AxisValue = 0, Name = Pourcent0 }
                            });

                    diagram.AxisY.GridLines.LineStyle.DashStyle = DashStyle.Dot;

                    // A zero margin keeps 0% and 100% exactly at the plot edges.
                    diagram.AxisY.WholeRange.SideMarginsValue = 0;
                    diagram.AxisY.Color = Color.Transparent;

                    diagram.AxisX.CustomLabels.AddRange(
                        new[]
                            {
                                new CustomAxisLabel { AxisValue = PositionPower5V, Name = Power5V },
                                new CustomAxisLabel { AxisValue = PositionPower24V, Name = Power24V },
                                new CustomAxisLabel { AxisValue = PositionExpanderPower5V, Name = Power5V },
                                new CustomAxisLabel { AxisValue = PositionExpanderPower24V, Name = Power24V }
                            });

                    // Far alignment moves the voltage labels to the opposite side from the amp
                    // rows, which the label axes place Near.
                    diagram.AxisX.Alignment = AxisAlignment.Far;
                    diagram.AxisX.Color = Color.Transparent;

                    // The margin equals the first bar's position, which leaves space to the left
                    // of the +5V bar.
                    diagram.AxisX.WholeRange.SideMarginsValue = PositionPower5V;

                    // Device +5V and +24V axis
                    var axisDeviceTitle = new SecondaryAxisX("axisDeviceTitle") { Color = Color.Transparent };

                    // The range is fixed from the first bar to the last bar shown, the same rule
                    // CreateLabelAxis uses. This keeps every secondary axis's labels under the
                    // matching bars.
                    axisDeviceTitle.WholeRange.SideMarginsValue = PositionPower5V;

                    axisDeviceTitle.WholeRange.Auto = false;
                    axisDeviceTitle.WholeRange.MinValue = PositionPower5V;
                    axisDeviceTitle.WholeRange.MaxValue = ioBusData.IsExpanderAvailable
                                                              ? PositionExpanderPower24V
                                                              : PositionPower24V;

                    // 0.9 is midway between the +5V and +24V bars, which centres the controller
                    // header under the device pair.
                    axisDeviceTitle.CustomLabels.Add(
                        new CustomAxisLabel
                        {
                            AxisValue = 0.9d,
                            Name =
                                LocalizationResources.MainControllerHeader
                        });

                    // The secondary axes are added in this order: title, used, available,
                    // supplied.
                    diagram.SecondaryAxesX.Add(axisDeviceTitle);

                    // Row of total consumption per supply, for example "320" under +5V.
                    SecondaryAxisX axisUsed = CreateLabelAxis(
                        ioBusData,
                        "axisUsed",
                        LocalizationResources.UsedAmpsHeader,
                        ioBusData.Power5VTotalConsumption,
                        ioBusData.Power24VTotalConsumption);

                    diagram.SecondaryAxesX.Add(axisUsed);

                    // Available amps are capacity minus consumption, so a capacity of 500 with 320
                    // consumed prints "180". This integer subtraction goes negative when
                    // consumption exceeds capacity.
                    SecondaryAxisX axisAvailable = CreateLabelAxis(
                        ioBusData,
                        "axisAvailable",
                        LocalizationResources.AvailAmpsHeader,
                        ioBusData.Power5VCapacities - ioBusData.Power5VTotalConsumption,
                        ioBusData.Power24VCapacities - ioBusData.Power24VTotalConsumption);

                    diagram.SecondaryAxesX.Add(axisAvailable);

                    // The supplied row shows the raw capacities.
                    SecondaryAxisX axisSupplied = CreateLabelAxis(
                        ioBusData,
                        "axisSupplied",
                        LocalizationResources.SuppliedAmpsHeader,
                        ioBusData.Power5VCapacities,
                        ioBusData.Power24VCapacities);

                    diagram.SecondaryAxesX.Add(axisSupplied);

                    // The expander values are appended to the axes already added. No new axis is
                    // created, so each row keeps one header and gains two more values.
                    if (ioBusData.IsExpanderAvailable)
                    {
                        // Expander Bus +5V and +24V axis
                        axisDeviceTitle.CustomLabels.Add(
                            new CustomAxisLabel
                            {
                                AxisValue =
                                    2.6d,
                                Name =
                                    LocalizationResources.ExtenderHeader
                            });

                        // Expander consumption values are placed at the expander bar positions and
                        // printed with invariant formatting, like the device values.
                        axisUsed.CustomLabels.AddRange(
                            new[]
                        {
                            new CustomAxisLabel
                            {
                                AxisValue = PositionExpanderPower5V,
                                Name = ioBusData.ExpanderPower5VTotalConsumption.ToString(CultureInfo.InvariantCulture)
                            },
                            new CustomAxisLabel
                            {
                                AxisValue = PositionExpanderPower24V,
                                Name =
                                    ioBusData.ExpanderPower24VTotalConsumption.ToString(CultureInfo.InvariantCulture)
                            }
                        });

                        // Same capacity-minus-consumption rule as the device row. For example,
                        // 1000 capacity with 250 consumed prints "750".
                        axisAvailable.CustomLabels.AddRange(
                            new[]
                        {
                            new CustomAxisLabel
                            {
                                AxisValue = PositionExpanderPower5V,
                                Name =
                                    (ioBusData.ExpanderPower5VCapacities
                                     - ioBusData.ExpanderPower5VTotalConsumption).ToString(CultureInfo.InvariantCulture)
                            },
                            new CustomAxisLabel
                            {
                                AxisValue = PositionExpanderPower24V,
                                Name =
                                    (ioBusData.ExpanderPower24VCapacities
                                     - ioBusData.ExpanderPower24VTotalConsumption).ToString(CultureInfo.InvariantCulture)
                            }
                        });

                        // The expander capacities complete the supplied row.
                        axisSupplied.CustomLabels.AddRange(
                            new[]
                            {
                                new CustomAxisLabel
                                {
                                    AxisValue = PositionExpanderPower5V,
                                    Name = ioBusData.ExpanderPower5VCapacities.ToString(CultureInfo.InvariantCulture)
                                },
                                new CustomAxisLabel
                                {
                                    AxisValue = PositionExpanderPower24V,
                                    Name =
                                        ioBusData.ExpanderPower24VCapacities.ToString(CultureInfo.InvariantCulture)
                                }
                            });
                    }
                }
            }

            /// <summary>
            /// Returns a transparent secondary X axis used only as a row of text. It puts the
            /// header at 0 and the two given amp values under the device bars, and its range
            /// matches the title axis so the values line up with the bars.
            /// </summary>
            private static SecondaryAxisX CreateLabelAxis(
                ReportIoBusData ioBusData,
                string axisId,
                string axisHeader,
                int power5V,
                int power24V)
            {
                var axis = new SecondaryAxisX(axisId)
                           {
                               Color = Color.Transparent,
                               Alignment = AxisAlignment.Near
                           };

                // With its minimum at 0.5, a side margin of 0.5 widens the shown range down to 0,
                // which leaves room for the header label placed at 0.
                axis.WholeRange.SideMarginsValue = PositionPower5V;

                axis.WholeRange.Auto = false;
                axis.WholeRange.MinValue = PositionPower5V;
                // The maximum reaches the expander's +24V bar only when an expander exists.
                // Otherwise it stops at the device's +24V bar.
                axis.WholeRange.MaxValue = ioBusData.IsExpanderAvailable
                                               ? PositionExpanderPower24V
                                               : PositionPower24V;

                // Invariant culture keeps the integers free of culture-specific formatting in the
                // printed values.
                axis.CustomLabels.AddRange(
                    new[]
                        {
                            new CustomAxisLabel { AxisValue = 0, Name = axisHeader },
                            new CustomAxisLabel
                            {
                                AxisValue = PositionPower5V, Name = power5V.ToString(CultureInfo.InvariantCulture)
                            },
                            new CustomAxisLabel
                            {
                                AxisValue = PositionPower24V, Name = power24V.ToString(CultureInfo.InvariantCulture)
                            }
                        });

                return axis;
            }

            /// <summary>
            /// Returns a series with a single point at the given X position. Series that share a
            /// position stack into one full-height bar, and the colours set the segment fill and
            /// the label text.
            /// </summary>
            private Series CreateSeries(
                double argument,
                string seriesName,
                int value,
                System.Drawing.Color backGroundColor,
                System.Drawing.Color fontColor)
            {
                // The view type is set on each series as well as on the template, so every series
                // carries the full-stacked view.
                var series = new Series(seriesName, ViewType.FullStackedBar);

                series.Points.Add(new SeriesPoint(argument, value));
                // A numerical scale places the point at the double position itself, so the bars
                // keep the spacing of the position constants instead of being treated as
                // categories.
                series.ArgumentScaleType = ScaleType.Numerical;

                // The cast guards the colour setup. If the view is not a stacked bar view, the
                // segment keeps its palette colour.
                var stackedBarView = series.View as StackedBarSeriesView;

                if (null != stackedBarView)
                {
                    stackedBarView.Color = backGroundColor;

                    stackedBarView.FillStyle.FillMode = FillMode.Solid;
                }

                series.Label.PointOptions.ValueNumericOptions.Format = NumericFormat.Percent;
                // VP is the point's share of its stack, so used 30 with available 70 shows "30%".
                series.Label.TextPattern = "{VP:0%}";
                series.Label.BackColor = Color.Transparent;
                series.Label.Border.Visibility = DevExpress.Utils.DefaultBoolean.False;
                // Labels that would overlap are hidden, which drops the text on very thin segments
                // rather than overprinting it.
                series.Label.ResolveOverlappingMode = ResolveOverlappingMode.HideOverlapped;
                series.Label.ResolveOverlappingMinIndent = 10;
                // The white text goes on green used segments and the black text on white remaining
                // segments, following the pairs passed by CreateChart.
                series.Label.TextColor = fontColor;

                return series;
            }
        }

        #endregion
    }
}
