/*
 * Collects the project's hardware and mapping validation failures as a list of message strings.
 * ValidateProject checks the extension count of the CPU against its catalogue entry and of each
 * serial-line device against its limit. It then rejects TM2 modules alongside an expander, on the
 * CPU and on each device. Finally it validates drum bit outputs and configured schedule block
 * output bits through MappingValidationHelper. An empty list means no check failed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Validation
{
    internal class ProjectValidationHelper
    {

        #region Internal methods

        /// <summary>
        /// Returns an empty list for a null project; isProjectOpening is passed through to the
        /// mapping checks.
        /// </summary>
        internal static IEnumerable<string> ValidateProject(ProjectDescriptor project, bool isProjectOpening)
        {
            var errors = new List<string>();
            
            if(project == null)
            {
                return errors;
            }

            // The CPU's allowed extension count comes from the catalogue item for its reference,
            // obtained through the service locator. Only the first message that CheckDeviceCount
            // returns is kept.
            var extensionErrors = PlcHelper.CheckDeviceCount(project.HardwareConfiguration.Plc.Cpu.Reference, project.HardwareConfiguration.Plc.Extensions, ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(project.HardwareConfiguration.Plc.Cpu.Reference).GetNumberOfSupportedExtensions());
            var extensionError = extensionErrors.FirstOrDefault();
            if(!string.IsNullOrEmpty(extensionError))
            {
                errors.Add(extensionError);
            }

            //Add SerialLine Sanity check
            int dummy;
            // The out count isn't used here. A project without a serial-line scanner skips both
            // device loops.
            var serialLine = IoScannerHelper.GetIoScannerEntity(project, out dummy, false);
            if(serialLine != null)
            {
                foreach(var device in serialLine.Devices)
                {
                    // Each device is checked against CatalogHelper's limit for its own type name,
                    // and again only the first message is kept.
                    var result = PlcHelper.CheckDeviceCount(device.DeviceTypeName, device.ModulesExtensionObject, CatalogHelper.GetNumberOfBCSupportedExtensions(device.DeviceTypeName));
                    var error = result.FirstOrDefault();
                    if (!string.IsNullOrEmpty(error))
                    {
                        errors.Add(error);
                    }
                }
            }

            // Called with true so that a message, if any, uses the global template.
            var tm3AfterTm2Error = ValidateTm3AfterTm2(true);
            if (!string.IsNullOrEmpty(tm3AfterTm2Error))
            {
                errors.Add(tm3AfterTm2Error);
            }

            var tm2WithoutExpanderError = ValidateTm2WithoutExpander(project.HardwareConfiguration.Plc.Extensions);
            if(!string.IsNullOrEmpty(tm2WithoutExpanderError))
            {
                errors.Add(tm2WithoutExpanderError);
            }

            if(serialLine != null)
            {
                foreach(var device in serialLine.Devices)
                {
                    var sResult = ValidateTm2WithoutExpander(device.ModulesExtensionObject);

                    if (!string.IsNullOrEmpty(sResult))
                    {
                        errors.Add(sResult);
                    }
                }
            }

            #region drums mappings validation
            // With automatic allocation every drum is checked; otherwise only the first
            // ForcedCount drums are. For example, with 5 drums and a forced count of 3, drums 0 to
            // 2 are checked.
            int nbOfDrumsUsedByApplication = project.SoftwareConfiguration.DrumsMemoryAllocation.Allocation == AllocationModeEnum.Automatique ? project.SoftwareConfiguration.Drums.Count : project.SoftwareConfiguration.DrumsMemoryAllocation.ForcedCount;
            for(int i = 0; i < nbOfDrumsUsedByApplication; i++)
            {
                var drum = project.SoftwareConfiguration.Drums[i];
                foreach(var bitForDrum in drum.Bits)
                {
                    var result = MappingValidationHelper.IsValidConfigurationForDrum(bitForDrum.Outputs, project, isProjectOpening);
                    if(!string.IsNullOrEmpty(result))
                    {
                        // Each message is formatted through ValidationErrorTemplate with the
                        // drum's Address, so one drum with two bad bits gives two messages.
                        errors.Add(string.Format(Resources.LocalizationResources.ValidationErrorTemplate, drum.Address, result));
                    }
                }
            }
            #endregion

            #region ScheduleBlocks mappings validation
            // Schedule blocks are counted the same way, and any unconfigured ones among them are
            // skipped.
            int nbOfSchsUsedByApplication = project.SoftwareConfiguration.SchsMemoryAllocation.Allocation == AllocationModeEnum.Automatique ? project.SoftwareConfiguration.ScheduleBlocks.Count : project.SoftwareConfiguration.SchsMemoryAllocation.ForcedCount;
            for(int i = 0; i < nbOfSchsUsedByApplication; i++)
            {
                var schedule = project.SoftwareConfiguration.ScheduleBlocks[i];
                if(schedule.Configured)
                {
                    var result = MappingValidationHelper.IsValidOutputForScheduleBlock(project, schedule.OutputBit, isProjectOpening);
                    if(!string.IsNullOrEmpty(result))
                    {
                        errors.Add(string.Format(Resources.LocalizationResources.ValidationErrorTemplate, schedule.Address, result));
                    }
                }
            }
            #endregion

            return errors;
        }

        /// <summary>
        /// Returns null when err is empty; otherwise forCompilationTest picks the global template
        /// that embeds err instead of the simple message.
        /// </summary>
        public static string ValidateTm3AfterTm2(bool forCompilationTest = false)
        {
            string err = string.Empty;

            if(forCompilationTest)
            {
                return !string.IsNullOrEmpty(err) ? string.Format(Resources.LocalizationResources.Tm3AfterTm2GlobalErrorTemplate, err) : null;
            }

            return !string.IsNullOrEmpty(err) ? Resources.LocalizationResources.Tm3AfterTm2SimpleError : null;
        }

        /// <summary>
        /// Returns the TM2-and-expander message when the list holds at least one expander and at
        /// least one reference starting with TM2, ignoring case. Otherwise it returns an empty
        /// string, not null, which callers test with IsNullOrEmpty.
        /// </summary>
        public static string ValidateTm2WithoutExpander(ObservableCollection<ModuleExtensionObject> Extensions)
        {
            string err = string.Empty;

            if (Extensions.Any(e => e.IsExpander))
            {
                if(Extensions.Any(e => e.Reference.StartsWith("TM2", System.StringComparison.InvariantCultureIgnoreCase)))
                {
                    err = Resources.LocalizationResources.Tm2AndExpanderError;
                }
            }

            return err;
        }

        #endregion
    }
}
