/*
 * Base for builders whose Create returns a TBuildType, placed within the component hierarchy.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Utils.Composite
{
    //Composite design pattern  
    public abstract class ComponentBuilder<TBuildType> : AbstractComponent
    {
        public abstract TBuildType Create();
    }
}
