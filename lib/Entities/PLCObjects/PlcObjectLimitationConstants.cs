namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// Counts the program may not exceed (objects, labels, POUs).
    /// </summary>
    public static class PlcObjectLimitationConstants
    {
        /// <summary>Number of subroutines (%SR0 to %SR63).</summary>
        public const int SubroutineLimitation = 64;

        /// <summary>Number of rung labels (%L0 to %L63).</summary>
        public const int RungLabelLimitation = 64;

        /// <summary>Number of labels of all kinds, loops and conditions included (%L0 to %L63).</summary>
        public const int AllLabelsLimitation = 64;

        /// <summary>Number of bits that can be extracted from a word (:X0 to :X15).</summary>
        public const int BitExtractionLimitation = 16;

        /// <summary>Number of user functions.</summary>
        public const int UserFunctionPouLimitation = 64;

        /// <summary>Number of user function blocks.</summary>
        public const int UserFunctionBlockPouLimitation = 64;

        /// <summary>Number of parameters and variables of a user function.</summary>
        public const int UserFunctionPouObjectsLimitation = 64;

        /// <summary>Number of rising (or falling) edge instructions of the program.</summary>
        public const int RisingFallingLimitation = 512;

        /// <summary>Number of function blocks in one rung.</summary>
        public const int FunctionBlocksRungLimitation = 32;
    }
}
