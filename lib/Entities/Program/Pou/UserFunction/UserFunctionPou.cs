using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction
{
    /// <summary>
    /// A user function: an IL/ladder POU with parameters, a return value and variables, that
    /// can be protected by a password.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(UserFunctionBlockPou))]
    public class UserFunctionPou : IlLadderPou
    {
        private readonly ObservableCollection<UserFunctionObject> _userFunctionObjects = new ObservableCollection<UserFunctionObject>();
        private string _description;
        private string _password;
        private bool _isUnlocked;

        /// <summary>Creates an empty user function.</summary>
        public UserFunctionPou()
        {
            _description = string.Empty;
        }

        /// <summary>Creates an empty user function with a name.</summary>
        public UserFunctionPou(string name)
            : this()
        {
            Name = name;
        }

        /// <summary>Deep copy of <paramref name="source"/> that carries the identity <paramref name="id"/>.</summary>
        public UserFunctionPou(UserFunctionPou source, Guid id)
            : base(source, id)
        {
            CopyUserFunction(source);
        }

        /// <summary>Deep copy of <paramref name="source"/> with a new identity.</summary>
        protected UserFunctionPou(UserFunctionPou source)
            : base(source)
        {
            CopyUserFunction(source);
        }

        /// <summary>
        /// Moves the function to <paramref name="pouIndex"/>. The addresses of its objects carry the index (a block's
        /// carry its block index), numbered per role in list order as the function's editor numbers them.
        /// </summary>
        public override void UpdatePouIndex(int pouIndex)
        {
            base.UpdatePouIndex(pouIndex);
            var block = this as UserFunctionBlockPou;
            int addressIndex = block == null ? pouIndex : block.UdfbPouIndex;
            var roleCounts = new Dictionary<UserFunctionObjectType, int>();
            foreach (UserFunctionObject userFunctionObject in _userFunctionObjects)
            {
                int count;
                roleCounts.TryGetValue(userFunctionObject.Type, out count);
                userFunctionObject.Address = UserFunctionObject.GetUdfAddress(addressIndex, userFunctionObject.Type, userFunctionObject.CompiledType, count);
                roleCounts[userFunctionObject.Type] = count + 1;
            }
        }

        /// <summary>Parameters, return value and variables of the function.</summary>
        public ObservableCollection<UserFunctionObject> UserFunctionObjects
        {
            get { return _userFunctionObjects; }
        }

        /// <summary>The parameters (inputs).</summary>
        [XmlIgnore]
        public IEnumerable<UserFunctionObject> Parameters
        {
            get { return _userFunctionObjects.Where(o => o.Type == UserFunctionObjectType.Input); }
        }

        /// <summary>The return value (null: none).</summary>
        [XmlIgnore]
        public UserFunctionObject ReturnValue
        {
            get { return _userFunctionObjects.FirstOrDefault(o => o.Type == UserFunctionObjectType.Output); }
        }

        /// <summary>The local variables.</summary>
        [XmlIgnore]
        public IEnumerable<UserFunctionObject> Variables
        {
            get { return _userFunctionObjects.Where(o => o.Type == UserFunctionObjectType.Internal); }
        }

        /// <summary>Description of the function.</summary>
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value, "Description"); }
        }

        /// <summary>Password protecting the function (empty: not protected).</summary>
        public string Password
        {
            get { return _password; }
            set
            {
                if (SetProperty(ref _password, value, "Password"))
                {
                    RaisePropertyChanged("IsProtected");
                }
            }
        }

        /// <summary>True when a password protects the function.</summary>
        public override bool IsProtected
        {
            get { return !string.IsNullOrEmpty(_password); }
        }

        /// <summary>True once the right password was given in this session.</summary>
        [XmlIgnore]
        public bool IsUnlocked
        {
            get { return _isUnlocked; }
        }

        /// <summary>Opens the protected function for editing.</summary>
        public void Unlock()
        {
            SetProperty(ref _isUnlocked, true, "IsUnlocked");
        }

        /// <summary>Closes the protected function again.</summary>
        public void Lock()
        {
            SetProperty(ref _isUnlocked, false, "IsUnlocked");
        }

        /// <summary>Tells the listeners that the objects of the function changed as a whole.</summary>
        public void RaiseUserFunctionObjectsChanged()
        {
            RaisePropertyChanged("UserFunctionObjects");
        }

        /// <summary>Deep copy with a new identity.</summary>
        public override IlLadderPou Clone()
        {
            return new UserFunctionPou(this);
        }

        /// <summary>Copies an object (same kind, values and role).</summary>
        protected static UserFunctionObject CopyObject(UserFunctionObject source)
        {
            var copy = (UserFunctionObject)Activator.CreateInstance(source.GetType());
            copy.Type = source.Type;
            copy.Index = source.Index;
            copy.Address = source.Address;
            copy.Comment = source.Comment;
            copy.Symbol = source.Symbol;
            copy.DisplayedAddress = source.DisplayedAddress;
            copy.CompiledAddress = source.CompiledAddress;
            return copy;
        }

        private void CopyUserFunction(UserFunctionPou source)
        {
            _description = source.Description;
            _password = source.Password;
            foreach (var userFunctionObject in source.UserFunctionObjects)
            {
                _userFunctionObjects.Add(CopyObject(userFunctionObject));
            }
        }
    }
}
