using System;

using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using LanguageType = JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.LanguageType;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou
{
    /// <summary>
    /// Controller class for addressing the different types of POU from Master View.
    /// </summary>
    public abstract class PouController : BaseController<ICommonView>, IReleaseEvent, ICopyService
    {
        #region members

        /// <summary>
        /// The pou.
        /// </summary>	
        protected readonly ProgramOrganizationUnits _pou;

        /// <summary>
        /// The is static information
        /// </summary>
        protected readonly bool _isStaticController;

        /// <summary>
        /// The pou view model
        /// </summary>
        protected PouViewModel _pouViewModel;

        /// <summary>
        /// The pou language type
        /// </summary>
        private LanguageType _pouLanguageType;

        /// <summary>
        /// The is selected status
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// POU status
        /// </summary>
        private MessageLevel _pouStatus;

        #endregion

        #region properties

        /// <summary>
        /// Gets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsActive { get; set; }

        /// <summary>
        /// Gets the pou.
        /// </summary>
        /// <value>
        /// The pou.
        /// </value>
        public ProgramOrganizationUnits Pou
        {
            get { return _pou; }
        }

        /// <summary>
        /// Gets the pou view model
        /// </summary>
        /// <value>
        /// The pou view model
        /// </value>
        public PouViewModel PouViewModel
        { get { return _pouViewModel; } }

        /// <summary>
        /// Gets or sets the pou language type.
        /// </summary>
        /// <value>
        /// The pou language type.
        /// </value>
        public LanguageType PouLanguageType
        {
            get { return _pouLanguageType; }
            set
            {
                // Setters raise notifications only on a real change, so assigning the same value
                // causes no view update.
                if (_pouLanguageType != value)
                {
                    _pouLanguageType = value;
                    RaisePropertyChanged("PouLanguageType");
                    // IsGrafcetPou is computed from the language, so its change has to be
                    // announced together with PouLanguageType.
                    RaisePropertyChanged("IsGrafcetPou");
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating that the pou is selected or not
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Same rule as the language setter: repeated assignment of the current selection
                // is silent.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Gets or sets value indicating the pou validation status
        /// </summary>
        public MessageLevel PouStatus
        {
            get { return _pouStatus; }
            set
            {
                // The validation status notifies only when the message level actually changes.
                if (_pouStatus != value)
                {
                    _pouStatus = value;
                    RaisePropertyChanged("PouStatus");
                }
            }
        }

        /// <summary>
        ///  Shows is it a sub routine or not
        /// </summary>
        public bool IsDisplayingSubroutine
        {
            // This is decided by the runtime type of the unit, not by its language.
            get { return _pou is Subroutine; }
        }

        /// <summary>
        /// Gets value indicating wheter the language is GRAFAET
        /// </summary>
        public bool IsGrafcetPou
        {
            get
            {
                return _pouLanguageType == LanguageType.Grafcet;
            }
        }

        /// <summary>
        /// Gets value indicating wheter the language is IL or Ladder
        /// </summary>
        public bool IsIlLadderPou
        {
            get
            {
                // Both instruction-list and ladder count as one family, because they share the
                // same rung-based editor.
                return _pouLanguageType == LanguageType.Il || _pouLanguageType == LanguageType.Ld;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Create instance of PouController.
        /// </summary>
        /// <param name="pouType">Type of the pou.</param>
        /// <param name="pou">The pou.</param>
        /// <param name="parent">The grafcet controller parent.</param>
        /// <param name="isStaticController">if set to <c>true</c> [is static controller].</param>
        /// <returns>PouController instance.</returns>
        public static PouController Create(PouType pouType, ProgramOrganizationUnits pou, GrafcetController parent = null, bool isStaticController = false)
        {
            // The null check comes before the switch, so the default branch can safely call
            // pou.GetType().
            if (pou == null)
            {
                throw new ArgumentNullException("pou");
            }

            // The controller type is chosen by pouType, not by the runtime type of pou. The caller
            // must pass a unit that matches the requested kind.
            switch (pouType)
            {
                case PouType.IlLadder:
                    var stdPou = pou as IlLadderPou;
                    return new IlLadderController(stdPou, isStaticController);
                case PouType.Grafcet:
                    var grafcetPou = pou as GrafcetPou;
                    return new GrafcetController(grafcetPou, isStaticController);
                case PouType.GrafcetStep:
                    var grafcetStepPou = pou as GrafcetStepPou;
                    // Step controllers receive the parent sequential-chart controller given to
                    // this method.
                    return new StepPouController(parent, grafcetStepPou, isStaticController);
                case PouType.GrafcetTransition:
                    // A transition's body is an IL/Ladder unit, so it is cast to IlLadderPou
                    // rather than to a chart type.
                    var grafcetTransitionPou = pou as IlLadderPou;
                    return new TransitionPouController(parent, grafcetTransitionPou, false);
                default:
                    // The message reports the runtime type of pou, not the unsupported pouType
                    // value.
                    throw new NotSupportedException(string.Format("Cannot create a Pou controller from type {0}", pou.GetType()));
            }
        }
              
        /// <summary>
        ///  Copy method for the POU
        /// </summary>
        public abstract void Copy();

        /// <summary>
        /// get if copy is allowed
        /// </summary>
        /// <returns></returns>
        public abstract bool CanCopy();

        /// <summary>
        /// Cut method for the POU
        /// </summary>
        public abstract void Cut();

        /// <summary>
        /// get if cut is allowed
        /// </summary>
        /// <returns></returns>
        public abstract bool CanCut();

        /// <summary>
        /// Paste method for the POU
        /// </summary>
        public abstract void Paste();

        /// <summary>
        /// get if paste is allowed
        /// </summary>
        /// <returns></returns>
        public abstract bool CanPaste();

        /// <summary>
        /// Gets the high copy type.
        /// </summary>
        /// <value>
        /// The high copy type.
        /// </value>
        public abstract CopyType GetHighestCopyType { get; }

        /// <summary>
        /// Gets the high cut type.
        /// </summary>
        /// <value>
        /// The high cut type.
        /// </value>
        public abstract CopyType GetHighestCutType { get; }
        
        /// <summary>
        /// Gets the high paste type.
        /// </summary>
        /// <value>
        /// The high paste type.
        /// </value>
        public abstract CopyType GetHighestPasteType { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PouController" /> class.
        /// </summary>
        /// <param name="pou">Pou.</param>
        /// <param name="isStaticController"></param>
        protected PouController(ProgramOrganizationUnits pou, bool isStaticController = false)
        {
            if (pou == null)
            {
                throw new ArgumentNullException("pou");
            }

            _pou = pou;
            _isStaticController = isStaticController;
            // The language is copied from the unit once at construction. After that it changes
            // only through PouLanguageType.
            _pouLanguageType = pou.LanguageType;
        }        
        
        /// <summary>
        /// Handles the Renaming event of the pouViewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="JaldeMex.Automation.SoMachineBasic.Entities.Program.PropertyChangingCancelEventArgs" /> instance containing the event data.</param>
        protected void PouViewModelOnRenaming(object sender, PropertyChangingCancelEventArgs e)
        {
            var pouViewmodel = sender as PouViewModel;
            if (pouViewmodel != null)
            {
                var subroutine = pouViewmodel.Pou as Subroutine;
                if (subroutine != null)
                {
                    var newName = e.NewValue;
                    // A subroutine rename is cancelled when the new name is null, empty or
                    // whitespace only, or when another subroutine already uses it ignoring case.
                    // For example, "Init" clashes with an existing "INIT". The unit's own Id is
                    // excluded, so changing only the case of its own name is accepted.
                    if (string.IsNullOrEmpty(newName) || string.IsNullOrEmpty(newName.Trim()) || ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().PouControllers.Any(p => p.Pou.Id != pouViewmodel.Pou.Id && p.Pou is Subroutine && p.Pou.Name.Equals(newName, StringComparison.OrdinalIgnoreCase)))
                    {
                        e.Cancel = true;
                    }
                }
                // Renames of units that are not subroutines reach this point without any name
                // check. They are recorded unless another handler has already set Cancel.
                if (!e.Cancel)
                {
                    // The old name is read from the view model, which still holds the value from
                    // before the rename. The last argument tells the change history whether the
                    // unit is a subroutine.
                    ProgramControllerChanges.RenamePou(pouViewmodel.Pou, pouViewmodel.Name, e.NewValue, subroutine != null);
                }
            }
        }

        /// <summary>
        /// Handles the RenamingComment event of the pouViewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="JaldeMex.Automation.SoMachineBasic.Entities.Program.PropertyChangingCancelEventArgs" /> instance containing the event data.</param>
        protected void PouViewModelOnRenamingComment(object sender, PropertyChangingCancelEventArgs e)
        {            
            var pouViewmodel = sender as PouViewModel;
            if (pouViewmodel != null)
            {                
                // Comment edits are always forwarded without validation. Subroutine status is
                // taken from the view model's type here, whereas renaming takes it from the unit's
                // type.
                ProgramControllerChanges.ChangePouComment(pouViewmodel.Pou, pouViewmodel.Comment, e.NewValue, pouViewmodel is SubroutineViewModel);
            }
        }

        /// <summary>
        /// post changing send to service
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void PouViewModelOnSubroutineNumberChanging(object sender, PropertyChangingCancelEventArgs e)
        {
            var pouViewmodel = sender as PouViewModel;
            if (pouViewmodel != null)
            {
                // Collects (rung Id, element Id) pairs for every ladder element whose descriptor
                // equals "SR" plus the new number. For a new number of 4 that is "SR4". These are
                // the calls that will point at this subroutine once it is renumbered.
                var oldStatePouList = new List<Tuple<Guid, Guid>>();

                // Only IL/Ladder units in the master task list are scanned. Null rungs, null
                // element lists and elements with an empty descriptor are skipped.
                foreach (var pou in CurrentProject.SoftwareConfiguration.MastPous)
                {
                    var ilLadderPou = pou as IlLadderPou;
                    if (ilLadderPou != null)
                    {
                        foreach (var rung in ilLadderPou.RungEntities)
                        {
                            if (rung != null && rung.LadderElements != null)
                            {
                                foreach (var ladderElement in rung.LadderElements)
                                {
                                    if (ladderElement != null && !string.IsNullOrEmpty(ladderElement.Descriptor) && ladderElement.Descriptor.Equals("SR" + e.NewValue))
                                    {
                                        oldStatePouList.Add(new Tuple<Guid, Guid>(rung.Id, ladderElement.Id));
                                    }
                                }
                            }
                        }
                    }
                }
                // Label and subroutine validation runs before the renumbering is recorded in the
                // change history.
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidationProgram(ValidationTypes.LabelOrSubroutine);

                // The collected references must be handed over before the number change itself.
                // The change history is told about the affected rungs first.
                ProgramControllerChanges.BeginChangeSubroutineNumber(oldStatePouList);
                // The new number arrives as text. int.Parse throws when it is not a valid integer,
                // and in that case nothing further is recorded.
                ProgramControllerChanges.ChangeSubroutineNumber(_pou, pouViewmodel.Number, int.Parse(e.NewValue));
            }
        }
        #endregion

        #region IReleaseEvent implementation

        /// <summary>
        /// Disposes all binded event.
        /// </summary>
        public virtual void UnsubscribeEvent()
        {
            // Releasing event subscriptions is done through Dispose(true). Derived controllers
            // that override this must keep that call or do the same work themselves.
            Dispose(true);
        }
        #endregion
    }
}
