/*
 * Combines several IL conversion results, one per function block, into one result whose
 * instruction sequence is a fixed static prologue (a Stx_LD "1" instruction and MULTIFB), then
 * every child's instructions in order, then a MULTIFB epilogue. Children are added with
 * AddConversionResult; the aggregate properties concatenate their instructions, errors and
 * warnings, and the translate methods simply forward to each child. Shared logic is found and
 * extracted over the same child list: FindSharedInstruction flags equal instructions across
 * children and prunes isolated matches, AssociateSharedInstructions grows one common run from an
 * anchor forwards and backwards, keeps only really-shared flags and checks MPS/MPP nesting, and
 * AdaptDecompositions moves that run into a new child linked by a free descriptor. These steps
 * share state only through the flags on the LadderInstruction objects, so flags set by one step
 * are read by the next.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.LanguageResources.DisplayName;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult
{
    /// <summary>
    /// Prologue and epilogue instructions are built as static, so LadderInstruction.Equals never
    /// matches them and they can never become shared.
    /// </summary>
    public class SeveralFunctionBlocksILConversionResult : ILConversionResult 
    {
        #region Fields

        /// <summary>
        /// Fixed prologue built in the constructor; its count offsets every child index reported by
        /// IndexNotToBeValidated.
        /// </summary>
        private readonly List<LadderInstruction> _startInstructions;
        /// <summary>
        /// Child results in the order they were added or inserted; every aggregate property and
        /// every shared-instruction step walks this list.
        /// </summary>
        private readonly List<ILConversionResult> _internalDecompositions;
        /// <summary>
        /// Fixed epilogue appended after all children.
        /// </summary>
        private readonly List<LadderInstruction> _endInstructions;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the index not to be validated.
        /// </summary>
        /// <value>The index not to be validated.</value>
        public override IEnumerable<int> IndexNotToBeValidated
        {
            get
            {
                // Maps each child's local indices into the combined Instructions sequence.
                // Example: with 2 start instructions, a first child of 5 instructions reporting
                // index 3 yields 3+2+0=5, and a second child reporting index 1 yields 1+2+5=8.
                List<int> indexNotToBeValidated= new List<int>();
                int nbOfInstructions = 0;
                for (int i = 0; i < _internalDecompositions.Count; i++)
                {
                    ILConversionResult conversionResult = _internalDecompositions.ElementAt(i);
                    foreach (int nTbValidated in conversionResult.IndexNotToBeValidated)
                    {
                        indexNotToBeValidated.Add(nTbValidated 
                            + _startInstructions.Count + nbOfInstructions);
                    }
                    // The running total is advanced only after the child's own indices are
                    // shifted, so each child is offset by the sizes of the children before it, not
                    // including itself.
                    nbOfInstructions += conversionResult.Instructions.Count();
                }
                return indexNotToBeValidated;
            }
        }

        /// <summary>
        /// Gets the instructions.
        /// </summary>
        /// <value>The instructions.</value>
        public override IEnumerable<LadderInstruction> Instructions
        {
            get
            {
                // A new list is built on every read, in the same order that IndexNotToBeValidated
                // assumes for its offsets.
                List<LadderInstruction> instructions = new List<LadderInstruction>();
                instructions.AddRange(_startInstructions);
                foreach (ILConversionResult conversionResult in _internalDecompositions)
                {
                    instructions.AddRange(conversionResult.Instructions);
                }
                instructions.AddRange(_endInstructions);
                return instructions;
            }
        }

        /// <summary>
        /// Gets the internal significant instructions.
        /// </summary>
        /// <value>The internal significant instructions.</value>
        public override IEnumerable<LadderInstruction> InternalSignificantInstructions
        {
            get
            {
                // Unlike SignificantInstructions, the prologue and epilogue are left out, so only
                // the children's own significant instructions appear;
                // CheckCorrectLoadOneInstructions counts over this.
                List<LadderInstruction> instructions = new List<LadderInstruction>();
                foreach (ILConversionResult conversionResult in _internalDecompositions)
                {
                    instructions.AddRange(conversionResult.InternalSignificantInstructions);
                }
                return instructions;
            }
        }

        /// <summary>
        /// Gets the significant instructions.
        /// </summary>
        /// <value>The significant instructions.</value>
        public override IEnumerable<LadderInstruction> SignificantInstructions
        {
            get
            {
                List<LadderInstruction> instructions = new List<LadderInstruction>();
                instructions.AddRange(_startInstructions);
                foreach (ILConversionResult conversionResult in _internalDecompositions)
                {
                    instructions.AddRange(conversionResult.SignificantInstructions);
                }
                instructions.AddRange(_endInstructions);
                return instructions;
            }
        }

        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <value>The errors.</value>
        public override List<DebugMessageViewModelBase> Errors
        {
            get
            {
                // The base list is copied first, so appending the children's errors leaves the
                // list held by the base class unchanged; the same applies to Warnings.
                List<DebugMessageViewModelBase> messages = new List<DebugMessageViewModelBase>(base.Errors);
                foreach (ILConversionResult decomposition in _internalDecompositions)
                {
                    messages.AddRange(decomposition.Errors);
                }
                return messages;
            }
        }

        /// <summary>
        /// Gets the warnings.
        /// </summary>
        /// <value>The warnings.</value>
        public override List<DebugMessageViewModelBase> Warnings
        {
            get
            {
                List<DebugMessageViewModelBase> messages = new List<DebugMessageViewModelBase>(base.Warnings);
                foreach (ILConversionResult decomposition in _internalDecompositions)
                {
                    messages.AddRange(decomposition.Warnings);
                }
                return messages;
            }
        }

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="SeveralFunctionBlocksILConversionResult"/>
        /// class.
        /// </summary>
        public SeveralFunctionBlocksILConversionResult()
        {
            // All three framing instructions have no entity id and isStatic true, which is what
            // keeps them out of every equality and sharing check.
            _startInstructions = new List<LadderInstruction>
                {
                    new LadderInstruction(string.Format(CultureInfo.InvariantCulture, "{0} 1", Constants.Stx_LD),
                                          true),
                    new LadderInstruction("MULTIFB", true)
                };
            _internalDecompositions = new List<ILConversionResult>();
            _endInstructions = new List<LadderInstruction>
                {
                    new LadderInstruction("MULTIFB", true)
                };
        }

        #region Methods

        /// <summary>
        /// Translates the input output.
        /// </summary>
        public override void TranslateInputOutput()
        {
            // Only children are translated; the prologue and epilogue instructions are left as
            // they are. RemoveUselessParenthesis and TranslateOperandEveryWhere forward the same
            // way.
            foreach (ILConversionResult illConversionResult in _internalDecompositions)
            {
                illConversionResult.TranslateInputOutput();
            }
        }

        /// <summary>
        /// Removes the useless parenthesis.
        /// </summary>
        public override void RemoveUselessParenthesis()
        {
            foreach (ILConversionResult illConversionResult in _internalDecompositions)
            {
                illConversionResult.RemoveUselessParenthesis();
            }
        }

        /// <summary>
        /// Translates the operand every where.
        /// </summary>
        /// <param name="ladderElementViewModels">The ladder element view models.</param>
        public override void TranslateOperandEveryWhere(IEnumerable<LadderElementViewModel>
                                                                                ladderElementViewModels)
        {
            foreach (ILConversionResult illConversionResult in _internalDecompositions)
            {
                illConversionResult.TranslateOperandEveryWhere(ladderElementViewModels);
            }
        }
        
        /// <summary>
        /// Adds the conversion result.
        /// </summary>
        /// <param name="ilConversionResult">The il conversion result.</param>
        public void AddConversionResult(ILConversionResult ilConversionResult)
        {
            // The order of addition fixes the order of children in every aggregate property and in
            // the index offsets.
            _internalDecompositions.Add(ilConversionResult);
        }

        /// <summary>
        /// Checks the correct load one instructions.
        /// </summary>
        /// <returns></returns>
        public bool CheckCorrectLoadOneInstructions()
        {
            //This function is since a FUB is not linkable to others FUBs. So we must check if we have the same number of LD 1 and FUBs.
            bool hasTheSameNumberOfLD1AndFUB = true;
            string loadOneInstruction = Constants.Stx_LD + Constants.TwoCharsInstructionSeparator + "1";
            // Counts every matching instruction across all children, ignoring case.
            int nbFUBs = InternalSignificantInstructions.Where(c => string.Equals(loadOneInstruction, c.Instruction,
                     StringComparison.OrdinalIgnoreCase)).Count();
            // Counts children holding at least one exact, case-sensitive match, so a child with
            // two matches adds only one here.
            int nbLD1 = _internalDecompositions.Where(d => d.InternalSignificantInstructions
                    .Any(l => l.Instruction.Equals(loadOneInstruction))).Count();

            // Fails only when more than one child holds the load instruction and the counts
            // differ. Example: three children holding one each give 3 and 3, true; if one holds
            // two, 4 against 3 gives false; a single child holding any number gives true.
            if (nbLD1 > 1 && nbFUBs != nbLD1)
            {
                hasTheSameNumberOfLD1AndFUB = false;
            }
            return hasTheSameNumberOfLD1AndFUB;
        }

        /// <summary>
        /// Finds the shared instruction.
        /// </summary>
        public void FindSharedInstruction()
        {
            // Every matching load instruction in the children gets one new common Guid, so that
            // Equals, which requires equal ids when both sides carry one, treats them as the same
            // instruction.
            IEnumerable<LadderInstruction> firstInstructions = _internalDecompositions.SelectMany(d => d.Instructions)
                .Where(c => string.Equals(Constants.Stx_LD + Constants.TwoCharsInstructionSeparator + "1", c.Instruction,
                     StringComparison.OrdinalIgnoreCase));
            if (firstInstructions.Any())
            {
                Guid? commonGuid = Guid.NewGuid();
                foreach (LadderInstruction instruction in firstInstructions)
                {
                    instruction.SetLadderEntityId(commonGuid);
                }

            }
            // Compares every instruction with every instruction of every child, its own child
            // included; CheckEquality marks both sides shared only when the inner one is not
            // shared yet and Equals holds, and Equals rejects the same object and static
            // instructions. The cost grows with the square of the total instruction count.
            foreach (ILConversionResult outterILResult in _internalDecompositions)
            {
                foreach (LadderInstruction outterInstruction in outterILResult.Instructions)
                {
                    foreach (ILConversionResult innterILResult in _internalDecompositions)
                    {
                        foreach (LadderInstruction innterInstruction in innterILResult.Instructions)
                        {
                            outterInstruction.CheckEquality(innterInstruction);
                        }
                    }
                }
            }
            // Pruning runs only after all pairs are marked, because it judges each flag by the
            // flags of its neighbours.
            RemoveFalsePositive();
        }

        /// <summary>
        /// Resets the shared instructions.
        /// </summary>
        public void ResetSharedInstructions()
        {
            // UnSetIsShared clears both IsShared and IsReallyShared; entity ids and
            // IsFromSharedInstruction are left as they are.
            foreach (ILConversionResult ilConversionResult in _internalDecompositions)
            {
                foreach (LadderInstruction instruction in ilConversionResult.Instructions)
                {
                    instruction.UnSetIsShared();
                }
            }
        }

        /// <summary>
        /// Determines whether [has shared instructions].
        /// </summary>
        /// <returns></returns>
        public override bool HasSharedInstructions()
        {
            // Sharing needs at least two children: with one child reporting shared instructions
            // the result is false.
            return _internalDecompositions.Count(d => d.HasSharedInstructions()) > 1;
        }

        /// <summary>
        /// Associates the shared instructions.
        /// </summary>
        public void AssociateSharedInstructions()
        {
            // The anchor is the first shared instruction not already coming from a shared
            // instruction; First throws InvalidOperationException when no child holds one.
            LadderInstruction firstSharedInstruction = _internalDecompositions
                .SelectMany(d => d.Instructions)
                .First(i => i.IsShared && !i.IsFromSharedInstruction);

            // Lazy query, evaluated again at each use below. A child qualifies only if it has an
            // instruction with the anchor's entity id; when the anchor has no id nothing matches,
            // so the .Value read in the next loop is reached only for an anchor that has one.
            IEnumerable<ILConversionResult> CCResultViews = _internalDecompositions.Where(i => i.HasSharedInstructions())
                .Where(d => d.Instructions.Any(i => i.LadderEntityId.HasValue && i.LadderEntityId.Equals(firstSharedInstruction.LadderEntityId)));

            foreach (ILConversionResult innerIlConversionResult in CCResultViews)
            {
                // Seeds each matching child's run with the instruction it returns for the anchor's
                // id.
                innerIlConversionResult.AddSharedInstructions(
                    innerIlConversionResult.GetFirstSharedInstruction(firstSharedInstruction.LadderEntityId.Value));
            }

            if (CCResultViews.Any())
            {
                bool hasError = false;
                // Extends all runs forward in lockstep: a step is taken only when every child
                // yields a next instruction that is shared and all of them match; an exception, a
                // non-shared instruction or a mismatch ends the forward pass.
                while (!hasError)
                {
                    Dictionary<ILConversionResult, LadderInstruction> nextInstructions =
                        new Dictionary<ILConversionResult, LadderInstruction>();

                    foreach (ILConversionResult innerIlConversionResult in CCResultViews)
                    {
                        try
                        {
                            LadderInstruction nextInstruction = innerIlConversionResult.GetNextSharedInstruction();
                            if (nextInstruction.IsShared)
                            {
                                nextInstructions.Add(innerIlConversionResult, nextInstruction);
                            }
                            else
                            {
                                hasError = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            hasError = true;
                            break;
                        }
                    }
                    if (!hasError)
                    {
                        List<LadderInstruction> nextInnerInstructions = nextInstructions.Values.ToList();
                        // Each candidate is compared with the first entry; ReferenceEquals is
                        // needed because Equals returns false for the same object, so the first
                        // entry would otherwise fail against itself.
                        if (nextInnerInstructions.TrueForAll(i => i.Equals(nextInstructions.FirstOrDefault().Value)
                                || ReferenceEquals(i, nextInstructions.FirstOrDefault().Value)))
                        {
                            foreach (KeyValuePair<ILConversionResult, LadderInstruction> item in nextInstructions)
                            {
                                item.Key.AddSharedInstructions(item.Value);
                            }
                        }
                        else
                        {
                            hasError = true;
                        }
                    }
                }
                // Reset so the backward pass always runs, however the forward pass stopped; it
                // mirrors the forward loop using the previous instruction and
                // InsertSharedInstructions.
                hasError = false;
                while (!hasError)
                {
                    Dictionary<ILConversionResult, LadderInstruction> previousInstructions =
                        new Dictionary<ILConversionResult, LadderInstruction>();

                    foreach (ILConversionResult innerIlConversionResult in CCResultViews)
                    {
                        try
                        {
                            LadderInstruction previousInstruction = innerIlConversionResult.GetPreviousSharedInstruction();
                            if (previousInstruction.IsShared)
                            {
                                previousInstructions.Add(innerIlConversionResult, previousInstruction);
                            }
                            else
                            {
                                hasError = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            hasError = true;
                            break;
                        }
                    }
                    if (!hasError)
                    {
                        List<LadderInstruction> previousInnerInstructions = previousInstructions.Values.ToList();
                        if (previousInnerInstructions.TrueForAll(i => i.Equals(previousInstructions.FirstOrDefault().Value) 
                                || ReferenceEquals(i, previousInstructions.FirstOrDefault().Value)))
                        {
                            foreach (KeyValuePair<ILConversionResult, LadderInstruction> item in previousInstructions)
                            {
                                item.Key.InsertSharedInstructions(item.Value);
                            }
                        }
                        else
                        {
                            hasError = true;
                        }
                    }
                }
            }
            // Overwrites IsShared with IsReallyShared, so only instructions on which
            // SetIsReallyShared was called stay shared; the MPS/MPP check below reads these final
            // flags.
            SynchronizeSharedInstructionsAndStatus();
            AreSharedInstructionsBetweenMpsMppInstructions();
        }

        /// <summary>
        /// Adapts the decompositions.
        /// </summary>
        /// <param name="rungController">The rung controller.</param>
        /// <param name="freeDescriptor">The free descriptor.</param>
        public void AdaptDecompositions(IRungController rungController, string freeDescriptor)
        {
            // Store and load instructions on the same free descriptor link the extracted logic
            // with the children; each gets its own new Guid, is flagged as coming from a shared
            // instruction and is excluded from validation.
            LadderInstruction libOutputInstruction = new LadderInstruction(Guid.NewGuid(),
                string.Format(CultureInfo.InvariantCulture, "{0} {1}", Constants.Stx_ST, freeDescriptor));

            libOutputInstruction.SetIsFromSharedInstruction();
            libOutputInstruction.UnsetToValid();

            LadderInstruction libInputInstruction = new LadderInstruction(Guid.NewGuid(),
                string.Format(CultureInfo.InvariantCulture, "{0} {1}", Constants.Stx_LD, freeDescriptor));
            libInputInstruction.SetIsFromSharedInstruction();
            libInputInstruction.UnsetToValid();

            // First and Last throw when no child has stacked shared instructions. Both indices are
            // taken before anything is inserted.
            ILConversionResult firstDecomposition =
                _internalDecompositions.First(d => d.HasStackedSharedInstructions());

            ILConversionResult lastDecomposition = 
                _internalDecompositions.Last(d => d.HasStackedSharedInstructions());

            int indexOfFirstDecomposition = _internalDecompositions.IndexOf(firstDecomposition);
            int indexOfLastDecomposition = _internalDecompositions.IndexOf(lastDecomposition);

            // The first stacked child's shared run, flagged as coming from a shared instruction,
            // becomes the body of the new child.
            IEnumerable<LadderInstruction> sharedInstructions = firstDecomposition.CloneSharedInstructions();
            foreach (LadderInstruction instruction in sharedInstructions)
            {
                instruction.SetIsFromSharedInstruction();
            }

            ILConversionResult newConversionResult = new ILConversionResult();
            // If any shared instruction starts with one of these prefixes, or with
            // Stx_LeftSquareBracket, the second layout below is used.
            var ends = new List<string> { Constants.Stx_R + Constants.TwoCharsInstructionSeparator,
                Constants.Stx_S + Constants.TwoCharsInstructionSeparator,
                Constants.Stx_ST + Constants.TwoCharsInstructionSeparator,
                Constants.Stx_STN + Constants.TwoCharsInstructionSeparator,
                Constants.Stx_JMP,Constants.Stx_NOP, Constants.Stx_END,
                "#", "#D", Constants.Stx_SR, Constants.Stx_Then,
                Constants.Stx_EndIf, Constants.Stx_EndFor};

            // First layout: the new child runs the shared instructions, stores the result to the
            // free descriptor, and is inserted before the first stacked child; each stacked child
            // then has its shared part replaced by a load of the descriptor.
            if (!sharedInstructions.Any(c => ends.Any(e => c.Instruction.StartsWith(e))))
            {
                if (!sharedInstructions.Any(e => e.Instruction.StartsWith(Constants.Stx_LeftSquareBracket)))
                {
                    newConversionResult.AddMainInstructions(sharedInstructions);
                    newConversionResult.AddMainInstruction(libOutputInstruction);
                    InsertConversionResult(indexOfFirstDecomposition, newConversionResult);
                    foreach (ILConversionResult decomposition in _internalDecompositions
                        .Where(d => d.HasStackedSharedInstructions()))
                    {
                        // Clone copies entity id, text and ToValid but the id constructor resets
                        // IsFromSharedInstruction to false, so the flag is set again on each
                        // clone; every clone keeps the original's Guid.
                        LadderInstruction libInputInstructionClone = libInputInstruction.Clone() as LadderInstruction;
                        // ReSharper disable PossibleNullReferenceException
                        libInputInstructionClone.SetIsFromSharedInstruction();
                        libInputInstructionClone.UnsetToValid();
                        // ReSharper restore PossibleNullReferenceException
                        decomposition.ReplaceSharedInstruction(libInputInstructionClone);

                    }
                    return;
                }
            }
            // Second layout: the new child loads the free descriptor, then runs the shared
            // instructions, and goes just after the last stacked child; each stacked child's
            // shared part is replaced by a store to the descriptor.
            newConversionResult.AddMainInstruction(libInputInstruction);
            newConversionResult.AddMainInstructions(sharedInstructions);
            // When the last stacked child is the final child, this index equals the count and the
            // insert appends.
            InsertConversionResult(indexOfLastDecomposition + 1, newConversionResult);
            foreach (ILConversionResult decomposition in _internalDecompositions.Where(d => d.HasStackedSharedInstructions()))
            {
                LadderInstruction libOutputInstructionClone = libOutputInstruction.Clone() as LadderInstruction;
                // ReSharper disable PossibleNullReferenceException
                libOutputInstructionClone.SetIsFromSharedInstruction();
                libOutputInstructionClone.UnsetToValid();
                // ReSharper restore PossibleNullReferenceException
                decomposition.ReplaceSharedInstruction(libOutputInstructionClone);
            }
        }

        /// <summary>
        /// Removes the false positive.
        /// </summary>
        private void RemoveFalsePositive()
        {            
            // Clears shared flags that do not form a run, scanning each child's instructions left
            // to right; missing neighbours at either end count as not shared.
            foreach (ILConversionResult outterILResult in _internalDecompositions)
            {
                for (int i = 0; i < outterILResult.Instructions.Count(); i++)
                {
                    LadderInstruction instruction = outterILResult.Instructions.ElementAt(i);
                    if (instruction.IsShared)
                    {
                        bool isFormerLadderInstructionShared = false;
                        bool isNextLadderInstructionShared = false;

                        if (i > 0)
                        {
                            isFormerLadderInstructionShared = outterILResult.Instructions.ElementAt(i - 1).IsShared;
                        }
                        if (i < outterILResult.Instructions.Count() - 1)
                        {
                            isNextLadderInstructionShared = outterILResult.Instructions.ElementAt(i + 1).IsShared;
                        }

                        // An isolated shared instruction without an entity id is always cleared;
                        // one with an id is cleared only when its text is non-empty and ends with
                        // one of the addresses from GetMultiFbTempMemoryAddresses, otherwise it
                        // keeps its flag.
                        if (!isFormerLadderInstructionShared 
                            && !isNextLadderInstructionShared)
                        {
                            if (instruction.LadderEntityId.HasValue)
                            {
                                if (string.IsNullOrEmpty(instruction.Instruction))
                                {
                                    continue;
                                }
                                // The parser engine is resolved from the service locator on each
                                // check.
                                if (!ServiceLocator.Current.GetInstance<IInstructionParserEngine>()
                                            .GetMultiFbTempMemoryAddresses
                                        .Any(add => instruction.Instruction.EndsWith(add)))
                                {
                                    continue;
                                }
                            }
                            instruction.UnSetIsShared();
                        }
                        else if (!isNextLadderInstructionShared)
                        {
                            // Here the instruction ends a run of two or more shared instructions;
                            // a closing MPS, MRD or MPP without an entity id is dropped from the
                            // run, while the instructions before it stay shared. An instruction
                            // whose next neighbour is shared is never changed.
                            if (!instruction.LadderEntityId.HasValue
                                && !string.IsNullOrEmpty(instruction.Instruction))
                            {
                                if (instruction.Instruction.Equals(Constants.Stx_MPS, StringComparison.Ordinal)
                                    || instruction.Instruction.Equals(Constants.Stx_MRD, StringComparison.Ordinal)
                                    || instruction.Instruction.Equals(Constants.Stx_MPP, StringComparison.Ordinal))
                                {
                                    instruction.UnSetIsShared();
                                }   
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Thin wrapper over List.Insert; an index equal to the count appends.
        /// </summary>
        private void InsertConversionResult(int indexOfFirstDecomposition, ILConversionResult newConversionResult)
        {
            _internalDecompositions.Insert(indexOfFirstDecomposition, newConversionResult);
        }

        /// <summary>
        /// Synchronizes the shared status of the instructions of every decomposition.
        /// </summary>
        private void SynchronizeSharedInstructionsAndStatus()
        {
            foreach (ILConversionResult ilConversionResult in _internalDecompositions)
            {
                foreach (LadderInstruction ladderInstruction in ilConversionResult.Instructions)
                {
                    ladderInstruction.SynchronizeSharedStatus();
                }
            }
        }

        /// <summary>
        /// Adds an error at the correct place
        /// </summary>
        private void AreSharedInstructionsBetweenMpsMppInstructions()
        {
            // For each child with shared instructions, detects a shared run enclosed by an MPS
            // opened before it and an MPP closing after it, and adds the conversion error to that
            // child.
            foreach (ILConversionResult ilConversionResult in _internalDecompositions)
            {
                if (ilConversionResult.HasSharedInstructions())
                {
                    // Forward scan up to the first shared instruction, comparing exact strings:
                    // the last MPS or MPP met decides, true when it is MPS.
                    bool isInNonSharedMpsMppZone = false;
                    foreach (LadderInstruction ladderInstruction in ilConversionResult.Instructions)
                    {
                        if (ladderInstruction.IsShared)
                        {
                            break;
                        }
                        if (ladderInstruction.Instruction == Constants.Stx_MPS)
                        {
                            isInNonSharedMpsMppZone = true;
                        }
                        else if (ladderInstruction.Instruction == Constants.Stx_MPP)
                        {
                            isInNonSharedMpsMppZone = false;
                        }
                    }

                    // Backward scan from the end down to the last shared instruction: the MPS or
                    // MPP nearest after the run decides, true when it is MPP. Enumerable.Reverse
                    // yields a reversed sequence without altering the child.
                    bool isInSharedMpsMppZone = false;
// ReSharper disable ReturnValueOfPureMethodIsNotUsed
                    foreach (LadderInstruction ladderInstruction in ilConversionResult.Instructions.Reverse())
// ReSharper restore ReturnValueOfPureMethodIsNotUsed
                    {
                        if (ladderInstruction.IsShared)
                        {
                            break;
                        }
                        if (ladderInstruction.Instruction == Constants.Stx_MPS)
                        {
                            isInSharedMpsMppZone = false;
                        }
                        else if (ladderInstruction.Instruction == Constants.Stx_MPP)
                        {
                            isInSharedMpsMppZone = true;
                        }
                    }

                    // Example: instructions a, MPS, shared b, shared c, d, MPP, e give true from
                    // the MPS before the run and true from the MPP after it, so the error is
                    // added.
                    if (isInNonSharedMpsMppZone)
                    {
                        if (isInSharedMpsMppZone)
                        {
                            ilConversionResult.AddLadderError(
                                    LocalizationResources.LadderIlConversionRungCannotBeConverted, null, true);
                        }
                    }
                }
            }
        }

        #endregion
    } 
}
