/*
 * Pastes Grafcet elements from the clipboard into this POU at a target cell and renumbers or
 * replaces the steps they land on. The current element list is deep-copied through a binary
 * serialization round trip, pasted elements are merged into that copy, and the copy is then
 * installed as the POU's elements. Links to replaced steps are restored afterwards, and
 * transitions or operators left without a required input or output are removed. Everything runs
 * inside one Grafcet change transaction opened before the copy and closed after validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Clipboard;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Unit;
using JaldeMex.Automation.SoMachineBasic.Business.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.NewProgramModel.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.NewProgramViewModel.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        #region Methods

        #region Elements

                    #region Internal Method

        /// <summary>
        ///     Pastes the elements.
        /// </summary>
        /// <param name="row">Row index.</param>
        /// <param name="column">Column index.</param>
        /// <returns>The pasted elements or null if impossible.</returns>
        public IEnumerable<GrafcetNodeStep> PasteElements(int row, int column)
        {
            // Returns null both when pasting is not allowed here and when the clipboard holds
            // something else. An empty list means there were elements but no steps.
            if (!CanPaste(row, column)) { return null; }

            var clipboardType = ClipboardHelper<object>.GetClipboardType();
            if (clipboardType != typeof(List<IGrafcetElement>)) { return null; }
            var elements = ClipboardHelper<List<IGrafcetElement>>.GetXmlDataFromClipboard();
            // Steps are sorted by step number so that new numbers are handed out in the same
            // relative order.
            var pastedSteps = elements.OfType<GrafcetNodeStep>().OrderBy(e => e.StepIlLadderPou.StepNumber).ToList();
            if (!pastedSteps.Any()) { return pastedSteps; }

            // The description is plural when more than one element, of any kind, is on the
            // clipboard.
            GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), (Guid) Pou.Id, elements.Count > 1 ? LocalizationResources.GrafcetControllerChangesPastSteps : LocalizationResources.GrafcetControllerChangesPastStep);

            // The top-left step (lowest row, then lowest column) is the anchor placed at the
            // target cell. For example, an anchor at (2,3) pasted at (5,1) gives offsets +3 and
            // -2, so a step at (4,3) lands at (7,1).
            var firstPastedStep = pastedSteps.OrderBy(e => e.Row).ThenBy(e => e.Column).First();
            var rowOffset = row - firstPastedStep.Row;
            var columnOffset = column - firstPastedStep.Column;

            List<IGrafcetElement> copyPou = null;

            // Serializing and deserializing the list gives a working copy with new object
            // instances. Merging happens on the copy, and the live element list is only swapped
            // once the copy is complete.
            using (var ms = new System.IO.MemoryStream())
            {
                var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                bf.Serialize(ms, Pou.Elements.ToList());
                var bytes = ms.ToArray();

                using (var ms2 = new System.IO.MemoryStream())
                {
                    var bf2 = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // Write the byte array to the other memory stream.
                    ms2.Write(bytes, 0, bytes.Length);
                    ms2.Seek(0, System.IO.SeekOrigin.Begin);

                    copyPou = (List<IGrafcetElement>)bf2.Deserialize(ms2);
                }
            }
            
            // Starts empty and collects only the numbers assigned during this paste. They are
            // passed to GrafcetHelper to pick the next number.
            var stepNumbers = new List<int>();

            // Each pair is (source, target) for a link to rebuild once the copy has become the
            // POU's element list.
            var transitionsToBeRelinked = new List<Tuple<IGrafcetElement, IGrafcetElement>>();

            var orderMap = new Dictionary<GrafcetElementType, int>
            {
                {GrafcetElementType.StepTransition, 0},
                {GrafcetElementType.TransitionStep, 1},
                {GrafcetElementType.AndTransition, 2},
                {GrafcetElementType.OrTransition, 3},
                {GrafcetElementType.AndStep, 4},
                {GrafcetElementType.OrStep, 5}
            };

            // Non-step elements are processed in a fixed order by type, with plain transitions
            // first and step-side operators last. The dictionary indexer throws for any element
            // type that has no entry here.
            elements = elements.Where(e => !(e is GrafcetNodeStep)).OrderBy( e => orderMap[e.ElementType] ).ToList();

            // Steps are left out here and are handled in the loop further below.
            foreach (var e in elements)
            {
                var isOperator = true;
                var transition = e as GrafcetTransition;
                if (transition != null)
                {
                    transition.Row += rowOffset;
                    transition.Column += columnOffset;
                    // A pasted transition is kept only if it is still attached on at least one
                    // side. Unlike steps, its cell is not checked here.
                    isOperator = transition.From != null || transition.To != null;
                }
                else
                {
                    var op1 = e as IGrafcetSingleInputElement;

                    if (op1 != null)
                    {
                        // Single-input elements are assumed to also have multiple outputs. The
                        // cast throws if an element implements only the first interface.
                        var op1out = (IGrafcetMultipleOutputsElement) e;

                        // special case: steps, the pasted operator only has one output
                        if (op1out.To.Count == 1)
                        {
                            // With only one output the operator is not a real divergence. Its
                            // target is wired straight to the operator's input, and the operator
                            // is dropped.
                            var input = op1out.To.First();

                            SetOrReplaceFrom(input, op1.From, e);
                            SetOrReplaceTo(op1.From, input);

                            op1out.To.Remove(input);

                            op1.From = null;
                            isOperator = false;
                        }
                    }
                    else
                    {
                        // Any element that is neither a transition nor single-input must be a
                        // multiple-input, single-output element. Otherwise these casts throw.
                        var op2 = (IGrafcetMultipleInputsElement) e;
                        var op2out = (IGrafcetSingleOutputElement) e;

                        // special case: potential steps as well, the pasted operator only has one input
                        if (op2.From.Count == 1)
                        {
                            var input = op2.From.First();

                            // This mirrors the single-output case. A convergence with a single
                            // input is bypassed, its input is linked to its output, and the
                            // operator is discarded.
                            SetOrReplaceTo(input, op2out.To, e);
                            SetOrReplaceFrom(op2out.To, input);

                            op2.From.Remove(input);

                            op2out.To = null;
                            isOperator = false;
                        }
                    }
                }

                if (isOperator)
                {
                    copyPou.Add(e);
                }
            }

            // Steps are shifted by the same offsets as the anchor, so the pasted block keeps its
            // shape.
            foreach (var pastedStep in pastedSteps)
            {
                pastedStep.Row += rowOffset;
                pastedStep.Column += columnOffset;

                if (IsCellFree(pastedStep.Row, pastedStep.Column))
                {
                    copyPou.Add(pastedStep);
                    // A free cell receives a new step number. If the helper returns none, the step
                    // keeps the number it had when it was copied.
                    var availableStepNumber = GrafcetHelper.GetFirstAvailableStep(stepNumbers);
                    if (availableStepNumber != null)
                    {
                        stepNumbers.Add(availableStepNumber.Value);
                        pastedStep.StepIlLadderPou.StepNumber = availableStepNumber.Value;
                        pastedStep.StepIlLadderPou.PouIndex = pastedStep.StepIlLadderPou.StepNumber;
                    }
                }
                else
                {
                    // An occupied cell is assumed to hold a step in the copy, and First throws
                    // otherwise. The pasted step takes over that step's number and POU index.
                    var replacedElement = copyPou.OfType<GrafcetNodeStep>().First(e => e.Row == pastedStep.Row && e.Column == pastedStep.Column);
                    pastedStep.StepIlLadderPou.StepNumber = replacedElement.StepIlLadderPou.StepNumber;
                    pastedStep.StepIlLadderPou.PouIndex = pastedStep.StepIlLadderPou.StepNumber;
                    // If the pasted step has no input of its own, the replaced step's predecessor
                    // is queued to be linked to it.
                    if (pastedStep.From == null && replacedElement.From != null)
                    {
                        var ancestor = copyPou.FirstOrDefault(e => e.Id == replacedElement.From.Id);
                        transitionsToBeRelinked.Add(new Tuple<IGrafcetElement, IGrafcetElement>(ancestor, pastedStep));
                    }

                    if (pastedStep.To == null && replacedElement.To != null)
                    {
                        var descendant = copyPou.FirstOrDefault(e => e.Id == replacedElement.To.Id);
                        transitionsToBeRelinked.Add(new Tuple<IGrafcetElement, IGrafcetElement>(pastedStep, descendant));
                    }

                    // The replaced step is detached from its neighbours in the copy so that they
                    // no longer refer to an element about to leave the list.
                    if (replacedElement.From != null)
                    {
                        var input = copyPou.FirstOrDefault(e => e.Id == replacedElement.From.Id);
                        SetOrReplaceTo(input, null, replacedElement);
                        replacedElement.From = null;
                    }

                    if (replacedElement.To != null)
                    {
                        var output = copyPou.FirstOrDefault(e => e.Id == replacedElement.To.Id);
                        SetOrReplaceFrom(output, null, replacedElement);
                        replacedElement.To = null;
                    }

                    copyPou.Remove(replacedElement);
                    copyPou.Add(pastedStep);
                }
            }

            // The queued links are applied only after this swap, because they refer to objects in
            // the copy.
            ReplacePouElements(copyPou);

            foreach (var t in transitionsToBeRelinked)
            {
                // Both directions are set so that source.To and target.From agree.
                SetOrReplaceTo(t.Item1, t.Item2);

                SetOrReplaceFrom(t.Item2, t.Item1);
            }

            // remove dangling transitions, operators obviously
            foreach (var e in Pou.Elements.Where(e => !(e is GrafcetNodeStep)).ToList())
            {
                // An earlier removal in this loop may already have taken this element out, so it
                // is skipped.
                if (Pou.Elements.Contains(e))
                {
                    var transition = e as GrafcetTransition;
                    if (transition != null)
                    {
                        if (transition.From == null || transition.To == null)
                        {
                            RemoveTransition(transition);
                        }
                    }
                    else
                    {
                        var op1 = e as IGrafcetSingleInputElement;

                        if (op1 != null)
                        {
                            var op1out = (IGrafcetMultipleOutputsElement)e;

                            // A divergence needs an input and at least one output. If either is
                            // missing, it is removed.
                            if (op1.From == null || op1out.To.Count == 0)
                            {
                                RemoveOperator(e);
                            }
                        }
                        else
                        {
                            var op2 = (IGrafcetMultipleInputsElement)e;
                            var op2out = (IGrafcetSingleOutputElement)e;

                            if (op2out.To == null || op2.From.Count == 0)
                            {
                                RemoveOperator(e);
                            }
                        }
                    }
                }
            }

            // Program-wide validation runs before the Grafcet-specific validation and before the
            // transaction is closed, so the recorded end state comes after validation.
            _programValidationService.UpdateProgramValidation();
            _programValidationService.ValidationProgram(Controllers.Program.ValidationTypes.LabelOrSubroutine | Controllers.Program.ValidationTypes.PouAndRung);

            ValidateAllGrafcetController();

            GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), (Guid) Pou.Id);

            // Returns the pasted step objects with their final positions and step numbers.
            return pastedSteps;
        }

        #endregion

        #endregion

        #endregion
    }
}
