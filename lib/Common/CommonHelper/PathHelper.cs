using System;
using System.Runtime.InteropServices;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Path forms that programs started from the application need.
    /// </summary>
    public static class PathHelper
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint GetShortPathNameW(string longPath, StringBuilder shortPath, uint bufferLength);

        /// <summary>
        /// Gets the short (8.3) form of an existing path, which holds no spaces; the path itself where
        /// the system gives no short form.
        /// </summary>
        /// <param name="path">The long path.</param>
        public static string GetShortPathName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            try
            {
                var buffer = new StringBuilder(260);
                uint length = GetShortPathNameW(path, buffer, (uint)buffer.Capacity);
                if (length > buffer.Capacity)
                {
                    buffer = new StringBuilder((int)length);
                    length = GetShortPathNameW(path, buffer, (uint)buffer.Capacity);
                }
                return length == 0 ? path : buffer.ToString();
            }
            catch (DllNotFoundException)
            {
                return path;
            }
            catch (EntryPointNotFoundException)
            {
                return path;
            }
        }
    }
}
