/*
 * Pastes Grafcet elements copied to the clipboard into a POU's chart at a chosen cell, inside a
 * change transaction opened and closed around the edit. The pasted steps are moved so the top-left
 * one lands on the target cell. They then go into a serialized deep copy of the current element
 * list, either in a free cell or in place of an existing step. Clipboard operators that carry a
 * single link are spliced into the existing chart rather than added. The copy replaces the POU's
 * elements, saved links are restored, operators and transitions left without required ends are
 * removed, and validation runs before the transaction closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using CommonServiceLocator = Microsoft.Practices.ServiceLocation.ServiceLocator;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    public partial class GrafcetController : PouController
    {
        /// <summary>
        /// Returns the pasted steps, or null when pasting is refused or the clipboard does not hold
        /// a List&lt;IGrafcetElement&gt;; an element list with no steps yields an empty sequence
        /// and changes nothing.
        /// </summary>
        public IEnumerable<GrafcetNodeStep> PasteElements(int row, int column)
        {
            if (CanPaste(row, column))
            {
                var type = ClipboardHelper.GetClipboardType();

                if (type == typeof(List<IGrafcetElement>))
                {
                    var pastedElements = ClipboardHelper.GetCloneXmlDataFromClipboard<List<IGrafcetElement>>();
                    // Ordering by clipboard step number makes free numbers get handed out in that
                    // order further down.
                    var pastedSteps = pastedElements.OfType<GrafcetNodeStep>().OrderBy(e => e.StepIlLadderPou.StepNumber).ToList();
                    if (pastedSteps.Any())
                    {
                        // The transaction records the element list before the edit and, at the
                        // end, after it; the label picks the plural text when the clipboard holds
                        // more than one element of any kind.
                        GrafcetControllerChanges.BeginGrafcetTransaction(Pou.Elements.ToList(), Pou.Id,
                        pastedElements.Count > 1 ? LocalizationResources.GrafcetControllerChangesPastSteps : LocalizationResources.GrafcetControllerChangesPastStep);

                        // The anchor is the topmost step, leftmost on ties, and every pasted step
                        // and transition moves by the same offset. Example: anchor at (2,1) pasted
                        // at (5,3) gives deltas (3,2), so a step at (4,1) goes to (7,3).
                        var anchorStep = pastedSteps.OrderBy(e => e.Row).ThenBy(e => e.Column).First();
                        var deltaRow = row - anchorStep.Row;
                        var deltaColumn = column - anchorStep.Column;

                        // Serializing and deserializing the current list gives a deep copy whose
                        // objects are separate from those in Pou.Elements, so edits below touch
                        // only the copy until ReplacePouElements installs it.
                        byte[] data;
                        using (var ms = new MemoryStream())
                        {
                            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                            formatter.Serialize(ms, Pou.Elements.ToList());
                            data = ms.ToArray();
                        }

                        List<IGrafcetElement> allElementsClone;
                        using (var ms = new MemoryStream())
                        {
                            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                            ms.Write(data, 0, data.Length);
                            ms.Seek(0, SeekOrigin.Begin);
                            allElementsClone = (List<IGrafcetElement>)formatter.Deserialize(ms);
                        }

                        // stepNumbers holds only numbers given to pasted steps in this call;
                        // elementsToReplace holds (from, to) pairs to link once the new element
                        // list is installed.
                        var stepNumbers = new List<int>();
                        var elementsToReplace = new List<Tuple<IGrafcetElement, IGrafcetElement>>();
                        // Every pasted element's type must be a key here, or the lookup throws.
                        // Sorting puts transitions before and/or and jump operators, and actions
                        // are left out of the next loop.
                        Dictionary<GrafcetElementType, int> orderMap = new Dictionary<GrafcetElementType, int>()
                            {
                                { GrafcetElementType.GrafcetStep, 0 },
                                { GrafcetElementType.GrafcetTransition, 1 },
                                { GrafcetElementType.GrafcetAndOperator, 2 },
                                { GrafcetElementType.GrafcetOrOperator, 3 },
                                { GrafcetElementType.GrafcetJumpOperator, 4 },
                                { GrafcetElementType.GrafcetAction, 5 }
                            };
                        pastedElements = pastedElements.OrderBy(e => orderMap[e.ElementType]).ToList();
                        foreach (var element in pastedElements.Where(e => e.ElementType != GrafcetElementType.GrafcetAction))
                        {
                            var isAddElement = true;
                            var transition = element as GrafcetTransition;
                            if (transition != null)
                            {
                                transition.Row += deltaRow;
                                transition.Column += deltaColumn;
                                // A transition is kept only if at least one of its ends was copied
                                // with it.
                                isAddElement = transition.From != null || transition.To != null;
                            }
                            else
                            {
                                var singleInput = element as IGrafcetSingleInputElement;
                                if (singleInput != null)
                                {
                                    // Single-input elements are cast to multiple-output without a
                                    // check, so each such element must implement both interfaces.
                                    var multiOutput = (IGrafcetMultipleOutputsElement)element;
                                    if (multiOutput.To.Count == 1)
                                    {
                                        // Then it is a paste link operation...
                                        var output = multiOutput.To.First();
                                        // With exactly one output this is a link paste. The
                                        // operator's input and output are joined directly, the
                                        // operator is detached from both, and it is not added.
                                        SetOrReplaceFrom(output, singleInput.From, element);
                                        SetOrReplaceTo(singleInput.From, output);
                                        multiOutput.To.Remove(output);
                                        singleInput.From = null;
                                        isAddElement = false;
                                    }
                                }
                                else
                                {
                                    // Every element in this branch must implement both the
                                    // multiple-input and single-output interfaces, or the casts
                                    // throw.
                                    var multiInput = (IGrafcetMultipleInputsElement)element;
                                    var singleOutput = (IGrafcetSingleOutputElement)element;
                                    if (multiInput.From.Count == 1)
                                    {
                                        // Then it is a paste link operation...
                                        var input = multiInput.From.First();
                                        // Mirror of the link paste above: the single input is
                                        // joined to the single output and the operator is dropped.
                                        SetOrReplaceTo(input, singleOutput.To, element);
                                        SetOrReplaceFrom(singleOutput.To, input);
                                        multiInput.From.Remove(input);
                                        singleOutput.To = null;
                                        isAddElement = false;
                                    }
                                }
                            }
                            if (isAddElement)
                                allElementsClone.Add(element);
                        }

                        foreach(var pastedStep in pastedSteps)
                        {
                            pastedStep.Row += deltaRow;
                            pastedStep.Column += deltaColumn;
                            // Paste in a free space
                            if (IsCellFree(pastedStep.Row, pastedStep.Column))
                            {
                                allElementsClone.Add(pastedStep);
                                // The numbers already given in this loop are passed in, and each
                                // new one is stored, so two pasted steps are not handed the same
                                // number by this call. If null comes back, the step keeps its
                                // clipboard number.
                                var freeStepNum = GrafcetHelper.GetFirstAvailableStep(stepNumbers);
                                if (freeStepNum != null)
                                {
                                    stepNumbers.Add(freeStepNum.Value);
                                    pastedStep.StepIlLadderPou.StepNumber = freeStepNum.Value;
                                    pastedStep.StepIlLadderPou.PouIndex = pastedStep.StepIlLadderPou.StepNumber;
                                }
                            }
                            else
                            {
                                // An occupied cell must hold a step in the copy, or First throws.
                                var replacedElement = allElementsClone.OfType<GrafcetNodeStep>().First(e => e.Row == pastedStep.Row && e.Column == pastedStep.Column);
                                // The pasted step takes over the replaced step's number, and
                                // PouIndex is set to match it.
                                pastedStep.StepIlLadderPou.StepNumber = replacedElement.StepIlLadderPou.StepNumber;
                                pastedStep.StepIlLadderPou.PouIndex = pastedStep.StepIlLadderPou.StepNumber;

                                // Replace something in this cell
                                if (pastedStep.From == null && replacedElement.From != null)
                                {
                                    var fromElement = allElementsClone.FirstOrDefault(e => e.Id == replacedElement.From.Id);
                                    elementsToReplace.Add(new Tuple<IGrafcetElement, IGrafcetElement>(fromElement,
                                        pastedStep));
                                }
                                if (pastedStep.To == null && replacedElement.To != null)
                                {
                                    var toElement = allElementsClone.FirstOrDefault(e => e.Id == replacedElement.To.Id);
                                    elementsToReplace.Add(new Tuple<IGrafcetElement, IGrafcetElement>(pastedStep,
                                        toElement));
                                }

                                //Disconnect the element getting replaced.	
                                //But first retrieve the connected elements, while deleting it.
                                if (replacedElement.From != null)
                                {
                                    var fromElement = allElementsClone.FirstOrDefault(e => e.Id == replacedElement.From.Id);
                                    SetOrReplaceTo(fromElement, null, replacedElement);
                                    replacedElement.From = null;
                                }
                                if (replacedElement.To != null)
                                {
                                    var toElement = allElementsClone.FirstOrDefault(e => e.Id == replacedElement.To.Id);
                                    SetOrReplaceFrom(toElement, null, replacedElement);
                                    replacedElement.To = null;
                                }
                                allElementsClone.Remove(replacedElement);
                                allElementsClone.Add(pastedStep);
                            }
                        }

                        // The saved links are applied only after this call, once the copy is the
                        // POU's element list.
                        ReplacePouElements(allElementsClone);

                        foreach (var element in elementsToReplace)
                        {
                            SetOrReplaceTo(element.Item1, element.Item2);
                            SetOrReplaceFrom(element.Item2, element.Item1);
                        }

                        // Iterating over a snapshot lets the removal calls change Pou.Elements
                        // during the loop. Steps are skipped, and only transitions and operators
                        // are checked for dangling ends.
                        foreach (var element in Pou.Elements.ToList().Where(e => !(e is GrafcetNodeStep)))
                        {
                            // An element may already be gone because an earlier removal in this
                            // loop took it out, so it is checked again.
                            if (Pou.Elements.Contains(element))
                            {
                                var transition = element as GrafcetTransition;
                                if (transition != null)
                                {
                                    // A transition needs both a source and a target to stay.
                                    if (transition.From == null || transition.To == null)
                                        RemoveTransition(transition);
                                }
                                else
                                {
                                    var singleInput = element as IGrafcetSingleInputElement;
                                    if (singleInput != null)
                                    {
                                        var multipleOutputs = (IGrafcetMultipleOutputsElement)element;
                                        // An operator with one input stays only if that input is
                                        // set and it has at least one output.
                                        if (singleInput.From == null || multipleOutputs.To.Count == 0)
                                            RemoveOperator(element);
                                    }
                                    else
                                    {
                                        var multipleInputs = (IGrafcetMultipleInputsElement)element;
                                        var singleOutput = (IGrafcetSingleOutputElement)element;
                                        // An operator with one output stays only if that output is
                                        // set and it has at least one input.
                                        if (singleOutput.To == null || multipleInputs.From.Count == 0)
                                            RemoveOperator(element);
                                    }
                                }
                            }
                        }
                        // Program-wide validation runs before the Grafcet checks, and the
                        // transaction is closed last so it records the list after all removals.
                        CommonServiceLocator.Current.GetInstance<IProgramValidationService>().RunMainValidation();
                        ValidateAllGrafcetController();
                        GrafcetControllerChanges.EndGrafcetTransaction(Pou.Elements.ToList(), Pou.Id);
                    }
                    // These are the clipboard step objects, now moved and renumbered.
                    return pastedSteps;
                }
            }
            return null;
        }
    }
}
