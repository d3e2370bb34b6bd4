/*
 * Base type for builders that produce a System.Drawing Image on demand through Image().
 */
using System.Drawing;


namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Builders
{
    /// <summary>
    /// primitive factories
    /// </summary>
    internal abstract class AbstractImageBuilder
    {
        public abstract Image Image();
    }
}
