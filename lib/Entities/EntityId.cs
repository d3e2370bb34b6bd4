using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// Base of the program model entities: an identity that survives saving and copying, and the
    /// change notification the view models listen to.
    /// </summary>
    [Serializable]
    public abstract class EntityId : INotifyPropertyChanged
    {
        private Guid _id;
        private bool _isDirty;

        /// <summary>
        /// Creates an entity with a new identity.
        /// </summary>
        protected EntityId()
        {
            _id = Guid.NewGuid();
        }

        /// <summary>
        /// Creates an entity with the given identity.
        /// </summary>
        protected EntityId(Guid id)
        {
            _id = id;
        }

        /// <summary>
        /// Raised when a property of the entity changes.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Identity of the entity.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// True when a property changed since the entity was last marked clean.
        /// </summary>
        [XmlIgnore]
        public bool IsDirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Marks the entity clean (saved or reloaded).
        /// </summary>
        public void SetClean()
        {
            _isDirty = false;
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the named property.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the named property; <paramref name="raise"/> false skips it.
        /// </summary>
        public void RaisePropertyChanged(string propertyName, bool raise)
        {
            if (raise)
            {
                RaisePropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the property named by the expression.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property, bool raise = true)
        {
            var member = property.Body as MemberExpression;
            if (member != null)
            {
                RaisePropertyChanged(member.Member.Name, raise);
            }
        }

        /// <summary>
        /// Sets a field and raises <see cref="PropertyChanged"/> when the value changes.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            _isDirty = true;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
