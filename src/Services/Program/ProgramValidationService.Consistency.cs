using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.UserFunctionObjectsRelations;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Program
{
    public partial class ProgramValidationService : IProgramValidationService
    {
        #region IProgramValidationService Members

        /// <summary>
        /// Validaates the consistency.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="rungController">The rung controller.</param>
        public void ValidateConsistency(DeviceBasedLadderElementViewModel item, IRungController rungController)
        {
            // When either flag is set nothing is checked, and the element keeps whatever state,
            // objects and usages it already had. The field below records that this call was
            // skipped.
            if (DisableValidation || UserSuspendValidation)
            {
                _needToValidateLater = true;
                return;
            }
            // The flag is cleared on every pass that actually runs, so it only describes the most
            // recent call.
            _needToValidateLater = false;

            // This starts as an empty relation, so the conversion below still gets a non-null
            // argument when the rung has no POU controller.
            UserFunctionPouRelation currentUserFunctionPouRelation = new UserFunctionPouRelation();

            if (rungController.PouController != null)
            {
               // Fetches the user-function relations of the POU that owns this rung, keyed by the
               // POU's entity id.
               currentUserFunctionPouRelation = ServiceLocator.Current.GetInstance<IUserFunctionObjectsRelation>().GetCurrentPouRelations(((EntityId)rungController.PouController.Pou).Id, false);
            }

            // All checks below use this converted descriptor. The same string is later stored as
            // the element's usage and expanded for monitoring, so any change to the conversion
            // affects both.
            string descriptor = InstructionValidator.UserToInternalUdfFormat(item.Descriptor, currentUserFunctionPouRelation, true);

            //Set the entities validation
            if (item.IsFunctionBlock)
            {
                // A function-block element's descriptor must be accepted for the element's ladder
                // program element before any object lookup happens.
                if (!SoMachineBasicContext.Instance.PlcObjects.IsValidForFunctionBlock(descriptor, item.LadderProgramElement))
                {
                    // A rejected descriptor resolves to no objects, so both references are cleared
                    // along with the state. The same three assignments mark most invalid cases
                    // below.
                    item.ValidationState = DeviceBasedLadderElementValidationStates.InvalidDescriptor;
                    item.BaseObject = null;
                    item.AdditionalObject = null;
                }
                else
                {
                    
                    // States are decided in priority order: not configured first, then known but
                    // unallocated, then the PTO motion table test, then Valid. The unallocated
                    // state needs ContainsAddress to return true and report the address as not
                    // allocated. An address it does not contain falls through to the later tests.
                    BasePlcObject functionBlock = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(descriptor, false);
                    IConfigurableObject functionBlockConfigurable = functionBlock as IConfigurableObject;
                    bool isFunctionBlockAllocated;
                    // An unconfigured block is reported as NotConfiguredFuctionBlock only when
                    // IsAllowedInProgram returns Allowed. Any other result is reported as
                    // IoAlreadyUsed.
                    if (functionBlockConfigurable != null && !functionBlockConfigurable.IsConfigured)
                    {
                        if (ValidationService.IsAllowedInProgram(descriptor,rungController) == AddressErrorType.Allowed)
                        {
                            item.ValidationState = DeviceBasedLadderElementValidationStates.NotConfiguredFuctionBlock;
                        }
                        else
                        {
                            item.ValidationState = DeviceBasedLadderElementValidationStates.IoAlreadyUsed;
                        }
                    }
                    else if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(descriptor, out isFunctionBlockAllocated) && !isFunctionBlockAllocated)
                        item.ValidationState = DeviceBasedLadderElementValidationStates.NonAllocatedDescriptor;
                    else
                        if (functionBlock is PtoFunctionBlockBase)
                            item.ValidationState = ValidationService.IsUsedByMotionTaskTable((PtoFunctionBlockBase)functionBlock, descriptor) ? DeviceBasedLadderElementValidationStates.FunctionBlockUsedByMotionTable : DeviceBasedLadderElementValidationStates.Valid;
                        else
                            item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;

                    // BaseObject is set on every path of this branch, including the not-configured
                    // and unallocated ones.
                    item.BaseObject = functionBlock;

                    // This second lookup passes an extra false flag. AdditionalObject is filled
                    // only when it returns a different object from the first lookup, and is
                    // cleared otherwise.
                    BasePlcObject asso = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(descriptor, false, false);
                    if (asso != functionBlock)
                    {
                        item.AdditionalObject = functionBlock;
                    }
                    else
                    {
                        item.AdditionalObject = null;
                    }

                }
            }
            else
            {
                // For other elements, the operand type of the converted descriptor decides which
                // of the checks below apply.
                SimpleOperandType ot = OperandTypeHelpers.ItsOperandType(descriptor);
                //Descriptor could be a parameter included in user function without Udfpou prefix.
                bool isUserUdfPouFb = false;
                if (ot == SimpleOperandType.UserFunctionParamWordBitExtraction)
                {
                    // Splitting on ":X" separates a bit extraction into its base and bit parts;
                    // for example "B:X3" gives "B" and "3". If the base alone is a user-defined
                    // function block, the operand is handled as that block. isUserUdfPouFb then
                    // exempts it from the coil and contact readability rules below.
                    string[] userUdfPou = descriptor.Split(new string[] { ":X" }, StringSplitOptions.None);
                    if (userUdfPou != null && userUdfPou.Count() == 2 && OperandTypeHelpers.ItsOperandType(userUdfPou[0]) == SimpleOperandType.UserDefineFunctionBlock)
                    {
                        ot = SimpleOperandType.UserDefineFunctionBlock;
                        isUserUdfPouFb = true;
                    }
                }

                // True for the six contact kinds, ladder and state, plain, rising edge and falling
                // edge. It is used to decide which function block properties a contact may read.
                bool isLadderElementReadable = item.ElementType == ProgramElementTypes.LadderContact || item.ElementType == ProgramElementTypes.LadderRisingEdgeContact || item.ElementType == ProgramElementTypes.LadderFallingEdgeContact || item.ElementType == ProgramElementTypes.StateContact || item.ElementType == ProgramElementTypes.StateRisingEdgeContact || item.ElementType == ProgramElementTypes.StateFallingEdgeContact;

                if (OperandTypeHelpers.IsFunctionBlock(ot))
                {
                    // This stays true for step counter and shift bit register operands, whose use
                    // is decided by the element-type rules below instead.
                    bool bFunctionBlockPropertyReadable = true;
                    if (ot == SimpleOperandType.StepCounterFunctionBlock || ot == SimpleOperandType.ShiftBitRegisterFunctionBlock)
                    {
                        // These two operand types must have exactly one dot followed by an
                        // integer. For example, "C.3" splits into "C" and "3" and passes, while
                        // "C.x" or "C.3.1" fall to the InvalidDescriptor branch.
                        string[] operandStepCounter = descriptor.Split(new string[] { "." }, StringSplitOptions.None);
                        int intValue;
                        if (operandStepCounter.Length == 2 && Int32.TryParse(operandStepCounter[1], out intValue))
                        {
                            if (ot == SimpleOperandType.ShiftBitRegisterFunctionBlock)
                            {
                                // A shift bit register operand cannot be read by any of the six
                                // contact kinds listed above.
                                if (isLadderElementReadable)
                                {
                                    item.ValidationState = DeviceBasedLadderElementValidationStates.InvalidDescriptor;
                                    item.BaseObject = null;
                                    item.AdditionalObject = null;
                                    // This and the other early returns in this block leave the
                                    // method before the usages and monitoring update at its end,
                                    // so that update is not run for these results.
                                    return;
                                }
                            }

                            // A step counter operand is accepted only by normally open contacts,
                            // branch normally open contacts and normally open coils. Every other
                            // element type is rejected.
                            if (ot == SimpleOperandType.StepCounterFunctionBlock)
                            {
                                //Counter operand cannot be used in non compatible instructions
                                if (item.ElementType != ProgramElementTypes.NormallyOpenContact && item.ElementType != ProgramElementTypes.BranchNormallyOpenContact && item.ElementType != ProgramElementTypes.NormallyOpenCoil)
                                {
                                    item.ValidationState = DeviceBasedLadderElementValidationStates.InvalidDescriptor;
                                    item.BaseObject = null;
                                    item.AdditionalObject = null;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            item.ValidationState = DeviceBasedLadderElementValidationStates.InvalidDescriptor;
                            item.BaseObject = null;
                            item.AdditionalObject = null;
                            return;
                        }
                    }
                    else
                    {
                        // For other function block types, the property named in the descriptor
                        // decides whether a contact may read it.
                        bFunctionBlockPropertyReadable = OperandTypeHelpers.IsFunctionBlockPropertyReadable(descriptor, ot);
                    }

                    bool isInvalidCoil = false;
                    // Coils on shift bit register and step counter operands were already handled
                    // above. For any other function block type the first clause is true, so the
                    // coil is invalid unless isUserUdfPouFb is set. For high speed counters, the
                    // coil is invalid only when the element is neither a normally open nor a
                    // normally reverse coil and the descriptor ends in none of ".R", ".S" or ".M".
                    if (item.IsCoil && ot != SimpleOperandType.ShiftBitRegisterFunctionBlock && ot != SimpleOperandType.StepCounterFunctionBlock)
                    {
                        //Function block property must not be readable
                        if ((ot != SimpleOperandType.HighSpeedCounterFunctionBlock && ot != SimpleOperandType.HighSpeedCounterFunctionBlock) || (item.ElementType != ProgramElementTypes.NormallyOpenCoil && item.ElementType != ProgramElementTypes.NormallyReverseCoil && (!descriptor.EndsWith(".R") && !descriptor.EndsWith(".S") && !descriptor.EndsWith(".M"))))
                        {
                            //udfb inputs or memory hym5 are not able to be used in this context
                            if (!isUserUdfPouFb)
                            {
                                isInvalidCoil = true;
                            }
                        }
                    }
                    // A contact is rejected when the property is not readable and the element is
                    // one of the readable contact kinds. User-defined function block parameters
                    // are exempt.
                    if (isInvalidCoil || (item.IsContact && !bFunctionBlockPropertyReadable && isLadderElementReadable && !isUserUdfPouFb))
                    {


                        item.ValidationState = DeviceBasedLadderElementValidationStates.InvalidDescriptor;
                        item.BaseObject = null;
                        item.AdditionalObject = null;
                    }
                    else
                    {
                        // Both predicates are assigned only in the IFunctionBlock branch below.
                        Func<IFunctionBlockElement, bool> isSameInput = null;
                        Func<IFunctionBlockElement, bool> isSameOutput = null;
                        // Asso link validation
                        BasePlcObject functionBlock = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(descriptor, false);
                        item.BaseObject = functionBlock;

                        BasePlcObject asso = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(descriptor, false, false);
                        // Here AdditionalObject takes the object from the alternate lookup when it
                        // differs from BaseObject.
                        if (asso != functionBlock)
                        {
                            item.AdditionalObject = asso;
                        }
                        else
                        {
                            item.AdditionalObject = null;
                        }

                        // The branches below test these casts in order. An object that is
                        // configurable therefore never reaches the manual-allocation or
                        // IFunctionBlock checks.
                        IConfigurableObject functionBlockConfigurable = functionBlock as IConfigurableObject;
                        IAllocatedManually functionBlockAllocated = functionBlock as IAllocatedManually;

                        if (functionBlockConfigurable != null)
                        {
                            // Each AddressErrorType handled in this chain maps to one
                            // ValidationState. A value not listed here leaves ValidationState as
                            // it was.
                            AddressErrorType errorType = ValidationService.IsAllowedInProgram(descriptor, rungController);

                            if (errorType == AddressErrorType.DiscretIoMultipleUsage)
                            {
                                item.ValidationState = DeviceBasedLadderElementValidationStates.IoAlreadyUsed;
                            }
                            else if (errorType == AddressErrorType.OutOfUdfPouUsing)
                            {
                                item.ValidationState = DeviceBasedLadderElementValidationStates.UdfObjectOutOfUdfPouUsingError;
                            }
                            else if (errorType == AddressErrorType.MemoryWordMultiOperandOnlineNotAllocated)
                            {
                                item.ValidationState = DeviceBasedLadderElementValidationStates.MemoryWordMultiOperandOnlineNotAllocatedError;
                            }
                            else if (errorType == AddressErrorType.MotionTaskTableMultipleUsage)
                            {
                                item.ValidationState = DeviceBasedLadderElementValidationStates.FunctionBlockUsedByMotionTable;
                            }
                            else if (errorType == AddressErrorType.TooMuchUdfbInstance)
                            {
                                item.ValidationState = DeviceBasedLadderElementValidationStates.TooMuchUdfbInstanceError;
                            }
                            else if (errorType == AddressErrorType.Allowed)
                            {

                                // The configuration and reflex output checks run only when the
                                // address is allowed in the program.
                                if (!functionBlockConfigurable.IsConfigured)
                                {
                                    item.ValidationState = DeviceBasedLadderElementValidationStates.NotConfiguredFuctionBlock;
                                }
                                else
                                {
                                    HighSpeedCounter hsc = functionBlock as HighSpeedCounter;

                                    //verification of reflex outputs
                                    if (hsc != null)
                                    {
                                        // A descriptor ending in ".R" needs an activated reflex
                                        // output with index 0, and one ending in ".S" needs an
                                        // activated output with index 1. For example, ".S" on a
                                        // counter whose only activated reflex output has index 0
                                        // gives NotConfiguredReflexOutput.
                                        if ((descriptor.EndsWith(".R") && !hsc.ReflexOutputs.Any(ro => ro.Index == 0 && ro.Activated)) || (descriptor.EndsWith(".S") && !hsc.ReflexOutputs.Any(ro => ro.Index == 1 && ro.Activated)))
                                        {
                                            item.ValidationState = DeviceBasedLadderElementValidationStates.NotConfiguredReflexOutput;
                                        }
                                        else if (descriptor.EndsWith(".M") && hsc.Type != HscTypeEnum.Frequencymeter)
                                        {
                                            // A descriptor ending in ".M" is accepted only when
                                            // the counter's type is Frequencymeter.
                                            item.ValidationState = DeviceBasedLadderElementValidationStates.OnlyForFrequencyMeter;
                                        }
                                        else
                                        {
                                            item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                                        }

                                    }
                                    else
                                        item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                                }
                            }

                        }
                    
                        else if (functionBlockAllocated != null)
                        {
                            // The initial value is overwritten by the out parameter of
                            // ContainsAddress.
                            bool isAllocated = true;

                            bool existing = SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(descriptor, out isAllocated);

                            // Unknown addresses and known but unallocated ones get distinct
                            // states. Only allocated ones go on to the input and output test.
                            if (!existing)
                                item.ValidationState = DeviceBasedLadderElementValidationStates.InexistantDescriptor;
                            else if (!isAllocated)
                                item.ValidationState = DeviceBasedLadderElementValidationStates.NonAllocatedDescriptor;
                            else
                            {

                                IOtherFunctionBlock asFunctionBlock = functionBlock as IOtherFunctionBlock;

                                if (asFunctionBlock != null && item.IsContact)
                                {
                                    // For a contact on such a block, the descriptor must be one of
                                    // the block's readable outputs and must not be one of its
                                    // inputs.
                                    if (asFunctionBlock.GetFunctionBlockInputs.Contains(descriptor) || !asFunctionBlock.GetFunctionBlockReadableOutputs.Contains(descriptor))
                                    {
                                        item.ValidationState = DeviceBasedLadderElementValidationStates.InvalidDescriptor;
                                        item.BaseObject = null;
                                        item.AdditionalObject = null;
                                    }
                                    else
                                        item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                                }
                                else
                                    item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                            }
                        }
                        else if (functionBlock is IFunctionBlock)
                        {
                            IFunctionBlock asFunctionBlock = functionBlock as IFunctionBlock;
                            IList<IFunctionBlockElement> intputs = asFunctionBlock.Inputs;
                            // Inputs are matched first, and outputs only when no input matches. A
                            // descriptor is accepted when, ignoring case, it equals the block
                            // address, a dot and an element's VisibleName; for example, "A.q"
                            // matches address "A" with an element named "Q".
                            isSameInput = i => string.Equals(descriptor, functionBlock.Address + "." + i.VisibleName, StringComparison.InvariantCultureIgnoreCase);
                            if (!intputs.Any(isSameInput))
                            {
                                IList<IFunctionBlockElement> outputs = asFunctionBlock.Outputs;
                                isSameOutput = o => string.Equals(descriptor, functionBlock.Address + "." + o.VisibleName, StringComparison.InvariantCultureIgnoreCase);
                                if (!outputs.Any(isSameOutput))
                                {
                                    item.ValidationState = DeviceBasedLadderElementValidationStates.InvalidDescriptor;
                                    item.BaseObject = null;
                                    item.AdditionalObject = null;
                                }
                                else
                                    item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                            }
                            else
                                item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                        }
                        else if (functionBlock is TemplateFunctionBlock)
                        {
                        }
                        else
                            item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                    }

                }
                //Others ones
                else
                {
                    // Whether the coil is simulated is passed on to IsValidForCoil.
                    bool isCoilOrContactsSimulated = item.ElementType == ProgramElementTypes.BranchSimulatedCoil ||
                                                     item.ElementType == ProgramElementTypes.SimulatedCoil;
                    bool isOk = true;

                    // Coils go through IsValidForCoil and contacts through IsValidForContact. The
                    // contact check is told whether the element is one of the readable contact
                    // kinds.
                    if ((item.IsCoil && !IsValidForCoil(ot, isCoilOrContactsSimulated, item)) || (item.IsContact && !IsValidForContact(ot, isLadderElementReadable)))
                    {
                        // ValidationState is combined with |=, so flags already set stay set
                        // alongside InvalidDescriptor. MissingDescriptor is replaced instead, so
                        // it is not reported together with InvalidDescriptor.
                        if (item.ValidationState == DeviceBasedLadderElementValidationStates.MissingDescriptor)
                            item.ValidationState = DeviceBasedLadderElementValidationStates.InvalidDescriptor;
                        else
                            item.ValidationState |= DeviceBasedLadderElementValidationStates.InvalidDescriptor;

                        item.BaseObject = null;
                        item.AdditionalObject = null;
                    }
                    else if (item.ElementType == ProgramElementTypes.LadderRisingEdgeContact || item.ElementType == ProgramElementTypes.LadderFallingEdgeContact)
                    {
                        //supports rising and falling
                        if (!Common.CommonCore.ManagementLevel.Supports.SupportsRisingFalling(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                        {
                            // Edge contacts are checked here only against the project's management
                            // level. No object lookup or usage check runs for them, and BaseObject
                            // is left as it was.
                            item.ValidationState = DeviceBasedLadderElementValidationStates.RisingFallingFunctionnalLevelError;
                        }
                        else
                        {
                            item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                        }                        
                    }
                    else
                    {
                        // Loop and condition labels carry a state of their own type. For the six
                        // label kinds only the management level is checked, and the jump to
                        // EndOfValidation skips the object lookups and every later check.
                        if (item is LadderLoopOrConditionsViewModel)
                        {
                            if (item.ElementType == ProgramElementTypes.IfLabel || item.ElementType == ProgramElementTypes.ElseIfLabel ||
                                item.ElementType == ProgramElementTypes.ElseLabel || item.ElementType == ProgramElementTypes.EndIfLabel ||
                                item.ElementType == ProgramElementTypes.WhileLabel || item.ElementType == ProgramElementTypes.EndWhileLabel)
                            {
                                if (!Common.CommonCore.ManagementLevel.Supports.SupportsLoopsConditions(SoMachineBasicContext.Instance.CurrentProject.ManagementLevel))
                                {
                                    ((LadderLoopOrConditionsViewModel)item).ValidationState = LoopsOrConditionsValidationState.FunctionnalLevelError;
                                    goto EndOfValidation;
                                }
                                else
                                {
                                    ((LadderLoopOrConditionsViewModel)item).ValidationState = LoopsOrConditionsValidationState.Valid;
                                    goto EndOfValidation;
                                }
                            }
                        }

                        // allocation validation
                        item.BaseObject = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(descriptor, false);

                        // Asso link validation
                        BasePlcObject asso = SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(descriptor, false, false);
                        // As in the function block branch, AdditionalObject holds the alternate
                        // lookup's object only when it differs from BaseObject.
                        if (asso != item.BaseObject)
                        {
                            item.AdditionalObject = asso;
                        }
                        else
                        {
                            item.AdditionalObject = null;
                        }

                        // This uses the same error mapping as the function block branch, but each
                        // error also clears isOk so the allocation check is skipped. Any other
                        // result, Allowed included, gives Valid.
                        var errorType = ValidationService.IsAllowedInProgram(descriptor, rungController);

                        if (errorType == AddressErrorType.DiscretIoMultipleUsage)
                        {
                            isOk = false;
                            item.ValidationState = DeviceBasedLadderElementValidationStates.IoAlreadyUsed;
                        }
                        else if (errorType == AddressErrorType.OutOfUdfPouUsing)
                        {
                            isOk = false;
                            item.ValidationState = DeviceBasedLadderElementValidationStates.UdfObjectOutOfUdfPouUsingError;
                        }
                        else if (errorType == AddressErrorType.MemoryWordMultiOperandOnlineNotAllocated)
                        {
                            isOk = false;
                            item.ValidationState = DeviceBasedLadderElementValidationStates.MemoryWordMultiOperandOnlineNotAllocatedError;
                        }
                        else if (errorType == AddressErrorType.MotionTaskTableMultipleUsage)
                        {
                            isOk = false;
                            item.ValidationState = DeviceBasedLadderElementValidationStates.FunctionBlockUsedByMotionTable;
                        }
                        else if (errorType == AddressErrorType.TooMuchUdfbInstance)
                        {
                            isOk = false;
                            item.ValidationState = DeviceBasedLadderElementValidationStates.TooMuchUdfbInstanceError;
                        }
                        else
                        {
                            item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;
                        }

                        // For a Grafcet step, isOk starts again from false and is then set only by
                        // the step existence test. The outcome of the usage check above therefore
                        // does not decide whether the allocation check runs.
                        if (ot == SimpleOperandType.GrafcetStep)
                        {
                            isOk = false;
                            if (item.IsCoil)
                            {
                                // A coil on a step is refused when any MAST POU is a Grafcet POU.
                                var mastProgram = SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.MastPous.Where(p => p is GrafcetPou);
                                if (mastProgram.Any())
                                {
                                    item.ValidationState = DeviceBasedLadderElementValidationStates.CannotUsedGrafcetInstruction;
                                    // This jumps over the step existence test with isOk still
                                    // false, so CannotUsedGrafcetInstruction is kept and the
                                    // allocation check is skipped.
                                    goto EndOfChecking;
                                }
                            }
                            int realIndex;
                            // Strips "%X" and parses the rest as an invariant-culture integer; for
                            // example, "%X12" gives 12. A descriptor that does not parse leaves
                            // isOk false and is reported as InexistantGrafcetStep.
                            if (Int32.TryParse(descriptor.Replace("%X", string.Empty).Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out realIndex))
                            {

                                isOk = ProjectDescriptorUtils.IsExistingGrafcetStep(SoMachineBasicContext.Instance.CurrentProject, realIndex);

                            }
                            if (!isOk)
                            {
                                item.ValidationState = DeviceBasedLadderElementValidationStates.InexistantGrafcetStep;

                            }
                        }
                        // Reached either by falling through or by the jump above. The allocation
                        // check runs only when no earlier test cleared isOk.
                        EndOfChecking:
                        if (isOk)
                        {
                            //test the descriptor in the dictionnary
                            bool isAllocated = true;

                            // ContainsAddress tells apart an address missing from the project's
                            // objects and one that exists but is not allocated.
                            bool existing = SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(descriptor, out isAllocated);

                            if (!existing)
                                item.ValidationState = DeviceBasedLadderElementValidationStates.InexistantDescriptor;
                            else if (!isAllocated)
                                item.ValidationState = DeviceBasedLadderElementValidationStates.NonAllocatedDescriptor;
                            else
                            {
                                // Valid is set first, and the checks below may replace it. Each
                                // one replaces the state rather than combining with it, so the
                                // last matching check decides.
                                item.ValidationState = DeviceBasedLadderElementValidationStates.Valid;

                                SimpleOperandType operandType = OperandTypeHelpers.ItsOperandType(descriptor);
                                if (item.IsCoil && !item.IsGrafcet)
                                {
                                    // System bits and system word bit extractions written by a
                                    // coil are checked against the read-only system objects listed
                                    // in the catalogue entry of the project's CPU.
                                    if (operandType == SimpleOperandType.SystemBit ||
                                        operandType == SimpleOperandType.SystemWordBitExtraction)
                                    {
                                        ISoMachineBasicContext machineContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
                                        ICatalogueService catalogService = ServiceLocator.Current.GetInstance<ICatalogueService>();
                                        var device = catalogService.GetCatalogueItem(machineContext.CurrentProject.HardwareConfiguration.Plc.Cpu.Reference);
                                        // Without a catalogue entry for the CPU reference, the
                                        // jump skips the read-only, IO scanner and memory bit
                                        // index checks, leaving the state Valid.
                                        if (device == null)
                                            goto EndOfValidation;
                                        if (operandType == SimpleOperandType.SystemBit)
                                        {
                                            // A system bit is read-only when the list holds an
                                            // entry equal to the converted descriptor.
                                            if (device.SystemObjectsReadOnly.Any(s => s.Equals(descriptor)))
                                            {
                                                item.ValidationState = DeviceBasedLadderElementValidationStates.SystemObjectReadOnly;
                                            }
                                        }
                                        else if (operandType == SimpleOperandType.SystemWordBitExtraction)
                                        {
                                            int index;
                                            // For a word bit extraction, the list entry compared
                                            // against is built from ItsOperandMask followed by the
                                            // index extracted from the descriptor, not from the
                                            // full descriptor.
                                            descriptor.ExtractIndexFromVariable(out index);

                                            if (device.SystemObjectsReadOnly.Any(s => s.Equals(descriptor.ItsOperandMask() + index)))
                                            {
                                                item.ValidationState = DeviceBasedLadderElementValidationStates.SystemObjectReadOnly;
                                            }
                                        }
                                    }
                                }

                                if (item.IsCoil && !item.IsGrafcet)
                                {
                                    if (operandType == SimpleOperandType.DigitalOutputIoScanner ||
                                        operandType == SimpleOperandType.RegisterOutputIoScannerExtraction)
                                    {
                                        // IO scanner outputs written by a coil are rejected when
                                        // IoScannerHelper reports the address as read-only.
                                        if (IoScannerHelper.IsAddressReadOnly(descriptor))
                                        {
                                            item.ValidationState = DeviceBasedLadderElementValidationStates.IoScannerAddressReadOnly;
                                        }
                                    }
                                }

                                // Memory bit index operands need a management level that supports
                                // them, whether the element is a coil or a contact.
                                if (operandType == SimpleOperandType.MemoryBitIndex && !Common.CommonCore.ManagementLevel.Supports.SupportsMemoryBitIndex(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
                                {
                                    item.ValidationState = DeviceBasedLadderElementValidationStates.MemoryBitIndexUsingError;
                                }
                            }

                        }
                        // This label is the target of the jumps from the loop-label and catalogue
                        // checks. The empty block gives the label a statement to mark.
                        EndOfValidation:
                        { }
                    }
                }
            }

            //save the descriptor in the UsageManager.

            if (item.IsDescriptorValid)
            {
                // A valid descriptor is registered as the element's only usage in its converted
                // form. Monitored objects are then rebuilt from the operands that
                // MultiOperandHelper extracts from it.
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().UpdateDeviceBasedLadderElementViewModelUsages(item, new List<string> { descriptor });

                #region Monitoring
                // Clearing first keeps objects from a previous descriptor from staying monitored.
                item.ClearMonitoredObject();
                List<string> list = MultiOperandHelper.ManageExpression(descriptor);
                item.AddMonitoredObjects(MonitoringHelper.GetMonitoredObjects(list, item.ParentRung));
                #endregion
            }
            else
            {
                // An invalid element is recorded with an empty usage list and no monitored
                // objects.
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().UpdateDeviceBasedLadderElementViewModelUsages(item, new List<string>());

                #region Unmonitoring
                item.ClearMonitoredObject();
                #endregion
            }


        }

        #endregion
    }
}
