/*
 * Turns image data into a report picture box, reading it either from a file path or from a Base64
 * string depending on DataIsDirectory. Either source is redrawn into a new bitmap by ResizeImage.
 * That bitmap is placed in an XRPictureBox positioned and sized by the inherited layout values.
 * Empty data, a missing file and any failure while decoding Base64 data give null instead of a
 * control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Media.Imaging;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
    internal class PictureOptions : ControlOptions
    {
        internal float Scale { get; set; }

        internal bool PreserveAspectRatio { get; set; }

        internal string Data { get; set; } // Can be a path or the image as a Base64 string 

        internal bool DataIsDirectory { get; set; }

        internal ImageSizeMode SizeMode { get; set; }

        /// <summary>
        /// Defaults to half-size scaling, kept aspect ratio and zoomed sizing inside the box.
        /// </summary>
        internal PictureOptions(string data, bool isFullpath)
        {
            Scale = 0.5f;
            PreserveAspectRatio = true;
            SizeMode = ImageSizeMode.ZoomImage;
            Data = data;
            DataIsDirectory = isFullpath;
        }

        internal override XRControl CreateControl()
        {
            if (string.IsNullOrEmpty(Data))
                return null;

            Image outputImg;
            // Exceptions in the file branch, such as an unreadable image, are not caught and reach
            // the caller.
            if (DataIsDirectory)
            {
                if (!File.Exists(Data)) return null;
                // The file bitmap is disposed when the using block ends, and the returned image is
                // a fresh bitmap drawn from the clone. Scale applies here: an 800 by 600 file at
                // 0.5 becomes 400 by 300.
                using (var b = new Bitmap(Data))
                {
                    var clonedBitmap = (Bitmap) b.Clone();
                    outputImg = ResizeImage(clonedBitmap, new Size(Convert.ToInt32(clonedBitmap.Width*Scale),
                        Convert.ToInt32(clonedBitmap.Height*Scale)));
                    clonedBitmap.Dispose();
                }
                return
                    new XRPictureBox
                    {
                        LocationFloat = new PointFloat(LeftF, TopF),
                        SizeF = new SizeF(WidthF, HeightF),
                        Sizing = SizeMode,
                        Image = outputImg,
                        Borders = BorderSide.None
                    };
            }

            try
            {
                // Decodes with WPF, re-encodes as BMP and reloads the result as a System.Drawing
                // Bitmap, which is the type ResizeImage and XRPictureBox take. The size is halved
                // from the WPF image's Width and Height, which WPF reports in device-independent
                // units.
                var image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = new MemoryStream(Convert.FromBase64String(Data));
                image.EndInit();

                using (var ms = new MemoryStream())
                {
                    var encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(image));
                    encoder.Save(ms);
                    var converedImage = new Bitmap(ms);
                    outputImg = ResizeImage(converedImage,
                        new Size(Convert.ToInt32(image.Width/2), Convert.ToInt32(image.Height/2)));
                }

                return
                    new XRPictureBox
                    {
                        LocationFloat = new PointFloat(LeftF, TopF),
                        SizeF = new SizeF(WidthF, HeightF),
                        Sizing = SizeMode,
                        Image = outputImg,
                        Borders = BorderSide.None
                    };
            }
            catch (Exception)
            {
                // A bad Base64 string, an undecodable image or a size that rounds to zero all end
                // here and return null.
                return null;
            }
        }

        /// <summary>
        /// Scales the image to the given size and returns a new bitmap drawn with bicubic
        /// interpolation. When the aspect ratio is kept, the smaller of the two scale factors is
        /// used so the result fits inside the size. For example, 1000 by 500 into 400 by 300 gives
        /// factors 0.4 and 0.6, so 0.4 is used and the result is 400 by 200. Negative sizes throw
        /// here; a size that rounds to zero passes these checks but makes the new Bitmap throw.
        /// </summary>
        private static Bitmap ResizeImage(Image image, Size size, bool preserveAspectRatio = true)
        {
            if (image == null)
                throw new ArgumentException("image cannot be null");

            if (size.Width < 0)
                throw new ArgumentException("size width cannot be negative");

            if (size.Height < 0)
                throw new ArgumentException("size height cannot be negative");

            int newWidth;
            int newHeight;
            if (preserveAspectRatio)
            {
                var originalWidth = image.Width;
                var originalHeight = image.Height;
                var percentWidth = size.Width/(float) originalWidth;
                var percentHeight = size.Height/(float) originalHeight;
                var percent = percentHeight < percentWidth ? percentHeight : percentWidth;
                newWidth = Convert.ToInt32(originalWidth*percent);
                newHeight = Convert.ToInt32(originalHeight*percent);
            }
            else
            {
                newWidth = size.Width;
                newHeight = size.Height;
            }

            var newImage = new Bitmap(newWidth, newHeight);

            using (var graphics = Graphics.FromImage(newImage))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, 0, 0, newWidth, newHeight);
            }

            return newImage;
        }
    }
}
