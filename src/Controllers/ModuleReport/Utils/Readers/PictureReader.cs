/*
 * Wraps a PictureBoxBuilder and casts each Create result to XRPictureBox, so the builder must
 * return that type or null; any other control type throws InvalidCastException.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;
using DevExpress.XtraReports.UI;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Readers
{
    internal class PictureReader
    {
        private readonly PictureBoxBuilder _builder;

        internal PictureReader(PictureBoxBuilder builder)
        {
            _builder = builder;
        }

        internal XRPictureBox CreatePictureBox()
        {
            return (XRPictureBox) _builder.Create();
        }

    }
}
