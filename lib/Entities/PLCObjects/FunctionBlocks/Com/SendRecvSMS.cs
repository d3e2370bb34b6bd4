using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.LanguageModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com
{
    /// <summary>
    /// Sends and receives text messages through a modem on a serial line: telephone numbers, commands and replies come from its tables.
    /// </summary>
    [Serializable]
    public class SendRecvSMS : FunctionBlockBase, IComFunctionBlock
    {
        #region Fields

        /// <summary>
        /// Number of strings in each table.
        /// </summary>
        private const int TableSize = 16;

        private ObservableCollection<SendRecvSmsString> _phoneNumbers;
        private ObservableCollection<SendRecvSmsString> _commands;
        private ObservableCollection<SendRecvSmsString> _messages;
        private FbParameterElementBase<FBComLinkParameterEnums> _link;
        private FbParameterElementBase<int> _valueA;
        private FbParameterElementBase<int> _valueB;
        private FbParameterElementBase<int> _maskPhone;
        private FbParameterElementBase<int> _tableIndex;
        private FbParameterElementBase<int> _timeout;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its elements and default values.
        /// </summary>
        public SendRecvSMS()
        {
            AddInput("Execute");
            AddInput("Abort");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Aborted");
            AddOutput("Error");
            _link = AddParameter<FBComLinkParameterEnums>("Link", "Link", TypeClass.Int, AccessRight.ReadWrite, global::JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums.FBComLinkParameterEnums.SerialLine1);
            _valueA = AddParameter<int>("ValueA", "ValueA", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _valueB = AddParameter<int>("ValueB", "ValueB", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _maskPhone = AddParameter<int>("MaskPhone", "MaskPhone", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _tableIndex = AddParameter<int>("TableIndex", "TableIndex", TypeClass.Dword, AccessRight.ReadWrite, 0);
            _timeout = AddParameter<int>("Timeout", "Timeout", TypeClass.Dword, AccessRight.ReadWrite, 100);
            _phoneNumbers = NewTable(SmsStringType.TelephoneNumber);
            _commands = NewTable(SmsStringType.CommandReply);
            _messages = NewTable(SmsStringType.CommandReply);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.SendRecvSMS; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "SEND_RECV_SMS"; }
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
        /// Gets or sets the value a parameter.
        /// </summary>
        public FbParameterElementBase<int> ValueA
        {
            get { return _valueA; }
            set { SetParameter(_valueA, value); }
        }

        /// <summary>
        /// Gets or sets the value b parameter.
        /// </summary>
        public FbParameterElementBase<int> ValueB
        {
            get { return _valueB; }
            set { SetParameter(_valueB, value); }
        }

        /// <summary>
        /// Gets or sets the mask phone parameter.
        /// </summary>
        public FbParameterElementBase<int> MaskPhone
        {
            get { return _maskPhone; }
            set { SetParameter(_maskPhone, value); }
        }

        /// <summary>
        /// Gets or sets the table index parameter.
        /// </summary>
        public FbParameterElementBase<int> TableIndex
        {
            get { return _tableIndex; }
            set { SetParameter(_tableIndex, value); }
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
        /// Gets or sets the phone numbers table.
        /// </summary>
        public ObservableCollection<SendRecvSmsString> PhoneNumbers
        {
            get { return _phoneNumbers; }
            set { _phoneNumbers = value ?? NewTable(SmsStringType.TelephoneNumber); }
        }

        /// <summary>
        /// Gets or sets the commands table.
        /// </summary>
        public ObservableCollection<SendRecvSmsString> Commands
        {
            get { return _commands; }
            set { _commands = value ?? NewTable(SmsStringType.CommandReply); }
        }

        /// <summary>
        /// Gets or sets the messages table.
        /// </summary>
        public ObservableCollection<SendRecvSmsString> Messages
        {
            get { return _messages; }
            set { _messages = value ?? NewTable(SmsStringType.CommandReply); }
        }

        /// <summary>
        /// Copies the block with copies of its tables.
        /// </summary>
        public override object Clone()
        {
            var clone = (SendRecvSMS)base.Clone();
            clone._phoneNumbers = Copy(_phoneNumbers);
            clone._commands = Copy(_commands);
            clone._messages = Copy(_messages);
            return clone;
        }

        private static ObservableCollection<SendRecvSmsString> Copy(ObservableCollection<SendRecvSmsString> table)
        {
            var copy = new SmsStringTable();
            foreach (var s in table)
            {
                copy.Add(new SendRecvSmsString { Index = s.Index, Content = s.Content, Type = s.Type });
            }

            return copy;
        }

        private static ObservableCollection<SendRecvSmsString> NewTable(SmsStringType type)
        {
            return new SmsStringTable(TableSize, type);
        }

        #endregion
    }
}
