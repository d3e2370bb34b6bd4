namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;

    public partial class GrafcetController : PouController
    {
        #region Methods

        /// <summary>
        ///     Set the source element connected to the from element.
        ///     If source can have multiple from elements replaceElement is replaced by fromElement.
        /// </summary>
        /// <param name="source"> Source element.</param>
        /// <param name="newFromElement">The new from element.</param>
        /// <param name="replacedElement">The element to be replaced.</param>
        private void SetOrReplaceFrom(IGrafcetElement source, IGrafcetElement newFromElement, IGrafcetElement replacedElement)
        {
            if (source != null)
            {
                var grafcetNodeSingleInput = source as IGrafcetSingleInputElement;
                if (grafcetNodeSingleInput != null)
                {
                    // A single-input element has only one link, so the new element overwrites it
                    // and replacedElement is ignored.
                    grafcetNodeSingleInput.From = newFromElement;
                }
                else
                {
                    // Any source that is not single-input is cast to multiple-input; an element of
                    // another kind throws InvalidCastException.
                    var grafcetNodeMultipleInputs = (IGrafcetMultipleInputsElement)source;

                    // Removing before adding replaces one incoming link, and a null replaced
                    // element makes this a plain add.
                    if (replacedElement != null)
                    {
                        grafcetNodeMultipleInputs.From.Remove(replacedElement);
                    }

                    if (newFromElement != null)
                    {
                        grafcetNodeMultipleInputs.From.Add(newFromElement);
                    }
                }
            }
        }

        /// <summary>
        ///     Remove the links of the source element from the end to the start of it.
        ///     The links from the end removed starting from the source to destination.
        /// </summary>
        /// <param name="source">The source element</param>
        private void RemoveTo(IGrafcetElement source)
        {
            var grafcetSingleOutputElement = source as IGrafcetSingleOutputElement;
            if (grafcetSingleOutputElement != null)
            {
                var grafcetSingleInputElement = source.To as IGrafcetSingleInputElement;
                if (grafcetSingleInputElement != null)
                {
                    grafcetSingleOutputElement.To = null;
                    grafcetSingleInputElement.From = null;
                    // Each neighbour is refreshed after its link is cleared so its displayed link
                    // follows the model.
                    this.UpdateGrafcetElementLink(grafcetSingleInputElement);
                }
                else
                {
                    // If To is not single-input it must be multiple-input; a null To fails the
                    // cast check here and throws on the access below.
                    var grafcetNodeTo = (IGrafcetMultipleInputsElement)source.To;

                    grafcetSingleOutputElement.To = null;
                    // Only this source is taken out of the target's From list, so the target's
                    // other incoming links stay.
                    grafcetNodeTo.From.Remove(source);
                    this.UpdateGrafcetElementLink(grafcetNodeTo);
                }
            }
            else
            {
                var grafcetMultipleOutputsElement = (IGrafcetMultipleOutputsElement)source;

                // The list is copied because entries are removed from To while it is being walked.
                foreach (var element in grafcetMultipleOutputsElement.To.ToList())
                {
                    grafcetMultipleOutputsElement.To.Remove(element);

                    var grafcetSingleInputElement = element as IGrafcetSingleInputElement;
                    if (grafcetSingleInputElement != null)
                    {
                        grafcetSingleInputElement.From = null;
                        this.UpdateGrafcetElementLink(grafcetSingleInputElement);
                    }
                    else
                    {
                        var grafcetMultipleInputsElement = (IGrafcetMultipleInputsElement)element;
                        grafcetMultipleInputsElement.From.Remove(source);
                        this.UpdateGrafcetElementLink(grafcetMultipleInputsElement);
                    }
                }
            }
        }

        /// <summary>
        ///     Removes the links of the source element from the start to the end of it.
        ///     The links from the source removed starting from the destination to source.
        /// </summary>
        /// <param name="source">The source element.</param>
        private void RemoveFrom(IGrafcetElement source)
        {
            var grafcetSingleInputElement = source as IGrafcetSingleInputElement;
            if (grafcetSingleInputElement != null)
            {
                var grafcetSingleOutputElement = source.From as IGrafcetSingleOutputElement;
                if (grafcetSingleOutputElement != null)
                {
                    grafcetSingleInputElement.From = null;
                    grafcetSingleOutputElement.To = null;
                    this.UpdateGrafcetElementLink(grafcetSingleOutputElement);
                }
                else
                {
                    // If From is not single-output it must be multiple-output; a null From fails
                    // the cast and throws.
                    var grafcetNodeFrom = (IGrafcetMultipleOutputsElement)source.From;

                    grafcetSingleInputElement.From = null;
                    grafcetNodeFrom.To.Remove(source);
                    this.UpdateGrafcetElementLink(grafcetNodeFrom);
                }
            }
            else
            {
                var grafcetMultipleInputsElement = (IGrafcetMultipleInputsElement)source;

                // From is walked directly without a copy; only the neighbours' To lists change
                // inside the loop, and From is cleared once at the end.
                foreach (var element in grafcetMultipleInputsElement.From)
                {
                    var grafcetSingleOutputElement = element as IGrafcetSingleOutputElement;
                    if (grafcetSingleOutputElement != null)
                    {
                        grafcetSingleOutputElement.To = null;
                        this.UpdateGrafcetElementLink(grafcetSingleOutputElement);
                    }
                    else
                    {
                        var grafcetMultipleOutputsElement = (IGrafcetMultipleOutputsElement)element;
                        grafcetMultipleOutputsElement.To.Remove(source);
                        this.UpdateGrafcetElementLink(grafcetMultipleOutputsElement);
                    }
                }

                // The list is cleared after the loop because removing inside the foreach would
                // invalidate the enumeration.
                grafcetMultipleInputsElement.From.Clear();
            }
        }

        /// <summary>
        ///     Gets if the cell defined by Row-Column does not contains any element defined in the Pou.
        /// </summary>
        /// <param name="row">The row index.</param>
        /// <param name="column">The column index. </param>
        /// <returns>
        ///     Returns TRUE if the cell does not contains any element. FALSE if there is at least an element.
        /// </returns>
        private bool IsCellFree(int row, int column)
        {
            // Only steps count as occupying a cell; transitions and other elements on the same row
            // and column do not make it busy.
            return !this.Pou.Elements.OfType<GrafcetNodeStep>().Any(s => s.Row == row && s.Column == column);
        }

        /// <summary>
        ///     Gets if source element and destination element are connected.
        /// </summary>
        /// <param name="source">The source element.</param>
        /// <param name="destination">The destination element.</param>
        /// <returns>
        ///     <c>true</c> if source element and destination element are connected; otherwise, <c>false</c>.
        /// </returns>
        private bool AreConnected(GrafcetNodeStep source, IGrafcetElement destination)
        {
            // A step with no outgoing link is never connected. Otherwise the element must be
            // reachable from the step's next element when searching for the destination's type.
            return source.To != null && source.To.FindElementsTo(destination.ElementType, true).Contains(destination);
        }

        /// <summary>
        ///     Calls the start draw action.
        /// </summary>
        /// <param name="grafcetElement">The grafcet element.</param>
        private void CallStartDrawAction(IGrafcetElement grafcetElement)
        {
            // The handler is checked for null so an action with no subscribers raises nothing.
            if (this.bgq != null)
            {
                this.bgq(this, new GrafcetElementActionEventArgs(grafcetElement));
            }
        }

        /// <summary>
        ///     Calls the end draw action.
        /// </summary>
        /// <param name="grafcetElement">The grafcet element.</param>
        /// <param name="doValidation">Specifies if a grafcet validation is required.</param>
        private void CallEndDrawAction(IGrafcetElement grafcetElement, bool doValidation)
        {
            if (this.bgr != null)
            {
                this.bgr(this, new GrafcetElementActionEventArgs(grafcetElement));
            }

            // We validate after deleting (required because when delete, first the element is removed
            // and after this, the controller is notified to validate. When moving an element
            // is required to validate.
            if (doValidation)
            {
                // Validation runs after the end notification, so subscribers have finished with
                // the element before the grafcet is checked.
                this.ValidateGrafcetController();
            }
        }

        /// <summary>
        ///     Generates the IL code for all the Grafcet steps.
        /// </summary>
        public void GenerateAllGrafcetStepsIlCode()
        {
            // Compiled output and label indexes are reset first so a rerun never appends to
            // earlier instructions or keeps a stale label; CompiledInstructions.Add would
            // otherwise throw on a duplicate step id.
            this.InvalidatePreviousCompilation();

            // All transitions must be compiled before any step, because each step copies the
            // transition code stored under its own id and throws if it is missing.
            foreach (var grafcetNodeTransition in this.Pou.GetElementsOfType<GrafcetTransition>())
            {
                this.GenerateTransitionNodeIlCode(grafcetNodeTransition);
            }

            foreach (var grafcetNodeStep in this.Pou.GetElementsOfType<GrafcetNodeStep>())
            {
                this.GenerateStepNodeIlCode(grafcetNodeStep);
            }
        }

        /// <summary>
        ///     Clear all compiled instructions collection.
        /// </summary>
        private void InvalidatePreviousCompilation()
        {
            foreach (var grafcetTransition in this.Pou.GetElementsOfType<GrafcetTransition>())
            {
                grafcetTransition.LabelIndex = null;
                grafcetTransition.CompiledInstructions.Clear();
            }

            foreach (var grafcetNodeStep in this.Pou.GetElementsOfType<GrafcetNodeStep>())
            {
                grafcetNodeStep.CompiledInstructions.Clear();
            }
        }

        private void GenerateStepNodeIlCode(GrafcetNodeStep grafcetNodeStep)
        {
            grafcetNodeStep.CompiledInstructions.AddRange(this.GetStepNodeIlCode(grafcetNodeStep));
            grafcetNodeStep.CompiledInstructions.AddRange(this.GetAllTransitionIlCodeFromNodeStep(grafcetNodeStep));
        }

        /// <summary>
        ///     Gets an <see cref="IEnumerable{String}" />   containing the generated IL code of the <see cref="GrafcetNodeStep" />.
        /// </summary>
        /// <param name="grafcetNodeStep">The grafcet node step.</param>
        private IEnumerable<string> GetStepNodeIlCode(GrafcetNodeStep grafcetNodeStep)
        {
            var result = new List<string>();

            // The header holds a marker (one for initial steps, one for the others), the step
            // number, then the row and column. For example, a non-initial step 3 at row 2, column
            // 5 gives "-*- 3 2 5".
            string stepIlcode = grafcetNodeStep.IsInitialStep
                                    ? string.Format(
                                        "{0} {1} {2} {3}",
                                        "=*=",
                                        grafcetNodeStep.StepIlLadderPou.StepNumber,
                                        grafcetNodeStep.Row,
                                        grafcetNodeStep.Column)
                                    : string.Format(
                                        "{0} {1} {2} {3}",
                                        "-*-",
                                        grafcetNodeStep.StepIlLadderPou.StepNumber,
                                        grafcetNodeStep.Row,
                                        grafcetNodeStep.Column);


            // Generate always automatic code, also if no user code (it is needed to handle automatic steps)
            result.AddRange(this.GenerateGrafcetStepAutomaticCode(stepIlcode));

            // Generate only if RUNG not empty, otherwise not generate (to not add NOP)
            result.AddRange(this.GenerateGrafcetStepUserCode(grafcetNodeStep, null));

            return result;
        }

        private IEnumerable<string> GenerateGrafcetStepUserCode(GrafcetNodeStep grafcetNodeStep, string stepIlcode)
        {
            var result = new List<string>();
            var transitionCodes = new List<string>();

            // Add step user code only if nonempty
            foreach (var rung in grafcetNodeStep.StepIlLadderPou.RungEntities)
            {
                transitionCodes.AddRange(
                    rung.InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine)).Select(i => i.InstructionLine));
            }

            // A step with no user instruction lines adds nothing, so empty rungs never produce
            // extra code.
            if (!transitionCodes.Any())
            {
                return result;
            }

            if (!string.IsNullOrEmpty(stepIlcode))
            {
                result.Add(stepIlcode);
            }

            result.AddRange(transitionCodes);
            
            return result;
        }

        private IEnumerable<string> GenerateGrafcetStepAutomaticCode(string stepIlcode)
        {
            // The automatic code always carries the step header even without user code, so every
            // step, including automatic ones, appears in the output.
            return new List<string>
                       {
                           stepIlcode, "LD" + " 1", "NOP"
                       };
        }

        private IEnumerable<string> GetAllTransitionIlCodeFromNodeStep(GrafcetNodeStep grafcetNodeStep)
        {
            var result = new List<string>();
            // Transitions are read in column order, so a step with several outgoing transitions
            // emits their code left to right.
            var grafcetNodeTransitionNodeTransitions = grafcetNodeStep.FindElementsTo(GrafcetElementType.Transition, true).OfType<GrafcetTransition>().OrderBy(t => t.Column);

            foreach (var grafcetNodeTransition in grafcetNodeTransitionNodeTransitions)
            {
                if (grafcetNodeTransition.CompiledInstructions.ContainsKey(grafcetNodeStep.Id))
                {
                    result.AddRange(grafcetNodeTransition.CompiledInstructions[grafcetNodeStep.Id]);
                }
                else
                {
                    // Reaching this means the transitions were not generated before the step, or
                    // the step is not among that transition's preceding steps.
                    throw new InvalidOperationException("The transition code is not generated");
                }
            }

            return result;
        }

        private void GenerateTransitionNodeIlCode(GrafcetTransition grafcetNodeTransition)
        {
            var previousSteps = grafcetNodeTransition.FindElementsFrom(GrafcetElementType.Step, true)
                                                     .OfType<GrafcetNodeStep>()
                                                     .OrderBy(s => s.StepIlLadderPou.StepNumber).ToList();

            // A transition fed by several steps gets one jump label. Only the lowest-numbered step
            // holds the full body with the label declaration; every other step just jumps to that
            // label.
            if (previousSteps.Count > 1)
            {
                // The label index comes from the validation service, so it must be assigned before
                // any instruction that reads LabelIndex.Value.
                grafcetNodeTransition.LabelIndex = ServiceLocator.Current.GetInstance<IValidationService>().GetFirstAvailableLabelIndexForGrafcet();
                this.GenerateTransitionIlCodeFromOneStep(grafcetNodeTransition, previousSteps.First(), true);

                // The first step already has its full code, so it is dropped and only the
                // remaining steps get jump-only code.
                previousSteps.RemoveAt(0);

                this.GenerateTransitionIlCodeFromMultipleStep(grafcetNodeTransition, previousSteps);
            }
            else
            {
                // First() throws when the transition has no preceding step, so every transition is
                // expected to have at least one.
                this.GenerateTransitionIlCodeFromOneStep(grafcetNodeTransition, previousSteps.First(), false);
            }
        }

        private void GenerateTransitionIlCodeFromOneStep(GrafcetTransition grafcetNodeTransition, GrafcetNodeStep grafcetNodeStep, bool addLabelDefinition)
        {
            var instructions = new List<string>();
            var generateEndBlock = false;

            instructions.Add(GenerateTransitionPositionCode(grafcetNodeTransition.Row, grafcetNodeTransition.Column));

            if (addLabelDefinition)
            {
                // The jump to the label comes before its declaration, so the step that owns the
                // full body reaches the shared code the same way as the other steps.
                instructions.Add(GenerateJumpLabelTransitionCode(grafcetNodeTransition.LabelIndex.Value));
                instructions.Add(GenerateLabelDeclarationTransitionCode(grafcetNodeTransition.LabelIndex.Value));
            }

            instructions.AddRange(this.GenerateGrafcetTransitionUserCode(grafcetNodeTransition));

            // Step: Remove END instructions
            generateEndBlock = this.RemoveEndElementInstructions(instructions);

           
            // The position marker is written again so the automatic code is tied to the same row
            // and column as the user code.
            instructions.Add(GenerateTransitionPositionCode(grafcetNodeTransition.Row, grafcetNodeTransition.Column));
            instructions.AddRange(this.GenerateGrafcetTransitionAutomaticCode(grafcetNodeTransition));

            if (generateEndBlock)
            {
                instructions.Add("END_BLK");
            }

            // The code is keyed by the preceding step's id, which is where
            // GetAllTransitionIlCodeFromNodeStep looks it up.
            grafcetNodeTransition.CompiledInstructions.Add(grafcetNodeStep.Id, instructions);
        }

        private void GenerateTransitionIlCodeFromMultipleStep(GrafcetTransition grafcetNodeTransition, IEnumerable<GrafcetNodeStep> grafcetNodeSteps)
        {
            foreach (var grafcetNodeStep in grafcetNodeSteps)
            {
                var instructions = new List<string>(); 
                
                instructions.Add(GenerateTransitionPositionCode(grafcetNodeTransition.Row, grafcetNodeTransition.Column));
                instructions.Add(GenerateJumpLabelTransitionCode(grafcetNodeTransition.LabelIndex.Value));

                grafcetNodeTransition.CompiledInstructions.Add(grafcetNodeStep.Id, instructions);
            }
        }

        /// <summary>
        ///     return the transition code containing only the user code.
        /// </summary>
        /// <returns>an <see cref="IEnumerable{String}"/> that does not contains the automatic IL code</returns>
        private IEnumerable<string> GenerateGrafcetTransitionUserCode(GrafcetTransition grafcetNodeTransition)
        {
            // Only the first rung of the transition is read, and First() throws if the transition
            // has no rung.
            return grafcetNodeTransition.TransitionPou.RungEntities.First()
                                        .InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine))
                                        .Select(i => i.InstructionLine)
                                        .ToList();
        }

        #endregion
    }
}
