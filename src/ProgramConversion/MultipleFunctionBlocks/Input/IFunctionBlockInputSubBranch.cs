namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks.Input
{
    using System.Collections.Generic;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

    /// <summary>
    /// One input path leading to a function block input junction.
    /// </summary>
    public interface IFunctionBlockInputSubBranch
    {
        /// <summary>
        /// Junction whose shifts the LadderElementsViewModel elements follow.
        /// </summary>
        FunctionBlockJunction MainInput { get; }

        /// <summary>
        /// Elements that will have the same vertical and horizontal shifting as the main input.
        /// One element is a list of ViewModel to manage the simple and hybrid cases
        /// </summary>
        IList<LadderElementViewModel> LadderElementsViewModel { get; }

        /// <summary>
        /// Moves the main input into a new column at or right of minColumn, then fills the gap.
        /// </summary>
        void ShiftFixedMainInputInNewColumnAndComplete(int minColumn);

        /// <summary>
        /// Turns the input junction into its final ladder form once placement is done.
        /// </summary>
        void ConvertInputJunction();

        // NPI TMU-4406
        /// <summary>
        /// If the branch is composed by only one rung, it must be represented with the leftPowerRail. 
        /// This method add a power rail at the column 0.
        /// </summary>
        /// <param name="connector"></param>
        void AddConnector(LadderEntity connector);
    }
}
