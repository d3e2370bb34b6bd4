/*
 * Collects the instructions produced by one IL conversion in three ordered groups: the inherited
 * main instructions, plus the stack and output instructions held here. Each group has a full list
 * and a significant list. Every adder and replacer in this class writes the same item to both
 * lists of a pair in one call, which keeps their indexes aligned for ReplaceStackInstruction. The
 * combined views always join the groups in the order main, stack, output. Merging, parenthesis
 * cleanup and operand translation extend the base class's work on main instructions to the stack
 * and output lists.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult
{
    public class SimpleILConversionResult : ILConversionResult
    {
        protected readonly List<LadderInstruction> _outputInstructions;
        /// <summary>
        /// Paired with _outputInstructions. The adders here always append the same item to both, so
        /// the two lists match in length and order.
        /// </summary>
        protected readonly List<LadderInstruction> _significantOutputInstructions;
        protected readonly List<LadderInstruction> _stackInstructions;
        protected readonly List<LadderInstruction> _significantStackInstructions;

        public IEnumerable<LadderInstruction> OutputInstructions
        {
            get { return _outputInstructions; }
        }

        internal IEnumerable<LadderInstruction> SignificantOutputInstructions
        {
            get { return _significantOutputInstructions; }
        }

        public IEnumerable<LadderInstruction> StackInstructions
        {
            get { return _stackInstructions; }
        }

        internal IEnumerable<LadderInstruction> SignificantStackInstructions
        {
            get { return _significantStackInstructions; }
        }

        /// <summary>
        /// Builds a fresh list on every read. With 2 main, 1 stack and 1 output instruction the
        /// result has 4 items, and the stack instruction sits at index 2, so later changes to the
        /// fields do not alter a list already returned.
        /// </summary>
        public override IEnumerable<LadderInstruction> Instructions
        {
            get
            {
                var instructions = new List<LadderInstruction>();
                foreach (var mainInstruction in _mainInstructions)
                {
                    instructions.Add(mainInstruction);
                }
                foreach (var instruction in _stackInstructions)
                {
                    instructions.Add(instruction);
                }
                foreach (var output in _outputInstructions)
                {
                    instructions.Add(output);
                }

                return instructions;
            }
        }

        /// <summary>
        /// Same concatenation order as Instructions, but it reads the significant copy of each
        /// group.
        /// </summary>
        public override IEnumerable<LadderInstruction> InternalSignificantInstructions
        {
            get
            {
                var instructions = new List<LadderInstruction>();
                foreach (var mainInstruction in _significantMainInstructions)
                {
                    instructions.Add(mainInstruction);
                }
                foreach (var instruction in _significantStackInstructions)
                {
                    instructions.Add(instruction);
                }
                foreach (var output in _significantOutputInstructions)
                {
                    instructions.Add(output);
                }

                return instructions;
            }
        }

        /// <summary>
        /// Exposes exactly the internal significant view, with no further filtering.
        /// </summary>
        public override IEnumerable<LadderInstruction> SignificantInstructions
        {
            get
            {
                return InternalSignificantInstructions;
            }
        }

        public SimpleILConversionResult()
        {
            _outputInstructions = new List<LadderInstruction>();
            _significantOutputInstructions = new List<LadderInstruction>();
            _stackInstructions = new List<LadderInstruction>();
            _significantStackInstructions = new List<LadderInstruction>();
        }

        public void AddOutputInstruction(LadderInstruction outputInstruction)
        {
            _outputInstructions.Add(outputInstruction);
            _significantOutputInstructions.Add(outputInstruction);
        }

        /// <summary>
        /// AddRange reads the sequence once for each list, so both lists receive its items in the
        /// same order.
        /// </summary>
        public void AddOutputInstructions(IEnumerable<LadderInstruction> outputInstructions)
        {
            _outputInstructions.AddRange(outputInstructions);
            _significantOutputInstructions.AddRange(outputInstructions);
        }

        public void AddStackInstruction(LadderInstruction stackInstruction)
        {
            _stackInstructions.Add(stackInstruction);
            _significantStackInstructions.Add(stackInstruction);
        }

        /// <summary>
        /// The index addresses both lists at once. It is valid only while they have equal length,
        /// and List's indexer throws ArgumentOutOfRangeException when the index is not less than
        /// Count.
        /// </summary>
        public void ReplaceStackInstruction(int index, LadderInstruction stackInstruction)
        {
            _stackInstructions[index] = stackInstruction;
            _significantStackInstructions[index] = stackInstruction;
        }

        /// <summary>
        /// Compares only the Instruction strings of the full stack list and returns the first
        /// match, or -1 if there is none. A non-negative result can be passed to
        /// ReplaceStackInstruction.
        /// </summary>
        public int IndexOfFirstInstruction(string instruction)
        {
            var instructions = _stackInstructions.Select(s => s.Instruction).ToList();
            return instructions.IndexOf(instruction);
        }

        /// <summary>
        /// Copies the other result's stack and output lists, both full and significant, and its
        /// errors. Its main instructions are not copied.
        /// </summary>
        public void AppendOutputsAndErrors(SimpleILConversionResult conversionResult)
        {
            _outputInstructions.AddRange(conversionResult.OutputInstructions);
            _significantOutputInstructions.AddRange(conversionResult.SignificantOutputInstructions);
            _stackInstructions.AddRange(conversionResult.StackInstructions);
            _significantStackInstructions.AddRange(conversionResult.SignificantStackInstructions);
            AppendErrors(conversionResult);
        }

        /// <summary>
        /// The base call handles the inherited lists. Because the fields are readonly, each cleaned
        /// stack sequence is copied back into the same list object after Clear rather than
        /// assigned.
        /// </summary>
        public override void RemoveUselessParenthesis()
        {
            base.RemoveUselessParenthesis();
            var newStackInstructions = RemoveUselessParenthesis(_stackInstructions);
            _stackInstructions.Clear();
            _stackInstructions.AddRange(newStackInstructions);
            var newSignificantStackInstructions = RemoveUselessParenthesis(_significantStackInstructions);
            _significantStackInstructions.Clear();
            _significantStackInstructions.AddRange(newSignificantStackInstructions);
        }

        /// <summary>
        /// The base handles the inherited instructions. Each stack list is then translated
        /// separately, because the full and significant copies are distinct lists.
        /// </summary>
        public override void TranslateOperandEveryWhere(IEnumerable<LadderElementViewModel> ladderElementViewModels)
        {
            base.TranslateOperandEveryWhere(ladderElementViewModels);
            TranslateOperandEveryWhere(ladderElementViewModels, _stackInstructions);
            TranslateOperandEveryWhere(ladderElementViewModels, _significantStackInstructions);
        }
    }
}
