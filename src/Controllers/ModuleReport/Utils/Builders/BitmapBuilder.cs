/*
 * Turns the WPF BitmapSource from the wrapped source builder into a GDI+ Bitmap for reports. It
 * encodes the source as BMP into a memory stream, decodes that stream and copies the result into a
 * standalone bitmap.
 */
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class BitmapBuilder : AbstractImageBuilder
    {
        private readonly AbstractBitmapSourceBuilder _bitmapSourceBuilder;

        private const float DpiImage = 96;

        public BitmapBuilder(AbstractBitmapSourceBuilder bitmapSourceBuilder)
        {
            _bitmapSourceBuilder = bitmapSourceBuilder;
        }

        public override Image Image()
        {
            BitmapSource source = _bitmapSourceBuilder.BitmapSource();

            Bitmap bitmap;

            using (var mstream = new MemoryStream())
            {
                var encoder = new BmpBitmapEncoder
                                  {
                                      Frames = { BitmapFrame.Create(source) }
                                  };
                encoder.Save(mstream);

                // A Bitmap decoded from a stream needs that stream for its whole lifetime, so it
                // is copied into an independent bitmap before the stream is disposed.
                using (var bitmapTemp = new Bitmap(mstream))
                {
                    bitmap = new Bitmap(bitmapTemp);
                    // Only the resolution metadata changes. The pixel count from the source, which
                    // may have been rendered at 150 DPI, stays the same.
                    bitmap.SetResolution(DpiImage, DpiImage);
                }
            }

            return bitmap;
        }
    }
}
