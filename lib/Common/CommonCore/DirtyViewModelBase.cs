using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// Base of the view models that track unsaved changes: a property changed through
    /// <see cref="OnPropertyChanged(string)"/> makes the view model dirty, one changed through
    /// <see cref="OnCleanPropertyChanged"/> does not; <see cref="SetClean"/> clears the state.
    /// </summary>
    public abstract class DirtyViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Fields

        private bool _dirty;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether the view model has unsaved changes.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set
            {
                if (_dirty != value)
                {
                    _dirty = value;
                    RaisePropertyChanged("Dirty");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the view model holds valid values: by default, when it
        /// reports no error.
        /// </summary>
        public virtual bool IsValid
        {
            get { return string.IsNullOrEmpty(Error); }
        }

        /// <summary>
        /// Gets the error of the view model; empty when there is none.
        /// </summary>
        public virtual string Error
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the error of a property; empty when there is none.
        /// </summary>
        /// <param name="columnName">The name of the property.</param>
        public virtual string this[string columnName]
        {
            get { return string.Empty; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Marks the view model as having no unsaved changes.
        /// </summary>
        public virtual void SetClean()
        {
            Dirty = false;
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for a changed value and marks the view model dirty.
        /// </summary>
        /// <param name="propertyName">The name of the property (by default the calling member's).</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            Dirty = true;
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for a changed value and marks the view model dirty.
        /// </summary>
        /// <param name="property">The property, as <c>() =&gt; Property</c>.</param>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(PropertyName(property));
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> without marking the view model dirty.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected virtual void OnCleanPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/>.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static string PropertyName<T>(Expression<Func<T>> property)
        {
            var member = property.Body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression must name a property.", nameof(property));
            }
            return member.Member.Name;
        }

        #endregion
    }
}
