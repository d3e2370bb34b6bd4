using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    /// <summary>
    /// Implements the grafcet base controller
    /// </summary>
    public partial class GrafcetController : PouController
    {
        #region private members

        /// <summary>
        /// Controller for state, transition, stop and related links
        /// </summary>
        private readonly ObservableCollection<PouController> _grafcetElementControllers;

        /// <summary>
        /// Monitored Symbols names, corresponding to the last monitored variables
        /// </summary>
        private readonly List<string> _monitoredDescriptors;

        private readonly IProgramValidationService _programValidationService;

        /// <summary>
        /// Delegate to update debug messages in the mainwindow
        /// </summary>
        private readonly IDebugMessageService _debugMessageService;

        #endregion

        #region events

        public event EventHandler<GrafcetValidationEventArgs> ValidateChart;
        public event EventHandler<GrafcetElementActionEventArgs> StartDrawAction;
        public event EventHandler<GrafcetElementActionEventArgs> EndDrawAction;

        #endregion

        #region properties

        /// <summary>
        /// Get the grafcet controller pou entity
        /// </summary>
        public GrafcetPou Pou { get { return (GrafcetPou)_pou; } }

        /// <summary>
        /// Get the grafcet element controller collection
        /// </summary>
        public ObservableCollection<PouController> GrafcetElementControllers { get { return _grafcetElementControllers; } }

        /// <summary>
        /// Gets the attached grafcet view.
        /// </summary>
        public IGrafcetView AttachedGrafcetView { get { return (IGrafcetView)AttachedView; } }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GrafcetController"/> class.
        /// </summary>
        /// <param name="pou">the grafcet pou (entity)</param>
        /// <param name="isStaticController">set to true for static controller instance</param>
        public GrafcetController(GrafcetPou pou, bool isStaticController = false)
            : base(pou, isStaticController)
        {
            // This must be created before the element loop below, which adds each element
            // controller to this collection.
            _grafcetElementControllers = new ObservableCollection<PouController>();

            // get service instances
            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            // Both services come from ServiceLocator.Current, so the locator must be configured
            // before any controller is built. An unregistered service makes construction fail.
            _debugMessageService = ServiceLocator.Current.GetInstance<IDebugMessageService>();

            //set the entity
            _pouViewModel = new GrafcetPouViewModel(pou);

            //register view model events from pou
            _pouViewModel.Renaming += PouViewModelOnRenaming;
            _pouViewModel.RenamingComment += PouViewModelOnRenamingComment;

            // set the monitored symbols to the last set 
            _monitoredDescriptors = new List<string>();

            // monitoring changing event
            ApplicationContext.PropertyChanged += ApplicationContextOnPropertyChanged;

            // An empty element list leaves the controller collection empty.
            foreach (var element in pou.Elements)
            {
                // create element controller, add them to collection
                CreateController(element, false, isStaticController);
            }

            //on first open this will highlight the transitions & nodes
            if (!_isStaticController)
            {
                // This runs only after every element controller exists, so validation sees the
                // whole chart. Static controller instances skip both checks.
                ValidateProgram();
                ValidateGrafcetController();
            }
        }

        #region PouController overrides

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        public override bool IsActive
        {
            // Always true, so the IsActive checks in CanCopy and CanPaste never block anything for
            // this controller.
            get
            {
                // ignore the active of this instance
                return true;
            }

            // Assigned values are discarded; the getter does not depend on them.
            set
            {
                // ignore the active of this instance
            }
        }

        /// <summary>
        /// Performs Copy operation
        /// </summary>
        public override void Copy()
        {
            // if one rung selected
            if (CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.TransitionRung))
            {
                 // A single selected transition copies its rung logic rather than the transition
                 // element, because this branch is tested first.
                 CopyTransitionRungContentCommandExecute();
            }
            // check here if we need to copy state/transition
            else if (CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement))
            {
                // copy all elements
                var selectedElements = AttachedGrafcetView.GetSelectedElements();

                // copy the selected elements into ElementSourceRepository
                CopyElements(selectedElements);
            }
        }

        /// <summary>
        /// Determines whether this instance can copy.
        /// </summary>
        /// <returns>
        /// <c>true</c> if [this instance can copy]; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanCopy()
        {
            // Copy is offered when either the rung logic or the selected elements can be copied.
            return CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.TransitionRung) || CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement);
        }

        /// <summary>
        /// Determines whether this instance can copy.
        /// </summary>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns>
        /// <c>true</c> if this instance can copy; otherwise, <c>false</c>.
        /// </returns>
        public bool CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType copyType)
        {
            // basic settings
            var baseCanCopy = IsActive
                              && !CurrentProject.IsPasswordLocked
                              && AttachedGrafcetView != null
                              // one selected element at least
                              && AttachedGrafcetView.GetSelectedElements().Any()
                              && ApplicationContext.CanEditConfiguration;

            // return false if basic settings are not okay or if no grafcet element is selected
            if (!baseCanCopy)
            {
                // False when nothing is selected, the project is password locked, no view is
                // attached, or editing is not allowed.
                return false;
            }

            // one transition is selected
            if (copyType == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.TransitionRung)
            {
                // The selection is read up to three times here and must stay the same between
                // reads. The result is true only for exactly one selected element that is a
                // transition.
                return AttachedGrafcetView.GetSelectedElements().Count == 1
                       && AttachedGrafcetView.GetSelectedElements().First().ElementType ==
                       GrafcetElementType.Transition;
            }
            // all selected elements are copy ables
            if (copyType == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement)
            {
                // Every selected element must pass the per-element CanCopy overload, so one
                // uncopyable element blocks the whole copy. The empty case never reaches here
                // because the base check requires at least one selection.
                return AttachedGrafcetView.GetSelectedElements().All(CanCopy);
            }

            // Any other copy type is never copyable here.
            return false;
        }

        /// <summary>
        /// Performs Cut operation
        /// </summary>
        public override void Cut()
        {
            // Only whole elements can be cut. A transition's rung logic can be copied but never
            // cut.
            if (CanCut(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement))
            {
                var selectedElements = AttachedGrafcetView.GetSelectedElements();
                CutElements(selectedElements);
            }
        }
        /// <summary>
        /// Determines whether this instance can Cut the specified cut type.
        /// </summary>
        /// <param name="cutType">Type of the cut.</param>
        /// <returns>
        /// <c>true</c> if this instance can Cut the specified cut type; otherwise, <c>false</c>.
        /// </returns>
        public bool CanCut(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType cutType)
        {
            // Cut follows the same rules as the element copy; any other type is refused.
            return cutType == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement && CanCopy(cutType);
        }

        /// <summary>
        /// Determines whether this instance can Cut.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance can Cut; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanCut()
        {
            // only state and transition can be cut/copy here
            return CanCut(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement);
        }

        /// <summary>
        /// Executes Paste operation
        /// </summary>
        public override void Paste()
        {
            // on a rung copy
            if (CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.TransitionRung))
            {
                // Replacing a transition's rung content is tried before pasting elements, so a
                // possible rung paste always wins.
                ReplaceTransitionRungContentCommandExecute();
            }
            // paste states and transitions
            else if (CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement))
            {
                // Elements are pasted at the grid cell under the last mouse point, not at the
                // current selection.
                var position = AttachedGrafcetView.GetLastMousePoint();
                var lastColumn = GrafcetHelper.GetGrafcetColumn(position);
                var lastRow = GrafcetHelper.GetGrafcetRow(position);

                // check target position valid
                if (CanPaste(lastRow, lastColumn))
                {
                    // If the target cell is rejected, nothing is pasted and no message is given.
                    PasteElements(lastRow, lastColumn);
                }
            }
        }

        /// <summary>
        /// Determines whether this instance can paste the specified paste type.
        /// </summary>
        /// <param name="pasteType">Type of the paste.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can paste the specified paste type; otherwise, <c>false</c>.
        /// </returns>
        public bool CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType pasteType)
        {
            // Check if copy possibile or not
            var basePasteConditions = IsActive
                       && !CurrentProject.IsPasswordLocked
                       && AttachedGrafcetView != null
                       && ApplicationContext.CanEditConfiguration;

            // Unlike CanCopy, paste does not require a selection.
            if (!basePasteConditions)
            {
                return false;
            }

            if (pasteType == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.TransitionRung)
            {
                // Whether rung content can be pasted is left entirely to the replace command's
                // CanExecute.
                return ReplaceTransitionRungContentCommandCanExecute();
            }
            if (pasteType == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement)
            {
                // This must use the same position-to-cell conversion as Paste, so that CanPaste
                // reports exactly what Paste will accept.
                var position = AttachedGrafcetView.GetLastMousePoint();
                var lastColumn = GrafcetHelper.GetGrafcetColumn(position);
                var lastRow = GrafcetHelper.GetGrafcetRow(position);

                return CanPaste(lastRow, lastColumn);
            }

            // Any other paste type is never pasteable here.
            return false;
        }

        /// <summary>
        /// Determines whether this instance can paste.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can paste; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanPaste()
        {
            // check if paste is possible
            return CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.TransitionRung) ||
                   CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement);
        }

        #endregion
    }
}
