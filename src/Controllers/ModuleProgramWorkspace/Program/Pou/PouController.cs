using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou
{
    public abstract class PouController : BaseController<IPouView>, IReleaseEvent, ICopyService, IDisposing
    {
        #region Fields

        /// <summary>
        /// The pou
        /// </summary>
        protected readonly ProgramOrganizationUnits _pou;

        /// <summary>
        /// The type of the pou
        /// </summary>
        protected readonly PouType _pouType;

        /// <summary>
        /// Whether the controller is static or dynamic
        /// </summary>
        protected readonly bool _isStaticController;

        /// <summary>
        /// The view model
        /// </summary>
        protected PouViewModel _pouViewModel;
        private LanguageType _pouLanguageType;
        #endregion

        #region Properties
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification = "object is the most convenient term to identify the menu item")]

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public abstract bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is unlocked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is unlocked; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsUnlocked
        {
            get
            {
                // Units are unlocked unless a derived controller overrides this.
                return true;
            }
        }

        /// <summary>
        /// Gets the pou.
        /// </summary>
        public ProgramOrganizationUnits Pou
        {
            get
            {
                return _pou;
            }
        }

        /// <summary>
        /// Gets the name of the pou.
        /// </summary>
        public string Name
        {
            get { return _pou.Name; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the editor shows symbols instead of descriptors.
        /// </summary>
        public virtual bool DisplaySymbols { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the editor shows the comments.
        /// </summary>
        public virtual bool DisplayComments { get; set; }

        /// <summary>
        /// Gets the pou view model.
        /// </summary>
        public PouViewModel PouViewModel
        {
            get
            {
                return _pouViewModel;
            }
        }
        /// <summary>
        /// Gets or sets the language of the pou.
        /// </summary>
        /// <value>
        /// The language of the pou.
        /// </value>
        public LanguageType PouLanguageType
        {
            get
            {
                return _pouLanguageType;
            }
            set
            {
                if (_pouLanguageType != value)
                {
                    _pouLanguageType = value;
                    RaisePropertyChanged("PouLanguageType");
                    // IsGrafcetPou is derived from the language, so it is raised whenever the
                    // language changes.
                    RaisePropertyChanged("IsGrafcetPou");
                }
            }
        }
        private bool _isSelected;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        #region IVisibleMessage Members

        private MessageLevel _pouStatus;

        /// <summary>
        /// Gets or sets the pou status.
        /// </summary>
        /// <value>The pou status.</value>
        public JaldeMex.Automation.SoMachineBasic.Entities.Program.MessageLevel PouStatus
        {
            get
            {
                return _pouStatus;
            }
            set
            {
                if (_pouStatus != value)
                {
                    _pouStatus = value;
                    RaisePropertyChanged("PouStatus");
                }
            }
        }
        #endregion

        #region IVisibleMessage Members

        /// <summary>
        /// Gets a value indicating whether this instance is subroutine.
        /// </summary>
        /// <value><c>true</c> if this instance is subroutine; otherwise, <c>false</c>.</value>
        public bool IsDisplayingSubroutine
        {
            get
            {
                return _pou is Subroutine;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is GRAFCET pou.
        /// </summary>
        /// <value><c>true</c> if this instance is GRAFCET pou; otherwise, <c>false</c>.</value>
        public bool IsGrafcetPou
        {
            get
            {
                return _pouLanguageType == LanguageType.Grafcet;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is user function.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is user function; otherwise, <c>false</c>.
        /// </value>
        public bool IsUserFunction
        {
            get
            {
                // A function block entity is also a UserFunctionPou, so function blocks are
                // excluded here explicitly.
                return this.Pou is UserFunctionPou && this.Pou as UserFunctionBlockPou == null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is IL ladder pou.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is IL ladder pou; otherwise, <c>false</c>.
        /// </value>
        public bool IsIlLadderPou
        {
            get
            {
                return _pouLanguageType == LanguageType.Instruction_List || _pouLanguageType == LanguageType.Ladder;
            }
        }

        #endregion

        #endregion
        #region ICopyService Members
        public abstract void Copy();
        public abstract bool CanCopy();

        public abstract void Cut();
        public abstract bool CanCut();

        public abstract void Paste();

        public abstract bool CanPaste();

        public abstract CopyType GetHighestCopyType { get; }

        public abstract CopyType GetHighestCutType { get; }

        public abstract CopyType GetHighestPasteType { get; }

        #endregion

        /// <summary>
        /// Builds the pou view model.
        /// </summary>
        protected abstract void BuildPouViewModel();

        #region Methods
        #region Static method

        /// <summary>
        /// Creates the specified pou.
        /// </summary>
        /// <param name="pouType">Type of the pou.</param>
        /// <param name="pou">The pou.</param>
        /// <param name="parent">The parent controller for the Pou.</param>
        /// <param name="isStaticController">if set to <c>true</c> [is static controller].</param>
        /// <returns>A pou controller</returns>
        /// <exception cref="ArgumentNullException">pou is null.</exception>
        public static PouController Create(PouType pouType, ProgramOrganizationUnits pou, Grafcet.GrafcetController parent = null, bool isStaticController = false)
        {
            if (pou == null)
            {
                throw new ArgumentNullException("pou");
            }

            switch (pouType)
            {
                case PouType.ILLADDER:
                    var pouIlLadder = pou as IlLadderPou;
                    return new IlLadderController(pouIlLadder, isStaticController);
                case PouType.GRAFCET:
                    var pouGrafcet = pou as GrafcetPou;
                    return new GrafcetController(pouGrafcet, isStaticController);
                case PouType.STEP:
                    var pouStep = pou as GrafcetStepPou;
                    return new StepPouController(parent, pouStep, isStaticController);
                case PouType.TRANSITION:
                    var pouTransition = pou as IlLadderPou;
                    return new TransitionPouController(parent, pouTransition, isStaticController);
                case PouType.FUNCTION:
                    var functionPou = pou as UserFunctionPou;
                    return new UserFunction.UserFunctionPouController(functionPou, isStaticController);
                case PouType.FUNCTIONBLOCK:
                    var functionBlockPou = pou as UserFunctionBlockPou;
                    return new UserFunctionBlock.UserFunctionBlockPouController(functionBlockPou, isStaticController);
                default:
                    // Types that have no controller are rejected here. The message reports the
                    // entity's runtime type.
                    throw new NotSupportedException(string.Format("Cannot create a Pou controller from type {0}", pou.GetType()));
            }
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PouController"/> class.
        /// </summary>
        /// <param name="pou">The pou.</param>
        /// <param name="pouType">Type of the pou.</param>
        /// <param name="isStaticController">if set to <c>true</c> [is static controller].</param>
        protected PouController(ProgramOrganizationUnits pou, PouType pouType, bool isStaticController = false)
        {
            if (pou == null)
            {
                throw new ArgumentNullException("pou");
            }
            _pou = pou;
            _pouType = pouType;
            _isStaticController = isStaticController;
            _pouLanguageType = pou.LanguageType;
            BuildPouViewModel();
        }

        #endregion

        #region Private
        /// <summary>
        /// Pou View Model Renaming event handler
        /// </summary>
        /// <param name="sender"> Pou View Model event sender</param>
        /// <param name="e">PropertyChanging event args</param>
        protected virtual void PouViewModelOnRenaming(object sender, PropertyChangingCancelEventArgs e)
        {
            string newName = e.NewValue, oldName = e.OldValue;
            var pouViewModel = sender as PouViewModel;
            if (pouViewModel != null)
            {
                var subroutine = pouViewModel.Pou as Subroutine;
                if (subroutine != null)
                {
                    //Checks if a subroutine with the same name already exists
                    if (string.IsNullOrEmpty(newName) || string.IsNullOrEmpty(newName.Trim()) ||
                        ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().PouControllers.Any(p =>
                          p.Pou.Id != pouViewModel.Pou.Id && p.Pou is Subroutine && p.Pou.Name.Equals(newName, StringComparison.OrdinalIgnoreCase)))
                    {
                        e.Cancel = true;
                    }
                }

                var udfb = pouViewModel.Pou as UserFunctionBlockPou;
                if (udfb != null)
                {
                    // A function block rename is accepted only when the workspace controller
                    // approves the new name.
                    e.Cancel = !ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().IsCorrectUdfbName(udfb, newName);
                    if (!e.Cancel)
                    {
                        // Renaming a function block must not be recorded step by step in
                        // undo/redo, so the transaction manager is switched off here and its
                        // earlier state is put back once the rename and reference updates are
                        // done.
                        var backupEnableState = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
                        ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;

                        var validationDisableState = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                        // Validation is forced on while the custom symbols are detached, whatever
                        // its earlier state, and the saved state is put back right after.
                        ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = false;

                        // Custom symbols tied to the block's instances are detached before the
                        // name changes and attached again under the new name afterwards. This
                        // keeps them from being lost or left pointing at the old name when the
                        // instance operands are rewritten.
                        var customUdfbSymbol = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.DissociateUdfbCustomSymbols(udfb, newName);


                        ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = validationDisableState;

                        validationDisableState = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                        // Validation is switched off during the name change and the
                        // search-and-replace, so the program is not checked again for every
                        // replaced operand while old and new names are both present.
                        ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

                        udfb.Name = newName;
                        ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().UpdateUserDefineFunctionPouName(oldName, newName);
                        // Instance operands are written as "%" plus the block name plus an index.
                        // Every index from 0 up to the CPU's instance maximum minus one is
                        // rewritten. For example, with a maximum of 3, a block renamed from A to B
                        // turns %A0, %A1 and %A2 into %B0, %B1 and %B2.
                        for (var i = 0; i < CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax; i++)
                        {
                            BusinessSearchAndReplaceTools.SearchAndReplace(string.Format("%{0}{1}", oldName, i),
                                                                           string.Format("%{0}{1}", newName, i),
                                                                           null);
                        }
                        ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = validationDisableState;

                        validationDisableState = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                        ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = false;

                        ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.AssociateUdfbCustomSymbols(customUdfbSymbol);

                        ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = validationDisableState;

                        ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = backupEnableState;

                        // A single full validation runs once all references carry the new name.
                        // This replaces the checks that were held back during the rename.
                        ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                    }
                }
                else
                {
                    var userFunctionPou = pouViewModel.Pou as UserFunctionPou;
                    if (userFunctionPou != null)
                    {
                        // A user function is renamed the same way as a function block, but
                        // references are replaced by the plain name, with no instance index. As
                        // before, undo recording and validation are held off until one main
                        // validation at the end.
                        e.Cancel = !ServiceLocator.Current.GetInstance<IProgramWorkspaceController>().IsCorrectUdfName(userFunctionPou, newName);
                        if (!e.Cancel)
                        {
                            var backupEnableState = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
                            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;

                            var validationDisableState = ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation;
                            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = true;

                            userFunctionPou.Name = newName;
                            BusinessSearchAndReplaceTools.SearchAndReplace(oldName, newName, null);

                            ServiceLocator.Current.GetInstance<IProgramValidationService>().DisableValidation = validationDisableState;

                            ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = backupEnableState;

                            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                        }
                    }
                    else if (!e.Cancel)
                    {
                        Pou.Name = newName;
                    }
                }

                // The rename is reported to the change tracker only when it has not been
                // cancelled. The old name is still read from the view model, because the change
                // has not been committed there yet.
                if(!e.Cancel)
                ProgramControllerChanges.RenamePou(pouViewModel.Pou, pouViewModel.Name, e.NewValue, subroutine != null);
            }
        }
        /// <summary>
        /// Handle the renaming comment event for both Pou and Subroutne 
        /// </summary>
        /// <param name="sender"> Pou View Model event sender</param>
        /// <param name="e">PropertyChanging event args</param>
        protected void PouViewModelOnRenamingComment(object sender, PropertyChangingCancelEventArgs e)
        {
            var pou = sender as PouViewModel;
            // The old comment is still read from the view model, because the change has not been
            // committed yet. A SubroutineViewModel is reported as a subroutine change.
            if (pou != null)
            {
                ProgramControllerChanges.ChangePouComment(pou.Pou, pou.Comment, e.NewValue, pou is SubroutineViewModel);
            }
        }


        /// <summary>
        /// PouViewModels the on subroutine number changing event handler which is specific for subroutine
        /// </summary>
        /// <param name="sender">Pou View Model event sender</param>
        /// <param name="e">PropertyChanging event args</param>
        protected void PouViewModelOnSubroutineNumberChanging(object sender, PropertyChangingCancelEventArgs e)
        {

            var pou = sender as PouViewModel;
            if (pou != null)
            {
                var pouIds = new List<Tuple<Guid, Guid>>();
                foreach (var il in from ProgramOrganizationUnits pouEntity in CurrentProject.SoftwareConfiguration.MastPous
                                   let il = pouEntity as IlLadderPou
                                   where il != null
                                   select il)
                {
                    foreach (var rungEntity in il.RungEntities.Where(r => r != null && r.LadderElements != null))
                    {
                        pouIds.AddRange(from ladderEntitie in rungEntity.LadderElements where ladderEntitie != null && !string.IsNullOrEmpty(ladderEntitie.Descriptor) && ladderEntitie.Descriptor.Equals("SR" + e.NewValue) select new Tuple<Guid, Guid>(rungEntity.Id, ladderEntitie.Id));
                    }
                }
                // The label and subroutine validation runs before the change is recorded.
                ServiceLocator.Current.GetInstance<IProgramValidationService>().ValidationProgram(ValidationTypes.LabelOrSubroutine);
                ProgramControllerChanges.BeginChangeSubroutineNumber(pouIds);
                ProgramControllerChanges.ChangeSubroutineNumber(Pou, pou.Number, int.Parse(e.NewValue));
            }
        }
        /// <summary>
        /// Unsubscribing is done through Dispose(true).
        /// </summary>
        public virtual void UnsubscribeEvent()
        {
            Dispose(true);
        }
        public virtual void Disposing()
        {
        }

        #endregion
    }
    #endregion
}
