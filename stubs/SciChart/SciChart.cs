// Stand-in for SciChart (Abt.Controls.SciChart.*), a WPF charting control no registry here serves: a plain chart
// surface holding its series (data points) and annotations. Nothing is drawn, so Rendered is never raised; the X
// axis's visible range is the one set, else the range of the data. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;
using Abt.Controls.SciChart.Visuals.Axes;
using Abt.Controls.SciChart.Visuals.RenderableSeries;

namespace Abt.Controls.SciChart
{
    /// <summary>A range of values.</summary>
    public interface IRange
    {
        /// <summary>Least value.</summary>
        IComparable Min { get; set; }

        /// <summary>Greatest value.</summary>
        IComparable Max { get; set; }

        /// <summary>Max minus Min, of the range's value type.</summary>
        IComparable Diff { get; }
    }

    /// <summary>A range of values of type <typeparamref name="T"/>.</summary>
    public class Range<T> : IRange where T : IComparable
    {
        /// <summary>Creates the range from <paramref name="min"/> to <paramref name="max"/>.</summary>
        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>Least value.</summary>
        public T Min { get; set; }

        /// <summary>Greatest value.</summary>
        public T Max { get; set; }

        /// <summary>Max minus Min.</summary>
        public T Diff
        {
            get { return (T)Convert.ChangeType(Convert.ToDouble(Max) - Convert.ToDouble(Min), typeof(T)); }
        }

        IComparable IRange.Min
        {
            get { return Min; }
            set { Min = (T)Convert.ChangeType(value, typeof(T)); }
        }

        IComparable IRange.Max
        {
            get { return Max; }
            set { Max = (T)Convert.ChangeType(value, typeof(T)); }
        }

        IComparable IRange.Diff
        {
            get { return Diff; }
        }
    }

    /// <summary>A range of doubles.</summary>
    public class DoubleRange : Range<double>
    {
        /// <summary>Creates the range from <paramref name="min"/> to <paramref name="max"/>.</summary>
        public DoubleRange(double min, double max)
            : base(min, max)
        {
        }
    }

    /// <summary>A series as a view model: its data and how it is drawn.</summary>
    public interface IChartSeriesViewModel
    {
        /// <summary>The data points.</summary>
        IDataSeries DataSeries { get; set; }

        /// <summary>How the series is drawn.</summary>
        IRenderableSeries RenderSeries { get; set; }
    }
}

namespace Abt.Controls.SciChart.Model.DataSeries
{
    /// <summary>Data points of a series.</summary>
    public interface IDataSeries
    {
        /// <summary>Number of points.</summary>
        int Count { get; }

        /// <summary>Whether there is at least one point.</summary>
        bool HasValues { get; }

        /// <summary>X values, in order.</summary>
        IList XValues { get; }

        /// <summary>Y values, in order.</summary>
        IList YValues { get; }

        /// <summary>Range of the X values.</summary>
        IRange XRange { get; }

        /// <summary>Greatest X value.</summary>
        IComparable XMax { get; }

        /// <summary>Greatest Y value.</summary>
        IComparable YMax { get; }
    }

    /// <summary>Points (x, y) of a series.</summary>
    public class XyDataSeries<TX, TY> : IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        private readonly List<TX> _xValues = new List<TX>();
        private readonly List<TY> _yValues = new List<TY>();

        /// <summary>Number of points.</summary>
        public int Count
        {
            get { return _xValues.Count; }
        }

        /// <summary>Whether there is at least one point.</summary>
        public bool HasValues
        {
            get { return _xValues.Count > 0; }
        }

        /// <summary>X values, in order.</summary>
        public IList XValues
        {
            get { return _xValues; }
        }

        /// <summary>Y values, in order.</summary>
        public IList YValues
        {
            get { return _yValues; }
        }

        /// <summary>Range of the X values (default range when empty).</summary>
        public IRange XRange
        {
            get { return HasValues ? new Range<TX>(_xValues.Min(), _xValues.Max()) : new Range<TX>(default(TX), default(TX)); }
        }

        /// <summary>Greatest X value (default when empty).</summary>
        public IComparable XMax
        {
            get { return HasValues ? _xValues.Max() : default(TX); }
        }

        /// <summary>Greatest Y value (default when empty).</summary>
        public IComparable YMax
        {
            get { return HasValues ? _yValues.Max() : default(TY); }
        }

        /// <summary>Appends the points (<paramref name="x"/>[i], <paramref name="y"/>[i]).</summary>
        public void Append(IEnumerable<TX> x, IEnumerable<TY> y)
        {
            var xs = x.ToList();
            var ys = y.ToList();
            if (xs.Count != ys.Count)
            {
                throw new ArgumentException("x and y must have the same number of values.");
            }
            _xValues.AddRange(xs);
            _yValues.AddRange(ys);
        }
    }
}

namespace Abt.Controls.SciChart.Visuals.RenderableSeries
{
    /// <summary>How a series is drawn.</summary>
    public interface IRenderableSeries
    {
        /// <summary>Colour of the series.</summary>
        Color SeriesColor { get; set; }
    }

    /// <summary>A series drawn as a line.</summary>
    public class FastLineRenderableSeries : IRenderableSeries
    {
        /// <summary>Colour of the line.</summary>
        public Color SeriesColor { get; set; }
    }
}

namespace Abt.Controls.SciChart.Visuals.Axes
{
    /// <summary>A numeric axis of a chart surface.</summary>
    public class NumericAxis
    {
        private readonly Func<IRange> _dataRange;
        private IRange _visibleRange;

        internal NumericAxis(Func<IRange> dataRange)
        {
            _dataRange = dataRange;
        }

        /// <summary>The range shown: the one set, else the range of the data.</summary>
        public IRange VisibleRange
        {
            get { return _visibleRange ?? _dataRange(); }
            set { _visibleRange = value; }
        }
    }
}

namespace Abt.Controls.SciChart.Visuals
{
    /// <summary>A chart surface: its series and annotations.</summary>
    public class SciChartSurface
    {
        private readonly AnnotationCollection _annotations = new AnnotationCollection();
        private readonly NumericAxis _xAxis;

        /// <summary>Creates an empty surface.</summary>
        public SciChartSurface()
        {
            SeriesSource = new ObservableCollection<IChartSeriesViewModel>();
            _xAxis = new NumericAxis(DataXRange);
        }

        /// <summary>The series shown.</summary>
        public ObservableCollection<IChartSeriesViewModel> SeriesSource { get; set; }

        /// <summary>The annotations drawn over the series.</summary>
        public AnnotationCollection Annotations
        {
            get { return _annotations; }
        }

        /// <summary>The X axis.</summary>
        public NumericAxis XAxis
        {
            get { return _xAxis; }
        }

        /// <summary>Raised after the surface is drawn (never: the stand-in draws nothing).</summary>
        public event EventHandler Rendered;

        private IRange DataXRange()
        {
            var ranges = (SeriesSource ?? new ObservableCollection<IChartSeriesViewModel>())
                .Where(s => s.DataSeries != null && s.DataSeries.HasValues)
                .Select(s => s.DataSeries.XRange)
                .ToList();
            if (ranges.Count == 0)
            {
                return new DoubleRange(0, 0);
            }
            return new DoubleRange(ranges.Min(r => Convert.ToDouble(r.Min)), ranges.Max(r => Convert.ToDouble(r.Max)));
        }
    }
}

namespace Abt.Controls.SciChart.Visuals.Annotations
{
    /// <summary>Layer an annotation is drawn on.</summary>
    public enum AnnotationCanvas
    {
        /// <summary>Above the series.</summary>
        AboveChart,

        /// <summary>Below the series.</summary>
        BelowChart
    }

    /// <summary>An annotation anchored at chart coordinates.</summary>
    public abstract class AnnotationBase
    {
        /// <summary>First X coordinate.</summary>
        public IComparable X1 { get; set; }

        /// <summary>First Y coordinate.</summary>
        public IComparable Y1 { get; set; }
    }

    /// <summary>Text placed on the chart.</summary>
    public class TextAnnotation : AnnotationBase
    {
        /// <summary>Layer drawn on.</summary>
        public AnnotationCanvas AnnotationCanvas { get; set; }

        /// <summary>Font size.</summary>
        public double FontSize { get; set; }

        /// <summary>The text.</summary>
        public string Text { get; set; }

        /// <summary>Text brush.</summary>
        public Brush Foreground { get; set; }
    }

    /// <summary>A vertical line at an X coordinate.</summary>
    public class VerticalLineAnnotation : AnnotationBase
    {
        /// <summary>Vertical alignment of the line.</summary>
        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>Line brush.</summary>
        public Brush Stroke { get; set; }

        /// <summary>Line thickness.</summary>
        public double StrokeThickness { get; set; }

        /// <summary>Dash pattern.</summary>
        public DoubleCollection StrokeDashArray { get; set; }
    }

    /// <summary>The annotations of a surface.</summary>
    public class AnnotationCollection : ObservableCollection<AnnotationBase>
    {
    }
}
