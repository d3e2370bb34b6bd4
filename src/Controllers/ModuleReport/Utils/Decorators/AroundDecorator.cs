/*
 * Wraps a detail band builder and, when a condition returns true, adds one control before or after
 * the band's existing controls. It then recomputes tops so the controls form a single column. A
 * null band or a null condition leaves the band unchanged.
 */
using System;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;
using JaldeMex.Automation.SoMachineBasic.ReportTool;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Decorators
{
    internal class AroundDecorator : DetailBandDecorator
    {
        private readonly XRControl _control;
        private readonly Func<bool> _conditionToAdd;
        private readonly bool _isBefore;

        public AroundDecorator(DetailBandBuilder builder, XRControl control, Func<bool> conditionToAdd, bool isBefore) : base(builder)
        {
            _control = control;
            _conditionToAdd = conditionToAdd;
            _isBefore = isBefore;
        }

        internal override Band CreateBand()
        {
            Band band = base.CreateBand();

            if (null != band &&
                null != _conditionToAdd &&
                _conditionToAdd.Invoke())
            {
                band.Controls.AddRange(new[] {_control});
                // Before: the control takes index 0 and every other control is restacked below it.
                // For example, a control of height 10 with children of heights 20 and 30 gives
                // tops 10 and 30, replacing their earlier tops.
                if (_isBefore)
                {
                    band.Controls.SetChildIndex(_control, 0);
                    float top = _control.HeightF;
                    for (int i = 1; i < band.Controls.Count; i++)
                    {
                        band.Controls[i].TopF = top;
                        top += band.Controls[i].HeightF;
                    }
                }
                else
                {
                    // After: the top starts at the first control's top, and the heights of every
                    // control except the last, which is the added one, are added. For example,
                    // tops starting at 0 with heights 20 and 30 place the control at 50.
                    float top = band.Controls[0].TopF;
                    for (int i = 0; i + 1 < band.Controls.Count; i++)
                    {
                        top += band.Controls[i].HeightF;
                    }

                    int index = band.Controls.Count - 1;
                    band.Controls.SetChildIndex(_control, index);
                    _control.TopF = top;
                }
            }

            return band;
        }

        internal SombDetailBand CreateSombDetailBand()
        {
            return (SombDetailBand)CreateBand();
        }
    }
}
