/*
 * Makes sure the gateway Windows service is running, and starts it if it is stopped. The service
 * name comes from the MachineExpertBasicGatewayName app setting, with a built-in default when the
 * setting is missing or empty. The status and dependencies are logged before any action is taken.
 * The method returns true only when the service is Running or reaches Running after a start. Any
 * other status or any exception yields false.
 */
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using System;
using System.Configuration;
using System.ServiceProcess;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Static class for Gateway Service management
    /// </summary>
    public static class GatewayServiceHelper
    {
        private const string DefaultServiceName = "SoMachineBasicGateway";
        /// <summary>
        /// Given in milliseconds and converted to a TimeSpan for WaitForStatus.
        /// </summary>
        private const double WaitStartTimeout = 30000; // 30 seconds

        /// <summary>
        /// Check if Machine Expert - Basic Gateway is running, or try to start it if not
        /// </summary>
        /// <returns>boolean indicating the running state of Machine Expert - Basic Gateway</returns>
        public static bool CheckRunningAndTryToStart()
        {
            ILogger logger = LoggerManager.Get("Gateway");
            try
            {
                var gatewayServiceName =
                    ConfigurationManager.AppSettings.Get("MachineExpertBasicGatewayName");
                if (string.IsNullOrEmpty(gatewayServiceName))
                {
                    logger.LogWarn($"Machine Expert - Basic Gateway service name is not found in settings file.");
                    gatewayServiceName = DefaultServiceName;
                }
                ServiceController serviceController = new ServiceController(gatewayServiceName);

                // service refresh
                serviceController.Refresh();
                logger.LogWarn($"Machine Expert - Basic Gateway service status : '{serviceController.Status}'");
                foreach (var dependency in serviceController.ServicesDependedOn)
                {
                    logger.LogWarn($"Machine Expert - Basic Gateway service depends on '{dependency.DisplayName}'");
                }

                // Statuses other than Running and Stopped, such as a pending or paused state, fall
                // out of the switch and return false without a start attempt.
                switch (serviceController.Status)
                {
                    case ServiceControllerStatus.Running:
                        return true;

                    // start gateway
                    case ServiceControllerStatus.Stopped:
                        var waitTime = TimeSpan.FromMilliseconds(WaitStartTimeout);
                        serviceController.Start();
                        // If Running is not reached within 30 seconds, WaitForStatus throws and
                        // the method returns false through one of the catch blocks.
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, waitTime);
                        // Refresh reloads the status, so the comparison reads the live state
                        // rather than the value cached before the start.
                        serviceController.Refresh();
                        return serviceController.Status == ServiceControllerStatus.Running;
                }
            }
            catch (InvalidOperationException)
            {
                // ServiceController throws InvalidOperationException when the named service cannot
                // be found, and that case is logged as not installed.
                logger.LogWarn($"Machine Expert - Basic Gateway service is not installed.");
            }
            catch (Exception e)
            {
                // Any other failure, such as missing rights to start the service, is logged as an
                // error and also yields false.
                logger.LogError("Exception in CheckRunningAndTryToStart: " + e);
            }
            return false;
        }
    }
}
