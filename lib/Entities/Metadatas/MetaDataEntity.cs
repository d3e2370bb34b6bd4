using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Everything of a project the controller keeps beside the program so that an upload gives
    /// the project back: names, symbols, comments, POU structure, watch lists and settings.
    /// </summary>
    [Serializable]
    public class MetaDataEntity
    {
        /// <summary>Creates empty metadata.</summary>
        public MetaDataEntity()
        {
            SystemBits = new List<MemoryBit>();
            SystemWords = new List<SystemWord>();
            MemoryBits = new List<MemoryBit>();
            MemoryWords = new List<MemoryWord>();
            MemoryDoubleWords = new List<MemoryDoubleWord>();
            MemoryFloats = new List<MemoryFloat>();
            ConstantWords = new List<ConstantWord>();
            ConstantDoubleWords = new List<ConstantDoubleWord>();
            ConstantMemoryFloats = new List<ConstantFloat>();
            Timers = new List<TimerTM>();
            Counters = new List<Counter>();
            Drums = new List<Drum>();
            Registers = new List<Register>();
            ScheduleBlocks = new List<ScheduleBlock>();
            ShiftBitRegisters = new List<ShiftBitRegister>();
            StepCounters = new List<StepCounter>();
            FastCounters = new List<FastCounter>();
            MessageBlocks = new List<MessageBlock>();
            Pids = new List<Pid>();
            MotionTaskTables = new List<MotionTaskTable>();
            GrafcetSteps = new List<GrafcetStep>();
            CustomSymbols = new List<CustomSymbol>();
            GenericFunctionBlocks = new List<FunctionBlockBase>();
            Devices = new List<DeviceMetadata>();
            Subroutines = new List<PouMetadata>();
            MastIlLadderPous = new List<PouMetadata>();
            GrafcetIlLadderPous = new List<GrafcetPouMetadata>();
            UserFunctionPous = new List<UserFunctionPouMetadata>();
            UserFunctionBlockPous = new List<UserFunctionBlockPouMetadata>();
            UserFunctionBlocks = new List<UserFunctionBlockMetadata>();
            LoopCondLabelRelations = new List<LoopCondLabelRelationMetadata>();
            TempMemoriesRelations = new List<TempMemoryRelationMetadata>();
            WatchLists = new List<WatchListEntity>();
            BuscouplerModuleExtensionMetadata = new List<BuscouplerModuleExtensionMetadata>();
            ModemReference = string.Empty;
        }

        /// <summary>Global properties of the project (informations, protection, download settings).</summary>
        public GlobalProperties GlobalProperties { get; set; }

        /// <summary>Metadata of the device in cartridge 1.</summary>
        public DeviceMetadata Cartridge1 { get; set; }

        /// <summary>Metadata of the device in cartridge 2.</summary>
        public DeviceMetadata Cartridge2 { get; set; }

        /// <summary>Reference of the modem on the serial line.</summary>
        public string ModemReference { get; set; }

        /// <summary>Time base of the trace.</summary>
        public TraceTimeBaseEnum TraceTimeBase { get; set; }

        /// <summary>I/O scanner of the serial line (null: none).</summary>
        public IoScannerEntityBase SerialLineIoScanner { get; set; }

        /// <summary>Where multi-operand instructions were allowed (null: not recorded).</summary>
        public MultiOperandRangesMetadata MultiOperandRanges { get; set; }

        /// <summary>System bits.</summary>
        public List<MemoryBit> SystemBits { get; set; }

        /// <summary>System words.</summary>
        public List<SystemWord> SystemWords { get; set; }

        /// <summary>Memory bits.</summary>
        public List<MemoryBit> MemoryBits { get; set; }

        /// <summary>Memory words.</summary>
        public List<MemoryWord> MemoryWords { get; set; }

        /// <summary>Memory double words.</summary>
        public List<MemoryDoubleWord> MemoryDoubleWords { get; set; }

        /// <summary>Memory floats.</summary>
        public List<MemoryFloat> MemoryFloats { get; set; }

        /// <summary>Constant words.</summary>
        public List<ConstantWord> ConstantWords { get; set; }

        /// <summary>Constant double words.</summary>
        public List<ConstantDoubleWord> ConstantDoubleWords { get; set; }

        /// <summary>Constant floats.</summary>
        public List<ConstantFloat> ConstantMemoryFloats { get; set; }

        /// <summary>Timers.</summary>
        public List<TimerTM> Timers { get; set; }

        /// <summary>Counters.</summary>
        public List<Counter> Counters { get; set; }

        /// <summary>Drums.</summary>
        public List<Drum> Drums { get; set; }

        /// <summary>Registers.</summary>
        public List<Register> Registers { get; set; }

        /// <summary>Schedule blocks.</summary>
        public List<ScheduleBlock> ScheduleBlocks { get; set; }

        /// <summary>Shift bit registers.</summary>
        public List<ShiftBitRegister> ShiftBitRegisters { get; set; }

        /// <summary>Step counters.</summary>
        public List<StepCounter> StepCounters { get; set; }

        /// <summary>Fast counters.</summary>
        public List<FastCounter> FastCounters { get; set; }

        /// <summary>Message blocks.</summary>
        public List<MessageBlock> MessageBlocks { get; set; }

        /// <summary>PIDs.</summary>
        public List<Pid> Pids { get; set; }

        /// <summary>Motion task tables.</summary>
        public List<MotionTaskTable> MotionTaskTables { get; set; }

        /// <summary>Grafcet steps (%X).</summary>
        public List<GrafcetStep> GrafcetSteps { get; set; }

        /// <summary>Symbols of other objects.</summary>
        public List<CustomSymbol> CustomSymbols { get; set; }

        /// <summary>Other function blocks.</summary>
        public List<FunctionBlockBase> GenericFunctionBlocks { get; set; }

        /// <summary>Devices (controller and expansion modules).</summary>
        public List<DeviceMetadata> Devices { get; set; }

        /// <summary>Subroutines.</summary>
        public List<PouMetadata> Subroutines { get; set; }

        /// <summary>IL/ladder POUs of the master task.</summary>
        public List<PouMetadata> MastIlLadderPous { get; set; }

        /// <summary>Grafcet POUs.</summary>
        public List<GrafcetPouMetadata> GrafcetIlLadderPous { get; set; }

        /// <summary>User functions.</summary>
        public List<UserFunctionPouMetadata> UserFunctionPous { get; set; }

        /// <summary>User function block definitions.</summary>
        public List<UserFunctionBlockPouMetadata> UserFunctionBlockPous { get; set; }

        /// <summary>User function block instances.</summary>
        public List<UserFunctionBlockMetadata> UserFunctionBlocks { get; set; }

        /// <summary>Labels of the loops and conditions.</summary>
        public List<LoopCondLabelRelationMetadata> LoopCondLabelRelations { get; set; }

        /// <summary>Temporary memory of the rungs.</summary>
        public List<TempMemoryRelationMetadata> TempMemoriesRelations { get; set; }

        /// <summary>Watch lists.</summary>
        public List<WatchListEntity> WatchLists { get; set; }

        /// <summary>I/O of the modules behind bus couplers.</summary>
        public List<BuscouplerModuleExtensionMetadata> BuscouplerModuleExtensionMetadata { get; set; }
    }
}
