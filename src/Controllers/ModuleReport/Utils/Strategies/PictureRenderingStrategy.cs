/*
 * Base for picture layout strategies. Configure stores the image box, the two page boxes and a
 * bitmap in protected fields that Apply implementations read, so Configure must run before Apply.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Strategies
{
    internal abstract class PictureRenderingStrategy
    {
        protected Rect ImageBox;
        protected Rect PageSmallBox;
        protected Rect PageBigBox;
        protected BitmapSource BitmapSource;
        
        internal void Configure(Rect imageBox, Rect smallBox, Rect bigBox, BitmapSource bitmapSource)
        {
            ImageBox = imageBox;
            PageSmallBox = smallBox;
            PageBigBox = bigBox;
            BitmapSource = bitmapSource;
        }

        /// <summary>
        /// bandLevel is passed by ref so a strategy can advance the caller's band counter.
        /// </summary>
        internal abstract void Apply(SombDetailReportBand parentBand, ref int bandLevel);
    }
}
