// Stand-in for the WriteableBitmapEx library (not served by the package registry): only the
// Clear extension that the report code calls, written from its caller.
namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Drawing helpers on a <see cref="WriteableBitmap"/>.
    /// </summary>
    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// Sets every pixel of the bitmap to transparent black (all bytes zero).
        /// </summary>
        /// <param name="bmp">The bitmap.</param>
        public static void Clear(this WriteableBitmap bmp)
        {
            int width = bmp.PixelWidth;
            int height = bmp.PixelHeight;
            if (width == 0 || height == 0)
            {
                return;
            }

            int stride = bmp.BackBufferStride;
            bmp.WritePixels(new Int32Rect(0, 0, width, height), new byte[stride * height], stride, 0);
        }
    }
}
