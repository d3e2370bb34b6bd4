/*
 * Renders a WPF Shape onto a white canvas of the shape's own size at 150 DPI. The constructor
 * rejects a null shape and a zero width or height. Each call to BitmapSource adds the shape to a
 * fresh canvas, lays it out, renders it, then removes it so the same shape can be rendered again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class BitmapSourceShapeBuilder : BitmapSourceBuilder
    {
        private const double Dpi = 150;
        private const double DpiImage = 96;
        private readonly Shape _shape;

        public BitmapSourceShapeBuilder(Shape shape)
        {
            if(shape == null)
            {
                throw new ArgumentNullException("shape");
            }

            // A zero dimension would produce a zero-pixel render target, so it is refused up
            // front.
            if(shape.Width == 0)
            {
                throw new ArgumentException("shape width can not be zero");
            }

            if(shape.Height == 0)
            {
                throw new ArgumentException("shape height can not be zero");
            }

            _shape = shape;
        }

        public override BitmapSource BitmapSource()
        {
            // The white background fills areas the shape leaves uncovered, instead of leaving them
            // transparent.
            var canvas = new Canvas {Width = _shape.Width, Height = _shape.Height, Margin = new Thickness(0),Background = Brushes.White};
            canvas.Children.Add(_shape);

            canvas.Measure(new Size(canvas.Width, canvas.Height));
            canvas.Arrange(new Rect(new Size(canvas.Width, canvas.Height)));
            canvas.UpdateLayout();
            // As in the control builder, a width of 96 logical units gives 150 pixels.
            var rtbSave = new RenderTargetBitmap((int)(canvas.Width * Dpi / DpiImage), (int)(canvas.Height * Dpi / DpiImage), Dpi, Dpi, PixelFormats.Pbgra32);
            rtbSave.Render(canvas);

            //Clean up shape.
            canvas.Children.Clear();

            return rtbSave;
        }
    }
}
