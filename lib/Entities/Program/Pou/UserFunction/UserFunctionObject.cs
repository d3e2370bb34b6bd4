using System;
using System.Globalization;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// A parameter, return value or variable of a user function (or an input, output or
    /// internal object of a user function block). Its displayed address is the name the user
    /// writes (%PARAM0 …); its address is the one in the business program (%UDF1.PARAMW0 …);
    /// its compiled address the one the compiler gets (%UDFPARAMW0 …), by which the controller reads its value
    /// while monitoring.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(UserFunctionWordObject))]
    [XmlInclude(typeof(UserFunctionDoubleObject))]
    [XmlInclude(typeof(UserFunctionFloatObject))]
    public abstract class UserFunctionObject : BasePlcObject, IMonitorableSingleObject
    {
        private string _displayedAddress;
        private string _compiledAddress;
        private UserFunctionObjectType _type;

        /// <summary>
        /// Raised when the name (displayed address) of the object changed and the code using it must follow.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<UserFunctionObjectNameEventArgs> UserFunctionObjectNameChanged;

        /// <summary>Creates an object.</summary>
        protected UserFunctionObject()
        {
            _displayedAddress = string.Empty;
            _compiledAddress = string.Empty;
        }

        /// <summary>Name of the object as the user writes it (with its leading %).</summary>
        public string DisplayedAddress
        {
            get { return _displayedAddress; }
            set
            {
                if (_displayedAddress != value)
                {
                    _displayedAddress = value;
                    RaisePropertyChanged("DisplayedAddress");
                }
            }
        }

        /// <summary>Address given to the compiler.</summary>
        public string CompiledAddress
        {
            get { return _compiledAddress; }
            set
            {
                if (_compiledAddress != value)
                {
                    _compiledAddress = value;
                    RaisePropertyChanged("CompiledAddress");
                }
            }
        }

        /// <summary>Role of the object.</summary>
        public UserFunctionObjectType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        /// <summary>Compiled type of the object (word, double word or float).</summary>
        [XmlIgnore]
        public abstract UserFunctionObjectCompiledType CompiledType { get; }

        /// <summary>
        /// Tells the listeners that the object of <paramref name="pou"/> was renamed from <paramref name="oldName"/> to <paramref name="newName"/>.
        /// </summary>
        public void RaiseNameChanged(ProgramOrganizationUnits pou, string oldName, string newName)
        {
            var handler = UserFunctionObjectNameChanged;
            if (handler != null)
            {
                handler(this, new UserFunctionObjectNameEventArgs(pou, oldName, newName));
            }
        }

        /// <summary>
        /// Compiled address of the object when it is the <paramref name="typeCount"/>-th of its role and compiled type.
        /// </summary>
        public string GetCompiledAddress(int typeCount)
        {
            return string.Format(CultureInfo.InvariantCulture, "%UDF{0}{1}{2}", GetRoleName(Type), GetTypeLetter(CompiledType), typeCount);
        }

        /// <summary>
        /// Prefix of the default names of the objects of a role.
        /// </summary>
        public static string GetTypeIdentifier(UserFunctionObjectType type)
        {
            return GetRoleName(type);
        }

        /// <summary>
        /// Default name of the <paramref name="index"/>-th object of a role, with its leading %.
        /// </summary>
        public static string GetDisplayedAddress(UserFunctionObjectType type, int index)
        {
            return string.Format(CultureInfo.InvariantCulture, "%{0}{1}", GetTypeIdentifier(type), index);
        }

        /// <summary>
        /// Business address of the <paramref name="index"/>-th object of a role and compiled type in the user function of index <paramref name="pouIndex"/>.
        /// </summary>
        public static string GetUdfAddress(int pouIndex, UserFunctionObjectType type, UserFunctionObjectCompiledType compiledType, int index)
        {
            return string.Format(CultureInfo.InvariantCulture, "%UDF{0}.{1}{2}{3}", pouIndex, GetRoleName(type), GetTypeLetter(compiledType), index);
        }

        private static string GetRoleName(UserFunctionObjectType type)
        {
            switch (type)
            {
                case UserFunctionObjectType.Input:
                    return "PARAM";
                case UserFunctionObjectType.Output:
                    return "RETURN";
                default:
                    return "VAR";
            }
        }

        private static string GetTypeLetter(UserFunctionObjectCompiledType compiledType)
        {
            switch (compiledType)
            {
                case UserFunctionObjectCompiledType.DoubleWord:
                    return "D";
                case UserFunctionObjectCompiledType.Float:
                    return "F";
                default:
                    return "W";
            }
        }
    }
}
