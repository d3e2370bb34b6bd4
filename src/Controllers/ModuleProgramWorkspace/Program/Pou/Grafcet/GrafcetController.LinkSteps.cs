/*
 * Links two Grafcet steps by inserting a new transition between them, and adds OR branches where
 * either step is already connected. If the source already has a successor, the transition leaves
 * from an OR fork below the source: an existing fork is reused, or a new one is made and the old
 * successor is moved under it. If the destination already has a predecessor, the transition enters
 * through an OR junction above the destination, reused or created in the same way. Both cases are
 * checked separately, so one link can add a fork and a junction. All edits happen between
 * transaction snapshots of Pou.Elements, inside a start/end draw action pair on the source.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DevExpress.XtraPrinting;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using System.Windows;
using CommonResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        #region Public methods

        /// <summary>
        /// Tries to Link two steps
        /// </summary>
        /// <param name="source">the source</param>
        /// <param name="destination">the destination</param>
        public void AddLinkStep(GrafcetNodeStep source, GrafcetNodeStep destination)
        {
            // Null arguments throw before any draw action starts, so no start call is left without
            // its end call.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }
            // The draw action starts before CanLinkStep is checked, and the call at the end closes
            // it even when the link is refused.
            CallStartDrawAction(source);
            if (CanLinkStep(source, destination))
            {
                // The element list is snapshotted before any edit so the transaction can record
                // the whole link as one change.
                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id,CommonResources.LocalizationResources.GrafcetControllerChangesAddLink);


                GrafcetTransition newTransition = null;

                // This flag is true when the source has no outgoing link. The next flag is true
                // when the destination has no incoming link.
                bool sourceHasNoSuccessor = source.To == null;
                bool destinationHasNoPredecessor = destination.From == null;

                // Case 1 : both element are free without any link
                // [  source  ]
                //
                // [destination]
                if (sourceHasNoSuccessor && destinationHasNoPredecessor)
                {
                    // Transition placement: a source at row 4 with a destination at row 2 gives
                    // (4, source column); a source at row 1 with a destination at row 3 gives (1,
                    // destination column).
                    if (source.Row >= destination.Row)
                    {
                        newTransition = CreateTransition(source.Row, source.Column);
                    }
                    else
                    {
                        newTransition = CreateTransition(source.Row, destination.Column);
                    }

                    newTransition.From = source;
                    newTransition.To = destination;
                    CreateController(newTransition, true, false,true);

                    // The element is added to the POU and both steps point at it, so the link is
                    // stored in both directions.
                    Pou.Elements.Add(newTransition);
                    source.To = newTransition;
                    destination.From = newTransition;

                }

                // Case 2 : source don't have successor and destination have predecessor
                // [  source  ]
                // 
                // [ operator ]
                // [destination] 
                else if (!sourceHasNoSuccessor)
                {
                    // Only the first OR fork among the operators after the source is reused.
                    IList<IGrafcetElement> operatorsLinkedTo = source.GetOperatorsLinkedTo();
                    GrafcetOrFork lastOrPredecessor = operatorsLinkedTo.OfType<GrafcetOrFork>().FirstOrDefault();
                    newTransition = CreateTransition(source.Row, destination.Column);
                    CreateController(newTransition, true, false,true);
                    Pou.Elements.Add(newTransition);
                    // When the destination already has a predecessor, its entry is left to the
                    // junction logic below.
                    if (destinationHasNoPredecessor)
                    {
                        newTransition.To = destination;
                    }
                    if (lastOrPredecessor == null)
                    {
                        // Not yet a OR Junction, create it
                        IGrafcetSingleOutputElement lastOutputSinglePredecessor = operatorsLinkedTo.LastOrDefault() as IGrafcetSingleOutputElement ?? source;

                        GrafcetOrFork orFork = new GrafcetOrFork(){From = lastOutputSinglePredecessor};
                        Pou.Elements.Add(orFork);
                        newTransition.From = orFork;

                        if (destinationHasNoPredecessor)
                        {
                            destination.From = newTransition;
                        }

                        // That element's current successor moves under the fork and is treated as
                        // a transition whose From now points back to the fork.
                        orFork.To.Add(lastOutputSinglePredecessor.To);
                        ((GrafcetTransition) lastOutputSinglePredecessor.To).From = orFork;

                        orFork.To.Add(newTransition);  

                        // The predecessor is redirected last, after its old successor has been
                        // read and moved under the fork.
                        lastOutputSinglePredecessor.To = orFork;
                    }
                    else
                    {
                        // The new transition becomes one more branch of the existing fork.
                        newTransition.From = lastOrPredecessor;

                        if (destinationHasNoPredecessor)
                        {
                            destination.From = newTransition;
                        }
                        // Exist a OR Junction directly link to destination, inject
                        lastOrPredecessor.To.Add(newTransition);
                    }
                   
                }

                // Case 3 : source have successor and destination don't have predecessor
                // [  source  ] 
                // [transition]
                // [ operator ]
                // [destination]
                // OR
                // [  source  ]
                // [ Or Junction], [something else]
                // [transition]
                // [ operator ]
                // [destination]
                if (!destinationHasNoPredecessor)
                {
                    // This block is not an else, so it also runs after case 2; newTransition then
                    // already exists with its From set.
                    IList<IGrafcetElement> operatorsLinkedFrom = destination.GetOperatorsLinkedFrom();

                    GrafcetOrJunction firstOrSuccessor = operatorsLinkedFrom.OfType<GrafcetOrJunction>().FirstOrDefault();

                    // If from was null, it's avoid simple link case already done
                    if(sourceHasNoSuccessor)
                    {
                        newTransition = CreateTransition(source.Row, source.Column);
                        newTransition.From = source;
                        CreateController(newTransition, true, false, true);
                        Pou.Elements.Add(newTransition);
                        source.To = newTransition;
                    }
                    if(firstOrSuccessor == null)
                    {
                        // The new junction takes the destination's place: it gets the old
                        // predecessor as its first input, and that predecessor is rewired to it.
                        GrafcetOrJunction orJunction = new GrafcetOrJunction(){To = destination};
                        Pou.Elements.Add(orJunction);

                        orJunction.From.Add(destination.From);
                        // A single-output predecessor has its one target replaced. A
                        // multiple-output predecessor has the destination swapped for the junction
                        // in its target list.
                        if (destination.From is IGrafcetSingleOutputElement)
                        {
                            ((IGrafcetSingleOutputElement)destination.From).To = orJunction;
                        }
                        else
                        {
                            ((IGrafcetMultipleOutputsElement)destination.From).To.Remove(destination);
                            ((IGrafcetMultipleOutputsElement)destination.From).To.Add(orJunction);
                        }
                        newTransition.To = orJunction;
                        orJunction.From.Add(newTransition);
                        // The destination's only predecessor is now the junction, which merges the
                        // old path with the new transition.
                        destination.From = orJunction;
                        
                    }
                    else
                    {
                        // An existing junction just gets the new transition as one more input.
                        newTransition.To = firstOrSuccessor;
                        firstOrSuccessor.From.Add(newTransition);
                    }
                }
                // Every path above assigns newTransition, so its position is set here from its own
                // row and column.
                UpdateTransitionLocation(newTransition, newTransition.Row, newTransition.Column);
                // The second snapshot ends the transaction with the element list as it stands
                // after all rewiring.
                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
            }

            // The draw action is closed here for both outcomes, linked or refused.
            CallEndDrawAction(source, true);
        }

        #endregion
    }
}
