using System.Collections.Generic;
using System.Collections.ObjectModel;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// Configuration option related to the device configuration recalculation
    /// </summary>
    public class ObsoleteConfOptionViewModel : ViewModelBase
    {
        #region Members

        private readonly ObservableCollection<PtoDriveOptionViewModel> _ptoDriveOptionViewModel;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the option relative to obsolete PTO drive
        /// </summary>
        public ObservableCollection<PtoDriveOptionViewModel> PtoDriveOptionViewModel
        {
            get
            {
                return _ptoDriveOptionViewModel;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new Obsolete configuration option view model with the specified obsolete PTO drives.
        /// </summary>
        /// <param name="drivePtoAddresses">The obsolete PTO drive addresses</param>
        public ObsoleteConfOptionViewModel(IEnumerable<string> drivePtoAddresses)
        {
            // One option is created per address, in the order given; an empty sequence yields an
            // empty list, and a null sequence throws.
            _ptoDriveOptionViewModel = new ObservableCollection<PtoDriveOptionViewModel>();

            foreach (var drivePtoAddress in drivePtoAddresses)
            {
                // Duplicate addresses are not merged and each produces its own option.
                _ptoDriveOptionViewModel.Add(new PtoDriveOptionViewModel(drivePtoAddress));
            }
        } 
    }
}
