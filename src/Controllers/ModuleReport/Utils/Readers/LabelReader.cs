/*
 * Wraps a LabelBuilder and returns its Create result as an XRLabel; each call builds a new label,
 * and the builder may re-wrap its lines during that call.
 */
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Readers
{
    internal class LabelReader
    {
        private readonly LabelBuilder _builder;

        internal LabelReader(LabelBuilder builder)
        {
            _builder = builder;
        }

        internal XRLabel CreateLabel()
        {
            return (XRLabel) _builder.Create();
        }

    }
}
