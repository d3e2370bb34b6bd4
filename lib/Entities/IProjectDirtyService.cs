namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// Recomputes the dirty flags of the current project and lets callers suspend the dirty
    /// notifications while they change entities that must not mark the project as changed.
    /// </summary>
    public interface IProjectDirtyService
    {
        /// <summary>
        /// Gets whether the monitored project holds unsaved changes.
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Gets whether the monitored project changed since it was last compiled locally.
        /// </summary>
        bool IsLocalDirty { get; }

        /// <summary>
        /// Pushes a level that deactivates the (local) dirty notifications.
        /// </summary>
        void StackDeactivation(bool isLocal = false);

        /// <summary>
        /// Pops the last level pushed by StackDeactivation or StackActivation.
        /// </summary>
        void UnStackDeactivation(bool isLocal = false);

        /// <summary>
        /// Pushes a level that activates the (local) dirty notifications.
        /// </summary>
        void StackActivation(bool isLocal = false);

        /// <summary>
        /// Gets whether the (local) dirty notifications are active at the current level.
        /// </summary>
        bool IsNotificationActivated(bool isLocal = false);

        /// <summary>
        /// Asks for the project's dirty flag to be recomputed.
        /// </summary>
        void RequestMonitorDirty();

        /// <summary>
        /// Asks for the project's local dirty flag to be recomputed.
        /// </summary>
        void RequestMonitorLocalDirty();

        /// <summary>
        /// Starts watching the given project.
        /// </summary>
        void StartMonitoring(ProjectDescriptor monitoredProject);

        /// <summary>
        /// Stops watching the project.
        /// </summary>
        void StopMonitoring();
    }
}
