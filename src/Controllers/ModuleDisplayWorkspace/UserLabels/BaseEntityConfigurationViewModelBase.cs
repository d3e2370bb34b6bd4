/*
 * Base for view models that wrap one entity and react to its property changes: the protected
 * constructor rejects null, stores the entity and subscribes to its PropertyChanged, and the
 * handler forwards matching notifications to UpdateWithEntityPropertyName for subclasses to apply.
 */
using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.UserLabels
{
    public abstract class BaseEntityConfigurationViewModelBase : DirtyViewModelBase
    {
        #region Member variables

        protected BaseEntity _entityObject;

        #endregion

        #region Constructors

        /// <summary>
        /// This leaves _entityObject null and subscribes to nothing, so no entity notifications
        /// reach an instance built this way.
        /// </summary>
        internal BaseEntityConfigurationViewModelBase() { }

        protected BaseEntityConfigurationViewModelBase(BaseEntity entityObject)
        {
            if (entityObject == null)
            {
                throw new ArgumentNullException("entityObject");
            }

            _entityObject = entityObject;
            _entityObject.PropertyChanged += OnEntityObjectPropertyChanged;
        }

        #endregion

        #region Event handlers
        protected virtual void OnEntityObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var entity = sender as BaseEntity;
            if (entity == null)
            {
                return;
            }

            // Accepts a sender of the wrapped entity's exact type or a subtype of it; entities of
            // any other type are ignored.
            if (!_entityObject.GetType().IsAssignableFrom(entity.GetType()))
            {
                return;
            }

            UpdateWithEntityPropertyName(entity, e.PropertyName);
        }

        #endregion

        // Abstract members

        protected abstract void UpdateWithEntityPropertyName(BaseEntity entityObject, string propertyName);
        public abstract void Save();
        public abstract void Clean();
        public abstract bool IsValid { get; }
    }
}
