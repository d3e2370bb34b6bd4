using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    /// <summary>
    /// FunctionBlock class.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification="Reviewed. Suppression is OK here.")]
    public class FunctionBlock
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionBlock"/> class.
        /// </summary>
        public FunctionBlock()
        {
            // Both dictionaries are created here and their setters are private, so they are never
            // null and only their contents change.
            Inputs = new Dictionary<string, FunctionBlockInputOutput>();
            Outputs = new Dictionary<string, FunctionBlockInputOutput>();
        }

        /// <summary>
        /// Gets the FunctionBlock inputs.
        /// </summary>
        public Dictionary<string, FunctionBlockInputOutput> Inputs { get; private set; }

        /// <summary>
        /// Gets the FunctionBlock outputs.
        /// </summary>
        public Dictionary<string, FunctionBlockInputOutput> Outputs { get; private set; }

        /// <summary>
        /// Gets or sets LadderFunctionBlockProgramElement programm element.
        /// </summary>
        public LadderFunctionBlockProgramElement LadderFunctionBlockProgramElement { get; set; }

        /// <summary> 
        /// Gets parenthesis array for Function Block symbol retrieval (used for SFC block recognition).
        /// </summary>
        public string[] ParenthesisArray { get; set; }

        /// <summary>
        /// Gets or sets the FatorR5 descriptor (some FB have differents entries/outputs description, 
        /// while being the same FactorR5 type, or outputs could have differents types in different version).
        /// </summary>
        public string Descriptor { get; set; }

        /// <summary>
        /// Gets element height.
        /// </summary>
        /// <returns>Program progarmm element height as int value.</returns>
        public int GetHeight()
        {
            // Throws when LadderFunctionBlockProgramElement has not been set.
            return LadderFunctionBlockProgramElement.Height;
        }

        /// <summary>
        /// Load function block inputs and outputs from function block current ProgramElement property.
        /// Create a new instance of FunctionBlockInputOutput for each Input and Output.
        /// </summary>
        public void LoadIODictionnary()
        {
            // The input and output names come from LadderFunctionBlockProgramElement, which must
            // be set first. Each name gets a new empty FunctionBlockInputOutput entry.
            foreach (string input in LadderFunctionBlockProgramElement.Inputs)
            {
                // Dictionary.Add throws on a duplicate key, so calling this twice, or with a name
                // repeated in the element's inputs, throws ArgumentException; the dictionaries are
                // not cleared first.
                Inputs.Add(input, new FunctionBlockInputOutput());
            }

            // Outputs are held in their own dictionary, so an output may have the same name as an
            // input without a clash.
            foreach (string output in LadderFunctionBlockProgramElement.Outputs)
            {
                Outputs.Add(output, new FunctionBlockInputOutput());
            }
        }
    }
}
