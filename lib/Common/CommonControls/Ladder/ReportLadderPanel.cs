using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonControls.Ladder
{
    /// <summary>
    /// Draws a rung (or a slice of one) for the printed report: its data context is the
    /// <see cref="LadderElementsCollection"/> of the rung, whose elements are drawn in their cells
    /// (<see cref="LadderSettings.CellWidth"/> by <see cref="LadderSettings.CellHeight"/>) beside the
    /// left power rail. An element shows its foot note number when its text was moved to a foot note,
    /// else its operand, else its name. Arrows above and below mark that the rung goes on.
    /// </summary>
    public class ReportLadderPanel : Control
    {
        #region Fields

        private static readonly Pen WirePen = CreatePen();

        private Visibility _topArrowVisibility = Visibility.Visible;
        private Visibility _bottomArrowVisibility = Visibility.Visible;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the visibility of the arrow drawn above the rung (the rung comes from the
        /// slice before).
        /// </summary>
        public Visibility TopArrowVisibility
        {
            get { return _topArrowVisibility; }
            set
            {
                _topArrowVisibility = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the arrow drawn below the rung (the rung goes on in the
        /// next slice).
        /// </summary>
        public Visibility BottomArrowVisibility
        {
            get { return _bottomArrowVisibility; }
            set
            {
                _bottomArrowVisibility = value;
                InvalidateVisual();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Draws the rail, the elements and the arrows.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            double height = double.IsNaN(Height) ? ActualHeight : Height;
            double width = double.IsNaN(Width) ? ActualWidth : Width;
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
            drawingContext.DrawLine(WirePen, new Point(1, 0), new Point(1, height));

            var elements = DataContext as LadderElementsCollection;
            if (elements != null)
            {
                foreach (LadderElementViewModel element in elements)
                {
                    if (element.ElementType != ProgramElementTypes.None)
                    {
                        DrawElement(drawingContext, element);
                    }
                }
            }

            double middle = width / 2;
            if (TopArrowVisibility == Visibility.Visible)
            {
                DrawArrow(drawingContext, new Point(middle - 6, 0), new Point(middle + 6, 0), new Point(middle, 8));
            }

            if (BottomArrowVisibility == Visibility.Visible)
            {
                DrawArrow(drawingContext, new Point(middle - 6, height - 8), new Point(middle + 6, height - 8), new Point(middle, height));
            }
        }

        private void DrawElement(DrawingContext drawingContext, LadderElementViewModel element)
        {
            double left = element.Column * LadderSettings.CellWidth;
            double top = element.Row * LadderSettings.CellHeight;
            double right = left + (element.Width > 0 ? element.Width : 1) * LadderSettings.CellWidth;
            double middle = top + LadderSettings.CellHeight / 2;

            if (element.IsLeftConnected || element.IsRightConnected || element.IsHorizontal || !element.IsConnector)
            {
                drawingContext.DrawLine(WirePen, new Point(left, middle), new Point(right, middle));
            }

            if (element.IsDownConnected)
            {
                drawingContext.DrawLine(WirePen, new Point(right, middle), new Point(right, middle + LadderSettings.CellHeight));
            }

            if (element.IsUpConnected)
            {
                drawingContext.DrawLine(WirePen, new Point(right, middle), new Point(right, middle - LadderSettings.CellHeight));
            }

            if (element.IsConnector)
            {
                return;
            }

            double bottom = top + (element.Height > 0 ? element.Height : 1) * LadderSettings.CellHeight;
            var box = new Rect(left + 8, top + 8, right - left - 16, bottom - top - 16);
            drawingContext.DrawRectangle(Brushes.White, WirePen, box);

            string label = !string.IsNullOrEmpty(element.ReportFootnote)
                ? element.ReportFootnote
                : element.Entity != null && !string.IsNullOrEmpty(element.Entity.Descriptor) ? element.Entity.Descriptor : element.ElementName;
            DrawText(drawingContext, label, box, 11, box.Top + 4);
            if (!string.Equals(label, element.ElementName))
            {
                DrawText(drawingContext, element.ElementName, box, 9, box.Bottom - 14);
            }
        }

        private void DrawText(DrawingContext drawingContext, string text, Rect box, double size, double top)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Arial"), size, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip)
            {
                MaxTextWidth = box.Width,
                MaxLineCount = 1,
                Trimming = TextTrimming.CharacterEllipsis,
                TextAlignment = TextAlignment.Center
            };
            drawingContext.DrawText(formattedText, new Point(box.Left, top));
        }

        private static void DrawArrow(DrawingContext drawingContext, Point first, Point second, Point tip)
        {
            var figure = new PathFigure(first, new PathSegment[] { new LineSegment(second, true), new LineSegment(tip, true) }, true);
            drawingContext.DrawGeometry(Brushes.Black, null, new PathGeometry(new[] { figure }));
        }

        private static Pen CreatePen()
        {
            var pen = new Pen(Brushes.Black, 1);
            pen.Freeze();
            return pen;
        }

        #endregion
    }
}
