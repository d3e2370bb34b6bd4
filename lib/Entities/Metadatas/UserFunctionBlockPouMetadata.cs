using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Metadata of a user function block definition: its pins, word objects and local function blocks.
    /// </summary>
    [Serializable]
    public class UserFunctionBlockPouMetadata : UserFunctionPouMetadata
    {
        /// <summary>Creates empty metadata.</summary>
        public UserFunctionBlockPouMetadata()
        {
            Inputs = new ObservableCollection<UserDefineFunctionBlockInput>();
            Outputs = new ObservableCollection<UserDefineFunctionBlockOutput>();
            InputObjects = new ObservableCollection<UserFunctionObject>();
            OutputObjects = new ObservableCollection<UserFunctionObject>();
            TemplateFunctionBlocks = new List<TemplateFunctionBlock>();
        }

        /// <summary>Inputs of the block.</summary>
        public ObservableCollection<UserDefineFunctionBlockInput> Inputs { get; set; }

        /// <summary>Outputs of the block.</summary>
        public ObservableCollection<UserDefineFunctionBlockOutput> Outputs { get; set; }

        /// <summary>Word objects carrying the inputs.</summary>
        public ObservableCollection<UserFunctionObject> InputObjects { get; set; }

        /// <summary>Word objects carrying the outputs.</summary>
        public ObservableCollection<UserFunctionObject> OutputObjects { get; set; }

        /// <summary>Position of the block among the user function blocks.</summary>
        public int UdfbPouIndex { get; set; }

        /// <summary>Local function blocks.</summary>
        public List<TemplateFunctionBlock> TemplateFunctionBlocks { get; set; }
    }
}
