/*
 * Shared base for layouts that place a sequence of control builders. The builders are copied in
 * the given order, and that order is the placement order.
 */
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    internal abstract class FlowLayoutBuilder : LayoutBuilder
    {
        protected List<AbstractXrControlBuilder> ControlBuilders = new List<AbstractXrControlBuilder>();


        internal FlowLayoutBuilder(IEnumerable<AbstractXrControlBuilder> builders)
        {
            ControlBuilders.AddRange(builders);
        }
    }
}
