/*
 * Empty common base shared by composites and component builders.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Composite
{
    public abstract class AbstractComponent
    {
    }
}
