using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers
{
    /// <summary>
    /// Base of the controllers: holds the view the controller drives, gives the current project and
    /// application state of the context service, and calls the controller when the context loads or
    /// reloads a project.
    /// </summary>
    /// <typeparam name="TView">The interface of the view.</typeparam>
    public abstract class BaseController<TView> : INotifyPropertyChanged, IDisposable where TView : class
    {
        #region Fields

        /// <summary>
        /// True between the context's project loading and project loaded events.
        /// </summary>
        protected bool _isProjectLoading;

        private readonly ISoMachineBasicContext _context;
        private TView _attachedView;
        private bool _disposed;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseController{TView}"/> class and subscribes to
        /// the project events of the context service.
        /// </summary>
        protected BaseController()
        {
            _context = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            if (_context != null)
            {
                _context.ProjectLoading += ContextProjectLoading;
                _context.ProjectLoaded += ContextProjectLoaded;
                _context.ProjectReloaded += ContextProjectReloaded;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the view the controller drives.
        /// </summary>
        public TView AttachedView
        {
            get { return _attachedView; }
            set
            {
                _attachedView = value;
                OnAttachedViewChanged();
                RaisePropertyChanged("AttachedView");
            }
        }

        /// <summary>
        /// Gets the current project of the context service.
        /// </summary>
        public ProjectDescriptor CurrentProject
        {
            get { return _context?.CurrentProject; }
        }

        /// <summary>
        /// Gets the application state of the context service.
        /// </summary>
        public IApplicationContext ApplicationContext
        {
            get { return _context?.ApplicationContext; }
        }

        /// <summary>
        /// Gets a value indicating whether the project may be shown: a project is loaded and not
        /// locked by its password.
        /// </summary>
        public bool CanViewProject
        {
            get { return CurrentProject != null && !CurrentProject.IsPasswordLocked; }
        }

        /// <summary>
        /// Gets a value indicating whether the current project is not locked by its password.
        /// </summary>
        public bool IsNotProtected
        {
            get { return CurrentProject == null || !CurrentProject.IsPasswordLocked; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called after <see cref="AttachedView"/> was set.
        /// </summary>
        protected virtual void OnAttachedViewChanged()
        {
        }

        /// <summary>
        /// Called when the context starts loading another project.
        /// </summary>
        protected virtual void OnCurrentProjectLoading(object sender, ProjectLoadedEventArgs e)
        {
        }

        /// <summary>
        /// Called when the context has loaded another project.
        /// </summary>
        protected virtual void OnCurrentProjectLoaded(object sender, ProjectLoadedEventArgs args)
        {
        }

        /// <summary>
        /// Called when the context has reloaded the current project.
        /// </summary>
        protected virtual void OnCurrentProjectReloaded(object sender, ProjectLoadedEventArgs args)
        {
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/>.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Releases the controller: it no longer follows the context's project events.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the controller.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            if (disposing && _context != null)
            {
                _context.ProjectLoading -= ContextProjectLoading;
                _context.ProjectLoaded -= ContextProjectLoaded;
                _context.ProjectReloaded -= ContextProjectReloaded;
            }
        }

        private void ContextProjectLoading(object sender, ProjectLoadedEventArgs e)
        {
            _isProjectLoading = true;
            OnCurrentProjectLoading(sender, e);
        }

        private void ContextProjectLoaded(object sender, ProjectLoadedEventArgs e)
        {
            _isProjectLoading = false;
            OnCurrentProjectLoaded(sender, e);
        }

        private void ContextProjectReloaded(object sender, ProjectLoadedEventArgs e)
        {
            OnCurrentProjectReloaded(sender, e);
        }

        #endregion
    }
}
