/*
 * Builds an XRPictureBox at a given rectangle, with an image from an image builder, a sizing mode
 * and borders. The rectangle is converted from double to float and can be moved or resized through
 * the position properties before Create. Each call to Create requests a new image and a new
 * picture box. When the image builder yields null, no control is produced.
 */
using System.Drawing;
using System.Windows;
using DevExpress.Utils;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class PictureBoxBuilder : AbstractXrControlBuilder
    {
        private readonly AbstractImageBuilder _imageBuilder;
        private readonly ImageSizeMode _sizeMode;
        /// <summary>
        /// Not readonly, because the setters modify fields of these structs in place, and that is
        /// not allowed on readonly struct fields.
        /// </summary>
        private PointFloat _location;
        /// <summary>
        /// Width and Height are read and written here, so HorizontalFlowLayoutBuilder's clipping
        /// reaches the built picture box.
        /// </summary>
        private SizeF _sizeF;
        private readonly BorderSide _borderSide;

        public PictureBoxBuilder(AbstractImageBuilder imageBuilder, Rect xrPictureBoxRect, ImageSizeMode sizeMode, BorderSide borderSide = BorderSide.None)
        {
            _imageBuilder = imageBuilder;
            _location = new PointFloat((float)xrPictureBoxRect.Left, (float)xrPictureBoxRect.Top);
            _sizeF = new SizeF((float)xrPictureBoxRect.Width, (float)xrPictureBoxRect.Height);
            _sizeMode = sizeMode;
            _borderSide = borderSide;
        }

        public override float Left
        {
            get
            {
                return _location.X;
            }
            set
            {
                _location.X = value;
            }
        }

        public override float Top
        {
            get
            {
                return _location.Y;
            }
            set
            {
                _location.Y = value;
            }
        }

        public override float Width
        {
            get
            {
                return _sizeF.Width;
            }
            set
            {
                _sizeF.Width = value;
            }
        }

        public override float Height
        {
            get
            {
                return _sizeF.Height;
            }
            set
            {
                _sizeF.Height = value;
            }
        }

        public override XRControl Create()
        {
            Image image = _imageBuilder.Image();

            // Callers receive null in this case. The flow layouts skip it.
            if (image == null)
            {
                return null;
            }

            var pictureBox = new XRPictureBox { LocationFloat = _location, SizeF = _sizeF, Sizing = _sizeMode, Image = image, Borders = _borderSide };

            return pictureBox;
        }
    }
}
