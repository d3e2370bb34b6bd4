namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug
{
    /// <summary>
    /// Enumeration of core objects that can be a debug viewer message source && can be disabled
    /// </summary>
    public enum MessageSource
    {
        /// <summary>
        /// Converter module
        /// </summary>
        Conversion = 0,
        /// <summary>
        /// Static check Ld model (Conversion)
        /// </summary>
        RungConsistency,
        /// <summary>
        /// Static check Il model (Conversion)
        /// </summary>
        PouConsistency,
        /// <summary>
        /// Static check Il Udf model (Conversion)
        /// </summary>
        UdfPouConsistency,
        /// <summary>
        /// Static check Grafcet model (Conversion)
        /// </summary>
        GrafcetConsistency,
        /// <summary>
        /// Validation module (Ld and Il)
        /// </summary>
        ElementValidation,
        /// <summary>
        /// Validation module for grafacet
        /// </summary>
        GrafcetElementValidation,
        /// <summary>
        /// Offline compilation
        /// </summary>
        Compilation,
        /// <summary>
        /// Il Mnemonique's list
        /// </summary>
        InstructionsList,
        /// <summary>
        /// Events (warm start, hardware clock setting)
        /// </summary>
        Events,
        /// <summary>
        /// Missing Pou
        /// </summary>
        MissingPou,
        /// <summary>
        /// Missing Rungs
        /// </summary>
        MissingRungs,
        /// <summary>
        /// Online compilation - Error checking
        /// </summary>
        OnlineCompilation,
        /// <summary>
        /// Mapping grid configuration
        /// </summary>
        MappingGridConfiguration,
        /// <summary>
        /// Symbol errors
        /// </summary>
        SymbolErrors,
        /// <summary>
        /// Infinite loop
        /// </summary>
        InfiniteLoop,
        /// <summary>
        /// Loops and conditions labels
        /// </summary>
        LoopsAndConditionsLabels = 17,
        /// <summary>
        /// Warning association between udfpou signature parameters and udfpou input/inoutput/output address
        /// </summary>
        UdfCompiledAddresses,
        /// <summary>
        /// Grafcet List Consistency check
        /// </summary>
        GrafcetListConsistency,
        /// <summary>
        /// Indexed Function Block Allocation check
        /// </summary>
        IndexedFunctionBlockAllocation,

        ///<summary>
        /// used to disable all messages
        ///</summary>
        All = 16
    }
}
