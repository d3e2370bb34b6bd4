/*
 * Draws a path from a geometry string and embeds it in a report as a picture. The chain is Path
 * shape, then BitmapSourceShapeBuilder, then BitmapBuilder, then PictureBoxBuilder. The shape is
 * built once in the constructor and rendered again on every Create.
 */
using DevExpress.XtraReports.UI;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.XtraPrinting;
using Path = System.Windows.Shapes.Path;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class ShapeBuilder : AbstractXrControlBuilder

    {
        private double _height;
        private readonly PictureBoxBuilder _pictureBoxBuilder;

        /// <summary>
        /// Width and height go to the Path, so zero for either makes BitmapSourceShapeBuilder
        /// throw. An invalid geometry string makes Geometry.Parse throw.
        /// </summary>
        internal ShapeBuilder(string geometryDescription, Rect box, double width, double height, SolidColorBrush brush, Stretch stretch, ImageSizeMode sizeMode = ImageSizeMode.ZoomImage, BorderSide borderSide = BorderSide.None)
        {
            WidthF = (float)width;
            _height = height;

            var shape = new Path { Data = Geometry.Parse(geometryDescription), Stroke = brush, Stretch = stretch, Width = width, Height = height };

            var shapeBuilder = new BitmapSourceShapeBuilder(shape);

            var bitmapBuilder = new BitmapBuilder(shapeBuilder);

            _pictureBoxBuilder = new PictureBoxBuilder(bitmapBuilder, box, sizeMode, borderSide);
        }

        /// <summary>
        /// Left, Top and Width are kept in the base fields, and Height is kept in _height.
        /// </summary>
        public override float Left
        {
            get
            {
                return LeftF;
            }
            set
            {
                LeftF = value;
            }
        }

        public override float Top
        {
            get
            {
                return TopF;
            }
            set
            {
                TopF = value;
            }
        }

        public override float Width
        {
            get
            {
                return WidthF;
            }
            set
            {
                WidthF = value;
            }
        }

        public override float Height
        {
            get
            {
                return (float)_height;
            }
            set
            {
                _height = value;
            }
        }

        /// <summary>
        /// The picture box builder positions and sizes the picture from the box rectangle passed to
        /// the constructor.
        /// </summary>
        public override XRControl Create()
        {
            return _pictureBoxBuilder.Create();
        }
    }
}
