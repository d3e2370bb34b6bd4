/*
 * Defines a builder that yields a WPF BitmapSource. The concrete builder returns the bitmap passed
 * to its constructor.
 */
using System.Windows.Media.Imaging;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal abstract class AbstractBitmapSourceBuilder
    {
        public abstract BitmapSource BitmapSource();
    }

    internal class BitmapSourceBuilder : AbstractBitmapSourceBuilder
    {
        protected const int DpiImage = 150;

        private readonly BitmapSource _source;

        /// <summary>
        /// This constructor leaves _source null, so BitmapSource returns null unless a derived
        /// class overrides it.
        /// </summary>
        protected BitmapSourceBuilder() { }

        public BitmapSourceBuilder( BitmapSource source )
        {
            _source = source;
        }

        public override BitmapSource BitmapSource()
        {
            return _source;
        }
    }
}
