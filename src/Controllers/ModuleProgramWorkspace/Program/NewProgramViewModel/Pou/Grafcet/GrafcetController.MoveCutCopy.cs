using JaldeMex.Automation.SoMachineBasic.Business.Events.ModuleProgramWorkspace.Program;
using JaldeMex.Automation.SoMachineBasic.Business.Exceptions;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Clipboard;
using JaldeMex.Automation.SoMachineBasic.DataAccess.Resolver;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet.Validator;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet.Validator.Exceptions;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Variable;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    /// <summary>
    /// Controller of a grafcet.
    /// </summary>
    public partial class GrafcetController : PouController
    {
        /// <summary>
        /// Gets the grafcet the controller is handling.
        /// It is equivalent to Pou property, but strongly typed with a GrafcetPou.
        /// </summary>
        public new Entities.Program.NewProgramModel.Pou.Grafcet.GrafcetPou Pou
        {
            get { return (Entities.Program.NewProgramModel.Pou.Grafcet.GrafcetPou)base.Pou; }
        }

        /// <summary>
        /// Move transitions to new positions.
        /// </summary>
        /// <param name="transitions">The transitions to move.</param>
        /// <param name="newPositions">The new locations for the grafcet transition.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if transitions parameter is null.
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// Thrown in case any newLocation parameter goes outside the grafcet dimensions.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown if any transition does not belong to the grafcet.
        /// </exception>
        public void MoveTransitions(IList<GrafcetTransition> transitions, IList<Point> newPositions)
        {
            if (transitions == null)
            {
                throw new ArgumentNullException("transitions");
            }

            // The description is chosen by count: more than one transition gets the plural text,
            // one or zero gets the singular. The element list is snapshotted before and after so
            // the whole batch undoes as one step.
            GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, transitions.Count > 1 ? JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.GrafcetControllerChangesMoveTransitions : JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.GrafcetControllerChangesMoveTransition);
            // Indexes newPositions with the same i, so newPositions must hold at least as many
            // points as transitions; a shorter list throws partway through, after the transaction
            // has begun and before it is ended.
            for (int i = 0; i < transitions.Count(); i++)
            {
                // Each transition is checked on its own; one that cannot move is skipped silently
                // while the rest still move, and no exception reaches the caller from this check.
                if (CanMoveTransition(transitions[i], newPositions[i].X, newPositions[i].Y))
                {
                    UpdateTransitionLocation(transitions[i], newPositions[i].X, newPositions[i].Y);
                }
            }
            GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
        }

        /// <summary>
        /// Cut the elements.
        /// </summary>
        /// <param name="elementsToCut">List of grafcet elements to cut.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown in case elementsToCut parameter is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown in case a grafcet element cannot be copied.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown in case an initial step is the only element to cut.
        /// </exception>
        public void CutElements(IList<IGrafcetElement> elementsToCut)
        {
            if (elementsToCut == null)
            {
                throw new ArgumentNullException("elementsToCut");
            }

            // Cut is all-or-nothing: if any element cannot be copied, nothing is copied, removed
            // or recorded as a change.
            if (elementsToCut.All(CanCopy))
            {
                // Copy and remove happen inside one transaction so undoing the cut restores every
                // removed element together.
                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, elementsToCut.Count() > 1 ? JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.GrafcetControllerChangesCutSteps : JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.GrafcetControllerChangesCutStep);
                // Copying must come before removal so the clipboard receives the elements while
                // they are still intact in the grafcet.
                CopyElements(elementsToCut);
                RemoveElements(elementsToCut);
                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
            }
        }

        /// <summary>
        /// Copies the input grafcet elements.
        /// </summary>
        /// <param name="elementsToCopy">List of grafcet elements to copy.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown in case elementsToCopy parameter is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown in case a grafcet element cannot be copied.
        /// </exception>
        public void CopyElements(IList<IGrafcetElement> elementsToCopy)
        {
            if (elementsToCopy == null)
            {
                throw new ArgumentNullException("elementsToCopy");
            }

            // If any element fails CanCopy, the clipboard is left unchanged.
            if (elementsToCopy.All(CanCopy))
            {
                // The input is copied into a new List so the clipboard serializer gets a concrete
                // List type, not whatever IList the caller passed.
                ClipboardHelper<List<IGrafcetElement>>.SetXmlDataToClipboard(
                            new List<IGrafcetElement>(elementsToCopy));
            }
        }
    }
}
