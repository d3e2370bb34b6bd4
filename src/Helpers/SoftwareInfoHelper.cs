using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using System;
using System.Linq;
using System.Reflection;
using JaldeMex.BrandIdentity.AboutBox;
using Microsoft.Practices.Prism;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public class SoftwareInfoHelper
    {
        private static ISoftwareInfo _softwareInfo;

        private static ICopyrightInfo _copyrightInfo;

        private static ICopyrightInfo GetCopyrightInfo(Assembly assembly)
        {
            if (_copyrightInfo == null)
            {
                var company = ApplicationHelper.GetCompany(assembly);
                // A null or empty company attribute falls back to "JaldeMex".
                if (string.IsNullOrEmpty(company)) { company = "JaldeMex"; }

                _copyrightInfo = new CopyrightInfo(company, ApplicationHelper.GetCopyright(assembly));
            }

            return _copyrightInfo;
        }

        public static ISoftwareInfo Get()
        {
            if (_softwareInfo == null)
            {
                var iconUri = new Uri("pack://application:,,,/JaldeMex.SoMachineBasic.MainApplication;component/Images/icon.png");
                SoftwareInfo softwareInfo = new SoftwareInfo(LocalizationResources.MainApplicationName, ApplicationVersionHelper.GetCompleteApplicationVersion(), iconUri);
#pragma warning disable 612,618
                softwareInfo.Description = String.Empty; 
                softwareInfo.CopyrightInfo = GetCopyrightInfo(ApplicationHelper.GetMainAssembly());
#pragma warning restore 612,618

                // Each matching assembly becomes a subcomponent named by its simple assembly name,
                // with its file version as a string.
                var references =
                    AppDomain.CurrentDomain.GetAssemblies()
                        .Select(assembly => new { assembly, assemblyName = assembly.GetName() })
                        .Where(a => a.assembly.FullName.Contains("JaldeMex"))
                        .Select(
                            a =>
                                new SoftwareComponentInfo(
                                    a.assemblyName.Name,
                                    ApplicationVersionHelper.GetFileVersion(a.assembly).ToString()));

                softwareInfo.Subcomponents.AddRange(references);

                // The cache is set only after the object is fully built.
                _softwareInfo = softwareInfo;
            }

            return _softwareInfo;
        }

    }
}
