using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.RtcTime
{
    /// <summary>
    /// Controller for RTC Time management.
    /// </summary>
    public class RtcTimeController : BaseController<IRtcTimeView>
    {
        private readonly IAsyncCodeGeneratorService _codeGenerator;

        /// <summary> The RTC Time ViewModel</summary>
        public RtcTimeViewModel RtcTimeVm { get; set; }

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the RtcTimeController class.
        /// </summary>
        public RtcTimeController()
        {
            _codeGenerator = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();

            RtcTimeVm = new RtcTimeViewModel();

            // Watch the connection and the PLC state to refresh the Enable state.
            ApplicationContext.PropertyChanged += ApplicationContextOnPropertyChanged;
            ConnectionPollingService.Instance.PropertyChanged += PollingServiceChanged;
        }
        #endregion

        #region Event handlers
        private void ApplicationContextOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsConnected")
            {
                // Connection changes and PLC state changes both funnel into one recalculation, so
                // the rule lives in a single place.
                RefreshEnabledFieldInVm();
            }
        }

        private void PollingServiceChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PlcState")
            {
                RefreshEnabledFieldInVm();
            }
        }
        #endregion

        #region Restore values methods
        private void RefreshEnabledFieldInVm()
        {
            // IsEnabled when.
            //      - Connected
            //      - Not Stopped
            RtcTimeVm.IsEnabled =  ApplicationContext.IsConnected &&  ConnectionPollingService.Instance.PlcState != PlcStates.Stopped;
        }
    
        /// <summary>
        /// Retrieve the number of Month and days In Bcd.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public string RetrieveMonthDaysInBcd()
        {
            // In automatic mode every field comes from PcTime; in manual mode the month and day
            // come from PlcDate, while the time fields come from PlcTime.
            int month = RtcTimeVm.IsAuto == JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.RtcTimeManagement.AutomaticTypeEnum.Auto ? RtcTimeVm.PcTime.Month : RtcTimeVm.PlcDate.Month;
            int day = RtcTimeVm.IsAuto == JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.RtcTimeManagement.AutomaticTypeEnum.Auto ? RtcTimeVm.PcTime.Day : RtcTimeVm.PlcDate.Day;

            // The month is taken as the first two digits and the day as the last two, so with
            // month 7 and day 4 the result reads as 0704.
            int retValue = ConversionHelper.ReturnTwoFirstDigits(month) + ConversionHelper.ReturnTwoLastDigits(day);

            // The invariant culture keeps the digits free of culture-specific formatting before
            // they are sent to the controller.
            return retValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Retrieve the number of Hours and Minutes In Bcd.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public string RetrieveHoursMinutesInBcd()
        {
            int hour = RtcTimeVm.IsAuto == JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.RtcTimeManagement.AutomaticTypeEnum.Auto ? RtcTimeVm.PcTime.Hour : RtcTimeVm.PlcTime.Hour;
            int minutes = RtcTimeVm.IsAuto == JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.RtcTimeManagement.AutomaticTypeEnum.Auto ? RtcTimeVm.PcTime.Minute : RtcTimeVm.PlcTime.Minute;

            // Same layout as the month-day word: hours in the first two digits and minutes in the
            // last two, so 13:05 gives 1305.
            int retValue = ConversionHelper.ReturnTwoFirstDigits(hour) + ConversionHelper.ReturnTwoLastDigits(minutes);

            return retValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Retrieve the number of seconds In Bcd.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public string RetrieveSecondsInBcd()
        {
            // Each Retrieve method reads PcTime separately, so in automatic mode the parts can
            // straddle a tick; for example, seconds taken at 12:59:59 and minutes after 13:00
            // would give 13:00:59.
            int seconds = RtcTimeVm.IsAuto == JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.RtcTimeManagement.AutomaticTypeEnum.Auto ? RtcTimeVm.PcTime.Second : RtcTimeVm.PlcTime.Second;
            return ConversionHelper.ReturnTwoLastDigits(seconds).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Retrieve the century and years In Bcd.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public string RetrieveCenturysYearsInBcd()
        {
            int year = RtcTimeVm.IsAuto == JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.RtcTimeManagement.AutomaticTypeEnum.Auto ? RtcTimeVm.PcTime.Year : RtcTimeVm.PlcDate.Year;
            // The whole four-digit year is converted at once, so the century and the year within
            // it travel in one value.
            return ConversionHelper.ToBcd(year).ToString(CultureInfo.InvariantCulture);
        }
        #endregion
        #region Commands
        /// <summary>
        /// Action when the user want to "Apply" the current RTC Time values in Plc.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void ApplyCommandExecute()
        {
            LoggerExtension.LogInfo(this, "UserAction: ApplyRtcTimeManagementCommandExecute");

            // The operation lock stays held until the asynchronous callback releases it, or is
            // released here when the write cannot start; if the callback never runs, other
            // operations remain blocked.
            AsyncHelper.LockOperation();
            try
            {
                _codeGenerator.BeginSetRtcTime(RetrieveSecondsInBcd(), RetrieveHoursMinutesInBcd(), RetrieveMonthDaysInBcd(), RetrieveCenturysYearsInBcd(), t =>
                {
                    try
                    {
                        var result = _codeGenerator.EndSetRtcTime(t);
                        AsyncHelper.TestActionResult(result, false);
                        // The dirty state is cleared only when the controller accepted the time, so a
                        // failed apply can be retried.
                        if (result.Success)
                        {
                            RtcTimeVm.SetClean();
                        }
                    }
                    finally
                    {
                        AsyncHelper.UnlockOperation();
                    }
                }, null);
            }
            catch (Exception)
            {
                AsyncHelper.UnlockOperation();
                throw;
            }
        }

        /// <summary>
        /// Condition if the ApplyRtcTimeManagement can be executed.
        /// </summary>
        /// <returns></returns>
        public bool ApplyCommandCanExecute()
        {
            // Apply requires unsaved edits, a connection and no other operation in progress, which
            // prevents overlapping time writes.
            return RtcTimeVm.Dirty && !ApplicationContext.OperationInProgress && ApplicationContext.IsConnected;
        }
        #endregion
    }
}
