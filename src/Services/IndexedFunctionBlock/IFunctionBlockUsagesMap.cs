using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.IndexedFunctionBlock
{
    public interface IFunctionBlockUsagesMap
    {
        /// <summary>
        /// Function block type whose instance indexes this map tracks.
        /// </summary>
        ProgramElementTypes FunctionBlockType { get; }

        /// <summary>
        /// Last used Program index, changed by DoValidate()
        /// </summary>
        int LastIndexUsedInProgram { get; set; }

        /// <summary>
        /// Last used Instance index, changed by DoValidate()
        /// </summary>
        int LastIndexUsedInInstance { get; set; }

        /// <summary>
        /// Last computed program index in the Plc
        /// </summary>
        int LastProgramIndexInPlc { get; }

        /// <summary>
        /// Last computed Instance index in the Plc, changed by CommitLastIndexes()
        /// </summary>
        int LastInstanceIndexInPlc { get; }

        /// <summary>
        /// Subscribe and Unsubscribe must be paired so change events stop reaching the map.
        /// </summary>
        void Subscribe();

        void Unsubscribe();

        /// <summary>
        /// Looks up the object holding the given instance index.
        /// </summary>
        BasePlcObject GetPlcObject(int instanceIndex);

        void CommitLastIndexes();

        /// <summary>
        /// True when the instance index differs from the last value committed to the controller.
        /// </summary>
        bool InstanceIndexModified();

        /// <summary>
        /// Raised when indexes must be recomputed after a change.
        /// </summary>
        event EventHandler<NeedToRecomputeEventArgs> NeedToRecompute;
    }
}
