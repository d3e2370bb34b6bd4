/*
 * Handles moving transitions and cutting or copying Grafcet elements in the program unit. Moves
 * and cuts are each wrapped between GrafcetControllerChanges.BeginGrafcetTransaction and
 * EndGrafcetTransaction. Begin receives a list of the unit's elements taken before the change, and
 * End receives one taken after. A cut reuses the copy path to fill the clipboard and then removes
 * the same elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    /// <summary>
    /// Class GrafcetController.
    /// </summary>
    public partial class GrafcetController : PouController
    {
        #region Properties

        #endregion

        #region Functions

        #region IGraphicalViewController members

        /// <summary>
        /// Moves the transitions.
        /// </summary>
        /// <param name="transitions">The transitions.</param>
        /// <param name="newPositions">The new positions.</param>
        /// <exception cref="System.ArgumentNullException">
        /// transitions
        /// </exception>
        public void MoveTransitions(IList<GrafcetTransition> transitions, IList<Point> newPositions)
        {
            if (transitions == null)
            {
                throw new ArgumentNullException("transitions");
            }

            GrafcetControllerChanges.BeginGrafcetTransaction(
                this.Pou.Elements.ToList(),
                this.Pou.Id,
                transitions.Count > 1
                    ? LocalizationResources.GrafcetControllerChangesMoveTransitions
                    : LocalizationResources.GrafcetControllerChangesMoveTransition);

            // Each transition is paired by index with newPositions, e.g. transitions[1] goes to
            // newPositions[1]. A transition that fails CanMoveTransition is skipped, and the
            // others still move inside the same transaction.
            for (int index = 0; index < transitions.Count(); ++index)
            {
                if (this.CanMoveTransition(transitions[index], newPositions[index].X, newPositions[index].Y))
                {
                    this.UpdateTransitionLocation(transitions[index], newPositions[index].X, newPositions[index].Y);
                }
            }

            // The transaction is closed even if no transition moved.
            GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
        }

        #endregion

        #region Clipboard operations

        /// <summary>
        /// Cuts the specified <paramref name="elementsToCut" /> to clipboard.
        /// </summary>
        /// <param name="elementsToCut">The elements to cut.</param>
        /// <exception cref="System.ArgumentNullException">elementsToCut</exception>
        public void CutElements(IList<IGrafcetElement> elementsToCut)
        {
            if (elementsToCut == null)
            {
                throw new ArgumentNullException("elementsToCut");
            }

            // The whole cut happens only if every element can be copied; if any one fails, nothing
            // is copied or removed and no transaction is opened.
            if (elementsToCut.All(this.CanCopy))
            {
                // The label is plural for more than one element, otherwise singular.
                GrafcetControllerChanges.BeginGrafcetTransaction(
                    this.Pou.Elements.ToList(),
                    this.Pou.Id,
                    elementsToCut.Count() > 1 ? LocalizationResources.GrafcetControllerChangesCutSteps : LocalizationResources.GrafcetControllerChangesCutStep);
                // Copying must come before removal so the clipboard receives the elements while
                // they still exist in the unit.
                this.CopyElements(elementsToCut);
                this.RemoveElements(elementsToCut);
                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
            }
        }

        /// <summary>
        /// Copies the specified <paramref name="elementsToCopy" /> to clipboard.
        /// </summary>
        /// <param name="elementsToCopy">The elements to copy.</param>
        /// <exception cref="System.ArgumentNullException">elementsToCopy</exception>
        public void CopyElements(IList<IGrafcetElement> elementsToCopy)
        {
            if (elementsToCopy == null)
            {
                throw new ArgumentNullException("elementsToCopy");
            }

            // All-or-nothing: if any element fails CanCopy, the clipboard is left unchanged.
            if (elementsToCopy.All(this.CanCopy))
            {
                // The elements are passed as a new List holding the same element references.
                ClipboardHelper.SetXmlDataToClipboard(new List<IGrafcetElement>(elementsToCopy), null);
            }
        }

        #endregion // Clipboard operations

        #endregion // Functions
    }
}
