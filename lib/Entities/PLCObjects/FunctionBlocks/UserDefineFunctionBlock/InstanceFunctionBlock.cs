using System;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock
{
    /// <summary>
    /// A local function block of a user-defined function block instance: the template declared in
    /// the block's definition, bound to the controller object (e.g. "%TM12") that the instance uses.
    /// </summary>
    [Serializable]
    public class InstanceFunctionBlock : TemplateFunctionBlock
    {
        #region Fields

        private string _instanceAddress = string.Empty;
        private int _instanceIndex = -1;
        private IFunctionBlock _internalTemplateFunctionBlock;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance not bound to any object (for serialization).
        /// </summary>
        public InstanceFunctionBlock()
        {
        }

        /// <summary>
        /// Creates the instance of a template of the block's definition, not yet bound.
        /// </summary>
        public InstanceFunctionBlock(TemplateFunctionBlock template)
            : base(template)
        {
            IndexedUserFunctionObject = template.IndexedUserFunctionObject;
            _internalTemplateFunctionBlock = template.InternalFunctionBlock;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the address of the controller object the instance uses (empty: none).
        /// </summary>
        public string InstanceAddress
        {
            get { return _instanceAddress; }
            set
            {
                if (_instanceAddress != value)
                {
                    _instanceAddress = value;
                    RaisePropertyChanged("InstanceAddress");
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the controller object the instance uses (-1: none).
        /// </summary>
        public int InstanceIndex
        {
            get { return _instanceIndex; }
            set
            {
                if (_instanceIndex != value)
                {
                    _instanceIndex = value;
                    RaisePropertyChanged("InstanceIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets the configuration of the template in the block's definition, which the
        /// bound object takes.
        /// </summary>
        [XmlIgnore]
        public IFunctionBlock InternalTemplateFunctionBlock
        {
            get { return _internalTemplateFunctionBlock; }
            set
            {
                if (!ReferenceEquals(_internalTemplateFunctionBlock, value))
                {
                    _internalTemplateFunctionBlock = value;
                    RaisePropertyChanged("InternalTemplateFunctionBlock");
                }
            }
        }

        #endregion
    }
}
