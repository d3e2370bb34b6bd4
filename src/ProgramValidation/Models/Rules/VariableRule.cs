/*
 * Validates the operands of a parsed instruction against the project's PLC objects and collects
 * problems as rule results. For a binary instruction, Apply gathers the left and right operands
 * and the parts of a right-hand expression; for a unary one, it gathers the parts of the single
 * operand's expression. Each operand goes to CheckVariable, which reads the PLC objects from the
 * service-located context and adds states such as inexistent, non-allocated or misused descriptors
 * to ResultsHelper. Range operands also pass through CheckRange. Apply returns whatever
 * ResultsHelper has gathered.
 */
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using System;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class VariableRule : Rule
    {
        public VariableRule()
        {
            IsRelevantFor = RuleAbout.None;
        }

        public override System.Collections.Generic.List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base call runs first and UseSymbols is set after it, so this rule always checks
            // with it false whatever it held before.
            base.Apply(binaryInstruction);
            UseSymbols = false;
            // The binary and unary checks are separate ifs, so an instruction flagged as both gets
            // both sets of operands checked.
            if (binaryInstruction.IsValidBinaryInstruction)
            {
                CheckVariable(binaryInstruction.LeftOperand);
                // Both operands are checked before the expression is examined, so an expression
                // operand goes to CheckVariable itself as well as through its parts.
                CheckVariable(binaryInstruction.RightOperand);

                if (binaryInstruction.RightOperand.IsExpression)
                {
                    if (binaryInstruction.RightOperand.Expression.IsBinary)
                    {
                        CheckVariable(binaryInstruction.RightOperand.Expression.LeftOperand);
                        CheckVariable(binaryInstruction.RightOperand.Expression.RightOperand);
                    }
                    else
                    {
                        //unary expression must have a valid operator, because two simple operands in a binary instruction is already checked, only one is valid
                        if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.ReadFb)
                        {
                            // With ReadFb the first parameter of the expression is skipped and
                            // only the remaining ones are checked; any other unary operator has
                            // all its parameters checked.
                            foreach (var composedParameter in binaryInstruction.RightOperand.Expression.SingleOperand.Skip(1))
                            {
	                            CheckVariable(composedParameter);
                            }
                        }
                        else
                        {
                            foreach (var composedParameter in binaryInstruction.RightOperand.Expression.SingleOperand)
                            {
	                            CheckVariable(composedParameter);
                            }
                        }
                    }
                }
            }
            if (binaryInstruction.IsValidUnaryInstruction)
            {
                if (binaryInstruction.SingleOperand.IsExpression)
                {
                    if (!binaryInstruction.SingleOperand.Expression.IsBinary)
                    {
                        //unary expression must have a valid operator, because two simple operands in a binary instruction is already checked, only one is valid
                        if (binaryInstruction.SingleOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.WriteFb)
                        {
                            // Same pattern as the right-hand expression, but here WriteFb is the
                            // operator whose first parameter is skipped.
                            foreach (var composedParameter in binaryInstruction.SingleOperand.Expression.SingleOperand.Skip(1))
                            {
	                            CheckVariable(composedParameter);
                            }
                        }
                        else
                        {
                            foreach (var composedParameter in binaryInstruction.SingleOperand.Expression.SingleOperand)
                            {
	                            CheckVariable(composedParameter);
                            }
                        }
                    }
                    else
                    {
                        // A binary expression as single operand has both sides checked; the single
                        // operand itself is never passed to CheckVariable, unlike the binary case
                        // above.
                        CheckVariable(binaryInstruction.SingleOperand.Expression.LeftOperand);
                        CheckVariable(binaryInstruction.SingleOperand.Expression.RightOperand);
                    }
                }
            }


            // These are the results ResultsHelper holds after the checks above; CheckVariable only
            // adds to it and returns nothing.
            return ResultsHelper.Results;
        }

        /// <summary>
        /// Runs the checks that fit the operand's kind. A function block is handled alone. A
        /// variable passes through the non-composed, indexed, range and bit-extraction checks,
        /// which are separate ifs, so one variable can meet more than one of them. An IO-scanner
        /// range error returns early and skips the checks after it.
        /// </summary>
        private void CheckVariable(SimpleOperand simpleOperand)
        {
            var plcObjects = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects;

            if (simpleOperand.IsFunctionBlock)
            {
                bool isPresentInPlcObjects;

                // For a function block only the existence result matters; the out flag is not read
                // here.
                if (!plcObjects.ContainsAddress(simpleOperand.FunctionBlock.BaseVariable, out isPresentInPlcObjects))
                {
                    ResultsHelper.AddResult(LadderValidationStates.InexistantDescriptor, simpleOperand.FunctionBlock.BaseVariable);
                }
                else
                {
                    var functionBlock = plcObjects.GetPlcObject(simpleOperand.FunctionBlock.BaseVariable);
                    var ctrlAxis = functionBlock as PtoFunctionBlockBase;
                    // The three checks form an if/else chain, so at most one of motion-task use,
                    // local FB boolean extension or local FB instance use is reported, in that
                    // order. ctrlAxis is null when the object is not a PtoFunctionBlockBase, and
                    // it is passed as it is.
                    if ((functionBlock != null) && ValidationService.IsUsedByMotionTaskTable(ctrlAxis, simpleOperand.FunctionBlock.ToString()))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.ReadOnlyObjectUsedByMotionTaskTable, simpleOperand.FunctionBlock.ToString());
                    }
                    else if (ValidationService.IsLocalFbBoolean(functionBlock, simpleOperand.FunctionBlock.BaseVariable))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.ExtentionWithIndexedFunctionBlockDetected, simpleOperand.FunctionBlock.BaseVariable);
                    }
                    else if (ValidationService.IsUsedInLocalFb(functionBlock))
					{
						// The object's first usage is passed as an extra result argument.
						ResultsHelper.AddResult(LadderValidationStates.FunctionBlockUsedAsLocalFbInstance, simpleOperand.FunctionBlock.BaseVariable, plcObjects.GetPlcObject(simpleOperand.FunctionBlock.BaseVariable).Usages.First());
					}
				}
            }
            else if (simpleOperand.IsVariable)
            {
                if (!simpleOperand.Variable.IsComposed)
                {
                    bool isPresentInPlcObjects;

                    // TwoChars and Strings operands skip the existence, allocation and Grafcet
                    // checks, but they still reach the memory object check below.
                    if (simpleOperand.OperandType != SimpleOperandType.TwoChars && simpleOperand.OperandType != SimpleOperandType.Strings)
                    {
                        if (!plcObjects.ContainsAddress(simpleOperand.Variable.BaseVariable, out isPresentInPlcObjects))
                        {
                            ResultsHelper.AddResult(LadderValidationStates.InexistantDescriptor, simpleOperand.Variable.ToString());
                        }
                        else
                        {
                            // An address that exists but has a false out flag is reported as
                            // NonAllocatedDescriptor.
                            if (isPresentInPlcObjects == false)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.NonAllocatedDescriptor, simpleOperand.Variable.ToString());
                            }
                            else
                            {
                                int grafcetStepIndex;
                                // Only Grafcet steps are checked further. The base variable
                                // without "%X" is parsed as an invariant integer, so "%X12" gives
                                // step 12; text that does not parse skips the step check and adds
                                // no result.
                                if (simpleOperand.OperandType == SimpleOperandType.GrafcetStep && int.TryParse(simpleOperand.Variable.BaseVariable.Replace("%X", string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out grafcetStepIndex))
                                {
                                    if (ProjectDescriptorUtils.IsExistingGrafcetStep(null, grafcetStepIndex, null) == false)
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.UndefinedGrafcetStep, simpleOperand.Variable.ToString());
                                    }
                                }
                            }
                        }
                    }

                    // This runs whatever the checks above reported, so one address can get
                    // NonAllocatedDescriptor twice: once from the allocation flag and once from
                    // IsMemoryObjectAllowed returning MemoryWordMultiOperandOnlineNotAllocated.
                    if (plcObjects.GetPlcObject(simpleOperand.Variable.BaseVariable) is MemoryObject)
                    {
                        if ((plcObjects.GetPlcObject(simpleOperand.Variable.BaseVariable) as MemoryObject) != null)
                        {
                            if (ValidationService.IsMemoryObjectAllowed(plcObjects.GetPlcObject(simpleOperand.Variable.BaseVariable) as MemoryObject) ==
                                AddressErrorType.MemoryWordMultiOperandOnlineNotAllocated)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.NonAllocatedDescriptor, simpleOperand.Variable.ToString());
                            }
                        }
                    }
                }
                
                // Indexed variables are looked up by their full text rather than the base
                // variable, with the same existence, allocation and memory object checks.
                if (simpleOperand.Variable.IsIndex)
                {
                    bool isPresentInPlcObjects;
                    if (!plcObjects.ContainsAddress(simpleOperand.Variable.ToString(), out isPresentInPlcObjects))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InexistantDescriptor, simpleOperand.Variable.ToString());
                    }
                    else
                    {
                        if (isPresentInPlcObjects == false)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.NonAllocatedDescriptor, simpleOperand.Variable.ToString());
                        }
                    }

                    if (plcObjects.GetPlcObject(simpleOperand.Variable.ToString()) is MemoryObject)
                    {
                        if ((plcObjects.GetPlcObject(simpleOperand.Variable.ToString()) as MemoryObject) != null)
                        {
                            if (ValidationService.IsMemoryObjectAllowed(plcObjects.GetPlcObject(simpleOperand.Variable.ToString()) as MemoryObject) ==
                                AddressErrorType.MemoryWordMultiOperandOnlineNotAllocated)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.NonAllocatedDescriptor, simpleOperand.Variable.ToString());
                            }
                        }
                    }
                }
                
                if (simpleOperand.Variable.IsRange)
                {
                    // Range lengths from 1 to 255 are accepted; a length outside that is reported,
                    // but the range is still walked below.
                    if (simpleOperand.Variable.Length <= 0 || simpleOperand.Variable.Length > 255)
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidArrayLength, simpleOperand.Variable.BaseVariable);
                    }

                    int MaxAddress, address, lastAddress;
                    // select the mask of the address without index suffix
                    string operandMask = AddressParser.ItsOperandMask(simpleOperand.Variable.ToString());
                    // get index ( for example %AI0.0), index using 0 payload we need remove while the addresses displayed to user are not this way
                    if (AddressParser.IsTheAddressAnIo(operandMask))
                    {
                        // Three numbers are extracted from the full text: the module, the first
                        // channel index and the length.
                        int moduleAddress;
                        AddressParser.ExtractIndexFromVariable(simpleOperand.Variable.ToString(), out moduleAddress);
                        AddressParser.ExtractLastIndexFromVariable(simpleOperand.Variable.ToString(), out address);
                        // get last index
                        int length;
                        AddressParser.ExtractLastLastIndexFromVariable(simpleOperand.Variable.ToString(), out length);
                        // The last checked index is the start plus the length minus one, with the
                        // length capped at 255: start 2 and length 4 give 5. The address limit
                        // below may then lower it.
                        MaxAddress = address + Math.Min(length, 255) - 1;
                        // get address limit
                        MaxAddress = Math.Min(MaxAddress, AddressParser.GetLimitationFollowingAddress(simpleOperand.Variable.BaseVariable));
                        // validate existence of each operand inside the range
                        for (int index = address; index <= MaxAddress; index++)
                        {
                            bool urgentFound;
                            // Each address is rebuilt as mask, module, dot and channel, so the
                            // check goes by the single channel rather than the range text.
                            var variable = operandMask + moduleAddress + "." + index;
                            var isOperandExist = plcObjects.ContainsAddress(variable, out urgentFound);
                            var plcObject = plcObjects.GetPlcObject(variable);
                            // exists, validate if it's not is already in use in function blocks, fast counting, PTO, PWM or unpublished parameters
                            if ((plcObject == null) || (!isOperandExist))
                            {
                                // A null object or a false existence result gives
                                // InexistantDescriptor; a null object also skips the usage check
                                // below.
                                ResultsHelper.AddResult(LadderValidationStates.InexistantDescriptor, variable);
                            }
                            if (!(plcObject == null))
                            {
                                // A channel is flagged as invalidly used when the IO provider
                                // lists discrete IO at its address, or when any usage text
                                // contains one of the listed "%" markers or the localized alarm
                                // usage text.
                                if (IoProviderManager.Instance.GetDiscretIoUsingAddress(plcObject.Address).Any() ||
                                    plcObject.Usages.Any(
                                        u =>
                                        u.Contains("%FC") || u.Contains("%HSC") ||
                                        u.Contains("%PLS/%PWM") || u.Contains("%PLS") ||
                                        u.Contains("%PWM") ||
                                        u.Contains(LocalizationResources.AlarmUsage)))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidInputOrOutputUsing, variable);
                                }
                            }

                            // A missing allocation is reported with the whole range text, not the
                            // single channel, once for each channel where the flag is false.
                            if (urgentFound == false)
                            {
                                ResultsHelper.AddResult(LadderValidationStates.NonAllocatedDescriptor, simpleOperand.Variable.ToString());
                            }
                        }
                    }
                    else
                    {
                        if (AddressParser.IsTheAddressIoScanner(operandMask))
                        {
                            int[] resultIndex;
                            // The four extracted values serve as two leading address parts, a
                            // start index and a count.
                            int[] channels = { 0, 1, 2, 3 };
                            AddressParser.ExtractIndexesFromVariable(simpleOperand.Variable.ToString(), channels, out resultIndex);
                            // The loop covers count addresses from the start index: values 1, 0,
                            // 10 and 5 give mask plus "1.0.10" through mask plus "1.0.14".
                            for (int lastIndex = resultIndex[2]; lastIndex < resultIndex[2] + resultIndex[3]; lastIndex++)
                            {
                                // create the correctly composed ioscanner address
                                var finalOperand = string.Format(operandMask + "{0}.{1}.{2}", resultIndex[0], resultIndex[1], lastIndex);
								
                                // check existence
                                bool isPresentInPlcObject;
                                if (!plcObjects.ContainsAddress(finalOperand, out isPresentInPlcObject))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidOperandAddressOverBound, finalOperand);
                                    // The first missing address returns from CheckVariable, so no
                                    // later address, CheckRange or bit-extraction check runs for
                                    // this operand.
                                    return;
                                }
                                // check allocation
                                if (false == isPresentInPlcObject)
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.NonAllocatedDescriptor, finalOperand);
                                    // An unallocated address also ends CheckVariable at once,
                                    // unlike the other range branches, which report every address
                                    // and go on.
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // get index (for example %MW0)
                            AddressParser.ExtractIndexFromVariable(simpleOperand.Variable.ToString(), out address);
                            AddressParser.ExtractLastIndexFromVariable(simpleOperand.Variable.ToString(), out lastAddress);

                            if (operandMask == "%KD" || operandMask == "%KF" || operandMask == "%MD" || operandMask == "%MF")
                            {
                                // For %KD, %KF, %MD and %MF the end is stretched by two per
                                // element: start 10 with a second value of 3 gives 14, and the
                                // loop then visits every index from 10 through 14, one step at a
                                // time.
                                MaxAddress = address + 2 * (lastAddress - 1);
                            }
                            else
                            {
                                // Other masks step by one: start 10 with a second value of 3 gives
                                // 12.
                                MaxAddress = address + lastAddress - 1;
                            }

                            // get address limit
                            MaxAddress = Math.Min(MaxAddress, AddressParser.GetLimitationFollowingAddress(simpleOperand.Variable.BaseVariable));
                            // validate existence of each operand inside the range
                            for (int index = address; index <= MaxAddress; index++)
                            {
                                var variable = operandMask + index;
                                bool isPresentInPlcObjects;
                                if (!plcObjects.ContainsAddress(variable, out isPresentInPlcObjects))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidOperandAddressOverBound, variable);
                                }
                                // This is not an else of the existence check, so it runs whatever
                                // ContainsAddress returned.
                                if (false == isPresentInPlcObjects)
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.NonAllocatedDescriptor, variable);
                                }

                                // Memory objects also go through IsMemoryObjectAllowed, which can
                                // add a second NonAllocatedDescriptor for the same address.
                                if (plcObjects.GetPlcObject(variable) is MemoryObject)
                                {
                                    if ((plcObjects.GetPlcObject(variable) as MemoryObject) != null)
                                    {
                                        if (ValidationService.IsMemoryObjectAllowed(plcObjects.GetPlcObject(variable) as MemoryObject) ==
                                            AddressErrorType.MemoryWordMultiOperandOnlineNotAllocated)
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.NonAllocatedDescriptor, variable);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Runs after the walk over the range; in the IO-scanner branch it is reached
                    // only if no address stopped the walk early.
                    CheckRange(simpleOperand);
                }
                
                if (simpleOperand.Variable.IsBitExtraction)
	            {
		            // The bit extraction length must be from 0 to BitExtractionLimitation minus
		            // one, and the message bounds are "X0" and "X" with that last value. An
		            // out-of-bounds length is reported, and the address check below still runs.
		            if (simpleOperand.Variable.Length < 0 || simpleOperand.Variable.Length >=
			            PlcObjectLimitationConstants.BitExtractionLimitation)
		            {
			            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, simpleOperand.Variable.ToString(), "X" + 0,
				            "X" + (PlcObjectLimitationConstants.BitExtractionLimitation - 1));
		            }
					
					int address;
		            AddressParser.ExtractIndexFromVariable(simpleOperand.Variable.ToString(), out address);
		            int lastAddress;
		            AddressParser.ExtractLastIndexFromVariable(simpleOperand.Variable.ToString(), out lastAddress);
		            string operandMask = AddressParser.ItsOperandMask(simpleOperand.Variable.ToString());
		            // The checked address is built from the full text as mask, first index, dot
		            // and second index.
		            var variable = operandMask + address + "." + lastAddress;
		            bool isPresentInPlcObjects;
		            var isOperandExist = plcObjects.ContainsAddress(variable, out isPresentInPlcObjects);
		            var plcObject = plcObjects.GetPlcObject(variable);
					
		            // The allocation flag is not read here; only IsMemoryObjectAllowed below can
		            // report NonAllocatedDescriptor.
		            if (plcObject == null || (!isOperandExist))
		            {
			            ResultsHelper.AddResult(LadderValidationStates.InexistantDescriptor, variable);
		            }
		            if (plcObject is MemoryObject)
		            {
			            if ((plcObject as MemoryObject) != null)
			            {
				            if (ValidationService.IsMemoryObjectAllowed(plcObject as MemoryObject) ==
					            AddressErrorType.MemoryWordMultiOperandOnlineNotAllocated)
				            {
					            ResultsHelper.AddResult(LadderValidationStates.NonAllocatedDescriptor, variable);
				            }
			            }
		            }
				}

            }
        }
        /// <summary>
        /// Adds the state from OperandTypeHelpers.ValidateBitString for valid range variables of
        /// the listed bit and IO-scanner range types. Any other operand type, or a Valid state,
        /// adds nothing.
        /// </summary>
        private void CheckRange(SimpleOperand simpleOperand)
        {
            if (simpleOperand.IsValid && simpleOperand.IsVariable && simpleOperand.Variable.IsRange)
            {
                switch (simpleOperand.OperandType)
                {
                    // %IX0.0.0:4 & %QX0.0.0:4
                    case SimpleOperandType.DiscretInputRange:
                    case SimpleOperandType.DiscretOutputRange:
                    // %MW10:10
                    case SimpleOperandType.MemoryBitRange:
					// %S8:10
                    case SimpleOperandType.SystemBitRange:
                    // %X0:2 
                    case SimpleOperandType.GraphcetRange:
                    // %IW1.0.10:5
                    case SimpleOperandType.DigitalInputIoScannerRange:
                    // %QW1.0.10:5
                    case SimpleOperandType.DigitalOutputIoScannerRange:
                        // All listed types share one check on the full range text; the case
                        // comments show the forms they take.
                        string address = simpleOperand.Variable.ToString();
                        var error = OperandTypeHelpers.ValidateBitString(address);
                        if (error != LadderValidationStates.Valid)
                        {
                            ResultsHelper.AddResult(error, address);
                        }

                        break;
                }
            }
        }



	}
}
