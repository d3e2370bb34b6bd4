/*
 * Holds one lazily created validation service that pulls the project context, dirty-tracking
 * service and debug message service from the service locator. UpdateProgramValidation checks two
 * flags: if validation is disabled or suspended by the user, it only records that a run is
 * pending. Otherwise it clears that record, runs DoValidation with the descriptor and event flags,
 * and then raises RefreshSymbol. ValidateAllMappingGrids validates the mapping grid of each
 * ProgramTreeItemType value in turn, then the PTO grids, then the UDF and UDFB configurations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        #region Member fields
        public const int MaxDepthCall = 5;
        private static IProgramValidationService _programValidationService;

        private readonly ISoMachineBasicContext _projectContext;
        private readonly IProjectDirtyService _dirtyService;
        private readonly IDebugMessageService _debugMessageService;
        private IProgramWorkspaceController _programController;
        private bool _buildingProgram;
        private bool _isInValidationProcess;
        private bool _runValidationAfterLoadingProject;
        /// <summary>
        /// Two-level map: each IlLadderPou is the outer key, each ILadderIlViewModelBase inside it
        /// is the inner key, and each inner key holds a list of UserFunctionPou. The constructor
        /// creates it empty.
        /// </summary>
        private readonly Dictionary<IlLadderPou, Dictionary<ILadderIlViewModelBase, List<UserFunctionPou>>> _udfCalls;
        private bool _disableValidation;
        private bool _userSuspendValidation;
        private bool _needToValidateLater;
        /// <summary>
        /// Not anchored, so it matches inside a longer string: "%M12" matches, but "%MW5" does not,
        /// because a digit must follow M directly.
        /// </summary>
        private readonly Regex _memorybitRegex = new Regex("%M[0-9]+");
        /// <summary>
        /// Matches a bit taken from a word operand in one of three families, for example "%MW3:X7"
        /// or "%UDFPARAMW0:X15".
        /// </summary>
        private readonly Regex _memoryWordBitExtractionRegex = new Regex("%(MW|UDFPARAMW|UDFVARW)[0-9]+:X[0-9]+");
        /// <summary>
        /// Same bit-extraction shape as the regex above, but only for return words, for example
        /// "%UDFRETURNW2:X4".
        /// </summary>
        private readonly Regex _udfRetWordBitExtractionRegex = new Regex("%UDFRETURNW[0-9]+:X[0-9]+");

        private readonly List<Guid> _rungWithSymbolIl;
        #endregion

        #region Singleton

        /// <summary>
        /// Gets the instance of <see cref="ProgramValidationService"/> given by its <see cref="IProgramValidationService"/> interface
        /// </summary>
        public static IProgramValidationService Instance
        {
            // Created on the first read of Instance; every later read returns the stored object.
            get { return _programValidationService ?? (_programValidationService = new ProgramValidationService()); }
        }

        /// <summary>
        /// Private, so instances come only through Instance. Its dependencies are resolved from
        /// ServiceLocator.Current here, so the locator must be configured before Instance is first
        /// read.
        /// </summary>
        private ProgramValidationService()
        {
            _projectContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            _dirtyService = ServiceLocator.Current.GetInstance<IProjectDirtyService>();
            _debugMessageService = ServiceLocator.Current.GetInstance<IDebugMessageService>();
            _rungWithSymbolIl = new List<Guid>();
            _udfCalls = new Dictionary<IlLadderPou, Dictionary<ILadderIlViewModelBase, List<UserFunctionPou>>>();
            // Both flags start false, so UpdateProgramValidation runs validation until a caller
            // sets one of them.
            DisableValidation = false;
            UserSuspendValidation = false;
        }
        #endregion

        public event EventHandler<EventArgs> RefreshSymbol;

        public event EventHandler<EventArgs> ReloadProjectRequested;
        #region IProgramValidationService

        /// <summary>
        /// Enables or disables the program validation (and thus the validation error messages to the user).
        /// </summary>
        public bool DisableValidation
        {
            get { return _disableValidation; }
            set
            {
                // Setting this does not trigger or cancel a run by itself; the flag is only
                // checked when UpdateProgramValidation is next called.
                _disableValidation = value;
            }
        }

        /// <summary>
        /// Suspend the program validation if it's time consuming. Useful function for the action that can't be done when validation is in progress
        /// </summary>
        public bool UserSuspendValidation
        {
            get { return _userSuspendValidation; }
            set
            {
                // Same as DisableValidation: checked only at the start of UpdateProgramValidation,
                // which then marks validation as pending.
                _userSuspendValidation = value;
            }
        }

        /// <summary>
        /// something to validate isn't existing
        /// </summary>
        public bool NeedToValidateLater
        {
            get { return _needToValidateLater; }
            // Set to true by UpdateProgramValidation whenever a run is skipped, and cleared when a
            // run starts; callers can also write it directly.
            set { _needToValidateLater = value; }
        }

        /// <summary>
        /// Enables or disables the program loop validation (and thus the loop validation error messages to the user).
        /// </summary>
        public bool DisableLoopValidation { get; set; }

        /// <summary>
        /// Contains information about a running validation of the program.
        /// </summary>
        public bool IsInValidationProcess
        {
            get { return _isInValidationProcess; }
        }

        /// <summary>
        /// application controller reference to keep we are not passing any specific program controller per functions
        /// </summary>
        public IProgramWorkspaceController ProgramController
        {
            // Resolved from the service locator on first read and cached in _programController
            // after that.
            get { return _programController ?? (_programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>()); }
        }
     
        /// <summary>
        /// Update the global validation: Build the  program and update the program view descriptor
        /// </summary>
        public void UpdateProgramValidation()
        {
            // Either flag is enough to skip the run. Recording _needToValidateLater lets a caller
            // see through NeedToValidateLater that a run was missed.
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return;
            }
            // Cleared before the run starts, so the pending state reflects only calls made after
            // this one.
            _needToValidateLater = false;
            // The two flags are combined with a bitwise OR, so a single DoValidation call covers
            // both the descriptor and the events.
            DoValidation(ValidationTypes.Descriptor | ValidationTypes.Events);

            // Raised only after a validation has actually run, never on the early-return path. The
            // null check skips raising when there are no subscribers.
            if (RefreshSymbol != null)
                RefreshSymbol(this, new EventArgs());
        }

        public void ValidateAllMappingGrids()
        {
            // Enum.GetValues yields every declared ProgramTreeItemType value, so each type's
            // mapping grid is validated once.
            foreach (ProgramTreeItemType programTreeItemType in Enum.GetValues(typeof(ProgramTreeItemType)))
            {
                ValidateMappingGrid(programTreeItemType);
            }
            // PTO grids are validated separately, after the per-type grids.
            ValidateAllPtoMappingGrids();

            ValidateUdfConfigurations();
            ValidateUdfbConfigurations();
        }
        #endregion
    }
}
