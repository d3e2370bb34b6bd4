using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Commissioning.OnlineProject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Online changes of rungs between the program and the controller, through the code generator.
    /// </summary>
    public static class PlcBridgeProcedures
    {
        /// <summary>
        /// Sends the deletion of a rung (its changes from the program comparator) to the controller;
        /// <paramref name="lastChangeIndex"/> receives the change index the controller gave.
        /// </summary>
        public static DeviceEditResult DeleteRungs(RungController rung, List<InstructionModification> changes, ref int lastChangeIndex)
        {
            ProjectDescriptor project = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;
            var platformVersion = ServiceLocator.Current.GetInstance<IManagementLevelService>().GetCatalogVersionFromMntLevel(project.ManagementLevel);
            int changeIndex;
            bool sent = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>().UpdateOnlineIlLadderRung(
                changes.Cast<IEntityOnlineChange>(),
                null,
                rung.Entity.CompiledInstructionList.Count,
                platformVersion,
                true,
                rung.PouController.Name,
                rung.LocalId,
                out changeIndex);
            if (!sent)
            {
                return new DeviceEditResult(DeviceEditStatus.Refused);
            }

            lastChangeIndex = changeIndex;
            return new DeviceEditResult(DeviceEditStatus.Success);
        }

        /// <summary>
        /// Brings the local program in step with the controller after it applied the change of
        /// <paramref name="modifiedRung"/>: the project holds an online change not backed up yet and
        /// the body code of the rung's POU is generated again. False when the rung is not in its POU.
        /// </summary>
        public static bool UpdateApplicationProgram(RungController rung, RungEntity modifiedRung)
        {
            if (!rung.PouController.Pou.RungEntities.Contains(modifiedRung))
            {
                return false;
            }

            ProjectDescriptor project = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject;
            project.HasOnlineChange = true;
            project.OnlineChangeSentNotBackup = true;
            rung.PouController.GenerateBodyCode();
            return true;
        }
    }
}
