/*
 * Tracks which PLC addresses each ladder element and each IL instruction line of one rung uses, so
 * that edits can be compared against what was recorded before. A caller registers a view model,
 * asks GetDescriptorsDiff with the element's new content to get the stored old usages paired with
 * freshly computed ones, and then stores the new set. Extraction parses instructions into operands
 * and walks them recursively down to variable texts. It normalises each one (bit extractions,
 * function block members, indexed memory bits, bus coupler forms) and keeps only the addresses of
 * PLC objects they resolve to. The aggregate queries read the ladder map or the IL map, depending
 * on which view the rung controller has selected.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Usages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Controllers.ModuleProgramWorkspace;
    using Controllers.ModuleProgramWorkspace.IL;
    using Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using Entities;
    using Entities.Program.Pou;
    using Helpers;
    using Microsoft.Practices.ServiceLocation;
    using ProgramValidation;
    using ProgramValidation.Enums;
    using ProgramValidation.Models;
    using OperationParser.Engine;

    public class RungControllerUsages
    {
        // PRIVATE FIELDS
        private readonly IInstructionParserEngine _instructionParserEngine;
        private readonly IProgramUsagesService _programUsagesService;
        private readonly ISoMachineBasicContext _soMachineBasicContext;
        private readonly IRungController _rungController;
        /// <summary>
        /// Each registered ladder element mapped to its last stored usages; an entry exists from
        /// RegisterLadderElementViewModel until UnregisterLadderElementViewModel, and every ladder
        /// GetDescriptorsDiff overload needs it to be present.
        /// </summary>
        private readonly Dictionary<LadderElementViewModel, UsedAndEqUsedDescriptors> _ladderElementsUsages;
        /// <summary>
        /// Same role as the ladder map, for IL instruction lines; the two maps are filled
        /// independently and both keep their entries whichever view is selected.
        /// </summary>
        private readonly Dictionary<InstructionLineViewModel, UsedAndEqUsedDescriptors> _instructionLinesUsages;

        #region Public Properties

        /// <summary>
        /// Read through the controller on each access, so it always reflects the entity the
        /// controller holds at that moment.
        /// </summary>
        public Guid RungEntityId
        {
            get { return _rungController.Entity.Id; }
        }

        /// <summary>
        /// True as soon as either map has a key, whichever view is selected; entries emptied by
        /// ClearDescriptorsList still count.
        /// </summary>
        public bool HasRegisteredItems
        {
            get { return _ladderElementsUsages.Any() || _instructionLinesUsages.Any(); }
        }

        #endregion Public Properties

        public RungControllerUsages(IProgramUsagesService programUsagesService, ISoMachineBasicContext soMachineBasicContext, IRungController rungController)
        {
            // The parser engine comes from the global service locator rather than the constructor,
            // so a locator must be configured before any instance is created.
            _instructionParserEngine = ServiceLocator.Current.GetInstance<IInstructionParserEngine>();
            _programUsagesService = programUsagesService;
            _soMachineBasicContext = soMachineBasicContext;
            _rungController = rungController;
            _ladderElementsUsages = new Dictionary<LadderElementViewModel, UsedAndEqUsedDescriptors>();
            _instructionLinesUsages = new Dictionary<InstructionLineViewModel, UsedAndEqUsedDescriptors>();
        }

        #region Internal methods

        /// <summary>
        /// Starts the element with an empty usage set; registering the same view model twice
        /// throws, so each registration must be matched by one unregistration.
        /// </summary>
        internal void RegisterLadderElementViewModel(LadderElementViewModel ladderElementViewModel)
        {
            if (_ladderElementsUsages.ContainsKey(ladderElementViewModel))
            {
                throw new InvalidOperationException();
            }

            _ladderElementsUsages.Add(ladderElementViewModel, new UsedAndEqUsedDescriptors());
        }

        /// <summary>
        /// Throws when the element was never registered or was already removed, which keeps
        /// register/unregister calls strictly paired.
        /// </summary>
        internal void UnregisterLadderElementViewModel(LadderElementViewModel ladderElementViewModel)
        {
            if (!_ladderElementsUsages.ContainsKey(ladderElementViewModel))
            {
                throw new InvalidOperationException();
            }

            _ladderElementsUsages.Remove(ladderElementViewModel);
        }

        /// <summary>
        /// Mirrors ladder registration for IL lines, with the same rule that a duplicate
        /// registration throws.
        /// </summary>
        internal void RegisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel)
        {
            if (_instructionLinesUsages.ContainsKey(instructionLineViewModel))
            {
                throw new InvalidOperationException();
            }

            _instructionLinesUsages.Add(instructionLineViewModel, new UsedAndEqUsedDescriptors());
        }

        /// <summary>
        /// Throws on an unknown line, like the ladder counterpart.
        /// </summary>
        internal void UnregisterInstructionLineViewModel(InstructionLineViewModel instructionLineViewModel)
        {
            if (!_instructionLinesUsages.ContainsKey(instructionLineViewModel))
            {
                throw new InvalidOperationException();
            }

            _instructionLinesUsages.Remove(instructionLineViewModel);
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unregistered element, so
        /// registration must come first. The old usages are returned as stored and are not
        /// recomputed.
        /// </summary>
        internal IlLadderOldAndNewDescriptors GetDescriptorsDiff(LadderBinaryInstructionViewModel ladderBinaryInstructionViewModel, List<BinaryInstruction> newBinaryInstructions, bool hasTempMemories)
        {
            var oldUsages = _ladderElementsUsages[ladderBinaryInstructionViewModel];
            var allNewDescriptors = new List<string>();
            var multiOperandDescriptors = new List<string>();

            // new binary instructions and old binary instruction have the same number of elements
            if (newBinaryInstructions.Count >= 3 && hasTempMemories)
            {
                // The first and last instructions are skipped. Each middle instruction except the
                // one at Count-2 contributes only its right and single operands, and its left
                // operands are set aside. The one at Count-2 contributes all its operands.
                // Example: Count 5 gives i = 1, 2, 3, where 1 and 2 are multi-operand and 3 is
                // full. Count 3 gives only i = 1, which equals Count-2 and so takes the full path.
                for (int i = 1; i < newBinaryInstructions.Count - 1; i++)
                {
                    BinaryInstruction binaryInstruction = newBinaryInstructions.ElementAt(i);
                    if (i != newBinaryInstructions.Count - 2)
                    {
                        List<string> disabledDescriptors;
                        allNewDescriptors.AddRange(GetMultiOperandBinaryInstructionDescriptors(_rungController, binaryInstruction, true, out disabledDescriptors));
                        multiOperandDescriptors.AddRange(disabledDescriptors);
                    }
                    else
                    {
                        allNewDescriptors.AddRange(GetBinaryInstructionDescriptors(_rungController, binaryInstruction));
                    }
                }
            }
            else
            {
                foreach (BinaryInstruction binaryInstruction in newBinaryInstructions)
                {
                    allNewDescriptors.AddRange(GetBinaryInstructionDescriptors(_rungController, binaryInstruction));
                }
            }

            // Except removes every set-aside left operand address, even one that also appears as a
            // right operand or in the full instruction. It also yields distinct values, so the new
            // list has no duplicates in either branch.
            var newUsages = new UsedAndEqUsedDescriptors(allNewDescriptors.Except(multiOperandDescriptors));
            return new IlLadderOldAndNewDescriptors(oldUsages, newUsages);
        }

        /// <summary>
        /// Each supplied text is normalised and resolved to a PLC address. Texts that resolve to
        /// nothing are dropped, and duplicates across texts are kept.
        /// </summary>
        internal IlLadderOldAndNewDescriptors GetDescriptorsDiff(DeviceBasedLadderElementViewModel deviceBasedLadderElement, IEnumerable<string> newLadderDescriptors)
        {
            var oldUsages = _ladderElementsUsages[deviceBasedLadderElement];
            var allNewDescriptors = new List<string>();
            allNewDescriptors.AddRange(GetDescriptors(_rungController, newLadderDescriptors));
            var newUsages = new UsedAndEqUsedDescriptors(allNewDescriptors);
            
            return new IlLadderOldAndNewDescriptors(oldUsages, newUsages);
        }

        /// <summary>
        /// Same computation as the device-based overload; only the key type of the lookup differs.
        /// </summary>
        internal IlLadderOldAndNewDescriptors GetDescriptorsDiff(LadderJumpOrCallViewModel ladderJumpOrCallViewModel, IEnumerable<string> newLadderDescriptors)
        {
            var oldUsages = _ladderElementsUsages[ladderJumpOrCallViewModel];
            var allNewDescriptors = new List<string>();
            allNewDescriptors.AddRange(GetDescriptors(_rungController, newLadderDescriptors));
            var newUsages = new UsedAndEqUsedDescriptors(allNewDescriptors);

            return new IlLadderOldAndNewDescriptors(oldUsages, newUsages);
        }

        /// <summary>
        /// IL counterpart of the ladder binary overload, with the same skipping of the first and
        /// last instructions and the same removal of left operands. It reads the instruction line
        /// map, so the line must be registered.
        /// </summary>
        internal IlLadderOldAndNewDescriptors GetDescriptorsDiff(InstructionLineViewModel instructionLineViewModel, List<BinaryInstruction> newBinaryInstructions, bool hasTempMemories)
        {
            var oldUsages = _instructionLinesUsages[instructionLineViewModel];
            var allNewDescriptors = new List<string>();
            var multiOperandDescriptors = new List<string>();

            //new binary instructions and old binary instruction have the same number of elements
            if (newBinaryInstructions.Count >= 3 && hasTempMemories)
            {
                for (int i = 1; i < newBinaryInstructions.Count - 1; i++)
                {
                    BinaryInstruction binaryInstruction = newBinaryInstructions.ElementAt(i);
                    if (i != newBinaryInstructions.Count - 2)
                    {
                        List<string> disabledDescriptors;
                        allNewDescriptors.AddRange(GetMultiOperandBinaryInstructionDescriptors(_rungController, binaryInstruction, true, out disabledDescriptors));
                        multiOperandDescriptors.AddRange(disabledDescriptors);
                    }
                    else
                    {
                        allNewDescriptors.AddRange(GetBinaryInstructionDescriptors(_rungController, binaryInstruction));
                    }
                }
            }
            else
            {
                foreach (BinaryInstruction binaryInstruction in newBinaryInstructions)
                {
                    allNewDescriptors.AddRange(GetBinaryInstructionDescriptors(_rungController, binaryInstruction));
                }
            }

            var newUsages = new UsedAndEqUsedDescriptors(allNewDescriptors.Except(multiOperandDescriptors));
            return new IlLadderOldAndNewDescriptors(oldUsages, newUsages);
        }

        /// <summary>
        /// Derives the new usages from a single raw instruction text instead of pre-parsed
        /// instructions; an empty text yields an empty new set.
        /// </summary>
        internal IlLadderOldAndNewDescriptors GetDescriptorsDiff(InstructionLineViewModel instructionLineViewModel, string instruction)
        {
            var oldUsages = _instructionLinesUsages[instructionLineViewModel];
            var allNewDescriptors = new List<string>();
            allNewDescriptors.AddRange(GetInstructionDescriptors(_rungController, instruction));

            var newUsages = new UsedAndEqUsedDescriptors(allNewDescriptors);
            return new IlLadderOldAndNewDescriptors(oldUsages, newUsages);
        }

        /// <summary>
        /// Entries whose entity id matches the argument are excluded. The query is lazy, so it
        /// reads the map when enumerated, and storing or unregistering during that enumeration
        /// makes the dictionary throw.
        /// </summary>
        internal IEnumerable<string> GetRungControllerDescriptorsUsedExceptCurrentEntity(Guid entityId)
        {
            if (_rungController.IsLadderSelected)
            {
                return _ladderElementsUsages.Where(l => l.Key.Entity.Id != entityId).Select(l => l.Value).SelectMany(u => u.Descriptors);
            }

            return _instructionLinesUsages.Where(l => l.Key.InstructionLineEntity.Id != entityId).Select(l => l.Value).SelectMany(u => u.Descriptors);
        }

        /// <summary>
        /// Same selection and exclusion as the used-descriptor query, returning the equivalent
        /// descriptor collections instead.
        /// </summary>
        internal IEnumerable<string> GetRungControllerDescriptorsEqUsedExceptCurrentEntity(Guid entityId)
        {
            if (_rungController.IsLadderSelected)
            {
                return
                    _ladderElementsUsages.Where(l => l.Key.Entity.Id != entityId)
                        .Select(l => l.Value)
                        .SelectMany(u => u.EquivalentDescriptors);
            }

            return _instructionLinesUsages.Where(l => l.Key.InstructionLineEntity.Id != entityId)
                    .Select(l => l.Value)
                    .SelectMany(u => u.EquivalentDescriptors);
        }

        /// <summary>
        /// All entries of the map for the selected view, flattened without removing duplicates
        /// across elements.
        /// </summary>
        internal IEnumerable<string> GetRungControllerDescriptorsUsed()
        {
            if (_rungController.IsLadderSelected)
            {
                return _ladderElementsUsages.Select(l => l.Value).SelectMany(u => u.Descriptors);
            }

            return _instructionLinesUsages.Select(l => l.Value).SelectMany(u => u.Descriptors);
        }

        /// <summary>
        /// Like GetRungControllerDescriptorsUsed, over the equivalent descriptors.
        /// </summary>
        internal IEnumerable<string> GetRungControllerDescriptorsEqUsed()
        {
            if (_rungController.IsLadderSelected)
            {
                return _ladderElementsUsages.Select(l => l.Value).SelectMany(u => u.EquivalentDescriptors);
            }

            return _instructionLinesUsages.Select(l => l.Value).SelectMany(u => u.EquivalentDescriptors);
        }

        /// <summary>
        /// Replaces the stored usages with the diff's new side. The indexer setter adds a missing
        /// key without the duplicate check Register performs.
        /// </summary>
        internal void StoreLadderElementUsages(LadderElementViewModel ladderElementViewModel, IlLadderOldAndNewDescriptors descriptorsDiff)
        {
            _ladderElementsUsages[ladderElementViewModel] = descriptorsDiff.NewUsedAndEqUsedDescriptors;
        }

        /// <summary>
        /// Same replacement for an IL line; an unregistered line is added silently.
        /// </summary>
        internal void StoreInstructionLineViewModelUsages(InstructionLineViewModel instructionLineViewModel, IlLadderOldAndNewDescriptors descriptorsDiff)
        {
            _instructionLinesUsages[instructionLineViewModel] = descriptorsDiff.NewUsedAndEqUsedDescriptors;
        }

        /// <summary>
        /// Empties each stored usage object in place but keeps every key, so the elements stay
        /// registered and HasRegisteredItems does not change.
        /// </summary>
        internal void ClearDescriptorsList()
        {
            foreach (var usages in _ladderElementsUsages)
            {
                usages.Value.ClearCollections();
            }

            foreach (var usages in _instructionLinesUsages)
            {
                usages.Value.ClearCollections();
            }
        }

        #endregion Internal methods

        #region Private methods

        /// <summary>
        /// Turns one IL text into resolved PLC addresses. An empty text returns an empty list
        /// before any parsing.
        /// </summary>
        private IEnumerable<string> GetInstructionDescriptors(IRungController rung, string instruction)
        {
            if (string.IsNullOrEmpty(instruction))
            {
                return new List<string>();
            }

            var descriptors = new List<string>();
            instruction = Utils.CleanInstruction(instruction);
            if (rung.DisplaySymbols)
            {
                // With symbols displayed, the text is converted to raw descriptors first, so the
                // parsing below sees addresses rather than symbol names.
                instruction = Helpers.IlHelper.ConvertToDescriptors(instruction);
            }

            var binaryInstruction = new BinaryInstruction(instruction);

            // Instructions that parse as binary, unary or comparison forms go through the operand
            // walk; every other text is handled by the string rules below.
            if (binaryInstruction.IsValidBinaryInstruction || binaryInstruction.IsValidUnaryInstruction || binaryInstruction.IsValidComparison)
            {
                descriptors.AddRange(GetBinaryInstructionDescriptors(rung, binaryInstruction));
            }
            else
            {
                // Function call instruction or Subroutine address (SR xxxx).
                if (instruction.Contains("#"))
                {
                    // Find the function name within the function call instruction expression.
                    var sbName = instruction.Replace("#D", string.Empty).Replace("#", string.Empty).Trim();
                    // "#D" is removed before "#" so no D is left on the name. A non-empty
                    // remainder is recorded with a "%X" prefix.
                    if (!string.IsNullOrEmpty(sbName))
                    {
                        descriptors.Add("%X" + sbName);
                    }
                }
                else
                {
                    // Subroutine address or instruction with memories
                    if (instruction.StartsWith("SR"))
                    {
                        // The "SR" prefix check is case-sensitive, but the subroutine match
                        // ignores case. An unknown subroutine number adds nothing.
                        IEnumerable<Subroutine> subroutines = _soMachineBasicContext.CurrentProject.SoftwareConfiguration.AllSubroutines;
                        // Matches the whole cleaned text against "SR" followed by each
                        // subroutine's number, so any text after the number prevents a match.
                        Subroutine subRoutine = subroutines.FirstOrDefault(s => string.Equals("SR" + s.Number, instruction, StringComparison.OrdinalIgnoreCase));
                        if (subRoutine != null)
                        {
                            descriptors.Add(instruction);
                        }
                    }
                    else if (instruction.StartsWith("FOR") && InstructionConstants.ForRegex.IsMatch(instruction))
                    {
                        string indexParameter, initialValueParameter, conditionParameter, limitParameter, stepParameter;
                        // The index, initial value, limit and step parameters are collected, but
                        // the condition is not. Only texts beginning with "%" are kept, so literal
                        // numbers are dropped.
                        LoopCondHelper.ExtractParametersFromForExpression(instruction, out indexParameter, out initialValueParameter, out conditionParameter, out limitParameter, out stepParameter);
                        var instructionDescriptors = new List<string> { indexParameter, initialValueParameter, limitParameter, stepParameter };
                        foreach (var des in instructionDescriptors.Where(v => !string.IsNullOrEmpty(v) && v.StartsWith("%")))
                        {
                            descriptors.Add(des);
                        }
                    }
                    else
                    {
                        // Brackets are removed and the text is split on "%". Everything before the
                        // first "%" is ignored. Example: "LD %M[%MW2]" becomes "LD %M%MW2", which
                        // splits to "LD ", "M" and "MW2" and yields "%M" and "%MW2".
                        instruction = instruction.Replace("[", string.Empty).Replace("]", string.Empty);
                        string[] split = instruction.Split(new[] { "%" }, StringSplitOptions.None);
                        for (int i = 1; i < split.Length; i++)
                        {
                            descriptors.Add("%" + split[i].Trim());
                        }
                    }
                }
            }

            // Every candidate still goes through normalisation and PLC lookup, so unresolvable
            // pieces from the string rules disappear here.
            return GetDescriptors(rung, descriptors);
        }

        /// <summary>
        /// A null instruction yields an empty list. Otherwise left, right and single operands are
        /// added in that order, and a missing operand simply contributes nothing.
        /// </summary>
        private static IEnumerable<string> GetBinaryInstructionDescriptors(IRungController rung, BinaryInstruction binaryInstruction)
        {
            var descriptors = new List<string>();

            if (binaryInstruction != null)
            {
                if (binaryInstruction.LeftOperand != null)
                {
                    descriptors.AddRange(GetComposedOperandDescriptors(rung, binaryInstruction.LeftOperand));
                }

                if (binaryInstruction.RightOperand != null)
                {
                    descriptors.AddRange(GetComposedOperandDescriptors(rung, binaryInstruction.RightOperand));
                }

                if (binaryInstruction.SingleOperand != null)
                {
                    descriptors.AddRange(GetComposedOperandDescriptors(rung, binaryInstruction.SingleOperand));
                }
            }

            return descriptors;
        }

        /// <summary>
        /// Left operand addresses go only into the out list, while right and single operands are
        /// returned. Callers subtract the out list from the combined result.
        /// </summary>
        private static IEnumerable<string> GetMultiOperandBinaryInstructionDescriptors(IRungController rung, BinaryInstruction binaryInstruction, bool isMultiOperandMember, out List<string> multiOperandDescriptors)
        {
            var descriptors = new List<string>();
            multiOperandDescriptors = new List<string>();

            if (binaryInstruction != null)
            {
                if (binaryInstruction.LeftOperand != null)
                {
                    multiOperandDescriptors.AddRange(GetComposedOperandDescriptors(rung, binaryInstruction.LeftOperand));
                }

                if (binaryInstruction.RightOperand != null)
                {
                    descriptors.AddRange(GetComposedOperandDescriptors(rung, binaryInstruction.RightOperand));
                }

                if (binaryInstruction.SingleOperand != null)
                {
                    descriptors.AddRange(GetComposedOperandDescriptors(rung, binaryInstruction.SingleOperand));
                }
            }

            return descriptors;
        }

        /// <summary>
        /// Recurses through nested expressions. Variables go to the variable rule, and function
        /// blocks are resolved from their full text. An operand that is none of these kinds yields
        /// nothing.
        /// </summary>
        private static IEnumerable<string> GetComposedOperandDescriptors(IRungController rung, ComposedOperand operand)
        {
            var descriptors = new List<string>();
            if (operand.IsVariable)
            {
                descriptors.AddRange(GetOperandVariableDescriptor(rung, operand.Variable));
            }
            else if (operand.IsFunctionBlock)
            {
                descriptors.AddRange(GetDescriptors(rung, operand.ToString(false)));
            }
            else if (operand.IsExpression)
            {
                OperandExpression expression = operand.Expression;
                if (expression.IsBinary)
                {
                    if (expression.LeftOperand != null)
                    {
                        descriptors.AddRange(GetComposedOperandDescriptors(rung, expression.LeftOperand));
                    }

                    if (expression.RightOperand != null)
                    {
                        descriptors.AddRange(GetComposedOperandDescriptors(rung, expression.RightOperand));
                    }
                }
                else
                {
                    // A PID with one operand is resolved from the whole operand text. A ReadFb
                    // with two operands uses only the second, and a WriteFb with three uses only
                    // the third. Any other unary expression recurses into all of its operands.
                    if (expression.SingleOperand.Count == 1 && expression.UnaryExpressionOperator == UnaryExpressionOperator.Pid)
                    {
                        descriptors.AddRange(GetDescriptors(rung, operand.ToString(false)));
                    }
                    else if (expression.SingleOperand.Count == 2 && expression.UnaryExpressionOperator == UnaryExpressionOperator.ReadFb)
                    {
                        descriptors.AddRange(GetComposedOperandDescriptors(rung, expression.SingleOperand[1]));
                    }
                    else if (expression.SingleOperand.Count == 3 && expression.UnaryExpressionOperator == UnaryExpressionOperator.WriteFb)
                    {
                        descriptors.AddRange(GetComposedOperandDescriptors(rung, expression.SingleOperand[2]));
                    }
                    else
                    {
                        foreach (ComposedOperand singleOperand in expression.SingleOperand)
                        {
                            descriptors.AddRange(GetComposedOperandDescriptors(rung, singleOperand));
                        }
                    }
                }
            }

            return descriptors;
        }

        private static IEnumerable<string> GetOperandVariableDescriptor(IRungController rung, OperandVariable operandVariable)
        {
            var descriptors = new List<string>();
            // A range is expanded into its individual variables, each resolved separately. An
            // indexed variable contributes both its base and its index.
            if (operandVariable.IsRange)
            {
                var variables = operandVariable.GetVariablesInRange();
                foreach (string variable in variables)
                {
                    descriptors.AddRange(GetDescriptors(rung, variable));
                }
            }
            else
            {
                descriptors.AddRange(GetDescriptors(rung, operandVariable.BaseVariable));
                if (operandVariable.IsIndex)
                {
                    descriptors.AddRange(GetDescriptors(rung, operandVariable.Index));
                }
            }

            return descriptors;
        }

        /// <summary>
        /// Flattens the per-text results and drops nulls. The result is lazy, so each enumeration
        /// repeats the resolution.
        /// </summary>
        private static IEnumerable<string> GetDescriptors(IRungController rung, IEnumerable<string> descriptors)
        {
            IEnumerable<string> resultedDescriptors = descriptors.SelectMany(d => GetDescriptors(rung, d));
            return resultedDescriptors.Where(r => (r != null));
        }

        /// <summary>
        /// Normalises one operand text into candidate forms held in a set, so repeats within one
        /// text collapse. It then maps each candidate to the address of its PLC object and drops
        /// candidates without one.
        /// </summary>
        private static IEnumerable<string> GetDescriptors(IRungController rung, string descriptor)
        {
            if (string.IsNullOrEmpty(descriptor))
            {
                return new List<string>();
            }

            var convertedDescriptors = new HashSet<string>();
            SimpleOperandType operandType = OperandTypeHelpers.ItsOperandType(descriptor);

            if (OperandTypeHelpers.IsBitExtraction(operandType))
            {
                var variables = descriptor.Split(new[] { ":" }, StringSplitOptions.None);
                if (variables.Length > 0)
                {
                    // Only the part before the first ":" is kept.
                    descriptor = variables[0];
                    // For a user function parameter bit extraction whose base is a user-defined
                    // function block, the base is cut further at the first ".".
                    if (operandType == SimpleOperandType.UserFunctionParamWordBitExtraction && OperandTypeHelpers.ItsOperandType(variables[0]) == SimpleOperandType.UserDefineFunctionBlock)
                    {
                        var index = variables[0].Split(new[] { "." }, StringSplitOptions.None);
                        if (index.Length > 0)
                        {
                            descriptor = index[0];
                        }
                    }

                    convertedDescriptors.Add(descriptor);
                }
            }
            else if (OperandTypeHelpers.IsFunctionBlock(operandType))
            {
                // A function block member reference is reduced to the block itself by keeping the
                // text before the first ".".
                if (descriptor.Contains("."))
                {
                    var parts = descriptor.Split(new[] { "." }, StringSplitOptions.None);
                    if (parts.Length > 0)
                    {
                        convertedDescriptors.Add(parts[0]);
                    }
                }
                else
                {
                    convertedDescriptors.Add(descriptor);
                }
            }
            else if (operandType == SimpleOperandType.MemoryBitIndex)
            {
                // Brackets are stripped and the text is split on "%". This loop starts at 0, so
                // with a leading "%" the first piece is empty and becomes "%" alone. Example:
                // "%M[%MW2]" gives "%", "%M" and "%MW2".
                descriptor = descriptor.Replace("[", string.Empty).Replace("]", string.Empty);
                string[] split = descriptor.Split(new[] { "%" }, StringSplitOptions.None);

                for (int i = 0; i < split.Length; i++)
                {
                    convertedDescriptors.Add("%" + split[i].Trim());
                }
            }
            else
            {
                // The text is kept as is. If the bus coupler conversion yields a different form,
                // that form is added too, and both are looked up.
                convertedDescriptors.Add(descriptor);
                var convDescriptor = SoMachineBasicContext.Instance.PlcObjects.ConvertInstructionFromBusCoupler(descriptor);
                if (convDescriptor != descriptor)
                {
                    convertedDescriptors.Add(convDescriptor);
                }
            }

            // If  descriptor is constant (i.e it is undone) or it is a device id descriptor then PlcObject will be null, so these should not be checked against PlcObject addreses
            return convertedDescriptors.Select(d => SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(d)).Where(plc => (plc != null)).Select(plc => plc.Address);
        }

        #endregion Private methods
    }
}
