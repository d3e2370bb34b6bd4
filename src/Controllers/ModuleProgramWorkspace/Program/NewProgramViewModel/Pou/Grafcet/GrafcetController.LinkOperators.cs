/*
 * Adds links to a GRAFCET chart by rewiring the From/To references of existing elements. A step is
 * linked to a transition through an AND junction in front of that transition. A transition is
 * linked to a step through an AND fork after that transition. When the source already has a
 * successor, or the target already has a predecessor, the existing link is kept and an OR fork or
 * OR junction is inserted to hold both. Each rewiring happens between a begin and end change
 * transaction, each given a copy of the element list, and the draw-action calls bracket both
 * public methods that rewire.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

    /// <summary>
    /// Defines a class that represents controller
    /// for GRAFCET POU.
    /// </summary>
    public partial class GrafcetController : PouController
    {
        /// <summary>
        /// Creates a link between a step and another element that cannot have multiple inputs.
        /// </summary>
        /// <param name="source">The source step.</param>
        /// <param name="destination">The destination element that cannot have multiple inputs.</param>
        public void AddLinkStep(GrafcetNodeStep source, GrafcetTransition destination)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            // The draw action is started before the link check and ended at the bottom whether or
            // not a link was made.
            this.CallStartDrawAction(source);
            if (this.CanLinkStep(source, destination))
            {
                // The element list is copied here before any change, and again after all changes
                // when the transaction ends.
                GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id, LocalizationResources.GrafcetControllerChangesAddLink);

                IList<IGrafcetElement> elements = GrafcetHelper.GetOperatorsLinkedFrom(destination);
                // SingleOrDefault throws if more than one AND junction is linked from the
                // destination, so at most one is expected.
                GrafcetAndJunction andJunction = elements.OfType<GrafcetAndJunction>().SingleOrDefault();
                // No AND junction yet, so one is inserted between the destination and its current
                // predecessor. For example, if S1 feeds T, the result is S1.To = J, J.From = [S1]
                // and T.From = J.
                if (andJunction == null)
                {
                    // Current element to destination
                    IGrafcetElement current = destination.From;

                    // Creates AND junction
                    andJunction = new GrafcetAndJunction
                    {
                        To = destination
                    };

                    // Connects AND junction with others
                    this.Pou.Elements.Add(andJunction);
                    // A single-output predecessor has its link replaced, while a multiple-output
                    // one has the destination swapped for the junction in its list. Remove then
                    // Add puts the junction at the end of that list.
                    if (current is IGrafcetSingleOutputElement)
                    {
                        (current as IGrafcetSingleOutputElement).To = andJunction;
                    }
                    else if (current is IGrafcetMultipleOutputsElement)
                    {
                        IGrafcetMultipleOutputsElement multipleOutputs = current as IGrafcetMultipleOutputsElement;
                        multipleOutputs.To.Remove(destination);
                        multipleOutputs.To.Add(andJunction);
                    }

                    andJunction.From.Add(current);
                    destination.From = andJunction;
                }

                // Without a successor, the step feeds the AND junction directly.
                if (source.To == null)
                {
                    // No sucessor is set, set source.To to andJunction
                    source.To = andJunction;
                    andJunction.From.Add(source);
                }
                else
                {
                    // A sucessor has already been set, sets it in a OR junction
                    GrafcetOrFork orFork = new GrafcetOrFork();
                    // The step's existing successor is kept by routing through an OR fork, giving
                    // source -> fork -> [old successor, AND junction].
                    this.Pou.Elements.Add(orFork);
                    orFork.From = source;
                    orFork.To.Add(source.To);
                    // The old successor's back-link must now point at the fork: single-input
                    // elements are reassigned, and multiple-input elements swap the source for the
                    // fork.
                    if (source.To is IGrafcetSingleInputElement)
                    {
                        (source.To as IGrafcetSingleInputElement).From = orFork;
                    }
                    else
                    {
                        (source.To as IGrafcetMultipleInputsElement).From.Remove(source);
                        (source.To as IGrafcetMultipleInputsElement).From.Add(orFork);
                    }

                    orFork.To.Add(andJunction);
                    andJunction.From.Add(orFork);
                    // Assigned last because the lines above still read the old source.To.
                    source.To = orFork;
                }

                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
            }

            this.CallEndDrawAction(source, true);
        }

        /// <summary>
        /// Creates a link between a transition and another element.
        /// </summary>
        /// <param name="transition">The source transition.</param>
        /// <param name="step">The destination element.</param>
        public void AddLinkTransition(GrafcetTransition transition, GrafcetNodeStep step)
        {
            if (transition == null)
            {
                throw new ArgumentNullException("transition");
            }

            if (step == null)
            {
                throw new ArgumentNullException("step");
            }

            this.CallStartDrawAction(transition);
            if (this.CanLinkTransition(transition, step))
            {
                GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id, LocalizationResources.GrafcetControllerChangesAddLink);
                // The last operator linked after the transition is the element whose outgoing link
                // gets redirected; with none, the transition itself is used.
                List<IGrafcetElement> elements = GrafcetHelper.GetOperatorsLinkedTo(transition);
                // As above, SingleOrDefault throws when more than one AND fork is found.
                GrafcetAndFork andFork = elements.OfType<GrafcetAndFork>().SingleOrDefault();
                if (andFork == null)
                {
                    IGrafcetSingleOutputElement current = (IGrafcetSingleOutputElement)elements.LastOrDefault();
                    if (current == null)
                    {
                        current = transition;
                    }

                    // Creates AND fork
                    andFork = new GrafcetAndFork();

                    // Connects AND fork with others
                    this.Pou.Elements.Add(andFork);
                    // The current successor is moved under the new fork before current.To is
                    // overwritten. The cast requires that successor to be a GrafcetNodeStep.
                    andFork.To.Add(current.To);
                    ((GrafcetNodeStep)current.To).From = andFork;
                    current.To = andFork;
                    andFork.From = current;
                }

                // A step with no predecessor is attached straight to the AND fork.
                if (step.From == null)
                {
                    // No predecessor is set, set step.From to andFork
                    step.From = andFork;
                    andFork.To.Add(step);
                }
                else
                {
                    // A predecessor has already been set, sets it in a OR junction
                    GrafcetOrJunction orJunction = new GrafcetOrJunction();
                    // The step's existing predecessor is kept by merging it with the AND fork in
                    // an OR junction, giving [AND fork, old predecessor] -> junction -> step.
                    this.Pou.Elements.Add(orJunction);
                    andFork.To.Add(orJunction);
                    orJunction.From.Add(andFork);
                    orJunction.From.Add(step.From);
                    // The old predecessor's forward link is redirected to the junction, the same
                    // way as for the single-output and multiple-output cases above.
                    if (step.From is IGrafcetSingleOutputElement)
                    {
                        (step.From as IGrafcetSingleOutputElement).To = orJunction;
                    }
                    else
                    {
                        (step.From as IGrafcetMultipleOutputsElement).To.Remove(step);
                        (step.From as IGrafcetMultipleOutputsElement).To.Add(orJunction);
                    }

                    step.From = orJunction;
                    orJunction.To = step;
                }

                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), this.Pou.Id);
            }

            this.CallEndDrawAction(transition, true);
        }

        /// <summary>
        /// Creates a link between a step and another element that can have multiple inputs.
        /// </summary>
        /// <param name="source">The source step.</param>
        /// <param name="destination">The destination element that can have multiple inputs.</param>
        public void AddLinkStep(GrafcetNodeStep source, GrafcetAndJunction destination)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            // Unlike the other overloads, this one issues no draw actions or transaction itself,
            // and relies on the overload it calls.
            if (this.CanLinkStep(source, destination))
            {
                // Looks downstream of the AND junction for transitions.
                IList<IGrafcetElement> targets = GrafcetHelper.FindElementsTo(destination, GrafcetElementType.Transition, true);
                if (targets.Any())
                {
                    // Only the first transition found is linked, through the transition overload,
                    // which reuses the AND junction already linked before it. If no transition is
                    // found, nothing changes.
                    this.AddLinkStep(source, targets.First() as GrafcetTransition);
                }
            }
        }
    }
}
