/*
 * Finds user-function objects declared in a user-function POU that no rung references, and
 * converts a rung's program between its IL instruction list and its ladder grid in both
 * directions. Unused-object checks turn the POU's instruction descriptors into PLC objects through
 * the project context and compare their addresses with the POU's declared UserFunctionObjects.
 * Overloads narrow that list by instances the caller already uses, or by what a single rung edit
 * removed and added. BuildLadderProgram reads the rung's IL, strips the label, converts it to
 * ladder and may widen every rung of the POU; BuildILProgram converts back and puts the label
 * first again. Both record outcomes through the shared debug message service, and the ladder build
 * wraps its work in BeginTranslationFromIl/EndTranslationFromIl and sets _buildingProgram while
 * elements are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.ConversionResult;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Tokenizer;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using System.Windows.Input;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        #region IProgramValidationService functions

        // Pou
        #region Pou

        /// <summary>
        /// Validates the current Pou
        /// </summary>
        /// <param name="ilLadderPouController">Il/Ladder Pou Controller</param>
        public void ValidateUdfPouController(IlLadderController ilLadderPouController)
        {
            // Only user-function POU controllers are checked; for any other controller the method
            // returns without touching existing messages.
            var udfPouController = ilLadderPouController as UserFunctionPouController;
            if (udfPouController != null)
            {
                // Remove Pou messages
                _debugMessageService.RemovePouMessages(ilLadderPouController.Pou, Controllers.ModuleProgramWorkspace.Debug.MessageSource.UdfPouConsistency);

                // Get list of UDFB objects not used in UDF Pou
                List<string> notUsedUdfbObjects = GetUdfbUnusedAddresses(udfPouController, new List<Guid>());

                // Old UdfPouConsistency messages are removed first, so a POU whose objects are all
                // used ends up with no warning; otherwise a single warning lists every unused
                // address, e.g. two unused objects shown as A and B give one message containing
                // "A, B".
                if (notUsedUdfbObjects.Any())
                {
                    string message = string.Format(LocalizationResources.UdfObjectsNotUsedInProgramError, string.Join(", ", notUsedUdfbObjects));
                    DebugMessageViewModel debugMessage = new DebugMessageViewModel(new DebugMessageViewModelBase(message, "0", MessageLevel.Warning, Controllers.ModuleProgramWorkspace.Debug.MessageSource.UdfPouConsistency, false), udfPouController);
                    _debugMessageService.AddPouMessage(debugMessage, udfPouController.Pou);
                }
            }
        }

        /// <summary>
        /// Gets unused udfb addresses
        /// </summary>
        /// <param name="userFunctionPouController">The user function pou controller</param>
        /// <param name="exludedRungIds">The rung to exclude from program</param>
        /// <returns>A list of unused addresses</returns>
        public List<string> GetUdfbUnusedAddresses(UserFunctionPouController userFunctionPouController, IEnumerable<Guid> exludedRungIds)
        {
            // The result holds DisplayedAddress values, while matching below is done on Address.
            List<string> notUsedUdfObjects = new List<string>();

            // Get program instruction as Plc object list
            IEnumerable<string> ilLadderControllerDescriptors = ProgramController.GetIlLadderControllerDescriptors(userFunctionPouController, exludedRungIds);
            // Select is lazy, so this sequence is evaluated again on each Any call in the loop;
            // descriptors that resolve to null are skipped by the null check.
            IEnumerable<BasePlcObject> plcObjects = ilLadderControllerDescriptors.Select(d => _projectContext.PlcObjects.GetPlcObject(d, false, true));

            foreach (UserFunctionObject udfObject in userFunctionPouController.Pou.UserFunctionObjects)
            {
                // An object counts as used when any resolved instruction object shares its
                // Address; if no instructions remain, every declared object is returned.
                if (!plcObjects.Any(plc => plc != null && plc.Address == udfObject.Address))
                {
                    notUsedUdfObjects.Add(udfObject.DisplayedAddress);
                }
            }

            return notUsedUdfObjects;
        }

        /// <summary>
        /// <see cref="IProgramValidationService.GetUdfbUnusedAddresses(UserFunctionPouController, IEnumerable{string})"/>
        /// </summary>
        public List<string> GetUdfbUnusedAddresses(UserFunctionPouController userFunctionPouController, IEnumerable<string> usedUdfbInstances)
        {
            // A null controller gives an empty list instead of an exception. usedUdfbInstances is
            // compared with displayed addresses, e.g. unused {A, B} with used {B} gives {A}.
            if (userFunctionPouController == null)
            {
                return new List<string>();
            }

            return GetUdfbUnusedAddresses(userFunctionPouController, new List<Guid>()).Where(a => !usedUdfbInstances.Contains(a)).ToList();
        }

        /// <summary>
        /// Gets unused udfb addresses
        /// </summary>
        /// <param name="modifiedRung">The modified rung</param>
        /// <param name="deletedInstr">The deleted instruction</param>
        /// <param name="newInstr">The new instruction</param>
        /// <returns>A list of unused addresses</returns>
        public List<string> GetUdfbUnusedAddresses(RungController modifiedRung, List<string> deletedInstr, List<string> newInstr)
        {
            // Reports only the objects that this particular edit makes unused, not every unused
            // object of the POU.
            List<string> result = new List<string>();

            // Rungs outside a user-function POU give an empty list.
            UserFunctionPouController userFunctionPouController = modifiedRung.PouController as UserFunctionPouController;
            if (userFunctionPouController != null)
            {
                List<BasePlcObject> deleteObject = new List<BasePlcObject>();
                List<BasePlcObject> newObject = new List<BasePlcObject>();

                foreach (string deletedInstruction in deletedInstr)
                {
                    // Each instruction line is split on spaces with empty pieces dropped, and the
                    // tokens are resolved against this rung by MonitoringHelper to collect the
                    // objects the deleted and new lines refer to.
                    string[] symbols = deletedInstruction.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    deleteObject.AddRange(MonitoringHelper.GetMonitoredObjects(symbols, modifiedRung, false, true, false).Select(vm => vm.BaseObject));
                }

                foreach (string newInstruction in newInstr)
                {
                    string[] symbols = newInstruction.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    newObject.AddRange(MonitoringHelper.GetMonitoredObjects(symbols, modifiedRung, false, true, false).Select(vm => vm.BaseObject));
                }

                // The modified rung's id is passed as excluded, so this list also holds objects
                // that only that rung references.
                List<string> notUsedUdfObjects = GetUdfbUnusedAddresses(userFunctionPouController, new List<Guid> { modifiedRung.Entity.Id });

                IEnumerable<string> ilLadderControllerDescriptors = ProgramController.GetAllRungControllerDescriptors(modifiedRung, true);
                // OfType keeps only UserFunctionObject instances, which also drops null lookups.
                IEnumerable<UserFunctionObject> udfObjects = ilLadderControllerDescriptors.Select(d => _projectContext.PlcObjects.GetPlcObject(d, false, true)).OfType<UserFunctionObject>();

                foreach (string unusedAddress in notUsedUdfObjects)
                {
                    IEnumerable<UserFunctionObject> plcBaseObjects = udfObjects.Where(obj => obj.DisplayedAddress.Equals(unusedAddress));
                    // An address is kept only when exactly one object has that displayed address,
                    // that object appeared in a deleted line, and it does not reappear in a new
                    // line. Deleting the only use of A reports A; moving A into a new line
                    // suppresses it.
                    if (plcBaseObjects.Count() == 1 && deleteObject.Contains(plcBaseObjects.Single()) && !newObject.Contains(plcBaseObjects.Single()))
                    {
                        result.Add(unusedAddress);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the new LD/FBD instruction list from an IL program conversion.
        /// </summary>
        /// <param name="rung">The current rung</param>
        /// <param name="conversionResult">The IL conversion result.</param>
        /// <returns>The new LD/FBD instruction list</returns>
        public List<LadderInstruction> GetNewIlProgram(RungController rung, ILConversionResult conversionResult)
        {
            // ToList makes a new list, so inserting the label does not change
            // conversionResult.Instructions.
            List<LadderInstruction> result = conversionResult.Instructions.ToList();

            if (string.IsNullOrEmpty(rung.Label) == false)
            {
                string label = rung.Label;
                // Only labels starting with "%L" (ordinal, case-sensitive) get
                // ConversionConstants.Colon appended; other labels, such as the "=*=" or "-*-"
                // forms, are inserted unchanged.
                if (rung.Label.StartsWith("%L", StringComparison.Ordinal))
                {
                    label += ConversionConstants.Colon;
                }

                // The label goes first because GetIlInstructionList treats the first line as the
                // label.
                result.Insert(0, new LadderInstruction(label, true));
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Gets the IL instruction list of the rung
        /// </summary>
        /// <param name="rungController">The rung controller</param>
        /// <param name="updateLabel">If true label is updated</param>
        /// <returns>The new IL list</returns>
        public List<string> GetIlInstructionList(IRungController rungController, bool updateLabel)
        {
            // A first line counts as a label when, after trimming, it starts with "%L", "=*=" or
            // "-*-", ignoring case.
            List<string> result = rungController.Entity.InstructionLines.Select(e => e.InstructionLine).ToList();

            // Update label
            if (result.Any()
                && (result[0].Trim().StartsWith("%L", StringComparison.OrdinalIgnoreCase)
                    || result[0].Trim().StartsWith("=*=", StringComparison.OrdinalIgnoreCase)
                    || result[0].Trim().StartsWith("-*-", StringComparison.OrdinalIgnoreCase)))
            {
                if (updateLabel)
                {
                    // Every ConversionConstants.Colon is removed before trimming, so a "%L" label
                    // stored by GetNewIlProgram with its colon comes back as the bare label.
                    rungController.Label = result[0].Replace(ConversionConstants.Colon, string.Empty).Trim();
                }

                // The label line is removed whether or not updateLabel is set, so callers always
                // get instructions only.
                result.RemoveAt(0);
            }
            else
            {
                if (updateLabel)
                {
                    // No label line means the rung's label is cleared when updating.
                    rungController.Label = string.Empty;
                }
            }

            return result;
        }

        // IL Program
        #region IL Program

        /// <summary>
        /// Builds the ladder program stored in the rung
        /// </summary>
        /// <param name="rung">Rung controller</param>
        /// <param name="notifyErrors">Notify errors</param>
        /// <param name="forceIncreaseColumn">Force column increase</param>
        /// <returns>True if the building is successful, false otherwise</returns>
        public bool BuildLadderProgram(RungController rung, bool notifyErrors = true, bool forceIncreaseColumn = false)
        {
            // This early return happens before the translation bracket opens, so no
            // EndTranslationFromIl is needed on this path.
            if ((rung == null) || (rung.PouController.Pou == null))
            {
                return false;
            }

            // Desactivate next translations lang
            var languageConverter = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IRisingFallingHandler>();
            // Paired with EndTranslationFromIl just before the return; both branches below reach
            // it.
            languageConverter.BeginTranslationFromIl();

            // Get the instruction list
            List<string> instList = GetIlInstructionList(rung, true);

            // Convert
            LadderConversionResult result = ProgramConverter.ConvertILToLadder(instList, rung.PouController.Pou.ColumnCount, false, rung);
            bool validateResult = result.Success;

            // Widening is only considered when errors are notified or widening is forced. Clearing
            // notifyErrors stops a later conversion-error dialog because a column message or
            // prompt has already been handled.
            if (result.NeedExtraColumn && (notifyErrors || forceIncreaseColumn))
            {
                notifyErrors = false;

                // More than 30 columns is refused: validateResult keeps result.Success, and an
                // error dialog appears only when widening was not forced.
                if (result.MinColumnNeeded > 30)
                {
                    if (forceIncreaseColumn == false)
                    {
                        string remark = JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources.dlgRemarkTitle;
                        rung.AttachedView.ShowError(JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources.dlgNotEnoughColumnForConversion, remark);
                    }
                }
                else
                {
                    // Forced widening skips the confirmation prompt.
                    bool confirmIncrease = forceIncreaseColumn;
                    if (confirmIncrease == false)
                    {
                        confirmIncrease = rung.PouController.AttachedView.ConfirmIncreaseColumnCountForConversion(result.MinColumnNeeded);
                    }

                    if (confirmIncrease)
                    {
                        // Set true regardless of result.Success, so the ladder entities from this
                        // conversion are applied after widening.
                        validateResult = true;

                        // E.g. a POU of 11 columns and a conversion needing 14: extraColsN is 3,
                        // the POU becomes 14 wide, and each rung listed by the POU controller gets
                        // 3 columns added so all rungs keep the same width.
                        int extraColsN = result.MinColumnNeeded - rung.PouController.Pou.ColumnCount;
                        rung.PouController.Pou.ColumnCount = result.MinColumnNeeded;

                        foreach (RungController controller in rung.PouController.Rungs)
                        {
                            controller.AddExtraColumn(extraColsN);
                        }
                    }
                    else
                    {
                        validateResult = false;
                    }
                }
            }

            // The new program is stored in rung entity
            if (validateResult)
            {
                // The wait cursor and _buildingProgram cover the rebuild; the ladder is cleared
                // and then refilled from the conversion's entities.
                SECursor.OverrideCursor = Cursors.Wait;
                _buildingProgram = true;
                rung.ClearLadder(true);
                rung.UpdateLadder(result.LadderEntities);

                // Every connection is updated before any StoreInitialConnection call, so the
                // stored snapshot includes DownConnected flags that later elements set on their
                // neighbours.
                foreach (LadderElementViewModel item in rung.LadderElements)
                {
                    UpdateNeighbourConnection(rung.LadderElements, item);
                }

                foreach (LadderElementViewModel element in rung.LadderElements)
                {
                    element.StoreInitialConnection();
                }

                _buildingProgram = false;

                // Clear old errors
                _debugMessageService.RemoveRungMessages(rung, Controllers.ModuleProgramWorkspace.Debug.MessageSource.InstructionsList);
                // Only InstructionsList messages are cleared before the ladder rung is validated
                // again.
                ValidateLadderRung(rung);

                SECursor.OverrideCursor = null;
            }
            else
            {
                // Clear old errors
                _debugMessageService.RemoveRungMessages(rung, Controllers.ModuleProgramWorkspace.Debug.MessageSource.Conversion);
                // On failure, Conversion and RungConsistency messages are replaced by this
                // conversion's errors.
                _debugMessageService.RemoveRungMessages(rung, Controllers.ModuleProgramWorkspace.Debug.MessageSource.RungConsistency);

                // Adjust instruction line. Spacial case if the rung has a label to increment instruction line numbers
                foreach (var item in result.Errors)
                {
                    if (!string.IsNullOrEmpty(rung.Label) && item.InstructionLine >= 0)
                    {
                        item.InstructionLine += 1;
                    }

                    _debugMessageService.AddRungMessage(rung, item);
                }

                // Skipped when a column dialog was already shown (notifyErrors cleared) or the
                // rung has no view.
                if (notifyErrors && rung.AttachedView != null)
                {
                    // Build cannot be done
                    rung.AttachedView.NotifyConversionErrors(result.Errors);
                }
            }

            // Active next translations lang
            languageConverter.EndTranslationFromIl();

            // True when conversion succeeded or the user confirmed widening.
            return validateResult;
        }

        /// <summary>
        /// Updates the neighbours connections
        /// </summary>
        /// <param name="elements">The elements which will be validated</param>
        /// <param name="item">The cell content</param>
        private static void UpdateNeighbourConnection(LadderElementsCollection elements, LadderElementViewModel item)
        {
            // Only up-connected elements link upward: the matched elements are in the row above
            // with the same right edge, e.g. an item at column 4 of width 1 matches elements above
            // where Column + Width is 5.
            int row = item.Row;
            int column = item.Column;

            if (item.IsUpConnected)
            {
                foreach (var upper in elements.Where(e => e.Row == row - 1 && e.Column + e.Width == column + item.Width))
                {
                    // A comparator above gets no flag itself; comparators one row up at column − 1
                    // get DownConnected instead. An instruction above is flagged directly. Either
                    // way ValidateConnections(item) runs once per matched upper element.
                    if (upper.ElementType == ProgramElementTypes.ElementComparator)
                    {
                        foreach (var lower in elements.Where(e => e.Row == row - 1 && e.Column == column - 1 && e.IsComparator))
                        {
                            lower.Connections |= Connections.DownConnected;
                        }

                        elements.ValidateConnections(item);
                    }
                    else
                    {
                        //// Upper is an instruction
                        upper.Connections |= Connections.DownConnected;
                        elements.ValidateConnections(item);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the IL program from the ladder one
        /// </summary>
        /// <param name="rung">Rung controller</param>
        /// <param name="buildContext">If true, IL program is not stored in rung entity</param>
        /// <param name="notifyErrors">Notify errors</param>
        /// <returns>True if the building is successful, false otherwise</returns>
        public bool BuildILProgram(RungController rung, bool buildContext = false, bool notifyErrors = true)
        {
            // Null rungs or rungs with CanConvert false return false before any messages are
            // cleared.
            if (rung == null || rung.CanConvert == false)
            {
                return false;
            }

            _debugMessageService.RemoveRungMessages(rung, Controllers.ModuleProgramWorkspace.Debug.MessageSource.Conversion);

            // Converts a copied list of ladder elements using the POU controller's column count.
            ILConversionResult result = ProgramConverter.ConvertLadderToIL(rung.LadderElements.ToList(), rung.PouController.ColumnCount, rung, true, true);
            bool success = result.Success;
            if (success)
            {
                // Warnings block the build only when shown and declined: in build context or
                // without notification they are ignored and the IL is still stored. success then
                // takes the user's answer to the first warning.
                if (result.Warnings.Any() && !buildContext)
                {
                    if (notifyErrors && rung.AttachedView != null)
                    {
                        success = rung.AttachedView.NotifyConversionWarning(result.Warnings[0].Message);
                    }
                }

                if (success)
                {
                    SECursor.OverrideCursor = Cursors.Wait;
                    // Dirty tracking is suspended by a stacked deactivation while instructions are
                    // replaced and restored right after, so the two calls must stay paired.
                    _dirtyService.StackDeactivation(false);

                    // The new program is stored in rung entity
                    IEnumerable<string> rungEntities = from i in GetNewIlProgram(rung, result) select i.Instruction;
                    rung.UpdateInstructions(rungEntities.ToList(), true, true);

                    _dirtyService.UnStackDeactivation(false);

                    // In build context the IL is stored, but messages and IL validation are left
                    // as they are.
                    if (!buildContext)
                    {
                        // Clear old errors
                        _debugMessageService.RemoveRungMessages(rung, Controllers.ModuleProgramWorkspace.Debug.MessageSource.ElementValidation);
                        _debugMessageService.RemoveRungMessages(rung, Controllers.ModuleProgramWorkspace.Debug.MessageSource.RungConsistency);

                        ValidateIlProgram(rung, false);
                    }

                    SECursor.OverrideCursor = null;
                }
                else
                {
                    // Declined warnings are recorded on the rung, and the rung's IL is left
                    // unchanged.
                    _debugMessageService.AddRungMessage(rung, result.Warnings);
                }
            }
            else
            {
                // Errors are always recorded; a dialog appears only outside build context, with
                // notification enabled and a view attached.
                _debugMessageService.AddRungMessage(rung, result.Errors);

                if (!buildContext && notifyErrors)
                {
                    if (rung.AttachedView != null)
                    {
                        rung.AttachedView.NotifyConversionErrors(result.Errors);
                    }
                }
            }

            return success;
        }

        #endregion

        #endregion
    }
}
