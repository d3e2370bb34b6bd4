/*
 * Loads project files of several formats into the shared current project of SoMachineBasicContext,
 * choosing a path by file extension: .xar archives are unpacked and handled like .xpr and .twd
 * files through OpenTwido, while .smbp, .smbe and .bak go through SimpleOpen and OpenSmb, which
 * can prompt for a password. The static AttachedView receives the messages, and most calls check
 * it for null first. Open takes AsyncHelper's operation lock, and each return after that releases
 * it. The file also clones a descriptor by an XML write-and-read round trip, reformats instruction
 * lines, and answers external requests guarded by OperationInProgress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using Microsoft.Practices.ServiceLocation; 
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Main;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Lifecycle;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UserNotification;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml;
using JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.Cryptography;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper;
using JaldeMex.Automation.SoMachineBasic.Common.CommonHelper.Exceptions;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Validation;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer;
using JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// Project helper
    /// </summary>
    public class ProjectHelper
    {
        #region Private Fields

        /// <summary>
        /// Return information level corresponding to error.
        /// </summary>
        private static readonly Func<ErrorsByInformationLevel, InformationLevel> SelectInformationLevel = error => error.InformationLevel;

        /// <summary>
        /// Aggregate all error messages.
        /// </summary>
        private static readonly Func<string, string, string> ConcatError = (current, error) => current + error + "\n\n";

        /// <summary>
        /// AttachedView delegate
        /// </summary>
        private static readonly Action<IMainView> CloseAction = m => m.ExitApplication(true);

        #endregion

        #region Public Property

        
        /// <summary>
        /// Gets the attached view
        /// </summary>
        public static IMainView AttachedView { get; set; }

        /// <summary>
        /// Gets or sets the SMB id.
        /// </summary>
        public static Guid SmbId { get; set; }

        #endregion

        #region Logger

        /// <summary>
        /// The logger
        /// </summary>
        private static readonly ILogger Logger = LoggerManager.Get("Application");

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks the consistency with specified project context.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="context">The context.</param>
        public static void LoadWithCheckConsistency(ProjectDescriptor project, SoMachineBasicContext context)
        {
            // The global hardware error state is cleared before the new project is loaded, so the
            // consistency check below starts without hardware errors left over from earlier work.
            var hardwareErrorManagementService = ServiceLocator.Current.GetInstance<IHardwareErrorManagementService>();
            hardwareErrorManagementService.ClearGlobalHardwareError();

            // The consistency check below runs on the passed descriptor, not on
            // context.CurrentProject, but only after that descriptor has been loaded into the
            // context.
            context.CurrentProject.Load(project);

            // Check project consistency.
            var errorsByLevel = ProjectManagement.ProjectConsistency.CheckProjectConsistency(project).OrderBy(SelectInformationLevel);

            // The OrderBy above does not set the order in which dialogs appear, because
            // DisplayErrors walks the InformationLevel values itself.
            DisplayErrors(errorsByLevel);

            // The project is marked clean only after loading and displaying errors, so the load
            // itself does not leave the project flagged as changed.
            context.CurrentProject.SetDeepClean();
        }

        /// <summary>
        /// Simple opening of project from disk
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>
        /// The result of opening
        /// </returns>
        public static OpenFileResult Open(FileInfo file)
        {
            // This instance is passed to OpenTwido and SimpleOpen, which release and reserve it.
            // Later it receives Load(openedProject) when the open succeeds.
            ProjectDescriptor currentProject = SoMachineBasicContext.Instance.CurrentProject;
            IAsyncCodeGeneratorService asynCodeGeneratorService = ServiceLocator.Current.GetInstance<IAsyncCodeGeneratorService>();
            
            // A null or missing file returns before AsyncHelper.LockOperation is taken, so this
            // branch has nothing to unlock.
            if (file == null || !File.Exists(file.FullName))
            {
                RecentFilesMgr.Instance.Load();

                // When another application launched the program, no warning dialog is shown and
                // the caller only gets the return code. A missing AttachedView also suppresses the
                // dialog.
                if (SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication == false && AttachedView != null)
                {
                    AttachedView.Display(LocalizationResources.InvalidFilePath, LocalizationResources.ErrorMessageTitle, InformationLevel.Warning);
                }

                // The recent-files list has been reloaded above, but nothing else changes on this
                // path.
                return OpenFileResult.ErrorInvalidPath;
            }

            // Lock the operation.
            AsyncHelper.LockOperation();
            // openedProject stays null when the extension matches no branch. For example,
            // "plan.txt" skips every branch and the method ends with OpenFileCanceled.
            ProjectDescriptor openedProject = null;

            // The extension is lowercased so "LINE.SMBP" and "line.smbp" take the same branch.
            string extensionLower = file.Extension.ToLower();

            if (extensionLower == ".xar")
            {
                // A separate temporary folder is named from DateTime.Now.Ticks on each call, so
                // archives opened one after another are extracted to different places.
                var expandFileStore = new FileInfo(Path.GetTempPath() + @"\xar_" + DateTime.Now.Ticks + @"\");
                string projectFile;
                FileInfo projectFileInfo;

                // Any failure while unpacking, listing files or building the path is mapped to
                // ErrorOpenFile, and the lock is released before returning.
                try
                {
                    SevenZipHelper.Uncompress(file, expandFileStore);
                    // Directory.GetFiles does not recurse, so only the top level of the extracted
                    // folder is searched, and an .xpr inside a subfolder is not found.
                    var files = Directory.GetFiles(expandFileStore.FullName);
                    // The first .xpr file in the archive is used. If there is none, Path.Combine
                    // receives null and throws ArgumentNullException, which the catch below
                    // handles.
                    projectFile = files.FirstOrDefault(f => f.EndsWith(".xpr"));
                    // GetFiles returns full paths, and Path.Combine returns its second argument
                    // unchanged when that argument is rooted, so this yields projectFile itself.
                    projectFileInfo = new FileInfo(Path.Combine(expandFileStore.FullName, projectFile));
                }
                catch (Exception)
                {
                    AsyncHelper.UnlockOperation();
                    return OpenFileResult.ErrorOpenFile;
                }

                // The specific exception types are caught before Exception, so
                // InvalidOperationException gives ErrorOpenFile, IOException and
                // UnauthorizedAccessException give ErrorFileInUse, and anything else gives
                // ErrorOpenFile. An XmlException rethrown by OpenTwido lands in the last catch.
                try
                {
                    // isXarFile is true here, and the archive's own name is passed as
                    // initialFileName, so the conversion report header shows the .xar name rather
                    // than the name of the extracted .xpr.
                    openedProject = OpenTwido(projectFileInfo, currentProject, true, file.Name);
                    if (openedProject != null)
                    {
                        // After conversion the descriptor gets the highest management level, the
                        // same level OpenTwido loaded into the service before converting.
                        openedProject.ManagementLevel = ServiceLocator.Current.GetInstance<IManagementLevelService>().GetManagementLevelMax();
                    }
                }
                catch (InvalidOperationException)
                {
                    AsyncHelper.UnlockOperation();
                    return OpenFileResult.ErrorOpenFile;
                }
                catch (IOException)
                {
                    AsyncHelper.UnlockOperation();
                    return OpenFileResult.ErrorFileInUse;
                }
                catch (UnauthorizedAccessException)
                {
                    AsyncHelper.UnlockOperation();
                    return OpenFileResult.ErrorFileInUse;
                }
                catch (Exception)
                {
                    AsyncHelper.UnlockOperation();
                    return OpenFileResult.ErrorOpenFile;
                }
            }
            else if (extensionLower == ".xpr"  || extensionLower == ".twd")
            {
                // The exception mapping is the same as for archives, so callers cannot tell from
                // the result whether an .xpr, .twd or .xar failed.
                try
                {
                    // A direct legacy file uses the defaults: it is not treated as coming from an
                    // archive, and no replacement name is given for the report header.
                    openedProject = OpenTwido(file, currentProject);
                    if (openedProject != null)
                    {
                        openedProject.ManagementLevel = ServiceLocator.Current.GetInstance<IManagementLevelService>().GetManagementLevelMax();
                    }
                }
                catch (InvalidOperationException)
                {
                    AsyncHelper.UnlockOperation();
                    return OpenFileResult.ErrorOpenFile;
                }
                catch (IOException)
                {
                    AsyncHelper.UnlockOperation();
                    return OpenFileResult.ErrorFileInUse;
                }
                catch (UnauthorizedAccessException)
                {
                    AsyncHelper.UnlockOperation();
                    return OpenFileResult.ErrorFileInUse;
                }
                catch (Exception)
                {
                    AsyncHelper.UnlockOperation();
                    return OpenFileResult.ErrorOpenFile;
                }
            }
            else if (extensionLower == ".smbp" || extensionLower == ".smbe" || extensionLower == ".bak")
            {
                OpenFileResult result;
                // SimpleOpen does its own exception mapping. An Ok result implies openedProject is
                // non-null, because a null from OpenSmb becomes OpenFileAborted.
                result = SimpleOpen(file, out openedProject, currentProject);

                // A non-Ok result, such as a CPU reference missing from the catalogue, releases
                // the lock and is returned unchanged. Any descriptor SimpleOpen produced is
                // dropped.
                if (result != OpenFileResult.Ok)
                {
                    AsyncHelper.UnlockOperation();
                    return result;
                }
            }
            else if (extensionLower == ".smbf")
            {
                // .smbf files are refused here with an error dialog, and
                // ErrorOpenFileInvalidFormat is returned whether or not a view is attached.
                if (AttachedView != null)
                {
                    AttachedView.Display(LocalizationResources.dlgNotOpenDirectly, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                }

                AsyncHelper.UnlockOperation();
                return OpenFileResult.ErrorOpenFileInvalidFormat;
            }

            // Update the current project
            if (openedProject != null)
            {
                // OpenSmb and OpenTwido call ReserveProject on currentProject, and this flag
                // reports whether that reservation failed. Without an attached view, opening
                // continues without asking.
                if (currentProject.IsReservationFailed)
                {
                    if (AttachedView != null)
                    {
                        QuestionResponses answer =
                            AttachedView.Ask(LocalizationResources.dlgMsgCantReserveProject, 
                            LocalizationResources.QuestionMessageTitle, InformationLevel.Warning, QuestionResponses.YesNo);

                        // Any answer other than Yes cancels. The opened descriptor is discarded
                        // and the current project is not loaded with it.
                        if (answer != QuestionResponses.Yes)
                        {
                            AsyncHelper.UnlockOperation();
                            return OpenFileResult.OpenFileCanceled;
                        }
                    }
                }

                // Set twido flag
                openedProject.FromTwidoFile = extensionLower == ".xpr" || extensionLower == ".twd" || extensionLower == ".xar";
                // Only .smbe files are marked as templates. The legacy flag set just above is true
                // for .xpr, .twd and .xar.
                openedProject.IsTemplateProject = extensionLower == ".smbe";

                // Check project consistency.
                var errorsByLevel = ProjectManagement.ProjectConsistency
                                                            .CheckProjectConsistency(openedProject, extensionLower == ".xpr" || extensionLower == ".twd" || extensionLower == ".xar", false).OrderBy(SelectInformationLevel);

                // Errors from the check are shown before currentProject.Load runs, so the user
                // sees consistency messages before the project becomes current.
                DisplayErrors(errorsByLevel);

                // Check the cpu type.
                PlcHelper.CheckCpu(openedProject.HardwareConfiguration.Plc.Cpu.Reference, openedProject);

                // Load project
                currentProject.Load(openedProject);
                // OpenSmb and OpenTwido set IsPasswordLocked on the opened descriptor, and this
                // line carries that value to the current project.
                currentProject.IsPasswordLocked = openedProject.IsPasswordLocked;
                // For legacy files, the ForceDirty call below overrides this clean state, so the
                // user is later offered a save in the native format.
                currentProject.SetDeepClean();                

                if (openedProject.FromTwidoFile)
                {
                   
                    // Post-load work for legacy files runs on openedProject after its content has
                    // been loaded into currentProject.
                    TwidoProjectHelper.PostProjectLoaded(openedProject);

                    if (SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication == false)
                    {
                        // In an interactive session the reservation taken in OpenTwido is released
                        // again. When launched externally, the reservation is kept.
                        currentProject.ReleaseProject();
                    }

                    //the state of the project after open opertion must be "dirty" so the user can do a save when we know the complete model is present
                    currentProject.ForceDirty();
                }

                // Unlock the operation.
                AsyncHelper.UnlockOperation();
                
                // This is the only path that returns Ok, and it is reached after currentProject
                // has been loaded from openedProject.
                return OpenFileResult.Ok;
            }

            // Unlock the operation.
            AsyncHelper.UnlockOperation();
            
            // Reached when no branch produced a descriptor: an unknown extension, or OpenTwido
            // returning null without throwing, for example after a hardware name error.
            return OpenFileResult.OpenFileCanceled;
        }

        /// <summary>
        /// Display errors.
        /// </summary>
        /// <param name="errorsByLevel">Project errors</param>
        public static void DisplayErrors(IOrderedEnumerable<ErrorsByInformationLevel> errorsByLevel)
        {
            // An empty sequence shows nothing and logs nothing.
            if (errorsByLevel.Any())
            {
                // Enum.GetValues returns the values sorted by numeric value, so dialogs appear in
                // that order whatever order the input sequence has.
                foreach (InformationLevel level in Enum.GetValues(typeof(InformationLevel)).Cast<InformationLevel>())
                {
                    // Levels with no entry are skipped, so at most one dialog appears per
                    // InformationLevel value.
                    if (errorsByLevel.Any(error => error.InformationLevel == level))
                    {
                        // Error to display.
                        var erros =
                            errorsByLevel.Where(error => error.InformationLevel == level)
                                         .Select(error => error.Errors)
                                         .ToList();

                        // Aggregate errors
                        var errorsList = erros.First().ToList();

                        // Only the Errors of the first entry at this level are used, so an empty
                        // Errors collection there shows nothing for the level even if a later
                        // entry at the same level has messages.
                        if (errorsList.Any())
                        {
                            // ConcatError puts two newlines after each message. For example, ["A",
                            // "B"] becomes "A\n\nB\n\n".
                            string messageBoxData = errorsList.Aggregate(string.Empty, ConcatError);

                            // The level chooses only the dialog title. Values without a case show
                            // no dialog but are still logged below.
                            switch (level)
                            {
                                case InformationLevel.Warning:
                                    if (AttachedView != null)
                                    {
                                        AttachedView.Display(
                                            messageBoxData,
                                            LocalizationResources.WarningMessageTitle,
                                            level);
                                    }
                                    break;
                                case InformationLevel.Error:
                                    if (AttachedView != null)
                                    {
                                        AttachedView.Display(
                                            messageBoxData,
                                            LocalizationResources.ErrorMessageTitle,
                                            level);
                                    }
                                    break;
                                case InformationLevel.FatalError:
                                    if (AttachedView != null)
                                    {
                                        AttachedView.Display(
                                            messageBoxData,
                                            LocalizationResources.FatalErrorMessageTitle,
                                            level);
                                    }
                                    break;
                                case InformationLevel.Information:
                                    if (AttachedView != null)
                                    {
                                        AttachedView.Display(
                                            messageBoxData,
                                            LocalizationResources.InformationMessageTitle,
                                            level);
                                    }
                                    break;
                                default:
                                    break;
                            }

                            // The text is logged at debug level even when no view is attached, so
                            // messages are not lost in external runs.
                            LoggerManager.Get<ProjectHelper>().LogDebug(messageBoxData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the name of the modem in a twd or smb file
        /// </summary>
        /// <param name="file">File's information</param>
        /// <returns>a tuple(modemName, modemPosition)</returns>
        public static Tuple<string, string> GetModemName(FileInfo file)
        {
            // This empty pair is returned whenever no modem is found, a file is missing, or an
            // XmlException occurs. Other exceptions reach the caller.
            Tuple<string, string> res = new Tuple<string, string>(string.Empty, string.Empty);
            try
            {
                // A missing project file yields the empty pair without looking for side files.
                if (!File.Exists(file.FullName))
                {
                    return res;
                }
                
                var xmlDoc = new XmlDocumentSecure();
                // The description file sits in a folder named after the project file without its
                // extension. For example, C:\p\Line.xpr leads to C:\p\Line\Global.dsc.xml.
                var globalPath = Path.Combine(file.Directory.FullName, file.Name.Replace(file.Extension, string.Empty), "Global.dsc.xml");
                
                // When that file is absent, only a .twd project is examined further, in the else
                // branch below, by reading its own MODEM element.
                if (globalPath != null && File.Exists(globalPath))
                {
                    // The XDocument is used only to check that the root element is named
                    // "describe". The file is then loaded again into an XmlDocumentSecure for the
                    // XPath queries.
                    var doc = XDocument.Load(globalPath);
                    if (globalPath.EndsWith(".xml") && doc.XPathSelectElement("describe") != null)
                    {
                        xmlDoc.Load(globalPath);
                        // Every networkElement in the document is scanned, not only direct
                        // children of the root.
                        var nodes = xmlDoc.SelectNodes("//networkElement");
                        XmlNode modemNode = null;
                        // The loop never breaks, so when several elements have a matching name,
                        // the last one in document order becomes modemNode.
                        for (int j = 0; j < nodes.Count; j++)
                        {
                            var att = nodes[j].Attributes;
                            if (att != null)
                            {
                                foreach (XmlNode element in att)
                                {
                                    if (element.Name == "name")
                                    {
                                        // Contains is case-sensitive. "Modem_2" and "MODBUS"
                                        // match, but "modem" alone does not, because it contains
                                        // neither "MOD" nor "Modem".
                                        if (element.Value.Contains("MOD") || element.Value.Contains("Modem"))
                                        {
                                            modemNode = nodes[j];
                                        }
                                    }
                                }
                            }
                        }

                        // The modem element must carry name, xpos and ypos attributes, or the
                        // result stays empty.
                        if (modemNode != null && modemNode.Attributes != null && modemNode.Attributes.Count > 0 && modemNode.Attributes["name"] != null && modemNode.Attributes["xpos"] != null && modemNode.Attributes["ypos"] != null)
                        {
                            int x = 0;
                            int y = 0;
                            // The offsets are applied only when both coordinates parse. For
                            // example, xpos "100" and ypos "200" give x 136 and y 262. If xpos
                            // fails, both stay 0. If only ypos fails, x keeps its raw value and y
                            // is 0.
                            if (int.TryParse(modemNode.Attributes["xpos"].Value, out x) && int.TryParse(modemNode.Attributes["ypos"].Value, out y))
                            {
                                x += 36;
                                y += 62;
                            }

                            XmlNode portNode = null;
                            // The match is on the exact attribute text, so y 262 matches
                            // ypos="262" but not ypos="0262" or ypos="262.0".
                            var eventualPortNodes = xmlDoc.SelectNodes("//interPoint[@ypos='" + y + "']");
                            // A single candidate on that row is taken as the port without checking
                            // its xpos.
                            if (eventualPortNodes.Count == 1)
                            {
                                portNode = eventualPortNodes[0];
                            }
                            else if (eventualPortNodes.Count > 1)
                            {
                                // there must be only one found since the authorized distance must be greater than 10
                                var finalMatches = new List<XmlNode>();
                                // With several candidates on the row, only those whose xpos
                                // differs from x by exactly 8 or 9 are kept. For x 136, xpos 144
                                // or 127 qualify, but 140 does not.
                                foreach (XmlNode nd in eventualPortNodes)
                                {
                                    // Candidates with no xpos attribute, or with a non-integer
                                    // xpos, are skipped rather than causing an error.
                                    if (nd.Attributes["xpos"] == null)
                                    {
                                        continue;
                                    }

                                    int xpos;
                                    if (!int.TryParse(nd.Attributes["xpos"].Value, out xpos))
                                    {
                                        continue;
                                    }

                                    int delta = Math.Abs(xpos - x);
                                    if (delta == 8 || delta == 9)
                                    {
                                        finalMatches.Add(nd);
                                    }
                                }

                                // The first qualifying node in document order wins. When none
                                // qualify, the first candidate on the row is used anyway.
                                portNode = finalMatches.Count > 0 ? finalMatches[0] : eventualPortNodes[0];
                            }
                            else
                            {
                                // With no candidate on the row, the search falls back to points
                                // whose xpos equals x exactly.
                                eventualPortNodes = xmlDoc.SelectNodes("//interPoint[@xpos='" + x + "']");
                                if (eventualPortNodes.Count == 1)
                                {
                                    portNode = eventualPortNodes[0];
                                } 
                                else if (eventualPortNodes.Count > 1)
                                {
                                    // there must be only one found since the authorized distance must be greater than 10
                                    var finalMatches = new List<XmlNode>();
                                    foreach (XmlNode nd in eventualPortNodes)
                                    {
                                        if (nd.Attributes["ypos"] == null)
                                        {
                                            continue;
                                        }

                                        int ypos;
                                        if (!int.TryParse(nd.Attributes["ypos"].Value, out ypos))
                                        {
                                            continue;
                                        }

                                        // Here the other coordinate must differ by exactly 11. For
                                        // y 262, a ypos of 273 or 251 qualifies.
                                        int delta = Math.Abs(ypos - y);
                                        if (delta == 11)
                                        {
                                            finalMatches.Add(nd);
                                        }
                                    }

                                    // As in the row search, the first column candidate is the
                                    // fallback when none is exactly 11 away.
                                    portNode = finalMatches.Count > 0 ? finalMatches[0] : eventualPortNodes[0];
                                }
                            }
                            
                            // A modem element without a resolvable port still gives the empty
                            // pair, so the caller cannot tell it apart from having no modem.
                            if (portNode == null)
                            {
                                return res;
                            }

                            // The anchor points are searched under the port's parent element, in
                            // document order, and the first strID containing "Twido1_Base" decides
                            // the result.
                            var anchorNodes = portNode.ParentNode.SelectNodes(".//anchorPoint");
                            foreach (XmlNode node in anchorNodes)
                            {
                                if (node.Attributes != null && node.Attributes["strID"] != null)
                                {
                                    var strID = node.Attributes["strID"].Value;
                                    if (!string.IsNullOrEmpty(strID) && strID.Contains("Twido1_Base"))
                                    {
                                        // The position defaults to "1" and becomes "2" when the
                                        // same strID also contains "Option" or "LeftModule". For
                                        // example, "Twido1_Base_LeftModule_1" gives "2".
                                        var position = "1";
                                        if (strID.Contains("Option") || strID.Contains("LeftModule"))
                                        {
                                            position = "2";
                                        }

                                        // The returned name is the modem element's own name
                                        // attribute. If no anchor matches, execution falls through
                                        // to the empty pair.
                                        return new Tuple<string, string>(modemNode.Attributes["name"].Value, position);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (file.Extension.ToLower() == ".twd")
                {
                    // This branch is reached only when Global.dsc.xml is missing and the project
                    // file itself has a .twd extension.
                    xmlDoc.Load(file.FullName);
                    // Only the first MODEM element anywhere in the file is examined.
                    var modemNode = xmlDoc.SelectSingleNode("//MODEM");
                    if (modemNode != null)
                    {
                        var splitValues = modemNode.FirstChild;
                        if (splitValues != null)
                        {
                            // The child text is compared exactly. The two fixed strings map to
                            // fixed labels, "$" means no modem and yields the empty pair, and any
                            // other text is reported as a user-defined modem. The position is
                            // always "1".
                            switch (splitValues.InnerText)
                            {
                                case "$" :
                                    break;
                                case "ATE0Q1&D0&K0S30=60S0=2M0&W0&Y0":
                                    return new Tuple<string, string>("TD-33/90 modem", "1");
                                case "ATE0Q1":
                                    return new Tuple<string, string>("Generic Modem", "1");
                                default:
                                    return new Tuple<string, string>("User defined Modem", "1");
                            }
                        }
                    }
                }
            }
            catch (XmlException)
            {
                // Malformed XML in either file yields the empty pair instead of failing the whole
                // open. IO errors are not caught here.
                return res;
            }

            return res;
        }

        /// <summary>
        /// SL port number of the port is modbus master value  = 1 or cartrige = 150 in the Global.dsc.xml file
        /// </summary>
        /// <param name="file">Global.dsc.xml file</param>
        /// <returns>SL count</returns>
        public static List<string> SLisModbusMaster(FileInfo file)
        {
            // One entry is added per matching port, so duplicates are possible. For example, two
            // cartridge ports give ["Cartridge", "Cartridge"].
            var res = new List<string>();
            try
            {
                if (!File.Exists(file.FullName))
                {
                    return res;
                }

                var xmlDoc = new XmlDocumentSecure();
                // The path is derived exactly as in GetModemName, so both helpers read the same
                // Global.dsc.xml.
                var globalPath = Path.Combine(file.Directory.FullName, file.Name.Replace(file.Extension, string.Empty), "Global.dsc.xml");

                if (globalPath != null && File.Exists(globalPath))
                {
                    var doc = XDocument.Load(globalPath);
                    // As in GetModemName, the root must be "describe" before the file is queried
                    // again through XmlDocumentSecure.
                    if (globalPath.EndsWith(".xml") && doc.XPathSelectElement("describe") != null)
                    {
                        xmlDoc.Load(globalPath);
                        XmlNodeList partner = null;
                        // The XPath test uses contains, so an IsModBusMaster child with text "1",
                        // "10" or "21" all select the port.
                        partner = xmlDoc.SelectNodes("//port[contains(IsModBusMaster, '1')]");

                        if (partner != null)
                        {
                            foreach (XmlNode node in partner)
                            {
                                if (node.ParentNode != null && node.ParentNode.ParentNode != null)
                                {
                                    // A port whose grandparent element is option or leftModule
                                    // counts as "Cartridge", and continue skips the SL tests for
                                    // it.
                                    if (node.ParentNode.ParentNode.Name == "option" || node.ParentNode.ParentNode.Name == "leftModule")
                                    {
                                        res.Add("Cartridge");
                                        continue;
                                    }
                                }

                                // The test reads the port's first attribute, whatever its name,
                                // and "1" adds SL1. A value other than "1" or "2" adds nothing for
                                // that port.
                                if (node.Attributes != null && node.Attributes[0] != null && node.Attributes[0].InnerText == "1")
                                {
                                    res.Add("SL1");
                                }

                                // The two checks are independent but exclusive, because one
                                // attribute value cannot equal both "1" and "2".
                                if (node.Attributes != null && node.Attributes[0] != null && node.Attributes[0].InnerText == "2")
                                {
                                    res.Add("SL2");
                                }
                            }
                        }
                    }
                }
            }
            catch (XmlException)
            {
                // Malformed XML returns whatever was collected before the exception. Other
                // exceptions reach the caller.
                return res;
            }

            return res;
        }

        /// <summary>
        /// Determine if the actual TWIDO project has expansion modules.
        /// </summary>
        /// <param name="file">The file of project to determine</param>
        /// <returns>True if an expansion module is present in the twido project</returns>
        public static bool HasExpansion(FileInfo file)
        {
            try
            {
                // A missing project file means no expansion, and the side folder is not examined.
                if (!File.Exists(file.FullName))
                {
                    return false;
                }

                XElement node = null;
                var appliFile = file.FullName;
                // The suffix test is case-sensitive and has no dot, so "Line.twd" is read
                // directly, while "Line.TWD" or "Line.xpr" lead to Line\Twido1.xtwd next to the
                // file.
                if (!appliFile.EndsWith("xtwd") && !appliFile.EndsWith("twd"))
                {
                    appliFile = Path.Combine(file.Directory.FullName, file.Name.Replace(file.Extension, string.Empty), "Twido1.xtwd");
                }

                if (appliFile != null && File.Exists(appliFile))
                {
                    var doc = XDocument.Load(appliFile);
                    // Two root element names are accepted, TwidoApplication and KampaiApplication,
                    // and both look for ExpansionModule at the same relative path. Any other root
                    // gives false.
                    if ((appliFile.EndsWith(".xtwd") || appliFile.EndsWith(".twd")) && doc.XPathSelectElement("TwidoApplication") != null)
                    {
                        node = doc.XPathSelectElement("TwidoApplication/Resources/SwObjList/ExpansionModule");
                    }
                    else if ((appliFile.EndsWith(".xtwd") || appliFile.EndsWith(".twd")) && doc.XPathSelectElement("KampaiApplication") != null)
                    {
                        node = doc.XPathSelectElement("KampaiApplication/Resources/SwObjList/ExpansionModule");
                    }
                }

                // The result reflects whether the element exists, not how many modules it lists.
                return node != null;
            }
            catch (XmlException)
            {
                // Malformed XML is treated as having no expansion, and the import continues
                // without asking about replacement.
                return false;
            }
        }
        #endregion

        #region Private Static Methods
        
        /// <summary>
        /// Open a project file (.smbp, .smbe, .bak)
        /// </summary>
        /// <param name="file">file to open</param>
        /// <param name="openedProject">the opend project</param>
        /// <param name="currentProject">current opended project</param>
        /// <returns>if the file can be opened</returns>
        public static OpenFileResult SimpleOpen(FileInfo file, out ProjectDescriptor openedProject, ProjectDescriptor currentProject = null)
        {
            // The out parameter is assigned first so that every return, including
            // ErrorInvalidPath, leaves it defined.
            openedProject = null;
            var result = OpenFileResult.Ok;
            // FileInfo.Exists uses the state captured by this FileInfo, and a missing file returns
            // ErrorInvalidPath without calling OpenSmb.
            if (file.Exists)
            {
                try
                {
                    // OpenSmb handles most of its own exceptions and returns null. Only when
                    // another application launched the program does it rethrow, and the catches
                    // below then map the exception.
                    openedProject = OpenSmb(file, currentProject);

                    if (openedProject != null)
                    {
                        // A CPU reference that is not in the catalogue is reported as an invalid
                        // format. The descriptor is still returned through the out parameter, but
                        // Open discards it because the result is not Ok.
                        if (ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(openedProject.HardwareConfiguration.Plc.Cpu.Reference) == null)
                        {
                            
                            if (AttachedView != null)
                            {
                                AttachedView.Display(LocalizationResources.dlgDeviceNotFoundMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                            }

                            result = OpenFileResult.ErrorOpenFileInvalidFormat;
                        }
                    }
                    else
                    {
                        // A null result covers a cancelled password dialog, missing load
                        // information, and errors that OpenSmb displayed and swallowed.
                        result = OpenFileResult.OpenFileAborted;
                    }
                }
                catch (InvalidOperationException)
                {
                    // InvalidOperationException and any unlisted exception give ErrorOpenFile,
                    // while IOException and UnauthorizedAccessException give ErrorFileInUse, the
                    // same mapping that Open uses for legacy files.
                    result = OpenFileResult.ErrorOpenFile;
                }
                catch (IOException)
                {
                    result = OpenFileResult.ErrorFileInUse;
                }
                catch (UnauthorizedAccessException)
                {
                    result = OpenFileResult.ErrorFileInUse;
                }
                catch (Exception)
                {
                    result = OpenFileResult.ErrorOpenFile;
                }

                return result;
            }

            return OpenFileResult.ErrorInvalidPath;
        }

        /// <summary>
        /// Open a project file, asking for the password when the project is encrypted
        /// </summary>
        /// <param name="file">file to open</param>
        /// <param name="currentProject">Current opened project</param>
        /// <returns>openedProject</returns>
        private static ProjectDescriptor OpenSmb(FileInfo file, ProjectDescriptor currentProject)
        {
            var persistence = ServiceLocator.Current.GetInstance<IProjectPersistence>();
            var managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();

            if (currentProject != null)
            {
                // The current project is released before anything is read. If loading fails, this
                // method does not take the reservation again.
                currentProject.ReleaseProject();
            }

            // The lambda below writes the entered password into this local, so it is still
            // available after the dialog closes and can be used for the second key setting and for
            // EncryptionPassword.
            string password = string.Empty;

            try
            {
                var cryptedInfos = persistence.IsCryptedProject(file.FullName);
                // Only the first tuple item, the encrypted flag, is used here.
                if (cryptedInfos.Item1)
                {
                    // The key is cleared, and then a load is tried without any key. If that
                    // succeeds, no password is requested.
                    EncryptionHelper.ResetKey();
                    try
                    {
                        persistence.Load(file.FullName, (FileStream)null);
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError(exception.Message);

                        // Each attempt with an empty password returns false without loading. A
                        // CryptographicException keeps the entered key set and returns false,
                        // while any other exception clears the key first. Only a load that
                        // succeeds returns true.
                        Func<string, bool> checkPassword = enteredPassword =>
                        {
                            password = enteredPassword;
                            if (!string.IsNullOrEmpty(password))
                            {
                                EncryptionHelper.SetKey(password);
                                try
                                {
                                    persistence.Load(file.FullName, (FileStream)null);
                                    return true;
                                }
                                catch (CryptographicException)
                                {
                                }
                                catch (Exception)
                                {
                                    EncryptionHelper.ResetKey();
                                }
                            }

                            return false;
                        };

                        // A refused or cancelled dialog clears the key and returns null, which
                        // SimpleOpen reports as OpenFileAborted.
                        if (!AttachedView.AskPassword(PasswordType.Project, checkPassword))
                        {
                            EncryptionHelper.ResetKey();
                            return null;
                        }
                    }
                }

                // The first tuple item is the CPU reference and the second is the management
                // level. A null tuple aborts with null.
                var projectInfos = persistence.GetInfosFromProjectLoading(file.FullName);
                if (projectInfos == null)
                {
                    return null;
                }

                string cpuReference = projectInfos.Item1;
                var managementLevel = projectInfos.Item2;
                var loadedProject = new ProjectDescriptor(false) { ManagementLevel = managementLevel };

                // With no CPU reference, a bare descriptor is returned without loading content,
                // and SimpleOpen's catalogue check then decides the result.
                if (string.IsNullOrEmpty(cpuReference))
                {
                    return loadedProject;
                }

                // The key is cleared while the management level and CPU are prepared, and set
                // again below only when a password was entered, just before the full load.
                EncryptionHelper.ResetKey();
                managementLevelService.Load(managementLevel);

                // Only the CpuNotFound message changes the flow: it returns a fresh empty
                // descriptor in place of the prepared one. Any other non-empty message is ignored
                // here.
                string setCpuMessage = PlcHelper.SetCpu(cpuReference, loadedProject, false, false, false, false);
                if (!string.IsNullOrEmpty(setCpuMessage) && setCpuMessage.Equals(LocalizationResources.CpuNotFound))
                {
                    return new ProjectDescriptor(false);
                }

                if (!string.IsNullOrEmpty(password))
                {
                    EncryptionHelper.SetKey(password);
                }

                // OptimizedLoad receives the descriptor already carrying the CPU and management
                // level, and the path of the file actually opened is recorded on the result.
                var openedProject = persistence.OptimizedLoad(file.FullName, loadedProject);
                openedProject.FullName = file.FullName;

                // A .bak file keeps the name stored in the project. Other files take their name
                // from the file name, so "Line.smbp" becomes "Line".
                if (file.Extension != ".bak")
                {
                    openedProject.Name = file.Name.Replace(file.Extension, string.Empty);
                }

                // With protection active and a password entered, the project is locked only if a
                // protection password is set, and the entered password is kept as
                // EncryptionPassword. Without an entered password, the project is always locked.
                if (openedProject.GlobalProperties.ProjectProtection.Active)
                {
                    if (!string.IsNullOrEmpty(password))
                    {
                        if (SStringHelper.IsSet(openedProject.GlobalProperties.ProjectProtection.Password))
                        {
                            openedProject.IsPasswordLocked = true;
                        }

                        openedProject.GlobalProperties.ProjectProtection.EncryptionPassword = SStringHelper.Initialize(password);
                    }
                    else
                    {
                        openedProject.IsPasswordLocked = true;
                    }
                }

                // Lock project
                if (currentProject != null)
                {
                    // The reservation is taken only after a successful load. Open later reads
                    // IsReservationFailed to decide whether to ask the user.
                    currentProject.ReserveProject(file.FullName);
                }

                return openedProject;
            }
            catch (XmlException xmlException)
            {
                // The file path is put in the generic message, but a DTD-related parser message
                // replaces it with the dedicated text. Interactive sessions then fall through to
                // return null, while external launches rethrow.
                Logger.LogError(xmlException.Message);
                if (AttachedView != null)
                {
                    string message = string.Format(LocalizationResources.ErrorOpenProjectInvalidFormat, file.FullName);
                    if (!string.IsNullOrEmpty(xmlException.Message) && XmlTextReaderSecure.IsDtdExceptionMessage(xmlException.Message))
                    {
                        message = LocalizationResources.DtdProhibitedErrorMessage;
                    }

                    AttachedView.Display(message, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                }

                if (SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication)
                {
                    throw;
                }
            }
            catch (ManagementLevelException managementLevelException)
            {
                // Management level errors are never rethrown. A missing catalogue and a missing or
                // unsupported level each show their own message, and other error types show
                // nothing.
                if (managementLevelException.ManagementLevelErrorType == ManagementLevelErrorType.CatalogNotExisting)
                {
                    if (AttachedView != null)
                    {
                        AttachedView.Display(string.Format(LocalizationResources.CatalogNotExisting, managementLevelException.ManagementLevel), LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                    }
                }
                else if (managementLevelException.ManagementLevelErrorType == ManagementLevelErrorType.ManagementLevelNotExisting
                    || managementLevelException.ManagementLevelErrorType == ManagementLevelErrorType.ManagementLevelNotSupported)
                {
                    // Only the file name, without its directory, is placed in the message.
                    var fileInfo = new FileInfo(file.Name);
                    AttachedView.Display(string.Format(LocalizationResources.dlgMangementLevelNotExisting, fileInfo.Name), LocalizationResources.Error, InformationLevel.Error);
                }
            }
            catch (InvalidOperationException invalidOperationException)
            {
                // InvalidOperationException and UnauthorizedAccessException follow the same
                // pattern: log, show a message if a view exists, and rethrow only when launched by
                // another application.
                Logger.LogError(invalidOperationException.Message);
                if (AttachedView != null)
                {
                    AttachedView.Display(string.Format(LocalizationResources.ErrorOpenProjectInvalidFormat, file.FullName), LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                }

                if (SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication)
                {
                    throw;
                }
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                Logger.LogError(unauthorizedAccessException.Message);
                if (AttachedView != null)
                {
                    AttachedView.Display(string.Format(LocalizationResources.AccessDenied, file.FullName), LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                }

                if (SoMachineBasicContext.Instance.ApplicationContext.IsLaunchedByExternalApplication)
                {
                    throw;
                }
            }
            finally
            {
                // The key is cleared on every exit, including after a successful load and before a
                // rethrown exception leaves, so no password key outlives this call.
                EncryptionHelper.ResetKey();
            }

            // Reached only after a caught exception that was not rethrown.
            return null;
        }

        /// <summary>
        /// Open a twido project (.xpr, .xtwd, .twd)
        /// </summary>
        /// <param name="file">file to open</param>
        /// <param name="currentProject">Current opened project</param>
        /// <param name="isXarFile">Project is from a Xar container</param>
        /// <param name="initialFileName">Initial name for the project</param>
        /// <returns>openedProject</returns>
        private static ProjectDescriptor OpenTwido(FileInfo file, ProjectDescriptor currentProject, bool isXarFile = false, string initialFileName = null)
        {
            // Set default ManagementLevel
            var managementLevelService = ServiceLocator.Current.GetInstance<IManagementLevelService>();
            // A fresh descriptor receives the default CPU below before conversion fills it.
            var openedProject = new ProjectDescriptor(false);

            // Release project here because don't recieve PropertyChanged Event because on twido project the Description is edited on MainView.
            currentProject.ReleaseProject();

            // All three side-file probes run before conversion, and their results are passed to
            // LoadProjectFromTwidoFile.
            bool hasExpansionModule = HasExpansion(file);
            // replaceMode stays false when there is no expansion module or no view to ask.
            bool replaceMode = false;

            // Get if port is modbus master (configured as Remote IO)
            var whoIsModbusMaster = SLisModbusMaster(file);

            // Get if modem is set
            var modemInfos = GetModemName(file);

            // Check TM and ask for compression of associated extra model
            if (hasExpansionModule)
            {
                // Without a view the answer is taken as No, so expansion modules are not replaced.
                QuestionResponses response = AttachedView != null ? AttachedView.Ask(LocalizationResources.ReplaceTM, LocalizationResources.Replacement, InformationLevel.Information, QuestionResponses.YesNo) : QuestionResponses.No;
                replaceMode = response == QuestionResponses.Yes;
            }

            // To load twido projects, a default CPU card is loaded with the maximal ManagementLevel
            // so that it can be loaded without consistency problem.
            managementLevelService.Load(managementLevelService.GetManagementLevelMax());
            // The last SetCpu argument is true here, unlike the calls in OpenSmb and
            // ChangeDeviceType. A non-empty message is shown, but conversion continues with the
            // descriptor as it is.
            string setCpuMessage = PlcHelper.SetCpu(PlcHelper.LoadDefaultCpuReference(), openedProject, false, false, false, true);
            if (!string.IsNullOrEmpty(setCpuMessage) && AttachedView != null)
            {
                AttachedView.Display(setCpuMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
            }

            bool transformationStatus;
            try
            {
                // The conversion may return a different descriptor instance, or null, which is
                // checked further down.
                openedProject = TwidoProjectHelper.LoadProjectFromTwidoFile(
                    file, out transformationStatus, openedProject, true, replaceMode, false, true, isXarFile, whoIsModbusMaster, modemInfos, AttachedView, initialFileName);
            }
            catch (XmlException xmlException)
            {
                // The DTD message is shown only for that kind of parser error, but every
                // XmlException is rethrown, and Open maps it to ErrorOpenFile.
                if (AttachedView != null && !string.IsNullOrEmpty(xmlException.Message) && XmlTextReaderSecure.IsDtdExceptionMessage(xmlException.Message))
                {
                    AttachedView.Display(LocalizationResources.DtdProhibitedErrorMessage, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                }

                throw;
            }

            // Validate the project and report errors
            List<string> validation = ProjectValidationHelper.ValidateProject(openedProject, true).ToList();
            // Each validation message is inserted at index 0, so all of them come before the
            // existing report entries in reverse order. For example, messages [a, b] leave the
            // report starting with b, then a.
            if (validation.Any())
            {
                foreach (var msg in validation)
                {
                    TwidoProjectHelper.ConversionReport.Insert(0, new ReportMessage(DeviceMessageLevel.Error, msg, true));
                }
            }

            // The header uses initialFileName when given, which is the archive name for .xar
            // files, and cuts it to 60 characters with "...".
            if (AttachedView != null && TwidoProjectHelper.ConversionReport.Count > 0)
            {
                string projectName = initialFileName ?? file.Name;
                AttachedView.ShowReportMessages(TwidoProjectHelper.ConversionReport, string.Format(LocalizationResources.ReportHeader, projectName.Truncate(60, "...")), true);
            }

            // Display Errors
            if (AttachedView != null && TwidoProjectHelper.ErrorsList.Count > 0)
            {
                // All entries are joined into one dialog as "Level : Message", each followed by a
                // blank line.
                var errors = string.Empty;
                foreach (var rapportMsg in TwidoProjectHelper.ErrorsList)
                {
                    errors += rapportMsg.Level + " : " + rapportMsg.Message + "\n\n";
                }

                AttachedView.Display(errors, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
            }

            // Retreive project description
            var projectDescriptions = TwidoProjectHelper.RetrieveProjectDescription(file, openedProject);

            // Retrieve watch lists
            DirectoryInfo dirInfo;
            // For a .twd file, watch lists are searched in the file's own folder. Otherwise they
            // are searched in the sibling folder named after the file, such as C:\p\Line for
            // C:\p\Line.xpr.
            if (file.Extension.ToLower() == ".twd")
            {
                dirInfo = new DirectoryInfo(file.Directory.FullName);
            }
            else
            {
                var projName = file.Name.Replace(file.Extension, string.Empty);
                dirInfo = new DirectoryInfo(Path.Combine(file.Directory.FullName, projName));
            }
            
            if (dirInfo.Exists && openedProject != null)
            {
                // Only .tat files at the top level of that folder are read, one watch list file at
                // a time.
                FileInfo[] watchFileInfos = dirInfo.GetFiles("*.tat");
                foreach (var watchFileInfo in watchFileInfos)
                {
                    TwidoProjectHelper.RetrieveWatchLists(watchFileInfo, openedProject);
                }
            }

            // A null conversion result shows an invalid format message. The current project was
            // released at the start and is not reserved again on this path.
            if (openedProject == null)
            {
                if (AttachedView != null)
                {
                    AttachedView.Display(string.Format(CultureInfo.InvariantCulture, LocalizationResources.ErrorOpenProjectInvalidFormat, file.FullName), LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                }

                return null;
            }

            // Protection on an imported project always locks it, because no password is requested
            // for these files.
            if (openedProject.GlobalProperties.ProjectProtection.Active)
            {
                // Reject cyber protection for Twido twd projects
                openedProject.IsPasswordLocked = true;
            }

            // Lock project
            currentProject.ReserveProject(file.FullName);

            // A hardware name error aborts with null even though the reservation above has already
            // been taken.
            if (!string.IsNullOrEmpty(openedProject.HardwareNameError))
            {
                if (AttachedView != null)
                {
                    AttachedView.Display(openedProject.HardwareNameError, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
                }

                return null;
            }

            // Update title
            openedProject.FullName = file.FullName;
            // The name comes from the file actually opened, so for an archive it is the extracted
            // .xpr name, not the .xar name.
            openedProject.Name = file.Name.Replace(file.Extension, string.Empty);

            // Set the comment
            if (projectDescriptions.ContainsKey("desc"))
            {
                // The three description keys fill the project description, the user's last name
                // and the company name. Absent keys leave those properties unchanged.
                openedProject.GlobalProperties.ProjectInformations.Description = projectDescriptions["desc"];
            }

            // Set the user's name
            if (projectDescriptions.ContainsKey("author"))
            {
                openedProject.GlobalProperties.UserInformations.LastName = projectDescriptions["author"];
            }

            // Set company name
            if (projectDescriptions.ContainsKey("owner"))
            {
                openedProject.GlobalProperties.CompanyInformations.Name = projectDescriptions["owner"];
            }

            // Add Image from picture if given in JPEG format
            if (file.Directory != null && projectDescriptions.ContainsKey("picture"))
            {
                // The picture value is resolved relative to the project's sibling folder, such as
                // C:\p\Line\photo.jpg for Line.xpr.
                var imgFolderPath = Path.Combine(file.Directory.FullName, file.Name.Replace(file.Extension, string.Empty));
                var imgFilePath = Path.Combine(imgFolderPath, projectDescriptions["picture"]);
                // The image is read only when the resolved path stays under that folder, so a
                // value such as "..\other.jpg" is ignored.
                if (IsPathInsideFolder(imgFolderPath, imgFilePath))
                {
                    // Photo receives a Base64 string, or null if the image file does not exist.
                    openedProject.GlobalProperties.ProjectInformations.Photo = GetImageFromPath(imgFilePath);
                }
            }

            return openedProject;
        }

        /// <summary>
        /// Determine whether a path resolves to a location inside the given folder
        /// </summary>
        /// <param name="folder">the containing folder</param>
        /// <param name="path">the path to check</param>
        /// <returns>True if the path is located inside the folder</returns>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            // Trailing separators are trimmed and exactly one is appended. So "C:\p\Line" becomes
            // "C:\p\Line\", and "C:\p\LineX\a.jpg" does not pass the prefix test.
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves "." and ".." segments, so "C:\p\Line\..\a.jpg" becomes
            // "C:\p\a.jpg" and the method returns false.
            var fullPath = Path.GetFullPath(path);
            // The comparison is ordinal and ignores case, so "c:\P\line\a.jpg" counts as inside
            // "C:\p\Line".
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Get an image from its path and return the string of the base 64 equivalent
        /// </summary>
        /// <param name="path">path to the image</param>
        /// <returns>the image string</returns>
        private static string GetImageFromPath(string path)
        {
            string retValue = null;
            // A null, empty or missing path returns null rather than an empty string.
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                using (var fileStream = File.OpenRead(path))
                {
                    byte[] bin;
                    using (var memoryStream = new MemoryStream())
                    {
                        // The whole file is buffered in memory before encoding.
                        fileStream.CopyTo(memoryStream);
                        bin = memoryStream.ToArray();
                    }

                    // Base64 turns every 3 bytes, including a final partial group, into 4
                    // characters. For example, 10 bytes give ceil(10 / 3) = 4 groups, which is 16
                    // characters with padding, so the array fits exactly.
                    var inArray = new char[(int)(Math.Ceiling(bin.Length / 3.0) * 4.0)];
                    Convert.ToBase64CharArray(bin, 0, bin.Length, inArray, 0);
                    retValue = new string(inArray);
                }
            }

            return retValue;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Close the project without saving from external application
        /// bypass graphical saving popup
        /// </summary>
        /// <returns>the status of this closure</returns>
        public static CloseProjectResult CloseWithoutSavingFromExternalApplication()
        {
            Logger.LogInfo("CloseWithoutSavingFromExternalApplication SMB {0}", SmbId);
            // Any operation in progress blocks the request, whatever kind of operation it is, and
            // the refusal is logged with this instance's SmbId.
            if (SoMachineBasicContext.Instance.ApplicationContext.OperationInProgress)
            {
                // if there is operation in progress on this SMB break and generate a log
                // closing without saving can lead to un-wanted behavior
                Logger.LogInfo("CloseWithoutSavingFromExternalApplication SMB {0}: Operation in progress, cannot close", SmbId);
                return CloseProjectResult.NotClosedDueDownLoadInProgress;
            }

            // Ok is returned whenever no operation is in progress.
            return CloseProjectResult.Ok;
        }

        /// <summary>
        /// Force closing from external application
        /// bypass all popup and warning and close the SMB
        /// </summary>
        public static void ForceCloseFromExternalApplication()
        {
            // Listeners are told about the stop before the view is asked to exit. When no view is
            // attached, this notice is all that happens.
            LifecycleObserver.InformStopping();

            if (AttachedView != null)
            {
                // The view runs CloseAction, which calls ExitApplication(true) on it.
                AttachedView.Execute(CloseAction, true);
            }
        }

        /// <summary>
        /// Change planned device type.
        /// Change the planned device type of this project new device type is considered as unknown
        /// the planned device stays the same.
        /// </summary>
        /// <param name="newDeviceType">the new planned device type</param>
        /// <returns>the status of operation</returns>
        public static FoundDeviceStatus ChangeDeviceType(string newDeviceType)
        {
            Logger.LogInfo("Change device type for SMB {0}: Change device type to {1}", SmbId, newDeviceType);
            // The catalogue is checked before the operation flag, so an unknown reference is
            // reported even while an operation is running.
            if (ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(newDeviceType) == null)
            {
                Logger.LogInfo("Change device type for SMB {0}: Unknown device", SmbId);
                return FoundDeviceStatus.UnknownDevice;
            }

            if (SoMachineBasicContext.Instance.ApplicationContext.OperationInProgress)
            {
                // if there is operation in progress on this SMB break
                Logger.LogInfo("Change device type for SMB {0}: Operation in progress, cannot change device type", SmbId);
                return FoundDeviceStatus.OperationInProgress;
            }

            // The fourth SetCpu argument is true here, unlike the other calls in this class. A
            // message from SetCpu is shown, but Found is still returned.
            string message = PlcHelper.SetCpu(newDeviceType, SoMachineBasicContext.Instance.CurrentProject, false, true, false, false);

            if (!string.IsNullOrEmpty(message) && AttachedView != null)
            {
                AttachedView.Display(message, LocalizationResources.ErrorMessageTitle, InformationLevel.Error);
            }

            return FoundDeviceStatus.Found;
        }

        /// <summary>
        /// Check if the project is vulnerable.
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor</param>
        /// <returns>A Boolean indicating if the project is vulnerable</returns>
        public static bool IsProjectVulnerable(ProjectDescriptor projectDescriptor)
        {
            // The result is true only when protection is active and the project's management level
            // does not support changing cyber security settings.
            return projectDescriptor.GlobalProperties.ProjectProtection.Active && !projectDescriptor.ManagementLevel.SupportsCyberSecurityModif();
        }

        /// <summary>
        /// Creates a ProjectDescriptor with a default configuration (Program and Task).
        /// </summary>
        /// <param name="cpuReference">The cpu reference to put in the condiguration.</param>
        /// <returns>ProjectDescriptor with CPU card</returns>
        public static ProjectDescriptor CreateProjectDescriptorFromCpu(string cpuReference)
        {

            var projectDescriptor = new ProjectDescriptor(false);
            // SetCpu uses its default arguments here, and any message it returns is discarded.
            PlcHelper.SetCpu(cpuReference, projectDescriptor);
            return projectDescriptor;
        }

        /// <summary>
        /// Clone a project descriptor to mitigate cloned references
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <remarks>Also performs a downgrade to the max supported PV value for the current management level</remarks>
        public static ProjectDescriptor CloneProject(ProjectDescriptor projectDescriptor)
        {
            // An undefined management level returns the same instance rather than a copy, so
            // changes to the result also affect the argument.
            if (projectDescriptor.ManagementLevel.IsNotDefined())
            {
                return projectDescriptor;
            }

            var serializer = ServiceLocator.Current.GetInstance<ITypeSerializerProvider>();
            // The write-used mode stays set for the whole write and read and is reset after
            // deserialization below.
            serializer.SetWriteUsed();

            // The project is written at the highest project version the current management level
            // allows, which is how the clone is brought down to that version.
            var supportedVersion = ServiceLocator.Current.GetInstance<IManagementLevelService>().GetMaxProjectVersionAvailable();
            // Write in a memory stream
            byte[] serializedProject;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // UTF-8 is written without a byte order mark, and the XML declaration is written
                // by hand just below.
                using (var writer = new XmlTextWriter(memoryStream, new UTF8Encoding(false)))
                {
                    // Produce better XML
                    writer.Formatting = Formatting.Indented;

                    // Add XML header
                    writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");

                    // Don't write the namespace of the document in order to have the same result on all the PC
                    ReadWriteXmlHelper.WriteObjectCustom(writer, serializer, supportedVersion, false, typeof(ProjectDescriptor).Name, projectDescriptor);
                }

                // The writer is disposed first so its buffered output is flushed.
                // MemoryStream.ToArray still works after the stream has been closed.
                serializedProject = memoryStream.ToArray();
            }

            // The adapter is requested for the same type, version and flag used when writing, so
            // the read matches the written form.
            var serializerAdapter = serializer.GetSerializerAdapter(typeof(ProjectDescriptor), supportedVersion, false);
            using (var memoryStream = new MemoryStream(serializedProject))
            {
                using (XmlReader reader = new XmlTextReaderSecure(memoryStream))
                {
                    // The reader skips ahead to the first ProjectDescriptor element. If none
                    // exists, it reaches EOF and ReadXml gets a reader at the end.
                    while (!reader.EOF && (reader.NodeType != XmlNodeType.Element || reader.Name != typeof(ProjectDescriptor).Name))
                    {
                        // Move to the root ProjectDescriptor node
                        reader.Read();
                    }

                    // The serializer adapter will go back one node up, we have to be already on the correct node before calling the xml reader
                    ((IXmlSerializable)serializerAdapter).ReadXml(reader);
                }
            }

            serializer.UnsetWriteUsed();

            // The as cast yields null if the adapter produced another type.
            var deserializedProject = serializerAdapter.Value as ProjectDescriptor;

            // restore the download settings
            deserializedProject.GlobalProperties.DownloadSettings.Load(projectDescriptor.GlobalProperties.DownloadSettings);

            // restore the cpu technical configuration
            deserializedProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.Load(projectDescriptor.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration);
            
            // The indexes below are recomputed on the clone because they are derived values rather
            // than values copied from the source.
            var soft = deserializedProject.SoftwareConfiguration;
            var allIlLadderPous = soft.GetAllIlLadderPous();
            foreach (IlLadderPou ilLadderPou in allIlLadderPous)
            {
                // Rung indexes are refreshed in every IL/Ladder POU that the software
                // configuration returns.
                ilLadderPou.UpdateRungIndexes();
            }

            soft.UpdateUserFunctionPouIndexes();
            soft.UpdateUserFunctionBlockPouIndexes();
            foreach (UserFunctionBlockPou udfbPou in soft.UserFunctionBlockPous)
            {
                // Each user function block POU gets an index computed by the deserialized project,
                // not the index it had in the source.
                udfbPou.UpdateUdfbPouIndex(deserializedProject.GetNewUserFunctionBlockPouIndex(udfbPou));
            }

            // Block indexes start after all user function block POUs and user function POUs. For
            // example, 2 and 3 of them give a start of 6, so the blocks get 6, 7 and so on.
            var udfStartIndex = soft.UserFunctionBlockPous.Count + soft.UserFunctionPous.Count + 1;
            for (int i = 0; i < soft.UserDefineFunctionBlocks.Count; ++i)
            {
                soft.UserDefineFunctionBlocks.ElementAt(i).UpdateUdfbIndex(i + udfStartIndex);
            }

            // Formatting also regenerates the IL code of every Grafcet POU in the clone.
            FormatAllInstructionsInProject(deserializedProject);

            // Copy the display pages
            if (deserializedProject.DisplayConfiguration != null)
            {
                // A new collection is built, but it holds the source's page objects rather than
                // copies. The null check is on the clone's configuration while the pages are read
                // from the source.
                deserializedProject.DisplayConfiguration.Pages = new ObservableCollection<KP_Page>(projectDescriptor.DisplayConfiguration.Pages);
            }

            // auto-calculate udf compiler address
            ServiceLocator.Current.GetInstance<IProgramValidationService>().ComputeUdfCompilatorAddress(deserializedProject, false);
            
            return deserializedProject;
        }

        /// <summary>
        /// Prettify all instructions of a project.
        /// </summary>
        /// <param name="plcProject">The PLC project.</param>
        public static void FormatAllInstructionsInProject(ProjectDescriptor plcProject)
        {
            // The six POU collections are concatenated, so a POU in any of them, including user
            // function and function block POUs, is formatted.
            var allPous =
                from pous in plcProject.SoftwareConfiguration.MastPous.Cast<ProgramOrganizationUnits>()
                .Concat(plcProject.SoftwareConfiguration.PeriodicPous.Cast<ProgramOrganizationUnits>())
                .Concat(plcProject.SoftwareConfiguration.EventPous.Cast<ProgramOrganizationUnits>())
                .Concat(plcProject.SoftwareConfiguration.FreePous.Cast<ProgramOrganizationUnits>())
                .Concat(plcProject.SoftwareConfiguration.UserFunctionPous.Cast<ProgramOrganizationUnits>())
                .Concat(plcProject.SoftwareConfiguration.UserFunctionBlockPous.Cast<ProgramOrganizationUnits>())
          select pous;

            foreach (ProgramOrganizationUnits pous in allPous)
            {
                // For a Grafcet POU, the transition and step POUs are formatted first, and then
                // the steps' IL code is regenerated from the formatted text.
                var grafcetPou = pous as GrafcetPou;
                if (grafcetPou != null)
                {
                    foreach (var grafcetTransition in grafcetPou.Elements.OfType<GrafcetTransition>())
                    {
                        FormatAllInstructionsInPou(grafcetTransition.TransitionPou);
                    }
                    foreach (var grafcetStep in grafcetPou.Elements.OfType<GrafcetNodeStep>())
                    {
                        FormatAllInstructionsInPou(grafcetStep.StepIlLadderPou);
                    }
                    // A new generator is built for each Grafcet POU and bound to both the project
                    // and that POU.
                    IGrafcetCodeGenerator grafcetGenerator = new GrafcetCodeGenerator(plcProject, grafcetPou);
                    grafcetGenerator.GenerateAllGrafcetStepsIlCode();
                }

                // The IL/Ladder test is separate from the Grafcet test, so a POU is formatted
                // directly only when it is an IlLadderPou.
                var ilLadderPou = pous as IlLadderPou;
                if (ilLadderPou != null)
                {
                    FormatAllInstructionsInPou(ilLadderPou);
                }
            }
        }

        /// <summary>
        /// Prettify all instructions of a Pou.
        /// </summary>
        /// <param name="ilLadderPou">Il pou to treat.</param>
        private static void FormatAllInstructionsInPou(IlLadderPou ilLadderPou)
        {
            int i;
            foreach (RungEntity rungEntity in ilLadderPou.RungEntities)
            {
                // Each instruction line is replaced in place by InstructionValidator's formatted
                // text.
                for (i = 0; i < rungEntity.InstructionLines.Count; i++)
                {
                    rungEntity.InstructionLines[i].InstructionLine = InstructionValidator.FormatInstruction(rungEntity.InstructionLines[i].InstructionLine);
                }
                // The compiled list is cleared and rebuilt from the formatted lines, so it holds
                // the same text in the same order without keeping older entries.
                rungEntity.CompiledInstructionList.Clear();
                foreach(InstructionLineEntity instructionLine in rungEntity.InstructionLines)
                {
                    rungEntity.CompiledInstructionList.Add(instructionLine.InstructionLine);
                }
            }
        }

        #endregion
    }
}
