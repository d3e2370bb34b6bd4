/*
 * Links two Grafcet steps by inserting a transition between them and, where either step already
 * has a connection, by adding or reusing an OR fork on the source side or an OR junction on the
 * destination side. The change is wrapped in a GrafcetControllerChanges transaction that receives
 * a snapshot of the POU elements before and after. Draw start and end actions bracket the whole
 * operation, whether or not CanLinkStep allows the link.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        /// <summary>
        /// Wires source to destination through a new transition, choosing one of three paths from
        /// whether source already has an outgoing element and destination already has an incoming
        /// one; the destination-side path can run after the source-side path and reuses its
        /// transition.
        /// </summary>
        public void AddLinkStep(GrafcetNodeStep source, GrafcetNodeStep destination)
        {
            #region Guards
            if (source == null)
                throw new System.ArgumentNullException("source");

            if (destination == null)
                throw new System.ArgumentNullException("destination");
            #endregion

            // Runs before the CanLinkStep check, so the paired CallEndDrawAction at the end also
            // runs when the link is refused.
            CallStartDrawAction(source);
            if (CanLinkStep(source, destination))
            {
                // Passes a copy of the element list, taken before any change, together with the
                // POU id and the localized change label.
                GrafcetControllerChanges.BeginGrafcetTransaction(this.Pou.Elements.ToList(), Pou.Id, LocalizationResources.GrafcetControllerChangesAddLink);
                GrafcetTransition transition = null;

                // True when source has no outgoing element yet; true for the next flag when
                // destination has no incoming element yet.
                var sourceFreeInput = source.To == null;
                var destinationFreeOutput = destination.From == null;

                // 2 NonUSED Elements Link together :
                if (sourceFreeInput && destinationFreeOutput)
                {
                    // Example: source at row 5, column 2 and destination at row 3 gives a
                    // transition at (5, 2); source at row 1 and destination at row 3, column 4
                    // gives (1, 4).
                    if (source.Row >= destination.Row)
                    {
                        transition = CreateTransition(source.Row, source.Column);
                    }
                    else
                    {
                        transition = CreateTransition(source.Row, destination.Column);
                    }

                    transition.From = source;
                    transition.To = destination;

                    CreateController(transition, autoColumn: true);
                    this.Pou.Elements.Add(transition);

                    source.To = transition;
                    destination.From = transition;
                }
                // Create a direct link :
                else if (!sourceFreeInput)
                {
                    // Source already has an output, so the new transition must branch off an OR
                    // fork, either an existing one or one inserted here.
                    var operators = GrafcetHelper.GetOperatorsLinkedTo(source);
                    var selectedOperator = operators.OfType<GrafcetOrFork>().FirstOrDefault();

                    // The transition's To is left unset when destination already has an input; the
                    // junction branch below then sets it.
                    transition = CreateTransition(source.Row, destination.Column);
                    CreateController(transition, autoColumn: true);
                    this.Pou.Elements.Add(transition);

                    if (destinationFreeOutput)
                        transition.To = destination;

                    if (selectedOperator == null)
                    {
                        // The fork is attached after the last operator found, or straight after
                        // source if there is none.
                        var lastOutput = operators.LastOrDefault() as IGrafcetSingleOutputElement ?? source;
                        var fork = new GrafcetOrFork { From = lastOutput };
                        this.Pou.Elements.Add(fork);

                        transition.From = fork;
                        if (destinationFreeOutput)
                            destination.From = transition;

                        // The element previously after lastOutput becomes the fork's first branch
                        // and is cast to GrafcetTransition so its From can be repointed; the new
                        // transition becomes the second branch.
                        fork.To.Add(lastOutput.To);
                        ((GrafcetTransition)lastOutput.To).From = fork;
                        fork.To.Add(transition);

                        lastOutput.To = fork;
                    }
                    else
                    {
                        transition.From = selectedOperator;
                        if (destinationFreeOutput)
                            destination.From = transition;
                        selectedOperator.To.Add(transition);
                    }
                }
                // Link step to operator :
                if(!destinationFreeOutput)
                {
                    // Destination already has an input, so both incoming paths must merge through
                    // an OR junction.
                    var operators = GrafcetHelper.GetOperatorsLinkedFrom(destination);
                    var selectedOperator = operators.OfType<GrafcetOrJunction>().FirstOrDefault();

                    // Only when source had no output; otherwise the transition created in the fork
                    // branch above is reused.
                    if (sourceFreeInput)
                    {
                        transition = CreateTransition(source.Row, source.Column);
                        transition.From = source;
                        CreateController(transition, autoColumn: true);
                        this.Pou.Elements.Add(transition);

                        source.To = transition;
                    }

                    if (selectedOperator == null)
                    {
                        var junction = new GrafcetOrJunction { To = destination};
                        this.Pou.Elements.Add(junction);

                        // The old predecessor of destination becomes the junction's first input
                        // and is rewired to point at the junction instead of destination.
                        junction.From.Add(destination.From);
                        if (destination.From is IGrafcetSingleOutputElement)
                            ((IGrafcetSingleOutputElement)destination.From).To = junction;
                        else
                        {
                            ((IGrafcetMultipleOutputsElement)destination.From).To.Remove(destination);
                            ((IGrafcetMultipleOutputsElement)destination.From).To.Add(junction);
                        }
                        transition.To = junction;

                        junction.From.Add(transition);
                        destination.From = junction;
                    }
                    else
                    {
                        transition.To = selectedOperator;
                        selectedOperator.From.Add(transition);
                    }
                }

                // Applied to whichever transition the chosen path created, at the row and column
                // it was created with.
                UpdateTransitionLocation(transition, transition.Row, transition.Column);

                GrafcetControllerChanges.EndGrafcetTransaction(this.Pou.Elements.ToList(), Pou.Id);
            }
            CallEndDrawAction(source, true);
        }
    }
}
