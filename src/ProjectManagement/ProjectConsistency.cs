using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement
{
    /// <summary>
    /// Checks that a loaded project matches the hardware catalogue.
    /// </summary>
    public static class ProjectConsistency
    {
        /// <summary>
        /// Checks the project: its controller and its extension modules must be in the catalogue; a project converted
        /// from a Twido file reports the hardware its conversion could not keep.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="fromTwidoFile">Whether the project was converted from a Twido file.</param>
        /// <param name="isUploadedProject">Whether the project was read from a controller.</param>
        /// <returns>The errors, grouped by information level.</returns>
        public static IEnumerable<ErrorsByInformationLevel> CheckProjectConsistency(ProjectDescriptor project, bool fromTwidoFile = false, bool isUploadedProject = false)
        {
            var errors = new List<string>();
            var warnings = new List<string>();
            var catalogue = ServiceLocator.Current.GetInstance<ICatalogueService>();
            var plc = project.HardwareConfiguration.Plc;

            if (plc.Cpu != null && catalogue.GetCatalogueItem(plc.Cpu.Reference) == null)
            {
                errors.Add(string.Format(LocalizationResources.ErrorUnknownDevice, plc.Cpu.Reference));
            }

            foreach (var extension in plc.Extensions.Where(e => catalogue.GetCatalogueItem(e.Reference) == null))
            {
                errors.Add(string.Format(LocalizationResources.ErrorUnknownDevicePosition, extension.Reference, extension.Index));
            }

            if (fromTwidoFile && !string.IsNullOrEmpty(project.HardwareNameError))
            {
                warnings.Add(project.HardwareNameError);
            }

            var result = new List<ErrorsByInformationLevel>();
            if (errors.Any())
            {
                result.Add(new ErrorsByInformationLevel(InformationLevel.Error, errors));
            }

            if (warnings.Any())
            {
                result.Add(new ErrorsByInformationLevel(InformationLevel.Warning, warnings));
            }

            return result;
        }
    }
}
