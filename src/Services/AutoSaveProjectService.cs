using System;
using System.Threading;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Saves the project at the interval of the user settings while their AutoSave is on.
    /// </summary>
    public sealed class AutoSaveProjectService
    {
        private static readonly AutoSaveProjectService _instance = new AutoSaveProjectService();

        private Timer _timer;

        private AutoSaveProjectService()
        {
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        public static AutoSaveProjectService Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Starts calling <paramref name="save"/> every AutoSaveInterval minutes while AutoSave is on.
        /// </summary>
        /// <param name="save">The save action.</param>
        public void Start(Action save)
        {
            Stop();
            _timer = new Timer(s =>
            {
                if (UserSettings.Instance.AutoSave && UserSettings.Instance.AutoSaveInterval > 0)
                {
                    save();
                }
            }, null, Period, Period);
        }

        /// <summary>
        /// Stops the automatic saves.
        /// </summary>
        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        private static TimeSpan Period
        {
            get { return TimeSpan.FromMinutes(Math.Max(1, UserSettings.Instance.AutoSaveInterval)); }
        }
    }
}
