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
    /// Reads objects of a Modbus slave into memory words.
    /// </summary>
    [Serializable]
    public class ReadVarBasic : FunctionBlockBase, IComFunctionBlock, IMemoryObjectsConsumer
    {
        #region Fields

        private List<IConsumedMemoryObjectDescription> _usedMemoryObjects = new List<IConsumedMemoryObjectDescription>();
        private FbParameterElementBase<FBComLinkParameterEnums> _link;
        private FbParameterElementBase<int> _remoteDeviceId;
        private FbParameterElementBase<FBComObjTypeParameterEnums> _objType;
        private FbParameterElementBase<int> _firstObj;
        private FbParameterElementBase<int> _quantity;
        private FbParameterElementBase<int> _indexData;
        private FbParameterElementBase<int> _timeout;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public ReadVarBasic()
        {
            AddInput("Execute");
            AddInput("Abort");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Aborted");
            AddOutput("Error");
            _link = AddParameter<FBComLinkParameterEnums>("Link", "Link", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums.FBComLinkParameterEnums.SerialLine1);
            _remoteDeviceId = AddParameter<int>("RemoteDeviceId", "RemoteDeviceId", TypeClass.Dword, AccessRight.ReadWrite, 1);
            _objType = AddParameter<FBComObjTypeParameterEnums>("ObjType", "ObjType", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums.FBComObjTypeParameterEnums.Mw);
            _firstObj = AddParameter<int>("FirstObj", "FirstObj", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _quantity = AddParameter<int>("Quantity", "Quantity", TypeClass.Dword, AccessRight.ReadWrite, 1);
            _indexData = AddParameter<int>("IndexData", "IndexData", TypeClass.Dword, AccessRight.ReadWrite, 0);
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
            get { return ProgramElementTypes.ReadVarBasic; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "READ_VAR_BASIC"; }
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
        /// Gets or sets the remote device id parameter.
        /// </summary>
        public FbParameterElementBase<int> RemoteDeviceId
        {
            get { return _remoteDeviceId; }
            set { SetParameter(_remoteDeviceId, value); }
        }

        /// <summary>
        /// Gets or sets the obj type parameter.
        /// </summary>
        public FbParameterElementBase<FBComObjTypeParameterEnums> ObjType
        {
            get { return _objType; }
            set { SetParameter(_objType, value); }
        }

        /// <summary>
        /// Gets or sets the first obj parameter.
        /// </summary>
        public FbParameterElementBase<int> FirstObj
        {
            get { return _firstObj; }
            set { SetParameter(_firstObj, value); }
        }

        /// <summary>
        /// Gets or sets the quantity parameter.
        /// </summary>
        public FbParameterElementBase<int> Quantity
        {
            get { return _quantity; }
            set { SetParameter(_quantity, value); }
        }

        /// <summary>
        /// Gets or sets the index data parameter.
        /// </summary>
        public FbParameterElementBase<int> IndexData
        {
            get { return _indexData; }
            set { SetParameter(_indexData, value); }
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
            foreach (var item in Range(_indexData.Value, _quantity.Value, "IndexData"))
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
            var clone = (ReadVarBasic)base.Clone();
            clone._usedMemoryObjects = new List<IConsumedMemoryObjectDescription>();
            return clone;
        }

        #endregion
    }
}
