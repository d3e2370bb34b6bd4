/*
 * Crops the wrapped source builder's bitmap to a fixed rectangle given in pixels of that bitmap. A
 * null wrapped builder raises MemberAccessException.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Decorators
{
    internal class BitmapSourceCropDecorator : BitmapSourceDecorator
    {
        private readonly Int32Rect _box;
        
        public BitmapSourceCropDecorator(Builders.BitmapSourceBuilder builder, Rect cropBox) : base(builder)
        {
            // Casts truncate toward zero, so Rect(10.7, 5.2, 100.9, 50.5) becomes (10, 5, 100,
            // 50).
            int left = (int)cropBox.Left;
            int top = (int)cropBox.Top;
            int width = (int)cropBox.Width;
            int height = (int)cropBox.Height;

            _box = new Int32Rect(left, top, width, height);
        }

        public override BitmapSource BitmapSource()
        {
            if(Builder == null)
            {
                throw new MemberAccessException("Builder cannot be null.");    
            }

            var bitmapSource = Builder.BitmapSource();
            return new CroppedBitmap(bitmapSource, _box);
        }
    }
}
