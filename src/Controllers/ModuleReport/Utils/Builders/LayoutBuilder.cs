/*
 * Contract for layouts. UpdateControlsLayout positions and creates the controls, and TotalHeight
 * is read after it.
 */
using System.Collections.Generic;
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal abstract class LayoutBuilder
    {
        internal abstract IEnumerable<XRControl> UpdateControlsLayout();
        internal abstract float TotalHeight();
    }
}
