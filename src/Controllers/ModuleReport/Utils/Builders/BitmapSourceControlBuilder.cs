/*
 * Renders a WPF Control into a 150 DPI bitmap of a requested logical size. It places the control
 * in a stretching Viewbox, runs layout synchronously, and renders the Viewbox into a
 * RenderTargetBitmap.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class BitmapSourceControlBuilder : BitmapSourceBuilder
    {
        private const double Dpi = 150;
        private const double DpiImage = 96;
        /// <summary>
        /// The control is lent to a Viewbox for each render and detached afterwards.
        /// </summary>
        private Control _control;
        /// <summary>
        /// Mutable, because a zero dimension is replaced by 1 the first time BitmapSource runs and
        /// that change persists.
        /// </summary>
        private Size _requiredSize;

        public BitmapSourceControlBuilder(Control control, Size size)
        {
            _control = control;
            _requiredSize = size;
        }

        public override BitmapSource BitmapSource()
        {
            // A zero size would give a zero-pixel bitmap, so each dimension is at least 1 logical
            // unit.
            if(_requiredSize.Height == 0)
            {
                _requiredSize.Height = 1;
            }

            if(_requiredSize.Width == 0)
            {
                _requiredSize.Width = 1;
            }

            var viewbox = new Viewbox
                             {
                                 Child = _control,
                                 Stretch = Stretch.UniformToFill,
                                 StretchDirection = StretchDirection.Both
                             };
            // Measure, Arrange and UpdateLayout must run in this order so the element has a size
            // before rendering, since it is never shown in a window.
            viewbox.Measure(new Size(_requiredSize.Width, _requiredSize.Height));
            viewbox.Arrange(new Rect(0,0, _requiredSize.Width, _requiredSize.Height));
            viewbox.UpdateLayout();

            // Pixel size is logical size scaled from 96 to 150 DPI and truncated. For example, a
            // width of 200 gives 200 * 150 / 96 = 312.5, which becomes 312 pixels.
            var rtbSave = new RenderTargetBitmap((int)(_requiredSize.Width * Dpi / DpiImage), (int)(_requiredSize.Height * Dpi / DpiImage), Dpi, Dpi, PixelFormats.Pbgra32);
            rtbSave.Render(viewbox);

            //Clean-up.
            viewbox.Child = null;

            return rtbSave;
        }
    }
}
