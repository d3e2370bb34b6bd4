using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Metadata of an instance of a user function block.
    /// </summary>
    [Serializable]
    public class UserFunctionBlockMetadata
    {
        /// <summary>Creates empty metadata.</summary>
        public UserFunctionBlockMetadata()
        {
            Inputs = new ObservableCollection<UserDefineFunctionBlockInput>();
            Outputs = new ObservableCollection<UserDefineFunctionBlockOutput>();
            InputObjects = new ObservableCollection<UserFunctionObject>();
            OutputObjects = new ObservableCollection<UserFunctionObject>();
            UserFunctionObjects = new ObservableCollection<UserFunctionObject>();
            LocalFBInternalObjects = new ObservableCollection<InstanceFunctionBlock>();
        }

        /// <summary>Name of the user function block definition.</summary>
        public string UserDefineFunctionPouName { get; set; }

        /// <summary>Address of the instance.</summary>
        public string Address { get; set; }

        /// <summary>Index of the instance.</summary>
        public int Index { get; set; }

        /// <summary>Index of the instance among the instances of its definition.</summary>
        public int UdfbIndex { get; set; }

        /// <summary>Symbol of the instance.</summary>
        public string Symbol { get; set; }

        /// <summary>Comment of the instance.</summary>
        public string Comment { get; set; }

        /// <summary>Inputs of the instance.</summary>
        public ObservableCollection<UserDefineFunctionBlockInput> Inputs { get; set; }

        /// <summary>Outputs of the instance.</summary>
        public ObservableCollection<UserDefineFunctionBlockOutput> Outputs { get; set; }

        /// <summary>Word objects carrying the inputs.</summary>
        public ObservableCollection<UserFunctionObject> InputObjects { get; set; }

        /// <summary>Word objects carrying the outputs.</summary>
        public ObservableCollection<UserFunctionObject> OutputObjects { get; set; }

        /// <summary>Objects of the instance.</summary>
        public ObservableCollection<UserFunctionObject> UserFunctionObjects { get; set; }

        /// <summary>Function blocks local to the instance.</summary>
        public ObservableCollection<InstanceFunctionBlock> LocalFBInternalObjects { get; set; }
    }
}
