/*
 * Edits and clipboard handling for a Grafcet program unit: the controller keeps one
 * IlLadderController per chart element and routes copy, cut and paste to either transition rung
 * content or whole chart elements. The constructor resolves its services, subscribes to
 * application context changes, builds the code generator, creates a controller for every element
 * of the unit and then validates the chart unless it is a static controller. For Copy and Paste,
 * the Action kind takes precedence over the element kind. The GetHighest properties test the kinds
 * in that same order, so the type they report matches what Copy and Paste will actually do.
 * Element paste places content at the grid cell under the last mouse point the view recorded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

#pragma warning disable 67

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        #region Fields

        /// <summary>
        /// One controller per chart element, filled by CreateController in the constructor; it is
        /// readonly, so the collection instance is never replaced and bindings to it stay valid.
        /// </summary>
        private readonly ObservableCollection<IlLadderController> _grafcetElementControllers;
        /// <summary>
        /// Backing field for SelectedPouController; ShowShortcutKeys reads it directly.
        /// </summary>
        private PouController _selectedPouController;
        private readonly List<string> _monitoredDescriptors;
        /// <summary>
        /// Both services are resolved through the service locator during construction, so they must
        /// be registered before any GrafcetController is created.
        /// </summary>
        private readonly IProgramValidationService _programValidationService;
        private readonly IDebugMessageService _debugMessageService;
        /// <summary>
        /// Built in the constructor from CurrentProject and this unit's Pou.
        /// </summary>
        private readonly IGrafcetCodeGenerator _grafcetCodeGenerator;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the current Grafcet POU.
        /// </summary>
        public GrafcetPou Pou
        {
            // The constructor passes a GrafcetPou to the base, so this cast holds for controllers
            // built through it.
            get { return (GrafcetPou)_pou; }
        }

        /// <summary>
        /// Gets the current Grafcet POU view model.
        /// </summary>
        public new GrafcetPouViewModel PouViewModel
        {
            // Hides the base property and returns the same stored view model, cast to the Grafcet
            // type.
            get { return (GrafcetPouViewModel)_pouViewModel; }
        }

        public ObservableCollection<IlLadderController> GrafcetElementControllers
        {
            get { return _grafcetElementControllers; }
        }

        /// <summary>
        /// A direct cast of a null AttachedView yields null, which is the case CanCopy and CanPaste
        /// check for.
        /// </summary>
        public IGrafcetView AttachedGrafcetView
        {
            get { return (IGrafcetView)AttachedView; }
        }

        public PouController SelectedPouController
        {
            get
            {
                return _selectedPouController;
            }

            set
            {
                // Notifies only on a real change, so setting the same controller again raises
                // nothing.
                if (_selectedPouController != value)
                {
                    _selectedPouController = value;
                    RaisePropertyChanged("SelectedPouController");
                }
            }
        }
        
        private bool _popupMode;

        public bool PopupMode
        {
            get
            {
                return _popupMode;
            }

            set
            {
                if (_popupMode != value)
                {
                    _popupMode = value;
                    RaisePropertyChanged("PopupMode");
                }
            }
        }

        /// <summary>
        /// False when nothing is selected or the selection is not a ladder controller; otherwise
        /// the selected controller's own flag is returned.
        /// </summary>
        public bool ShowShortcutKeys
        {
            get
            {
                return _selectedPouController is IlLadderController && ((IlLadderController)_selectedPouController).ShowShortcutKeys;
            }
        }

        #endregion

        #region Events

        public event EventHandler<GrafcetValidationEventArgs> ValidateChart;
        public event EventHandler<GrafcetElementActionEventArgs> StartDrawAction;
        public event EventHandler<GrafcetElementActionEventArgs> EndDrawAction;

        #endregion

        #region Constructor

        /// <summary>
        /// Services and the monitored list are created before the element loop, so CreateController
        /// can already use them.
        /// </summary>
        public GrafcetController(GrafcetPou pou, bool isStaticController = false)
            : base(pou, JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.PouType.Grafcet, isStaticController)
        {
            _grafcetElementControllers = new ObservableCollection<IlLadderController>();
            _programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
            _debugMessageService = ServiceLocator.Current.GetInstance<IDebugMessageService>();
            _monitoredDescriptors = new List<string>();
            ApplicationContext.PropertyChanged += ApplicationContextOnPropertyChanged;

            // Runs after the base constructor, which is what makes CurrentProject and the Pou cast
            // available here.
            _grafcetCodeGenerator = new GrafcetCodeGenerator(CurrentProject, Pou);

            foreach (var grafcetElement in pou.Elements)
            {
                CreateController(grafcetElement, false, isStaticController, false);
            }

            // Static controllers skip the initial validation; every other controller validates the
            // chart once it is fully built.
            if (!_isStaticController)
            {
                ValidateGrafcetController();
            }
        }
        #endregion

        #region Methods

        #region Graphical

        /// <summary>
        /// Always reports true and ignores assignments, so the IsActive terms in CanCopy and
        /// CanPaste never block anything.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        #endregion
        #region Copy

        /// <summary>
        /// Copies some content of the pou.
        /// </summary>
        public override void Copy()
        {
            // A single selected transition copies its rung content rather than the transition
            // element itself.
            if (CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.Action))
            {
                CopyTransitionRungContentCommandExecute();
            }
            else if (CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement))
            {
                IList<IGrafcetElement> selectedObjects = AttachedGrafcetView.GetSelectedElements();
                CopyElements(selectedObjects);
            }
        }

        /// <summary>
        /// Tells whether or not some content may be copied.
        /// </summary>
        public override bool CanCopy()
        {
            return CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.Action) || CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement);
        }

        /// <summary>
        /// Tells whether or not some content may be copied.
        /// </summary>
        public bool CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType copyType)
        {
            // The view must have focus for the requested kind; without it the answer is false,
            // whatever the selection holds.
            if (AttachedView.HasFocus(copyType))
            {
                // Copy of either kind requires a non-empty selection and permission to edit the
                // configuration.
                bool state = IsActive
                             &&
                             AttachedGrafcetView != null
                             &&
                             AttachedGrafcetView.GetSelectedElements().Any()
                             &&
                             ApplicationContext.CanEditConfiguration;

                if (!state)
                {
                    return false;
                }
                switch (copyType)
                {
                    case JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.Action:
                        // Example: selecting one transition gives true; selecting a transition and
                        // a step gives false, which lets element copy be tried instead.
                        return AttachedGrafcetView.GetSelectedElements().Count == 1
                               &&
                               AttachedGrafcetView.GetSelectedElements().First().ElementType == GrafcetElementType.Transition;
                    case JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement:
                        // The method group binds to a CanCopy overload that takes one
                        // IGrafcetElement; every selected element must pass it, and one failing
                        // element blocks the whole copy.
                        return AttachedGrafcetView.GetSelectedElements().All(CanCopy);
                }
            }
            return false;
        }

        #endregion
        #region Cut

        /// <summary>
        /// Cuts some content of the pou.
        /// </summary>
        public override void Cut()
        {
            // Only chart elements can be cut; transition rung content has no cut path.
            if (CanCut(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement))
            {
                IList<IGrafcetElement> selectedObjects = AttachedGrafcetView.GetSelectedElements();
                CutElements(selectedObjects);
            }
        }

        /// <summary>
        /// Tells whether or not some content may be cut.
        /// </summary>
        public bool CanCut(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType cutType)
        {
            // A cut is allowed exactly when an element copy would be allowed, and only for the
            // GrafcetElement kind.
            return AttachedView.HasFocus(cutType) && cutType == JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement && CanCopy(cutType);
        }

        public override bool CanCut()
        {
            return CanCut(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement);
        }

        #endregion
        #region Paste

        /// <summary>
        /// Pastes some content on the pou.
        /// </summary>
        public override void Paste()
        {
            // Action paste wins whenever its own check passes, even if an element paste would also
            // be possible at the mouse position.
            if (CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.Action))
            {
                ReplaceTransitionRungContentCommandExecute();
            }
            else if (CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement))
            {
                // the current mouse position
                Point mousePoint = AttachedGrafcetView.GetLastMousePoint();
                // The view's last mouse point, not a selection, decides the target cell.
                int column = mousePoint.GetGrafcetColumn();
                int row = mousePoint.GetGrafcetRow();
                // Checks whether that particular cell can accept the paste; if it cannot, nothing
                // happens.
                if (CanPaste(row, column))
                {
                    PasteElements(row, column);
                }
            }
        }

        public bool CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType pasteType)
        {
            // Unlike copy, paste needs neither focus nor a selection, only an attached view and
            // edit permission.
            bool state = IsActive && AttachedGrafcetView != null && ApplicationContext.CanEditConfiguration;
            if (!state)
            {
                return false;
            }
            switch (pasteType)
            {
                case JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.Action:
                    return ReplaceTransitionRungContentCommandCanExecute();
                case JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement:
                    // the current mouse position
                    Point mousePoint = AttachedGrafcetView.GetLastMousePoint();
                    int column = mousePoint.GetGrafcetColumn();
                    int row = mousePoint.GetGrafcetRow();
                    // The grid cell is recomputed from the mouse point, so the answer can change
                    // as the mouse moves between calls.
                    return CanPaste(row, column);
            }
            return false;
        }

        public override bool CanPaste()
        {
            return CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.Action) || CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement);
        }

        #endregion

        /// <summary>
        /// Reports Action before GrafcetElement, the same order Copy uses.
        /// </summary>
        public override JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType GetHighestCopyType
        {
            get
            {
                if (CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.Action))
                {
                    return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.Action;
                }
                if (CanCopy(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement))
                {
                    return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement;
                }
                return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.None;
            }
        }

        /// <summary>
        /// Reports only GrafcetElement or None, matching Cut.
        /// </summary>
        public override JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType GetHighestCutType
        {
            get
            {
                if (CanCut(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement))
                {
                    return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement;
                }
                return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.None;
            }
        }

        /// <summary>
        /// Uses the same precedence as Paste, so callers see the kind that Paste will actually
        /// apply.
        /// </summary>
        public override JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType GetHighestPasteType
        {
            get
            {
                if (CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.Action))
                {
                    return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.Action;
                }
                if (CanPaste(JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement))
                {
                    return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.GrafcetElement;
                }
                return JaldeMex.Automation.SoMachineBasic.Common.CommonCore.CopyService.CopyType.None;
            }
        }

        #endregion

    }
}
