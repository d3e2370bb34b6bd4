/*
 * Builds the warnings and errors to show before the project's management level is changed from its
 * current value to the one selected in the CPU behavior view model. Each block checks one feature
 * the target level lacks and adds a ReportMessage only when the project's software configuration
 * actually uses that feature. Some warnings also add a deferred cleanup lambda to
 * actionsIfContinue that strips the unsupported setting, so the method itself leaves the project
 * unchanged. actionsIfCancel is accepted but never used here.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    using Microsoft.Practices.ServiceLocation;
    using Microsoft.Win32;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

    /// <summary>
    /// The class ProgramWorkspaceController
    /// </summary>
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController, INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the software configuration report messages.
        /// </summary>
        /// <param name="actionsIfContinue">The actions if continue.</param>
        /// <param name="actionsIfCancel">The actions if cancel.</param>
        private IEnumerable<ReportMessage> BuildSoftwareConfigurationReportMessages(List<Action> actionsIfContinue, List<Action> actionsIfCancel)
        {
            // Messages pile up in check order. An empty list comes back when nothing in the
            // project conflicts with the target level.
            var reportMessage = new List<ReportMessage>();

            // The current level comes from the project and the target from the view model. Several
            // checks below fire only when current > new, an enum comparison that treats a
            // numerically lower level as a downgrade.
            var actualManagementLevel = this.CurrentProject.ManagementLevel;
            ManagementLevel newManagementLevel = this._cpuBehaviorViewModel.ManagementLevelSelected;

            // Localized level names are looked up under "enum" plus the enum member name, so a
            // member named X is read from key "enumX". These strings only fill the placeholders of
            // the downgrade messages.
            string sActual = LocalizationResources.ResourceManager.GetString(string.Format("enum{0}", Enum.GetName(typeof(ManagementLevel), actualManagementLevel)));
            string sNew = LocalizationResources.ResourceManager.GetString(string.Format("enum{0}", Enum.GetName(typeof(ManagementLevel), newManagementLevel)));

            // Missing Rising Falling in FL
            IRisingFallingHandler risingFallingHandler = ServiceLocator.Current.GetInstance<IRisingFallingHandler>();

            // Without 255-entry support, more than 32 entries on either side triggers a warning.
            // For example, 33 rising indexes and 0 falling still warn, while 32 and 32 pass. No
            // cleanup is queued.
            if (!Supports.Supports255RisingFalling(newManagementLevel))
            {
                if (risingFallingHandler.RisingIndexesCount > 32 || risingFallingHandler.FallingIndexesCount > 32)
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.ErrorRisingFallingFL, true));
                }
            }


            // Missing Grafcet Steps over 96 in FL2
            if (!Supports.SupportsMoreThan96GrafcetSteps(newManagementLevel))
            {
                // Only defined steps count, and index 96 is the first one that is too high, so
                // defined steps 0 to 95 pass. This is an error with no automatic cleanup.
                if (CurrentProject.SoftwareConfiguration.GrafcetSteps.Any(s => s.Defined && s.Index >= 96))
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Error, LocalizationResources.ErrorGrafcetStepAbove96FunctionalLevelChange, true));
                }
            }

            // Missing Timer Retentive in FL2
            if (!Supports.SupportsTimerRetentive(newManagementLevel))
            {
                // Along with the warning, a cleanup is queued that clears IsRetentive on every
                // timer. The lambda reads CurrentProject when it runs, not now. ToList is needed
                // because ForEach is a List method.
                if (CurrentProject.SoftwareConfiguration.Timers.Any(e => e.IsRetentive))
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.WarningTimerRetentiveChange, true));
                    actionsIfContinue.Add(() => CurrentProject.SoftwareConfiguration.Timers.ToList().ForEach(e => e.IsRetentive = false));
                }
            }

            // Missing Timer Preset in FL3
            if (!Supports.SupportsNewPresetTimerMode(newManagementLevel))
            {
                // Same pattern as the retentive check. Continuing turns IsDynamicPreset off on
                // every timer present at that time.
                if (CurrentProject.SoftwareConfiguration.Timers.Any(e => e.IsDynamicPreset))
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.WarningTimerDynamicPresetChange, true));
                    actionsIfContinue.Add(() => CurrentProject.SoftwareConfiguration.Timers.ToList().ForEach(e => e.IsDynamicPreset = false));
                }
            }

            // Missing Grafcet Langage in FL1
            if (!Supports.SupportsGrafcetPous(newManagementLevel))
            {
                // A single Grafcet POU among the MAST POUs is enough for an error, because no
                // conversion is offered.
                if (CurrentProject.SoftwareConfiguration.MastPous.Any(e => e is GrafcetPou))
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Error, LocalizationResources.ErrorGrafcetFunctionalLevelChange, true));
                }
            }

            // Motion Task Table
            if (!Supports.SupportsMotionTaskTable(newManagementLevel))
            {
                // Only configured tables count. This is a warning with no cleanup action, so the
                // configuration stays as it is.
                if (CurrentProject.SoftwareConfiguration.MotionTaskTables.Any(e => e.IsConfigured))
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.ErrorMotionTaskTableFunctionalLevelChange, true));
                }
            }

            // Missing DataLogging in FL1 et FL2
            if (!Supports.SupportsDataloggingFb(newManagementLevel))
            {
                // Only configured DataLoggingBlock instances raise the warning. Other function
                // block types are filtered out by OfType.
                if (CurrentProject.SoftwareConfiguration.FunctionBlocks.OfType<DataLoggingBlock>().Any(e => e.IsConfigured))
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Warning, LocalizationResources.ErrorDataLoggingFunctionalLevelChange, true));
                }
            }

            // FB COM en FL2
            if (actualManagementLevel > newManagementLevel && !Supports.SupportsFirstCommFb(newManagementLevel))
            {

                // Runs only on a downgrade. The "as" cast gives null for blocks that do not derive
                // from FunctionBlockBase, and those then fail the "is" test. A COM block counts
                // when it differs from its default object or is marked used.
                var functionBlocks = CurrentProject.SoftwareConfiguration.FunctionBlocks.Select(fb => new { fb, fbBase = fb as FunctionBlockBase })
                .Where(a => a.fbBase is IComFunctionBlock && (!a.fbBase.IsObjectByDefault() || a.fbBase.Used)).Select(a => a.fbBase);

                if (functionBlocks.Any())
                {
                    string message = string.Format(LocalizationResources.WarningDowngradeToFL2FbCom, sActual, sNew);
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Warning, message, true));
                }
            }

            // FB SMS en FL3
            if (actualManagementLevel > newManagementLevel && Supports.SupportsSmsFB(actualManagementLevel) && Supports.SupportsFirstCommFb(newManagementLevel) && !Supports.SupportsSmsFB(newManagementLevel))
            {
                // Needs a downgrade from a level with SMS blocks to one that still has the first
                // COM blocks but lacks SMS. When the target also lacks the first COM blocks, this
                // check does not run. The "as" cast leaves non-SMS blocks null, and the null test
                // drops them.
                var functionBlocks = CurrentProject.SoftwareConfiguration.FunctionBlocks.Select(fb => new { fb, fbSms = fb as SendRecvSMS })
                .Where(a => a.fbSms != null && (!a.fbSms.IsObjectByDefault() || a.fbSms.Used)).Select(a => a.fbSms);

                if (functionBlocks.Any())
                {
                    string message = string.Format(LocalizationResources.WarningDowngradeToFL5FbSendReceiveSms, sActual, sNew);
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Warning, message, true));
                }
            }

            // FB RTC en FL5
            if (actualManagementLevel > newManagementLevel && !Supports.SupportsRtcFB(newManagementLevel))
            {

                // Unlike the COM and SMS checks, only the Used flag counts here. An RTC block
                // changed from its default but not used does not warn.
                var functionBlocks = CurrentProject.SoftwareConfiguration.FunctionBlocks.Select(fb => new { fb, fbBase = fb as FunctionBlockBase })
                .Where(a => a.fbBase is RtcFunctionBlock && a.fbBase.Used).Select(a => a.fbBase);

                if (functionBlocks.Any())
                {
                    string message = string.Format(LocalizationResources.WarningDowngradeToFL9FbRTC, sActual, sNew);
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Warning, message, true));
                }
            }

            // UDFB with more than 8 inputs or outputs
            if (!Supports.SupportsUdfb32bits(newManagementLevel))
            {
                // Eight inputs or outputs is the limit. A block with 9 inputs and 0 outputs gives
                // an error, as does one with 0 inputs and 9 outputs.
                if (CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Any(e => e.Inputs.Count > 8) || CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Any(e => e.Outputs.Count > 8))
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Error, LocalizationResources.ErrorUserDefinedFunctionBlock32FunctionalLevelChange, true));
                }
            }

            // Missing UFB - FC
            if (!Supports.SupportsUdfPous(newManagementLevel))
            {
                // Any UDFB instance, UFB POU or user function POU is an error, even if it is
                // unused or empty.
                if (CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Any()
                    || CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any()
                    || CurrentProject.SoftwareConfiguration.UserFunctionPous.Any())
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Error, LocalizationResources.ErrorUserDefinedFunctionFunctionalLevelChange, true));
                }
            }

            // Collects every ladder element of every IL/Ladder POU once, across all rungs, so the
            // two scans below reuse one list.
            var allIlLadderPouElements = CurrentProject.SoftwareConfiguration.GetAllIlLadderPous().SelectMany(pou => pou.RungEntities.SelectMany(rung => rung.LadderElements)).ToList();

            // Missing Rising Falling in FL1
            var hasRisingOrFallingContact = allIlLadderPouElements.Any(ladder => ladder.ElementType == ProgramElementTypes.LadderRising);
            var hasRisingOrFallingCoil = allIlLadderPouElements.Any(ladder => ladder.ElementType == ProgramElementTypes.LadderFalling);

            // A LadderRising or a LadderFalling element anywhere in the program is an error when
            // the target level lacks rising and falling edges.
            if (!Supports.SupportsRisingFalling(newManagementLevel))
            {
                if (hasRisingOrFallingContact || hasRisingOrFallingCoil)
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Error, LocalizationResources.ErrorRisingFallingFunctionalLevelChange, true));
                }
            }

            // Missing Loop or Condition in FL4
            bool hasLoopsOrConditions = allIlLadderPouElements.Any(ladder => ladder.ElementType == ProgramElementTypes.BeginOfFBD ||
                            ladder.ElementType == ProgramElementTypes.ConditionBegin ||
                            ladder.ElementType == ProgramElementTypes.ConditionEnd ||
                            ladder.ElementType == ProgramElementTypes.LoopBegin ||
                            ladder.ElementType == ProgramElementTypes.LoopEnd ||
                            ladder.ElementType == ProgramElementTypes.EndOfFBD);
            // Any of six structural element types counts here: FBD begin and end, condition begin
            // and end, and loop begin and end.
            if (!Supports.SupportsLoopsConditions(newManagementLevel))
            {
                if (hasLoopsOrConditions)
                {
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Error, LocalizationResources.ErrorLoopsConditionsFunctionalLevelChange, true));
                }
            }

            // Missing UFBO and FO names
            if (!Supports.SupportsUdfObjectsRenaming(newManagementLevel))
            {
                // An object counts as customized when its displayed address differs from the
                // default form or it has a non-empty comment. The return value must be exactly
                // "%RET0", parameters must start with "%PARAM" and variables with "%VAR". UFB POUs
                // are checked only for parameters and variables.
                if (CurrentProject.SoftwareConfiguration.UserFunctionPous.Any(u => u.ReturnValue.DisplayedAddress != "%RET0" || !string.IsNullOrEmpty(u.ReturnValue.Comment))
                    || CurrentProject.SoftwareConfiguration.UserFunctionPous.SelectMany(u => u.Parameters).Any(p => !p.DisplayedAddress.StartsWith("%PARAM") || !string.IsNullOrEmpty(p.Comment))
                    || CurrentProject.SoftwareConfiguration.UserFunctionPous.SelectMany(u => u.Variables).Any(v => !v.DisplayedAddress.StartsWith("%VAR") || !string.IsNullOrEmpty(v.Comment))
                    || CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.SelectMany(u => u.Parameters).Any(p => !p.DisplayedAddress.StartsWith("%PARAM") || !string.IsNullOrEmpty(p.Comment))
                    || CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.SelectMany(u => u.Variables).Any(v => !v.DisplayedAddress.StartsWith("%VAR") || !string.IsNullOrEmpty(v.Comment)))
                {
                    // The queued action below resets customized names to their defaults, walks
                    // them through the open POU controllers, and raises change notifications in a
                    // fixed order.
                    string message = string.Format(LocalizationResources.WarningFl12To11RemoveUserFunctionObjectNames, sActual, sNew);
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Warning, message, true));
                    actionsIfContinue.Add(() =>
                    {
                        // Works through the UserFunctionPouController instances in
                        // IlLadderControllers, not the configuration's POU lists. Both user
                        // functions and user function blocks pass through this branch, told apart
                        // by the cast to UserFunctionBlockPou.
                        var ufpous = IlLadderControllers.OfType<UserFunctionPouController>();

                        foreach (var ufpouController in ufpous)
                        {
                            // Records each renamed object with its POU, old name and new name, so
                            // that name-change events fire only after all renames and collection
                            // notifications for this POU are done.
                            var namePropertyUpdated = new Dictionary<UserFunctionObject, Tuple<ProgramOrganizationUnits, string, string>>();

                            if (ufpouController.Pou != null)
                            {
                                var userFunctionBlockPou = ufpouController.Pou as UserFunctionBlockPou;

                                foreach (var obsoleteUserFunctionBlockPouObj in ufpouController.Pou.UserFunctionObjects)
                                {
                                    var userFunctionBlockPouObjColl = ufpouController.Pou.UserFunctionObjects;

                                    // Build Default Displayed Address and Remove Custom Name
                                    var addressesCustonTypeList = userFunctionBlockPouObjColl.Where(udfObj => udfObj.Type == obsoleteUserFunctionBlockPouObj.Type).ToList();
                                    // The default index is the object's position among objects of
                                    // the same Type in the POU. For example, the third variable
                                    // becomes index 2 and gets that default address. Substring(1)
                                    // drops the first character of the old address, so "%VAR5" is
                                    // recorded as "VAR5".
                                    var internalIndexPouObj = addressesCustonTypeList.IndexOf(obsoleteUserFunctionBlockPouObj);
                                    var previousAddressPouObj = obsoleteUserFunctionBlockPouObj.DisplayedAddress.Substring(1);
                                    obsoleteUserFunctionBlockPouObj.DisplayedAddress = UserFunctionObject.GetDisplayedAddress(obsoleteUserFunctionBlockPouObj.Type, internalIndexPouObj);
                                    // Clearing the comment too means the object no longer meets
                                    // the customized-name test above.
                                    obsoleteUserFunctionBlockPouObj.Comment = null;

                                    namePropertyUpdated.Add(obsoleteUserFunctionBlockPouObj, new Tuple<ProgramOrganizationUnits, string, string>(ufpouController.Pou, previousAddressPouObj, obsoleteUserFunctionBlockPouObj.DisplayedAddress.Substring(1)));

                                    // Remove Custom Name from UDFB Instance Objects (Raising Compile Error if previous name was conserved)
                                    if (userFunctionBlockPou != null)
                                    {
                                        // Each UDFB instance of this POU, matched by Id, holds its
                                        // own copy of the object, found by CompiledType, Type and
                                        // Index. SingleOrDefault expects at most one match. The
                                        // copy takes the POU object's new default address so the
                                        // instance and the POU agree.
                                        foreach (var blockInstance in CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Where(blockInstance => blockInstance.UserDefineFunctionPouId == userFunctionBlockPou.Id))
                                        {
                                            var userFunctionBlockInstanceObjectColl = blockInstance.UserFunctionObjects;

                                            var blockInstanceObj = userFunctionBlockInstanceObjectColl.SingleOrDefault(blockObj => blockObj.CompiledType == obsoleteUserFunctionBlockPouObj.CompiledType &&
                                                                                                                                    blockObj.Type == obsoleteUserFunctionBlockPouObj.Type &&
                                                                                                                                    blockObj.Index == obsoleteUserFunctionBlockPouObj.Index);

                                            if (blockInstanceObj != null)
                                            {
                                                var previousAddressUdfb = blockInstanceObj.DisplayedAddress.Substring(1);
                                                blockInstanceObj.DisplayedAddress = obsoleteUserFunctionBlockPouObj.DisplayedAddress;
                                                namePropertyUpdated.Add(blockInstanceObj, new Tuple<ProgramOrganizationUnits, string, string>(ufpouController.Pou, previousAddressUdfb, blockInstanceObj.DisplayedAddress.Substring(1)));
                                            }
                                        }
                                    }
                                }

                                // Notifies the UFB POU first, then every instance built from it. A
                                // plain user function POU raises only its own collection-change
                                // event.
                                if (userFunctionBlockPou != null)
                                {
                                    // Notify the User Function Block Pou Content (to extract and propagate to UDFB Instances only the Updated List)
                                    userFunctionBlockPou.RaiseUserFunctionBlockObjectsChanged();

                                    // Notify UDFB Instances (to extract content from the UDFB)
                                    foreach (var blockInstance in CurrentProject.SoftwareConfiguration.UserDefineFunctionBlocks.Where(blockInstance => blockInstance.UserDefineFunctionPouId == userFunctionBlockPou.Id))
                                    {
                                        blockInstance.RaiseUserFunctionBlockObjectsChanged();
                                    }
                                }
                                else
                                {
                                    ufpouController.Pou.RaiseUserFunctionObjectsChanged();
                                }

                                // Name changes are raised last, once per recorded object, passing
                                // its POU with the old and new names, both without their first
                                // character.
                                foreach (var pair in namePropertyUpdated)
                                {
                                    pair.Key.RaiseNameChanged(pair.Value.Item1, pair.Value.Item2, pair.Value.Item3);
                                }
                            }
                        }
                    });
                }
            }

            // UDFB with indexed FBs - 0XX to XX
            if (!Supports.SupportsIndexedFunctionBlocks(newManagementLevel))
            {
                // Any UFB POU holding template function blocks raises the warning. Continuing
                // clears the templates from every UFB POU in the configuration.
                if (CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any(pou => pou.TemplateFunctionBlocks.Any()))
                {
                    string message = string.Format(LocalizationResources.WarningRemoveIndexedFunctionBlocks, sActual, sNew);
                    reportMessage.Add(new ReportMessage(DeviceMessageLevel.Warning, message, true));
                    actionsIfContinue.Add(() => { foreach (var pou in CurrentProject.SoftwareConfiguration.UserFunctionBlockPous) { pou.TemplateFunctionBlocks.Clear(); } });
                }
            }
            // The caller receives the messages. The cleanup lambdas have already been added to the
            // caller's actionsIfContinue list.
            return reportMessage;
        }
    }
}
