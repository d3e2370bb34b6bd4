using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// A user function block: a user function with named bit inputs and outputs (carried by
    /// word objects, 16 a word), internal objects and local function blocks; its instances are
    /// addressed from <see cref="BaseAddress"/>.
    /// </summary>
    [Serializable]
    public class UserFunctionBlockPou : UserFunctionPou
    {
        private readonly ObservableCollection<UserDefineFunctionBlockInput> _inputs = new ObservableCollection<UserDefineFunctionBlockInput>();
        private readonly ObservableCollection<UserDefineFunctionBlockOutput> _outputs = new ObservableCollection<UserDefineFunctionBlockOutput>();
        private readonly ObservableCollection<TemplateFunctionBlock> _templateFunctionBlocks = new ObservableCollection<TemplateFunctionBlock>();
        private ObservableCollection<UserFunctionObject> _inputObjects;
        private ObservableCollection<UserFunctionObject> _outputObjects;
        private int _udfbPouIndex;

        /// <summary>
        /// Raised when the blocks using this definition must update themselves.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler UpdateRelatedUdfBlocks;

        /// <summary>Creates a block without word objects (for the serializer, which fills them).</summary>
        public UserFunctionBlockPou()
        {
            _inputObjects = new ObservableCollection<UserFunctionObject>();
            _outputObjects = new ObservableCollection<UserFunctionObject>();
        }

        /// <summary>Creates an empty block for a project of the given management level: one word object for its inputs, one for its outputs.</summary>
        public UserFunctionBlockPou(ManagementLevel managementLevel)
            : this()
        {
            _inputObjects.Add(NewWord(UserFunctionObjectType.Input));
            _outputObjects.Add(NewWord(UserFunctionObjectType.Output));
        }

        /// <summary>Creates an empty block with a name.</summary>
        public UserFunctionBlockPou(string name, ManagementLevel managementLevel)
            : this(managementLevel)
        {
            Name = name;
        }

        /// <summary>Deep copy of <paramref name="source"/> that carries the identity <paramref name="id"/>.</summary>
        public UserFunctionBlockPou(UserFunctionBlockPou source, Guid id, ManagementLevel managementLevel)
            : base(source, id)
        {
            CopyBlock(source);
        }

        private UserFunctionBlockPou(UserFunctionBlockPou source)
            : base(source)
        {
            CopyBlock(source);
        }

        /// <summary>Named inputs of the block.</summary>
        public ObservableCollection<UserDefineFunctionBlockInput> Inputs
        {
            get { return _inputs; }
        }

        /// <summary>Named outputs of the block.</summary>
        public ObservableCollection<UserDefineFunctionBlockOutput> Outputs
        {
            get { return _outputs; }
        }

        /// <summary>Local function blocks of the block.</summary>
        public ObservableCollection<TemplateFunctionBlock> TemplateFunctionBlocks
        {
            get { return _templateFunctionBlocks; }
        }

        /// <summary>Word objects carrying the inputs.</summary>
        public ObservableCollection<UserFunctionObject> InputObjects
        {
            get { return _inputObjects; }
            set { SetProperty(ref _inputObjects, value, "InputObjects"); }
        }

        /// <summary>Word objects carrying the outputs.</summary>
        public ObservableCollection<UserFunctionObject> OutputObjects
        {
            get { return _outputObjects; }
            set { SetProperty(ref _outputObjects, value, "OutputObjects"); }
        }

        /// <summary>Position of the block among the user function blocks.</summary>
        public int UdfbPouIndex
        {
            get { return _udfbPouIndex; }
            set { SetProperty(ref _udfbPouIndex, value, "UdfbPouIndex"); }
        }

        /// <summary>Prefix of the addresses of the instances (%name).</summary>
        [XmlIgnore]
        public string BaseAddress
        {
            get { return "%" + Name; }
        }

        /// <summary>Moves the block to <paramref name="udfbPouIndex"/> among the user function blocks.</summary>
        public void UpdateUdfbPouIndex(int udfbPouIndex)
        {
            UdfbPouIndex = udfbPouIndex;
        }

        /// <summary>Tells the listeners that the inputs, outputs and objects of the block changed as a whole.</summary>
        public void RaiseUserFunctionBlockObjectsChanged()
        {
            RaisePropertyChanged("Inputs");
            RaisePropertyChanged("Outputs");
            RaiseUserFunctionObjectsChanged();
        }

        /// <summary>Asks the blocks using this definition to update themselves.</summary>
        public void RaiseUpdateRelatedUdfBlocks()
        {
            var handler = UpdateRelatedUdfBlocks;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>Deep copy with a new identity.</summary>
        public override IlLadderPou Clone()
        {
            return new UserFunctionBlockPou(this);
        }

        private static UserFunctionObject NewWord(UserFunctionObjectType type)
        {
            return new UserFunctionWordObject { Type = type, DisplayedAddress = UserFunctionObject.GetDisplayedAddress(type, 0) };
        }

        private void CopyBlock(UserFunctionBlockPou source)
        {
            _udfbPouIndex = source.UdfbPouIndex;
            _inputObjects = new ObservableCollection<UserFunctionObject>(source.InputObjects.Select(CopyObject));
            _outputObjects = new ObservableCollection<UserFunctionObject>(source.OutputObjects.Select(CopyObject));
            foreach (var input in source.Inputs)
            {
                int word = source.InputObjects.IndexOf(input.UserFunctionObject);
                _inputs.Add(new UserDefineFunctionBlockInput(word >= 0 ? _inputObjects[word] : input.UserFunctionObject, input.Name, input.Index));
            }
            foreach (var output in source.Outputs)
            {
                int word = source.OutputObjects.IndexOf(output.UserFunctionObject);
                _outputs.Add(new UserDefineFunctionBlockOutput(word >= 0 ? _outputObjects[word] : output.UserFunctionObject, output.Name, output.Index));
            }
            foreach (var template in source.TemplateFunctionBlocks)
            {
                _templateFunctionBlocks.Add(new TemplateFunctionBlock(template)
                {
                    IndexedUserFunctionObject = template.IndexedUserFunctionObject == null ? null : CopyObject(template.IndexedUserFunctionObject)
                });
            }
        }
    }
}
