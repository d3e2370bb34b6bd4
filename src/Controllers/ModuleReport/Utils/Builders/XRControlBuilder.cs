/*
 * Wraps an existing XRControl, so Create returns that same instance every time. The position
 * properties read and write the control directly, so layout changes apply to it at once.
 */
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal class XRControlBuilder : AbstractXrControlBuilder
    {
        private readonly XRControl _control;       

        public XRControlBuilder(XRControl control)
        {
            _control = control;
        }

        public override XRControl Create()
        {
            return _control;
        }

        public override float Left
        {
            get { return _control.LeftF; }
            set { _control.LeftF = value; }
        }

        public override float Top
        {
            get { return _control.TopF; }
            set { _control.TopF = value; }
        }

        public override float Width
        {
            get { return _control.WidthF; }
            set { _control.WidthF = value; }
        }

        public override float Height
        {
            get { return _control.HeightF; }
            set { _control.HeightF = value; }
        }
    }
}
