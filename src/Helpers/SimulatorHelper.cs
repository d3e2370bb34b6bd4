/*
 * Controls a separate simulator executable in the application's base directory and talks to it
 * through files in the application data folder. A text file holds the listening port, and reads
 * fall back to DefaultPort. The exchange file path is the only argument passed at start, and
 * startup counts as complete once that file no longer exists.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
  
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Files;

    public class SimulatorHelper
    {
        public const ushort DefaultPort = 502;
        private static readonly string _exchangeFilePath = Path.Combine(Common.CommonHelper.ApplicationPathHelper.GetApplicationDataPath(), "Simulator.dsc.xml");
        private static readonly string _portFilePath = Path.Combine(Common.CommonHelper.ApplicationPathHelper.GetApplicationDataPath(), "Simulator.port.txt");
        private static readonly string _simulatorName = "M2xxBasicSIM";
        private static readonly string _simulatorFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _simulatorName + ".exe");

        public static ushort GetListeningPort()
        {
            try
            {
                // A missing file returns DefaultPort without creating one; content that is not a
                // ushort, such as "70000", is overwritten with DefaultPort; any I/O error is
                // swallowed and also yields DefaultPort.
                if (File.Exists(_portFilePath))
                {
                    var port = File.ReadAllText(_portFilePath);
                    var usPort = DefaultPort;
                    if (ushort.TryParse(port, out usPort))
                    {
                        return usPort;
                    }

                    SetListeningPort(DefaultPort);
                }
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch { }
            return DefaultPort;
        }

        public static void SetListeningPort(ushort port)
        {
            try
            {
                // The read-only flag is cleared so the write can replace the file, and port 0 is
                // stored as DefaultPort; every failure is swallowed, so callers cannot tell
                // whether the port was saved.
                if (FileHelper.IsReadOnly(_portFilePath))
                {
                    FileHelper.SetReadonlyFlag(_portFilePath, false);
                }

                if (port == 0)
                {
                    port = DefaultPort;
                }

                File.WriteAllText(_portFilePath, port.ToString());
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch { }
        }

        public static bool IsRunning()
        {
            // Detection is by process name, so any process named M2xxBasicSIM counts, including
            // one not launched by Start.
            return Process.GetProcessesByName(_simulatorName).Any();
        }

        public static Process GetSimulatorProcess()
        {
            return Process.GetProcessesByName(_simulatorName).FirstOrDefault();
        }

        public static string ExchangeFilePath()
        {
            return _exchangeFilePath;
        }

        public static Process Start()
        {
            if (File.Exists(_simulatorFilePath))
            {
                // The exchange path is quoted so that a path with spaces reaches the simulator as
                // one argument; a missing executable returns null instead of throwing.
                return Process.Start(new ProcessStartInfo
                {
                    CreateNoWindow = false,
                    UseShellExecute = false,
                    FileName = _simulatorFilePath,
                    WindowStyle = ProcessWindowStyle.Normal,
                    Arguments = "\"" + ExchangeFilePath() + "\""
                });
            }

            return null;
        }

        public static void Stop(Process simulatorProcess)
        {
            if ((simulatorProcess != null) && !simulatorProcess.HasExited)
            {
                // Kill does not wait for the process to exit; a null or already exited process is
                // ignored.
                simulatorProcess.Kill();
            }
        }

        public static bool IsFullyStarted()
        {
            string timeout = ConfigurationManager.AppSettings["WaitSimulatorTimeout"];
            int seconds;
            if (!int.TryParse(timeout, out seconds))
            {
                seconds = 15;
            }

            // The timeout is split into 30 equal waits: the default 15 seconds gives 15000 / 30 =
            // 500 ms per wait, and a non-numeric WaitSimulatorTimeout falls back to 15.
            int iteration = seconds * 1000 / 30;

            // The file is checked before each wait, so the method returns true at once if no
            // exchange file exists, and false only if the file is still present after all 30
            // waits.
            for (var attempt = 0; File.Exists(ExchangeFilePath()) && (attempt < 30); attempt++)
            {
                Thread.Sleep(iteration);
            }
            return (File.Exists(ExchangeFilePath()) == false);
        }

        public static bool IsDebugSimu()
        {
            // Returns true only for a DebugSimu setting that bool.TryParse reads as true; a
            // missing key or an unparsable value gives false.
            if (ConfigurationManager.AppSettings.AllKeys.Contains("DebugSimu"))
            {
                var value = ConfigurationManager.AppSettings["DebugSimu"];
                bool ret = false;

                if (bool.TryParse(value, out ret))
                {
                    return ret;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
