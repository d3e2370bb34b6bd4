using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Commissioning.OnlineProject;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramDiff;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        #region Online changes of ladder rungs

        /// <summary>
        /// The change index the controller gave to the last online change of a rung it accepted.
        /// </summary>
        private int _onlineChangelastChangeIndex = -1;

        /// <summary>
        /// The rungs (POU id, rung id) changed online and accepted by the controller.
        /// </summary>
        private readonly List<Tuple<Guid, Guid>> listModifiedRungs = new List<Tuple<Guid, Guid>>();

        /// <summary>
        /// Gives the model updaters that record the rungs changed online.
        /// </summary>
        private readonly ModelUpdaterServicePlugin _modelUpdaterServicePlugin = new ModelUpdaterServicePlugin();

        /// <summary>
        /// Gives the changes of a rung to send when the rung selected next is in another POU. The
        /// changes name no rung: their lines count from the start of the edited rung, which goes to
        /// the code generator by its POU name and id, so they are sent as they are.
        /// </summary>
        private IEnumerable<InstructionModification> ChangeRungEntitiesForOtherRungOfChanges(List<InstructionModification> changes, RungController rungToSelect)
        {
            return changes;
        }

        /// <summary>
        /// Converts the changes computed by the program comparator into the changes the controller
        /// applies: the deletion of a user function block call becomes a <see cref="UserFunctionDeleteOnlineChange"/>.
        /// </summary>
        private IEnumerable<IEntityOnlineChange> ConvertTempToEntityChanges(IEnumerable<InstructionModification> changes)
        {
            foreach (InstructionModification change in changes)
            {
                string instruction = (change.Instruction ?? string.Empty).Replace(" ", string.Empty);
                bool isUdfbCall = CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Any(u => instruction.Equals("BLK_UDFB" + u.UdfbIndex));
                yield return change.Type == ModificationType.Delete && isUdfbCall ? new UserFunctionDeleteOnlineChange(change) : (IEntityOnlineChange)change;
            }
        }

        /// <summary>
        /// Gives the text of each instruction line.
        /// </summary>
        private static List<string> CreateStringListWithInstructionLines(IEnumerable<InstructionLineEntity> instructionLines)
        {
            return instructionLines.Select(line => line.InstructionLine).ToList();
        }

        /// <summary>
        /// Tells the user that an online change could not be made; the message is the one of the
        /// error unless one is given.
        /// </summary>
        private void ShowOnlineChangeConfirmationDialog(OnlineModificationEditErrors error, string message = null)
        {
            if (message == null)
            {
                message = LocalizationResources.OnlineModification_ConfirmMessage_UnableToSend;
            }

            ServiceLocator.Current.GetInstance<INotifyUser>().Display(message, InformationLevel.Warning);
        }

        /// <summary>
        /// Gives the online-change error the user is told of for a status the controller returned.
        /// </summary>
        private static OnlineModificationEditErrors GetOnlineModificationEditErrorsFromStatus(DeviceEditStatus status)
        {
            return OnlineModificationEditErrors.UnableToSend;
        }

        #endregion
    }
}
