namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Interface of the word (16 bits) object view models, beside IDoubleWordViewModel and
    /// IFloatViewModel.
    /// </summary>
    public interface IWordViewModel : IDataConfigurationViewModel
    {
    }
}
