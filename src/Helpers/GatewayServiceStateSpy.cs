/*
 * Reports whether the gateway Windows service is running. The service name comes from the app
 * settings key, or the built-in default when that setting is missing or empty. A missing service
 * is logged and reported as false; other exceptions propagate.
 */
using System;
using System.Configuration;
using System.ServiceProcess;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static class GatewayServiceStateSpy
    {
        private const string DefaultServiceName = "SoMachine BASIC Gateway";

        public static bool IsRunning()
        {
            var logger = LoggerManager.Get("Gateway");
            try
            {
                string serviceName = ConfigurationManager.AppSettings.Get("SoMachineBasicGatewayName");

                if (String.IsNullOrEmpty(serviceName))
                {
                    logger.LogWarn("SoMachine BASIC Gateway service name is not found in settings file.");
                    serviceName = DefaultServiceName;
                }

                var sc = new ServiceController(serviceName);
                // Refresh makes Status read the current service state rather than a cached value.
                sc.Refresh();
                return sc.Status == ServiceControllerStatus.Running;
            }
            catch (InvalidOperationException)
            {
                logger.LogWarn("SoMachine BASIC Gateway service is not installed.");
                return false;
            }
        }
    }
}
