using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram
{
    /// <summary>
    /// A kind of function block in the ladder editor: one row a pin on its longer side, two columns wide.
    /// </summary>
    public class LadderFunctionBlockProgramElement : LadderProgramElement, ILadderFunctionBlockProgramElement
    {
        /// <summary>An unknown function block without pins.</summary>
        public LadderFunctionBlockProgramElement()
            : this(ProgramElementTypes.None, string.Empty, string.Empty, new List<string>(), new List<string>())
        {
        }

        /// <summary>A function block of the given kind, name, base address and pins.</summary>
        public LadderFunctionBlockProgramElement(ProgramElementTypes elementType, string elementName, string baseAddress, IList<string> inputs, IList<string> outputs)
            : base(elementType)
        {
            _elementName = elementName;
            BaseAddress = baseAddress;
            Inputs = inputs ?? new List<string>();
            Outputs = outputs ?? new List<string>();
        }

        private readonly string _elementName;

        /// <summary>Name of the function block type.</summary>
        public override string ElementName
        {
            get { return _elementName; }
        }

        /// <summary>Base address of the instances (%TM, …).</summary>
        public string BaseAddress { get; private set; }

        /// <summary>Input pins.</summary>
        public IList<string> Inputs { get; private set; }

        /// <summary>Output pins.</summary>
        public IList<string> Outputs { get; private set; }

        /// <summary>Rows the block takes: one a pin on its longer side.</summary>
        public override int Height
        {
            get { return Math.Max(1, Math.Max(Inputs.Count, Outputs.Count)); }
        }
    }
}
