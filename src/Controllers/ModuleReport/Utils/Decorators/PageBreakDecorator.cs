/*
 * An AroundDecorator whose control is one XRPageBreak, created per decorator and reused on every
 * CreateBand. By default it is inserted before the existing controls.
 */
using System;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Decorators
{
    internal class PageBreakDecorator : AroundDecorator
    {
        public PageBreakDecorator(DetailBandBuilder builder, Func<bool> conditionToAddPageBreak, bool isBefore = true) : base(builder, new XRPageBreak(), conditionToAddPageBreak, isBefore)
        {
        }
    }
}
