/*
 * Lays a sequence of bitmaps across report pages, adding one nested detail report band per bitmap
 * under the parent band. Each bitmap's position in the sequence decides its image height. When
 * ShowArrows is set, its position also decides whether a shape is drawn above it (earlier bitmaps
 * exist) and below it (later ones exist). A page break is added with every image that has a shape
 * above it. Scale wraps the bitmap builder in a resize decorator. The page boxes come from
 * Configure, which must run before Apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Decorators;
using JaldeMex.Automation.SoMachineBasic.ReportTool;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Strategies
{
    internal class PictureInMultiPagesStrategy : PictureRenderingStrategy
    {
        /// <summary>
        /// These are flags, so Scale | ShowArrows = 3 combines both modes, while Normal is 0 and
        /// adds nothing.
        /// </summary>
        [Flags]
        internal enum MultiPageMode
        {
            Normal = 0,
            Scale = 1,
            ShowArrows = 1 << 1
        }

        private readonly MultiPageMode _mode;
        private readonly BitmapSource[] _bitmapSources;

        public PictureInMultiPagesStrategy(MultiPageMode multiPageMode, BitmapSource[] bitmapSources)
        {
            _mode = multiPageMode;
            _bitmapSources = bitmapSources;
        }

        internal override void Apply(SombDetailReportBand parentBand, ref int bandLevel)
        {
            int bitmapCount = _bitmapSources.Length;

            foreach (var currentBitmapSource in _bitmapSources)
            {
                // Position is read from bandLevel, which advances once per bitmap, not from the
                // loop. The first bitmap therefore counts as first, and the checks against
                // bitmapCount line up, only when the caller passes 0.
                var isFirst = bandLevel == 0;
                var hasPreviousBitmaps = bandLevel > 0 &&IsMode(MultiPageMode.ShowArrows);
                var hasNextBitmaps = (bandLevel + 1 < bitmapCount) && IsMode(MultiPageMode.ShowArrows);

                AbstractXrControlBuilder topLabels = null;
                AbstractXrControlBuilder bottomLabels = null;

                // With three bitmaps, ShowArrows and bandLevel starting at 0, the first bitmap
                // gets only a next shape (1 arrow), the middle gets both (2) and the last gets
                // only a previous shape (1). Each arrow takes 38 units of image height, so the
                // middle image loses 76.
                int arrowsCount = 0;

                if (hasPreviousBitmaps)
                    arrowsCount++;
                if (hasNextBitmaps)
                    arrowsCount++;

                var arrowsTopOrigin = new Point();
                var arrowsHeight = arrowsCount * 38d;

                //IMAGE SIZE:
                //if image is normal mode : Height award for arrows must be deducted of maximum size allows 
                //if hasPreviousBitmaps && !hasNextBitmaps : (arrows at top of page) Height must be fited according to remaining image height and page height to avoid page jump
                //if image is bestfit : Height award for arrows must be deducted of maximum size allows
                var imageHeight =   isFirst ? PageSmallBox.Height    : hasPreviousBitmaps && !hasNextBitmaps ? Math.Min(PageBigBox.Height, currentBitmapSource.Height) : PageBigBox.Height;
                // Without ShowArrows, hasPreviousBitmaps is always false, so every image after the
                // first takes the full big box height. With arrows, a big box 900 high and two
                // arrows leave 900 − 76 = 824 for a middle image.
                if (arrowsCount > 0)
                    imageHeight -= arrowsHeight;

                // Width is the narrower of the two boxes, so the same image fits whether it lands
                // on a first page or a later one.
                var bitmapRect = new Rect(arrowsTopOrigin, new Size(Math.Min(PageSmallBox.Width, PageBigBox.Width), imageHeight));

                // Both shapes are path geometry strings drawn as a 34 × 34 black shape inside a
                // full-width strip 34 high.
                if (hasPreviousBitmaps)
                    topLabels = new ShapeBuilder("M0,0 L1,1 L-1,1 Z M0,1 L1,2 L-1,2 Z", new Rect(new Point(), new Size(Math.Min(PageSmallBox.Width, PageBigBox.Width), 34d)), 34d, 34d, new SolidColorBrush(Color.FromRgb(0, 0, 0)),
                                                                     Stretch.Fill, DevExpress.XtraPrinting.ImageSizeMode.ZoomImage, DevExpress.XtraPrinting.BorderSide.None);

                if (hasNextBitmaps)
                    bottomLabels = new ShapeBuilder("M0,0 L1,1 L2,0 Z M0,1 L1,2 L2,1 Z", new Rect(new Point(), new Size(Math.Min(PageSmallBox.Width, PageBigBox.Width), 34d)),
                                                        34d, 34d, new SolidColorBrush(Color.FromRgb(0, 0, 0)),
                                                        Stretch.Fill, DevExpress.XtraPrinting.ImageSizeMode.ZoomImage, DevExpress.XtraPrinting.BorderSide.None);
            
                var bitmapBuilderSource = new BitmapSourceBuilder(currentBitmapSource);
                AbstractImageBuilder rawBitmapBuilder = new BitmapBuilder(bitmapBuilderSource);

                // Resizes the bitmap to the computed rectangle, whose height already has the arrow
                // space removed. Without Scale, the raw bitmap goes to the picture box, which
                // zooms it to fit.
                if (IsMode(MultiPageMode.Scale))
                    rawBitmapBuilder = new BitmapResizeDecorator(rawBitmapBuilder, bitmapRect.Size, true);

                var imagePage = new PictureBoxBuilder(rawBitmapBuilder, bitmapRect, DevExpress.XtraPrinting.ImageSizeMode.ZoomImage, DevExpress.XtraPrinting.BorderSide.None);

                var hsControls = new HashSet<AbstractXrControlBuilder>();
                // The four branches cover which neighbour shapes exist. The image is always added,
                // and a page break comes with a shape above, which with arrows on means every
                // bitmap except the first.
                if (topLabels == null && bottomLabels == null)
                {
                    hsControls.Add(imagePage);
                }
                else if (topLabels != null && bottomLabels == null)
                {
                    var pageBreakBuilder = new XRControlBuilder(new XRPageBreak());

                    hsControls.Add(pageBreakBuilder);
                    hsControls.Add(topLabels);
                    hsControls.Add(imagePage);
                }
                else if (topLabels == null)
                {
                    hsControls.Add(imagePage);
                    hsControls.Add(bottomLabels);
                }
                else
                {
                    var pageBreakBuilder = new XRControlBuilder(new XRPageBreak());

                    hsControls.Add(pageBreakBuilder);
                    hsControls.Add(topLabels);
                    hsControls.Add(imagePage);
                    hsControls.Add(bottomLabels);
                }
                var contentList = new VerticalFlowLayoutBuilder(hsControls);
                var detailBandBuilder = new DetailBandBuilder(contentList);

                // The post-increment gives this bitmap the current level and advances the counter
                // for the next one. Consecutive bitmaps therefore get consecutive band levels, and
                // the caller receives the level after the last one.
                var detailReportBuilder = new DetailReportBandBuilder(bandLevel++, detailBandBuilder);

                var detailReport = detailReportBuilder.CreateDetailReportBand();
                parentBand.Bands.AddRange(new Band[] { detailReport });
            }
        }

        private bool IsMode(MultiPageMode mode)
        {
            // True only if every bit of mode is set. With _mode = 3, IsMode(Scale) gives 3 & 1 =
            // 1, which is true; with _mode = 1, IsMode(ShowArrows) gives 1 & 2 = 0, which is
            // false.
            return (_mode & mode) == mode;
        }
    }
}
