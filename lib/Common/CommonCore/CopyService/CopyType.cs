namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService
{
    /// <summary>
    /// Kind of content copied, cut or pasted, from the smallest to the largest; several names of the
    /// same kind share its value.
    /// </summary>
    public enum CopyType
    {
        /// <summary>Nothing.</summary>
        None = 0,

        /// <summary>Nothing (other name).</summary>
        Nothing = None,

        /// <summary>IL instructions.</summary>
        IlInstructions = 1,

        /// <summary>IL instructions (other name).</summary>
        CopyInstructions = IlInstructions,

        /// <summary>Ladder elements.</summary>
        LadderItems = 2,

        /// <summary>Ladder elements (other name).</summary>
        CopyLadderElements = LadderItems,

        /// <summary>Rungs.</summary>
        Rungs = 3,

        /// <summary>Rungs (other name).</summary>
        CopyRung = Rungs,

        /// <summary>Rungs (other name).</summary>
        CopyRungs = Rungs,

        /// <summary>Rungs (other name).</summary>
        SeveralRungs = Rungs,

        /// <summary>The rung of a Grafcet transition.</summary>
        TransitionRung = 4,

        /// <summary>Grafcet elements.</summary>
        GrafcetElement = 5,

        /// <summary>The action of a Grafcet step.</summary>
        Action = 6,

        /// <summary>A Grafcet chart.</summary>
        Grafcet = 7,

        /// <summary>A function block.</summary>
        FunctionBlock = 8,
    }
}
