using System;
using System.Collections.Generic;
using System.Windows;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Provides all needed methods to get datas for all reports
    /// </summary>
    public interface IReportRepository
    { 
        /// <summary>
        /// Get the cover datas.
        /// </summary>
        /// <returns>The cover datas.</returns>
        ReportCoverData GetCoverData();

        /// <summary>
        /// Get the header datas.
        /// </summary>
        /// <returns>The header datas.</returns>
        ReportHeaderData GetHeaderData();

        /// <summary>
        /// Get the footer datas.
        /// </summary>
        ReportFooterData GetFooterData();

        /// <summary>
        /// Get the bill of material datas.
        /// </summary>
        /// <returns>The bill of material datas.</returns>
        ReportBillOfMaterialData GetBomData();

        /// <summary>
        /// Get the behavior datas.
        /// </summary>
        /// <returns>The behavior datas.</returns>
        ReportBehaviorData GetBehaviorData();

        /// <summary>
        /// Get the symbols datas.
        /// </summary>
        /// <returns>The symbols datas.</returns>
        IEnumerable<ReportSymbolData> GetSymbolsData(Guid subReportGuid);

        /// <summary>
        /// Get the cross references datas.
        /// </summary>
        /// <returns>The cross references datas.</returns>
        IEnumerable<ReportCrossReferenceData> GetCrossReferenceData();

        /// <summary>
        /// Get the project description datas.
        /// </summary>
        /// <returns>The project description datas.</returns>
        ReportProjectDescriptionData GetProjectDescription();

        /// <summary>
        /// Get the application structure datas.
        /// </summary>
        /// <returns>The application structure datas.</returns>
        ReportApplicationStructureData GetApplicationStructureData();

        /// <summary>
        /// Get the mast and free POUs datas.
        /// </summary>
        /// <returns>The mast and free POUs datas.</returns>
        IEnumerable<ProgramOrganizationUnits> GetMasterPOUsData();

        /// <summary>
        /// Get the periodic POUs datas.
        /// </summary>
        /// <returns>The priodic POUs datas.</returns>
        IEnumerable<PeriodicPou> GetPeriodicPOUsData();

        /// <summary>
        /// Get the events POUs datas.
        /// </summary>
        /// <returns>The events POUs datas.</returns>
        IEnumerable<EventPou> GetEventsPOUsData();

        /// <summary>
        /// Get the free POUs datas.
        /// </summary>
        /// <returns>The free POUs datas.</returns>
        IEnumerable<FreePou> GetFreePOUsData();

        /// <summary>
        /// Get the user function POUs datas.
        /// </summary>
        /// <returns>The user function POUs datas.</returns>
        IEnumerable<UserFunctionPou> GetUserFunctionPOUsData();

        /// <summary>
        /// Get the function block POUs datas.
        /// </summary>
        /// <returns>The user function block POUs datas.</returns>
        IEnumerable<UserFunctionBlockPou> GetUserFunctionBlockPOUsData();

        /// <summary>
        /// Get the tables to animate datas
        /// </summary>
        IEnumerable<ReportAnimationTableData> GetAnimationTableData();

        /// <summary>
        /// Get datas to compose subreport element
        /// </summary>
        IEnumerable<BaseEntity> GetSubReportElement(string subReportElement);

        /// <summary>
        /// Get the subreport configuration.
        /// </summary>
        SubReportConfiguration GetSubreportConfiguration(Guid subReportGuid);

        /// <summary>
        /// Get the digital input datas
        /// </summary>
        IEnumerable<ReportDigitalInputData> GetDigitalInputFrom(DeviceObject controllerBase);

        /// <summary>
        /// Get the digital output datas
        /// </summary>
        IEnumerable<ReportDigitalOutputData> GetDigitalOutputFrom(DeviceObject controllerBase);

        /// <summary>
        /// Get the analog input datas
        /// </summary>
        IEnumerable<ReportAnalogInputData> GetAnalogInputFrom(DeviceObject controllerBase);

        /// <summary>
        /// Get the analog output datas
        /// </summary>
        IEnumerable<ReportAnalogOutputData> GetAnalogOutputFrom(DeviceObject controllerBase);

        /// <summary>
        /// Get the EtherNet/IP datas
        /// </summary>
        ReportEthernetData GetEthernetData(ControllerBaseObject obj);

        /// <summary>
        /// Get the Modbus TCP Slave protocol datas
        /// </summary>
        ReportModbusTcpSlaveData GetModbusTcpSlave(ModbusEntity entity);

        /// <summary>
        /// Get the EtherNet/IP Adapter protocol datas
        /// </summary>
        ReportEthernetIpProtocolData GetEthernetIpProtocol(EthernetIpEntity entity);
        /// <summary>
        /// Get the serial line datas
        /// </summary>
        ReportSerialLineData GetSerialLineData(SerialLineEntity entity);

        /// <summary>
        /// Get the Fast Counter datas
        /// </summary>
        IEnumerable<ReportFastCounterData> GetFastCounterData();

        /// <summary>
        /// Get the high speed counter datas
        /// </summary>
        IEnumerable<ReportHighSpeedCounterData> GetHighSpeedCounterDatas(DeviceObject deviceObject);

        /// <summary>
        /// Get an individual high speed counter datas
        /// </summary>
        ReportHighSpeedCounterData GetHighSpeedCounterData(HighSpeedCounter highSpeedCounter);

        /// <summary>
        /// Get the pulse generator datas
        /// </summary>
        IEnumerable<ReportPulseGeneratorData> GetPulseGeneratorData(DeviceObject deviceObject);

        /// <summary>
        /// Get an individal pulse generator datas
        /// </summary>
        ReportPulseGeneratorData GetPulseGeneratorData(PulseTrainOutput pulse, PlcEntity plcEntity);

        /// <summary>
        /// Get the IO bus module datas
        /// </summary>
        ReportIoBusData GetIoBusData(PlcEntity plcEntity);

        /// <summary>
        ///  Get the IO bus module datas
        /// </summary>
        ReportIoBusData GetIoBusData(SerialLineIoScannerDeviceEntity deviceEntity);

        /// <summary>
        /// Get the displays (HMI touchpanels)  datas
        /// </summary>
        ReportDisplayGeneralPropertiesData GetDisplayGeneralProperties(Guid id);

        /// <summary>
        /// Returns the labels data for the display report; unlike the display general properties,
        /// it takes no display id.
        /// </summary>
        ReportDisplayLabelsData GetDisplayLabels();

        ReportDisplayAlarmsData GetDisplayAlarms();

        ReportDisplayPagesData GetDisplayPages();

        /// <summary>
        /// Returns the memory consumption figures shown in the report.
        /// </summary>
        ReportMemoryConsumption GetMemoryConsumption();

        /// <summary>
        /// The guid selects which object's constant words are returned; the result may hold several
        /// collections.
        /// </summary>
        IEnumerable<ReportConstantsCollection> GetConstantWordsData(Guid guid);

        /// <summary>
        /// Input and output assemblies and input and holding registers share the ReportNetworkData
        /// row type; the guid selects the network object to read them from.
        /// </summary>
        IEnumerable<ReportNetworkData> GetInputAssembly(Guid guid);

        IEnumerable<ReportNetworkData> GetOutputAssembly(Guid guid);

        IEnumerable<ReportNetworkData> GetInputRegister(Guid guid);

        IEnumerable<ReportNetworkData> GetHoldingRegister(Guid guid);

        /// <summary>
        /// The IO scanner getters share the ReportIoScannerData row type and differ only in which
        /// table of the device identified by the guid they return.
        /// </summary>
        IEnumerable<ReportIoScannerData> GetDigitalInputsIoScanner(Guid guid);

        IEnumerable<ReportIoScannerData> GetDigitalOutputsIoScanner(Guid guid);

        IEnumerable<ReportIoScannerData> GetRegisterInputsIoScanner(Guid guid);

        IEnumerable<ReportIoScannerData> GetRegisterOutputsIoScanner(Guid guid);

        IEnumerable<ReportIoScannerData> GetIoScannerStatus(Guid guid);

        /// <summary>
        /// Each function block getter takes the guid of the object whose instances it returns as
        /// one collection.
        /// </summary>
        ReportFbTimersCollection GetTimersData(Guid guid);

        ReportFbCountersCollection GetFbCounters(Guid guid);

        ReportFbMsgsCollection GetFbMessageBlocks(Guid guid);

        ReportFbRegistersCollection GetFbRegisters(Guid guid);

        ReportDrumRegistersCollectionData GetFbDrumRegisters(Guid guid);

        ReportFbShiftBitRegisterCollection GetFbShiftBitRegisters(Guid guid);

        ReportFbStepCountersCollection GetFbStepCounters(Guid guid);

        ReportFbScheduleBlocksCollection GetFbScheduleBlocks(Guid guid);

        ReportPidsCollectionData GetPidsData(Guid guid);

        ReportFbGrafcetCollection GetFbGrafcet(Guid guid);

        /// <summary>
        /// Builds a drawable diagram of the given POU sized to the report page; the result must be
        /// passed to ReleaseReportGrafcetDiagramData once rendered.
        /// </summary>
        ReportGrafcetDiagramData GetFbGrafcetDiagram(ProgramOrganizationUnits pouData, Size reportSize);

        /// <summary>
        /// Frees what GetFbGrafcetDiagram allocated; call it once for each diagram obtained.
        /// </summary>
        void ReleaseReportGrafcetDiagramData(ReportGrafcetDiagramData data);

        ReportRtcCollectionData GetFbRtc(Guid guid);

        ReportDataLoggingCollection GetDataLoggingData(Guid guid);

        /// <summary>
        /// The motion getters take no argument and return data for the whole project.
        /// </summary>
        ReportPtoMotionTaskPtoCollection GetPtoMotionTaskPto();

        IEnumerable<ReportPtoMotionTaskTable> GetPtoMotionTaskTable();

        ReportPtoPowerCollection GetPtoPowerData();

        ReportPtoMoveVelocityCollection GetPtoMoveVelocityData();

        ReportPtoMoveRelativeCollection GetPtoMoveRelativeData();

        ReportPtoMoveAbsoluteCollection GetPtoMoveAbsoluteData();

        ReportPtoHomeCollection GetPtoHomeData();

        ReportPtoSetPositionCollection GetPtoSetPositionData();

        ReportPtoStopCollection GetPtoStopData();

        ReportPtoHaltCollection GetPtoHaltData();

        ReportPtoReadActualVelocityCollection GetPtoReadActualVelocityData();

        ReportPtoReadActualPositionCollection GetPtoReadActualPositionData();

        ReportPtoReadStsCollection GetPtoReadStsData();

        ReportPtoReadMotionStateCollection GetPtoReadMotionStateData();

        ReportPtoReadAxisErrorCollection GetPtoReadAxisErrorData();

        ReportPtoResetCollection GetPtoResetData();

        ReportPtoTouchProbeCollection GetPtoTouchProbeData();

        ReportPtoAbortTriggerCollection GetPtoAbortTriggerData();

        ReportPtoReadParameterCollection GetPtoReadParameterData();

        ReportPtoWriteParameterCollection GetPtoWriteParameterData();

        /// <summary>
        /// The communication function block getters take no argument and cover the whole project.
        /// </summary>
        ReportComReadVarBasicCollection GetComReadVarBasicData();

        ReportComWriteVarBasicCollection GetComWriteVarBasicData();

        ReportComWriteReadVarBasicCollection GetComWriteReadVarBasicData();

        ReportComSendRecvMsgBasicCollection GetComSendRecvMsgBasicData();

        ReportComSendRecvSmsCollection GetComSendRecvSmsData();

        /// <summary>
        /// Get Drive Data
        /// </summary>
        ReportObjectDriveDataCollection GetDriveData();

        /// <summary>
        /// Power, reset, read status, read motion state and stop share ReportDriveDataCollection,
        /// so the caller must know which getter produced a given collection.
        /// </summary>
        ReportDriveDataCollection GetPowerAtvData();

        ReportJogAtvCollection GetJogAtvData();

        ReportDriveDataCollection GetResetAtvData();

        ReportDriveDataCollection GetReadStatusAtvData();

        ReportDriveDataCollection GetReadMotionStateAtvData();

        ReportMoveVelocityAtvCollection GetMoveVelocityAtvData();

        ReportDriveDataCollection GetStopAtv();
    }
}
