namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    /// <summary>
    /// The main sub branch of a branch. It alone can carry an elbow.
    /// </summary>
    public interface IFunctionBlockMajorSubBranch : IFunctionBlockSubBranch
    {
        /// <summary>
        /// The sub branch has an elbow if EndColumn of the positive part is greater than StartColumn of the negative part
        /// </summary>
        bool HasElbow { get; }

        /// <summary>
        /// if the sub branch has an elbow, then ElbowLevel is the level of the 
        /// </summary>
        int ElbowLevel { get; }

        /// <summary>
        /// Elbow level that the parent branch requested through SetExpectingElbowLevel.
        /// </summary>
        int ExpectedElbowLevel { get; }

        /// <summary>
        /// Each of these three adds one column to only one part of the sub branch.
        /// </summary>
        void AddColumnInTopBranch();

        void AddColumnInBottomBranch();

        void AddColumnInNeutralBranch();

        /// <summary>
        /// Records the level that ExpectedElbowLevel later returns.
        /// </summary>
        void SetExpectingElbowLevel(int elbowLevel);
    }

    /// <summary>
    /// A secondary sub branch that joins the branch at a single column.
    /// </summary>
    public interface IFunctionBlockMinorSubBranch : IFunctionBlockSubBranch
    {
        /// <summary>
        /// Column where this sub branch joins the major sub branch.
        /// </summary>
        int ConnectionColumn { get; }
    }
}
