using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// One section of the report settings: whether it is printed and whether it prints only used data.
    /// </summary>
    public class SubReportSettingViewModel : DirtyViewModelBase
    {
        private bool _isSelected;
        private bool _printOnlyUsedData;

        /// <summary>
        /// Creates the setting of <paramref name="subReport"/> with the settings of its shown children.
        /// </summary>
        public SubReportSettingViewModel(SubReport subReport, List<SubReportSettingViewModel> children)
        {
            SubReport = subReport;
            Children = children;
        }

        /// <summary>
        /// Gets the section of the report configuration.
        /// </summary>
        public SubReport SubReport { get; private set; }

        /// <summary>
        /// Gets the settings of the sections below this one.
        /// </summary>
        public List<SubReportSettingViewModel> Children { get; private set; }

        /// <summary>
        /// Gets or sets whether the section is printed.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets or sets whether the section prints only the data the program uses (its data selection).
        /// </summary>
        public bool PrintOnlyUsedData
        {
            get { return _printOnlyUsedData; }
            set
            {
                _printOnlyUsedData = value;
                OnPropertyChanged("PrintOnlyUsedData");
            }
        }
    }
}
