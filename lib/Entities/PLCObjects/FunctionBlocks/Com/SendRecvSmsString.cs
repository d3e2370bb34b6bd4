using JaldeMex.Automation.SoMachineBasic.Entities;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com
{
    /// <summary>
    /// String of a table of the SMS block: a telephone number, a command or a reply.
    /// </summary>
    [Serializable]
    public class SendRecvSmsString : BaseEntity
    {
        #region Fields

        private int _index;
        private string _content = string.Empty;
        private SmsStringType _type;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (!Equals(_index, value))
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        public string Content
        {
            get { return _content; }
            set
            {
                if (!Equals(_content, value))
                {
                    _content = value;
                    RaisePropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public SmsStringType Type
        {
            get { return _type; }
            set
            {
                if (!Equals(_type, value))
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        #endregion
    }
}
