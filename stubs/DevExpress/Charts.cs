// Stand-in for DevExpress charts (DevExpress.XtraCharts) and the report chart control (XRChart in
// DevExpress.XtraReports.UI): a chart only holds its series and their points, plus the appearance settings the
// report code sets (palettes, axes, labels). Nothing is drawn. Called members only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.Utils;
using DevExpress.XtraCharts;

namespace DevExpress.XtraReports.UI
{
    /// <summary>A chart placed in a report.</summary>
    public class XRChart : XRControl, ISupportInitialize
    {
        private readonly SeriesCollection _series = new SeriesCollection();
        private readonly PaletteRepository _paletteRepository = new PaletteRepository();
        private readonly Legend _legend = new Legend();
        private readonly ChartText _emptyChartText = new ChartText();
        private readonly ChartText _smallChartText = new ChartText();
        private readonly SeriesTemplate _seriesTemplate = new SeriesTemplate();
        private readonly XYDiagram _diagram = new XYDiagram();

        /// <summary>The series shown.</summary>
        public SeriesCollection Series
        {
            get { return _series; }
        }

        /// <summary>Replaces the series by <paramref name="value"/>.</summary>
        public Series[] SeriesSerializable
        {
            get { return _series.ToArray(); }
            set
            {
                _series.Clear();
                _series.AddRange(value);
            }
        }

        /// <summary>Settings new series take.</summary>
        public SeriesTemplate SeriesTemplate
        {
            get { return _seriesTemplate; }
        }

        /// <summary>The diagram (axes and pane) the series are drawn in.</summary>
        public Diagram Diagram
        {
            get { return _diagram; }
        }

        /// <summary>The legend.</summary>
        public Legend Legend
        {
            get { return _legend; }
        }

        /// <summary>Text shown when the chart has no data.</summary>
        public ChartText EmptyChartText
        {
            get { return _emptyChartText; }
        }

        /// <summary>Text shown when the chart is too small.</summary>
        public ChartText SmallChartText
        {
            get { return _smallChartText; }
        }

        /// <summary>The palettes the chart knows, by name.</summary>
        public PaletteRepository PaletteRepository
        {
            get { return _paletteRepository; }
        }

        /// <summary>Name of the palette colouring the series.</summary>
        public string PaletteName { get; set; }

        /// <summary>Index of the first palette colour used.</summary>
        public int PaletteBaseColorNumber { get; set; }

        /// <summary>Name of the chart's appearance.</summary>
        public string AppearanceNameSerializable { get; set; }

        /// <summary>Starts a batch of changes.</summary>
        public void BeginInit()
        {
        }

        /// <summary>Ends a batch of changes.</summary>
        public void EndInit()
        {
        }
    }
}

namespace DevExpress.XtraCharts
{
    /// <summary>Kind of series view.</summary>
    public enum ViewType
    {
        /// <summary>Bars stacked to 100%.</summary>
        FullStackedBar
    }

    /// <summary>Scale of series arguments.</summary>
    public enum ScaleType
    {
        /// <summary>Qualitative arguments.</summary>
        Qualitative,

        /// <summary>Numerical arguments.</summary>
        Numerical
    }

    /// <summary>How an area is filled.</summary>
    public enum FillMode
    {
        /// <summary>Not filled.</summary>
        Empty,

        /// <summary>One colour.</summary>
        Solid,

        /// <summary>A hatch of two colours.</summary>
        Hatch
    }

    /// <summary>Dash pattern of a line.</summary>
    public enum DashStyle
    {
        /// <summary>Solid line.</summary>
        Solid,

        /// <summary>Dotted line.</summary>
        Dot
    }

    /// <summary>Number format of values.</summary>
    public enum NumericFormat
    {
        /// <summary>General.</summary>
        General,

        /// <summary>Percentage.</summary>
        Percent
    }

    /// <summary>Where an axis is placed.</summary>
    public enum AxisAlignment
    {
        /// <summary>Near the origin.</summary>
        Near,

        /// <summary>Far from the origin.</summary>
        Far
    }

    /// <summary>Vertical alignment of the legend.</summary>
    public enum LegendAlignmentVertical
    {
        /// <summary>Top.</summary>
        Top,

        /// <summary>Centre.</summary>
        Center,

        /// <summary>Bottom.</summary>
        Bottom
    }

    /// <summary>What happens to labels that overlap.</summary>
    public enum ResolveOverlappingMode
    {
        /// <summary>Nothing.</summary>
        None,

        /// <summary>Hidden.</summary>
        HideOverlapped
    }

    /// <summary>A series: named points shown in one view.</summary>
    public class Series
    {
        private readonly List<SeriesPoint> _points = new List<SeriesPoint>();
        private readonly SeriesLabel _label = new SeriesLabel();

        /// <summary>Creates the series <paramref name="name"/> shown as <paramref name="viewType"/>.</summary>
        public Series(string name, ViewType viewType)
        {
            Name = name;
            View = new FullStackedBarSeriesView();
        }

        /// <summary>Name of the series.</summary>
        public string Name { get; set; }

        /// <summary>The points.</summary>
        public List<SeriesPoint> Points
        {
            get { return _points; }
        }

        /// <summary>Scale of the arguments.</summary>
        public ScaleType ArgumentScaleType { get; set; }

        /// <summary>How the series is shown.</summary>
        public SeriesViewBase View { get; set; }

        /// <summary>Labels of the points.</summary>
        public SeriesLabel Label
        {
            get { return _label; }
        }

        /// <summary>Pattern of the series' legend text.</summary>
        public string LegendTextPattern { get; set; }
    }

    /// <summary>The series of a chart.</summary>
    public class SeriesCollection : List<Series>
    {
        /// <summary>Adds every series of <paramref name="series"/>.</summary>
        public void AddRange(Series[] series)
        {
            base.AddRange(series);
        }
    }

    /// <summary>Settings new series take.</summary>
    public class SeriesTemplate
    {
        /// <summary>View of new series.</summary>
        public SeriesViewBase View { get; set; }
    }

    /// <summary>A point: an argument and its values.</summary>
    public class SeriesPoint
    {
        /// <summary>Creates the point of <paramref name="argument"/> with <paramref name="values"/>.</summary>
        public SeriesPoint(object argument, params double[] values)
        {
            Argument = argument;
            Values = values;
        }

        /// <summary>The argument.</summary>
        public object Argument { get; private set; }

        /// <summary>The values.</summary>
        public double[] Values { get; private set; }
    }

    /// <summary>How a series is shown.</summary>
    public abstract class SeriesViewBase
    {
    }

    /// <summary>Stacked bars.</summary>
    public class StackedBarSeriesView : SeriesViewBase
    {
        private readonly FillStyle _fillStyle = new FillStyle();

        /// <summary>Colour of the bars.</summary>
        public Color Color { get; set; }

        /// <summary>Whether each point takes its own palette colour.</summary>
        public bool ColorEach { get; set; }

        /// <summary>How the bars are filled.</summary>
        public FillStyle FillStyle
        {
            get { return _fillStyle; }
        }
    }

    /// <summary>Bars stacked to 100%.</summary>
    public class FullStackedBarSeriesView : StackedBarSeriesView, ISupportInitialize
    {
        /// <summary>Starts a batch of changes.</summary>
        public void BeginInit()
        {
        }

        /// <summary>Ends a batch of changes.</summary>
        public void EndInit()
        {
        }
    }

    /// <summary>How an area is filled; its options follow the fill mode.</summary>
    public class FillStyle
    {
        private FillMode _fillMode;

        /// <summary>The fill mode; a hatch brings hatch options.</summary>
        public FillMode FillMode
        {
            get { return _fillMode; }
            set
            {
                _fillMode = value;
                Options = value == FillMode.Hatch ? new HatchFillOptions() : null;
            }
        }

        /// <summary>Options of the fill mode.</summary>
        public FillOptionsBase Options { get; private set; }
    }

    /// <summary>Options of a fill mode.</summary>
    public abstract class FillOptionsBase
    {
    }

    /// <summary>Options of a hatch fill.</summary>
    public class HatchFillOptions : FillOptionsBase
    {
        /// <summary>Second colour of the hatch.</summary>
        public Color Color2 { get; set; }

        /// <summary>Hatch pattern.</summary>
        public HatchStyle HatchStyle { get; set; }
    }

    /// <summary>Labels of a series' points.</summary>
    public class SeriesLabel
    {
        private readonly PointOptions _pointOptions = new PointOptions();
        private readonly RectangularBorder _border = new RectangularBorder();

        /// <summary>How point values are formatted.</summary>
        public PointOptions PointOptions
        {
            get { return _pointOptions; }
        }

        /// <summary>Pattern of the label text.</summary>
        public string TextPattern { get; set; }

        /// <summary>Background colour.</summary>
        public Color BackColor { get; set; }

        /// <summary>Text colour.</summary>
        public Color TextColor { get; set; }

        /// <summary>Border.</summary>
        public RectangularBorder Border
        {
            get { return _border; }
        }

        /// <summary>What happens to labels that overlap.</summary>
        public ResolveOverlappingMode ResolveOverlappingMode { get; set; }

        /// <summary>Least distance between labels.</summary>
        public int ResolveOverlappingMinIndent { get; set; }
    }

    /// <summary>How point values are formatted.</summary>
    public class PointOptions
    {
        private readonly NumericOptions _valueNumericOptions = new NumericOptions();

        /// <summary>Number format of values.</summary>
        public NumericOptions ValueNumericOptions
        {
            get { return _valueNumericOptions; }
        }
    }

    /// <summary>A number format.</summary>
    public class NumericOptions
    {
        /// <summary>The format.</summary>
        public NumericFormat Format { get; set; }
    }

    /// <summary>A border.</summary>
    public class RectangularBorder
    {
        /// <summary>Whether the border shows.</summary>
        public DefaultBoolean Visibility { get; set; }
    }

    /// <summary>A palette: named list of colours.</summary>
    public class Palette : List<PaletteEntry>
    {
        /// <summary>Creates the empty palette <paramref name="name"/>.</summary>
        public Palette(string name)
        {
            Name = name;
        }

        /// <summary>Name of the palette.</summary>
        public string Name { get; private set; }
    }

    /// <summary>A colour of a palette.</summary>
    public class PaletteEntry
    {
        /// <summary>Creates the entry of <paramref name="color"/>.</summary>
        public PaletteEntry(Color color)
        {
            Color = color;
        }

        /// <summary>The colour.</summary>
        public Color Color { get; private set; }
    }

    /// <summary>Palettes by name.</summary>
    public class PaletteRepository : Dictionary<string, Palette>
    {
    }

    /// <summary>The chart's legend.</summary>
    public class Legend
    {
        /// <summary>Vertical alignment.</summary>
        public LegendAlignmentVertical AlignmentVertical { get; set; }

        /// <summary>Font.</summary>
        public Font Font { get; set; }

        /// <summary>Whether the legend shows.</summary>
        public DefaultBoolean Visibility { get; set; }
    }

    /// <summary>A text of the chart.</summary>
    public class ChartText
    {
        /// <summary>Whether the text is antialiased.</summary>
        public bool Antialiasing { get; set; }

        /// <summary>Colour of the text.</summary>
        public Color TextColor { get; set; }
    }

    /// <summary>The area series are drawn in.</summary>
    public abstract class Diagram
    {
    }

    /// <summary>A diagram with X and Y axes.</summary>
    public class XYDiagram : Diagram
    {
        private readonly Axis _axisX = new Axis();
        private readonly Axis _axisY = new Axis();
        private readonly List<SecondaryAxisX> _secondaryAxesX = new List<SecondaryAxisX>();
        private readonly XYDiagramPane _defaultPane = new XYDiagramPane();

        /// <summary>Argument axis.</summary>
        public Axis AxisX
        {
            get { return _axisX; }
        }

        /// <summary>Value axis.</summary>
        public Axis AxisY
        {
            get { return _axisY; }
        }

        /// <summary>Further argument axes.</summary>
        public List<SecondaryAxisX> SecondaryAxesX
        {
            get { return _secondaryAxesX; }
        }

        /// <summary>The pane series are drawn in.</summary>
        public XYDiagramPane DefaultPane
        {
            get { return _defaultPane; }
        }
    }

    /// <summary>A pane of a diagram.</summary>
    public class XYDiagramPane
    {
        private readonly FillStyle _fillStyle = new FillStyle();

        /// <summary>Background colour.</summary>
        public Color BackColor { get; set; }

        /// <summary>Whether the pane's border shows.</summary>
        public bool BorderVisible { get; set; }

        /// <summary>How the pane is filled.</summary>
        public FillStyle FillStyle
        {
            get { return _fillStyle; }
        }
    }

    /// <summary>An axis: its range, labels and look.</summary>
    public class Axis
    {
        private readonly CustomAxisLabelCollection _customLabels = new CustomAxisLabelCollection();
        private readonly GridLines _gridLines = new GridLines();
        private readonly WholeAxisRange _wholeRange = new WholeAxisRange();

        /// <summary>Labels placed at given values.</summary>
        public CustomAxisLabelCollection CustomLabels
        {
            get { return _customLabels; }
        }

        /// <summary>Grid lines.</summary>
        public GridLines GridLines
        {
            get { return _gridLines; }
        }

        /// <summary>Whole range of the axis.</summary>
        public WholeAxisRange WholeRange
        {
            get { return _wholeRange; }
        }

        /// <summary>Colour of the axis line.</summary>
        public Color Color { get; set; }

        /// <summary>Where the axis is placed.</summary>
        public AxisAlignment Alignment { get; set; }

        /// <summary>Whether the axis shows.</summary>
        public DefaultBoolean Visibility { get; set; }
    }

    /// <summary>A further argument axis.</summary>
    public class SecondaryAxisX : Axis
    {
        /// <summary>Creates the axis <paramref name="name"/>.</summary>
        public SecondaryAxisX(string name)
        {
            Name = name;
        }

        /// <summary>Name of the axis.</summary>
        public string Name { get; private set; }
    }

    /// <summary>A label placed at a value of an axis.</summary>
    public class CustomAxisLabel
    {
        /// <summary>The value.</summary>
        public object AxisValue { get; set; }

        /// <summary>The text.</summary>
        public string Name { get; set; }
    }

    /// <summary>Labels of an axis.</summary>
    public class CustomAxisLabelCollection : List<CustomAxisLabel>
    {
        /// <summary>Adds every label of <paramref name="labels"/>.</summary>
        public void AddRange(CustomAxisLabel[] labels)
        {
            base.AddRange(labels);
        }
    }

    /// <summary>Grid lines of an axis.</summary>
    public class GridLines
    {
        private readonly LineStyle _lineStyle = new LineStyle();

        /// <summary>Whether the lines show.</summary>
        public bool Visible { get; set; }

        /// <summary>Style of the lines.</summary>
        public LineStyle LineStyle
        {
            get { return _lineStyle; }
        }
    }

    /// <summary>Style of a line.</summary>
    public class LineStyle
    {
        /// <summary>Dash pattern.</summary>
        public DashStyle DashStyle { get; set; }
    }

    /// <summary>Whole range of an axis.</summary>
    public class WholeAxisRange
    {
        /// <summary>Creates an automatic range.</summary>
        public WholeAxisRange()
        {
            Auto = true;
        }

        /// <summary>Whether the range follows the data.</summary>
        public bool Auto { get; set; }

        /// <summary>Least value.</summary>
        public object MinValue { get; set; }

        /// <summary>Greatest value.</summary>
        public object MaxValue { get; set; }

        /// <summary>Margin on each side.</summary>
        public double SideMarginsValue { get; set; }
    }
}
