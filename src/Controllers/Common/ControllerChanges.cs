/*
 * Provides static helpers for classes that record program edits: they find a POU or rung by id
 * across the project's POU collections, including the ladder POUs held by grafcet steps and
 * transitions, and make it the selection in the program workspace controller. Other helpers give a
 * localized display name for a ladder element, refresh a rung's height, select a watch list, and
 * wrap a transaction so validation is off inside it. Selection state lives in the workspace
 * controller resolved once into a static field; the other services are resolved through the
 * service locator on every access.
 */
using System;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common
{
    public class ControllerChanges
    {
        #region Static fields
        /// <summary>
        /// Resolved once by the static constructor, so all selection changes go to the same
        /// controller instance, unlike the ProgramController property, which asks the service
        /// locator on every read.
        /// </summary>
        private static readonly IProgramWorkspaceController _programController;

        /// <summary>
        /// These properties resolve on each access, so they follow whatever instance is registered
        /// at call time.
        /// </summary>
        protected static ITransactionManager TransactionManager => ServiceLocator.Current.GetInstance<ITransactionManager>();

        protected static ProjectDescriptor CurrentProject => ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;

        protected static IProgramValidationService ProgramValidationService => ServiceLocator.Current.GetInstance<IProgramValidationService>();

        protected static IProgramWorkspaceController ProgramController => ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
        #endregion

        /// <summary>
        /// Runs on first use of the type; if the service locator cannot supply the controller then,
        /// the type initializer fails and the class stays unusable.
        /// </summary>
        static ControllerChanges()
        {
            _programController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
        } 

        /// <summary>
        /// Returns true when the selection had to change and false when the POU with this id was
        /// already selected; throws NotSupportedException when no POU has that id.
        /// </summary>
        protected static bool SetCurrentPouFromId(Guid pouId)
        {
            // Concat is lazy, so these collections are only enumerated if the mast lookup below
            // finds nothing.
            var programOrganizationUnitsFlat = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.PeriodicPous.Cast<ProgramOrganizationUnits>()                    
                    .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.EventPous)
                    .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.FreePous)
                    .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionPous)
                    .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous);
            
            // Mast POUs are checked first, then periodic, event, free, user function and user
            // function block POUs, in that order.
            ProgramOrganizationUnits pou = CurrentProject.SoftwareConfiguration.MastPous.FirstOrDefault(p => p.Id.Equals(pouId)) ?? programOrganizationUnitsFlat.FirstOrDefault(s => s.Id.Equals(pouId));

            if (pou == null)
            {
                // Step and transition POUs sit inside grafcet elements rather than in the project
                // lists, so they need this nested search; the first match ends the loop.
                foreach (var unit in CurrentProject.SoftwareConfiguration.MastPous.OfType<GrafcetPou>())
                {
                    if (unit.Id == pouId)
                    {
                        pou = unit;
                        break;
                    }

                    var grafcetMasterPouSteps = unit.Elements.OfType<GrafcetNodeStep>();
                    var selectedPouNote = grafcetMasterPouSteps.FirstOrDefault(grafcetStep => grafcetStep.StepIlLadderPou.Id.Equals(pouId));
                    if (selectedPouNote != null)
                    {
                        pou = selectedPouNote.StepIlLadderPou;
                        break;
                    }

                    var grafcetMasterPouTransitions = unit.Elements.OfType<GrafcetTransition>();
                    
                    var selectedTransition = grafcetMasterPouTransitions.FirstOrDefault(grafcetTransition => grafcetTransition.TransitionPou.Id.Equals(pouId));
                    if (selectedTransition != null)
                    {
                        pou = selectedTransition.TransitionPou;
                        break;
                    }
                }

                if (pou == null)
                {
                    throw new NotSupportedException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Pou {0} is not found!", pouId));
                }
            }

            // Skips all work when the requested POU is already selected, so repeated calls do not
            // rebuild the selection.
            if (_programController.SelectedPouController == null || _programController.SelectedPouController.Pou.Id != pouId)
            {
                // A selected rung is cleared on the previous POU controller before the POU
                // selection is dropped; the cast assumes that a selected rung always belongs to a
                // ladder POU controller.
                var rungController = _programController.GetSelectedRungController();
                if (rungController != null)
                {
                    ((IlLadderController)_programController.SelectedPouController).SelectedRung = null;
                    _programController.SelectedPouController = null;
                }

                _programController.SelectedPouController = _programController.GetPouController(pouId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Selects the POU that owns the rung, then the rung, and returns the selected rung, or
        /// null when no POU contains the rung id.
        /// </summary>
        protected static RungController SetCurrentRungFromId(Guid rungId)
        {
            Guid pouId = GetPouIdFromRungId(rungId);
            if (pouId == Guid.Empty)
            {
                return null;
            }

            // When the owning POU is not selected, any rung on the old POU is cleared, the POU is
            // selected and then the rung; when it is already selected, only the rung is replaced
            // if it differs.
            if (_programController.SelectedPouController == null || _programController.SelectedPouController.Pou.Id != pouId)
            {
                var rungController = _programController.GetSelectedRungController();
                if (rungController != null)
                {
                    ((IlLadderController)_programController.SelectedPouController).SelectedRung = null;
                    _programController.SelectedPouController = null;
                }

                _programController.SelectedPouController = _programController.GetPouController(pouId);
                ((IlLadderController)_programController.SelectedPouController).SelectedRung = ((IlLadderController)_programController.SelectedPouController).GetRungController(rungId);
            }
            else if (_programController.GetSelectedRungController() == null || _programController.GetSelectedRungController().Entity.Id != rungId)
            {
                ((IlLadderController)_programController.SelectedPouController).SelectedRung = ((IlLadderController)_programController.SelectedPouController).GetRungController(rungId);
            }
            
            // Both selection paths assume the POU controller is an IlLadderController, and this
            // cast does as well.
            return ((IlLadderController)_programController.SelectedPouController).SelectedRung;
        }

        protected static bool SetCurrentWatchListFromId(Guid watchListId)
        {
            // SingleOrDefault throws if two watch lists share the id; when none matches, the
            // selection is set to null, and the method still returns true.
            var watchList = _programController.WatchListController.WatchLists.SingleOrDefault(w => w.Entity.Id == watchListId);
            _programController.WatchListController.SelectedWatchList = watchList;

            return true;
        }

        protected static void UpdateRungHeight(RungController rungController)
        {
            if (rungController == null)
            {
                return;
            }

            
                // Whether the rung is the selected one is passed on, so a selected and an
                // unselected rung get different height updates.
                bool isSelected = _programController.GetSelectedRungController() == rungController;
                rungController.UpdateRungHeight(true,isSelected,true);
           
        }

        protected static void BringLadderItemIntoView(RungController rungController, int ladderRow)
        {           
            var attachedView = rungController.AttachedView;
        }
        protected static void BringInstructionLineIntoView(RungController rungController, int serialNumber)
        {            
            var attachedView = rungController.AttachedView;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins, so order matters: concrete view
        /// model types come before flags, and for a contact or coil IsGrafcet beats IsXor, which
        /// beats IsCoil and then IsContact. A contact or coil with none of these flags falls
        /// through to the later checks. An element that matches nothing yields an empty string.
        /// </summary>
        protected static string GetLadderElementName(LadderElementViewModel ladderElement)
        {
            if (ladderElement is LadderComparatorViewModel)
            {
                return LocalizationResources.RungControllerChangesComparator;
            }

            if (ladderElement is LadderOperatorViewModel)
            {
                return LocalizationResources.RungControllerChangesOperator;
            }

            if (ladderElement is LadderJumpOrCallViewModel)
            {
                return LocalizationResources.RungControllerChangesJumpOrCall;
            }

            var ladderContactOrCoil = ladderElement as LadderContactOrCoilViewModel;
            if (ladderContactOrCoil != null)
            {
                if (ladderContactOrCoil.IsGrafcet)
                {
                    return LocalizationResources.RungControllerChangesGrafcet;
                }
                if (ladderContactOrCoil.IsXor)
                {
                    return LocalizationResources.RungControllerChangesXor;
                }
                if (ladderContactOrCoil.IsCoil)
                {
                    return LocalizationResources.RungControllerChangesCoil;
                }
                if (ladderContactOrCoil.IsContact)
                {
                    return LocalizationResources.RungControllerChangesContact;
                }
            }

            if (ladderElement is LadderFunctionBlockViewModel)
            {
                return LocalizationResources.RungControllerChangesFunctionBlock;
            }

            // IsFor is tested on any element before the end-for and condition types are examined.
            if (ladderElement.IsFor)
            {
                return LocalizationResources.RungControllerChangesFor;
            }

            var ladderEndforOrConditions = ladderElement as LadderEndforOrConditionsViewModel;
            if (ladderEndforOrConditions != null)
            {
                if (ladderEndforOrConditions.IsIf)
                {
                    return LocalizationResources.RungControllerChangesIf;
                }
                if (ladderEndforOrConditions.IsThen)
                {
                    return LocalizationResources.RungControllerChangesThen;
                }
                if (ladderEndforOrConditions.IsElse)
                {
                    return LocalizationResources.RungControllerChangesElse;
                }
                if (ladderEndforOrConditions.IsEndIf)
                {
                    return LocalizationResources.RungControllerChangesEndIf;
                }
                if (ladderEndforOrConditions.IsEndFor)
                {
                    return LocalizationResources.RungControllerChangesEndFor;
                }
            }

            if (ladderElement is LadderConnectorViewModel)
            {
                return LocalizationResources.RungControllerChangesConnector;
            }

            if (ladderElement.IsConstant)
            {
                return LocalizationResources.RungControllerChangesConstantBlock;
            }

            if (ladderElement.IsFinal)
            {
                return LocalizationResources.RungControllerChangesEndBlock;
            }

            return string.Empty;
        }
        #region Protected methods

        /// <summary>
        /// Scans every collection, mast included, and returns the id of the ladder POU whose rungs
        /// contain the rung id; for grafcet POUs that is the step or transition POU, not the
        /// grafcet POU.
        /// </summary>
        protected static Guid GetPouIdFromRungId(Guid rungId)
        {
            var pouContainingRungId = Guid.Empty;
            var sequence =
                SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MastPous.Cast<ProgramOrganizationUnits>()
                    .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.PeriodicPous)
                    .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.EventPous)
                    .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.FreePous)
                    .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionPous)
                    .Concat(SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.UserFunctionBlockPous);

            // The loop never breaks, so if the same rung id appears in several POUs, the last one
            // scanned wins.
            foreach (var element in sequence)
            {
                var ilLadderPou = element as IlLadderPou;
                if (ilLadderPou != null)
                {

                    var rungEntities = ilLadderPou.RungEntities;

                    if (rungEntities.Any(rungEntity => rungEntity.Id.Equals(rungId)))
                    {
                        pouContainingRungId = ilLadderPou.Id;
                    }
                }
                else
                {
                    // Grafcet POUs are only examined when the element is not a ladder POU.
                    var grafcetPou = element as GrafcetPou;
                    if (grafcetPou != null)
                    {
                        foreach (var grafcetStep in grafcetPou.Elements.OfType<GrafcetNodeStep>())
                        {
                            // The cast throws InvalidCastException if a step holds a POU that is
                            // not an IlLadderPou.
                            var rungEntities = ((IlLadderPou)grafcetStep.StepIlLadderPou).RungEntities;

                            if (rungEntities.Any(rungEntity => rungEntity.Id.Equals(rungId)))
                            {
                                pouContainingRungId = grafcetStep.StepIlLadderPou.Id;
                            }
                        }

                        foreach (var grafcetTransition in grafcetPou.Elements.OfType<GrafcetTransition>())
                        {
                            var rungEntities = grafcetTransition.TransitionPou.RungEntities;

                            if (rungEntities.Any(rungEntity => rungEntity.Id.Equals(rungId)))
                            {
                                pouContainingRungId = grafcetTransition.TransitionPou.Id;
                            }
                        }
                    }
                }
            }

            // A miss is reported on the console and Guid.Empty is returned, which
            // SetCurrentRungFromId turns into a null result.
            if (pouContainingRungId == Guid.Empty)
            {
                Console.WriteLine($"No pouId found for the rungId {rungId}");
            }
            return pouContainingRungId;
        }

        /// <summary>
        /// Encapsulates the desired action inside a transaction:
        /// - disable validation at the beginning of the action
        /// - enable validation at the end of the action
        /// </summary>
        protected static void EncapsulateMainValidation()
        {
            // The start and end entries pass the same two actions in opposite order, so the two
            // transaction boundaries undo each other: one turns validation off and the other turns
            // it back on and runs the main validation.
            TransactionManager.AddStartChange(EnableValidationAction, DisableValidationAction);
            TransactionManager.AddEndChange(DisableValidationAction, EnableValidationAction);
        }

        /// <summary>
        /// The change argument is ignored; only the validation flag is set.
        /// </summary>
        private static void DisableValidationAction(ReversibleChange action)
        {
            ProgramValidationService.DisableValidation = true;
        }

        private static void EnableValidationAction(ReversibleChange action)
        {
            // The flag is cleared before the main validation runs, so the validation happens once,
            // after every change made while it was disabled.
            ProgramValidationService.DisableValidation = false;
            ProgramValidationService.RunMainValidation();
        }
        #endregion
    }   
}
