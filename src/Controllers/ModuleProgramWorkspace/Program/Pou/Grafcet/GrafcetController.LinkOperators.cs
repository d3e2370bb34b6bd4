/*
 * Rewires a Grafcet element graph when a link is drawn from a step to a transition or from a
 * transition to a step, inserting AND and OR operators so that steps and transitions keep their
 * single input and output. The two core methods check the link first, then make all edits between
 * a begin and an end transaction call, each given a snapshot of Pou.Elements. They also bracket
 * the work with start and end draw-action calls. The other overloads search the graph from a
 * junction or fork to find a concrete step or transition, then hand the first match to an
 * AddLinkStep overload.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using GrafcetHelper = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet.GrafcetHelper;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    /// <summary>
    /// Controller class for Grafcet pou related controls
    /// </summary>
    public partial class GrafcetController : PouController
    {
        /// <summary>
        /// Add a link to the automaton
        /// </summary>
        /// <param name="source">Element at the source of the link</param>
        /// <param name="destination">Element at the destination of the link</param>
        public void AddLinkStep(GrafcetNodeStep source, GrafcetTransition destination)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new System.ArgumentNullException("destination");
            }
            // The start draw action is called before CanLinkStep, and the end draw action runs
            // whether or not the link was allowed, so the two calls always come as a pair.
            CallStartDrawAction(source);
            if (CanLinkStep(source, destination))
            {
                // The transaction gets a list copy of the elements before any edit, and the
                // matching end call gets a second copy after the edits.
                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesAddLink);

                IList<IGrafcetElement> operators = GrafcetHelper.GetOperatorsLinkedFrom(destination);

                // SingleOrDefault yields null when no AND junction feeds the transition yet, and
                // throws if more than one is found.
                GrafcetAndJunction and = operators.OfType<GrafcetAndJunction>().SingleOrDefault();

                // With no AND junction yet, one is spliced in front of the transition, so a chain
                // A -> T becomes A -> AND -> T, with A as the junction's first input.
                if (and == null)
                {
                    IGrafcetElement oldTo = destination.From;

                    and = new GrafcetAndJunction {To = destination};
                    Pou.Elements.Add(and);

                    // A single-output predecessor simply retargets its output to the junction. A
                    // multiple-output one swaps the transition for the junction in its output
                    // list, so the list keeps the same count.
                    if (oldTo is IGrafcetSingleOutputElement)
                    {
                        ((IGrafcetSingleOutputElement)oldTo).To = and;                       
                    }
                    else if (oldTo is IGrafcetMultipleOutputsElement)
                    {
                        IGrafcetMultipleOutputsElement multipleOutputsElem = (IGrafcetMultipleOutputsElement)oldTo;
                        multipleOutputsElem.To.Remove(destination);
                        multipleOutputsElem.To.Add(and);                        
                    }

                    and.From.Add(oldTo);
                    destination.From = and;
                }

                // A step with no outgoing link is wired straight into the AND junction as another
                // input.
                if (source.To == null)
                {
                    source.To = and;
                    and.From.Add(source);
                }
                else
                {
                    // A step that already has an output gets an OR fork instead. For example, S ->
                    // X becomes S -> OR -> {X, AND}, so the existing branch is kept and the new
                    // one is added beside it.
                    GrafcetOrFork or = new GrafcetOrFork();
                    Pou.Elements.Add(or);

                    or.From = source;
                    or.To.Add(source.To);

                    // The old target's input is repointed from the step to the fork. For a
                    // multiple-input target, the step is removed from its input list and the fork
                    // is added.
                    if (source.To is IGrafcetSingleInputElement)
                    {
                        ((IGrafcetSingleInputElement)source.To).From = or;
                    } 
                    else
                    {
                        ((IGrafcetMultipleInputsElement)source.To).From.Remove(source);
                        ((IGrafcetMultipleInputsElement)source.To).From.Add(or);
                    }
              
                    source.To = or;
                    or.To.Add(and);
                    and.From.Add(or);
                }

                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
            }
            CallEndDrawAction(source, true);
        }

        /// <summary>
        /// Add a link to the automaton
        /// </summary>
        /// <param name="transition">Element at the source of the link</param>
        /// <param name="step">Element at the destination of the link</param>
        /// <exception cref="ArgumentNullException">If transition is null</exception>
        /// <exception cref="ArgumentNullException">If step is null</exception>
        public void AddLinkTransition(GrafcetTransition transition, GrafcetNodeStep step)
        {
            if (transition == null)
            {
                throw new System.ArgumentNullException("transition");
            }
            if (step == null)
            {
                throw new System.ArgumentNullException("step");
            }
            // Same bracketing as in AddLinkStep: the end draw action runs even if
            // CanLinkTransition refuses the link.
            CallStartDrawAction(transition);
            if (CanLinkTransition(transition, step))
            {
                GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesAddLink);

                List<IGrafcetElement> operators = GrafcetHelper.GetOperatorsLinkedTo(transition);

                // The transition's outgoing side is searched for an existing AND fork. A new one
                // is created only when none is found.
                GrafcetAndFork and = operators.OfType<GrafcetAndFork>().SingleOrDefault();

                if (and == null)
                {
                    // The fork is placed after the last operator already linked to the transition,
                    // or right after the transition when there are none. The cast requires that
                    // operator to have a single output.
                    IGrafcetSingleOutputElement forkPredecessor = (IGrafcetSingleOutputElement)operators.LastOrDefault() ?? transition;
                    and = new GrafcetAndFork();
                    Pou.Elements.Add(and);

                    // The predecessor's current target moves under the new fork. This cast
                    // requires that target to be a step, so T -> S1 becomes T -> AND -> S1.
                    and.To.Add(forkPredecessor.To);
                    ((GrafcetNodeStep)forkPredecessor.To).From = and;

                    forkPredecessor.To = and;
                    and.From = forkPredecessor;
                }

                // A step with no incoming link takes the fork directly as its predecessor.
                if (step.From == null)
                {
                    step.From = and;
                    and.To.Add(step);
                }
                else
                {
                    // A step that already has a predecessor gets an OR junction that merges that
                    // predecessor with the new fork, so P -> S becomes {P, AND} -> OR -> S.
                    GrafcetOrJunction or = new GrafcetOrJunction();
                    Pou.Elements.Add(or);

                    and.To.Add(or);
                    or.From.Add(and);
                    or.From.Add(step.From);

                    // The old predecessor is repointed to the junction. For a multiple-output
                    // predecessor, the step is swapped for the junction in its output list.
                    if (step.From is IGrafcetSingleOutputElement)
                    {
                        ((IGrafcetSingleOutputElement)step.From).To = or;
                    }
                    else
                    {
                        ((IGrafcetMultipleOutputsElement)step.From).To.Remove(step);
                        ((IGrafcetMultipleOutputsElement)step.From).To.Add(or);
                    }

                    step.From = or;
                    or.To = step;
                }

                GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
            }
            CallEndDrawAction(transition, true);
        }

        /// <summary>
        /// Adds a link to the Grafcet Pou between a GrafcetNodeStep and a GrafcetAndJunction
        /// </summary>
        /// <param name="source">source element</param>
        /// <param name="destination">destination element</param>
        /// <exception cref="ArgumentNullException">If source is null</exception>
        /// <exception cref="ArgumentNullException">If destination is null</exception>
        public void AddLinkStep(GrafcetNodeStep source, GrafcetAndJunction destination)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new System.ArgumentNullException("destination");
            }

            // No draw-action bracket or transaction is opened here. Both happen inside the
            // delegated call once a transition is found.
            if (CanLinkStep(source, destination))
            {
                // Transitions are looked up from the AND junction, and the first one found becomes
                // the real target. If none is found, the call does nothing.
                IList<IGrafcetElement> operators = GrafcetHelper.FindElementsTo(destination, GrafcetElementType.GrafcetTransition, true);

                if (operators.Any())
                {
                    AddLinkStep(source, operators.First() as GrafcetTransition);
                }
            }            
        }

        /// <summary>
        /// Adds a link to the Grafcet Pou between a GrafcetNodeStep and a GrafcetOrJunction
        /// </summary>
        /// <param name="source">source element</param>
        /// <param name="destination">destination element</param>
        /// <exception cref="ArgumentNullException">If source is null</exception>
        /// <exception cref="ArgumentNullException">If destination is null</exception>
        public void AddLinkStep(GrafcetNodeStep source, GrafcetOrJunction destination)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new System.ArgumentNullException("destination");
            }

            if (CanLinkStep(source, destination))
            {
                // Steps are looked up from the OR junction, and the link is redirected to the
                // first one found. If the list is empty, nothing changes.
                IList<IGrafcetElement> stepsFrom = GrafcetHelper.FindElementsTo(destination, GrafcetElementType.GrafcetNodeStep, true);

                if (stepsFrom.Any())
                {
                    AddLinkStep(source, stepsFrom.First() as GrafcetNodeStep);
                }
            }
        }
    
        /// <summary>
        /// Adds a link to the Grafcet Pou between a GrafcetOrFork and a GrafcetNodeStep
        /// </summary>
        /// <param name="source">source element</param>
        /// <param name="destination">destination element</param>
        /// <exception cref="ArgumentNullException">If source is null</exception>
        /// <exception cref="ArgumentNullException">If destination is null</exception>
        public void AddLink(GrafcetOrFork source, GrafcetNodeStep destination)
        {
            if (source == null)
            {
                throw new System.ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new System.ArgumentNullException("destination");
            }
                                 
            if (CanLink(source, destination))
            {
                // The fork itself can't be a link source, so the first step returned by
                // FindElementsFrom for the fork becomes the real source of the link to the
                // destination step.
                IList<IGrafcetElement> stepsFrom = GrafcetHelper.FindElementsFrom(source, GrafcetElementType.GrafcetNodeStep, true);
                if (stepsFrom.Any())
                {
                    // If the search found no step, this call is skipped and the graph is left as
                    // it was.
                    AddLinkStep(stepsFrom.First() as GrafcetNodeStep, destination);
                }
            }
        }
    }
}
