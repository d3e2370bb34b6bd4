using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    public partial class ReportRepositoryBase : IReportRepository
    {
        #region IReportRepository Members

        /// <summary>
        /// Gets the list of all Input Register data parameters.
        /// </summary>
        public IEnumerable<ReportNetworkData> GetInputRegister(Guid guid)
        {
            // Duplicate entries are dropped when ReportNetworkData has value equality. The return
            // type is IEnumerable, so the caller must not count on any order.
            var reportData = new HashSet<ReportNetworkData>();

            // When set, only registers flagged as used are listed. When clear, every register is
            // listed.
            var usedOnly = GetShowUsed();

            foreach (var item in CurrentProject.HardwareConfiguration.Plc.Cpu.InputRegisters.Where(
                item => !usedOnly || item.Used))
            {
                reportData.Add(new ReportNetworkData(item));
            }

            return reportData;
        }


        /// <summary>
        /// Gets the list of all Holding Register data parameters.
        /// </summary>
        public IEnumerable<ReportNetworkData> GetHoldingRegister(Guid guid)
        {
            var reportData = new HashSet<ReportNetworkData>();

            var usedOnly = GetShowUsed();

            foreach (var item in CurrentProject.HardwareConfiguration.Plc.Cpu.HoldingRegisters.Where(
                item => !usedOnly || item.Used))
            {
                reportData.Add(new ReportNetworkData(item));
            }

            return reportData;
        }

        /// <summary>
        /// Gets the list of all I/O Scanner Digital Inputs.
        /// </summary>
        public IEnumerable<ReportIoScannerData> GetDigitalInputsIoScanner(Guid guid)
        {
            var listUnit = new HashSet<ReportIoScannerData>();
            var ioScannerIndex = 0;
            // The index out value is never read. Only the entity matters here.
            var ioScanner = IoScannerHelper.GetIoScannerEntity(CurrentProject, out ioScannerIndex, false);

            // When the project has no I/O scanner, an empty list is returned, never null.
            if (ioScanner != null)
            {
                var usedOnly = GetShowUsed();
                foreach (var item in ioScanner.DigitalInputsIoScanner.Where(i => !usedOnly || i.Used))
                {
                    listUnit.Add(new ReportIoScannerData(item));
                }
            }

            return listUnit;
        }

        /// <summary>
        /// Gets the list of all I/O Scanner Digital Outputs.
        /// </summary>
        public IEnumerable<ReportIoScannerData> GetDigitalOutputsIoScanner(Guid guid)
        {
            var listUnit = new HashSet<ReportIoScannerData>();
            var ioScannerIndex = 0;
            var ioScanner = IoScannerHelper.GetIoScannerEntity(CurrentProject, out ioScannerIndex, false);

            if (ioScanner != null)
            {
                var usedOnly = GetShowUsed();
                foreach (var item in ioScanner.DigitalOutputsIoScanner.Where(i => !usedOnly || i.Used))
                {
                    listUnit.Add(new ReportIoScannerData(item));
                }
            }

            return listUnit;
        }

        /// <summary>
        /// Gets the list of all I/O Scanner register inputs.
        /// </summary>
        public IEnumerable<ReportIoScannerData> GetRegisterInputsIoScanner(Guid guid)
        {
            var listUnit = new HashSet<ReportIoScannerData>();
            var ioScannerIndex = 0;
            var ioScanner = IoScannerHelper.GetIoScannerEntity(CurrentProject, out ioScannerIndex, false);

            if (ioScanner != null)
            {
                var usedOnly = GetShowUsed();
                foreach (var item in ioScanner.RegisterInputsIoScanner.Where(i => !usedOnly || i.Used))
                {
                    listUnit.Add(new ReportIoScannerData(item));
                }
            }

            return listUnit;
        }

        /// <summary>
        /// Gets the list of all I/O Scanner register outputs.
        /// </summary>
        public IEnumerable<ReportIoScannerData> GetRegisterOutputsIoScanner(Guid guid)
        {
            var listUnit = new HashSet<ReportIoScannerData>();
            var ioScannerIndex = 0;
            var ioScanner = IoScannerHelper.GetIoScannerEntity(CurrentProject, out ioScannerIndex, false);

            if (ioScanner != null)
            {
                var usedOnly = GetShowUsed();
                foreach (var item in ioScanner.RegisterOutputsIoScanner.Where(i => !usedOnly || i.Used))
                {
                    listUnit.Add(new ReportIoScannerData(item));
                }
            }

            return listUnit;
        }

        /// <summary>
        /// Gets the list of all I/O Scanner register status.
        /// </summary>
        public IEnumerable<ReportIoScannerData> GetIoScannerStatus(Guid guid)
        {
            var listUnit = new HashSet<ReportIoScannerData>();
            var ioScannerIndex = 0;
            var ioScanner = IoScannerHelper.GetIoScannerEntity(CurrentProject, out ioScannerIndex, false);

            if (ioScanner != null)
            {
                var usedOnly = GetShowUsed();
                foreach (var item in ioScanner.RegisterDeviceStatusIoScanner.Where(i => !usedOnly || i.Used))
                {
                    listUnit.Add(new ReportIoScannerData(item));

                    var address = item.Address;
                    // Status inputs are matched to a device by address prefix, so each device's
                    // status inputs are listed right after that device. A device that the filter
                    // excludes takes its status inputs out of the report too, even if those inputs
                    // are used.
                    foreach (var input in ioScanner.RegisterInputsStatusIoScanner.Where(
                        i =>
                            i.Address.StartsWith(address) &&
                            (!usedOnly || i.Used)))
                    {
                        // The set can hold only one equal entry, so a status input that matches
                        // the prefix of more than one device is not added twice if
                        // ReportIoScannerData has value equality.
                        listUnit.Add(new ReportIoScannerData(input));
                    }
                }
            }

            return listUnit;
        }

        /// <summary>
        /// Gets the list of all timers.
        /// </summary>
        public ReportFbTimersCollection GetTimersData(Guid guid)
        {
            // Memory allocation
            var timersMemoryAllocation = CurrentProject.SoftwareConfiguration.TimersMemoryAllocation;

            // The used-only flag goes into the collection, which does the filtering itself. The
            // full array is passed whatever the flag is.
            var usedOnly = GetShowUsed();

            // There are always all of the timers in the memory allocation,
            // hence no need to check whether there are any Timer from Timers collection in the allocation.
            var timersData = CurrentProject.SoftwareConfiguration.Timers.ToArray();
            return new ReportFbTimersCollection(usedOnly, timersMemoryAllocation, timersData);
        }

        /// <summary>
        /// Gets the list of all FbCounters.
        /// </summary>
        public ReportFbCountersCollection GetFbCounters(Guid guid)
        {
            // Memory allocation
            var countersMemoryAllocation = CurrentProject.SoftwareConfiguration.CountersMemoryAllocation;

            var usedOnly = GetShowUsed();

            // There are always all of the Counters in the memory allocation,
            // hence no need to check whether there are any Counter from Counters collection in the allocation.
            var countersData = CurrentProject.SoftwareConfiguration.Counters.ToArray();
            return new ReportFbCountersCollection(usedOnly, countersMemoryAllocation, countersData);
        }

        /// <summary>
        /// Gets the list of all FbMessageBlocks.
        /// </summary>
        public ReportFbMsgsCollection GetFbMessageBlocks(Guid guid)
        {
            // It is possible to have no MSG_XX on the device -> do not access collection in memory allocation.

            var usedOnly = GetShowUsed();

            // No memory allocation is passed, so an empty MessageBlocks collection is fine.
            var messageBlocksData = CurrentProject.SoftwareConfiguration.MessageBlocks.ToArray();
            return new ReportFbMsgsCollection(usedOnly, messageBlocksData);
        }

        /// <summary>
        /// Gets the list of all FbRegisters.
        /// </summary>
        public ReportFbRegistersCollection GetFbRegisters(Guid guid)
        {
            // Memory allocation
            var registersMemoryAllocation = CurrentProject.SoftwareConfiguration.RegistersMemoryAllocation;

            var usedOnly = GetShowUsed();

            // There are always all of the Registers in the memory allocation,
            // hence no need to check whether there are any Register from Registers collection in the allocation.
            var registersData = CurrentProject.SoftwareConfiguration.Registers.ToArray();
            return new ReportFbRegistersCollection(usedOnly, registersMemoryAllocation, registersData);
        }

        /// <summary>
        /// Gets the list of all drum registers.
        /// </summary>
        public ReportDrumRegistersCollectionData GetFbDrumRegisters(Guid guid)
        {
            // Memory allocation
            var drumsMemoryAllocation = CurrentProject.SoftwareConfiguration.DrumsMemoryAllocation;

            var usedOnly = GetShowUsed();

            // There are always all of the drums in the memory allocation,
            // hence no need to check whether there are any drum from Drums collection in the allocation.
            var drumsData = CurrentProject.SoftwareConfiguration.Drums.ToArray();
            return new ReportDrumRegistersCollectionData(usedOnly, drumsMemoryAllocation, drumsData);
        }

        /// <summary>
        /// Gets the list of all FbShiftBitRegisters.
        /// </summary>
        public ReportFbShiftBitRegisterCollection GetFbShiftBitRegisters(Guid guid)
        {
            // Memory allocation
            var shiftBitRegistersMemoryAllocation = CurrentProject.SoftwareConfiguration.SbrsMemoryAllocation;

            var usedOnly = GetShowUsed();

            // There are always all of the ShiftBitRegisters in the memory allocation,
            // hence no need to check whether there are any ShiftBitRegister from ShiftBitRegisters collection in the allocation.
            var shiftBitRegistersData = CurrentProject.SoftwareConfiguration.ShiftBitRegisters.ToArray();
            return new ReportFbShiftBitRegisterCollection(usedOnly, shiftBitRegistersMemoryAllocation,
                shiftBitRegistersData);
        }

        /// <summary>
        /// Gets the list of all FbStepCounters.
        /// </summary>
        public ReportFbStepCountersCollection GetFbStepCounters(Guid guid)
        {
            // Memory allocation
            var stepCountersMemoryAllocation = CurrentProject.SoftwareConfiguration.ScsMemoryAllocation;

            var usedOnly = GetShowUsed();

            // There are always all of the StepCounters in the memory allocation,
            // hence no need to check whether there are any StepCounter from StepCounters collection in the allocation.
            var stepCounterData = CurrentProject.SoftwareConfiguration.StepCounters.ToArray();
            return new ReportFbStepCountersCollection(usedOnly, stepCountersMemoryAllocation, stepCounterData);
        }

        /// <summary>
        /// Gets the list of all FbScheduleBlocks.
        /// </summary>
        public ReportFbScheduleBlocksCollection GetFbScheduleBlocks(Guid guid)
        {
            // Memory allocation
            var scheduleBlockMemoryAllocation = CurrentProject.SoftwareConfiguration.SchsMemoryAllocation;

            var usedOnly = GetShowUsed();

            // There are always all of the ScheduleBlocks in the memory allocation,
            // hence no need to check whether there are any ScheduleBlock from ScheduleBlocks collection in the allocation.
            var scheduleBlockData = CurrentProject.SoftwareConfiguration.ScheduleBlocks.ToArray();
            return new ReportFbScheduleBlocksCollection(usedOnly, scheduleBlockMemoryAllocation, scheduleBlockData);
        }

        /// <summary>
        /// Gets the list of all FbPIDs.
        /// </summary>
        public ReportPidsCollectionData GetPidsData(Guid guid)
        {
            // It is possible to have no PID on the device -> do not access collection in memory allocation.

            var usedOnly = GetShowUsed();

            // No memory allocation is read, since a device can have no PID at all.
            var piDsData = CurrentProject.SoftwareConfiguration.Pids.ToArray();
            var reportPid = new ReportPidsCollectionData(usedOnly, piDsData);

            // Populate localized values
            foreach (var item in reportPid.PIDs)
            {
                // The enum values are turned into display text in the current UI language, for the
                // printed report.
                item.LocalizedActionType = EnumLocalizationHelper.GetEnumMemberLocalization(item.ActionType);
                item.LocalizedCorrectorDynamic = EnumLocalizationHelper.GetEnumMemberLocalization(item.CorrectorDynamic);
                item.LocalizedCorrectorType = EnumLocalizationHelper.GetEnumMemberLocalization(item.CorrectorType);
                item.LocalizedLimitsModeType = EnumLocalizationHelper.GetEnumMemberLocalization(item.LimitsModeType);
                item.LocalizedManualModeType = EnumLocalizationHelper.GetEnumMemberLocalization(item.ManualModeType);
            }

            return reportPid;
        }

        /// <summary>
        /// Gets the list of all Grafcet.
        /// </summary>
        public ReportFbGrafcetCollection GetFbGrafcet(Guid guid)
        {
            // Grafcet steps have no memory allocation of their own.
            JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities.MemoryAllocationEntity grafcetMemoryAllocation = null;

            var usedOnly = GetShowUsed();

            // There are always all of the Grafcet in the memory allocation,
            // hence no need to check whether there are any Grafcet from Grafcet collection in the allocation.
            var grafcetData = CurrentProject.SoftwareConfiguration.GrafcetSteps.ToArray();
            return new ReportFbGrafcetCollection(usedOnly, grafcetMemoryAllocation, grafcetData);
        }

        /// <summary>
        /// Gets the grafcet diagram of the specified grafcet pou.
        /// </summary>
        public virtual ReportGrafcetDiagramData GetFbGrafcetDiagram(ProgramOrganizationUnits pouData, System.Windows.Size reportSize)
        {
            // The base class has no diagram, so the report gets null here. Callers must handle
            // null when no derived repository overrides this.
            return null;
        }

        /// <summary>
        /// Releases the ReportGrafcetDiagramData.
        /// </summary>
        /// <param name="data">The diagram data which should be released.</param>
        public virtual void ReleaseReportGrafcetDiagramData(ReportGrafcetDiagramData data)
        { }

        /// <summary>
        /// Gets the list of all Rtc.
        /// </summary>
        public ReportRtcCollectionData GetFbRtc(Guid guid)
        {
            var usedOnly = GetShowUsed();

            // There are always all of the Rtc in the memory allocation,
            // hence no need to check whether there are any Rtc from Rtc collection in the allocation.
            var rtcData = CurrentProject.SoftwareConfiguration.FunctionBlocks.OfType<RtcFunctionBlock>().ToArray();
            return new ReportRtcCollectionData(usedOnly, rtcData);
        }

        public JaldeMex.Automation.SoMachineBasic.Entities.Report.ReportDataLoggingCollection GetDataLoggingData(Guid guid)
        {
            var usedOnly = GetShowUsed();

            // Data logging blocks are also selected from the general function block list by type,
            // with no memory allocation.
            var dataLoggingBlockData = CurrentProject.SoftwareConfiguration.FunctionBlocks.OfType<JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging.DataLoggingBlock>().ToArray();
            return new JaldeMex.Automation.SoMachineBasic.Entities.Report.ReportDataLoggingCollection(usedOnly, dataLoggingBlockData);
        }

        /// <summary>
        /// Gets the list of all PtoMotionTaskTables.
        /// </summary>
        public IEnumerable<ReportPtoMotionTaskTable> GetPtoMotionTaskTable()
        {
            // For motion task tables the flag means "configured" rather than "used". The
            // IsConfigured flag decides which tables are included.
            var configuredOnly = GetShowUsed();

            // Create filtered list of motion task tables
            var ptoMotionTaskTables = new List<ReportPtoMotionTaskTable>();

            // The filtering here is done in this method, not in a collection type, and the result
            // keeps the project's order.
            foreach (var motionTaskTable in CurrentProject.SoftwareConfiguration.MotionTaskTables.Where(
                item => !configuredOnly || item.IsConfigured))
            {
                ptoMotionTaskTables.Add(new ReportPtoMotionTaskTable(motionTaskTable));
            }

            return ptoMotionTaskTables;
        }

        /// <summary>
        /// Gets the list of all PtoMotionTaskPtos.
        /// </summary>
        public ReportPtoMotionTaskPtoCollection GetPtoMotionTaskPto()
        {
            var usedOnly = GetShowUsed();

            // There are always all of the PtoMotionTaskPtos in the memory allocation,
            // hence no need to check whether there are any PtoMotionTaskPto from PtoMotionTaskPtos collection in the allocation.
            var ptoMotionTaskPtoData =
                CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is McMotionTaskPto).Cast<PtoFunctionBlockBase>().ToArray();
            // The collection gets the used-only flag and filters on its own.
            return new ReportPtoMotionTaskPtoCollection(usedOnly, ptoMotionTaskPtoData);
        }

        #endregion
    }
}
