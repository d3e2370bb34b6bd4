/*
 * Places decomposed function blocks on a grid by linking blocks that share temporary addresses.
 * Callers first register each block's input and output temp addresses. BuildConstraints then turns
 * shared addresses into ordered lists of source and target block numbers. ComputeLevels gives
 * every block a horizontal level, where sources sit lower than the blocks they feed, and a
 * vertical level, where blocks that read from or feed several others are pushed apart and then
 * pulled back up as far as the ordering checks allow. Every step reads and changes one shared list
 * of blocks in place, finding blocks by DecompositionNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    /// <summary>
    /// Keeps one FunctionBlockIoConstraint per decomposition, numbered 0 to count-1 by the
    /// constructor. The check methods depend on that numbering, because they look blocks up using
    /// the loop index as the number.
    /// </summary>
    public class FunctionBlockIoConstraints
    {
        private readonly int _decompositionCount;
        private List<FunctionBlockIoConstraint> _functionBlockIoConstraints;

        /// <summary>
        /// True when at least one block has an input or an output constraint. It is false for an
        /// empty list, and also before BuildConstraints has run.
        /// </summary>
        public bool AnyConstraints 
        {
            get { return this._functionBlockIoConstraints.Any(f => f.InputConstraintsList.Any() || f.OutputConstraintsList.Any()); }
        }

        /// <summary>
        /// Returns the internal list itself rather than a copy, so changes made by a caller affect
        /// every later step.
        /// </summary>
        public List<FunctionBlockIoConstraint> FunctionBlockIoConstraintss
        {
            get
            {
                return this._functionBlockIoConstraints;
            }
        }

        /// <summary>
        /// Creates blocks 0..decompositionCount-1 in ascending order. A count of zero or less
        /// leaves the list empty.
        /// </summary>
        public FunctionBlockIoConstraints(int decompositionCount)
        {
            this._decompositionCount = decompositionCount;
            this._functionBlockIoConstraints = new List<FunctionBlockIoConstraint>();
            for (int i = 0; i < decompositionCount; i++)
            {
                this._functionBlockIoConstraints.Add(new FunctionBlockIoConstraint(i));
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when no block has the given number. The order of
        /// calls matters: input addresses are stored in call order, and BuildOutputConstraints
        /// assumes that position k of InputTempAddressList matches position k of
        /// InputConstraintsList.
        /// </summary>
        public void AddInputTempMemory(int decomposition, string tempAddress) 
        {
            this._functionBlockIoConstraints.First(f => f.DecompositionNumber == decomposition).AddInputTempMemory(tempAddress);
        }

        public void AddOutputTempMemory(int decomposition, string tempAddress) 
        {
            this._functionBlockIoConstraints.First(f => f.DecompositionNumber == decomposition).AddOutputTempMemory(tempAddress);
        }

        /// <summary>
        /// Inputs are built first because BuildOutputConstraints reads InputConstraintsList when it
        /// sorts blocks that read the same address.
        /// </summary>
        public void BuildConstraints()
        {
            this.BuildInputConstraints();
            this.BuildOutputConstraints();
        }

        /// <summary>
        /// Run this only after BuildConstraints. Horizontal levels are settled and shifted to start
        /// at zero before any vertical pass, because the vertical passes compare and group blocks
        /// by HorizontalLevel. ReorderIoConstraints runs last so that it sorts by the final levels.
        /// </summary>
        public void ComputeLevels()
        {
            this.InitializeHorizontalAndVerticalLevels();
            this.ComputeAllOutputsHorizontalConstraints();
            this.ComputeAllInputsHorizontalConstraints();
            this.GatherHorizontalLevels();
            
            this.ComputeAllOutputsVerticalConstraints();
            this.ComputeAllInputsVerticalConstraints();
            this.GatherVerticalLevels();
            this.ReorderIoConstraints();
        }

        /// <summary>
        /// For each input address of each block, the block that outputs that address is appended as
        /// a source. This keeps InputConstraintsList in the same order as InputTempAddressList.
        /// </summary>
        private void BuildInputConstraints()
        {
            foreach (var functionBlockIoConstraint in this._functionBlockIoConstraints)
            {
                foreach (var inputTempAddress in functionBlockIoConstraint.InputTempAddressList)
                {
                    // Single throws when no block, or more than one block, lists this address as
                    // an output.
                    var fb = this._functionBlockIoConstraints.Single(f => f.OutputTempAddressList.Contains(inputTempAddress));
                    functionBlockIoConstraint.AddInputConstraint(fb.DecompositionNumber);
                }
            }
        }

        /// <summary>
        /// For each output address of each block, appends the numbers of the blocks that read it.
        /// When several blocks read the address, their order is found by searching permutations
        /// against ordering predicates.
        /// </summary>
        private void BuildOutputConstraints()
        {
            foreach (var functionBlockIoConstraint in this._functionBlockIoConstraints)
            {
                foreach (var outputTempAddress in functionBlockIoConstraint.OutputTempAddressList)
                {
                    // The count is taken over every input address in all blocks and matches
                    // substrings (string.Contains). A reader found here is then located by exact
                    // list membership.
                    if (this._functionBlockIoConstraints.SelectMany(f => f.InputTempAddressList).Count(o => o.Contains(outputTempAddress)) == 1)
                    {
                        var fb = this._functionBlockIoConstraints.Single(f => f.InputTempAddressList.Contains(outputTempAddress));
                        functionBlockIoConstraint.AddOutputConstraint(fb.DecompositionNumber);
                    }
                    else
                    {
                        // Case of several readers, or of zero substring matches. With zero matches
                        // fbIndexReferences stays empty, so FindCombination gets no permutations
                        // and throws.
                        var fbIndexReferences = new List<int>();
                        var predicates = new List<Predicate>();

                        foreach (var fbConstraint in this._functionBlockIoConstraints)
                        {
                            for (int i = 0; i < fbConstraint.InputTempAddressList.Count; i++)
                            {
                                var currentAddress = fbConstraint.InputTempAddressList.ElementAt(i);
                                if (outputTempAddress == currentAddress)
                                {
                                    // A block that lists the address twice among its inputs is
                                    // added twice.
                                    fbIndexReferences.Add(fbConstraint.DecompositionNumber);
                                }
                            }
                        }

                        // Adds one predicate for every pair, with the earlier reader as Top. For
                        // example, readers [2,4,5] give (2,4), (2,5) and (4,5).
                        for (int i = 0; i < fbIndexReferences.Count - 1; i++)
                        {
                            for (int j = i + 1; j < fbIndexReferences.Count; j++)
                            {
                                predicates.Add(new Predicate(fbIndexReferences.ElementAt(i), fbIndexReferences.ElementAt(j)));
                            }
                        }

                        // For readers with more than one input, this overrides the default pair
                        // order using the position of the shared address among that reader's
                        // inputs.
                        foreach (var functionBlock in this._functionBlockIoConstraints)
                        {
                            for(int i = 0; i < functionBlock.InputTempAddressList.Count; i++)
                            {
                                var currentAddress = functionBlock.InputTempAddressList.ElementAt(i);
                                if (outputTempAddress == currentAddress && functionBlock.InputTempAddressList.Count > 1)
                                {
                                    // The shared address is this reader's first input. Any other
                                    // reader feeding one of its later inputs has its predicate
                                    // flipped, so this reader becomes Top and that source becomes
                                    // Bottom.
                                    if (i == 0)
                                    {
                                        for (int j = i+1; j < functionBlock.InputTempAddressList.Count; j++)
                                        {
                                            // Uses index j of the input constraints as the source
                                            // of input address j. This relies on the parallel
                                            // order set up by BuildInputConstraints.
                                            var inputConstraint = functionBlock.InputConstraintsList.ElementAt(j);
                                            if (fbIndexReferences.Contains(inputConstraint))
                                            {
                                                var removablePredicate = predicates.FirstOrDefault(p => p.Top == inputConstraint && p.Bottom == functionBlock.DecompositionNumber);
                                                if (removablePredicate != null) predicates.Remove(removablePredicate);
                                                predicates.Add(new Predicate(functionBlock.DecompositionNumber, inputConstraint));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The shared address is at position i > 0. Each source of
                                        // an earlier input that is also a reader is made Top, with
                                        // this reader as Bottom.
                                        for (int j = 0; j < i; j++)
                                        {
                                            var inputConstraint = functionBlock.InputConstraintsList.ElementAt(j);
                                            if (fbIndexReferences.Contains(inputConstraint))
                                            {
                                                var removablePredicate = predicates.FirstOrDefault(p => p.Top == functionBlock.DecompositionNumber && p.Bottom == inputConstraint);
                                                if (removablePredicate != null) predicates.Remove(removablePredicate);
                                                predicates.Add(new Predicate(inputConstraint, functionBlock.DecompositionNumber));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Produces n! candidate orders. FindCombination returns the first one that
                        // every predicate accepts, and its numbers are appended as output
                        // constraints in that order.
                        var combinations = Permutations(fbIndexReferences);

                        var combination = FindCombination(combinations, predicates);
                        foreach (var index in combination)
                        {
                            functionBlockIoConstraint.AddOutputConstraint(index);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Recursive permutation. Each element is removed in turn from a copy of the list, the rest
        /// is permuted, and the removed element is appended at the end. For [a,b,c] the first two
        /// results are [c,b,a] and [b,c,a]. An empty list yields no permutations, and duplicate
        /// elements yield repeated ones.
        /// </summary>
        private static List<List<T>> Permutations<T>(List<T> list)
        {
            var permu = new List<List<T>>();
            // The base case returns the list passed in. Callers one level up always pass a fresh
            // copy, so the appends at the level above do not change the caller's data.
            if (list.Count == 1) 
            {
                permu.Add(list);
                return permu;
            }

            foreach (var elem in list)
            {
                var subList = new List<T>(list);
                subList.Remove(elem);
                foreach (var item in Permutations(subList))
                {
                    item.Add(elem);
                    permu.Add(item);
                }
            }
            return permu;
        }

        /// <summary>
        /// Chooses right combination matching all constraints
        /// </summary>
        /// <param name="combinations"> all combinations of blocks referenced in _tmp_*_** </param>
        /// <param name="predicates"> computed constraints </param>
        private List<int> FindCombination(List<List<int>> combinations, List<Predicate> predicates)
        {
            // Candidates are tried in the order Permutations produced them, so the earliest one
            // for which every predicate's Evaluate returns true wins. With no predicates the first
            // candidate is returned.
            foreach (var combination in combinations)
            {
                if (predicates.All(p => p.Evaluate(combination)))
                {
                    return combination;
                }
            }
            // Reached when the candidate list is empty or no candidate satisfies every predicate.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Depth-first walk along output constraints that appends block numbers to the shared
        /// ordered list, each number once.
        /// </summary>
        private void ExploreFunctionBlockIoConstraint(FunctionBlockIoConstraint functionBlockIoConstraint, List<int> functionBlockIoConstraintsOrdered)
        {
            if (!functionBlockIoConstraintsOrdered.Contains(functionBlockIoConstraint.DecompositionNumber)) functionBlockIoConstraintsOrdered.Add(functionBlockIoConstraint.DecompositionNumber);

            foreach (var outputConstraints in functionBlockIoConstraint.OutputConstraintsList)
            {
                if (!functionBlockIoConstraintsOrdered.Contains(outputConstraints))
                {
                    // The target is listed even when the walk does not continue through it. Its
                    // own targets are then reached only when another start point visits it.
                    functionBlockIoConstraintsOrdered.Add(outputConstraints);
                    var next = this._functionBlockIoConstraints.Single(fbc => fbc.DecompositionNumber == outputConstraints);
                    // The walk continues into a target only after every one of its sources has
                    // been listed, so a block is expanded after all the blocks that feed it.
                    if (next.InputConstraintsList.All(input => functionBlockIoConstraintsOrdered.Contains(input)))
                    {
                        this.ExploreFunctionBlockIoConstraint(next, functionBlockIoConstraintsOrdered);
                    }
                }
            }
        }

        /// <summary>
        /// Every block is used as a start point, so each block number appears exactly once in the
        /// order.
        /// </summary>
        private void InitializeHorizontalAndVerticalLevels()
        {
            var functionBlockIoConstraintsOrdered = new List<int>();
            foreach (var functionBlockIoConstraint in this._functionBlockIoConstraints)
            {
                this.ExploreFunctionBlockIoConstraint(functionBlockIoConstraint, functionBlockIoConstraintsOrdered);
            }

            // Position in the walk order becomes the initial vertical level. For example, an order
            // [0,2,1] gives block 2 level 1 and block 1 level 2. Every horizontal level starts at
            // 0.
            for (int i = 0; i < functionBlockIoConstraintsOrdered.Count; i++)
            {
                var current = this._functionBlockIoConstraints.Single(fbc => fbc.DecompositionNumber == functionBlockIoConstraintsOrdered.ElementAt(i));
                current.VerticalLevel = i;
                current.HorizontalLevel = 0;
            }
        }
        
        /// <summary>
        /// Forward pass. Each target is moved to one past its source whenever it is not already
        /// higher. Because the list is visited in order, a shift can carry down a chain in one
        /// pass.
        /// </summary>
        private void ComputeAllInputsHorizontalConstraints()
        {
            for (int i = 0; i < this._functionBlockIoConstraints.Count; i++)
            {
                // Finding the block by its own number returns the same element as ElementAt(i).
                var current = this._functionBlockIoConstraints.Single(f => f.DecompositionNumber == this._functionBlockIoConstraints.ElementAt(i).DecompositionNumber);
                foreach (var outputConstraint in current.OutputConstraintsList)
                {
                    var target = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == outputConstraint);
                    // Example: a source at level 2 and a target at level 1 give the target level
                    // 3, while a target already at 5 is left alone.
                    if (current.HorizontalLevel >= target.HorizontalLevel)
                    {
                        target.HorizontalLevel = current.HorizontalLevel + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Backward pass that runs before the forward one. Each source is moved to one below its
        /// reader when it is not already lower, so levels can go negative. Blocks go from last to
        /// index 1, so block 0 is adjusted only as someone's source.
        /// </summary>
        private void ComputeAllOutputsHorizontalConstraints()
        {
            for (int i = this._functionBlockIoConstraints.Count - 1; i != 0; i--)
            {
                var current = this._functionBlockIoConstraints.Single(f => f.DecompositionNumber == this._functionBlockIoConstraints.ElementAt(i).DecompositionNumber);
                foreach (var inputConstraint in current.InputConstraintsList)
                {
                    var target = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == inputConstraint);
                    if (target.HorizontalLevel >= current.HorizontalLevel)
                    {
                        target.HorizontalLevel = current.HorizontalLevel - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Shifts all horizontal levels by the same amount so that the smallest becomes 0. For
        /// example, -2, -1 and 0 become 0, 1 and 2.
        /// </summary>
        private void GatherHorizontalLevels()
        {
            var min = this._functionBlockIoConstraints.Min(fb => fb.HorizontalLevel);
            foreach (var functionBlockIoConstraint in this._functionBlockIoConstraints)
            {
                functionBlockIoConstraint.HorizontalLevel += (-min);
            }
        }

        /// <summary>
        /// For each block with several sources, pushes sources down so that they reach strictly
        /// increasing vertical levels in InputConstraintsList order. Blocks go from last to index
        /// 1.
        /// </summary>
        private void ComputeAllInputsVerticalConstraints()
        {
            for (int fbIterator = this._functionBlockIoConstraints.Count - 1; fbIterator != 0; fbIterator--)
            {
                var currentFbConstraint = this._functionBlockIoConstraints.Single(f => f.DecompositionNumber == this._functionBlockIoConstraints.ElementAt(fbIterator).DecompositionNumber);
                if (currentFbConstraint.InputConstraintsList.Count > 1)
                {
                    // The first source is compared with the reader to choose the rule. When the
                    // first source is level with the reader or below it, every consecutive pair
                    // must be ordered. Otherwise a pair is fixed only when the earlier source's
                    // horizontal level is not greater than the later one's.
                    var read = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.InputConstraintsList.ElementAt(0));
                    if (read.VerticalLevel >= currentFbConstraint.VerticalLevel)
                    {
                        for (int ref2 = 1; ref2 < currentFbConstraint.InputConstraintsList.Count; ref2++)
                        {
                            var previous = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.InputConstraintsList.ElementAt(ref2 - 1));
                            var bottomConstraintFb = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.InputConstraintsList.ElementAt(ref2));
                            if (previous.VerticalLevel >= bottomConstraintFb.VerticalLevel)
                            {
                                // Moves the later source to one below the earlier one. For
                                // example, previous at 3 and bottom at 1 give a difference of 3,
                                // so bottom moves to 4.
                                var difference = previous.VerticalLevel - bottomConstraintFb.VerticalLevel + 1;
                                // Blocks in the same horizontal column below bottom are shifted by
                                // the same difference, so the column keeps its order and bottom
                                // cannot land on any of them.
                                var blocksOnTheRight = this._functionBlockIoConstraints.Where(fb => fb.HorizontalLevel == bottomConstraintFb.HorizontalLevel && fb.VerticalLevel > bottomConstraintFb.VerticalLevel);
                                foreach (var fb in blocksOnTheRight)
                                {
                                    fb.VerticalLevel += difference;
                                }
                                bottomConstraintFb.VerticalLevel += difference;
                            }
                        }
                    }
                    else // read.VerticalLevel < currentFbConstraint.VerticalLevel combination
                    {
                        for (int ref2 = 1; ref2 < currentFbConstraint.InputConstraintsList.Count; ref2++)
                        {
                            var previous = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.InputConstraintsList.ElementAt(ref2 - 1));
                            var bottomConstraintFb = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.InputConstraintsList.ElementAt(ref2));
                            if (previous.HorizontalLevel <= bottomConstraintFb.HorizontalLevel && previous.VerticalLevel >= bottomConstraintFb.VerticalLevel)
                            {
                                var difference = previous.VerticalLevel - bottomConstraintFb.VerticalLevel + 1;
                                var blocksOnTheRight = this._functionBlockIoConstraints.Where(fb => fb.HorizontalLevel == bottomConstraintFb.HorizontalLevel && fb.VerticalLevel > bottomConstraintFb.VerticalLevel);
                                foreach (var fb in blocksOnTheRight)
                                {
                                    fb.VerticalLevel += difference;
                                }
                                bottomConstraintFb.VerticalLevel += difference;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the input pass for blocks with several targets, in OutputConstraintsList
        /// order. This pass runs forward over every block, including block 0.
        /// </summary>
        private void ComputeAllOutputsVerticalConstraints()
        {
            for (int fbIterator = 0; fbIterator < this._functionBlockIoConstraints.Count; fbIterator++)
            {
                var currentFbConstraint = this._functionBlockIoConstraints.Single(f => f.DecompositionNumber == this._functionBlockIoConstraints.ElementAt(fbIterator).DecompositionNumber);
                if (currentFbConstraint.OutputConstraintsList.Count > 1)
                {
                    var read = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.OutputConstraintsList.ElementAt(0));
                    if (read.VerticalLevel >= currentFbConstraint.VerticalLevel)
                    {
                        for (int ref2 = 1; ref2 < currentFbConstraint.OutputConstraintsList.Count; ref2++)
                        {
                            var previous = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.OutputConstraintsList.ElementAt(ref2 - 1));
                            var bottomConstraintFb = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.OutputConstraintsList.ElementAt(ref2));
                            if (previous.VerticalLevel >= bottomConstraintFb.VerticalLevel)
                            {
                                var difference = previous.VerticalLevel - bottomConstraintFb.VerticalLevel + 1;
                                var blocksOnTheRight = this._functionBlockIoConstraints.Where(fb => fb.HorizontalLevel == bottomConstraintFb.HorizontalLevel && fb.VerticalLevel > bottomConstraintFb.VerticalLevel);
                                foreach (var fb in blocksOnTheRight)
                                {
                                    fb.VerticalLevel += difference;
                                }
                                bottomConstraintFb.VerticalLevel += difference;
                            }
                        }
                    }
                    else // read.VerticalLevel < currentFbConstraint.VerticalLevel combination
                    {
                        for (int ref2 = 1; ref2 < currentFbConstraint.OutputConstraintsList.Count; ref2++)
                        {
                            var previous = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.OutputConstraintsList.ElementAt(ref2 - 1));
                            var bottomConstraintFb = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.OutputConstraintsList.ElementAt(ref2));
                            // For outputs, the second rule fixes a pair only when the earlier
                            // target's horizontal level is not below the later one's, which is the
                            // opposite comparison from the input pass.
                            if (previous.HorizontalLevel >= bottomConstraintFb.HorizontalLevel && previous.VerticalLevel >= bottomConstraintFb.VerticalLevel)
                            {
                                var difference = previous.VerticalLevel - bottomConstraintFb.VerticalLevel + 1;
                                var blocksOnTheRight = this._functionBlockIoConstraints.Where(fb => fb.HorizontalLevel == bottomConstraintFb.HorizontalLevel && fb.VerticalLevel > bottomConstraintFb.VerticalLevel);
                                foreach (var fb in blocksOnTheRight)
                                {
                                    fb.VerticalLevel += difference;
                                }
                                bottomConstraintFb.VerticalLevel += difference;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compacts vertical levels. Each block with a non-zero level is moved up one step at a
        /// time until a step would collide with another block, break an alignment, or fail a
        /// vertical check.
        /// </summary>
        private void GatherVerticalLevels()
        {
            var alignmentPreferences = new Dictionary<int, List<int>>();

            // Readers are visited last to first, and each visit replaces the stored reader. Each
            // source therefore ends up mapped to the earliest reader in list order.
            var functionBlockIoConstraintsReverse = this._functionBlockIoConstraints.ToList();
            functionBlockIoConstraintsReverse.Reverse();
            foreach (var functionBlockIoConstraint in functionBlockIoConstraintsReverse)
            {
                if (functionBlockIoConstraint.InputConstraintsList.Any())
                {
                    var front = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == functionBlockIoConstraint.InputConstraintsList.ElementAt(0));
                    foreach (var inputConstraint in functionBlockIoConstraint.InputConstraintsList)
                    {
                        if (!alignmentPreferences.ContainsKey(inputConstraint))
                        {
                            alignmentPreferences.Add(inputConstraint, new List<int> { functionBlockIoConstraint.DecompositionNumber });
                        }
                        else 
                        {
                            // The list always holds exactly one reader number, because the first
                            // visit creates it with one entry and later visits swap that entry.
                            alignmentPreferences[inputConstraint].RemoveAt(0);
                            alignmentPreferences[inputConstraint].Add(functionBlockIoConstraint.DecompositionNumber);
                        }
                    }
                }
            }

            // Inverts the map to reader → source. When a reader is mapped from several sources,
            // only the first entry enumerated is kept.
            var finalAlignments = new Dictionary<int, int>();
            foreach (var item in alignmentPreferences)
            {
                if (!finalAlignments.ContainsKey(item.Value.First()))
                {
                    finalAlignments.Add(item.Value.First(), item.Key);
                }
            }

            // The level filter is tested as the enumeration reaches each block, so it uses levels
            // changed by blocks handled earlier in this loop.
            foreach (var functionBlockIoConstraint in from fb in this._functionBlockIoConstraints where fb.VerticalLevel != 0 select fb)
            {
                bool reachedLevelZero = false;
                while (!reachedLevelZero)
                {
                    // Each step tries one level higher. Every exit path below, apart from reaching
                    // zero, undoes this step first.
                    functionBlockIoConstraint.VerticalLevel--;
                    var fbsTopLeftright = this._functionBlockIoConstraints
                                                .Where(fb => fb.DecompositionNumber != functionBlockIoConstraint.DecompositionNumber);
                    // Stops when the new level would put this block in the same cell (same
                    // vertical and horizontal level) as another block.
                    if (fbsTopLeftright.Any(fb => fb.VerticalLevel == functionBlockIoConstraint.VerticalLevel && fb.HorizontalLevel == functionBlockIoConstraint.HorizontalLevel))
                    {
                        functionBlockIoConstraint.VerticalLevel += 1;
                        break;
                    }

                    // A block with an alignment partner is not moved below that partner's vertical
                    // level. Here fbc is the same object as the block being moved.
                    if (finalAlignments.ContainsKey(functionBlockIoConstraint.DecompositionNumber))
                    {
                        var blockToAlignWith = this._functionBlockIoConstraints.SingleOrDefault(fbc => fbc.DecompositionNumber == finalAlignments[functionBlockIoConstraint.DecompositionNumber]);
                        var fbc = this._functionBlockIoConstraints.SingleOrDefault(fbc2 => fbc2.DecompositionNumber == functionBlockIoConstraint.DecompositionNumber);
                        if (fbc.VerticalLevel < blockToAlignWith.VerticalLevel)
                        {
                            functionBlockIoConstraint.VerticalLevel += 1;
                            break;
                        }         
                    }

                    // Runs both full checks after each step. For example, a source moved above an
                    // earlier sibling makes a check fail, and the step is undone.
                    if (!(this.CheckAllInputsVerticalConstraints() && this.CheckAllOutputsVerticalConstraints()))
                    {
                        functionBlockIoConstraint.VerticalLevel += 1;
                        break;
                    }

                    // Zero is the floor, so the move stops there after passing every check.
                    if (functionBlockIoConstraint.VerticalLevel == 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Read-only version of ComputeAllInputsVerticalConstraints that returns false at the first
        /// pair of sources it would have moved. It finds blocks by treating the loop index as the
        /// DecompositionNumber.
        /// </summary>
        private bool CheckAllInputsVerticalConstraints()
        {
            for (int fbIterator = this._functionBlockIoConstraints.Count - 1; fbIterator != 0; fbIterator--)
            {
                var currentFbConstraint = this._functionBlockIoConstraints.Single(f => f.DecompositionNumber == fbIterator);
                if (currentFbConstraint.InputConstraintsList.Count > 1)
                {
                    var read = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.InputConstraintsList.ElementAt(0));
                    if (read.VerticalLevel >= currentFbConstraint.VerticalLevel)
                    {
                        for (int i = 1; i < currentFbConstraint.InputConstraintsList.Count; i++)
                        {
                            var previous = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.InputConstraintsList.ElementAt(i-1));
                            var bottom = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.InputConstraintsList.ElementAt(i));
                            if (previous.VerticalLevel >= bottom.VerticalLevel) return false;
                        }
                    }
                    else // read.VerticalLevel < currentFbConstraint.VerticalLevel combination
                    {
                        for (int i = 1; i < currentFbConstraint.InputConstraintsList.Count; i++)
                        {
                            var previous = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.InputConstraintsList.ElementAt(i-1));
                            var bottom = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.InputConstraintsList.ElementAt(i));
                            if (previous.HorizontalLevel <= bottom.HorizontalLevel && previous.VerticalLevel >= bottom.VerticalLevel)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Read-only version of ComputeAllOutputsVerticalConstraints that returns false at the
        /// first pair of targets it would have moved. It covers every block, including block 0.
        /// </summary>
        private bool CheckAllOutputsVerticalConstraints()
        {
            for (int fbIterator = 0; fbIterator < this._functionBlockIoConstraints.Count; fbIterator++)
            {
                var currentFbConstraint = this._functionBlockIoConstraints.Single(f => f.DecompositionNumber == fbIterator);
                if (currentFbConstraint.OutputConstraintsList.Count > 1)
                {
                    var read = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.OutputConstraintsList.ElementAt(0));
                    if (read.VerticalLevel >= currentFbConstraint.VerticalLevel)
                    {
                        for (int i = 1; i < currentFbConstraint.OutputConstraintsList.Count; i++)
                        {
                            var previous = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.OutputConstraintsList.ElementAt(i-1));
                            var bottom = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.OutputConstraintsList.ElementAt(i));
                            if (previous.VerticalLevel >= bottom.VerticalLevel)
                            {
                                return false;
                            }
                        }
                    }
                    else // read.VerticalLevel < currentFbConstraint.VerticalLevel combination
                    {
                        for (int i = 1; i < currentFbConstraint.OutputConstraintsList.Count; i++)
                        {
                            var previous = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.OutputConstraintsList.ElementAt(i-1));
                            var bottom = this._functionBlockIoConstraints.Single(fb => fb.DecompositionNumber == currentFbConstraint.OutputConstraintsList.ElementAt(i));
                            if (previous.HorizontalLevel >= bottom.HorizontalLevel && previous.VerticalLevel >= bottom.VerticalLevel)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Reorder InputConstraints and OutputConstraints for functionBlockIoConstraints in order to respect vertical constraints
        /// </summary>
        private void ReorderIoConstraints()
        {
            foreach (var functionBlockIoConstraint in this._functionBlockIoConstraints)
            {
                // INPUTS
                if (functionBlockIoConstraint.InputConstraintsList.Count > 1)
                {
                    // Picks the source blocks in list order. A source number listed twice yields
                    // one block here.
                    var functionBlockIoConstraints = this._functionBlockIoConstraints.Where(fb => functionBlockIoConstraint.InputConstraintsList.Contains(fb.DecompositionNumber));
                    // Orders sources by their final vertical level, with horizontal level breaking
                    // ties. OrderBy is stable, so full ties keep list order.
                    functionBlockIoConstraints = functionBlockIoConstraints.OrderBy(fb => fb.VerticalLevel)
                                                                           .ThenBy(fb => fb.HorizontalLevel)
                                                                           .ToList();
                    functionBlockIoConstraint.ApplyInputConstraints(functionBlockIoConstraints.Select(fb => fb.DecompositionNumber));
                }

                // OUTPUTS
                if (functionBlockIoConstraint.OutputConstraintsList.Count > 1)
                {
                    // Same reordering for targets. The result is handed to ApplyOutputConstraints
                    // as a sequence of block numbers.
                    var functionBlockIoConstraints = this._functionBlockIoConstraints.Where(fb => functionBlockIoConstraint.OutputConstraintsList.Contains(fb.DecompositionNumber));
                    functionBlockIoConstraints = functionBlockIoConstraints.OrderBy(fb => fb.VerticalLevel)
                                                                           .ThenBy(fb => fb.HorizontalLevel)
                                                                           .ToList();
                    functionBlockIoConstraint.ApplyOutputConstraints(functionBlockIoConstraints.Select(fb => fb.DecompositionNumber));
                }
            }
        }
    }
}
