using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public interface IConfigurationViewModelBase : IDirtyViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Only a getter, so the underlying object cannot be swapped through this contract.
        /// </summary>
        BasePlcObject BaseObject { get;}

        /// <summary>
        /// A symbol change may raise the unicity error flag below.
        /// </summary>
        string Symbol { get; set; }
        /// <summary>
        /// true if a symbolUnicity error is detected (Device under the solution have the same symbol)
        /// </summary>
        bool HasSymbolUnicityError { get; set; }

        /// <summary>
        /// Read-only here, so implementers decide visibility themselves.
        /// </summary>
        bool IsVisible { get; }

    }
}
