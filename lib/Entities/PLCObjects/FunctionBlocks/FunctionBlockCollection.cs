using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// The function blocks allocated in a project, with the count of blocks allocated in each
    /// allocation pool: motion blocks of a single axis, motion task blocks, administrative blocks
    /// (power, read, write, reset, probe) and the other blocks, each type on its own.
    /// </summary>
    [Serializable]
    public class FunctionBlockCollection : ObservableCollection<IFunctionBlock>
    {
        #region Fields

        /// <summary>
        /// Other names the program element types of the pulse output blocks carry.
        /// </summary>
        private static readonly Dictionary<ProgramElementTypes, ProgramElementTypes> Synonyms = new Dictionary<ProgramElementTypes, ProgramElementTypes>
        {
            { ProgramElementTypes.MC_MOVEABS_PTO, ProgramElementTypes.Fb_McMoveAbsolutePto },
            { ProgramElementTypes.McMoveAbsolutePTO, ProgramElementTypes.Fb_McMoveAbsolutePto },
            { ProgramElementTypes.MC_MOVEREL_PTO, ProgramElementTypes.Fb_McMoveRelativePto },
            { ProgramElementTypes.McMoveRelativePTO, ProgramElementTypes.Fb_McMoveRelativePto },
            { ProgramElementTypes.MC_MOVEVEL_PTO, ProgramElementTypes.Fb_McMoveVelocityPto },
            { ProgramElementTypes.McMoveVelocityPTO, ProgramElementTypes.Fb_McMoveVelocityPto },
            { ProgramElementTypes.MC_HALT_PTO, ProgramElementTypes.Fb_McHaltPto },
            { ProgramElementTypes.MC_SETPOS_PTO, ProgramElementTypes.Fb_McSetPositionPto },
            { ProgramElementTypes.McSetPositionPTO, ProgramElementTypes.Fb_McSetPositionPto },
            { ProgramElementTypes.McHomePTO, ProgramElementTypes.Fb_McHomePto },
            { ProgramElementTypes.McStopPTO, ProgramElementTypes.Fb_McStopPto },
            { ProgramElementTypes.McPowerPTO, ProgramElementTypes.Fb_McPowerPto },
            { ProgramElementTypes.McReadActualPositionPTO, ProgramElementTypes.Fb_McReadActualPositionPto },
            { ProgramElementTypes.McReadActualVelocityPTO, ProgramElementTypes.Fb_McReadActualVelocityPto },
            { ProgramElementTypes.McReadAxisErrorPTO, ProgramElementTypes.Fb_McReadAxisErrorPto },
            { ProgramElementTypes.McReadMotionStatePTO, ProgramElementTypes.Fb_McReadMotionStatePto },
            { ProgramElementTypes.McReadParameterPTO, ProgramElementTypes.Fb_McReadParameterPto },
            { ProgramElementTypes.McReadStatusPTO, ProgramElementTypes.Fb_McReadStsPto },
            { ProgramElementTypes.McResetPTO, ProgramElementTypes.Fb_McResetPto },
            { ProgramElementTypes.McTouchProbePTO, ProgramElementTypes.Fb_McTouchProbePto },
            { ProgramElementTypes.McWriteParameterPTO, ProgramElementTypes.Fb_McWriteParameterPto }
        };

        private static readonly HashSet<ProgramElementTypes> MotionSingleAxisTypes = new HashSet<ProgramElementTypes>
        {
            ProgramElementTypes.Fb_McMoveAbsolutePto,
            ProgramElementTypes.Fb_McMoveRelativePto,
            ProgramElementTypes.Fb_McMoveVelocityPto,
            ProgramElementTypes.Fb_McHomePto,
            ProgramElementTypes.Fb_McHaltPto,
            ProgramElementTypes.Fb_McStopPto,
            ProgramElementTypes.Fb_McSetPositionPto
        };

        private static readonly HashSet<ProgramElementTypes> MotionTaskTypes = new HashSet<ProgramElementTypes>
        {
            ProgramElementTypes.McMotionTaskPto
        };

        private static readonly HashSet<ProgramElementTypes> AdministrativeTypes = new HashSet<ProgramElementTypes>
        {
            ProgramElementTypes.Fb_McPowerPto,
            ProgramElementTypes.Fb_McReadActualPositionPto,
            ProgramElementTypes.Fb_McReadActualVelocityPto,
            ProgramElementTypes.Fb_McReadStsPto,
            ProgramElementTypes.Fb_McReadMotionStatePto,
            ProgramElementTypes.Fb_McReadAxisErrorPto,
            ProgramElementTypes.Fb_McResetPto,
            ProgramElementTypes.Fb_McTouchProbePto,
            ProgramElementTypes.McAbortTriggerPto,
            ProgramElementTypes.Fb_McReadParameterPto,
            ProgramElementTypes.Fb_McWriteParameterPto
        };

        /// <summary>
        /// Number of blocks of each other type a project may allocate.
        /// </summary>
        private const int OtherFunctionBlockMax = 16;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the function blocks of one type (its synonyms included).
        /// </summary>
        public IEnumerable<IFunctionBlock> this[ProgramElementTypes type]
        {
            get
            {
                var normalized = Normalize(type);
                return this.Where(fb => Normalize(fb.ProgramElementType) == normalized).ToList();
            }
        }

        /// <summary>
        /// Gets the number of motion task blocks a project may allocate: one per pulse output axis.
        /// </summary>
        public int MaxMotionPtoMotionTaskObjectsAllocated
        {
            get { return Enum.GetValues(typeof(PtoAxis)).Cast<PtoAxis>().Count(a => a != PtoAxis.Undefined); }
        }

        /// <summary>
        /// Gets the number of allocated motion blocks of a single axis.
        /// </summary>
        public int MotionSingleAxisObjectsAllocated
        {
            get { return this.Count(fb => MotionSingleAxisTypes.Contains(Normalize(fb.ProgramElementType))); }
        }

        /// <summary>
        /// Gets the number of allocated motion task blocks.
        /// </summary>
        public int MotionMotionTaskObjectsAllocated
        {
            get { return this.Count(fb => MotionTaskTypes.Contains(Normalize(fb.ProgramElementType))); }
        }

        /// <summary>
        /// Gets the number of allocated administrative blocks.
        /// </summary>
        public int AdministrativeObjectsAllocated
        {
            get { return this.Count(fb => AdministrativeTypes.Contains(Normalize(fb.ProgramElementType))); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets whether blocks of the type share the pool of the motion blocks of a single axis.
        /// </summary>
        public bool IsMotionSingleAxisProgramElementType(ProgramElementTypes type)
        {
            return MotionSingleAxisTypes.Contains(Normalize(type));
        }

        /// <summary>
        /// Gets whether blocks of the type share the pool of the motion task blocks.
        /// </summary>
        public bool IsMotionMotionTaskProgramElementType(ProgramElementTypes type)
        {
            return MotionTaskTypes.Contains(Normalize(type));
        }

        /// <summary>
        /// Gets whether blocks of the type share the pool of the administrative blocks.
        /// </summary>
        public bool IsAdministrativeProgramElementType(ProgramElementTypes type)
        {
            return AdministrativeTypes.Contains(Normalize(type));
        }

        /// <summary>
        /// Gets whether the type is a function block type allocated on its own (no shared pool).
        /// </summary>
        public bool IsOtherFunctionBlockProgramElementType(ProgramElementTypes type)
        {
            return FunctionBlockFactoryManager.Instance.IsFunctionBlock(type)
                   && !IsMotionSingleAxisProgramElementType(type)
                   && !IsMotionMotionTaskProgramElementType(type)
                   && !IsAdministrativeProgramElementType(type);
        }

        /// <summary>
        /// Gets the number of blocks of the type a project may allocate.
        /// </summary>
        public int GetAllPtoObject(ProgramElementTypes type)
        {
            return IsOtherFunctionBlockProgramElementType(type) ? OtherFunctionBlockMax : 0;
        }

        /// <summary>
        /// Gets the number of allocated blocks of the type.
        /// </summary>
        public int GetPtoObjectAllocated(ProgramElementTypes type)
        {
            var normalized = Normalize(type);
            return this.Count(fb => Normalize(fb.ProgramElementType) == normalized);
        }

        private static ProgramElementTypes Normalize(ProgramElementTypes type)
        {
            ProgramElementTypes main;
            return Synonyms.TryGetValue(type, out main) ? main : type;
        }

        #endregion
    }
}
