using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock
{
    /// <summary>
    /// Instance (e.g. "%MYBLOCK2") of a user-defined function block: its named inputs and
    /// outputs, the objects carrying them, its parameters and variables, and the local function
    /// blocks it owns.
    /// </summary>
    [Serializable]
    public class UserDefineFunctionBlock : FunctionBlockBase, IOtherFunctionBlock
    {
        #region Fields

        private Guid _userDefineFunctionPouId;
        private string _userDefineFunctionPouName = string.Empty;
        private int _udfbIndex;
        private ObservableCollection<UserDefineFunctionBlockInput> _inputs = new ObservableCollection<UserDefineFunctionBlockInput>();
        private ObservableCollection<UserDefineFunctionBlockOutput> _outputs = new ObservableCollection<UserDefineFunctionBlockOutput>();
        private ObservableCollection<UserFunctionObject> _inputObjects = new ObservableCollection<UserFunctionObject>();
        private ObservableCollection<UserFunctionObject> _outputObjects = new ObservableCollection<UserFunctionObject>();
        private ObservableCollection<UserFunctionObject> _userFunctionObjects = new ObservableCollection<UserFunctionObject>();
        private ObservableCollection<InstanceFunctionBlock> _instanceFunctionBlocks = new ObservableCollection<InstanceFunctionBlock>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance bound to no definition (for serialization).
        /// </summary>
        public UserDefineFunctionBlock()
        {
        }

        /// <summary>
        /// Creates an instance bound to no definition for a project of the given management level.
        /// </summary>
        public UserDefineFunctionBlock(ManagementLevel managementLevel)
        {
            ManagementLevel = managementLevel;
        }

        /// <summary>
        /// Creates an instance of the definition <paramref name="pou"/>: copies of its objects,
        /// its named inputs and outputs carried by those copies, and one local function block per
        /// template of the definition.
        /// </summary>
        public UserDefineFunctionBlock(UserFunctionBlockPou pou, ManagementLevel managementLevel)
            : this(managementLevel)
        {
            _userDefineFunctionPouId = pou.Id;
            _userDefineFunctionPouName = pou.Name;
            _inputObjects = new ObservableCollection<UserFunctionObject>(pou.InputObjects.Select(o => (UserFunctionObject)o.Clone()));
            _outputObjects = new ObservableCollection<UserFunctionObject>(pou.OutputObjects.Select(o => (UserFunctionObject)o.Clone()));
            _userFunctionObjects = new ObservableCollection<UserFunctionObject>(pou.UserFunctionObjects.Select(o => (UserFunctionObject)o.Clone()));

            int index = 0;
            foreach (UserDefineFunctionBlockInput input in pou.Inputs)
            {
                _inputs.Add(new UserDefineFunctionBlockInput(InputOutputObjectHelper.GetInputObjectFromIndex(_inputObjects, index), input.Name, input.Index));
                index++;
            }

            index = 0;
            foreach (UserDefineFunctionBlockOutput output in pou.Outputs)
            {
                _outputs.Add(new UserDefineFunctionBlockOutput(InputOutputObjectHelper.GetOutputObjectFromIndex(_outputObjects, index), output.Name, output.Index));
                index++;
            }

            foreach (TemplateFunctionBlock template in pou.TemplateFunctionBlocks)
            {
                _instanceFunctionBlocks.Add(new InstanceFunctionBlock(template));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.UserDefineFunctionBlock; }
        }

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public ProgramElementTypes FunctionBlockType
        {
            get { return ProgramElementTypes.UserDefineFunctionBlock; }
        }

        /// <summary>
        /// Gets the identifier of the block type: the name of the definition.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return _userDefineFunctionPouName; }
        }

        /// <summary>
        /// Gets the management level of the project the instance belongs to.
        /// </summary>
        [XmlIgnore]
        public ManagementLevel ManagementLevel { get; private set; }

        /// <summary>
        /// Gets or sets the identifier of the definition.
        /// </summary>
        public Guid UserDefineFunctionPouId
        {
            get { return _userDefineFunctionPouId; }
            set
            {
                if (_userDefineFunctionPouId != value)
                {
                    _userDefineFunctionPouId = value;
                    RaisePropertyChanged("UserDefineFunctionPouId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the definition.
        /// </summary>
        public string UserDefineFunctionPouName
        {
            get { return _userDefineFunctionPouName; }
            set
            {
                value = value ?? string.Empty;
                if (_userDefineFunctionPouName != value)
                {
                    _userDefineFunctionPouName = value;
                    RaisePropertyChanged("UserDefineFunctionPouName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the position of the instance among all user-defined function block
        /// instances of the controller.
        /// </summary>
        public int UdfbIndex
        {
            get { return _udfbIndex; }
            set
            {
                if (_udfbIndex != value)
                {
                    _udfbIndex = value;
                    RaisePropertyChanged("UdfbIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the instance has its memory in the application on the controller
        /// (an online change may use only such instances).
        /// </summary>
        public bool IsAllocatedOnline { get; set; }

        /// <summary>
        /// Gets the named inputs.
        /// </summary>
        public new ObservableCollection<UserDefineFunctionBlockInput> Inputs
        {
            get { return _inputs; }
        }

        /// <summary>
        /// Gets the named outputs.
        /// </summary>
        public new ObservableCollection<UserDefineFunctionBlockOutput> Outputs
        {
            get { return _outputs; }
        }

        /// <summary>
        /// Gets or sets the objects carrying the inputs.
        /// </summary>
        public ObservableCollection<UserFunctionObject> InputObjects
        {
            get { return _inputObjects; }
            set
            {
                _inputObjects = value ?? new ObservableCollection<UserFunctionObject>();
                RaisePropertyChanged("InputObjects");
            }
        }

        /// <summary>
        /// Gets or sets the objects carrying the outputs.
        /// </summary>
        public ObservableCollection<UserFunctionObject> OutputObjects
        {
            get { return _outputObjects; }
            set
            {
                _outputObjects = value ?? new ObservableCollection<UserFunctionObject>();
                RaisePropertyChanged("OutputObjects");
            }
        }

        /// <summary>
        /// Gets the parameters and variables of the instance.
        /// </summary>
        public ObservableCollection<UserFunctionObject> UserFunctionObjects
        {
            get { return _userFunctionObjects; }
        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        [XmlIgnore]
        public new IEnumerable<UserFunctionObject> Parameters
        {
            get { return _userFunctionObjects.Where(o => o.Type == UserFunctionObjectType.Parameter); }
        }

        /// <summary>
        /// Gets the local variables.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<UserFunctionObject> Variables
        {
            get { return _userFunctionObjects.Where(o => o.Type == UserFunctionObjectType.Variable); }
        }

        /// <summary>
        /// Gets or sets the local function blocks with the objects they are bound to.
        /// </summary>
        public ObservableCollection<InstanceFunctionBlock> InstanceFunctionBlocks
        {
            get { return _instanceFunctionBlocks; }
            set
            {
                _instanceFunctionBlocks = value ?? new ObservableCollection<InstanceFunctionBlock>();
                RaisePropertyChanged("InstanceFunctionBlocks");
            }
        }

        /// <summary>
        /// Gets the addresses of the inputs of this instance (e.g. "%MYBLOCK2.START").
        /// </summary>
        [XmlIgnore]
        public IList<string> GetFunctionBlockInputs
        {
            get { return _inputs.Select(i => string.Format("{0}.{1}", Address, i.Name)).ToList(); }
        }

        /// <summary>
        /// Gets the addresses of the outputs of this instance.
        /// </summary>
        [XmlIgnore]
        public IList<string> GetFunctionBlockOutputs
        {
            get { return _outputs.Select(o => string.Format("{0}.{1}", Address, o.Name)).ToList(); }
        }

        /// <summary>
        /// Gets the addresses a program may read from this instance: its outputs.
        /// </summary>
        [XmlIgnore]
        public IList<string> GetFunctionBlockReadableOutputs
        {
            get { return GetFunctionBlockOutputs; }
        }

        /// <summary>
        /// Gets the extensions of this instance: a user-defined function block has none.
        /// </summary>
        [XmlIgnore]
        public IList<string> GetFunctionBlockExtensions
        {
            get { return new List<string>(); }
        }

        /// <summary>
        /// Gets false: the address of an instance is given with its index by whoever creates it.
        /// </summary>
        [XmlIgnore]
        protected override bool AddressFollowsIndex
        {
            get { return false; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moves the instance to <paramref name="udfbIndex"/> among all instances of the controller.
        /// </summary>
        public void UpdateUdfbIndex(int udfbIndex)
        {
            UdfbIndex = udfbIndex;
        }

        /// <summary>
        /// Tells the listeners that inputs, outputs and objects changed as a whole.
        /// </summary>
        public void RaiseUserFunctionBlockObjectsChanged()
        {
            RaisePropertyChanged("Inputs");
            RaisePropertyChanged("Outputs");
            RaisePropertyChanged("InputObjects");
            RaisePropertyChanged("OutputObjects");
            RaisePropertyChanged("UserFunctionObjects");
        }

        /// <summary>
        /// Copies the instance with copies of its inputs, outputs, objects and local blocks.
        /// </summary>
        public override object Clone()
        {
            var clone = (UserDefineFunctionBlock)base.Clone();
            clone._inputObjects = new ObservableCollection<UserFunctionObject>(_inputObjects.Select(o => (UserFunctionObject)o.Clone()));
            clone._outputObjects = new ObservableCollection<UserFunctionObject>(_outputObjects.Select(o => (UserFunctionObject)o.Clone()));
            clone._userFunctionObjects = new ObservableCollection<UserFunctionObject>(_userFunctionObjects.Select(o => (UserFunctionObject)o.Clone()));
            clone._inputs = new ObservableCollection<UserDefineFunctionBlockInput>(
                _inputs.Select(i => new UserDefineFunctionBlockInput(Twin(i.UserFunctionObject, _inputObjects, clone._inputObjects), i.Name, i.Index)));
            clone._outputs = new ObservableCollection<UserDefineFunctionBlockOutput>(
                _outputs.Select(o => new UserDefineFunctionBlockOutput(Twin(o.UserFunctionObject, _outputObjects, clone._outputObjects), o.Name, o.Index)));
            clone._instanceFunctionBlocks = new ObservableCollection<InstanceFunctionBlock>(_instanceFunctionBlocks.Select(f => new InstanceFunctionBlock(f)
            {
                InstanceAddress = f.InstanceAddress,
                InstanceIndex = f.InstanceIndex,
                InternalTemplateFunctionBlock = f.InternalTemplateFunctionBlock
            }));
            return clone;
        }

        private static UserFunctionObject Twin(UserFunctionObject original, IList<UserFunctionObject> originals, IList<UserFunctionObject> copies)
        {
            int position = originals.IndexOf(original);
            return position >= 0 && position < copies.Count ? copies[position] : original;
        }

        #endregion
    }
}
