/*
 * Places a single bitmap on one page as a picture box at the origin, sized to the small page box
 * and wrapped in one detail report band under the parent band. The bitmap and boxes come from
 * Configure, which must run first. In Scale mode the bitmap is resized to the image box
 * beforehand; otherwise the picture box zooms it to fit.
 */
using System.Windows;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Decorators;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Strategies
{
    internal class PictureInOnePageStrategy : PictureRenderingStrategy
    {
        internal enum OnePageMode
        {
            Scale = 1,
            Normal = 0
        }

        private readonly OnePageMode _mode;

        internal PictureInOnePageStrategy(OnePageMode mode)
        {
            _mode = mode;
        }

        internal override void Apply(SombDetailReportBand parentBand, ref int bandLevel)
        {
            var point = new Point(0, 0);
            var size = new Size(PageSmallBox.Width, PageSmallBox.Height);
            var rect = new Rect(point, size);
            var bitmapBuilderSource = new BitmapSourceBuilder(BitmapSource);
            AbstractImageBuilder rawBitmapBuilder = new BitmapBuilder(bitmapBuilderSource);

            if (_mode == OnePageMode.Scale)
                rawBitmapBuilder = new BitmapResizeDecorator(rawBitmapBuilder, ImageBox.Size, true);

            var imagePage = new PictureBoxBuilder(rawBitmapBuilder, rect, DevExpress.XtraPrinting.ImageSizeMode.ZoomImage, DevExpress.XtraPrinting.BorderSide.None);
            var detailBandBuilder = new DetailBandBuilder(new[] { imagePage });
            // Unlike the multi-page strategy, this uses bandLevel without advancing it, so the
            // caller's counter is unchanged.
            var detailReportBuilder = new DetailReportBandBuilder(bandLevel, detailBandBuilder);

            var detailReport = detailReportBuilder.CreateDetailReportBand();
            parentBand.Bands.AddRange(new Band[] { detailReport });
        }
    }
}
