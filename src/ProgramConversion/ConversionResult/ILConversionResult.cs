using System.Collections.Generic;
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult
{
    /// <summary>
    /// Store Conversion result state for IL program conversion.
    /// </summary>
    public class ILConversionResult : ConversionResult
    {
        /// <summary>
        /// Service to know the configurable information depending on the current controller.
        /// </summary>
        private static readonly IManagementLevelService ManagementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();

        /// <summary>
        /// The maxxed main instructions.
        /// </summary>
        protected readonly List<LadderInstruction> _mainInstructions;

        /// <summary>
        /// The real main instructions.
        /// </summary>
        protected readonly List<LadderInstruction> _significantMainInstructions;

        /// <summary>
        /// Shared instructions.
        /// </summary>
        private readonly IList<LadderInstruction> _sharedInstructions;

        /// <summary>
        /// Gets the index of the instruction not to be validated.
        /// </summary>
        /// <value>The index of the instruction not to be validated.</value>
        public virtual IEnumerable<int> IndexNotToBeValidated
        {
            get
            {
                // Indexes are collected in ascending order, so a caller removing them one by one
                // must go from the highest index down or the later ones shift.
                List<int> indexToRemove = new List<int>();
                for (int iIndex = 0; iIndex < this.Instructions.Count(); iIndex++)
                {
                    if (!this.Instructions.ElementAt(iIndex).ToValid)
                    {
                        indexToRemove.Add(iIndex);
                    }
                }

                return indexToRemove;
            }
        }

        /// <summary>
        /// Gets main instructions.
        /// </summary>
        public IEnumerable<LadderInstruction> MainInstructions
        {
            get
            {
                return _mainInstructions;
            }
        }

        /// <summary>
        /// Gets main instructions.
        /// </summary>
        public virtual IEnumerable<LadderInstruction> Instructions
        {
            get
            {
                return _mainInstructions;
            }
        }

        /// <summary>
        /// Gets main instructions.
        /// </summary>
        /// <remarks>The SignificantInstructions may not be bounded to the same ladder entity as the actual instruction. For UI purpose only.</remarks>
        public virtual IEnumerable<LadderInstruction> InternalSignificantInstructions
        {
            get
            {
                return _significantMainInstructions;
            }
        }

        /// <summary>
        /// Gets instructions within a FBD View.
        /// </summary>
        /// <remarks>The SignificantInstructions may not be bounded to the same ladder entity as the actual instruction. For UI purpose only.</remarks>
        public virtual IEnumerable<LadderInstruction> SignificantInstructions
        {
            get
            {
                return _significantMainInstructions;
            }
        }

        /// <summary>
        /// Create an instance of <see cref="ILConversionResult"/>.
        /// </summary>
        public ILConversionResult()
        {
            // The main and significant lists are kept the same length so that an index means the
            // same position in both; every public edit below touches both lists together.
            _mainInstructions = new List<LadderInstruction>();
            _significantMainInstructions = new List<LadderInstruction>();
            _sharedInstructions = new List<LadderInstruction>();
        }

        /// <summary>
        /// Add a main instruction.
        /// </summary>
        /// <param name="mainInstruction">
        /// The main instruction to add.
        /// </param>
        public void AddMainInstruction(LadderInstruction mainInstruction)
        {
            _mainInstructions.Add(mainInstruction);
            _significantMainInstructions.Add(mainInstruction);
        }

        /// <summary>
        /// Add main instructions.
        /// </summary>
        /// <param name="mainInstructions">
        /// The main instructions to add.
        /// </param>
        public void AddMainInstructions(IEnumerable<LadderInstruction> mainInstructions)
        {
            _mainInstructions.AddRange(mainInstructions);
            _significantMainInstructions.AddRange(mainInstructions);
        }

        /// <summary>
        /// Insert a main instruction.
        /// </summary>
        /// <param name="index">
        /// The insertion index.
        /// </param>
        /// <param name="mainInstruction">
        /// The instruction to insert.
        /// </param>
        public void InsertMainInstruction(int index, LadderInstruction mainInstruction)
        {
            _mainInstructions.Insert(index, mainInstruction);
            // The same instance is put in both lists; only FunctionBlockILConversionResult makes
            // the two lists diverge at a position.
            _significantMainInstructions.Insert(index, mainInstruction);
        }

        /// <summary>
        /// Replace the element at the given index to new instruction.
        /// </summary>
        /// <param name="index">
        /// The index to replace instruction.
        /// </param>
        /// <param name="mainInstruction">
        /// The instruction.
        /// </param>
        public void ReplaceMainInstruction(int index, LadderInstruction mainInstruction)
        {
            _mainInstructions[index] = mainInstruction;
            _significantMainInstructions[index] = mainInstruction;
        }

        /// <summary>
        /// Remove the instruction at the given index.
        /// </summary>
        /// <param name="index">
        /// The index.
        /// </param>
        public void RemoveMainInstruction(int index)
        {
            _mainInstructions.RemoveAt(index);
            _significantMainInstructions.RemoveAt(index);
        }

        /// <summary>
        /// Clear instructions.
        /// </summary>
        public void ClearMainInstructions()
        {
            _mainInstructions.Clear();
            _significantMainInstructions.Clear();
        }

        /// <summary>
        /// Concat a conversion result to this conversion result.
        /// </summary>
        /// <param name="conversionResult">
        /// The conversion result to concat.
        /// </param>
        /// <param name="oper">
        /// The operator we should use for concatenating conversion results.
        /// </param>
        public void Concat(ILConversionResult conversionResult, string oper)
        {
            if (conversionResult.MainInstructions.Any())
            {
                // Only the first instruction gets the operator prefix. For example, oper "AND" and
                // a first instruction "(B" give "AND(B"; the rest are copied unchanged.
                LadderInstruction firstMainInstruction = conversionResult.MainInstructions.ElementAt(0);

                // The first instruction cannot have an included instruction
                LadderInstruction operationMain = new LadderInstruction(firstMainInstruction.LadderEntityId, string.Format(CultureInfo.InvariantCulture, "{0}{1}", oper, firstMainInstruction.Instruction));
                // A new instruction is built for the prefixed first element, so the joined
                // result's own instruction objects are left untouched.
                _mainInstructions.Add(operationMain);
                _significantMainInstructions.Add(operationMain);

                for (int index = 1; index < conversionResult.MainInstructions.Count(); index++)
                {
                    _mainInstructions.Add(conversionResult.MainInstructions.ElementAt(index));
                    _significantMainInstructions.Add(conversionResult.MainInstructions.ElementAt(index));
                }
            }
        }

        /// <summary>
        /// Append error to the conversion.
        /// </summary>
        /// <param name="conversionResult">
        /// The conversion.
        /// </param>
        public void AppendErrors(ILConversionResult conversionResult)
        {
            // Only errors are carried over; the warnings of the joined result are not copied.
            Errors.AddRange(conversionResult.Errors);
        }

        /// <summary>
        /// Add a ladder error.
        /// </summary>
        /// <param name="msgViewModel">
        /// The error to add.
        /// </param>
        public void AddLadderError(DebugMessageViewModelBase msgViewModel)
        {
            _errors.Add(msgViewModel);
        }

        /// <summary>
        /// Add a ladder error.
        /// </summary>
        /// <param name="errorMessage">
        /// The error to add.
        /// </param>
        /// <param name="item">
        /// The related ladder entity.
        /// </param>
        /// <param name="preventConversion">
        /// A value indicating whether the conversion should be stopped.
        /// </param>
        public void AddLadderError(string errorMessage, LadderElementViewModel item = null, bool preventConversion = true)
        {
            // Errors added through this overload stop the conversion unless preventConversion is
            // passed as false.
            _errors.Add(new DebugMessageViewModelBase(errorMessage, item, MessageLevel.Error, MessageSource.Conversion, preventConversion, true, false));
        }

        /// <summary>
        /// Add a ladder warning.
        /// </summary>
        /// <param name="message">
        /// The warning to add.
        /// </param>
        public void AddLadderWarning(string message)
        {
            _warnings.Add(new DebugMessageViewModelBase(message, null, MessageLevel.Warning, MessageSource.Conversion, false, true, false));
        }

        /// <summary>
        /// Remove all useless parenthesis.
        /// </summary>
        public virtual void RemoveUselessParenthesis()
        {
            // Each list is optimized separately; because both start with the same length and
            // contents at matching positions, the removals are expected to line up and keep the
            // indexes in step.
            IEnumerable<LadderInstruction> optimizedList = RemoveUselessParenthesis(_mainInstructions);
            _mainInstructions.Clear();
            _mainInstructions.AddRange(optimizedList);
            IEnumerable<LadderInstruction> optimizedSignificant = RemoveUselessParenthesis(_significantMainInstructions);
            _significantMainInstructions.Clear();
            _significantMainInstructions.AddRange(optimizedSignificant);
        }

        /// <summary>
        /// Translates the input output.
        /// </summary>
        public virtual void TranslateInputOutput()
        {
        }

        /// <summary>
        /// Translates the operand.
        /// </summary>
        /// <param name="ladderElementViewModels">The ladder element view models.</param>
        public virtual void TranslateOperandEveryWhere(IEnumerable<LadderElementViewModel> ladderElementViewModels)
        {
            TranslateOperandEveryWhere(ladderElementViewModels, _mainInstructions);
            TranslateOperandEveryWhere(ladderElementViewModels, _significantMainInstructions);
        }

        /// <summary>
        /// Retrieves the first element according to predicate.
        /// </summary>
        /// <param name="ladderEntityId">The ladder entity identifier.</param>
        /// <returns></returns>
        public LadderInstruction GetFirstSharedInstruction(Guid ladderEntityId)
        {
            // First throws when no main instruction belongs to this ladder entity, so callers must
            // know the entity was converted.
            return _mainInstructions.First(m => m.LadderEntityId != null && m.LadderEntityId.Equals(ladderEntityId));
        }

        /// <summary>
        /// Get the previous element relative to shared element.
        /// </summary>
        public LadderInstruction GetPreviousSharedInstruction()
        {
            // The shared run is found by the entity of the first stacked shared instruction. If
            // the run starts the list, index -1 makes ElementAt throw; if no instruction matches,
            // FindIndex gives -1 and this asks for index -2.
            return _mainInstructions.ElementAt(
                _mainInstructions.FindIndex(m => m.LadderEntityId != null && m.LadderEntityId.Equals(_sharedInstructions.First().LadderEntityId)) - 1);
        }

        /// <summary>
        /// Get the next element to shared element.
        /// </summary>
        public LadderInstruction GetNextSharedInstruction()
        {
            // The shared instructions are assumed to lie next to each other in the main list, so
            // the element after them sits Count places past the first one.
            return _mainInstructions.ElementAt(
                _mainInstructions.FindIndex(m => m.LadderEntityId != null && m.LadderEntityId.Equals(_sharedInstructions.First().LadderEntityId)) + _sharedInstructions.Count);
        }

        /// <summary>
        /// Insert a new element in the list.
        /// </summary>
        /// <param name="instruction">The instruction to add</param>
        public void InsertSharedInstructions(LadderInstruction instruction)
        {
            instruction.SetIsReallyShared();
            // Inserting at the front keeps _sharedInstructions.First() on the earliest
            // instruction, which the lookups above use to find where the shared run starts.
            _sharedInstructions.Insert(0, instruction);
        }

        /// <summary>
        /// Add a new element in the list.
        /// </summary>
        /// <param name="instruction">The instruction to add</param>
        public void AddSharedInstructions(LadderInstruction instruction)
        {
            instruction.SetIsReallyShared();
            _sharedInstructions.Add(instruction);
        }

        /// <summary>
        /// Checks if SharedInstructions contains elements.
        /// </summary>
        /// <returns>boolean value</returns>
        public virtual bool HasSharedInstructions()
        {
            // This reads the flags on the main instructions, not the stacked list;
            // HasStackedSharedInstructions checks the stacked list.
            return _mainInstructions.Any(i => i.IsShared && !i.IsFromSharedInstruction);
        }
        
        /// <summary>
        /// Checks if SharedInstructions contains elements.
        /// </summary>
        /// <returns>boolean value</returns>
        public bool HasStackedSharedInstructions()
        {
            return _sharedInstructions.Any();
        }

        /// <summary>
        /// Replaces the shared element by the FIRST element.
        /// </summary>
        /// <param name="contactInstruction">
        /// The contact instruction.
        /// </param>
        public void ReplaceSharedInstruction(LadderInstruction contactInstruction)
        {
            // The contact is inserted before the shared run, so the run then starts at index + 1
            // and is removed there once for each stacked instruction.
            int index = _mainInstructions.FindIndex(m => m.LadderEntityId != null && m.LadderEntityId.Equals(_sharedInstructions.First().LadderEntityId));
            InsertMainInstruction(index, contactInstruction);
            int i;
            int j;
            foreach (var sharedInstruction in _sharedInstructions)
            {
                // The position stays fixed because each RemoveAt shifts the next shared
                // instruction into the same slot. Both lists are trimmed so they keep the same
                // length.
                i = index + 1;
                j = index + 1;
                _mainInstructions.RemoveAt(i);
                _significantMainInstructions.RemoveAt(j);
            }

            // Cleared only after the loop, because the count of removals comes from this list.
            _sharedInstructions.Clear();
        }

        /// <summary>
        /// Clones the shared instructions.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<LadderInstruction> CloneSharedInstructions()
        {
            // Select is deferred, so the clones are made only when the result is enumerated, and
            // again on each enumeration.
            return _sharedInstructions.Select(i => i.Clone() as LadderInstruction);
        }

        /// <summary>
        /// Determines whether the specified instruction is open parenthesis instruction.
        /// </summary>
        /// <param name="instruction">The instruction.</param>
        /// <returns>
        ///   <c>true</c> if the specified instruction is open parenthesis instruction; otherwise, <c>false</c>.
        /// </returns>
        protected static bool IsOpenParenthesisInstruction(string instruction)
        {
            return instruction.StartsWith("AND(") || instruction.StartsWith("OR(");
        }

        /// <summary>
        /// Removes the useless parenthesis.
        /// </summary>
        /// <param name="ladderInstructions">The ladder instructions.</param>
        /// <returns></returns>
        protected static IEnumerable<LadderInstruction> RemoveUselessParenthesis(IEnumerable<LadderInstruction> ladderInstructions)
        {
            var optimizedList = new List<LadderInstruction>();
            var removal = new List<int>();
            var index = 0;

            foreach (var item in ladderInstructions)
            {
                // An empty instruction keeps its position as an empty LadderInstruction, so the
                // output still lines up index for index with the input.
                if (string.IsNullOrEmpty(item.Instruction))
                {
                    // add a bad instruction to signify that an error should appear at this position on the fbd
                    optimizedList.Add(new LadderInstruction());
                }
                else if (item.Instruction.Contains("LD("))
                {
                    var idx = RetrieveClosingParenthesisIndex(ladderInstructions, index);
                    if (idx >= 0)
                    {
                        // "LD(" becomes "LD" and the matching ")" is marked for removal. The
                        // closing index found in the input is valid in optimizedList because each
                        // input item adds exactly one output item.
                        optimizedList.Add(new LadderInstruction(item.LadderEntityId, item.Instruction.Replace("LD(", "LD")));
                        removal.Add(idx);
                    }
                    else
                    {
                        optimizedList.Add(item);
                    }
                }
                else if (item.Instruction.Contains("AND((") || item.Instruction.Contains("OR(("))
                {
                    var idx = RetrieveClosingParenthesisIndex(ladderInstructions, index);
                    if (idx >= 0)
                    {
                        // Only one of the two parentheses is dropped: "AND((" becomes "AND(" and
                        // one matching ")" is removed.
                        optimizedList.Add(new LadderInstruction(item.LadderEntityId, item.Instruction.Replace("((", "(")));
                        removal.Add(idx);
                    }
                    else
                    {
                        optimizedList.Add(item);
                    }
                }
                else
                {
                    optimizedList.Add(item);
                }

                index++;
            }

            // Removing from the highest index down keeps the lower indexes still to be removed
            // valid.
            foreach (var indexToRemove in removal.OrderByDescending(i => i))
            {
                optimizedList.RemoveAt(indexToRemove);
            }

            // The second step of optimization depends on the management level of the current
            // catalog version; without it only the first step is applied.
            if (!ManagementLevelService.GetManagementLevelFollowingCatalogVersion(ManagementLevelService.CurrentCatalogVersion).SupportsParenthesisOptimization())
            {
                return optimizedList;
            }

            return OptimizeParenthesis(optimizedList);
        }        

        /// <summary>
        /// Attempt to optimize parenthesis in instructions.
        /// </summary>
        /// <param name="ladderInstructions">
        /// The Ladder instructions.
        /// </param>
        /// <returns>
        /// The instructions with optimized parenthesis.
        /// </returns>
        private static List<LadderInstruction> OptimizeParenthesis(List<LadderInstruction> ladderInstructions)
        {
            List<LadderInstruction> optimizedList = new List<LadderInstruction>();
            for (var index = 0; index < ladderInstructions.Count; index++)
            {
                var item = ladderInstructions[index];
                if (IsOpenParenthesisInstruction(item.Instruction))
                {
                    // retrieve closing parenthesis at same level if it exists
                    var idx = RetrieveClosingParenthesisIndex(ladderInstructions, index);
                    // A group with nothing between its opening and closing parenthesis, or with no
                    // matching close (-1), is copied as it is.
                    if (idx > index + 1)
                    {
                        // The items between the parenthesis if any
                        var items = OptimizeParenthesis(ladderInstructions.GetRange(index + 1, idx - index - 1));
                        // For "AND(" the bare operator is "AND" and the opening form is "AND(".
                        // Trailing items that start with "AND" but not "AND(" are moved after the
                        // group.
                        int oppositeOperatorIndex = item.Instruction.IndexOf('(');
                        string oppositeOperator = item.Instruction.Substring(0, oppositeOperatorIndex);
                        string processedOperator = item.Instruction.Substring(0, oppositeOperatorIndex + 1);
                        var trailing = new List<LadderInstruction>();
                        var last = items.LastOrDefault();
                        while (last != null && last.Instruction.StartsWith(oppositeOperator) && !last.Instruction.StartsWith(processedOperator))
                        {
                            trailing.Insert(0, last);
                            items.RemoveAt(items.Count - 1);
                            last = items.LastOrDefault();
                        }

                        // If every inner item was moved out, the group is written without its
                        // parenthesis: "AND(X" becomes "AND X" once "AND(" is replaced by "AND",
                        // and the ")" is dropped.
                        if (items.Count == 0)
                        {
                            optimizedList.Add(
                                new LadderInstruction(item.LadderEntityId, item.Instruction.Replace(processedOperator, oppositeOperator)));
                        }
                        else
                        {
                            optimizedList.Add(item);
                            optimizedList.AddRange(items);
                            optimizedList.Add(ladderInstructions[idx]);
                        }

                        optimizedList.AddRange(trailing);
                        // The loop jumps past the closing parenthesis; the for increment then
                        // moves on to the item after it.
                        index = idx;
                    }
                    else
                    {
                        optimizedList.Add(item);
                    }
                }
                else
                {
                    optimizedList.Add(item);
                }
            }

            return optimizedList;
        }

        /// <summary>
        /// Retrieves the index of the closing parenthesis at same level.
        /// </summary>
        /// <param name="instructions">The instructions.</param>
        /// <param name="startIndex">The start index.</param>
        /// <returns></returns>
        private static int RetrieveClosingParenthesisIndex(IEnumerable<LadderInstruction> instructions, int startIndex)
        {
            var openParenthesisNumber = 0;
            // -1 means no opening level has been recorded yet. The first opening instruction, the
            // one at startIndex, sets how many ")" must close together.
            var parenthesisLevel = -1;
            for (var index = startIndex; index < instructions.Count(); index++)
            {
                var item = instructions.ElementAt(index).Instruction;
                if (item.Contains("AND(") || item.Contains("OR(") || item.Contains("LD("))
                {
                    // Only "(" before any "[" is counted, so parentheses inside a bracketed part
                    // do not change the depth. For example, "AND((" adds 2.
                    openParenthesisNumber += item.Split(new[] { "[" }, StringSplitOptions.None)[0].ToCharArray().ToList().Count(c => c.Equals('('));
                    if (parenthesisLevel == -1)
                    {
                        parenthesisLevel = openParenthesisNumber;
                    }
                }
                else if (item.Equals(")"))
                {
                    openParenthesisNumber--;

                    if (openParenthesisNumber == 0)
                    {
                        // When the level is above 1, the ")" lines just before this one must all
                        // be closing lines too; otherwise the group cannot be simplified and -1 is
                        // returned.
                        for (var x = 1; x < parenthesisLevel; x++)
                        {
                            if (index - x < 0 || !instructions.ElementAt(index - x).Instruction.Equals(")"))
                            {
                                // don't optimize parenthesis in the following situations :
                                // LD A AND (B AND (C OR D)) is not converted - expected meaning in LD is not the same as the one in original program
                                // (A OR B) AND C is not converted - expected meaning is the same, but we cannot write simply A OR B AND C
                                return -1;
                            }
                        }

                        return index;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Translates the operand.
        /// </summary>
        /// <param name="ladderElementViewModels">The ladder element view models.</param>
        /// <param name="ladderInstructions">The ladder instructions.</param>
        protected static void TranslateOperandEveryWhere(IEnumerable<LadderElementViewModel> ladderElementViewModels, IList<LadderInstruction> ladderInstructions)
        {
            for (var i = 0; i < ladderInstructions.Count; i++)
            {
                var mainInstruction = ladderInstructions[i];
                // Instructions with no ladder entity cannot be matched to a view model and are
                // skipped.
                if (mainInstruction.LadderEntityId == null)
                {
                    continue;
                }

                var ladderComparatorViewModel = ladderElementViewModels.FirstOrDefault(l => l.Entity.Id == mainInstruction.LadderEntityId) as LadderComparatorViewModel;
                // "AND(" opens a group and is left unchanged.
                if (ladderComparatorViewModel != null && ladderComparatorViewModel.IsOperationInstruction && !mainInstruction.Instruction.StartsWith("AND("))
                {
                    if (mainInstruction.Instruction.StartsWith("AND"))
                    {
                        // Only the "AND" prefix is swapped, keeping the rest as it is. For
                        // example, "AND [x]" becomes "OPER [x]".
                        ladderInstructions[i] = new LadderInstruction(mainInstruction.LadderEntityId, string.Format("{0}{1}", "OPER", mainInstruction.Instruction.Substring("AND".Length)));
                    }
                }
            }
        }        
    }
}
