using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com
{
    /// <summary>
    /// Sends a message held in memory words and receives the answer into memory words.
    /// </summary>
    [Serializable]
    public class SendRecvMsgBasic : FunctionBlockBase, IComFunctionBlock, IMemoryObjectsConsumer
    {
        #region Fields

        private List<IConsumedMemoryObjectDescription> _usedMemoryObjects = new List<IConsumedMemoryObjectDescription>();
        private FbParameterElementBase<FBComLinkParameterEnums> _link;
        private FbParameterElementBase<int> _quantityToSend;
        private FbParameterElementBase<int> _bufferToSend;
        private FbParameterElementBase<int> _sizeRecvBuffer;
        private FbParameterElementBase<int> _bufferToRecv;
        private FbParameterElementBase<int> _timeout;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public SendRecvMsgBasic()
        {
            AddInput("Execute");
            AddInput("Abort");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Aborted");
            AddOutput("Error");
            _link = AddParameter<FBComLinkParameterEnums>("Link", "Link", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums.FBComLinkParameterEnums.SerialLine1);
            _quantityToSend = AddParameter<int>("QuantityToSend", "QuantityToSend", TypeClass.Dword, AccessRight.ReadWrite, 1);
            _bufferToSend = AddParameter<int>("BufferToSend", "BufferToSend", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _sizeRecvBuffer = AddParameter<int>("SizeRecvBuffer", "SizeRecvBuffer", TypeClass.Dword, AccessRight.ReadWrite, 1);
            _bufferToRecv = AddParameter<int>("BufferToRecv", "BufferToRecv", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _timeout = AddParameter<int>("Timeout", "Timeout", TypeClass.Dword, AccessRight.ReadWrite, 100);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.SendRecvMsgBasic; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "SEND_RECV_MSG_BASIC"; }
        }

        /// <summary>
        /// Gets or sets the link parameter.
        /// </summary>
        public FbParameterElementBase<FBComLinkParameterEnums> Link
        {
            get { return _link; }
            set { SetParameter(_link, value); }
        }

        /// <summary>
        /// Gets or sets the quantity to send parameter.
        /// </summary>
        public FbParameterElementBase<int> QuantityToSend
        {
            get { return _quantityToSend; }
            set { SetParameter(_quantityToSend, value); }
        }

        /// <summary>
        /// Gets or sets the buffer to send parameter.
        /// </summary>
        public FbParameterElementBase<int> BufferToSend
        {
            get { return _bufferToSend; }
            set { SetParameter(_bufferToSend, value); }
        }

        /// <summary>
        /// Gets or sets the size recv buffer parameter.
        /// </summary>
        public FbParameterElementBase<int> SizeRecvBuffer
        {
            get { return _sizeRecvBuffer; }
            set { SetParameter(_sizeRecvBuffer, value); }
        }

        /// <summary>
        /// Gets or sets the buffer to recv parameter.
        /// </summary>
        public FbParameterElementBase<int> BufferToRecv
        {
            get { return _bufferToRecv; }
            set { SetParameter(_bufferToRecv, value); }
        }

        /// <summary>
        /// Gets or sets the timeout parameter.
        /// </summary>
        public FbParameterElementBase<int> Timeout
        {
            get { return _timeout; }
            set { SetParameter(_timeout, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the memory words the configuration uses.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<IConsumedMemoryObjectDescription> UsedMemoryObjects
        {
            get { return GetUsedMemoryObjects().ToList(); }
        }

        private IEnumerable<IConsumedMemoryObjectDescription> GetUsedMemoryObjects()
        {
            foreach (var item in Range(_bufferToSend.Value, _quantityToSend.Value, "BufferToSend"))
            {
                yield return item;
            }

            foreach (var item in Range(_bufferToRecv.Value, _sizeRecvBuffer.Value, "BufferToRecv"))
            {
                yield return item;
            }
        }

        private static IEnumerable<IConsumedMemoryObjectDescription> Range(int first, int quantity, string detail)
        {
            var plcObjects = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects;
            for (int i = first; i < first + quantity; i++)
            {
                var memoryObject = plcObjects.GetPlcObject(string.Format(System.Globalization.CultureInfo.InvariantCulture, "%MW{0}", i), false, true);
                if (memoryObject != null)
                {
                    yield return new ConsumedMemoryObjectDescription(memoryObject, detail);
                }
            }
        }

        /// <summary>
        /// Removes the usage the block recorded on its memory words.
        /// </summary>
        public void CleanMemoryObjectsUsage()
        {
            foreach (var item in _usedMemoryObjects)
            {
                item.MemoryObject.RemoveUsage(Address);
            }

            _usedMemoryObjects.Clear();
        }

        /// <summary>
        /// Records the block's usage on the memory words its configuration names.
        /// </summary>
        public void UpdateMemoryObjectsUsage()
        {
            CleanMemoryObjectsUsage();
            foreach (var item in UsedMemoryObjects)
            {
                item.MemoryObject.AddUsage(Address);
                _usedMemoryObjects.Add(item);
            }
        }

        /// <summary>
        /// Copies the block without the usages it recorded.
        /// </summary>
        public override object Clone()
        {
            var clone = (SendRecvMsgBasic)base.Clone();
            clone._usedMemoryObjects = new List<IConsumedMemoryObjectDescription>();
            return clone;
        }

        #endregion
    }
}
