using System;
using static JaldeMex.Platform.DigitalSignatures.Logging;

namespace JaldeMex.Platform.DigitalSignatures
{
    /// <summary>
    /// Structure to instantiate client environment data.
    /// </summary>
    public sealed class ClientEnvironmentInfo
    {
        private readonly Func<String> getLogFilePath;

        /// <summary>
        /// Create a new instance of <see cref="ClientEnvironmentInfo"/>.
        /// </summary>
        /// <param name="productName">Product name of current installation.</param>
        /// <param name="productVersion">Major product version.</param>
        /// <param name="isDevelopmentVersion">Development version product version.</param>
        /// <param name="developmentVersionMarker">Development version marker.</param>
        /// <param name="eventLogSourceName">EventLog source.</param>
        /// <param name="getLogFilePath">Delegate to request logfile path.</param>
        public ClientEnvironmentInfo(string productName, Version productVersion, bool isDevelopmentVersion, Version developmentVersionMarker, string eventLogSourceName, Func<string> getLogFilePath)
        {
            if (string.IsNullOrEmpty(productName))
            {
                throw new ArgumentNullException("productName");
            }

            if (productVersion == null)
            {
                throw new ArgumentNullException("productVersion");
            }

            // An empty event log source name is accepted; only null is rejected.
            if (eventLogSourceName == null)
            {
                throw new ArgumentNullException("eventLogSourceName");
            }

            // The delegate is only stored here; it runs later on each GetLogFileName call, so its
            // result can change between calls.
            if (getLogFilePath == null)
            {
                throw new ArgumentNullException("getLogFilePath");
            }

            ProductName = productName;
            ProductVersion = productVersion;
            // developmentVersionMarker is accepted but not stored or exposed by this class.
            IsDevelopmentVersion = isDevelopmentVersion;
            EventLogSourceName = eventLogSourceName;
            this.getLogFilePath = getLogFilePath;
        }

        /// <summary>
        /// Job: Gets information about whether to use regular version of assemblies or development version.
        /// </summary>
        public bool IsDevelopmentVersion { get; private set; }

        /// <summary>
        /// Job: Gets the product name used in UI.
        /// </summary>
        public string ProductName { get; private set; }

        /// <summary>
        /// Job: Gets the major product version number used in UI.
        /// </summary>
        public Version ProductVersion { get; private set; }

        /// <summary>
        /// Job: Gets the EventLog source.
        /// </summary>
        public string EventLogSourceName { get; private set; }

        /// <summary>
        /// Job: Delegate called by Platform.DigitalSignatures to obtain a problem description file name.
        /// </summary>
        /// <returns>Logfile name on disk.</returns>
        /// <remarks>Implementation must specify a file name that is writeable. Commonly there is an own logger interface for logfile management.</remarks>
        public string GetLogFileName()
        {
            // Exceptions thrown by the delegate reach the caller unchanged.
            return getLogFilePath.Invoke();
        }
    }
}
