namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou
{
    /// <summary>
    /// Place of an IL/ladder POU in the program.
    /// </summary>
    public enum IlLadderPouType
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>Mast.</summary>
        Mast = 1,
        /// <summary>Same as Mast.</summary>
        Program = Mast,
        /// <summary>Free.</summary>
        Free = 2,
        /// <summary>Same as Free.</summary>
        FreeIlLadderPou = Free,
        /// <summary>Same as Mast: the temporary words of the mast POUs (the parser's name for them).</summary>
        MastAndFree = Mast,
        /// <summary>Event.</summary>
        Event = 4,
        /// <summary>Fast.</summary>
        Fast = 5,
        /// <summary>Same as Fast.</summary>
        FastPou = Fast,
        /// <summary>Same as Fast.</summary>
        MainTaskFastPou = Fast,
        /// <summary>Function.</summary>
        Function = 6,
        /// <summary>Same as Function.</summary>
        PouFunction = Function,
        /// <summary>Same as Function.</summary>
        Udf = Function,
        /// <summary>Same as Function.</summary>
        UserFunction = Function,
        /// <summary>FunctionBlock.</summary>
        FunctionBlock = 7,
        /// <summary>Same as FunctionBlock.</summary>
        PouFunctionBlock = FunctionBlock,
        /// <summary>Same as FunctionBlock.</summary>
        Udfb = FunctionBlock,
        /// <summary>Same as FunctionBlock.</summary>
        UserFunctionBlock = FunctionBlock,
        /// <summary>Sfc.</summary>
        Sfc = 8,
        /// <summary>Same as Fast: the fast task POUs (the temporary word ranges' name for them).</summary>
        Module = Fast,
        /// <summary>RungInProgram.</summary>
        RungInProgram = 10,
        /// <summary>Other.</summary>
        Other = 11,
        /// <summary>Same as Other.</summary>
        Unknown = Other
    }
}
