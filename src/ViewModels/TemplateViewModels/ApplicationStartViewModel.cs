using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.ViewModels.TemplateViewModels
{
    /// <summary>
    /// View model of the main window's start page.
    /// </summary>
    public class ApplicationStartViewModel : ViewModelBase
    {
        private readonly TemplatesViewModel _templatesViewModel = new TemplatesViewModel();

        /// <summary>
        /// Gets the templates view model.
        /// </summary>
        public TemplatesViewModel TemplatesViewModel
        {
            get { return _templatesViewModel; }
        }
    }
}
