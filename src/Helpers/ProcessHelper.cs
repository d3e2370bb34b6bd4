using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// The constants are nCmdShow values passed unchanged to ShowWindowAsync.
    /// </summary>
    class ProcessHelper
    {
        /// <summary>
        /// See CmdShow constants for command shows  
        /// </summary>
        public const int SW_SHOWNORMAL = 1;
        /// <summary>
        /// See CmdShow constants for command shows  
        /// </summary>
        public const int SW_SHOWMINIMIZED = 2;
        /// <summary>
        /// See CmdShow constants for command shows  
        /// </summary>
        public const int SW_SHOWMAXIMIZED = 3;

        #region [User32m Functions]

        /// <summary>
        /// Helper function to show/hide window state for process
        /// </summary>
        /// <param name="proc">process</param>
        /// <param name="type">CmdShow command</param>
        public static void UpdateProcessWindowState(Process proc, int type)
        {
            if (proc != null)
            {
                try
                {
                    // A process without a main window, such as a hidden or exited one, has a zero
                    // handle and is skipped.
                    var hr = proc.MainWindowHandle; // handle to target process
                    if (!hr.Equals(IntPtr.Zero)) // if target process has handle..
                        ShowWindowAsync(hr, type);
                }
                catch (Exception)
                {
                    ;// Nothing to do here
                }
            }
        }

        /// <summary>
        /// The asynchronous variant posts the request, so the caller does not wait on a target
        /// window that is not responding.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        #endregion
    }
}
