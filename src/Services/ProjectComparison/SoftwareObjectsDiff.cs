/*
 * Groups configuration diff entries into lists keyed by program tree item type, adding no members
 * to Dictionary.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison
{
    public class SoftwareObjectsDiff : Dictionary<ProgramTreeItemType, List<ReportConfigurationDiff>>
    {
    }
}
