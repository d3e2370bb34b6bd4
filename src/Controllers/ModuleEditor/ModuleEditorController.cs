/*
 * Holds which configuration view the module editor is showing and notifies bound views when it
 * changes.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    public class ModuleEditorController : BaseController<IModuleEditorView>
    {
        private ConfigurationViewType _currentConfigurationType;

        // CurrentConfigurationType
        public ConfigurationViewType CurrentConfigurationType
        {
            get
            {
                return this._currentConfigurationType;
            }

            set
            {
                // The notification is raised only for a different value, so assigning the current
                // view type again does nothing.
                if (_currentConfigurationType != value)
                {
                    _currentConfigurationType = value;
                    RaisePropertyChanged("CurrentConfigurationType");
                }
            }
        }
    }
}
