using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// Base of every entity of a project: change notification and the two dirty flags (changed
    /// since saved, changed since compiled locally), kept per entity and read over the whole
    /// entity tree.
    /// </summary>
    [Serializable]
    public abstract class BaseEntity : INotifyPropertyChanged
    {
        #region Fields

        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> ChildProperties = new ConcurrentDictionary<Type, PropertyInfo[]>();

        private bool _isDirty;
        private bool _isLocalDirty;

        #endregion

        #region Events

        /// <summary>
        /// Raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether this entity changed since it was last saved.
        /// </summary>
        [XmlIgnore]
        public virtual bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this entity changed since it was last compiled locally.
        /// </summary>
        [XmlIgnore]
        public virtual bool IsLocalDirty
        {
            get { return _isLocalDirty; }
            set
            {
                if (_isLocalDirty != value)
                {
                    _isLocalDirty = value;
                    OnPropertyChanged("IsLocalDirty");
                }
            }
        }

        #endregion

        #region Notification

        /// <summary>
        /// Raises PropertyChanged for the property and marks the entity dirty.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName, true, true);
        }

        /// <summary>
        /// Marks the entity dirty when <paramref name="setDirty"/> is set, and raises PropertyChanged
        /// when <paramref name="notify"/> is set.
        /// </summary>
        public virtual void RaisePropertyChanged(string propertyName, bool setDirty, bool notify)
        {
            if (setDirty)
            {
                MarkDirty();
            }

            if (notify)
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Raises PropertyChanged without touching the dirty flags.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Drops the PropertyChanged subscribers (used on a member-wise copy, which would share them).
        /// </summary>
        protected void ClearPropertyChangedHandlers()
        {
            PropertyChanged = null;
        }

        /// <summary>
        /// Sets both dirty flags when the dirty service lets them be set, and asks it to recompute
        /// the project's flags.
        /// </summary>
        protected void MarkDirty()
        {
            IProjectDirtyService service = GetDirtyService();
            if (service == null || service.IsNotificationActivated(false))
            {
                _isDirty = true;
                if (service != null)
                {
                    service.RequestMonitorDirty();
                }
            }

            if (service == null || service.IsNotificationActivated(true))
            {
                _isLocalDirty = true;
                if (service != null)
                {
                    service.RequestMonitorLocalDirty();
                }
            }
        }

        private static IProjectDirtyService GetDirtyService()
        {
            try
            {
                return ServiceLocator.Current != null ? ServiceLocator.Current.GetInstance<IProjectDirtyService>() : null;
            }
            catch (Exception)
            {
                // No locator or no dirty service registered (tests, tools): entities track their own flags.
                return null;
            }
        }

        #endregion

        #region Copy

        /// <summary>
        /// Copies the serialized, settable properties that <paramref name="source"/> shares with
        /// this entity (a shallow copy: lists and child entities are shared).
        /// </summary>
        protected void CopySerializedProperties(object source)
        {
            if (source == null || ReferenceEquals(source, this))
            {
                return;
            }

            foreach (PropertyInfo property in SerializedProperties(GetType()).Where(p => p.DeclaringType.IsInstanceOfType(source)))
            {
                property.SetValue(this, property.GetValue(source, null), null);
            }
        }

        /// <summary>
        /// Gives the public properties of <paramref name="type"/> that are read and set when it is
        /// serialized (no indexer, none marked <see cref="XmlIgnoreAttribute"/>).
        /// </summary>
        internal static IEnumerable<PropertyInfo> SerializedProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(property => property.CanRead && property.CanWrite && property.GetSetMethod() != null
                    && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(XmlIgnoreAttribute), true));
        }

        #endregion

        #region Dirty state over the tree

        /// <summary>
        /// Gets whether this entity or one of its child entities changed since it was saved.
        /// </summary>
        public virtual bool IsDeepDirty()
        {
            return Walk(e => e._isDirty);
        }

        /// <summary>
        /// Gets whether this entity or one of its child entities changed since it was compiled.
        /// </summary>
        public virtual bool IsLocalDeepDirty()
        {
            return Walk(e => e._isLocalDirty);
        }

        /// <summary>
        /// Clears the dirty flag of this entity and of all its child entities.
        /// </summary>
        public virtual void SetDeepClean()
        {
            Walk(e =>
            {
                e._isDirty = false;
                return false;
            });
            OnPropertyChanged("IsDirty");
        }

        /// <summary>
        /// Clears the local dirty flag of this entity and of all its child entities.
        /// </summary>
        public virtual void SetLocalDeepClean()
        {
            Walk(e =>
            {
                e._isLocalDirty = false;
                return false;
            });
        }

        /// <summary>
        /// Calls <paramref name="action"/> on this entity and on every entity it holds.
        /// </summary>
        public void Visit(Action<BaseEntity> action)
        {
            Walk(e =>
            {
                action(e);
                return false;
            });
        }

        /// <summary>
        /// Visits this entity and its child entities (the serialized properties holding entities
        /// or lists of entities) until <paramref name="visit"/> returns true.
        /// </summary>
        protected bool Walk(Func<BaseEntity, bool> visit)
        {
            var visited = new HashSet<BaseEntity>(ReferenceComparer.Instance);
            var pending = new Stack<BaseEntity>();
            pending.Push(this);
            while (pending.Count > 0)
            {
                BaseEntity entity = pending.Pop();
                if (!visited.Add(entity))
                {
                    continue;
                }

                if (visit(entity))
                {
                    return true;
                }

                foreach (BaseEntity child in entity.GetChildEntities())
                {
                    pending.Push(child);
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the entities this entity holds: its readable, serialized properties typed as an
        /// entity or as a list, back references and computed values ([XmlIgnore]) left out.
        /// </summary>
        protected virtual IEnumerable<BaseEntity> GetChildEntities()
        {
            foreach (PropertyInfo property in ChildProperties.GetOrAdd(GetType(), FindChildProperties))
            {
                object value;
                try
                {
                    value = property.GetValue(this, null);
                }
                catch (TargetInvocationException)
                {
                    continue;
                }

                var entity = value as BaseEntity;
                if (entity != null)
                {
                    yield return entity;
                    continue;
                }

                var list = value as IEnumerable;
                if (list != null && !(value is string))
                {
                    foreach (object item in list.Cast<object>().ToList())
                    {
                        var child = item as BaseEntity;
                        if (child != null)
                        {
                            yield return child;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the lists this entity holds (its serialized list properties).
        /// </summary>
        public IEnumerable<IEnumerable> GetChildCollections()
        {
            foreach (PropertyInfo property in ChildProperties.GetOrAdd(GetType(), FindChildProperties))
            {
                if (typeof(BaseEntity).IsAssignableFrom(property.PropertyType))
                {
                    continue;
                }

                IEnumerable list;
                try
                {
                    list = property.GetValue(this, null) as IEnumerable;
                }
                catch (TargetInvocationException)
                {
                    continue;
                }

                if (list != null && !(list is string))
                {
                    yield return list;
                }
            }
        }

        private static PropertyInfo[] FindChildProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                       .Where(p => !p.IsDefined(typeof(XmlIgnoreAttribute), true))
                       .Where(p => typeof(BaseEntity).IsAssignableFrom(p.PropertyType)
                                   || (typeof(IEnumerable).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(string)))
                       .ToArray();
        }

        private sealed class ReferenceComparer : IEqualityComparer<BaseEntity>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(BaseEntity x, BaseEntity y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(BaseEntity obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }

        #endregion
    }
}
