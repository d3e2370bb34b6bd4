using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping
{
    /// <summary>
    /// Enumerates the types of program tree item.
    /// </summary>
    public enum ProgramTreeItemType
    {
        /// <summary>
        /// Default value; no type selected.
        /// </summary>
        None,

        /// <summary>
        /// Identified 'public' %M
        /// </summary>
        [StringEnumValue("MemoryBit")]
        MemoryBit,

        /// <summary>
        /// Identified 'public' %MW
        /// </summary>
        [StringEnumValue("MemoryWord")]
        MemoryWord,

        /// <summary>
        /// Identified 'public' %MD
        /// </summary>
        [StringEnumValue("MemoryDoubleWord")]
        MemoryDoubleWord,

        /// <summary>
        /// Identified 'public' %MF
        /// </summary>
        [StringEnumValue("MemoryFloat")]
        MemoryFloat,

        /// <summary>
        /// Identified 'public' %KW
        /// </summary>
        [StringEnumValue("ConstantWord")]
        ConstantWord,

        /// <summary>
        /// Identified 'public' %KD
        /// </summary>
        [StringEnumValue("ConstantDoubleWord")]
        ConstantDoubleWord,

        /// <summary>
        /// Identified 'public' %KF
        /// </summary>
        [StringEnumValue("ConstantMemoryFloat")]
        ConstantMemoryFloat,

        /// <summary>
        /// Identified 'public' %TMi, i = timer index
        /// </summary>
        [StringEnumValue("Timer")]
        Timer,

        /// <summary>
        /// Identified 'public' %Ci, i = counter index
        /// </summary>
        [StringEnumValue("Counter")]
        Counter,

        /// <summary>
        /// Identified 'public' %FC, Fast counter virtual root folder
        /// </summary>
        [StringEnumValue("FastCounter")]
        FastCounter,

        /// <summary>
        /// Identified 'public' Register block
        /// </summary>
        [StringEnumValue("Register")]
        Register,

        /// <summary>
        /// Identified public Drum block
        /// </summary>
        [StringEnumValue("DrumTrreItem")]
        Drum,

        /// <summary>
        /// Identified public Shift bit register
        /// </summary>
        [StringEnumValue("ShiftBitRegister")]
        ShiftBitRegister,

        /// <summary>
        /// Identified public Message Block
        /// </summary>
        [StringEnumValue("MessageTrreItemType")]
        Msg,

        /// <summary>
        /// Identified public Step Counter
        /// </summary>
        [StringEnumValue("StepCounter")]
        StepCounter,

        /// <summary>
        /// Identified public analog input module
        /// </summary>
        [StringEnumValue("AnalogInput")]
        AnalogInput,

        /// <summary>
        /// Identified public analog output module
        /// </summary>
        [StringEnumValue("AnalogOutput")]
        AnalogOutput,

        /// <summary>
        /// Identified public digital input module
        /// </summary>
        [StringEnumValue("DigitalInput")]
        DigitalInput,

        /// <summary>
        /// Identified public assembly input module
        /// </summary>
        [StringEnumValue("InputAssembly")]
        InputAssembly,

        /// <summary>
        /// Identified public assembly output module
        /// </summary>
        [StringEnumValue("OutputAssembly")]
        OutputAssembly,

        /// <summary>
        /// Identified public register input module
        /// </summary>
        [StringEnumValue("InputRegister")]
        InputRegister,

        /// <summary>
        /// Identified public register output module
        /// </summary>
        [StringEnumValue("HoldingRegister")]
        HoldingRegister,

        /// <summary>
        /// Identified public digital output module
        /// </summary>
        [StringEnumValue("DigitalOutput")]
        DigitalOutput,

        /// <summary>
        /// Identified public digital input module belongs to io scanner
        /// </summary>
        [StringEnumValue("DigitalInputIoScanner")]
        DigitalInputIoScanner,

        /// <summary>
        /// Identified public digital output module belongs to io scanner
        /// </summary>
        [StringEnumValue("DigitalOutputIoScanner")]
        DigitalOutputIoScanner,

        /// <summary>
        /// Identified public register input module belongs to io scanner
        /// </summary>
        [StringEnumValue("RegisterInputIoScanner")]
        RegisterInputIoScanner,

        /// <summary>
        /// Identified public register output module belongs to io scanner
        /// </summary>
        [StringEnumValue("RegisterOutputIoScanner")]
        RegisterOutputIoScanner,

        /// <summary>
        /// Identified 'public' %HSCx, Motion Control - High Speed Counter virtual root folder
        /// </summary>
        [StringEnumValue("HighSpeedCounter")]
        HighSpeedCounter,

        /// <summary>
        /// Identified 'public' %PTOx, Motion Control - Pulse Train Output virtual root folder
        /// </summary>
        [StringEnumValue("PulseTrainOutput")]
        PulseTrainOutput,

        /// <summary>
        /// Identified 'public' %PLCREAD, %PLCWRITE, Sercos Schedule
        /// </summary>
        [StringEnumValue("ScheduleBlock")]
        ScheduleBlock,

        /// <summary>
        ///  Identified 'public' PID
        /// </summary>
        [StringEnumValue("PID")]
        PID,

        /// <summary>
        /// Identified 'public' Debug
        /// </summary>
        Debug,

        /// <summary>
        /// Identified 'public' Task Mast
        /// </summary>
        TaskMast,

        /// <summary>
        /// Identified 'public' CPU Behavior
        /// </summary>
        CpuBehavior,

        /// <summary>
        /// Identified 'public' Task Free
        /// </summary>
        TaskFree,

        /// <summary>
        /// Identified 'public' Task Event
        /// </summary>
        TaskEvent,

        /// <summary>
        /// Identified 'public' Task Fast
        /// </summary>
        TaskFast,

        /// <summary>
        /// Identified 'public' task periodic or it
        /// </summary>
        IlLadderPou,

        /// <summary>
        /// Identified 'public' Event
        /// </summary>
        Event,

        /// <summary>
        /// Identified 'public' task periodics or its rung
        /// </summary>
        IlLadderRung,

        /// <summary>
        /// Watchlist folder
        /// </summary>
        WatchLists,

        /// <summary>
        /// Identified 'public' watchlist
        /// </summary>
        WatchList,

        /// <summary>
        /// Identified 'public' CrossReferences
        /// </summary>
        CrossReferences,

        /// <summary>
        /// Identified 'public' Symbols
        /// </summary>
        Symbols,

        /// <summary>
        /// Identified 'public' system bits
        /// </summary>
        [StringEnumValue("SystemBit")]
        SystemBit,
        
        /// <summary>
        /// Identified 'public' system words
        /// </summary>
        [StringEnumValue("SystemWord")]
        SystemWord,

        /// <summary>
        /// Identified 'public' MemoryConsumption
        /// </summary>
        MemoryConsumption,

        /// <summary>
        /// Identified 'public' MotionTask PTO
        /// </summary>
        [StringEnumValue("tooltipMotionTaskPto")]
        McMotionTaskPto,

        /// <summary>
        /// Identified 'public' Power PTO
        /// </summary>
        [StringEnumValue("tooltipPowerPto")]
        McPowerPto,

        /// <summary>
        /// Identified 'public' Move Velocity PTO
        /// </summary>
        [StringEnumValue("tooltipMoveVelocityPto")]
        McMoveVelocityPto,

        /// <summary>
        /// Identified 'public' Move Realtive PTO
        /// </summary>
        [StringEnumValue("tooltipMoveRelativePto")]
        McMoveRelativePto,

        /// <summary>
        /// Identified 'public' Move Absolute PTO
        /// </summary>
        [StringEnumValue("tooltipMoveAbsolutePto")]
        McMoveAbsolutePto,

        /// <summary>
        /// Identified 'public' Home PTO
        /// </summary>
        [StringEnumValue("tooltipHomePto")]
        McHomePto,

        /// <summary>
        /// Identified 'public' Set Position PTO
        /// </summary>
        [StringEnumValue("tooltipSetPositionPto")]
        McSetPositionPto,

        /// <summary>
        /// Identified 'public' Stop PTO
        /// </summary>
        [StringEnumValue("tooltipStopPto")]
        McStopPto,

        /// <summary>
        /// Identified 'public' Halt PTO
        /// </summary>
        [StringEnumValue("tooltipHaltPto")]
        McHaltPto,

        /// <summary>
        /// Identified 'public' Read Actual Velocity PTO
        /// </summary>
        [StringEnumValue("tooltipReadActualVelocityPto")]
        McReadActualVelocityPto,

        /// <summary>
        /// Identified 'public' Read Actual Position PTO
        /// </summary>
        [StringEnumValue("tooltipReadActualPositionPto")]
        McReadActualPositionPto,

        /// <summary>
        /// Identified 'public' Read Status PTO
        /// </summary>
        [StringEnumValue("tooltipReadStsPto")]
        McReadStsPto,

        /// <summary>
        /// Identified 'public' Read Motion State PTO
        /// </summary>
        [StringEnumValue("tooltipReadMotionStatePto")]
        McReadMotionStatePto,

        /// <summary>
        /// Identified 'public' Read Axis Error PTO
        /// </summary>
        [StringEnumValue("tooltipReadAxisErrorPto")]
        McReadAxisErrorPto,

        /// <summary>
        /// Identified 'public' Reset PTO
        /// </summary>
        [StringEnumValue("tooltipResetPto")]
        McResetPto,

        /// <summary>
        /// Identified 'public' Touch Probe PTO
        /// </summary>
        [StringEnumValue("tooltipTouchProbePto")]
        McTouchProbePto,

        /// <summary>
        /// Identified 'public' Abort Trigger PTO
        /// </summary>
        [StringEnumValue("tooltipAbortTriggerPto")]
        McAbortTriggerPto,

        /// <summary>
        /// Identified 'public' Read Parameter PTO
        /// </summary>
        [StringEnumValue("tooltipReadParameterPto")]
        McReadParameterPto,

        /// <summary>
        /// Identified 'public' Write Parameter PTO
        /// </summary>
        [StringEnumValue("tooltipWriteParameterPto")]
        McWriteParameterPto,

        /// <summary>
        /// Identified 'public' ReadVar Basic function block
        /// </summary>
        [StringEnumValue("tooltipReadVarBasic")]
        ReadVarBasic,

        /// <summary>
        /// Identified 'public' WriteVar Basic function block
        /// </summary>
        [StringEnumValue("tooltipWriteVarBasic")]
        WriteVarBasic,

        /// <summary>
        /// Identified 'public' WriteVar ReadVar Basic function block
        /// </summary>
        [StringEnumValue("tooltipWriteReadVarBasic")]
        WriteReadVarBasic,

        /// <summary>
        /// Identified 'public' SendRecvMsg Basic function block
        /// </summary>
        [StringEnumValue("tooltipSendRecvMsgBasic")]
        SendRecvMsgBasic,

        /// <summary>
        /// Identified 'public' SendRecvSMS  function block
        /// </summary>
        [StringEnumValue("tooltipSendRecvSMS")]
        SendRecvSMS,

        /// <summary>
        /// Identified 'public' Grafcet Step
        /// </summary>
        [StringEnumValue("GrafcetStep")]
        GrafcetStep,

        /// <summary>
        /// Identified 'public' MC motion task table item
        /// </summary>
        [StringEnumValue("tooltipMotionTaskTables")]
        MotionTaskTables,

        /// <summary>
        ///     Identfied 'private' grafcet pou
        /// </summary>
        GrafcetPou,

        /// <summary>
        ///     Identified 'private' step pou / GRAFCET
        /// </summary>
        GrafcetStepPou,

        /// <summary>
        ///     Identified 'private' transition rungs
        /// </summary>
        GrafcetTransitions,

        /// <summary>
        ///     Identified 'private' transition rung / GRAFCET
        /// </summary>
        GrafcetTransitionRung,

        /// <summary>
        /// Identified 'public' modbus serial line master input
        /// </summary>
        [StringEnumValue("InputStatus")]
        InputStatus,

        /// <summary>
        /// Identified 'public' modbus serial line master input
        /// </summary>
        [StringEnumValue("OutputStatus")]
        OutputStatus,

        /// <summary>
        /// Identified 'public' ethernet input
        /// </summary>
        [StringEnumValue("IoScannerStatus")]
        IoScannerStatus,

        /// <summary>
        /// Identified 'public' Drive devices
        /// </summary>
        IoScannerDevices,

        /// <summary>
        /// Identified 'public' Function Blocks
        /// </summary>
        [StringEnumValue("tooltipRtcFunctionBlock")]
        RtcFunctionBlock,

        /// <summary>
        /// Identified 'public' power ATV FB
        /// </summary>
        [StringEnumValue("tooltipPowerAtv")]
        McPowerAtv,

        /// <summary>
        /// Identified 'public' reset ATV FB
        /// </summary>
        [StringEnumValue("tooltipResetAtv")]
        McResetAtv,

        /// <summary>
        /// Identified 'public' jog ATV FB
        /// </summary>
        [StringEnumValue("tooltipJogAtv")]
        McJogAtv,

        /// <summary>
        /// Identified 'public' motionvelocity ATV FB
        /// </summary>
        [StringEnumValue("tooltipMoveVelAtv")]
        McMoveVelAtv,

        /// <summary>
        /// Identified 'public' stop ATV FB
        /// </summary>
        [StringEnumValue("tooltipStopAtv")]
        McStopAtv,

        /// <summary>
        /// Identified 'public' readstatus ATV FB
        /// </summary>
        [StringEnumValue("tooltipReadStatusAtv")]
        McReadStatusAtv,

        /// <summary>
        /// Identified 'public' readmotion state ATV FB
        /// </summary>
        [StringEnumValue("tooltipReadMotionStateAtv")]
        McReadMotionStateAtv,

        /// <summary>
        /// Identified 'public' Drive root folder
        /// </summary>
        Drive,

        /// <summary>
        /// Identified 'public' Task Default UserFunctionPou
        /// </summary>
        TaskUserFunctionPou,

        /// <summary>
        /// Identified 'public' Default UserFunctionPou
        /// </summary>
        UserFunctionPou,

        /// <summary>
        /// Identified 'public' User Defined Function Block Task Folder
        /// </summary>
        TaskUserFunctionBlockPou,

        /// <summary>
        /// Identified 'public' Default UserFunctionBlockPou
        /// </summary>
        UserFunctionBlockPou,

        /// <summary>
        /// Identified 'public' User function block root Element properties.
        /// </summary>
        ElementPropertiesReference,

        /// <summary>
        /// Identified 'public' DataLogging Function Blocks
        /// </summary>
        DataLoggingBlock,

        /// <summary>
        /// Identified 'public' UserDefinedFunctionBlock Block
        /// </summary>
        UserDefineFunctionBlock


    }
}
