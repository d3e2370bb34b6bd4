/*
 * Keeps a Grafcet chart's links consistent when elements are removed, and routes validation,
 * status, monitoring and teardown for the chart. Removal dispatches on element type. RemoveTo and
 * RemoveFrom cut one side of an element's links, then pass each former neighbour to
 * UpdateGrafcetElementLink, which may remove that neighbour or bypass it, so one removal can
 * spread along the chart. SetOrReplaceTo and SetOrReplaceFrom write a link whether the element
 * holds a single reference or a list. Validation entry points do nothing on a static controller,
 * and monitoring keeps _monitoredDescriptors in step with the chart's steps between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        #region Methods

        /// <summary>
        /// Picks the removal routine by ElementType, with all four operator kinds sharing
        /// RemoveOperator. Any other type throws NotSupportedException. The "as" casts give null if
        /// ElementType does not match the element's runtime class.
        /// </summary>
        private bool RemoveGrafcetElement(IGrafcetElement elementToRemove)
        {
            switch (elementToRemove.ElementType)
            {
                case GrafcetElementType.Node:
                    return RemoveStep(elementToRemove as GrafcetNodeStep);
                case GrafcetElementType.Transition:
                    return RemoveTransition(elementToRemove as GrafcetTransition);
                case GrafcetElementType.Divergence:
                case GrafcetElementType.DivergenceSelectBranch:
                case GrafcetElementType.Convergence:
                case GrafcetElementType.ConvergenceSelectBranch:
                    return RemoveOperator(elementToRemove);
                default:
                    throw new NotSupportedException(String.Format("Unkown type {0}", elementToRemove.ElementType));
            }
        }

        /// <summary>
        /// Settles a neighbour after one of its links has been cut. A transition is removed
        /// outright and its result is ignored. Steps and any type not listed fall through
        /// unchanged. An operator that still has two or more branches on its multi-link side is
        /// also left as it is.
        /// </summary>
        private void UpdateGrafcetElementLink(IGrafcetElement grafcetElement)
        {

            switch (grafcetElement.ElementType)
            {

                case GrafcetElementType.Transition:
                    RemoveTransition((GrafcetTransition)grafcetElement);
                    break;
                case GrafcetElementType.Divergence:
                case GrafcetElementType.DivergenceSelectBranch:
                case GrafcetElementType.Convergence:
                case GrafcetElementType.ConvergenceSelectBranch:
                    // A single-input operator has a single From and a list of To, and the else
                    // branch handles the mirror shape. An operator with neither shape fails on the
                    // cast below with InvalidCastException.
                    var matrixOperator = grafcetElement as IGrafcetSingleInputElement;
                    if (matrixOperator != null)
                    {
                        var matrixOperatorSplit = (IGrafcetMultipleOutputsElement)grafcetElement;
                        // An operator with no input or no remaining outputs no longer joins
                        // anything, so it is removed without reconnection.
                        if (matrixOperator.From == null || matrixOperatorSplit.To.Count == 0)
                        {
                            RemoveGrafcetElement(grafcetElement);
                        }
                        // reconnect
                        else if (matrixOperatorSplit.To.Count == 1)
                        {
                            // Bypass example for A -> D -> {B}: B's From is replaced from D to A,
                            // and A's To becomes B. When A has a list of outputs, replacedElement
                            // is null, so B is added to that list and D is not removed from it by
                            // this call.
                            var next = matrixOperatorSplit.To.First();
                            SetOrReplaceFrom(next, matrixOperator.From, grafcetElement);
                            SetOrReplaceTo(matrixOperator.From, next, null);

                            // Clears D's own links before removal, so D no longer refers to A or B
                            // when RemoveGrafcetElement runs.
                            matrixOperatorSplit.To.Remove(next);
                            matrixOperator.From = null;

                            RemoveGrafcetElement(grafcetElement);

                        }
                    }
                    else
                    {
                        var matrixOperatorSplit = (IGrafcetMultipleInputsElement)grafcetElement;
                        var matrixOperatorMerge = (IGrafcetSingleOutputElement)grafcetElement;
                        // Mirror rule for a merging operator: with no output or no inputs left, it
                        // is removed.
                        if (matrixOperatorMerge.To == null || matrixOperatorSplit.From.Count == 0)
                        {
                            RemoveGrafcetElement(grafcetElement);
                        }
                        //reconnect
                        else if (matrixOperatorSplit.From.Count == 1)
                        {
                            // Bypass example for {A} -> M -> B: A's To is replaced from M to B,
                            // and B's From becomes A.
                            var previous = matrixOperatorSplit.From.First();
                            SetOrReplaceTo(previous, matrixOperatorMerge.To, grafcetElement);
                            SetOrReplaceFrom(matrixOperatorMerge.To, previous, null);

                            matrixOperatorSplit.From.Remove(previous);
                            matrixOperatorMerge.To = null;

                            RemoveGrafcetElement(grafcetElement);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets source's outgoing link. For a single-output source, To is overwritten,
        /// replacedElement is ignored and a null newToElement clears the link. For a list of
        /// outputs, replacedElement is removed first and newToElement is then added when non-null.
        /// A null source does nothing.
        /// </summary>
        private void SetOrReplaceTo(IGrafcetElement source, IGrafcetElement newToElement, IGrafcetElement replacedElement = null)
        {
            if (source != null)
            {
                var sourceSingle = source as IGrafcetSingleOutputElement;
                if (sourceSingle != null)
                {
                    sourceSingle.To = newToElement;
                }
                else
                {
                    var sourceMultiple = (IGrafcetMultipleOutputsElement)source;
                    if (replacedElement != null)
                    {
                        sourceMultiple.To.Remove(replacedElement);
                    }
                    if (newToElement != null)
                    {
                        sourceMultiple.To.Add(newToElement);
                    }
                }
            }
        }

        /// <summary>
        /// Incoming counterpart of SetOrReplaceTo with the same rules. A single From is
        /// overwritten, and a From list loses replacedElement and then gains newFromElement when
        /// non-null.
        /// </summary>
        private void SetOrReplaceFrom(IGrafcetElement source, IGrafcetElement newFromElement, IGrafcetElement replacedElement = null)
        {
            if (source != null)
            {
                var sourceSingle = source as IGrafcetSingleInputElement;
                if (sourceSingle != null)
                {
                    sourceSingle.From = newFromElement;
                }
                else
                {
                    var sourceMultiple = (IGrafcetMultipleInputsElement)source;
                    if (replacedElement != null)
                    {
                        sourceMultiple.From.Remove(replacedElement);
                    }
                    if (newFromElement != null)
                    {
                        sourceMultiple.From.Add(newFromElement);
                    }
                }
            }
        }

        /// <summary>
        /// Cuts every outgoing link of source on both ends, then lets each former destination
        /// settle itself through UpdateGrafcetElementLink. A single-output source is expected to
        /// have a destination here, because the cast of a null To leads to dereferencing null.
        /// </summary>
        private void RemoveTo(IGrafcetElement source)
        {
            var sourceSingle = source as IGrafcetSingleOutputElement;
            if (sourceSingle != null)
            {

                var destinationSingle = source.To as IGrafcetSingleInputElement;
                if (destinationSingle != null)
                {
                    sourceSingle.To = null;
                    destinationSingle.From = null;
                    UpdateGrafcetElementLink(destinationSingle);
                }
                else
                {
                    // The destination has a list of inputs, so only source is taken out of it. Its
                    // other inputs stay linked.
                    var destinationMultiple = (IGrafcetMultipleInputsElement)source.To;
                    sourceSingle.To = null;

                    // Remove source element from destination list first.
                    destinationMultiple.From.Remove(source);
                    // This can remove or bypass the destination once its input list has shrunk,
                    // for example to one entry.
                    UpdateGrafcetElementLink(destinationMultiple);
                }
            }
            else
            {
                var sourceMultiple = (IGrafcetMultipleOutputsElement)source;

                // Remove destination element from source list first.
                foreach (var to in sourceMultiple.To.ToList())
                {
                    sourceMultiple.To.Remove(to);
                    var destinationSingle = to as IGrafcetSingleInputElement;
                    if (destinationSingle != null)
                    {
                        destinationSingle.From = null;
                        UpdateGrafcetElementLink(destinationSingle);
                    }
                    else
                    {
                        var destinationMultiple = (IGrafcetMultipleInputsElement)to;
                        destinationMultiple.From.Remove(source);
                        UpdateGrafcetElementLink(destinationMultiple);
                    }
                }
            }
        }

        /// <summary>
        /// Incoming counterpart of RemoveTo. It cuts every link that arrives at source and lets
        /// each former predecessor settle through UpdateGrafcetElementLink.
        /// </summary>
        private void RemoveFrom(IGrafcetElement source)
        {
            var sourceSingle = source as IGrafcetSingleInputElement;
            if (sourceSingle != null)
            {
                var destinationSingle = source.From as IGrafcetSingleOutputElement;
                if (destinationSingle != null)
                {
                    sourceSingle.From = null;
                    destinationSingle.To = null;
                    UpdateGrafcetElementLink(destinationSingle);
                }
                else
                {
                    var destinationMultiple = (IGrafcetMultipleOutputsElement)source.From;
                    sourceSingle.From = null;
                    // Remove source element from destination list first.
                    destinationMultiple.To.Remove(source);

                    UpdateGrafcetElementLink(destinationMultiple);
                }
            }
            else
            {
                var sourceMultiple = (IGrafcetMultipleInputsElement)source;

                // The loop body only edits the predecessors, not sourceMultiple.From, so the live
                // list is enumerated and emptied afterwards in one step.
                foreach (var from in sourceMultiple.From)
                {
                    var destinationSingle = from as IGrafcetSingleOutputElement;
                    if (destinationSingle != null)
                    {
                        destinationSingle.To = null;
                        UpdateGrafcetElementLink(destinationSingle);
                    }
                    else
                    {
                        var destinationMultiple = (IGrafcetMultipleOutputsElement)from;
                        destinationMultiple.To.Remove(source);
                        UpdateGrafcetElementLink(destinationMultiple);
                    }
                }

                sourceMultiple.From.Clear();
            }
        }

        /// <summary>
        /// Only steps occupy a cell for this check. Transitions and operators at the same row and
        /// column do not make it busy.
        /// </summary>
        private bool IsCellFree(int row, int column)
        {
            return !Pou.Elements.OfType<GrafcetNodeStep>().Any(s => s.Row == row && s.Column == column);
        }

        /// <summary>
        /// True when destination is among the elements of its own type that
        /// GrafcetHelper.FindElementsTo returns from the step's successor. A step with no successor
        /// is never connected.
        /// </summary>
        private bool AreConnected(GrafcetNodeStep source, IGrafcetElement destination)
        {
            return source.To != null && GrafcetHelper.FindElementsTo(source.To, destination.ElementType, true).Contains(destination);
        }

        /// <summary>
        /// Raises StartDrawAction for the element. The null check lets it run with no subscribers.
        /// </summary>
        private void CallStartDrawAction(IGrafcetElement grafcetElement)
        {
            if (StartDrawAction != null)
            {
                StartDrawAction(this, new GrafcetElementActionEventArgs(grafcetElement));
            }
        }

        /// <summary>
        /// Raises EndDrawAction first and then, when doValidation is true, revalidates this chart
        /// only, so handlers run before the new validation messages exist.
        /// </summary>
        private void CallEndDrawAction(IGrafcetElement grafcetElement, bool doValidation)
        {
            if (EndDrawAction != null)
            {
                EndDrawAction(this, new GrafcetElementActionEventArgs(grafcetElement));
            }

            if (doValidation)
            {
                ValidateGrafcetController();
            }
        }

        public void GenerateAllGrafcetStepsIlCode()
        {
            _grafcetCodeGenerator.GenerateAllGrafcetStepsIlCode();
        }

        /// <summary>
        /// Validation across all Grafcet controllers goes through the validation service. A static
        /// controller never triggers it.
        /// </summary>
        public void ValidateAllGrafcetController()
        {
            if(_isStaticController)
                return;
            _programValidationService.ValidateAllGrafcetController();
        }

        /// <summary>
        /// Validates just this controller. It is skipped for a static controller.
        /// </summary>
        public void ValidateGrafcetController()
        {
            if (_isStaticController)
                return;
            _programValidationService.ValidateGrafcetController(this);
        }

        /// <summary>
        /// Runs the main program validation through a service resolved from ServiceLocator on each
        /// call, and is skipped for a static controller.
        /// </summary>
        private void ValidateProgram()
        {
            if (_isStaticController)
                return;
            ServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
        }

        /// <summary>
        /// Subscribers to ValidateChart fill args.DebugMessages. With no subscriber, the caller
        /// gets whatever a fresh GrafcetValidationEventArgs holds.
        /// </summary>
        public IEnumerable<DebugMessageViewModelBase> DoValidateChart()
        {
            var args = new GrafcetValidationEventArgs();
            if (ValidateChart != null)
                ValidateChart(this, args);

            return args.DebugMessages;
        }

        /// <summary>
        /// Merges chart messages with the status of each element controller into one level. Any
        /// Error or Critical gives Critical. Otherwise any Warning or Info gives Warning, and
        /// otherwise the level is Valid. For example, a single Info message with all controllers
        /// Valid results in Warning.
        /// </summary>
        public void UpdatePouStatus(IList<DebugMessageViewModelBase> grafcetValidationMessages)
        {
            if (grafcetValidationMessages.Any(e => e.Level == MessageLevel.Error || e.Level == MessageLevel.Critical) ||
                _grafcetElementControllers.Any(e => e.PouStatus == MessageLevel.Error || e.PouStatus == MessageLevel.Critical))
            {
                PouStatus = MessageLevel.Critical;
            }
            else if (grafcetValidationMessages.Any(e => e.Level == MessageLevel.Warning || e.Level == MessageLevel.Info) ||
                     _grafcetElementControllers.Any(e => e.PouStatus == MessageLevel.Warning || e.PouStatus == MessageLevel.Info))
            {
                PouStatus = MessageLevel.Warning;
            }
            else
            {
                PouStatus = MessageLevel.Valid;
            }
        }

        #region Monitoring

        /// <summary>
        /// Acts only while connected. It does nothing otherwise, leaving _monitoredDescriptors as
        /// it was.
        /// </summary>
        public void UpdateMonitoredDescriptors()
        {
            if (ApplicationContext.IsConnected)
            {
                // One descriptor per step, built as "%X" plus its step number. Step 3, for
                // example, gives "%X3".
                var monitoredDesciptors = Pou.Elements.OfType<GrafcetNodeStep>().Select(e => "%X" + e.StepIlLadderPou.StepNumber).ToList();

                // Remove watch list items which are no longer used
                var deletedWatchListItems = _monitoredDescriptors.Except(monitoredDesciptors).ToList();
                if (deletedWatchListItems.Any())
                {
                    // When the program is not in sync with the PLC, items are changed in program
                    // storage. When it is in sync, the live scan list is changed instead.
                    if (!ApplicationContext.IsSyncWithPlc)
                    {
                        WatchListHelper.Instance.RemoveItemsFromProgramStorage(deletedWatchListItems);
                    }
                    else
                    {
                        WatchListHelper.Instance.DynamicallyRemoveItemsToScanList(deletedWatchListItems);
                    }
                }

                // Add new watch list items
                var newWatchListItems = monitoredDesciptors.Except(_monitoredDescriptors).ToList();
                if (newWatchListItems.Any())
                {
                    if (!ApplicationContext.IsSyncWithPlc)
                    {
                        WatchListHelper.Instance.StoreProgramItems(newWatchListItems);
                    }
                    else
                    {
                        WatchListHelper.Instance.DynamicallyAddItemsToScanList(newWatchListItems, true);
                    }
                }

                // Update list
                _monitoredDescriptors.Clear();
                _monitoredDescriptors.AddRange(monitoredDesciptors);
            }
        }

        /// <summary>
        /// Takes every currently monitored descriptor out of storage or the scan list, using the
        /// same sync rule as UpdateMonitoredDescriptors, and then empties the snapshot even if it
        /// was already empty.
        /// </summary>
        public void StopMonitoring()
        {
            if (_monitoredDescriptors.Any())
            {
                if (!ApplicationContext.IsSyncWithPlc)
                {
                    WatchListHelper.Instance.RemoveItemsFromProgramStorage(_monitoredDescriptors);
                }
                else
                {
                    WatchListHelper.Instance.DynamicallyRemoveItemsToScanList(_monitoredDescriptors);
                }
            }

            _monitoredDescriptors.Clear();
        }

        #endregion

        #region Events

        /// <summary>
        /// Detaches this controller's handlers, and unsubscribes and drops every element
        /// controller. It also clears this POU's Grafcet debug messages from all sources.
        /// </summary>
        public override void UnsubscribeEvent()
        {
            base.UnsubscribeEvent();

            PouViewModel.Renaming -= PouViewModelOnRenaming;
            PouViewModel.RenamingComment -= PouViewModelOnRenamingComment;
            PouViewModel.UnsubscribeEvent();
            ApplicationContext.PropertyChanged -= ApplicationContextOnPropertyChanged;
            foreach (var elementController in _grafcetElementControllers)
            {
                elementController.UnsubscribeEvent();
            }
            _grafcetElementControllers.Clear();

            _debugMessageService.ClearGrafcetMessages(Pou, MessageSource.All);
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Runs the base disposal, then disposes each element controller. UnsubscribeEvent empties
        /// the controller list, so if it ran first this loop has no controllers to dispose.
        /// </summary>
        public override void Disposing()
        {
            base.Disposing();
            foreach (var elementController in _grafcetElementControllers)
            {
                elementController.Disposing();
            }
        }
        #endregion
        #endregion
    }
}
