using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// A function block declared inside a user function block (a local timer, counter, …): a PLC
    /// object whose address is its address in the block, with its type and the pins of its kind.
    /// </summary>
    [Serializable]
    public class TemplateFunctionBlock : BasePlcObject
    {
        /// <summary>Creates an empty template.</summary>
        public TemplateFunctionBlock()
        {
            Inputs = new List<string>();
            Outputs = new List<string>();
            ExtensionsWord = new List<string>();
            ExtensionsDoubleWord = new List<string>();
        }

        /// <summary>Copies the saved template <paramref name="source"/>.</summary>
        public TemplateFunctionBlock(TemplateFunctionBlock source)
        {
            Type = source.Type;
            Index = source.Index;
            Comment = source.Comment;
            Address = source.Address;
            RootAddress = source.RootAddress;
            TemplateAddress = source.TemplateAddress;
            Inputs = new List<string>(source.Inputs);
            Outputs = new List<string>(source.Outputs);
            ExtensionsWord = new List<string>(source.ExtensionsWord);
            ExtensionsDoubleWord = new List<string>(source.ExtensionsDoubleWord);
            InternalFunctionBlock = source.InternalFunctionBlock;
        }

        /// <summary>Kind of the function block.</summary>
        public ProgramElementTypes Type { get; set; }

        /// <summary>Kind of the function block (same as <see cref="Type"/>).</summary>
        [XmlIgnore]
        public ProgramElementTypes FunctionBlockType
        {
            get { return Type; }
        }

        /// <summary>Base address of the kind (%TM, %C, …).</summary>
        public string RootAddress { get; set; }

        /// <summary>Address of the block inside the user function block definition.</summary>
        public string TemplateAddress { get; set; }

        /// <summary>Input pins of the kind.</summary>
        public List<string> Inputs { get; set; }

        /// <summary>Output pins of the kind.</summary>
        public List<string> Outputs { get; set; }

        /// <summary>Word parameters of the kind.</summary>
        public List<string> ExtensionsWord { get; set; }

        /// <summary>Double word parameters of the kind.</summary>
        public List<string> ExtensionsDoubleWord { get; set; }

        /// <summary>Object holding the index of the block in the instances.</summary>
        public UserFunctionObject IndexedUserFunctionObject { get; set; }

        /// <summary>The function block the instances of the user function block point to.</summary>
        [XmlIgnore]
        public IFunctionBlock InternalFunctionBlock { get; set; }

        /// <summary>
        /// Creates a template with the pins of a kind of function block.
        /// </summary>
        public static TemplateFunctionBlock BuildTemplateFunctionBlock(IList<string> inputs, IList<string> outputs, IList<string> extensionsWord, IList<string> extensionsDoubleWord)
        {
            var template = new TemplateFunctionBlock();
            if (inputs != null) template.Inputs.AddRange(inputs);
            if (outputs != null) template.Outputs.AddRange(outputs);
            if (extensionsWord != null) template.ExtensionsWord.AddRange(extensionsWord);
            if (extensionsDoubleWord != null) template.ExtensionsDoubleWord.AddRange(extensionsDoubleWord);
            return template;
        }
    }
}
