/*
 * Loads an image file into a new bitmap of the same pixel size by drawing it with bicubic
 * interpolation. The constructor refuses a null or empty path. Each call reads the file again.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class ImageFromPathBuilder : AbstractImageBuilder
    {
        private readonly string _imagePath;

        internal ImageFromPathBuilder(string imagePath)
        {
            if (String.IsNullOrEmpty(imagePath))
            {
                throw new ArgumentException("string path cannot be null or empty", "imagePath");
            }
            _imagePath = imagePath;
        }

        public override Image Image()
        {
            if (!String.IsNullOrEmpty(_imagePath))
            {
                Bitmap bitmap;
                // A Bitmap opened from a file keeps the file locked until it is disposed. Drawing
                // into a separate bitmap and disposing the loaded one releases the file.
                using (var bitmapImageLoaded = new Bitmap(_imagePath))
                {
                    var imageLoaded = (Bitmap)bitmapImageLoaded.Clone();
                    bitmap = new Bitmap(imageLoaded.Width, imageLoaded.Height);
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(imageLoaded, 0, 0, imageLoaded.Width, imageLoaded.Height);
                    }

                    imageLoaded.Dispose();
                }

                return bitmap;
            }
            return null;
        }
    }
}
