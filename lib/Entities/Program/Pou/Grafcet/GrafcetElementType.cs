namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// Kind of a grafcet element.
    /// </summary>
    public enum GrafcetElementType
    {
        /// <summary>Step.</summary>
        Step = 1,
        /// <summary>Same as Step: the step node the chart links and copies.</summary>
        Simple = Step,
        /// <summary>Same as Step.</summary>
        Identity = Step,
        /// <summary>Same as Step.</summary>
        GrafcetStep = Step,
        /// <summary>Same as Step.</summary>
        GrafcetNodeStep = Step,
        /// <summary>Same as Step.</summary>
        NodeStep = Step,
        /// <summary>InitialStep.</summary>
        InitialStep = 2,
        /// <summary>Transition.</summary>
        Transition = 3,
        /// <summary>Same as Transition.</summary>
        GrafcetTransition = Transition,
        /// <summary>AndFork.</summary>
        AndFork = 4,
        /// <summary>Same as AndFork.</summary>
        Divergence = AndFork,
        /// <summary>Same as AndFork.</summary>
        Fork = AndFork,
        /// <summary>AndJunction.</summary>
        AndJunction = 5,
        /// <summary>Same as AndJunction.</summary>
        Convergence = AndJunction,
        /// <summary>OrFork.</summary>
        OrFork = 6,
        /// <summary>Same as OrFork.</summary>
        DivergenceSelectBranch = OrFork,
        /// <summary>OrJunction.</summary>
        OrJunction = 7,
        /// <summary>Same as OrJunction.</summary>
        ConvergenceSelectBranch = OrJunction,
        /// <summary>Same as OrJunction.</summary>
        JunctionOr = OrJunction,
        /// <summary>Action.</summary>
        Action = 8,
        /// <summary>Same as Action.</summary>
        GrafcetAction = Action,
        /// <summary>Jump.</summary>
        Jump = 9,
        /// <summary>Same as Jump.</summary>
        GrafcetJumpOperator = Jump,
        /// <summary>End.</summary>
        End = 10,
        /// <summary>Comment.</summary>
        Comment = 11,
        /// <summary>Link.</summary>
        Link = 12,
        /// <summary>And.</summary>
        And = 13,
        /// <summary>Same as And.</summary>
        GrafcetAndOperator = And,
        /// <summary>Same as And.</summary>
        AndStep = And,
        /// <summary>Same as And.</summary>
        AndTransition = And,
        /// <summary>Or.</summary>
        Or = 14,
        /// <summary>Same as Or.</summary>
        GrafcetOrOperator = Or,
        /// <summary>Same as Or.</summary>
        OrStep = Or,
        /// <summary>Same as Or.</summary>
        OrTransition = Or,
        /// <summary>Operator.</summary>
        Operator = 15,
        /// <summary>Node.</summary>
        Node = 16,
        /// <summary>Forcing.</summary>
        Forcing = 17,
        /// <summary>StepTransition.</summary>
        StepTransition = 18,
        /// <summary>Same as StepTransition.</summary>
        TransitionStep = StepTransition
    }
}
