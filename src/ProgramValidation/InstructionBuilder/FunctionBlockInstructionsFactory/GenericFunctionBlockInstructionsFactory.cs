/*
 * Builds the base factory's name lists from an IFunctionBlock supplied at run time, upper-casing
 * every name before the regexes are built.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.LanguageModel;

    public class GenericFunctionBlockInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
        /// <summary>
        /// Uses the block's own element type and base address, which the base stores as
        /// BaseAddress.
        /// </summary>
        public GenericFunctionBlockInstructionsFactory(IFunctionBlock genericFunctionBlock)
            : this(genericFunctionBlock, genericFunctionBlock.ProgramElementType, genericFunctionBlock.BaseAddress)
        {
        }

        /// <summary>
        /// For a block instance in the program, the name becomes the base address and the type is
        /// FbUsedInProgram.
        /// </summary>
        public GenericFunctionBlockInstructionsFactory(IFunctionBlock genericFunctionBlock, string name)
            : this(genericFunctionBlock, ProgramElementTypes.FbUsedInProgram, name)
        {
        }

        private GenericFunctionBlockInstructionsFactory(IFunctionBlock genericFunctionBlock, ProgramElementTypes type, string name)
            : base(type, name, genericFunctionBlock.GetLocalizedName())
        {
            // Names are upper-cased and copied into lists. The regexes are built without
            // IgnoreCase, so matched text must use the same case.
            this.Inputs = genericFunctionBlock.Inputs.Select(input => input.VisibleName.ToUpperInvariant()).ToList();
            this.Outputs = genericFunctionBlock.Outputs.Select(output => output.VisibleName.ToUpperInvariant()).ToList();
            // Only FbParameterElementBase parameters count: Word or Int ones go to the word
            // extensions, and Real or Dword ones to the double-word extensions.
            this.ExtensionsWord = genericFunctionBlock.Parameters.OfType<FbParameterElementBase>().Where(x => x.CompiledType == TypeClass.Word || x.CompiledType == TypeClass.Int).Select(x => x.VisibleName.ToUpperInvariant()).ToList();
            this.ExtensionsDoubleWord = genericFunctionBlock.Parameters.OfType<FbParameterElementBase>().Where(x => x.CompiledType == TypeClass.Real || x.CompiledType == TypeClass.Dword).Select(x => x.VisibleName.ToUpperInvariant()).ToList();
            this.InvalidateAll();
        }
    }
}
