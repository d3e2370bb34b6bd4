using System;
using System.Reflection;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Facts about the running application read from its assemblies.
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// Gets the assembly the process was started from (the calling assembly when there is none, e.g. under a test host).
        /// </summary>
        public static Assembly GetMainAssembly()
        {
            return Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
        }

        /// <summary>
        /// Gets the company an assembly declares, or null when it declares none.
        /// </summary>
        public static string GetCompany(Assembly assembly)
        {
            var attribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute));
            return attribute == null ? null : attribute.Company;
        }

        /// <summary>
        /// Gets the copyright text an assembly declares, or null when it declares none.
        /// </summary>
        public static string GetCopyright(Assembly assembly)
        {
            var attribute = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            return attribute == null ? null : attribute.Copyright;
        }
    }
}
