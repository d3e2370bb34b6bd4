/*
 * Extends the IL conversion result for one function block. Callers can add a main instruction
 * paired with an empty significant placeholder and fill that slot later. For user-defined function
 * blocks, main instructions that match the block's input or output pattern are rewritten as a
 * store to, or a load from, the mapped main I/O name. The block's definition is looked up in the
 * current project through the service locator, and only the main list is rewritten, so the
 * significant list keeps its entries.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult
{
    /// <summary>
    /// Store Conversion result state for FBD program conversion.
    /// </summary>
    public class FunctionBlockILConversionResult : ILConversionResult
    {
        /// <summary>
        /// The function block.
        /// </summary>
        private readonly BasePlcObject _functionBlock;

        /// <summary>
        /// Create an instance of <see cref="FunctionBlockILConversionResult"/>.
        /// </summary>
        /// <param name="functionBlock">
        /// The function block.
        /// </param>
        public FunctionBlockILConversionResult(BasePlcObject functionBlock)
        {
            _functionBlock = functionBlock;
        }

        /// <summary>
        /// Add a main instruction, without adding it any significant instruction.
        /// </summary>
        /// <param name="instruction">The instruction to add.</param>
        public void AddOptionnalMainInstruction(LadderInstruction instruction)
        {
            // Adding to both lists keeps them equal in length and index-aligned, so later
            // index-based replace and remove calls hit matching entries.
            _mainInstructions.Add(instruction);
            _significantMainInstructions.Add(new LadderInstruction());
        }

        /// <summary>
        /// Replace Significant Main Instruction at a given index.
        /// </summary>
        /// <param name="index">
        /// Index to replace instruction at.
        /// </param>
        /// <param name="instruction">
        /// The instruction.
        /// </param>
        public void ReplaceSignficantMainInstruction(int index, LadderInstruction instruction)
        {
            // Only the significant list changes, so the main and significant entries at this index
            // may differ afterwards; an out-of-range index throws ArgumentOutOfRangeException.
            _significantMainInstructions[index] = instruction;
        }

        /// <summary>
        /// Translates the inputs and outputs of the user-defined function block into their main I/O names.
        /// </summary>
        public override void TranslateInputOutput()
        {
            // A function block that is not user-defined leaves every instruction unchanged.
            var userDefineFunctionBlock = _functionBlock as UserDefineFunctionBlock;
            if (userDefineFunctionBlock != null)
            {
                // First throws InvalidOperationException if the project holds no user function
                // block definition with this id.
                var pou = Microsoft.Practices.ServiceLocation.ServiceLocator
                    .Current.GetInstance<ISoMachineBasicContext>()
                    .CurrentProject.SoftwareConfiguration
                    .UserFunctionBlockPous
                    .First(u => u.Id == userDefineFunctionBlock.UserDefineFunctionPouId);
                var userDefineFunctionBlockInstructionFactory = new UserDefineFunctionBlockInstructionFactory(userDefineFunctionBlock);
                // Instructions are replaced in place by index, so the count and positions stay the
                // same.
                for (var index = 0; index < _mainInstructions.Count; index++)
                {
                    var instruction = _mainInstructions[index];
                    // Inputs are checked before outputs, and the continue means an instruction
                    // that matches the input pattern is never tested against the output pattern.
                    if (userDefineFunctionBlockInstructionFactory.Inputs.Any())
                    {
                        Regex inputRegex = userDefineFunctionBlockInstructionFactory.GetFunctionBlockInputRegex();
                        var inputMatch = inputRegex.Match(instruction.Instruction);
                        if (inputMatch.Success)
                        {
                            // First throws if the captured IoName is not one of the definition's
                            // inputs.
                            var input = pou.Inputs.First(io => io.Name == inputMatch.Groups["IoName"].Value);
                            // An input whose MainIoName is X becomes "ST X" with the original
                            // LadderEntityId kept.
                            _mainInstructions[index] = new LadderInstruction(instruction.LadderEntityId, string.Format("{0} {1}", "ST", input.MainIoName));
                            continue;
                        }
                    }

                    if (userDefineFunctionBlockInstructionFactory.Outputs.Any())
                    {
                        Regex outputRegex = userDefineFunctionBlockInstructionFactory.GetFunctionBlockOutputRegex();
                        var outputMatch = outputRegex.Match(instruction.Instruction);
                        if (outputMatch.Success)
                        {
                            var output = pou.Outputs.First(io => io.Name == outputMatch.Groups["IoName"].Value);
                            // An output whose MainIoName is X becomes "LD X", keeping the same
                            // LadderEntityId.
                            _mainInstructions[index] = new LadderInstruction(instruction.LadderEntityId, string.Format("{0} {1}", "LD", output.MainIoName));
                            continue;
                        }
                    }
                }
            }
        }
    }
}
