namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou
{
    /// <summary>
    /// Kind of program organization unit.
    /// </summary>
    public enum PouType
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>Program.</summary>
        Program = 1,
        /// <summary>Same as Program.</summary>
        MainProgram = Program,
        /// <summary>Same as Program.</summary>
        MainIlLadder = Program,
        /// <summary>Same as Program.</summary>
        IlLadder = Program,
        /// <summary>Same as Program.</summary>
        ILLADDER = Program,
        /// <summary>Same as Program.</summary>
        Il = Program,
        /// <summary>Function.</summary>
        Function = 2,
        /// <summary>Same as Function.</summary>
        FUNCTION = Function,
        /// <summary>Same as Function.</summary>
        Udf = Function,
        /// <summary>Same as Function.</summary>
        UserFunction = Function,
        /// <summary>Same as Function.</summary>
        IlFunction = Function,
        /// <summary>FunctionBlock.</summary>
        FunctionBlock = 3,
        /// <summary>Same as FunctionBlock.</summary>
        FUNCTIONBLOCK = FunctionBlock,
        /// <summary>Same as FunctionBlock.</summary>
        Fb = FunctionBlock,
        /// <summary>Same as FunctionBlock.</summary>
        Udfb = FunctionBlock,
        /// <summary>Same as FunctionBlock.</summary>
        UserFunctionBlock = FunctionBlock,
        /// <summary>Grafcet.</summary>
        Grafcet = 4,
        /// <summary>Same as Grafcet.</summary>
        GRAFCET = Grafcet,
        /// <summary>GrafcetMacro.</summary>
        GrafcetMacro = 5,
        /// <summary>GrafcetStep.</summary>
        GrafcetStep = 6,
        /// <summary>Same as GrafcetStep.</summary>
        Step = GrafcetStep,
        /// <summary>Same as GrafcetStep.</summary>
        STEP = GrafcetStep,
        /// <summary>Same as GrafcetStep.</summary>
        StepAction = GrafcetStep,
        /// <summary>Same as GrafcetStep.</summary>
        ActionProgram = GrafcetStep,
        /// <summary>Transition.</summary>
        Transition = 7,
        /// <summary>Same as Transition.</summary>
        TRANSITION = Transition,
        /// <summary>Same as Transition.</summary>
        GrafcetTransition = Transition,
        /// <summary>Same as Transition.</summary>
        TransitionProgram = Transition,
        /// <summary>Same as Transition.</summary>
        TransitionLogic = Transition,
        /// <summary>Same as Transition.</summary>
        TransitionCondition = Transition,
        /// <summary>Subroutine.</summary>
        Subroutine = 8,
        /// <summary>Same as Subroutine.</summary>
        SubRoutine = Subroutine,
        /// <summary>LocalSection.</summary>
        LocalSection = 9,
        /// <summary>UserFunctionStructuredText.</summary>
        UserFunctionStructuredText = 10
    }
}
