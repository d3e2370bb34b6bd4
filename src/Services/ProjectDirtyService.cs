/*
 * Tracks whether a project is dirty, both overall and locally, by recomputing both flags on a
 * background thread, and keeps stacks of notification on/off states. Callers set request flags and
 * signal an auto-reset event; the worker wakes, takes and clears the flags, recomputes the
 * requested states on the project descriptor, then sleeps before waiting again. StartMonitoring
 * must be called, once, before the IsDirty getters are used, since they read the project directly.
 * Monitoring ends through StopMonitoring, Dispose or the lifecycle stopping notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Lifecycle;

using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    public class ProjectDirtyService : ViewModelBase, IProjectDirtyService, IDisposable, ILifecycleSubscriber
    {

        #region Fields & Properties

        /// <summary>
        /// Milliseconds StopMonitoring waits for the worker to finish before aborting it.
        /// </summary>
        private const int JoinTimeout = 600;
        private const int IterationDelay = 300; // Delay in ms for dirty state refreshing 

        // Monitoring
        private ProjectDescriptor _project;

        /// <summary>
        /// Bit flags, so dirty and local-dirty requests can be pending together; the worker checks
        /// each bit separately.
        /// </summary>
        [Flags]
        private enum MonitoringTarget
        {
            None = 0,
            Dirty = 1,
            LocalDiry = 2
        }

        #region Interface properties implementation

        public bool IsDirty
        {
            get
            {
                return _project.IsDirty;
            }
        }

        public bool IsLocalDirty
        {
            get
            {
                return _project.IsLocalDirty;
            }
        }

        #endregion

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Instances come from CreateInstance. The worker thread is created here but only started
        /// by StartMonitoring, and each notification stack starts with one true base entry.
        /// </summary>
        private ProjectDirtyService()
        {
            _monitoringSynchronizer = new AutoResetEvent(false);
            _monitoringTarget = MonitoringTarget.None;
            _worker = new Thread(MonitoringLoop);

            LifecycleObserver.AddSubscriver(this);
            ResetNotificationState();
        }

        public static IProjectDirtyService CreateInstance()
        {
            return new ProjectDirtyService();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Add a level of deactivation in stack.
        /// </summary>
        public void StackDeactivation(bool isLocal = false)
        {
            lock (_stackLocker)
            {
                if (isLocal)
                    _localNotificationState.Add(false);
                else
                    _notificationState.Add(false);
            }
        }

        /// <summary>
        /// Return to the previous activation state.
        /// </summary>
        public void UnStackDeactivation(bool isLocal = false)
        {
            lock (_stackLocker)
            {
                // The base entry is never removed: with one entry left the call does nothing. It
                // pops the top entry whatever its value, so it also undoes StackActivation. E.g.
                // two StackDeactivation calls give a count of 3, and two unstacks bring it back to
                // 1.
                var count = isLocal ? _localNotificationState.Count : _notificationState.Count;
                if (count > 1)
                {

                    if (isLocal)
                        _localNotificationState.RemoveAt(count - 1);
                    else
                        _notificationState.RemoveAt(count - 1);
                }
            }
        }

        public bool IsNotificationActivated(bool isLocal = false)
        {
            lock (_stackLocker)
            {
                // The top entry decides; because the base entry is never popped, the list is never
                // empty here.
                return isLocal ? _localNotificationState.LastOrDefault() : _notificationState.LastOrDefault();
            }
        }

        private void ResetNotificationState()
        {
            _notificationState.Clear();
            _localNotificationState.Clear();
            _notificationState.Add(true); //base activation state
            _localNotificationState.Add(true); //base activation state
        }

        public void StackActivation(bool isLocal = false)
        {
            lock (_stackLocker)
            {
                if (isLocal)
                    _localNotificationState.Add(true);
                else
                    _notificationState.Add(true);
            }
        }

        public void RequestMonitorDirty()
        {
            // Flags accumulate until the worker takes them, so several requests between iterations
            // lead to one recomputation.
            _monitoringTarget |= MonitoringTarget.Dirty;
            // Signaling is skipped once the event handle is closed, as after Dispose.
            if (_monitoringSynchronizer.SafeWaitHandle != null &&
                !_monitoringSynchronizer.SafeWaitHandle.IsClosed)
            {
                _monitoringSynchronizer.Set();
            }
        }

        public void RequestMonitorLocalDirty()
        {
            _monitoringTarget |= MonitoringTarget.LocalDiry;
            if (_monitoringSynchronizer.SafeWaitHandle != null &&
                !_monitoringSynchronizer.SafeWaitHandle.IsClosed)
            {
                _monitoringSynchronizer.Set();
            }
        }
        
        public void StartMonitoring(ProjectDescriptor monitoredProject)
        {
            _stopServiceRequested = false;
            _project = monitoredProject;
            RequestMonitorDirty();
            _worker.Start();
        }

        public void StopMonitoring()
        {
            _stopServiceRequested = true;
            _monitoringSynchronizer.Set();
            
            // Waits only if the thread is running; if it does not finish within JoinTimeout, it is
            // aborted.
            if (_worker.IsAlive && !_worker.Join(JoinTimeout))
            {
                _worker.Abort();
            }
        }

        public void Dispose()
        {
            StopMonitoring();
            _monitoringSynchronizer.Dispose();
        }

        public void MonitoringLoop()
        {
            // StopMonitoring sets the event too, so a waiting worker wakes, sees the stop flag and
            // leaves without recomputing.
            while (!_stopServiceRequested)
            {
                _monitoringSynchronizer.WaitOne();

                if (!_stopServiceRequested)
                {
                    // Copies and then clears the requested targets, so requests arriving during
                    // the recomputation trigger another pass.
                    MonitoringTarget target = _monitoringTarget;
                    _monitoringTarget = MonitoringTarget.None;

                    if ((target & MonitoringTarget.Dirty) == MonitoringTarget.Dirty)
                    {
                        try
                        {
                            _project.IsDirty = _project.IsDeepDirty();
                        }
                        catch (Exception)
                        {
                            // If the deep check throws, the project is treated as dirty.
                            _project.IsDirty = true;
                        }
                    }

                    if ((target & MonitoringTarget.LocalDiry) == MonitoringTarget.LocalDiry)
                    {
                        try
                        {
                            _project.IsLocalDirty = _project.IsLocalDeepDirty();
                        }
                        catch (Exception)
                        {
                            // If the local check throws, the local request is raised again, so the
                            // check is retried on the next pass after the delay.
                            RequestMonitorLocalDirty();
                        }
                    }

                    // Limits recomputation to about once every 300 ms; an event set during the
                    // sleep stays signaled, so the next wait returns at once.
                    Thread.Sleep(IterationDelay);
                }
            }
        }

        #endregion

        #region ILifecycleSubscriber integration

        public void InformStarted()
        {
        }

        /// <summary>
        /// Lifecycle stopping stops the worker and releases the event.
        /// </summary>
        public void InformStopping()
        {
            Dispose();
        }

        public void InformStopped()
        {
        }

        #endregion
        
        #region Fields
        private readonly AutoResetEvent _monitoringSynchronizer;

        /// <summary>
        /// Stacks of activation states with the top entry last, guarded by _stackLocker.
        /// </summary>
        private readonly List<bool> _notificationState = new List<bool>();
        private readonly List<bool> _localNotificationState = new List<bool>();

        private MonitoringTarget _monitoringTarget;

        private bool _stopServiceRequested;

        private readonly Thread _worker;

        private readonly object _stackLocker = new object();

        #endregion
    }
}
