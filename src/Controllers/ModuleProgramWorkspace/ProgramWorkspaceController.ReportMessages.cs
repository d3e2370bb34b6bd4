/*
 * Builds the warning lists shown when the controller's management level changes, and keeps
 * neighbouring double-word or float entries of the global variable list consistent after one of
 * them is edited. BuildReportMessages gathers warnings from the display and behaviour builders,
 * plus three more builders, comparing the stored project against the level chosen in
 * _cpuBehaviorViewModel. Changes needed if the user goes ahead are not applied here; they are
 * appended as deferred actions to the shared actionsIfContinue list for the caller to run.
 * ManageSearching scrolls the properties view to the first variable whose address matches the
 * quick-search text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;



using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.FastTask;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using PlcBehavior = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        #region Private Methods
        /// <summary>
        /// Update double words after a float of globalvariablelist
        /// </summary>
        private void UpdateDoubleWords()
        {
            // Entry i spans words i and i+1 and entry i+1 spans words i+1 and i+2, so neighbours
            // share one 16-bit word that must be rewritten in both places.
            var selectedFloat = _selectedDataObjectVm as IDoubleWordViewModel;
            if (selectedFloat != null && selectedFloat.IsValid) //update of the next and previous doublewords
            {
                // BaseObject.Index is used directly as the position in _allDataObjectsVm, so both
                // must stay in the same order.
                int index = selectedFloat.BaseObject.Index;
                byte[] buffer = BitConverter.GetBytes(selectedFloat.NonNullableValue);
                // The last entry has no following neighbour, so only the previous one is updated.
                if (index < _allDataObjectsVm.Count - 1)
                {
                    byte[] nextBuffer1, nextBuffer2 = new byte[4];
                    nextBuffer1 = BitConverter.GetBytes(((ConstantDoubleWordViewModel)_allDataObjectsVm[index + 1]).NonNullableValue);
                    // The next entry keeps its own upper two bytes and takes the selected value's
                    // upper two bytes as its lower word. Example with a 32-bit value on a
                    // little-endian machine: selected 0x11223344 and next 0xAABBCCDD give next =
                    // 0xAABB1122.
                    nextBuffer2[2] = nextBuffer1[2];
                    nextBuffer2[3] = nextBuffer1[3];
                    nextBuffer2[0] = buffer[2];
                    nextBuffer2[1] = buffer[3];
                    int value = BitConverter.ToInt32(nextBuffer2, 0);
                    ((IDoubleWordViewModel)_allDataObjectsVm[index + 1]).SetDoubleValue(value);
                }
                // The first entry has no previous neighbour.
                if (index > 0)
                {
                    byte[] nextBuffer1, nextBuffer2 = new byte[4];
                    nextBuffer1 = BitConverter.GetBytes(((IDoubleWordViewModel)_allDataObjectsVm[index - 1]).NonNullableValue);
                    // The previous entry keeps its lower two bytes and takes the selected value's
                    // lower two bytes as its upper word. With the same numbers, previous
                    // 0xAABBCCDD becomes 0x3344CCDD.
                    nextBuffer2[2] = buffer[0];
                    nextBuffer2[3] = buffer[1];
                    nextBuffer2[0] = nextBuffer1[0];
                    nextBuffer2[1] = nextBuffer1[1];
                    int value = BitConverter.ToInt32(nextBuffer2, 0);
                    ((IDoubleWordViewModel)_allDataObjectsVm[index - 1]).SetDoubleValue(value);
                }
            }
        }

        /// <summary>
        /// Update floats after a DoubleWord of globalvariablelist
        /// </summary>
        private void UpdateFloats()
        {
            // This is the float counterpart of UpdateDoubleWords. The same overlapping-word rule
            // applies, but neighbours are read and rebuilt as raw float bits through ToSingle
            // rather than as integers.
            var selectedDoubleWordVm = _selectedDataObjectVm as IFloatViewModel;
            if (selectedDoubleWordVm != null && selectedDoubleWordVm.IsValid) //update of the next and previous Floats
            {
                int index = selectedDoubleWordVm.BaseObject.Index;
                byte[] buffer = BitConverter.GetBytes(selectedDoubleWordVm.NonNullableValue);
                if (index < _allDataObjectsVm.Count - 1)
                {
                    byte[] nextBuffer1, nextBuffer2 = new byte[4];
                    nextBuffer1 = BitConverter.GetBytes(((IFloatViewModel)_allDataObjectsVm[index + 1]).NonNullableValue);
                    // The next float keeps its high two bytes and takes the selected float's high
                    // two bytes as its low half.
                    nextBuffer2[2] = nextBuffer1[2];
                    nextBuffer2[3] = nextBuffer1[3];
                    nextBuffer2[0] = buffer[2];
                    nextBuffer2[1] = buffer[3];
                    float value = BitConverter.ToSingle(nextBuffer2, 0);
                    ((IFloatViewModel)_allDataObjectsVm[index + 1]).SetFloatValue(value);
                }
                if (index > 0)
                {
                    byte[] nextBuffer1, nextBuffer2 = new byte[4];
                    nextBuffer1 = BitConverter.GetBytes(((IFloatViewModel)_allDataObjectsVm[index - 1]).NonNullableValue);
                    // The previous float keeps its low two bytes and takes the selected float's
                    // low two bytes as its high half.
                    nextBuffer2[2] = buffer[0];
                    nextBuffer2[3] = buffer[1];
                    nextBuffer2[0] = nextBuffer1[0];
                    nextBuffer2[1] = nextBuffer1[1];
                    float value = BitConverter.ToSingle(nextBuffer2, 0);
                    ((IFloatViewModel)_allDataObjectsVm[index - 1]).SetFloatValue(value);
                }
            }
        }

        /// <summary>
        /// manage serching in globalvariablelist according to txboxContentinvalid
        /// </summary>
        private void ManageSearching()
        {
            // This goes through the IDataErrorInfo indexer, where an empty result means the search
            // text passed validation. Nothing is searched while an error is reported.
            string errors = this["QuickSearch"];
            if (string.IsNullOrEmpty(errors) && AllDataObjectsVm != null && !string.IsNullOrEmpty(_quickSearch))
            {
                // Only the search text is upper-cased and Contains compares exactly, so an address
                // matches only where its characters already appear in upper case. Only the first
                // match is used.
                var foundItem = AllDataObjectsVm.FirstOrDefault(o => o.BaseObject.Address.Contains(_quickSearch.ToUpperInvariant()));
                if (_dataPropertiesView != null && foundItem != null)
                {
                    _dataPropertiesView.BringItemIntoView(foundItem);
                }
            }
        }

        /// <summary>
        /// Both keys are always present, so callers can index true and false without checking.
        /// Every builder appends to the same action lists, in the order called here, so
        /// hardware-related actions come last.
        /// </summary>
        private Dictionary<bool, List<ReportMessage>> BuildReportMessages(List<Action> actionsIfContinue, List<Action> actionsIfCancel)
        {
            Dictionary<bool, List<ReportMessage>> reportMessageList = new Dictionary<bool, List<ReportMessage>>
            {
                { 
                    true, 
                    new List<ReportMessage>() 
                },
                { 
                    false, 
                    new List<ReportMessage>() 
                }
            };

            // These four builders feed the true list; only the hardware builder feeds the false
            // list.
            reportMessageList[true].AddRange(BuildDisplayReportMessages(actionsIfContinue, actionsIfCancel));
            reportMessageList[true].AddRange(BuildBehaviourConfigurationReportMessages(actionsIfContinue, actionsIfCancel));
            reportMessageList[true].AddRange(BuildSoftwareConfigurationReportMessages(actionsIfContinue, actionsIfCancel));
            reportMessageList[true].AddRange(BuildGlobalPropertiesReportMessages(actionsIfContinue, actionsIfCancel));

            reportMessageList[false].AddRange(BuildHardwareConfigurationReportMessages(actionsIfContinue, actionsIfCancel));
            return reportMessageList;
        }

        private IEnumerable<ReportMessage> BuildDisplayReportMessages(List<Action> actionsIfContinue, List<Action> actionsIfCancel)
        {
            List <ReportMessage> reportMessageList = new List<ReportMessage>();
            // Without a display configuration there is nothing to warn about and no action is
            // queued.
            if (CurrentProject.DisplayConfiguration != null)
            {
                //1. Check display change on ML
                List<string> deallocMessage;
                // The out list holds one message per item affected by the level change, and each
                // becomes a separate warning.
                bool dowsgradeML = CheckFunctionalLevelChangeForDisplay(CurrentProject.DisplayConfiguration, CurrentProject.ManagementLevel, _cpuBehaviorViewModel.ManagementLevelSelected, out deallocMessage);
                if (dowsgradeML)
                {
                    foreach (var message in deallocMessage)
                    {
                        reportMessageList.Add(new ReportMessage(DeviceMessageLevel.Warning, message, true));
                    }
                }

                // Reset the Modbus serial line client protocol if the selected level does not support display step 1
                if (_cpuBehaviorViewModel.ManagementLevelSelected < CurrentProject.ManagementLevel && !Supports.SupportsDisplayStep1(_cpuBehaviorViewModel.ManagementLevelSelected))
                {
                    // The second serial line is looked up now, so the deferred action later
                    // changes this same entity even if the configuration is replaced in between.
                    SerialLineEntity secondSl = SerialLineHelper.GetSL2Entity(CurrentProject.HardwareConfiguration.Plc);
                    actionsIfContinue.Add(
                        () =>
                        {
                            // Only lines using the Modbus serial line client are switched to
                            // ASCII. Each gets a fresh display entity so no display settings from
                            // the old protocol remain.
                            if (CurrentProject.HardwareConfiguration.Plc.SerialLineConfiguration.Protocol == Protocol.ModbusSeriallineClient)
                            {
                                CurrentProject.HardwareConfiguration.Plc.SerialLineConfiguration.Protocol = Protocol.ASCII;
                                CurrentProject.HardwareConfiguration.Plc.SerialLineConfiguration.DisplayEntity = new SerialLineDisplayEntity();
                            }

                            // A controller without a second serial line returns null here, and
                            // that line is skipped.
                            if (secondSl != null)
                            {
                                if (secondSl.Protocol == Protocol.ModbusSeriallineClient)
                                {
                                    secondSl.Protocol = Protocol.ASCII;
                                    secondSl.DisplayEntity = new SerialLineDisplayEntity();
                                }
                            }
                        });
                }
            }

            return reportMessageList;
        }

        private IEnumerable<ReportMessage> BuildBehaviourConfigurationReportMessages(List<Action> actionsIfContinue, List<Action> actionsIfCancel)
        {
            List<ReportMessage> reportMessageList = new List<ReportMessage>();
            // Because of the else-if, at most one fast-task warning is added, and the 5 ms limit
            // is checked first. For example, a period of 1 on a level lacking both features warns
            // only about 5 ms. A period of 1 on a level that allows under 5 ms but not under 2 ms
            // warns about 2 ms. These warnings queue no action.
            if (!Supports.SupportsFastLower5Milli(_cpuBehaviorViewModel.ManagementLevelSelected) && CurrentProject.SoftwareConfiguration.FastTask.Period < 5)
            {
                reportMessageList.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.WarningPerdiodicTaskCycleChange, 5), true));
            }
            else if (!Supports.SupportsFastLower2Milli(_cpuBehaviorViewModel.ManagementLevelSelected) && CurrentProject.SoftwareConfiguration.FastTask.Period < 2)
            {
                reportMessageList.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.WarningPerdiodicTaskCycleChange, 2), true));
            }

            // The master task is checked separately, so it can warn alongside a fast-task warning.
            if (!Supports.SupportsMastOneMilli(_cpuBehaviorViewModel.ManagementLevelSelected) && CurrentProject.SoftwareConfiguration.MastTask.PeriodScan < 2)
            {
                reportMessageList.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.WarningPerdiodicTaskCycleChange, 2), true));
            }

            if (!Supports.SupportsUnconditionalStartRun(_cpuBehaviorViewModel.ManagementLevelSelected))
            {
                // Both the saved project value and the value currently being edited are checked,
                // so an unsaved Alw selection also triggers the warning.
                if (CurrentProject.SoftwareConfiguration.CpuBehavior.StartingMode == PlcBehavior.StartingModes.Alw
                    || _cpuBehaviorViewModel.StartingMode == PlcBehavior.StartingModes.Alw)
                {
                    reportMessageList.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.WarningStartingModeChange, true));
                    // The reset touches only the view model and runs only if the caller executes
                    // the continue actions.
                    actionsIfContinue.Add(() =>
                    {
                        _cpuBehaviorViewModel.StartingMode = PlcBehavior.StartingModes.Nvm; // Set to NVM
                    });
                }
            }

            if (!Supports.SupportsStringEndChars(_cpuBehaviorViewModel.ManagementLevelSelected))
            {
                // Any end character other than None in either the project or the view model is
                // reported.
                if (CurrentProject.SoftwareConfiguration.CpuBehavior.StringEndChar != PlcBehavior.StringEndChars.None
                    || _cpuBehaviorViewModel.StringEndChar != PlcBehavior.StringEndChars.None)
                {
                    reportMessageList.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.WarningStringEndCharChange, true));
                    actionsIfContinue.Add(() =>
                    {
                        _cpuBehaviorViewModel.StringEndChar = PlcBehavior.StringEndChars.None; // Set to None
                    });
                }
            }

            return reportMessageList;
        }
        #endregion
    }
}
