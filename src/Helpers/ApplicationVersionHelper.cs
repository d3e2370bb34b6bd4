/*
 * Builds a display version string from two app.config settings and the file version of the main
 * assembly, and caches it in a static field after the first call. The format is the version, then
 * a space and the release if that is set, then " build " and the last component of the file
 * version. For example, Version "1.2", Release "SP1" and file version 1.2.3.4567 give "1.2 SP1
 * build 4567"; without a release the result is "1.2 build 4567".
 */
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public class ApplicationVersionHelper
    {
        private const string BuildSeparator = " build ";

        private static string GetApplicationVersion()
        {
            return ConfigurationManager.AppSettings.Get("Application.Version");
        }

        private static string GetApplicationRelease()
        {
            return ConfigurationManager.AppSettings.Get("Application.Release");
        }

        /// <summary>
        /// Null means not yet computed; once it is set, later changes to the settings are not
        /// reflected.
        /// </summary>
        private static string _completeVersion = null;

        public static string GetCompleteApplicationVersion()
        {
            if (_completeVersion == null)
            {
                string buildVersion =
                    GetFileVersion(ApplicationHelper.GetMainAssembly()).ToString();

                StringBuilder stringBuilder = new StringBuilder(GetApplicationVersion());
                if (!String.IsNullOrEmpty(GetApplicationRelease()))
                {
                    stringBuilder.Append(" ");
                    stringBuilder.Append(GetApplicationRelease());
                }
                stringBuilder.Append(BuildSeparator);
                // Only the last dotted component is kept: 1.2.3.4567 gives "4567", and the 0.0
                // fallback from GetFileVersion gives "0".
                stringBuilder.Append(buildVersion.Split('.').Last());
                _completeVersion = stringBuilder.ToString();
            }

            return _completeVersion;
        }

        /// <summary>
        /// Prefers AssemblyFileVersionAttribute and falls back to the assembly name's version; any
        /// exception, including an attribute string that Version.Parse rejects, yields 0.0.
        /// </summary>
        public static Version GetFileVersion(Assembly assembly)
        {
            try
            {
                object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
                if (attributes.Length > 0)
                {
                    var versionAttributes = (attributes[0] as AssemblyFileVersionAttribute);
                    return Version.Parse(versionAttributes.Version);
                }
                else
                    return assembly.GetName().Version;
            }
            catch
            {
                return new Version();
            }
        }
    }
}
