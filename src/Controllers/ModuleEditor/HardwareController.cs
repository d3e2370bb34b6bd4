using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// Base of the hardware editors whose configuration can be copied to the clipboard and pasted on
    /// another object of the same module reference.
    /// </summary>
    /// <typeparam name="TCopyPaste">The clipboard holder of the configuration (carries the module reference).</typeparam>
    public abstract class HardwareController<TCopyPaste> : BaseController<ICommonView> where TCopyPaste : class, new()
    {
        #region Copy

        /// <summary>
        /// Determines whether the configuration of the selected object can be copied.
        /// </summary>
        protected abstract bool CopyConfigurationCommandCanExecute();

        /// <summary>
        /// Copies the configuration of the selected object to the clipboard.
        /// </summary>
        protected abstract void CopyConfigurationCommandExecute();

        /// <summary>
        /// A configuration can be copied when there is one.
        /// </summary>
        protected bool CopyConfigurationCommandCanExecute(TCopyPaste copy)
        {
            return copy != null;
        }

        /// <summary>
        /// Puts the configuration on the clipboard.
        /// </summary>
        protected void CopyConfigurationCommandExecute(TCopyPaste copy)
        {
            ClipboardHelper.SetXmlDataToClipboard(copy);
        }

        #endregion

        #region Paste

        /// <summary>
        /// Determines whether the clipboard configuration can be pasted on the selected object.
        /// </summary>
        protected abstract bool PasteConfigurationCommandCanExecute();

        /// <summary>
        /// Pastes the clipboard configuration on the selected object.
        /// </summary>
        protected abstract void PasteConfigurationCommandExecute();

        /// <summary>
        /// The clipboard must hold a configuration of the same kind, copied from a module of the same
        /// reference as the target.
        /// </summary>
        protected bool PasteConfigurationCommandCanExecute(TCopyPaste target)
        {
            TCopyPaste clipboard = ClipboardHelper.GetXmlDataFromClipboard<TCopyPaste>();
            if (clipboard == null || target == null)
            {
                return false;
            }

            return string.Equals((string)((dynamic)clipboard).Reference, (string)((dynamic)target).Reference);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks the hardware configuration and validates the program again after a change was
        /// saved or pasted.
        /// </summary>
        protected void RunValidation()
        {
            ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>().CheckHardwareConfigurationOffline();
            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
        }

        #endregion
    }
}
