/*
 * Abstract base for report control settings: it holds position, size and borders, and each
 * subclass turns them into a DevExpress control through CreateControl.
 */
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils
{
    internal abstract class ControlOptions
    {
        internal float TopF { get; set; }

        internal float LeftF { get; set; }

        internal float HeightF { get; set; }

        internal float WidthF { get; set; }

        internal BorderSide Borders { get; set; }

        internal abstract XRControl CreateControl();
    }
}
