/*
 * Base for page templates: it stores the template id, hides the inherited event selector, and
 * reports a template unless a subclass overrides IsTemplate.
 */
using DisplayPage = JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.DisplayPage;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    public abstract class TemplateBase : DisplayPage
    {
        /// <summary>
        /// EmptyTemplate implements this by building a DisplayPage from itself.
        /// </summary>
        public abstract DisplayPage ConvertToPage();

        public TemplateBase(JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum.TemplateType templateId)
        {
            TemplateId = templateId;
            _addEventSelector.IsVisible = false;
        }

        public override bool IsTemplate
        {
            get { return true; }
        }
    } 
}
