using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// The context the whole application works in: the current project, its addressable
    /// objects and the application state.
    /// </summary>
    public interface ISoMachineBasicContext
    {
        /// <summary>Raised before another project is loaded into the current project.</summary>
        event EventHandler<ProjectLoadedEventArgs> ProjectLoading;

        /// <summary>Raised after another project was loaded into the current project.</summary>
        event EventHandler<ProjectLoadedEventArgs> ProjectLoaded;

        /// <summary>Raised before the current project is reloaded in place.</summary>
        event EventHandler<ProjectLoadedEventArgs> ProjectReloading;

        /// <summary>Raised after the current project was reloaded in place.</summary>
        event EventHandler<ProjectLoadedEventArgs> ProjectReloaded;

        /// <summary>Gets the current project (one instance for the application's life).</summary>
        ProjectDescriptor CurrentProject { get; }

        /// <summary>Gets the addressable objects of the current project.</summary>
        PlcObjects PlcObjects { get; }

        /// <summary>Gets the application state.</summary>
        IApplicationContext ApplicationContext { get; }
    }
}
