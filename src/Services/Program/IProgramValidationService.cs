using JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation;
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    /// <summary>
    /// Runs program checks and conversions between ladder and IL.
    /// </summary>
    public interface IProgramValidationService
    {
        #region Properties

        /// <summary>
        /// Validation calls are skipped while this is true.
        /// </summary>
        Boolean DisableValidation { get; set; }

        /// <summary>
        /// Only loop validation is skipped while this is true.
        /// </summary>
        Boolean DisableLoopValidation { get; set; }

        /// <summary>
        /// True while a validation run is in progress.
        /// </summary>
        Boolean IsInValidationProcess { get; }

        #endregion

        #region Event

        /// <summary>
        /// To manage the refresh symbol
        /// </summary>
        event EventHandler<EventArgs> RefreshSymbol;

        /// <summary>
        /// Raised when the project must be reloaded.
        /// </summary>
        event EventHandler<EventArgs> ReloadProjectRequested;

        #endregion Event

        #region Method

        /// <summary>
        /// Builds the IL instructions of a rung from a conversion result.
        /// </summary>
        List<LadderInstruction> GetNewIlProgram(RungController rung, ILConversionResult conversionResult);

        /// <summary>
        /// Update the Program Validation
        /// </summary>
        void UpdateProgramValidation();

        /// <summary>
        /// Run Complete validation for all Grids
        /// </summary>
        void ValidateAllMappingGrids();

        /// <summary>
        /// Validate the Grid
        /// </summary>
        /// <param name="programTreeItemType">Type of the Program target</param>
        void ValidateMappingGrid(ProgramTreeItemType programTreeItemType);

        /// <summary>
        /// Post reload treatment
        /// </summary>
        void PostReloadTreatment();

        /// <summary>
        /// Run all Validation according to ValidationTypes
        /// </summary>
        /// <param name="validationTypes">Type of validation that has to be executed</param>
        void ValidationProgram(ValidationTypes validationTypes);

        /// <summary>
        /// Run all the validation needed just after project loading
        /// </summary>
        void RunValidationAfterLoadingProject();

        /// <summary>
        /// force true makes the next validation regenerate the IL code.
        /// </summary>
        void ForceToUpdateIlCode(bool force);

        /// <summary>
        /// Run a complete validation of the program.
        /// </summary>
        void RunMainValidation();

        /// <summary>
        /// Checks that structured rungs match between IL and ladder.
        /// </summary>
        void CheckIlLadderStructuredRungsConsistency();

        /// <summary>
        /// Checks that indexed function blocks fit their allocation.
        /// </summary>
        void CheckAllocationIndexedFunctionBlock();

        /// <summary>
        /// Raises ReloadProjectRequested.
        /// </summary>
        void ReloadProject();

        /// <summary>
        /// online applies the rules for changes made while connected to the controller.
        /// </summary>
        Boolean CanRungBeConverted(RungController rung, Boolean canAddExtraColumn, Boolean online);

        /// <summary>
        /// Validation function apply after adding or deleting/editing one instruction line (or set of instructions when dealing
        /// with copy and paste)
        /// </summary>
        Boolean ValidateIlProgram(IRungController rung, Boolean beforeOnlineChange = false);

        /// <summary>
        /// Validation function apply after adding or deleting/editing an element
        /// </summary>
        void ValidateLadderRung(RungController rung);

        /// <summary>
        /// Get IL instructions List form IL and LD
        /// </summary>
        List<String> GetIlInstructionList(IRungController rungController, Boolean updateLabel);

        /// <summary>
        /// Execute all the necessary process to convert the rung from LD to IL
        /// </summary>
        /// <param name="rung">Rung to be converted</param>
        /// <param name="notifyErrors">True if errors should be notified. False otherwise</param>
        /// <param name="forceIncreaseColumn">True if columns should be increased. False otherwise</param>
        Boolean BuildLadderProgram(RungController rung, Boolean notifyErrors = true, Boolean forceIncreaseColumn = false);

        /// <summary>
        /// Convert all Rung IL to LD.
        /// Need to rebuild project and program after call this method
        /// </summary>
        /// <returns>True if there are no error in conversion</returns>
        Boolean BuildILProgram(RungController rung, Boolean buildContext = false, Boolean notifyErrors = true);

        /// <summary>
        /// Manage the error in a compilation
        /// </summary>
        /// <param name="isInsertionErrors">True if errors are related to insertion during modification.</param>
        /// <param name="onlineChange">True if errors are related to an online change action.</param>
        void CompilationResultManagement(ICompilationManager compilationManager, bool compileForSimulator, ActionResult compilationResult, bool isInsertionErrors = false, bool onlineChange = false);

        /// <summary>
        /// Validate the specifics rules for a comparison expression
        /// </summary>
        void ValidateComparisonExpression(RungEntity rungEntity, LadderComparatorViewModel ladderComparatorViewModel, bool useSymbol = false);

        /// <summary>
        /// Validate the specifics rules for a operation
        /// </summary>
        void ValidateOperationExpression(RungEntity rungEntity, LadderOperatorViewModel operatorViewModel, bool useSymbol = false);

        /// <summary>
        /// Validate the specifics rules for a jump or call
        /// </summary>
        void ValidateJumpOrCall(RungEntity rungEntity, LadderJumpOrCallViewModel jumpOrCallViewModel, bool useSymbol = false);

        /// <summary>
        /// Validate the specifics rules for a loop or condition
        /// </summary>
        void ValidateLadderLoopOrConditionsExpression(RungEntity rungEntity, LadderLoopOrConditionsViewModel loopOrConditionsViewModel, bool useSymbol = false);

        /// <summary>
        /// Call the validation specif to the ladder
        /// </summary>
        void ValidateDescriptor(RungController rungController, DeviceBasedLadderElementViewModel item);

        /// <summary>
        /// Calls the Ladder Validate Symbol
        /// </summary>
        void ValidateSymbol(RungController rungController, DeviceBasedLadderElementViewModel item);

        /// <summary>
        /// Calls the Ladder Validate Comment
        /// </summary>
        void ValidateComment(RungController rungController, DeviceBasedLadderElementViewModel item);

        /// <summary>
        /// Calls the Ladder Validate ladder element consistency.
        /// </summary>
        void ValidateConsistency(DeviceBasedLadderElementViewModel item, IRungController rungController);

        /// <summary>
        /// Validate the properties of the UFC POU
        /// </summary>
        void ValidateUdfPouController(IlLadderController ilLadderPouController);

        /// <summary>
        /// Gets unused UFBI addresses liste from a specified instaneID.
        /// </summary>
        /// <param name="userFunctionPouController">UFB adress</param>
        /// <param name="exludedRungIds">List of Rung Ids to exclude from the validation</param>
        /// <returns>List of unused address</returns>
        List<string> GetUdfbUnusedAddresses(UserFunctionPouController userFunctionPouController, IEnumerable<Guid> exludedRungIds);

        /// <summary>
        /// Gets the unused addresses of a user function that are not among the given used instances
        /// (none when there is no user function).
        /// </summary>
        List<string> GetUdfbUnusedAddresses(UserFunctionPouController userFunctionPouController, IEnumerable<string> usedUdfbInstances);

        /// <summary>
        /// Gets unused UFBI addresses liste from a specified instaneID.
        /// </summary>
        /// <param name="modifiedRung">modified a rung (diff)</param>
        /// <param name="deletedInstr">deleted instruction (diff)</param>
        /// <param name="newInstr">new instruction (diff)</param>
        /// <returns>List of unused address</returns>
        List<string> GetUdfbUnusedAddresses(RungController modifiedRung, List<string> deletedInstr, List<string> newInstr);

        /// <summary>
        /// Calls the IL/ST validate
        /// </summary>
        void ValidateInstruction(IRungController rungController, InstructionLineViewModel instructionLine);

        /// <summary>
        /// Refresh the properties of the Grafcet Steps
        /// </summary>
        void ValidateAllGrafcetController();

        /// <summary>
        /// Refresh the property of the grafcet step step
        /// </summary>
        void ValidateGrafcetController(GrafcetController grafcetController);

        /// <summary>
        /// Refresh the property of the grafcet step step
        /// </summary>
        void ValidateGrafcetController(Guid grafcetNodeId);

        /// <summary>
        /// Deactivate the symbols in the project view form rung Il instruction
        /// </summary>
        void DeactivateSymbolsInRungIl();

        /// <summary>
        /// Activate the symbols in the project view form rung Il instruction
        /// </summary>
        void ActivateSymbolsInRungIl();

        /// <summary>
        /// doValidation chooses whether validation runs after the addresses are computed.
        /// </summary>
        void ComputeUdfCompilatorAddress(ProjectDescriptor projectDescriptor, bool doValidation);

        /// <summary>
        /// Records that a line or element calls this user function.
        /// </summary>
        void AddUdfCall(IlLadderPou parentPou, ILadderIlViewModelBase ladderOrIlLineViewModel, UserFunctionPou udfExpressionEntity);

        /// <summary>
        /// Removes every user function call recorded for this line or element.
        /// </summary>
        void RemoveAllUdfCall(IlLadderPou parentPou, ILadderIlViewModelBase ladderOrIlLineViewModel);

        /// <summary>
        /// Look for infinite loops in the POUs
        /// </summary>
        void LookForInfiniteLoops();

        #endregion

        /// <summary>
        /// Pauses validation at the user's request.
        /// </summary>
        Boolean UserSuspendValidation { get; set; }

        /// <summary>
        /// True when validation was skipped and must run once it is allowed again.
        /// </summary>
        Boolean NeedToValidateLater { get; }
    }

    #region Enum

    /// <summary>
    /// Action applied to a debug message.
    /// </summary>
    public enum MessageAction
    {
        Clear,
        Add,
        Remove,
        Update
    }

    /// <summary>
    /// Operation performed on a program tree item.
    /// </summary>
    public enum TreeAction
    {
        None,
        Add,
        Copy,
        Paste,
        Delete,
        Select,
        Unselect,
        MoveUp,
        MoveDown,
        Assign,
        Unassign
    }

    /// <summary>
    /// Kind of program unit a tree action targets.
    /// </summary>
    public enum TreeDestination
    {
        None,
        MastPou,
        PeriodicPou,
        EventPou,
        FreePou
    }

    #endregion Enum
}
