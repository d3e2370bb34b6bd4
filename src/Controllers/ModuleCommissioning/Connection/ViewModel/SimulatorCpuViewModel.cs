/*
 * Specializes the connected CPU view model for a simulated controller: IsSimulator reports true,
 * and the exposed name is a fixed localized label.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    public class SimulatorCpuViewModel : ConnectedCpuViewModel
    {
        #region Properties

        /// <summary>
        /// Overrides the base default of false.
        /// </summary>
        public override bool IsSimulator
        {
            get { return true; }
        }

        public override string ExposedName
        {
            get { return LocalizationResources.lblSimulator; }
        }
        #endregion Properties
    }
}
