/*
 * Checks ladder jump or call targets, element descriptors, symbols, comments and IL instruction
 * lines, and writes each result back onto the view model being edited. Each check reads the shared
 * PLC object table through SoMachineBasicContext and fetches other services through the service
 * locator. Descriptor, symbol and instruction checks return early while validation is disabled or
 * suspended by the user, setting _needToValidateLater so a later pass can catch up. Symbol and
 * descriptor checks can create a new address-to-symbol association after the user confirms it, and
 * then trigger a program-wide symbol revalidation. Jump or call and instruction checks finish by
 * updating the usages service with what the element now refers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        /// <summary>
        /// Validate the jump and call instruction
        /// </summary>
        public void ValidateJumpOrCall(Entities.Program.Pou.IlLadder.RungEntity rungEntity,
            Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels.LadderJumpOrCallViewModel jumpOrCallViewModel,
            bool useSymbol = false)
        {
            // Clear the previous targets first, so that any outcome other than a match leaves no
            // stale subroutine or rung reference on the view model.
            jumpOrCallViewModel.CalledSubRoutine = null;
            jumpOrCallViewModel.LabeledRung = null;

            // A jump or call inside a user function POU is rejected before the descriptor is even
            // looked at.
            if (jumpOrCallViewModel.ParentRung.PouController is Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction.UserFunctionPouController)
            {
                jumpOrCallViewModel.ValidationState =  ProgramValidation.Enums.JumpOrCallValidationState.SubroutineUsingInUdfPou;
            }
            else if (string.IsNullOrEmpty(jumpOrCallViewModel.Descriptor))
            {
                // An empty descriptor means the user has not yet typed a label or subroutine name.
                jumpOrCallViewModel.ValidationState = ProgramValidation.Enums.JumpOrCallValidationState.MissingLabelOrSubroutine;
            }
            else
            {
                // The workspace controller is resolved on each call; its PouControllers list is
                // the source for both subroutine and label lookups.
                var programWorkspaceCtrl = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Controllers.ModuleProgramWorkspace.IProgramWorkspaceController>();

                //first search in the Subroutine of the pous
                var pouControllers = programWorkspaceCtrl.PouControllers;
                // Only POUs whose entity is a Subroutine, including the periodic and event kinds
                // tested below, can be call targets.
                var subRoutineControllers = pouControllers.Where(p => p.Pou is Entities.Program.Pou.Subroutine);
                // The descriptor is compared, ignoring case, with "SR" followed by the subroutine
                // number; for example a descriptor of "sr3" matches a subroutine whose Number is
                // 3.
                var calledSubRoutine = subRoutineControllers.FirstOrDefault(s => string.Equals("SR" + ((Entities.Program.Pou.Subroutine)s.Pou).Number, jumpOrCallViewModel.Descriptor, StringComparison.OrdinalIgnoreCase));
                if (calledSubRoutine != null)
                {
                    // The target is recorded even when a later check marks the call as invalid.
                    jumpOrCallViewModel.CalledSubRoutine = calledSubRoutine.PouViewModel as Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder.IlLadderPouViewModel;
                    // Null when the rung with this jump or call belongs to a POU that is not a
                    // subroutine.
                    var parentSbr = jumpOrCallViewModel.ParentRung.PouController.Pou as Entities.Program.Pou.Subroutine;
                    // Periodic and event POUs are subroutines too, but they cannot be called from
                    // a rung.
                    if (calledSubRoutine.Pou is Entities.Program.Pou.PeriodicPou || calledSubRoutine.Pou is Entities.Program.Pou.EventPou)
                    {
                        jumpOrCallViewModel.ValidationState = ProgramValidation.Enums.JumpOrCallValidationState.SubroutineAlreadyUsed;
                    }
                    else if (parentSbr != null && !(parentSbr is Entities.Program.Pou.PeriodicPou))
                    {
                        // A call from inside a subroutine is nested, unless the calling subroutine
                        // is itself a periodic POU.
                        jumpOrCallViewModel.ValidationState = ProgramValidation.Enums.JumpOrCallValidationState.NestedSubroutine;
                    }
                    else if (jumpOrCallViewModel.ElementType == Entities.Program.ProgramElementTypes.JUMPCN)
                    {
                        // A conditional jump (JUMPCN) element may not target a subroutine; only
                        // labels are allowed there.
                        jumpOrCallViewModel.ValidationState = ProgramValidation.Enums.JumpOrCallValidationState.SubroutineInJumpcn;
                    }
                    else
                    {
                        //all okay
                        jumpOrCallViewModel.ValidationState = ProgramValidation.Enums.JumpOrCallValidationState.Valid;
                    }
                }
                else
                {
                    // No subroutine matched, so the descriptor is treated as a label; labelFound
                    // records whether any rung in any POU carried it.
                    var labelFound = false;
                    //search label in ladder the subroutines
                    foreach (var pouCtrl in pouControllers)
                    {
                        // Ladder POUs are searched directly through their rungs.
                        var ldPouCtrl = pouCtrl as Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder.IlLadderController;
                        if (ldPouCtrl != null)
                        {
                            foreach (var rungCtrl in ldPouCtrl.Rungs)
                            {
                                // A rung label only counts when it starts with "%L" and equals the
                                // descriptor, ignoring case.
                                if (!string.IsNullOrEmpty(rungCtrl.Entity.Label) &&
                                    rungCtrl.Entity.Label.StartsWith("%L") &&
                                    rungCtrl.Entity.Label.Equals(jumpOrCallViewModel.Descriptor, StringComparison.OrdinalIgnoreCase))
                                {
                                    labelFound = true;
                                    jumpOrCallViewModel.LabeledRung = rungCtrl;
                                    jumpOrCallViewModel.ValidationState = ProgramValidation.Enums.JumpOrCallValidationState.Valid;
                                    break;
                                }
                            }
                            // The break above leaves only the rung loop; this skips the Grafcet
                            // test for a ladder POU and moves on to the next POU.
                            continue;
                        }

                        // Grafcet POUs are searched through their element controllers, and only
                        // elements that are ladder controllers have rungs to inspect.
                        var gfPouCtrl = pouCtrl as Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet.GrafcetController;
                        if (gfPouCtrl != null)
                        {
                            foreach (var elementCtrl in gfPouCtrl.GrafcetElementControllers)
                            {
                                var lgPouCtrl = elementCtrl as Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder.IlLadderController;
                                if (lgPouCtrl != null)
                                {
                                    foreach (var rungCtrl in lgPouCtrl.Rungs)
                                    {
                                        if (!string.IsNullOrEmpty(rungCtrl.Entity.Label) &&
                                            rungCtrl.Entity.Label.StartsWith("%L") &&
                                            rungCtrl.Entity.Label.Equals(jumpOrCallViewModel.Descriptor, StringComparison.OrdinalIgnoreCase))
                                        {
                                            labelFound = true;
                                            jumpOrCallViewModel.LabeledRung = rungCtrl;
                                            jumpOrCallViewModel.ValidationState = ProgramValidation.Enums.JumpOrCallValidationState.Valid;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // When no rung anywhere matched, the state becomes
                    // InexistantLabelOrSubroutine.
                    if (!labelFound)
                    {
                        jumpOrCallViewModel.ValidationState = ProgramValidation.Enums.JumpOrCallValidationState.InexistantLabelOrSubroutine;
                    }
                }
            }

            // Only a valid jump or call registers its descriptor as a usage; every other state
            // passes an empty list, which records no usage for this element.
            if (jumpOrCallViewModel.ValidationState == ProgramValidation.Enums.JumpOrCallValidationState.Valid)
            {
                Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Services.Usages.IProgramUsagesService>()
                    .UpdateLadderJumpOrCallViewModelUsages(jumpOrCallViewModel, new List<string>() { jumpOrCallViewModel.Descriptor });
            }
            else
            {
                Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Services.Usages.IProgramUsagesService>()
                    .UpdateLadderJumpOrCallViewModelUsages(jumpOrCallViewModel, new List<string>());
            }
        }

        /// <summary>
        /// Validate descriptor of the item and update the row of data view accordingly
        /// </summary>
        public void ValidateDescriptor(Controllers.ModuleProgramWorkspace.RungController rungController,
            Controllers.ModuleProgramWorkspace.Ladder.ViewModels.DeviceBasedLadderElementViewModel item)
        {
            // While validation is off, the item is shown as valid and the flag records that this
            // check still has to run.
            if (DisableValidation || UserSuspendValidation)
            {
                item.ValidationState = ProgramValidation.Enums.DeviceBasedLadderElementValidationStates.Valid;
                this._needToValidateLater = true;
                return;
            }
            
            // A check that actually runs clears the pending flag.
            this._needToValidateLater = false;
            // A lone "%" is treated like an empty descriptor: the symbol, base object and
            // additional object are cleared as well.
            if (string.IsNullOrEmpty(item.Descriptor) || string.Equals(item.Descriptor, "%"))
            {
                item.Symbol = string.Empty;
                item.ValidationState = ProgramValidation.Enums.DeviceBasedLadderElementValidationStates.MissingDescriptor;
                item.BaseObject = null;
                item.AdditionalObject = null;
                return;
            }

            // Without a POU controller the default relation object is used for the format
            // conversion.
            var curPouRelation = new ProgramValidation.UserFunctionObjectsRelations.UserFunctionPouRelation();
            if (rungController.PouController != null)
            {
                curPouRelation = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ProgramValidation.UserFunctionObjectsRelations.IUserFunctionObjectsRelation>()
                    .GetCurrentPouRelations(rungController.PouController.Pou.Id, false);
            }
            // The typed descriptor is converted to its internal form using the current POU
            // relations, and all lookups on the PLC object table below use that internal form.
            var internalDescriptor = ProgramValidation.InstructionValidator.UserToInternalUdfFormat(item.Descriptor, curPouRelation, true);

            bool isError;
            // The isError output is not read here; only whether the address exists matters.
            var isExistingDescriptor = Entities.SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(internalDescriptor, out isError);
            var obj = Entities.SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(internalDescriptor, false, true);
            // Rising and falling edge items skip the existence test and go on to the remaining
            // checks.
            if (!isExistingDescriptor && !item.IsRisingFalling)
            {
                item.ValidationState = ProgramValidation.Enums.DeviceBasedLadderElementValidationStates.InexistantDescriptor;
                item.BaseObject = null;
                item.AdditionalObject = null;
                item.Symbol = string.Empty;
            }
            else if (obj != null && ProgramValidation.ValidationService.IsLocalFbBoolean(obj, internalDescriptor))
            {
                // Each rejected case below clears the base object, additional object and symbol,
                // so nothing from an earlier valid state stays attached to the item.
                item.ValidationState = ProgramValidation.Enums.DeviceBasedLadderElementValidationStates.ExtentionWithIndexedFunctionBlockDetected;
                item.BaseObject = null;
                item.AdditionalObject = null;
                item.Symbol = string.Empty;
            }
            else if (obj != null && ProgramValidation.ValidationService.IsUsedInLocalFb(obj))
            {
                // An object used as a local function block instance cannot be referenced by this
                // element.
                item.ValidationState = ProgramValidation.Enums.DeviceBasedLadderElementValidationStates.FunctionBlockUsedAsLocalFbInstance;
                item.BaseObject = null;
                item.AdditionalObject = null;
                item.Symbol = string.Empty;
            }
            else
            {
                // get the comment attached to the internal descriptor
                item.Comment = Entities.SoMachineBasicContext.Instance.PlcObjects.GetComment(internalDescriptor);  
                // The symbol already linked to the internal descriptor, if any, takes priority
                // over whatever the user typed.
                var symbolFound = Entities.SoMachineBasicContext.Instance.PlcObjects.GetSymbol(internalDescriptor);
                // For an obsolete item the stored symbol is copied even when it is empty.
                if (!string.IsNullOrEmpty(symbolFound) || item.IsObsolete)
                {
                    //if we have already a symbol, display it
                    item.Symbol = symbolFound;
                }
                else if (!string.IsNullOrEmpty(item.Symbol))
                {
                    // A typed symbol that already belongs to another address is discarded instead
                    // of being re-linked.
                    if (Entities.SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(item.Symbol))
                    {
                        //if the symbol already exist and no link to the address set its value to empty
                        item.Symbol = string.Empty;
                    }
                    else if (!rungController.ApplicationContext.CanEditMetadataObject)
                    {
                        // Creating a symbol needs metadata edit rights; without them the typed
                        // symbol is dropped, and a message is shown only when a view is attached.
                        if (rungController.AttachedView != null)
                        {
                            rungController.AttachedView.DisplayMessage(Resources.LocalizationResources.CannotCreateSymbolOnline);
                        }
                        item.Symbol = string.Empty;
                    }
                    else
                    {
                        //remove the instruction format when creating the new allocation
                        var newInternalDescriptor = item.Descriptor;
                        // When both strings end with the same part after one ".", the suffix is
                        // removed from both; for example symbol "Valve.Q" with descriptor "%A1.Q"
                        // gives the pair "%A1" and "Valve".
                        var symbol = item.Symbol;
                        var formatedDescriptorParts = symbol.Split(new string[] { "." }, StringSplitOptions.None);
                        var formatedAddressParts = newInternalDescriptor.Split(new string[] { "." }, StringSplitOptions.None);
                        // Both splits must give exactly two parts with equal second parts,
                        // ignoring case; any other shape leaves the strings unchanged.
                        if (formatedDescriptorParts.Length == 2 && formatedAddressParts.Length == 2
                            && string.Equals(formatedDescriptorParts[1], formatedAddressParts[1], StringComparison.OrdinalIgnoreCase))
                        {
                            newInternalDescriptor = formatedAddressParts[0];
                            symbol = formatedDescriptorParts[0];
                        }
                        else if (symbol.Contains(":X") && newInternalDescriptor.Contains(":X"))
                        {
                            // The same stripping is done for a ":X" bit suffix; for example
                            // "Speed:X3" with "%B5:X3" gives "%B5" and "Speed".
                            formatedAddressParts = newInternalDescriptor.Split(new string[] { ":X" }, StringSplitOptions.None);
                            formatedDescriptorParts = symbol.Split(new string[] { ":X" }, StringSplitOptions.None);
                            if (formatedDescriptorParts.Length == 2 && formatedAddressParts.Length == 2
                            && string.Equals(formatedAddressParts[1], formatedDescriptorParts[1], StringComparison.OrdinalIgnoreCase))
                            {
                                newInternalDescriptor = formatedAddressParts[0];
                                symbol = formatedDescriptorParts[0];
                            }
                        }

                        //create the new allocation
                        var isCreated = false;
                        // The association is created only when a view is attached and the user
                        // confirms it; with no view the typed symbol is always cleared.
                        if (rungController.AttachedView != null && rungController.AttachedView.AskCreateAssociation(newInternalDescriptor, symbol))
                        {
                            isCreated = Entities.SoMachineBasicContext.Instance.PlcObjects.Associate(newInternalDescriptor, symbol, item.Comment);
                        }
                        // A refused or failed association drops the typed symbol so the item does
                        // not show an unlinked name.
                        if (!isCreated)
                        {
                            item.Symbol = string.Empty;
                        }
                        else
                        {
                            //reload symbols
                            ValidationProgram(Controllers.ModuleProgramWorkspace.ValidationTypes.Symbol);
                        }
                    }
                }
                
                // Consistency is checked for every descriptor that passed the checks above,
                // whether or not a symbol was created.
                this.ValidateConsistency(item, rungController);
            }
        }

        /// <summary>
        /// Validate symbol and update the row of data view accordingly
        /// </summary>
        public void ValidateSymbol(Controllers.ModuleProgramWorkspace.RungController rungController, Controllers.ModuleProgramWorkspace.Ladder.ViewModels.DeviceBasedLadderElementViewModel item)
        {
            // Unlike ValidateDescriptor, the suspended path leaves the validation state untouched.
            if (DisableValidation || UserSuspendValidation)
            {
                this._needToValidateLater = true;
                return;
            }
            
            this._needToValidateLater = false;
            
            var curPouRelation = new ProgramValidation.UserFunctionObjectsRelations.UserFunctionPouRelation();
            if (rungController.PouController != null)
            {
                curPouRelation = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ProgramValidation.UserFunctionObjectsRelations.IUserFunctionObjectsRelation>()
                    .GetCurrentPouRelations(rungController.PouController.Pou.Id, false);
            }
            // Computed as in ValidateDescriptor; this internal form is used for the address lookup
            // and for the symbolization checks below.
            var internalDescriptor = ProgramValidation.InstructionValidator.UserToInternalUdfFormat(item.Descriptor, curPouRelation, true);

            // The existing symbol is looked up with the descriptor as typed, not with its internal
            // form.
            var existingAssociatedSymbol = Entities.SoMachineBasicContext.Instance.PlcObjects.GetSymbol(item.Descriptor);
            // Clearing the symbol of an element that had one also clears its descriptor, leaving
            // the element with MissingDescriptor; if there was no symbol before, nothing changes.
            if (string.IsNullOrEmpty(item.Symbol))
            {
                if (!string.IsNullOrEmpty(existingAssociatedSymbol))
                {
                    item.Descriptor = string.Empty;
                    item.ValidationState = ProgramValidation.Enums.DeviceBasedLadderElementValidationStates.MissingDescriptor;
                    item.BaseObject = null;
                    item.AdditionalObject = null;
                }
            }
            else
            {
                var isExtraction = false;
                var isBitExtraction = false;
                var isMemoryBitIndex = false;
                string[] array = null;
                // isSymbolValid is true when the helper rejects the syntax of the symbol as a
                // whole, which is the case that sends the symbol to the split forms below.
                var isSymbolValid = !Helpers.SymbolValidationHelper.IsValidSyntaxForSymbol(item.Symbol);
                // Keywords of the instruction language are never accepted as symbols.
                var isSymbolKeyword = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ProgramValidation.IInstructionValidatorManager>().IsKeyWord(item.Symbol);
                // A plain symbol passes when the helper accepts it, it is not a keyword and it has
                // at most 32 characters.
                var isValidSymbolSyntax = !isSymbolValid && !isSymbolKeyword && item.Symbol.Length <= 32;
                // A symbol rejected as a whole may still be a structured form: a base name with a
                // ":X" bit suffix, a "." member suffix or an "[index]".
                if (isSymbolValid && !isSymbolKeyword)
                {
                    // For a bit extraction such as "Word:X4" the split gives "Word" and "4".
                    if (item.Symbol.Contains(":X"))
                    {
                        array = item.Symbol.Split(new string[] { ":X" }, StringSplitOptions.None);
                        isBitExtraction = true;
                        // For a user function word parameter, a first part that itself holds "."
                        // is split again; for example "P.W:X2" becomes "P" and "W", and both
                        // extraction flags are then set.
                        if (Helpers.OperandTypeHelpers.ItsOperandType(item.Descriptor) ==
                            ProgramValidation.Enums.SimpleOperandType.UserFunctionParamWordBitExtraction && array != null)
                        {
                            if (array.Length == 2 && array[0].Contains("."))
                            {
                                array = array[0].Split(new string[] { "." }, StringSplitOptions.None);
                                isExtraction = true;
                            }
                        }
                    }
                    else if (Helpers.OperandTypeHelpers.IsFunctionBlock(item.Descriptor) || item.Symbol.Contains("."))
                    {
                        // A function block descriptor or any symbol with "." is split on the dot;
                        // for example "Timer.Q" gives "Timer" and "Q".
                        array = item.Symbol.Split(new string[] { "." }, StringSplitOptions.None);
                        isExtraction = true;
                    }
                    else if (Helpers.OperandTypeHelpers.ItsOperandType(item.Descriptor) == ProgramValidation.Enums.SimpleOperandType.MemoryBitIndex)
                    {
                        // Empty entries are removed so the closing bracket leaves no trailing
                        // part; for example "Flags[3]" gives "Flags" and "3".
                        array = item.Symbol.Split(new string[] {"[", "]"}, StringSplitOptions.RemoveEmptyEntries);
                        isMemoryBitIndex = true;
                    }
                    // The structured form passes only when the split gives exactly two parts and
                    // the base name matches the symbol pattern; a symbol none of the splits
                    // handled stays invalid.
                    isValidSymbolSyntax = array != null && array.Length == 2 && ProgramValidation.InstructionConstants.SymbolValidationRegExpr.IsMatch(array[0]);
                }
                // An invalid symbol resets the flags and, when a view is attached, reports either
                // the length limit or a bad syntax; the lookups below still run.
                if (!isValidSymbolSyntax)
                {
                    isBitExtraction = false;
                    isExtraction = false;
                    isMemoryBitIndex = false;
                    if (rungController.AttachedView != null)
                    {
                        // The length message is chosen only from the 32-character limit, even if
                        // the symbol is also a keyword.
                        if (item.Symbol.Length > 32)
                        {
                            rungController.AttachedView.NotifyTooLongSymbol(item.Symbol);
                        }
                        else
                        {
                            rungController.AttachedView.NotifyInvalidSymbol(item.Symbol);
                        }
                    }
                }
                bool isAllocated;
                // A symbol already defined in the table replaces the descriptor with its address,
                // whatever the user had typed.
                if (Entities.SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(item.Symbol))
                {
                    item.Descriptor = Entities.SoMachineBasicContext.Instance.PlcObjects.GetAddress(item.Symbol);
                    // Only the allocation output is used here, to choose between a consistency
                    // check and NonAllocatedDescriptor.
                    Entities.SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(item.Descriptor, out isAllocated);

                    if (isAllocated)
                    {
                        ValidateConsistency(item, rungController);
                    }
                    else
                    {
                        item.ValidationState = ProgramValidation.Enums.DeviceBasedLadderElementValidationStates.NonAllocatedDescriptor;
                    }
                }
                else if (Entities.SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(internalDescriptor, out isAllocated))
                {
                    // The descriptor exists but has no allocation; the state is set, yet
                    // symbolization below still proceeds.
                    if (!isAllocated)
                    {
                        item.ValidationState = ProgramValidation.Enums.DeviceBasedLadderElementValidationStates.NonAllocatedDescriptor;
                    }

                    // Some descriptors cannot carry a symbol; that case is handled in the last
                    // branch of this block.
                    if (Helpers.DescriptorValidationHelper.CanDescriptorBeSymbolized(internalDescriptor))
                    {
                        // A new symbol is created only when the address has none; otherwise the
                        // old one is restored further down.
                        if (string.IsNullOrEmpty(existingAssociatedSymbol))
                        {
                            // Without metadata edit rights the typed symbol is always dropped.
                            if (!rungController.ApplicationContext.CanEditMetadataObject)
                            {
                                if (rungController.AttachedView != null)
                                {
                                    rungController.AttachedView.DisplayMessage(Resources.LocalizationResources.CannotCreateSymbolOnline);
                                }
                                item.Symbol = string.Empty;
                            }
                            else
                            {
                                var newInternalDescriptor = item.Descriptor;
                                var newSymbol = item.Symbol;
                                var newComment = item.Comment;
                                // The suffix found on the symbol must also end the descriptor; for
                                // example symbol "Timer.Q" with descriptor "%C2.Q" yields the pair
                                // "%C2" and "Timer".
                                if (isExtraction)
                                {
                                    var formatedSymbolParts = newInternalDescriptor.Split(new string[] { "." }, StringSplitOptions.None);
                                    // A mismatched suffix, such as "Timer.Q" against "%C2.P",
                                    // marks the syntax invalid, so no association is offered.
                                    if (formatedSymbolParts.Length == 2 && string.Equals(formatedSymbolParts[1], array[1], StringComparison.OrdinalIgnoreCase))
                                    {
                                        newInternalDescriptor = formatedSymbolParts[0];
                                        newSymbol = array[0];
                                    }
                                    else
                                    {
                                        isValidSymbolSyntax = false;
                                    }
                                }
                                else if (isBitExtraction)
                                {
                                    // Same rule for a ":X" suffix, for example "Speed:X3" with
                                    // "%B5:X3".
                                    var formatedSymbolParts = newInternalDescriptor.Split(new string[] { ":X" }, StringSplitOptions.None);
                                    if (formatedSymbolParts.Length == 2 && string.Equals(formatedSymbolParts[1], array[1], StringComparison.OrdinalIgnoreCase))
                                    {
                                        newInternalDescriptor = formatedSymbolParts[0];
                                        newSymbol = array[0];
                                    }
                                    else
                                    {
                                        isValidSymbolSyntax = false;
                                    }
                                }

                                var isCreated = false;
                                // The user is asked only for a valid symbol with a view attached;
                                // in any other case isCreated stays false.
                                if (isValidSymbolSyntax && rungController.AttachedView != null && rungController.AttachedView.AskCreateAssociation(newInternalDescriptor, newSymbol))
                                {
                                    isCreated = Entities.SoMachineBasicContext.Instance.PlcObjects.Associate(newInternalDescriptor, newSymbol, newComment);
                                }
                                // After a new association, symbols are revalidated program-wide
                                // unless the address is itself a bit extraction, which instead
                                // triggers UpdateProgramValidation.
                                if (!isCreated)
                                {
                                    item.Symbol = string.Empty;
                                }
                                else if (!Helpers.OperandTypeHelpers.IsBitExtraction(newInternalDescriptor))
                                {
                                    ValidationProgram(Controllers.ModuleProgramWorkspace.ValidationTypes.Symbol);
                                }
                                else
                                {
                                    UpdateProgramValidation();
                                }
                            }
                        }
                        else
                        {
                            // The address already has a symbol; the user is warned when the new
                            // one was syntactically valid, and the old symbol is kept.
                            if (isValidSymbolSyntax && rungController.AttachedView != null)
                            {
                                rungController.AttachedView.NotifyIncorrectSymbol(item.Symbol);
                            }
                            //restore the previous symbol as no re-symbolization is possible
                            item.Symbol = existingAssociatedSymbol;
                        }
                    }
                    else
                    {
                        //Show error message: the symbol can not be symbolized
                        if (rungController.AttachedView != null)
                        {
                            // The message depends on whether the typed symbol resolves to an
                            // existing address: an unknown symbol or a descriptor that cannot be
                            // symbolized.
                            var symbolAddress = Entities.SoMachineBasicContext.Instance.PlcObjects.GetAddress(item.Symbol);
                            bool isSymbolAddressAllocated;
                            // Only the existence of that address matters; its allocation output is
                            // ignored.
                            if (!Entities.SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(symbolAddress, out isSymbolAddressAllocated))
                            {
                                rungController.AttachedView.DisplayMessage(string.Format(Resources.LocalizationResources.LadderInexistantSymbol, item.Symbol));
                            }
                            else
                            {
                                rungController.AttachedView.DisplayMessage(string.Format(Resources.LocalizationResources.InvalidAddress, internalDescriptor));
                            }
                            //restore the previous symbol as no symbolization is possible
                            item.Symbol = existingAssociatedSymbol;
                        }
                    }
                    // Runs for every descriptor that exists, including the unallocated and
                    // rejected-symbol cases above.
                    ValidateConsistency(item, rungController);
                }
                else if (Helpers.UserDataHelper.RetrieveLadderUseOnlySymbols())
                {
                    // When the user setting allows symbols alone in ladder, an unknown symbol is
                    // accepted without any address.
                    item.ValidationState = ProgramValidation.Enums.DeviceBasedLadderElementValidationStates.Valid;
                }
                else
                {
                    //As the symbol does not correspond to a device, it can not be link to a device [and if allowed by the user, a new descriptor comment is created]
                    if (isValidSymbolSyntax && !isExtraction && !isBitExtraction && !isMemoryBitIndex
                        && rungController.AttachedView != null)
                    {
                        // Only a plain valid symbol with a view attached reaches this point;
                        // without edit rights it is dropped with a message.
                        if (!rungController.ApplicationContext.CanEditMetadataObject)
                        {
                            rungController.AttachedView.DisplayMessage(Resources.LocalizationResources.CannotCreateSymbolOnline);
                            item.Symbol = string.Empty;
                        }
                        else
                        {
                            // The candidate addresses depend on the element kind; any other kind
                            // leaves the list null and no choice is offered.
                            IEnumerable<string> availableaddresses = null;
                            // Set and reset coils pass true, every other coil passes false.
                            if (item.IsCoil)
                            {
                                availableaddresses = Entities.SoMachineBasicContext.Instance.PlcObjects.GetCoilAvailableAddresses(
                                    item.ElementType == Entities.Program.ProgramElementTypes.COIL_SET || item.ElementType == Entities.Program.ProgramElementTypes.COIL_RESET);
                            }
                            else if (item.IsContact)
                            {
                                // Edge contacts (rising, falling and their inverse forms) pass
                                // true, every other contact passes false.
                                availableaddresses = Entities.SoMachineBasicContext.Instance.PlcObjects.GetContactAvailableAddresses(
                                    item.ElementType == Entities.Program.ProgramElementTypes.FALLING_CONTACT ||
                                    item.ElementType == Entities.Program.ProgramElementTypes.RISING_CONTACT ||
                                    item.ElementType == Entities.Program.ProgramElementTypes.INVERSE_FALLING_CONTACT ||
                                    item.ElementType == Entities.Program.ProgramElementTypes.INVERSE_RISING_CONTACT);
                            }
                            else if (item.IsFunctionBlock)
                            {
                                // Function blocks take their candidates from the parent user
                                // function block POU, the element type and the element name.
                                var parentPou = Helpers.LadderElementHelper.GetParentUfbPou(item);
                                availableaddresses =
                                    Entities.SoMachineBasicContext.Instance.PlcObjects.GetFunctionBlockAvailableAddresses(parentPou, item.ElementType, item.ElementName);
                            }
                            var newAddress = string.Empty;
                            if (availableaddresses != null)
                            {
                                // The user picks one address for the typed symbol; an empty answer
                                // means no choice was made.
                                newAddress = rungController.AttachedView.ChooseDescriptor(item.Symbol, availableaddresses);
                            }
                            // The chosen address becomes the descriptor and is associated with the
                            // symbol before the consistency check and the symbol revalidation.
                            if (!string.IsNullOrEmpty(newAddress))
                            {
                                item.Descriptor = newAddress;
                                Entities.SoMachineBasicContext.Instance.PlcObjects.Associate(item.Descriptor, item.Symbol, item.Comment);
                                ValidateConsistency(item, rungController);
                                ValidationProgram(Controllers.ModuleProgramWorkspace.ValidationTypes.Symbol);
                            }
                        }
                    }
                    // If no address was chosen and the descriptor is empty or "%", the unknown
                    // symbol is cleared and the element reports MissingDescriptor.
                    if (string.IsNullOrEmpty(item.Descriptor) || string.Equals(item.Descriptor, "%"))
                    {
                        item.Symbol = string.Empty;
                        item.ValidationState = ProgramValidation.Enums.DeviceBasedLadderElementValidationStates.MissingDescriptor;
                    }
                }
            }
        }

        /// <summary>
        /// Validate comment of the item and update the row of data view accordingly
        /// </summary>
        public void ValidateComment(Controllers.ModuleProgramWorkspace.RungController rungController,
            Controllers.ModuleProgramWorkspace.Ladder.ViewModels.DeviceBasedLadderElementViewModel item)
        {
            // Without a base object there is nothing to hold a comment, so an edit is ignored.
            if (item.BaseObject != null)
            {
                // A custom symbol for the descriptor, if any, holds the comment instead of the PLC
                // objects.
                var customSymbol = Entities.SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(item.Descriptor, true, false) as Entities.CustomSymbol;
                var comment = item.Comment;
                // The stored comment comes from the custom symbol first, then the additional
                // object, then the base object; the same order picks where an edit is written.
                var accessedComment = (customSymbol != null ? customSymbol.Comment :
                    (item.AdditionalObject == null ? item.BaseObject.Comment : item.AdditionalObject.Comment));
                // Nothing happens when the shown comment already equals the stored one.
                if (accessedComment != comment)
                {
                    // Online without edit rights, a message is shown whose wording depends on
                    // whether the base object's comment is empty.
                    if (rungController.AttachedView != null && !rungController.ApplicationContext.CanEditMetadataObject)
                    {
                        rungController.AttachedView.DisplayMessage(string.IsNullOrEmpty(item.BaseObject.Comment)
                            ? Resources.LocalizationResources.lblCanNotAddCommentOnline 
                            : Resources.LocalizationResources.lblCanNotModifyCommentOnline);
                        // The shown comment is reverted, so the rejected edit does not stay on
                        // screen.
                        item.Comment = customSymbol != null ? customSymbol.Comment : item.BaseObject.Comment;
                    }
                    else
                    {
                        // Otherwise the edited comment is written to the same object it was read
                        // from.
                        if (customSymbol == null)
                        {
                            if (item.AdditionalObject == null)
                            {
                                item.BaseObject.Comment = comment;
                            }
                            else
                            {
                                item.AdditionalObject.Comment = comment;
                            }
                        }
                        else
                        {
                            customSymbol.Comment = comment;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validate IL instruction line and update the row of data view accordingly
        /// </summary>
        public void ValidateInstruction(Controllers.ModuleProgramWorkspace.IRungController rungController, Controllers.ModuleProgramWorkspace.IL.InstructionLineViewModel instructionLine)
        {
            // As with the other checks, a suspended validation only records that this line still
            // needs checking.
            if (DisableValidation || UserSuspendValidation)
            {
                this._needToValidateLater = true;
                return;
            }
            
            this._needToValidateLater = false;

            // An empty line is not validated and its usages are left untouched.
            if (!string.IsNullOrEmpty(instructionLine.InstText))
            {
                // The instruction is checked in the symbol or address mode the rung is currently
                // displaying, and the result is formatted onto the line itself.
                var validationResult = Business.ProgramValidation.ValidationService.IsValidInstruction(instructionLine, rungController, rungController.DisplaySymbols);
                instructionLine.FormatValidationResult(validationResult);

                // As for a ladder element, the usages follow the result: an invalid line uses nothing.
                Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Services.Usages.IProgramUsagesService>().UpdateInstructionsUsages(instructionLine, instructionLine.IsValid == true ? instructionLine.InstText : string.Empty);
            }
        }
    }
}
