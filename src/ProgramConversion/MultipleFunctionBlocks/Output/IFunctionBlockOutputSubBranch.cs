namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Output
{
    using System.Collections.Generic;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

    /// <summary>
    /// One output path leaving a function block output junction.
    /// </summary>
    public interface IFunctionBlockOutputSubBranch
    {
        /// <summary>
        /// Junction whose shifts the LadderElementsViewModel elements follow.
        /// </summary>
        FunctionBlockJunction MainOutput { get; }

        /// <summary>
        /// Elements that will have the same vertical and horizontal shifting as the main output.
        /// One element is a list of ViewModel to manage the simple and hybrid cases
        /// </summary>
        IList<LadderElementViewModel> LadderElementsViewModel { get; }

        /// <summary>
        /// Moves the main output into a new column at or left of maxColumn, then fills the gap.
        /// </summary>
        void ShiftFixedMainOutputInNewColumnAndComplete(int maxColumn);

        /// <summary>
        /// Turns the output junction into its final ladder form once placement is done.
        /// </summary>
        void ConvertOutputJunction();
    }
}
