/*
 * Builds the I/O bus sub-report for a PLC entity: a title band plus, when the repository returns
 * bus data, a full-stacked bar chart of +5V and +24V power use. Only the overload that takes a
 * BaseEntity produces a report; the other returns null. Each supply rail is drawn as two series,
 * used and available, that share one fixed numeric X position, so their sum fills the bar to 100%.
 * Expander bars are added only when IsExpanderAvailable is set. Secondary X axes use the same
 * positions to print rows of text under the bars: device titles and the used, available and
 * supplied amps.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.SubReportFactories
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using DevExpress.XtraCharts;
    using DevExpress.XtraReports.UI;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Report;
    using JaldeMex.Automation.SoMachineBasic.ReportTool;
    using Entities.PLCObjects;

    /// <summary>
    /// Both interfaces are implemented, but the entity-less Create builds nothing.
    /// </summary>
    public class ReportIoBusDataFactory : IReportFactory2, IReportFactory
    {
        #region IReportFactory Members

        /// <inheritdoc />
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, out XRControl tocTitle)
        {
            // Without an entity there is no PLC to read bus data from, so no sub-report is
            // produced.
            tocTitle = null;
            return null;
        }

        /// <inheritdoc />
        public SombSubReport Create(IReportRepository reportRepository, PageSetup pageSetup, SubReport subReport, XRControl tocParent, float width, float height, int level, bool isFirstChild, BaseEntity baseEntity, out XRControl tocTitle)
        {
            // A null entity, or any entity that is not a PlcEntity, yields no sub-report.
            var plcEntity = baseEntity as PlcEntity;
            if (plcEntity == null)
            {
                tocTitle = null;
                return null;
            }

            IoBusDataReport report = new IoBusDataReport(reportRepository, plcEntity, width, tocParent, out tocTitle, level)
            {
                PaperKind = pageSetup.PaperKind,
                Landscape = pageSetup.IsLandscape,
                KeepTogether = true
            };
            return new SombSubReport { ReportSource = report };
        }

        #endregion

        private class IoBusDataReport : SombReport
        {
            #region Constants

            /// <summary>
            /// The same name is the key in the chart's PaletteRepository and the value of
            /// PaletteName, so the two must match.
            /// </summary>
            private const string CustomPaletteName = "ioConsumptionPalette";
            /// <summary>
            /// These are the bar positions on the numeric argument axis: the main controller at 0.5
            /// and 1.3, the expander at 2.2 and 3. Axis labels use the same values so their text
            /// lines up under the bars.
            /// </summary>
            private const double PositionPower5V = 0.5;
            private const double PositionPower24V = 1.3;
            private const double PositionExpanderPower5V = 2.2;
            private const double PositionExpanderPower24V = 3;
            private const string Pourcent100 = "100%";
            private const string Pourcent75 = "75%";
            private const string Pourcent50 = "50%";
            private const string Pourcent25 = "25%";
            private const string Pourcent0 = "0%";
            private const string Power5V = "+5V";
            private const string Power24V = "+24V";

            #endregion
            #region Members

            /// <summary>
            /// Assigned in CreateChart, so it stays null when the repository returns no bus data.
            /// </summary>
            private XRChart _ioConsumptionChart;

            #endregion

            internal IoBusDataReport(IReportRepository repository, PlcEntity plEntity, float width, XRControl tocParent, out XRControl tocTitle, int level = 1)
            {
                // If this returns null, the report contains only the title band.
                var ioBusData = repository.GetIoBusData(plEntity);

                float top = 0;
                var titleOptions = new TitleOptions(LocalizationResources.lblIOBus, level, tocParent, true, false) { WidthF = width };
                var titleBandOptions = new TitleBandOptions(titleOptions, true);
                Band detailBand = titleBandOptions.CreateBand(out tocTitle);

                if (ioBusData != null)
                {
                    // The band's height at this point, right after the title was created, is used
                    // as the chart's top, so the chart sits below the title.
                    top = detailBand.HeightF;
                    CreateChart(detailBand, ioBusData, top);
                }

                this.Bands.AddRange(new Band[] { detailBand });
            }

            private void CreateChart(Band detailBand, ReportIoBusData ioBusData, float top)
            {
                // BeginInit/EndInit bracket the batch of property settings on the chart and the
                // series view template.
                this._ioConsumptionChart = new XRChart();
                FullStackedBarSeriesView stackedBarSeriesView = new FullStackedBarSeriesView();
                ((System.ComponentModel.ISupportInitialize)(this._ioConsumptionChart)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(stackedBarSeriesView)).BeginInit();
                detailBand.Controls.AddRange(new XRControl[] { this._ioConsumptionChart });
                // _ioConsumptionChart
                this._ioConsumptionChart.AppearanceNameSerializable = "Pastel Kit";
                this._ioConsumptionChart.BackColor = Color.White;
                this._ioConsumptionChart.BorderColor = Color.Black;
                this._ioConsumptionChart.Borders = DevExpress.XtraPrinting.BorderSide.None;
                this._ioConsumptionChart.EmptyChartText.Antialiasing = true;
                this._ioConsumptionChart.EmptyChartText.TextColor = Color.Transparent;
                this._ioConsumptionChart.Legend.AlignmentVertical = LegendAlignmentVertical.Center;
                this._ioConsumptionChart.Legend.Font = new Font("Arial", 8);
                this._ioConsumptionChart.LocationFloat = new DevExpress.Utils.PointFloat(50, top);
                this._ioConsumptionChart.PaletteBaseColorNumber = 1;
                this._ioConsumptionChart.PaletteName = "Apex";
                // The chart starts with no series; they are added in code once the palette is in
                // place.
                this._ioConsumptionChart.SeriesSerializable = new Series[] { };
                this._ioConsumptionChart.SeriesTemplate.View = stackedBarSeriesView;
                this._ioConsumptionChart.SizeF = new SizeF(550F, 300F);
                this._ioConsumptionChart.SmallChartText.TextColor = Color.Transparent;

                ((System.ComponentModel.ISupportInitialize)(stackedBarSeriesView)).EndInit();
                ((System.ComponentModel.ISupportInitialize)(this._ioConsumptionChart)).EndInit();

                Color usedColor = Color.FromArgb(79, 166 ,0);
                Color availableColor = Color.White;
                // The palette has two entries, in order: used green, then available white.
                Palette customPalette = new Palette(CustomPaletteName) { new PaletteEntry(usedColor), new PaletteEntry(availableColor) };

                // Clearing the repository leaves the custom palette as the only one, and the chart
                // then selects it by name.
                this._ioConsumptionChart.PaletteRepository.Clear();
                this._ioConsumptionChart.PaletteRepository.Add(CustomPaletteName, customPalette);
                this._ioConsumptionChart.PaletteName = CustomPaletteName;

                // The legend is hidden because each segment carries its own percentage label and
                // the axes carry the names.
                this._ioConsumptionChart.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
                this._ioConsumptionChart.BackColor = Color.White;

                // Each rail gets a used and an available series at the same argument, which the
                // full-stacked view normalizes. For example, values 30 and 70 appear as 30% and
                // 70% segments of one bar.
                Series series5V = this.CreateSeries(PositionPower5V, "Used", ioBusData.Power5VUsedPercent, usedColor, Color.White);
                Series series5VFree = this.CreateSeries(PositionPower5V, "Available", ioBusData.Power5VAvailablePercent, availableColor, Color.Black);
                Series series24V = this.CreateSeries(PositionPower24V, "Used", ioBusData.Power24VUsedPercent, usedColor, Color.White);
                Series series24VFree = this.CreateSeries(PositionPower24V, "Free", ioBusData.Power24VAvailablePercent, availableColor, Color.Black);

                this._ioConsumptionChart.Series.AddRange(new[] { series5V, series5VFree, series24V, series24VFree });

                // Expander bars at 2.2 and 3 exist only when an expander is present.
                if (ioBusData.IsExpanderAvailable)
                {
                    Series series5VExpander = this.CreateSeries(PositionExpanderPower5V, "Used", ioBusData.ExpanderPower5VUsedPercent, usedColor, Color.White);
                    Series series5VExpanderFree = this.CreateSeries(PositionExpanderPower5V, "Available", ioBusData.ExpanderPower5VAvailablePercent, availableColor, Color.Black);
                    Series series24VExpander = this.CreateSeries(PositionExpanderPower24V, "Used", ioBusData.ExpanderPower24VUsedPercent, usedColor, Color.White);
                    Series series24VExpanderFree = this.CreateSeries(PositionExpanderPower24V, "Free", ioBusData.ExpanderPower24VAvailablePercent, availableColor, Color.Black);
                    this._ioConsumptionChart.Series.AddRange(new[] { series5VExpander, series5VExpanderFree, series24VExpander, series24VExpanderFree });
                }

                // Axis customization runs only if the diagram is an XYDiagram; otherwise the chart
                // keeps its default axes.
                XYDiagram diagram = this._ioConsumptionChart.Diagram as XYDiagram;
                if (diagram != null)
                {
                    diagram.DefaultPane.BackColor = Color.Transparent;
                    diagram.DefaultPane.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Solid;

                    CustomAxisLabelCollection customLabelsY = diagram.AxisY.CustomLabels;
                    // A full-stacked Y axis runs from 0 to 1, so the fractions 0, 0.25, 0.5, 0.75
                    // and 1 get the labels 0% to 100%.
                    customLabelsY.AddRange(new[] { new CustomAxisLabel { AxisValue = 1, Name = Pourcent100 }, new CustomAxisLabel { AxisValue = 0.75, Name = Pourcent75 }, new CustomAxisLabel { AxisValue = 0.5, Name = Pourcent50 }, new CustomAxisLabel { AxisValue = 0.25, Name = Pourcent25 }, new CustomAxisLabel { AxisValue = 0, Name = Pourcent0 } });
                    diagram.AxisY.GridLines.LineStyle.DashStyle = DevExpress.XtraCharts.DashStyle.Dot;
                    // A zero side margin makes the Y axis end exactly at 0 and 1.
                    diagram.AxisY.WholeRange.SideMarginsValue = 0;
                    diagram.AxisY.Color = Color.Transparent;

                    CustomAxisLabelCollection customLabelsX = diagram.AxisX.CustomLabels;
                    // The literals 0.5 and 2.2 are the same values as PositionPower5V and
                    // PositionExpanderPower5V, so every rail name sits under its bar.
                    customLabelsX.AddRange(new[] { new CustomAxisLabel { AxisValue = 0.5, Name = Power5V }, new CustomAxisLabel { AxisValue = PositionPower24V, Name = Power24V }, new CustomAxisLabel { AxisValue = 2.2, Name = Power5V }, new CustomAxisLabel { AxisValue = PositionExpanderPower24V, Name = Power24V } });
                    diagram.AxisX.Alignment = AxisAlignment.Far;
                    diagram.AxisX.Color = Color.Transparent;
                    diagram.AxisX.WholeRange.SideMarginsValue = 0.5;

                    // This row of device titles uses a fixed range from 0.5 to 3 with an expander,
                    // or 0.5 to 1.3 without. The title at 0.9 is midway between the two
                    // main-controller bars.
                    SecondaryAxisX axisDeviceTitle = new SecondaryAxisX("axisDeviceTitle") { Color = Color.Transparent };
                    axisDeviceTitle.WholeRange.SideMarginsValue = 0.5;
                    axisDeviceTitle.WholeRange.Auto = false;
                    axisDeviceTitle.WholeRange.MinValue = 0.5;
                    axisDeviceTitle.WholeRange.MaxValue = ioBusData.IsExpanderAvailable ? 3 : PositionPower24V;
                    axisDeviceTitle.CustomLabels.Add(new CustomAxisLabel { AxisValue = 0.9, Name = LocalizationResources.MainControllerHeader });
                    diagram.SecondaryAxesX.Add(axisDeviceTitle);


                    // Three label rows are created in order: used, available and supplied.
                    // Available is capacity minus consumption; for example, capacity 500 and
                    // consumption 320 print "180". Nothing clamps this difference, so consumption
                    // above capacity prints a negative number.
                    SecondaryAxisX axisU = CreateLabelAxis(ioBusData, "axisUsed", LocalizationResources.UsedAmpsHeader, ioBusData.Power5VTotalConsumption, ioBusData.Power24VTotalConsumption);
                    diagram.SecondaryAxesX.Add(axisU);

                    SecondaryAxisX axisA = CreateLabelAxis(ioBusData, "axisAvailable", LocalizationResources.AvailAmpsHeader, ioBusData.Power5VCapacities - ioBusData.Power5VTotalConsumption, ioBusData.Power24VCapacities - ioBusData.Power24VTotalConsumption);
                    diagram.SecondaryAxesX.Add(axisA);

                    SecondaryAxisX asixS = CreateLabelAxis(ioBusData, "axisSupplied", LocalizationResources.SuppliedAmpsHeader, ioBusData.Power5VCapacities, ioBusData.Power24VCapacities);
                    diagram.SecondaryAxesX.Add(asixS);

                    if (ioBusData.IsExpanderAvailable)
                    {
                        // The expander title at 2.6 is midway between 2.2 and 3. The expander's
                        // values are appended to the same three rows at the expander positions.
                        axisDeviceTitle.CustomLabels.Add(new CustomAxisLabel { AxisValue = 2.6, Name = LocalizationResources.ExtenderHeader });

                        axisU.CustomLabels.AddRange(new[] { new CustomAxisLabel { AxisValue = PositionExpanderPower5V, Name = ioBusData.ExpanderPower5VTotalConsumption.ToString(CultureInfo.InvariantCulture) }, new CustomAxisLabel { AxisValue = PositionExpanderPower24V, Name = ioBusData.ExpanderPower24VTotalConsumption.ToString(CultureInfo.InvariantCulture) } });
                        axisA.CustomLabels.AddRange(new[] { new CustomAxisLabel { AxisValue = PositionExpanderPower5V, Name = (ioBusData.ExpanderPower5VCapacities - ioBusData.ExpanderPower5VTotalConsumption).ToString(CultureInfo.InvariantCulture) }, new CustomAxisLabel { AxisValue = PositionExpanderPower24V, Name = (ioBusData.ExpanderPower24VCapacities - ioBusData.ExpanderPower24VTotalConsumption).ToString(CultureInfo.InvariantCulture) } });
                        asixS.CustomLabels.AddRange(new[] { new CustomAxisLabel { AxisValue = PositionExpanderPower5V, Name = ioBusData.ExpanderPower5VCapacities.ToString(CultureInfo.InvariantCulture) }, new CustomAxisLabel { AxisValue = PositionExpanderPower24V, Name = ioBusData.ExpanderPower24VCapacities.ToString(CultureInfo.InvariantCulture) } });
                    }
                }
            }

            /// <summary>
            /// Creates one text row under the chart. The header sits at value 0, which is below
            /// MinValue 0.5 but inside the 0.5 side margin, so it appears at the row's left edge.
            /// The two values are printed with invariant culture under the main-controller bars.
            /// </summary>
            private static SecondaryAxisX CreateLabelAxis(ReportIoBusData ioBusData, string axisId, string axisHeader, int power5V, int power24V)
            {
                var axisU = new SecondaryAxisX(axisId) { Color = Color.Transparent, Alignment = AxisAlignment.Near };
                axisU.WholeRange.SideMarginsValue = 0.5;
                axisU.WholeRange.Auto = false;
                axisU.WholeRange.MinValue = 0.5;
                // This matches the device-title axis range so that labels at the same value line
                // up on every row.
                axisU.WholeRange.MaxValue = ioBusData.IsExpanderAvailable ? 3 : PositionPower24V;
                axisU.CustomLabels.AddRange(new[] { new CustomAxisLabel { AxisValue = 0, Name = axisHeader }, new CustomAxisLabel { AxisValue = PositionPower5V, Name = power5V.ToString(CultureInfo.InvariantCulture) }, new CustomAxisLabel { AxisValue = PositionPower24V, Name = power24V.ToString(CultureInfo.InvariantCulture) } });
                return axisU;
            }

            private Series CreateSeries(double argument, string seriesName, int value, Color backGroundColor, Color fontColor)
            {
                Series serie = new Series(seriesName, ViewType.FullStackedBar);
                // Each series holds a single point, at the bar's X position, with the raw value;
                // the full-stacked view turns it into a share.
                serie.Points.Add(new SeriesPoint(argument, value));
                serie.ArgumentScaleType = DevExpress.XtraCharts.ScaleType.Numerical;
                // Color and solid fill are applied only when the view is a stacked bar view;
                // otherwise the palette colors remain.
                var view = serie.View as StackedBarSeriesView;
                if (view != null)
                {
                    view.Color = backGroundColor;
                    view.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Solid;
                }

                serie.Label.PointOptions.ValueNumericOptions.Format = DevExpress.XtraCharts.NumericFormat.Percent;
                // VP is the point's share of its stack, so a share of 0.3 prints as "30%".
                serie.Label.TextPattern = "{VP:0%}";
                serie.Label.BackColor = Color.Transparent;
                serie.Label.Border.Visibility = DevExpress.Utils.DefaultBoolean.False;
                // Labels that would overlap, such as those on very thin segments, are hidden, with
                // a minimum indent of 10 between labels.
                serie.Label.ResolveOverlappingMode = ResolveOverlappingMode.HideOverlapped;
                serie.Label.ResolveOverlappingMinIndent = 10;
                // The font color is chosen by the caller: white text on the green used segment,
                // black on the white available segment.
                serie.Label.TextColor = fontColor;
                return serie;
            }
        }
    }
}
