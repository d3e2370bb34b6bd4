using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.ViewModels.TemplateViewModels
{
    /// <summary>
    /// The templates list of the start page and its selection.
    /// </summary>
    public class TemplatesViewModel : ViewModelBase
    {
        private TemplateInformation _selectedTemplate;

        /// <summary>
        /// Gets or sets the selected template.
        /// </summary>
        public TemplateInformation SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                if (_selectedTemplate != value)
                {
                    _selectedTemplate = value;
                    OnPropertyChanged("SelectedTemplate");
                }
            }
        }
    }
}
