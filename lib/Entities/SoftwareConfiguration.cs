using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// The software side of a project: POUs of each task, task and controller behaviour, memory
    /// objects and function blocks with their allocation, watch lists and custom symbols.
    /// </summary>
    [Serializable]
    public class SoftwareConfiguration : BaseEntity
    {
        #region Fields

        private MastTaskConfiguration _mastTask = new MastTaskConfiguration();
        private FastTaskConfiguration _fastTask = new FastTaskConfiguration();
        private CpuBehaviorConfiguration _cpuBehavior = new CpuBehaviorConfiguration();
        private TraceTimeBaseEnum _traceTimeBase;
        private bool _isProgramValid;
        private bool _isProgramInIl;
        private int _instListBufferSize;
        private int _programBufferSize;

        #endregion

        #region POUs

        /// <summary>Gets the POUs of the master task.</summary>
        public ObservableCollection<ProgramOrganizationUnits> MastPous { get; set; } = new ObservableCollection<ProgramOrganizationUnits>();

        /// <summary>Gets the free POUs (subroutines).</summary>
        public ObservableCollection<FreePou> FreePous { get; set; } = new ObservableCollection<FreePou>();

        /// <summary>Gets the POUs of the periodic (fast) task.</summary>
        public ObservableCollection<PeriodicPou> PeriodicPous { get; set; } = new ObservableCollection<PeriodicPou>();

        /// <summary>Gets the POUs of the event tasks.</summary>
        public ObservableCollection<EventPou> EventPous { get; set; } = new ObservableCollection<EventPou>();

        /// <summary>Gets the user functions.</summary>
        public ObservableCollection<UserFunctionPou> UserFunctionPous { get; set; } = new ObservableCollection<UserFunctionPou>();

        /// <summary>Gets the user function blocks.</summary>
        public ObservableCollection<UserFunctionBlockPou> UserFunctionBlockPous { get; set; } = new ObservableCollection<UserFunctionBlockPou>();

        /// <summary>Gets the instances of user function blocks.</summary>
        public ObservableCollection<UserDefineFunctionBlock> UserDefineFunctionBlocks { get; set; } = new ObservableCollection<UserDefineFunctionBlock>();

        /// <summary>Gets the watch lists.</summary>
        public ObservableCollection<WatchListEntity> WatchLists { get; set; } = new ObservableCollection<WatchListEntity>();

        /// <summary>Gets the relations between loop/condition instructions and their labels.</summary>
        public ObservableCollection<LoopCondLabelRelation> LoopCondLabelRelations { get; set; } = new ObservableCollection<LoopCondLabelRelation>();

        /// <summary>Gets the temporary memory words used by each rung.</summary>
        public ObservableCollection<TempMemoryRelation> TempMemoriesRelations { get; set; } = new ObservableCollection<TempMemoryRelation>();

        /// <summary>Gets every subroutine (free, periodic and event POUs).</summary>
        [XmlIgnore]
        public IEnumerable<Subroutine> AllSubroutines
        {
            get { return FreePous.Cast<Subroutine>().Concat(PeriodicPous).Concat(EventPous); }
        }

        /// <summary>Gets the POUs of the program (master task then subroutines).</summary>
        [XmlIgnore]
        public IEnumerable<ProgramOrganizationUnits> ProgramPous
        {
            get { return MastPous.Concat(AllSubroutines.Cast<ProgramOrganizationUnits>()); }
        }

        #endregion

        #region Tasks and behaviour

        /// <summary>Gets or sets the master task configuration.</summary>
        public MastTaskConfiguration MastTask
        {
            get { return _mastTask; }
            set
            {
                _mastTask = value;
                RaisePropertyChanged("MastTask");
            }
        }

        /// <summary>Gets or sets the fast task configuration.</summary>
        public FastTaskConfiguration FastTask
        {
            get { return _fastTask; }
            set
            {
                _fastTask = value;
                RaisePropertyChanged("FastTask");
            }
        }

        /// <summary>Gets or sets the controller behaviour (start mode, watchdog …).</summary>
        public CpuBehaviorConfiguration CpuBehavior
        {
            get { return _cpuBehavior; }
            set
            {
                _cpuBehavior = value;
                RaisePropertyChanged("CpuBehavior");
            }
        }

        /// <summary>Gets or sets the time base of the trace.</summary>
        public TraceTimeBaseEnum TraceTimeBase
        {
            get { return _traceTimeBase; }
            set
            {
                if (!Equals(_traceTimeBase, value))
                {
                    _traceTimeBase = value;
                    RaisePropertyChanged("TraceTimeBase");
                }
            }
        }

        /// <summary>Gets or sets whether the program compiled without error.</summary>
        public bool IsProgramValid
        {
            get { return _isProgramValid; }
            set { _isProgramValid = value; }
        }

        /// <summary>Gets or sets whether the program is kept in IL.</summary>
        public bool IsProgramInIl
        {
            get { return _isProgramInIl; }
            set { _isProgramInIl = value; }
        }

        /// <summary>Gets or sets the size of the instruction list buffer of the last build.</summary>
        public int InstListBufferSize
        {
            get { return _instListBufferSize; }
            set
            {
                if (_instListBufferSize != value)
                {
                    _instListBufferSize = value;
                    RaisePropertyChanged("InstListBufferSize");
                }
            }
        }

        /// <summary>Gets or sets the size of the program buffer of the last build.</summary>
        public int ProgramBufferSize
        {
            get { return _programBufferSize; }
            set
            {
                if (_programBufferSize != value)
                {
                    _programBufferSize = value;
                    RaisePropertyChanged("ProgramBufferSize");
                }
            }
        }

        #endregion

        #region Memory objects

        /// <summary>Gets the memory bits (%M).</summary>
        public ObservableCollection<MemoryBit> MemoryBits { get; set; } = new ObservableCollection<MemoryBit>();

        /// <summary>Gets the memory words (%MW).</summary>
        public ObservableCollection<MemoryWord> MemoryWords { get; set; } = new ObservableCollection<MemoryWord>();

        /// <summary>Gets the memory double words (%MD).</summary>
        public ObservableCollection<MemoryDoubleWord> MemoryDoubleWords { get; set; } = new ObservableCollection<MemoryDoubleWord>();

        /// <summary>Gets the memory floats (%MF).</summary>
        public ObservableCollection<MemoryFloat> MemoryFloats { get; set; } = new ObservableCollection<MemoryFloat>();

        /// <summary>Gets the constant words (%KW).</summary>
        public ObservableCollection<ConstantWord> ConstantWords { get; set; } = new ObservableCollection<ConstantWord>();

        /// <summary>Gets the constant double words (%KD).</summary>
        public ObservableCollection<ConstantDoubleWord> ConstantDoubleWords { get; set; } = new ObservableCollection<ConstantDoubleWord>();

        /// <summary>Gets the constant floats (%KF).</summary>
        public ObservableCollection<ConstantFloat> ConstantMemoryFloats { get; set; } = new ObservableCollection<ConstantFloat>();

        /// <summary>Gets the system bits (%S).</summary>
        public ObservableCollectionExtended<MemoryBit> SystemBits { get; set; } = new ObservableCollectionExtended<MemoryBit>();

        /// <summary>Gets the system words (%SW).</summary>
        public ObservableCollectionExtended<SystemWord> SystemWords { get; set; } = new ObservableCollectionExtended<SystemWord>();

        /// <summary>Gets the Grafcet step bits (%X).</summary>
        public ObservableCollection<GrafcetStep> GrafcetSteps { get; set; } = new ObservableCollection<GrafcetStep>();

        /// <summary>Gets the symbols given to addresses that no configured object carries.</summary>
        public ObservableCollection<CustomSymbol> CustomSymbols { get; set; } = new ObservableCollection<CustomSymbol>();

        #endregion

        #region Function blocks

        /// <summary>Gets the timers (%TM).</summary>
        public ObservableCollection<TimerTM> Timers { get; set; } = new ObservableCollection<TimerTM>();

        /// <summary>Gets the counters (%C).</summary>
        public ObservableCollection<Counter> Counters { get; set; } = new ObservableCollection<Counter>();

        /// <summary>Gets the PID blocks.</summary>
        public ObservableCollection<Pid> Pids { get; set; } = new ObservableCollection<Pid>();

        /// <summary>Gets the drums (%DR).</summary>
        public ObservableCollection<Drum> Drums { get; set; } = new ObservableCollection<Drum>();

        /// <summary>Gets the registers (%R).</summary>
        public ObservableCollection<Register> Registers { get; set; } = new ObservableCollection<Register>();

        /// <summary>Gets the shift bit registers (%SBR).</summary>
        public ObservableCollection<ShiftBitRegister> ShiftBitRegisters { get; set; } = new ObservableCollection<ShiftBitRegister>();

        /// <summary>Gets the step counters (%SC).</summary>
        public ObservableCollection<StepCounter> StepCounters { get; set; } = new ObservableCollection<StepCounter>();

        /// <summary>Gets the schedule blocks (%SCH).</summary>
        public ObservableCollection<ScheduleBlock> ScheduleBlocks { get; set; } = new ObservableCollection<ScheduleBlock>();

        /// <summary>Gets the fast counters (%FC).</summary>
        public ObservableCollection<FastCounter> FastCounters { get; set; } = new ObservableCollection<FastCounter>();

        /// <summary>Gets the message blocks (%MSG).</summary>
        public ObservableCollection<MessageBlock> MessageBlocks { get; set; } = new ObservableCollection<MessageBlock>();

        /// <summary>Gets the motion task tables.</summary>
        public ObservableCollection<MotionTaskTable> MotionTaskTables { get; set; } = new ObservableCollection<MotionTaskTable>();

        /// <summary>Gets the other function blocks (PTO, drive, communication, data logging …).</summary>
        [XmlIgnore]
        public FunctionBlockCollection FunctionBlocks { get; set; } = new FunctionBlockCollection();

        /// <summary>Gets or sets the other function blocks as the project file holds them (each under its own type).</summary>
        [XmlArray("FunctionBlocks")]
        [XmlArrayItem(typeof(McAbortTriggerPto))]
        [XmlArrayItem(typeof(McHaltPto))]
        [XmlArrayItem(typeof(McHomePto))]
        [XmlArrayItem(typeof(McMotionTaskPto))]
        [XmlArrayItem(typeof(McMoveAbsolutePto))]
        [XmlArrayItem(typeof(McMoveRelativePto))]
        [XmlArrayItem(typeof(McMoveVelocityPto))]
        [XmlArrayItem(typeof(McPowerPto))]
        [XmlArrayItem(typeof(McReadActualPositionPto))]
        [XmlArrayItem(typeof(McReadActualVelocityPto))]
        [XmlArrayItem(typeof(McReadAxisErrorPto))]
        [XmlArrayItem(typeof(McReadMotionStatePto))]
        [XmlArrayItem(typeof(McReadParameterPto))]
        [XmlArrayItem(typeof(McReadStsPto))]
        [XmlArrayItem(typeof(McResetPto))]
        [XmlArrayItem(typeof(McSetPositionPto))]
        [XmlArrayItem(typeof(McStopPto))]
        [XmlArrayItem(typeof(McTouchProbePto))]
        [XmlArrayItem(typeof(McWriteParameterPto))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Drive.McJogAtv))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Drive.McMoveVelocityAtv))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Drive.McPowerAtv))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Drive.McReadMotionStateAtv))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Drive.McReadStatusAtv))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Drive.McResetAtv))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Drive.McStopAtv))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Com.ReadVarBasic))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Com.WriteVarBasic))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Com.WriteReadVarBasic))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Com.SendRecvMsgBasic))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.Com.SendRecvSMS))]
        [XmlArrayItem(typeof(PLCObjects.FunctionBlocks.DataLogging.DataLoggingBlock))]
        [XmlArrayItem(typeof(RtcFunctionBlock))]
        public object[] FunctionBlockItems
        {
            get { return FunctionBlocks.Cast<object>().ToArray(); }
            set
            {
                FunctionBlocks.Clear();
                foreach (IFunctionBlock functionBlock in value ?? new object[0])
                {
                    FunctionBlocks.Add(functionBlock);
                }
            }
        }

        #endregion

        #region Memory allocation

        /// <summary>Gets or sets the allocation of the memory bits.</summary>
        public MemoryAllocationEntity MemoryBitsMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the memory words.</summary>
        public MemoryAllocationEntity MemoryWordsMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the constant words.</summary>
        public MemoryAllocationEntity ConstantWordsMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the timers.</summary>
        public MemoryAllocationEntity TimersMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the counters.</summary>
        public MemoryAllocationEntity CountersMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the registers.</summary>
        public MemoryAllocationEntity RegistersMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the drums.</summary>
        public MemoryAllocationEntity DrumsMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the shift bit registers.</summary>
        public MemoryAllocationEntity SbrsMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the step counters.</summary>
        public MemoryAllocationEntity ScsMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the schedule blocks.</summary>
        public MemoryAllocationEntity SchsMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the fast counters.</summary>
        public MemoryAllocationEntity FcsMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the high speed counters.</summary>
        public MemoryAllocationEntity HscsMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        /// <summary>Gets or sets the allocation of the pulse train outputs.</summary>
        public MemoryAllocationEntity PtosMemoryAllocation { get; set; } = new MemoryAllocationEntity();

        #endregion

        #region POU helpers

        /// <summary>
        /// Gets every IL/Ladder POU: master task (Grafcet steps and transitions included),
        /// subroutines, user functions and user function blocks.
        /// </summary>
        public IEnumerable<IlLadderPou> GetAllIlLadderPous()
        {
            return GetAllIlLadderPousWithoutGrafcetPous().Concat(GetAllIlLadderPousFromGrafcetPous());
        }

        /// <summary>
        /// Gets every IL/Ladder POU but those inside Grafcet POUs.
        /// </summary>
        public IEnumerable<IlLadderPou> GetAllIlLadderPousWithoutGrafcetPous()
        {
            return MastPous.OfType<IlLadderPou>()
                           .Concat(AllSubroutines.Cast<IlLadderPou>())
                           .Concat(UserFunctionPous.OfType<IlLadderPou>())
                           .Concat(UserFunctionBlockPous.OfType<IlLadderPou>());
        }

        /// <summary>
        /// Gets the IL/Ladder POUs of the Grafcet steps and transitions.
        /// </summary>
        public IEnumerable<IlLadderPou> GetAllIlLadderPousFromGrafcetPous()
        {
            foreach (GrafcetPou grafcetPou in MastPous.OfType<GrafcetPou>())
            {
                foreach (object element in grafcetPou.Elements)
                {
                    var step = element as GrafcetNodeStep;
                    if (step != null && step.StepIlLadderPou != null)
                    {
                        yield return step.StepIlLadderPou;
                    }

                    var transition = element as GrafcetTransition;
                    if (transition != null && transition.TransitionPou != null)
                    {
                        yield return transition.TransitionPou;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Grafcet step whose action POU has the given id, or null.
        /// </summary>
        public GrafcetNodeStep GetGrafcetNodeStep(Guid stepPouId)
        {
            return MastPous.OfType<GrafcetPou>()
                           .SelectMany(g => g.Elements.OfType<GrafcetNodeStep>())
                           .FirstOrDefault(s => s.StepIlLadderPou != null && s.StepIlLadderPou.Id == stepPouId);
        }

        /// <summary>
        /// Gets the index (1-based) a new master task POU takes.
        /// </summary>
        public int GetNextPouIndex()
        {
            return MastPous.Count == 0 ? 1 : MastPous.Max(p => p.PouIndex) + 1;
        }

        /// <summary>
        /// Gets the index (1-based) a new user function takes.
        /// </summary>
        public int GetNextUserFunctionPouIndex()
        {
            return UserFunctionPous.Count == 0 ? 1 : UserFunctionPous.Max(p => p.PouIndex) + 1;
        }

        /// <summary>
        /// Gets the index a new user function block takes (user function blocks follow the user functions).
        /// </summary>
        public int GetNextUserFunctionBlockPouIndex()
        {
            return UserFunctionBlockPous.Count == 0 ? UserFunctionPous.Count + 1 : UserFunctionBlockPous.Max(p => p.PouIndex) + 1;
        }

        /// <summary>
        /// Numbers the master task POUs after their order (1-based).
        /// </summary>
        public void UpdateMastPouIndexes()
        {
            for (int i = 0; i < MastPous.Count; i++)
            {
                MastPous[i].UpdatePouIndex(i + 1);
            }
        }

        /// <summary>
        /// Numbers the user functions after their order (1-based).
        /// </summary>
        public void UpdateUserFunctionPouIndexes()
        {
            for (int i = 0; i < UserFunctionPous.Count; i++)
            {
                UserFunctionPous[i].UpdatePouIndex(i + 1);
            }
        }

        /// <summary>
        /// Numbers the user function blocks after their order, following the user functions.
        /// </summary>
        public void UpdateUserFunctionBlockPouIndexes()
        {
            for (int i = 0; i < UserFunctionBlockPous.Count; i++)
            {
                UserFunctionBlockPous[i].UpdatePouIndex(UserFunctionPous.Count + i + 1);
                UserFunctionBlockPous[i].UpdateUdfbPouIndex(i);
            }
        }

        /// <summary>
        /// Replaces the loop/condition label relations.
        /// </summary>
        public void SetLoopCondLabelRelations(IEnumerable<LoopCondLabelRelation> relations)
        {
            ReplaceAll(LoopCondLabelRelations, relations);
        }

        /// <summary>
        /// Replaces the temporary memory relations.
        /// </summary>
        public void SetTempMemoriesRelations(IEnumerable<TempMemoryRelation> relations)
        {
            ReplaceAll(TempMemoriesRelations, relations);
        }

        private static void ReplaceAll<T>(ObservableCollection<T> target, IEnumerable<T> items)
        {
            var list = items == null ? new List<T>() : items.ToList();
            target.Clear();
            foreach (T item in list)
            {
                target.Add(item);
            }
        }

        #endregion
    }
}
