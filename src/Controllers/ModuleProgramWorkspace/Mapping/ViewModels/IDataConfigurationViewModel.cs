using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Interface implmented by data configuration (data editor) views model
    /// </summary>
    public interface IDataConfigurationViewModel : IViewModelBase<BasePlcObject>, IDirtyViewModel, IReleaseEvent, IDataErrorInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// Update home's symbole's unicity
        /// </summary>
        void RefreshSymbolUnicity();

        /// <summary>
        /// Gets a value indicating whether to edit online.
        /// </summary>
        /// <value><c>true</c> if it's possible to edit online; otherwise, <c>false</c>.</value>
        bool IsEditableOnline { get; }

        /// <summary>
        /// Gets the concrete view model. It it not me
        /// </summary>
        IDataConfigurationViewModel ConcreteViewModel { get; }
    }
}
