/*
 * Fills a SciChart surface with one curve per motion task table step and then marks the step
 * boundaries with annotations. Steps are added in step-number order. Each curve is built with a
 * LastStep holding the previous curve's final X, final Y and CurrentPosition, and the final curve
 * is flagged as the last. Annotations read the series ranges and the X axis' visible range. They
 * are drawn either right away or once, when the chart next raises Rendered; the handler then
 * detaches itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Abt.Controls.SciChart;
using Abt.Controls.SciChart.Visuals;
using Abt.Controls.SciChart.Visuals.Annotations;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static class MotionTaskTableChartHelper
    {
        /// <summary>
        /// Indexed by step number minus one, so step numbers must run from 1 to 16 for a colour to
        /// exist.
        /// </summary>
        private static readonly List<System.Windows.Media.Color> LinesColors = new List<System.Windows.Media.Color> { Colors.Red, Colors.Blue, Colors.BlueViolet, Colors.LimeGreen, Colors.Orange, Colors.DeepPink, Colors.DarkGray, Colors.MediumTurquoise, Colors.Thistle, Colors.Teal, Colors.Gold, Colors.Coral, Colors.LightSlateGray, Colors.SkyBlue, Colors.DarkRed, Colors.YellowGreen };

        public static void DisplayChartDataAndAnnotations(SciChartSurface chart, List<MotionTaskTableStepLightViewModel> steps, bool renderAnnotationsAfterRendering)
        {
            chart.Annotations.Clear();
            chart.SeriesSource = new ObservableCollection<Abt.Controls.SciChart.IChartSeriesViewModel>();

            // Highest step number among non-IDLE steps; at least one non-IDLE step is required,
            // since Max throws on an empty sequence.
            var maxStep = steps.Where(e => e.PtoType != MotionStepTypeEnum.IDLE).Max(e => e.Step);

            long lastStepEndX = 0;
            double lastStepStartingSpeed = 0;
            double lastStepEndPosition = 0;
            // Curves are built for the first maxStep steps in Step order. For example, with steps
            // 1 and 2 moving and step 3 IDLE, maxStep is 2: two curves are made, and the second
            // gets the last-curve flag.
            for (int i = 0; i < maxStep; i++)
            {
                // The previous curve is read back from SeriesSource; on the first pass there is
                // none, so the LastStep starts at zero X, zero speed and zero position.
                var lastStep = chart.SeriesSource.OfType<MotionTaskTableStepCurveViewModel>().LastOrDefault();
                if (lastStep != null)
                {
                    // A previous curve with no points leaves the end X and speed from earlier
                    // curves unchanged, though its position is still taken.
                    if (lastStep.DataSeries.Count > 0)
                    {
                        lastStepEndX = (long)lastStep.DataSeries.XValues[lastStep.DataSeries.Count - 1];
                        lastStepStartingSpeed = (double)lastStep.DataSeries.YValues[lastStep.DataSeries.Count - 1];
                    }
                    lastStepEndPosition = lastStep.CurrentPosition;
                }

                var stepViewModel = new MotionTaskTableStepCurveViewModel(steps.OrderBy(e => e.Step).ElementAt(i), LinesColors[steps.OrderBy(e => e.Step).ElementAt(i).Step - 1], new LastStep(lastStepEndX, lastStepStartingSpeed, lastStepEndPosition), i == maxStep - 1);
                chart.SeriesSource.Add(stepViewModel);
            }

            if (renderAnnotationsAfterRendering)
                chart.Rendered += ChartOnRendered;
            else
                RenderAnnotations(chart);
        }

        /// <summary>
        /// Unsubscribing after the first call means each subscription draws annotations once; a
        /// later DisplayChartDataAndAnnotations call subscribes again.
        /// </summary>
        private static void ChartOnRendered(object sender, EventArgs eventArgs)
        {
            var chart = sender as SciChartSurface;
            RenderAnnotations(chart);
            chart.Rendered -= ChartOnRendered;
        }

        private static void RenderAnnotations(SciChartSurface chart)
        {
            // The highest Y across all series sets the height at which every step label is placed.
            double maxSpeedValue = (double)chart.SeriesSource.Max(e => e.DataSeries.YMax);
            double lastXValue = 0;

            foreach (var step in chart.SeriesSource.OfType<MotionTaskTableStepCurveViewModel>())
            {
                if (step.DataSeries.HasValues)
                {
                    // Share of the visible X range covered by this curve, rounded to one decimal
                    // place: a curve spanning 500 on an axis showing 10000 gives 5.0.
                    double curveWidthPercentage = Math.Round((long)step.DataSeries.XRange.Diff / (double)chart.XAxis.VisibleRange.Diff * 100, 1);

                    // Labels only curves that end at a new X and are at least 2% wide. Math.Min(0,
                    // …) keeps the label at or left of the previous end: a span of 500 gives
                    // min(0, 230) = 0, so X1 equals lastXValue.
                    if (lastXValue != (long)step.DataSeries.XMax && curveWidthPercentage >= 2)
                    {
                        chart.Annotations.Add(new TextAnnotation
                        {
                            AnnotationCanvas = AnnotationCanvas.BelowChart,
                            FontSize = 15,
                            Text = step.StepNumber.ToString(System.Globalization.CultureInfo.InvariantCulture),
                            Foreground = Brushes.Black,
                            X1 = lastXValue + Math.Min(0, (long)step.DataSeries.XRange.Diff / 2 - 20),
                            Y1 = maxSpeedValue,
                        });
                    }

                    // Updated for every curve that has values, whether or not it was labelled, so
                    // the next label starts from this curve's end.
                    lastXValue = (long)step.DataSeries.XMax;

                    // A dashed boundary line is drawn at the curve's last X when the curve is at
                    // least 1% of the visible range.
                    if (curveWidthPercentage >= 1)
                    {
                        chart.Annotations.Add(new VerticalLineAnnotation
                        {
                            VerticalAlignment = VerticalAlignment.Stretch,
                            X1 = (long)step.DataSeries.XValues[step.DataSeries.Count - 1],
                            Stroke = Brushes.Black,
                            StrokeThickness = 1,
                            StrokeDashArray = new DoubleCollection(new[] { 3.0, 3.0 }),
                        });
                    }
                }
            }
        }
    }
}
