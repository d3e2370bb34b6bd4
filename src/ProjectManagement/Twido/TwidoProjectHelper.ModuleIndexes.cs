/*
 * Rewrites a loaded Twido project so that it fits the target controller. Module indexes in IL and
 * Grafcet code and in watchlist addresses are shifted by the split-module list. The two-character
 * expressions inside each ListInstruction element of the raw file text are converted. PIDs that
 * need a trigger get an unused memory bit. All state is held in static fields shared by every
 * call, so _splitModulesIndex must already hold the split module indexes before the index-shifting
 * methods run, and instructionsConverted reflects only the latest ConvertTwidoFile call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Services;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    /// <summary>
    /// All manipulations of watchlist and GRC files to be compatible with M238.
    /// - Module indexes are off by one module.
    /// - 2000 and TMR commands should not appear in Twido GRC file.
    /// </summary>
    public partial class TwidoProjectHelper
    {
        #region Private fields

        private static readonly string[] InstructionSeparators = new[] { " ", "[", "]", "(", ")", ",", "-", "+", "<>", ">=", "<=", "=", "<", ">", "*", ":=", ":" };
        private static readonly string RegexInstructionSeparators = @"[\ ,\[,\],\(,\),\,,\-,\+,\<>,\>=,\<=,\=,\<,\>,\*,\:=,\:]"; 
        private static readonly ILogger Logger = LoggerManager.Get<TwidoProjectHelper>();
        private static Dictionary<uint, string> _usedSubroutines = new Dictionary<uint, string>();
        
        private static readonly List<ModuleExtensionObject> _tempModules = new List<ModuleExtensionObject>();
        private static readonly List<ModuleExtensionObject> _savedExpansionModuleDeviceObjectList = new List<ModuleExtensionObject>();
        private static readonly List<ModuleExtensionObject> _savedExpansionModuleDeviceObjectList4I2O = new List<ModuleExtensionObject>();
        
        //Twido Ref with ethernet
        private static bool _isTwidoRefWithEth = false;
        private static bool _containsEthModule = false;

        private static bool _containsNOZ = false;
        private static bool _containsNAC = false;
        private static bool _containsNAC232 = false;

        //Twido Soft
        private static bool _isTwidoSoftProject = false;

        private static readonly Dictionary<int, uint> _fallBackMaskDictionnary = new Dictionary<int, uint>();

        // Twido -> M218 extention module conversions related
        private static bool _tm2Replacement = false;

        // Twido -> M238 Splited modules
        private static readonly List<int> _splitModulesIndex = new List<int>();

        // Twido -> M238 Extension list with master serial preconfigured lines
        private static List<string> _hasMasterSerialLine = new List<string>();

        //Twido SO conflicts resolution
        private static readonly SystemObjectInconsistency SystemObjectInconsistency = new SystemObjectInconsistency();

        /// <summary>
        /// Cleared at the start of each ConvertTwidoFile call, then given one entry per
        /// ListInstruction element in which at least one expression was converted.
        /// </summary>
        private static readonly List<TwoCharsConversion<string>> instructionsConverted = new List<TwoCharsConversion<string>>();

        private static readonly Dictionary<Guid, List<string>> _dictionaryStepIdTransitionCode = new Dictionary<Guid, List<string>>();

        private static string _lastGrafcetPouNumber = string.Empty;

        public static bool AddFunctionBlockUsage = false;

        /// <summary>
        /// Matches a whole string made of "UDF" followed by digits only, capturing the digits in
        /// the group named by udfIndex; "UDF12" captures "12", while "UDF12 " or "xUDF1" fail
        /// because of the anchors.
        /// </summary>
        private static Regex udfCallRegex = new Regex(string.Format("^UDF(?<{0}>(\\d+))$", udfIndex));

        private static readonly Dictionary<int, UserFunctionCall> _udfFunctionCall = new Dictionary<int, UserFunctionCall>();

        /// <summary>
        /// Holds line-break and control whitespace characters only; the plain space character is
        /// not in the set.
        /// </summary>
        private static readonly char[] whitespace = new[] { '\n', '\t', '\r', '\f', '\v' };
        #endregion

        #region Private methods

        #region Management of module indexes

        /// <summary>
        /// Shifts the module indexes of all instruction lines in the provided POU
        /// to take the split modules into account.
        /// </summary>
        private static void EditIlModuleIndex(ProgramOrganizationUnits pou)
        {
            // IL/Ladder POUs hold their rungs directly, while Grafcet POUs keep their code in each
            // step's and each transition's own IL POU, so both are walked. Any other POU type is
            // left untouched.
            if (pou as IlLadderPou != null)
            {
                foreach (var instructionLine in (pou as IlLadderPou).RungEntities.SelectMany(rung => rung.InstructionLines))
                {
                    instructionLine.InstructionLine = UpdateModuleIndexAfterSplit(instructionLine.InstructionLine);
                }
            }
            else if (pou as GrafcetPou != null)
            {
                var steps = (pou as GrafcetPou).GetElementsOfType<GrafcetNodeStep>();

                foreach (var step in steps)
                {
                    // Each step's StepIlLadderPou is cast directly to IlLadderPou, so a step
                    // holding another kind of POU throws InvalidCastException here.
                    foreach (var instructionLine in ((IlLadderPou)step.StepIlLadderPou).RungEntities.SelectMany(rung => rung.InstructionLines))
                    {
                        instructionLine.InstructionLine = UpdateModuleIndexAfterSplit(instructionLine.InstructionLine);
                    }
                }

                var transitions = (pou as GrafcetPou).GetElementsOfType<GrafcetTransition>();

                foreach (var transition in transitions)
                {
                    foreach (var instructionLine in transition.TransitionPou.RungEntities.SelectMany(rung => rung.InstructionLines))
                    {
                        instructionLine.InstructionLine = UpdateModuleIndexAfterSplit(instructionLine.InstructionLine);
                    }
                }
            }
        }

        private static void EditWatchlistModuleIndex(WatchListEntity entity)
        {
            // ToList materializes the new addresses before Clear runs; a lazy Select would
            // otherwise enumerate the list after it has been emptied.
            var updatedAddresses = entity.WatchListItemEntities.Select(watchListItemEntity => UpdateModuleIndexAfterSplit(watchListItemEntity.Address)).ToList();
            
            entity.WatchListItemEntities.Clear();

            foreach (var updatedAddress in updatedAddresses)
            {
                // The rebuilt items carry only the address, so any other property set on the old
                // watchlist items is not kept.
                entity.WatchListItemEntities.Add(new WatchListItemEntity { Address = updatedAddress });
            }
        }

        private static string UpdateModuleIndexAfterSplit(string instruction)
        {
            var match = Regex.Match(instruction, @"(.*%[I|Q]{1}W?S?)([0-9]+)\.([0-9]+)(.*)");
            if (match.Success)
            {
                // Convert.ToInt16 throws OverflowException for a module or channel number above
                // 32767.
                int moduleIndex = Convert.ToInt16(match.Groups[2].Value, CultureInfo.InvariantCulture);
                int ioIndex = Convert.ToInt16(match.Groups[3].Value, CultureInfo.InvariantCulture);

                var newModuleIndex = moduleIndex;
                var newIoIndex = ioIndex;

                // Each split module index is compared against the original module index, so the
                // shifts add up. With splits [1]: %I1.5 has channel 5, which is at least 4, so it
                // moves to the second half and becomes %I2.1. %I3.0 lies after the split and
                // becomes %I4.0. %I1.2 and %Q0.4 stay unchanged.
                foreach (var splitIndex in _splitModulesIndex)
                {
                    if (splitIndex == moduleIndex && ioIndex >= 4)
                    {
                        newIoIndex = ioIndex - 4;
                        newModuleIndex++;
                    }
                    else if (splitIndex < moduleIndex)
                    {
                        newModuleIndex++;
                    }
                }
                
                // A "!" placeholder stands in for the module number because writing digits right
                // after "$1" would form a different group reference (for example "$12"). The
                // placeholder is swapped for the number in the next replacement.
                var replaceExpr = "$1!." + newIoIndex + "$4";
                instruction = Regex.Replace(instruction, @"(.*%[I|Q]{1}W?S?)([0-9]+)\.([0-9]+)(.*)", replaceExpr);
                instruction = Regex.Replace(instruction, @"!", newModuleIndex.ToString());

            }
            return instruction;
        }
        #endregion

        /// <summary>
        /// Exact, case-sensitive mapping from a Twido macro name to its enum value; any other name
        /// returns NotAMacro.
        /// </summary>
        private static MacroFunctionTypeEnum GetFunctionTypeAccordingFunctionName(string functionName)
        {
            switch (functionName)
            {
                case ("C_RD1B"):
                    return MacroFunctionTypeEnum.CRd1B;
                case ("C_RD1W"):
                    return MacroFunctionTypeEnum.CRd1W;
                case ("C_WR1B"):
                    return MacroFunctionTypeEnum.CWr1B;
                case ("C_WR1W"):
                    return MacroFunctionTypeEnum.CWr1W;
                case ("C_RDNW"):
                    return MacroFunctionTypeEnum.CRdnW;
                case ("C_WRNW"):
                    return MacroFunctionTypeEnum.CWrnW;
                case ("D_MANAGER"):
                    return MacroFunctionTypeEnum.DManager;
                case ("D_RUN_FWD"):
                    return MacroFunctionTypeEnum.DRunFwd;
                case ("D_RUN_REV"):
                    return MacroFunctionTypeEnum.DRunRev;
                case ("D_STOP"):
                    return MacroFunctionTypeEnum.DStop;
                case ("D_SELECT_SPEED"):
                    return MacroFunctionTypeEnum.DSelectSpeed;
                case ("D_CLEAR_ERR"):
                    return MacroFunctionTypeEnum.DClearErr;

                default:
                    return MacroFunctionTypeEnum.NotAMacro;
            }
        }

        /// <summary>
        /// Inverse of GetFunctionTypeAccordingFunctionName; NotAMacro and any unlisted value return
        /// an empty string.
        /// </summary>
        private static string GetFunctionNameAccordingFunctionType(MacroFunctionTypeEnum functionType)
        {
            switch (functionType)
            {
                case (MacroFunctionTypeEnum.CRd1B):
                    return "C_RD1B";
                case (MacroFunctionTypeEnum.CRd1W):
                    return "C_RD1W";
                case (MacroFunctionTypeEnum.CWr1B):
                    return "C_WR1B";
                case (MacroFunctionTypeEnum.CWr1W):
                    return "C_WR1W";
                case (MacroFunctionTypeEnum.CRdnW):
                    return "C_RDNW";
                case (MacroFunctionTypeEnum.CWrnW):
                    return "C_WRNW";
                case (MacroFunctionTypeEnum.DManager):
                    return "D_MANAGER";
                case (MacroFunctionTypeEnum.DRunFwd):
                    return "D_RUN_FWD";
                case (MacroFunctionTypeEnum.DRunRev):
                    return "D_RUN_REV";
                case (MacroFunctionTypeEnum.DStop):
                    return "D_STOP";
                case (MacroFunctionTypeEnum.DSelectSpeed):
                    return "D_SELECT_SPEED";
                case (MacroFunctionTypeEnum.DClearErr):
                    return "D_CLEAR_ERR";

                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Both Modbus ports map to the same "MODBUS" name, so the port cannot be recovered from
        /// the result.
        /// </summary>
        private static string GetNetworkNameAccordingNetworkType(MacroNetworkTypeEnum networkType)
        {
            switch (networkType)
            {
                case (MacroNetworkTypeEnum.ModbusPort1):
                case (MacroNetworkTypeEnum.ModbusPort2):
                    return "MODBUS";
                case (MacroNetworkTypeEnum.Ethernet):
                    return "ETHERNET";
                case (MacroNetworkTypeEnum.CanOpen):
                    return "CANOPEN";
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region Public methods

        #region Twido file

        /// <summary>
        /// Converts the two-character expressions found in the instruction lists of the file
        /// </summary>
        /// <param name="twidoText">The original string</param>
        /// <returns>The string with replacements</returns>
        public static string ConvertTwidoFile(string twidoText)
        {
            // Emptied first so that the list holds only the conversions of this file.
            instructionsConverted.Clear();
            var ilInstructionsNodes = string.Format("<{0}>", "ListInstruction");
            var closeIlInstructionsNodes = string.Format("</{0}>", "ListInstruction");
        
            // split twido Text around <ListInstruction> elements
            var twidoTextSplitAroundListOfInstructions = twidoText.Split(new[] { ilInstructionsNodes, closeIlInstructionsNodes }, 25000, StringSplitOptions.None);
            // Splitting on both the opening and closing tags turns well-formed text with n
            // elements into 2n+1 pieces, with element contents at the odd indexes. For example,
            // "a<ListInstruction>x</ListInstruction>b" gives ["a","x","b"] and a count of 3. The
            // 25000 limit caps the number of pieces, and any text beyond the cap stays in the last
            // piece.
            var count = twidoTextSplitAroundListOfInstructions.Count();
            // An even count means an opening or closing tag has no partner, so the content
            // positions cannot be trusted.
            if (count % 2 != 1)
            {
                // A list of IL instructions is missing something here!!!!
                throw new InvalidOperationException("Instruction missing in split ...");
            }
        
            // Go through every instructions
            for (var index = 1; index < count; index += 2)
            {
                var instruction = twidoTextSplitAroundListOfInstructions[index];
                var twoCharsConversion = instruction.ConvertTwoCharsIntoGuid(true);
                // Only instructions in which at least one expression was converted are rewritten
                // and recorded.
                if (twoCharsConversion.ConvertedExpression.Any())
                {
                    // String.Replace substitutes every occurrence of this instruction text
                    // anywhere in the document, not only inside the current element.
                    twidoText = twidoText.Replace(instruction, twoCharsConversion.Instruction);
                    instructionsConverted.Add(twoCharsConversion);
                }
            }
            
            return twidoText;
        }

        #endregion

        /// <summary>
        /// Assigns an unused memory bit as trigger to the PIDs that need one and have none
        /// </summary>
        /// <param name="projectToOpen">The loaded project</param>
        public static void PostProjectLoaded(ProjectDescriptor projectToOpen)
        {
            var modifiedPIDs = false;
            var triggersUsedByPIDs = new List<MemoryBit>();

            // Managing PID that use simple event with Unused trigger
            foreach (Pid pid in projectToOpen.SoftwareConfiguration.Pids)
            {
                // Only PidA, PidM and PidR types take a trigger; every other type is skipped.
                if (pid.Type != PidTypeEnum.PidA && pid.Type != PidTypeEnum.PidM && pid.Type != PidTypeEnum.PidR)
                    continue; // Doesn't use a trigger

                if (!String.IsNullOrEmpty(pid.Trigger))
                    continue; // Already has an existing trigger

                // Takes the first memory bit that is not marked Used and has not already been
                // handed to another PID in this loop. The local list is needed because the Used
                // flag is read but not changed here, so without it the same bit would be given to
                // every PID.
                var unusedTrigger = projectToOpen.SoftwareConfiguration.MemoryBits.Except(triggersUsedByPIDs).FirstOrDefault(m => !(m as BasePlcObject).Used);
                // When no free bit is left, this PID keeps its empty trigger and the loop goes on
                // to the remaining PIDs.
                if (unusedTrigger == null)
                {
                    continue;
                }

                pid.Trigger = unusedTrigger.Address;
                modifiedPIDs = true;
                triggersUsedByPIDs.Add(unusedTrigger);
            }

            // The PID mapping grid is revalidated only when at least one trigger was assigned,
            // through the validation service resolved from the service locator.
            if (modifiedPIDs)
            {
                var programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
                programValidationService.ValidateMappingGrid(ProgramTreeItemType.PID);
            }
        }

        #endregion
    }
}
