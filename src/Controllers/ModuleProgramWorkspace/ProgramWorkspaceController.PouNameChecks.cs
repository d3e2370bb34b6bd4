/*
 * Decides what happens when project settings or POU names change. One method turns a CPU
 * management level change into warning messages, and adds deferred actions to the caller's lists
 * that run only if the user confirms. The other methods check candidate names for user functions
 * (UDF) and user function blocks (UDFB) and pick the next free default name. Each check compares a
 * name against two sources: the POUs already in CurrentProject, and the POUs held in a copy-paste
 * container. This lets names stay unique while a paste is being built. The UDFB check adds rules
 * for the instance names that are derived from the block name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Xml.Serialization;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.FastTask;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonControls;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile.Enum;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Com;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.CopyPaste;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using LocalizationResources = JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources;
using BusinessLocalizationResources = JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public partial class ProgramWorkspaceController : BaseController<IProgramWorkspaceView>, IDataErrorInfo, IProgramWorkspaceController
    {
        /// <summary>
        /// Builds the reportMessages for Global Parameters, modify actionsIfContinue and actionsIfCancel, to know what to do if the user accept or refuses the modification.
        /// </summary>
        private IEnumerable<ReportMessage> BuildGlobalPropertiesReportMessages(List<Action> actionsIfContinue, List<Action> actionsIfCancel)
        {
            // Up to four warnings can be collected, one per protection rule below; an empty list
            // means the level change needs no confirmation.
            List<ReportMessage> reportMessages = new List<ReportMessage>();
            ManagementLevel managementLevelOld = CurrentProject.ManagementLevel;
            ManagementLevel managementLevelNew = _cpuBehaviorViewModel.ManagementLevelSelected;
            // The display name comes from the resource key made of "enum" plus the enum member
            // name of the new level, and it is inserted into the warning texts below.
            string managementLevelNewAsString = LocalizationResources.ResourceManager.GetString(string.Format("enum{0}", Enum.GetName(typeof(ManagementLevel), managementLevelNew)));
            // A warning is only raised if protection is currently active, so a project without
            // protection changes level silently on this point.
            bool cybersecurityChanged = Supports.SupportsCyberSecurityModif(managementLevelNew) == false && CurrentProject.GlobalProperties.ProjectProtection.Active;

            //Cybersecurity
            if (cybersecurityChanged)
            {
                reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, BusinessLocalizationResources.ProjectVulnerableMessage, true));
            }

            //Report Message Download Protection
            if (!Supports.SupportsDownloadProtection(managementLevelNew) && CurrentProject.GlobalProperties.ApplicationProtection.DownloadActive)
            {
                // Raised when the new level cannot keep download protection that is currently
                // enabled.
                reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.WarningDowngradeFlDownloadProtection, managementLevelNewAsString), true));
            }

            //Report Message Read Password
            if (Supports.SupportsCaliforniaRules(managementLevelNew) && !Supports.SupportsCaliforniaRules(managementLevelOld) && CurrentProject.GlobalProperties.ApplicationProtection.Active && SStringHelper.IsSet(CurrentProject.GlobalProperties.ApplicationProtection.Password))
            {
                // Only on a transition into the California rules, from a level without them, while
                // read protection is active and a password is stored.
                reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.WarningUpgradeFlReadPasswordProtected, managementLevelNewAsString), true));
                // Deferred: nothing changes until the caller runs actionsIfContinue. The action
                // decodes the stored password, replaces it with its salted SHA-256 hash and wraps
                // it again. It must run at most once, because a second run would hash the already
                // hashed value.
                actionsIfContinue.Add(() => CurrentProject.GlobalProperties.ApplicationProtection.Password = SStringHelper.Initialize((EncryptionHelper.EncryptSha256Salted(SStringHelper.Decode(CurrentProject.GlobalProperties.ApplicationProtection.Password)))));
            }

            // Warning displayed even if the read protection is not active
            if (!Supports.SupportsCaliforniaRules(managementLevelNew) && Supports.SupportsCaliforniaRules(managementLevelOld) && SStringHelper.IsSet(CurrentProject.GlobalProperties.ApplicationProtection.Password))
            {
                // Warning level, like the other management level messages.
                reportMessages.Add(new ReportMessage(DeviceMessageLevel.Warning, string.Format(LocalizationResources.WarningDowngradeFlReadPasswordProtected, managementLevelNewAsString), true));
            }

            // The caller shows these messages and then runs either actionsIfContinue or
            // actionsIfCancel.
            return reportMessages;
        }

        /// <summary>
        /// Returns the name of the reason of impossible pasting Ill/Ld Rises and Falls according to cpu management level
        /// </summary>
        private string GetRisingFallingPasteError(IEnumerable<IlLadderPou> pastedIlLadderPous)
        {
            // Flattens the rungs of all pasted POUs into one list and delegates to the overload
            // that works on rungs, so one pasted POU or many give the same check.
            return GetRisingFallingPasteError(pastedIlLadderPous.SelectMany(pou => pou.RungEntities).ToList());
        }

        private bool IsCorrectGenericUserFunctionName(string newName)
        {
            // Rejects null or empty names, instruction keywords, and names with invalid symbol
            // syntax. It also rejects VAR, PARAM or RET in any case. The character test allows
            // only ASCII letters, digits and underscore, so "My Func" fails on the space and
            // "Réponse" fails on "é". Finally, a name that already resolves to a PLC object
            // address is refused.
            if (String.IsNullOrEmpty(newName) ||
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsKeyWord(newName) ||
                !SymbolValidationHelper.IsValidSyntaxForSymbol(newName) ||
                newName.Equals("VAR", StringComparison.InvariantCultureIgnoreCase) ||
                newName.Equals("PARAM", StringComparison.InvariantCultureIgnoreCase) ||
                newName.Equals("RET", StringComparison.InvariantCultureIgnoreCase) ||
                newName.Any(c => (c <= 32 || c >= 127 || (!Char.IsLetterOrDigit(c) && c != '_'))) ||
                !String.IsNullOrEmpty(SoMachineBasicContext.Instance.PlcObjects.GetAddress(newName)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only for a name that passes the shared rules and no other UDF uses, whether
        /// in the project or in the paste container.
        /// </summary>
        private bool IsCorrectUdfName(UserFunctionPou originalUserFunctionPou,string newName, UserFunctionPouCopyPaste userFunctionPouCopyPaste)
        {
            if (!IsCorrectGenericUserFunctionName(newName)) return false;
            // Excluding the POU's own Id lets a rename keep its current name or change only its
            // case. The check is case-insensitive, so "foo" collides with an existing "FOO" on a
            // different POU.
            if (CurrentProject.SoftwareConfiguration.UserFunctionPous.Any(p => (p.Id != originalUserFunctionPou.Id) && string.Equals(p.Name, newName, StringComparison.InvariantCultureIgnoreCase)) ||
            userFunctionPouCopyPaste.UserFunctionPous.Any(p => (p.Id != originalUserFunctionPou.Id) && string.Equals(p.Name, newName, StringComparison.InvariantCultureIgnoreCase)))
                return false;
            return true;
        }

        private string GetNextUserFunctionPouDefaultName()
        {
            // An empty container means only the project's own UDFs are checked for collisions.
            return GetNextUserFunctionPouDefaultName(new UserFunctionPouCopyPaste());
        }

        private string GetNextUserFunctionPouDefaultName(UserFunctionPouCopyPaste userFunctionPouCopyPaste)
        {
            var UserFunctionPous = CurrentProject.SoftwareConfiguration.UserFunctionPous;
            // Starts at the count plus one. With 3 UDFs the first candidate uses 4. If that name
            // is taken in the project or the container, it tries 5, and so on until one is free.
            var numOffset = UserFunctionPous.Count + 1;
            var userFunctionPouName = string.Format(CultureInfo.CurrentCulture, NonLocalized.DefaultUserFunctionName, numOffset);
            // This comparison trims the stored names and is case-sensitive, unlike the check in
            // IsCorrectUdfName.
            while (UserFunctionPous.Any(p => p.Name.Trim().Equals(userFunctionPouName)) || userFunctionPouCopyPaste.UserFunctionPous.Any(p => p.Name.Trim().Equals(userFunctionPouName)))
            {
                numOffset++;
                userFunctionPouName = string.Format(CultureInfo.CurrentCulture, NonLocalized.DefaultUserFunctionName, numOffset);
            }
            return userFunctionPouName;
        }

        private bool IsCorrectUdfbName(UserFunctionBlockPou originalUserFunctionBlockPou, string newName, UserFunctionBlockPouCopyPaste userFunctionBlockPouCopyPaste)
        {
            if (!IsCorrectGenericUserFunctionName(newName)) return false;

            // Beyond the shared rules, a UDFB name may not end in a digit and may not equal a
            // built-in function block name. It must also be unique among other UDFBs, ignoring
            // case, both in the project and in the paste container.
            if (newName.Length > 0 && Char.IsDigit(newName.Last()) ||
                ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsFunctionBlockName(newName) ||
                CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Any(p => (p.Id != originalUserFunctionBlockPou.Id) && string.Equals(p.Name, newName, StringComparison.InvariantCultureIgnoreCase)) ||
                userFunctionBlockPouCopyPaste.UserFunctionBlockPous.Any(p => (p.Id != originalUserFunctionBlockPou.Id) && string.Equals(p.Name, newName, StringComparison.InvariantCultureIgnoreCase)))
            {
                return false;
            }

            // Each possible instance name is checked, from 0 up to UdfbInstanceMax minus one. For
            // "ABC" with a maximum of 3, the candidates ABC0, ABC1 and ABC2 must not be keywords.
            // The addresses %ABC0, %ABC1 and %ABC2 must not already exist.
            for (int i = 0; i < CurrentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.UdfbInstanceMax; i++)
            {
                bool nameExist;
                // The result of ContainsAddress decides the outcome; the out value is not read.
                if (ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsKeyWord(string.Format("{0}{1}", newName, i))
                    || SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(string.Format("%{0}{1}", newName, i), out nameExist))
                {
                    return false;
                }
            }

            return true;
        }

        private string GetNextUserFunctionBlockDefaultName()
        {
            // Uses an empty paste container, so only existing project UDFBs can block a candidate
            // name.
            return GetNextUserFunctionBlockDefaultName(new UserFunctionBlockPouCopyPaste());
        }

        private string GetNextUserFunctionBlockDefaultName(UserFunctionBlockPouCopyPaste userFunctionBlockPouCopyPaste)
        {
            ObservableCollection<UserFunctionBlockPou> userFunctionBlockPous = CurrentProject.SoftwareConfiguration.UserFunctionBlockPous;

            // Same numbering as for UDFs: with 2 UDFBs it tries 3 first, then counts upward until
            // no trimmed, case-sensitive match is found in the project or the container.
            int numOffset = userFunctionBlockPous.Count + 1;
            string userFunctionBlockName = string.Format(CultureInfo.CurrentCulture, NonLocalized.DefaultUserFunctionBlockName, numOffset);
            while (userFunctionBlockPous.Any(p => p.Name.Trim().Equals(userFunctionBlockName)) ||
                   userFunctionBlockPouCopyPaste.UserFunctionBlockPous.Any(p => p.Name.Trim().Equals(userFunctionBlockName)))
            {
                numOffset++;
                // The template is formatted with the current culture. The loop ends once a free
                // number is found, and never checks the result against IsCorrectUdfbName.
                userFunctionBlockName = string.Format(CultureInfo.CurrentCulture, NonLocalized.DefaultUserFunctionBlockName, numOffset);
            }
            return userFunctionBlockName;
        }
    }
}
