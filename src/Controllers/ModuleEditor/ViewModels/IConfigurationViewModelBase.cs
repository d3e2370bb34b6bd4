/*
 * Defines a configuration view model over a PLC object. It combines the base view model contract,
 * dirty tracking and IDataErrorInfo, which gives WPF bindings an error string per property, and
 * adds a visibility flag.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using Entities = JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// T is limited to BasePlcObject and its subclasses.
    /// </summary>
    public interface IConfigurationViewModelBase<T>: Business.Controllers.CommonView.IViewModelBase<T>, 
        Business.Controllers.Common.IDirtyViewModel, System.ComponentModel.IDataErrorInfo
        where T : BasePlcObject
    {
        bool IsVisible { get; }
    }
}
