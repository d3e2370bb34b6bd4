/*
 * Base for builders that each produce one DevExpress XRControl. Layout code sets Left, Top, Width
 * and Height on a builder before calling Create, and subclasses decide whether these values reach
 * the built control.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal abstract class AbstractXrControlBuilder : Composite.ComponentBuilder<XRControl>

    {
        /// <summary>
        /// Protected internal so that TitleBandBuilder can write it directly on a subtitle builder.
        /// The value only matters to subclasses whose Top property reads it.
        /// </summary>
        protected internal float TopF;
        protected float LeftF;
        protected float HeightF;
        protected float WidthF;
        protected BorderSide Borders;

        public abstract float Left { get; set; }
        public abstract float Top { get; set; }
        public abstract float Width { get; set; }
        public abstract float Height { get; set; }
    }
}
