using System;
using System.ComponentModel;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// The application's context: one current project (other projects are loaded into it), the
    /// index of its addressable objects and the application state. Forwards the project's
    /// loading events.
    /// </summary>
    public sealed class SoMachineBasicContext : ISoMachineBasicContext, INotifyPropertyChanged
    {
        private static readonly Lazy<SoMachineBasicContext> LazyInstance = new Lazy<SoMachineBasicContext>(() => new SoMachineBasicContext());

        private readonly ProjectDescriptor _currentProject;
        private readonly PlcObjects _plcObjects;
        private readonly ApplicationContext _applicationContext;
        private bool _isUntrustedDll;

        /// <summary>Raised when a property of the context changed.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised before another project is loaded into the current project.</summary>
        public event EventHandler<ProjectLoadedEventArgs> ProjectLoading;

        /// <summary>Raised after another project was loaded into the current project.</summary>
        public event EventHandler<ProjectLoadedEventArgs> ProjectLoaded;

        /// <summary>Raised before the current project is reloaded in place.</summary>
        public event EventHandler<ProjectLoadedEventArgs> ProjectReloading;

        /// <summary>Raised after the current project was reloaded in place.</summary>
        public event EventHandler<ProjectLoadedEventArgs> ProjectReloaded;

        private SoMachineBasicContext()
        {
            _currentProject = new ProjectDescriptor(true);
            _applicationContext = new ApplicationContext();
            _plcObjects = new PlcObjects(_currentProject);
            _currentProject.NewProjectLoading += (s, e) => Forward(ProjectLoading, s, e);
            _currentProject.NewProjectLoaded += (s, e) => Forward(ProjectLoaded, s, e);
            _currentProject.NewProjectReLoading += (s, e) => Forward(ProjectReloading, s, e);
            _currentProject.NewProjectReLoaded += (s, e) => Forward(ProjectReloaded, s, e);
        }

        /// <summary>Gets the application's context.</summary>
        public static SoMachineBasicContext Instance
        {
            get { return LazyInstance.Value; }
        }

        /// <summary>Gets the current project.</summary>
        public ProjectDescriptor CurrentProject
        {
            get { return _currentProject; }
        }

        /// <summary>
        /// Gets or sets whether a library the application loaded failed its signature check.
        /// </summary>
        public bool IsUntrustedDll
        {
            get { return _isUntrustedDll; }
            set
            {
                if (_isUntrustedDll != value)
                {
                    _isUntrustedDll = value;
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs("IsUntrustedDll"));
                    }
                }
            }
        }

        /// <summary>Gets the addressable objects of the current project.</summary>
        public PlcObjects PlcObjects
        {
            get { return _plcObjects; }
        }

        /// <summary>Gets the application state.</summary>
        public IApplicationContext ApplicationContext
        {
            get { return _applicationContext; }
        }

        private static void Forward(EventHandler<ProjectLoadedEventArgs> handler, object sender, ProjectLoadedEventArgs e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
