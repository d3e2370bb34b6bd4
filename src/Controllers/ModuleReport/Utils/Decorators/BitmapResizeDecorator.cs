/*
 * Resizes the wrapped builder's image to a target size with bicubic interpolation. It can keep the
 * aspect ratio, in which case it fits inside the target size, or stretch to the target size
 * exactly. A null wrapped builder raises MemberAccessException.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Drawing.Drawing2D;
using Size = System.Windows.Size;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Decorators
{
    internal class BitmapResizeDecorator : BitmapDecorator
    {
        private readonly Size _size;
        private readonly bool _preserveAspectRatio;

        public BitmapResizeDecorator(Builders.AbstractImageBuilder bitmapBuilder, Size size, bool preserveAspectRatio) : base(bitmapBuilder)
        {
            _size = size;
            _preserveAspectRatio = preserveAspectRatio;
        }

        public override Image Image()
        {
            if (BitmapBuilder == null)
            {
                throw new MemberAccessException("BitmapBuilder cannot be null.");
            }

            Image origImage = BitmapBuilder.Image();

            int width;
            int height;

            // Preserve aspect ratio, fit as much as possible within footing Size.
            if(_preserveAspectRatio)
            {
                double widthOriginal = origImage.Width;
                double heightOriginal = origImage.Height;
                // The smaller ratio keeps both sides within bounds. For example, 400x200 into
                // 100x100 gives a factor of min(0.25, 0.5) = 0.25, so the result is 100x50.
                double factor = Math.Min(_size.Width / widthOriginal, _size.Height / heightOriginal);
                // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                // number.
                width = Convert.ToInt32(widthOriginal * factor);
                height = Convert.ToInt32(heightOriginal * factor);
            }
            else
            {
                width = Convert.ToInt32(_size.Width);
                height = Convert.ToInt32(_size.Height);
            }
            
            var bitmap = new Bitmap(width, height);
            using(Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(origImage, 0, 0, width, height);
            } 
            return bitmap;
        }
    }
}
