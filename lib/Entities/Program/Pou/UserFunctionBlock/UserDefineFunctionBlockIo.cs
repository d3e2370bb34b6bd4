using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// An input or output of a user function block: a named bit of one of the block's word objects.
    /// </summary>
    [Serializable]
    public abstract class UserDefineFunctionBlockIo : INotifyPropertyChanged
    {
        private string _name;
        private int _index;

        /// <summary>Raised when a property changes.</summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Creates an unnamed input or output.</summary>
        protected UserDefineFunctionBlockIo()
        {
        }

        /// <summary>Creates bit <paramref name="index"/> of <paramref name="userFunctionObject"/> named <paramref name="name"/>.</summary>
        protected UserDefineFunctionBlockIo(UserFunctionObject userFunctionObject, string name, int index)
        {
            UserFunctionObject = userFunctionObject;
            _name = name;
            _index = index;
        }

        /// <summary>Name of the input or output.</summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>Bit of the word object.</summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>Word object holding the bit.</summary>
        public UserFunctionObject UserFunctionObject { get; set; }

        /// <summary>Business address of the bit (word address:Xn).</summary>
        [XmlIgnore]
        public string MainIoName
        {
            get { return BitOf(UserFunctionObject == null ? null : UserFunctionObject.Address); }
        }

        /// <summary>Business address of the bit inside the block's own code (same bit as <see cref="MainIoName"/>).</summary>
        [XmlIgnore]
        public string MinorIoName
        {
            get { return MainIoName; }
        }

        /// <summary>Compiled address of the bit (compiled word address:Xn).</summary>
        [XmlIgnore]
        public string MainCompiledIoName
        {
            get { return BitOf(UserFunctionObject == null ? null : UserFunctionObject.CompiledAddress); }
        }

        private string BitOf(string wordAddress)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:X{1}", wordAddress, _index);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
